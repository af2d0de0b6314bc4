/*
 * Popup descriptor that only names the TutorialFoodPopup UI to load.
 */
using UserInterface.System;

public class TutorialFoodPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "TutorialFoodPopup";
		}
	}
}
