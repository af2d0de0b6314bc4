/*
 * Handles the life-purchase popup's buttons. Confirm runs the popup's callback and then closes.
 * Cancel and the escape key only close. Presses made while the popup is animating are ignored.
 */
using UnityEngine;
using UserInterface.System;

public class LifePurchasePopupControl : AnimatedPopupControl
{
    public void Confirm()
    {
        if (IsAnimating)
        {
            return;
        }

        LifePurchasePopup popup = GetPopup<LifePurchasePopup>();

        if (popup == null)
        {
            return;
        }

        popup.CallCallback();
        Close();
    }

    public void Cancel()
    {
        if (IsAnimating)
        {
            return;
        }

        Close();
    }

    public override void Escape()
    {
        Cancel();
    }
}
