/*
 * Confirm runs the popup's stored action and then closes; Cancel only closes.
 */
using UnityEngine;
using UserInterface;

public class FacebookDisconnectConfirmPopupControl : AnimatedPopupControl
{
    public void Confirm()
    {
        var popup = GetPopup<FacebookDisconnectConfirmPopup>();
        if (popup != null)
        {
            popup.CallCallback();
        }

        Close();
    }

    public void Cancel()
    {
        Close();
    }
}
