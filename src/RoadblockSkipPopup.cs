/*
 * Popup descriptor for the roadblock skip confirmation. It stores the caller's action and runs it
 * from CallCallback, doing nothing when the action is null.
 */
using System;
using UnityEngine;
using UserInterface.System;

public class RoadblockSkipPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "RoadblockSkipPopup";
		}
	}

	public RoadblockSkipPopup(Action callback)
	{
		this._callback = callback;
	}

	public void CallCallback()
	{
		if (this._callback != null)
		{
			this._callback();
		}
	}

	private Action _callback;
}
