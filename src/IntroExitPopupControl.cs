/*
 * Closes first and then runs the popup's action; Escape goes the same way, so the back action
 * behaves like the button.
 */
using UnityEngine;

public class IntroExitPopupControl : AnimatedPopupControl
{
    public void TreeExit()
    {
        Close();

        IntroExitPopup popup = GetPopup<IntroExitPopup>();
        if (popup != null)
        {
            popup.CallCallback();
        }
    }

    public override void Escape()
    {
        TreeExit();
    }
}
