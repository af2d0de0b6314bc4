/*
 * Popup descriptor that only names the TutorialBridgePopup UI to load.
 */
using UserInterface.System;

public class TutorialBridgePopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "TutorialBridgePopup";
		}
	}
}
