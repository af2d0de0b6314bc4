/*
 * Popup holding the action to run if the player confirms disconnecting; CallCallback skips it when
 * it is null.
 */
using I2.Loc;
using System;
using UserInterface.System;

public class FacebookDisconnectConfirmPopup : Popup
{
    private Action _callback;

    public FacebookDisconnectConfirmPopup(Action callback)
    {
        _callback = callback;
    }

    protected override string UiToLoad
    {
        get { return "FacebookDisconnectConfirmPopup"; }
    }

    public void CallCallback()
    {
        if (_callback != null)
        {
            _callback();
        }
    }
}
