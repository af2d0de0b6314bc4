/*
 * Popup descriptor that only names the TutorialRoadblockPopup UI to load.
 */
using UserInterface.System;

public class TutorialRoadblockPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "TutorialRoadblockPopup";
		}
	}
}
