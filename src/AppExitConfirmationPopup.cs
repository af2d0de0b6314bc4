/*
 * Popup that loads the exit confirmation UI by its resource name.
 */
using UserInterface;
using UserInterface.System;

public class AppExitConfirmationPopup : Popup
{
	protected override string UiToLoad
	{
		get { return "AppExitConfirmationPopup"; }
	}
}
