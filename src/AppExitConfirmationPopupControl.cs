/*
 * Quits the app on confirm and ignores presses while the popup animates.
 */
using UnityEngine;
using UserInterface;

public class AppExitConfirmationPopupControl : AnimatedPopupControl
{
	public void ConfirmQuit()
	{
		if (IsAnimating)
		{
			return;
		}

		Close();
		Application.Quit();
	}
}
