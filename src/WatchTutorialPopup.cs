/*
 * Popup descriptor for watching a tutorial that carries the BestiaryEntry its control reads
 * through Entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class WatchTutorialPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "WatchTutorialPopup";
		}
	}

	public WatchTutorialPopup(BestiaryEntry entry)
	{
		this.Entry = entry;
	}

	public BestiaryEntry Entry { get; private set; }
}
