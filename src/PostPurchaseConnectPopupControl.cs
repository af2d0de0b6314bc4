/*
 * Controls the post-purchase connect popup. It sets the service icon on entry, and every button
 * closes the popup first. The social option opens the connect popup. The services option logs in
 * to the game service if needed, then runs the user controller's game-service check whatever the
 * login result.
 */
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;

public class PostPurchaseConnectPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private Image _serviceImage;

    [SerializeField]
    private Sprite _androidServiceSprite;

    [SerializeField]
    private Sprite _iosServiceSprite;

    public override void BeginPopup()
    {
        base.BeginPopup();
        SetServiceIcon();
    }

    public void SetServiceIcon()
    {
        _serviceImage.sprite = _androidServiceSprite;
    }

    public void ConnectFacebook()
    {
        Close();
        PopupMachine.Spawn(new FacebookConnectPopup(), true);
    }

    public void ConnectServices()
    {
        Close();

        // When the player is already logged in, this button only closes the popup.
        if (!GameService.Service.IsLoggedIn)
        {
            GameService.Service.Login((result, user) =>
                {
                    Debug.Log("Game Service Initialization result: " + result.Succeeded);
                    ParseModule.UserController.CheckGameService(() =>
                        {
                            Debug.Log("Checked Game Service");
                        });
                });
        }
    }

    public void MaybeLater()
    {
        Close();
    }
}
