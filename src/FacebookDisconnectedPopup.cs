/*
 * Popup that names "FacebookDisconnectedPopup" as its UI and adds nothing else.
 */
using I2.Loc;
using UserInterface.System;

public class FacebookDisconnectedPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "FacebookDisconnectedPopup"; }
    }
}
