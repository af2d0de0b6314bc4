/*
 * Popup whose only setting is the name of the UI it loads for friend invites.
 */
using UserInterface.System;

public class InviteFriendsPopup : Popup
{
    protected override string UiToLoad
    {
        get
        {
            return "InviteFriendsPopup";
        }
    }
}
