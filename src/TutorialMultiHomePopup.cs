/*
 * Popup descriptor that only names the TutorialMultiHomePopup UI to load.
 */
using UserInterface.System;

public class TutorialMultiHomePopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "TutorialMultiHomePopup";
		}
	}
}
