/*
 * A popup offering account connection after a purchase. SpawnIfUnconnected shows it only when the
 * player is logged in to neither the game service nor the social network.
 */
using UserInterface.System;

public class PostPurchaseConnectPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "PostPurchaseConnectPopup"; }
    }

    public static void SpawnIfUnconnected()
    {
        if (SocialModule.GameService.Service.IsLoggedIn || 
            SocialModule.SocialNetwork.Service.IsLoggedIn)
        {
            return;
        }

        PopupMachine.Spawn(new PostPurchaseConnectPopup(), true);
    }
}
