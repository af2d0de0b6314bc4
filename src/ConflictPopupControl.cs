/*
 * Lets the player settle an account conflict by keeping the server data or the local data.
 * BeginPopup picks the icon from the popup's service. UseServer and UseLocal record the choice on
 * the popup, swap the buttons for loading text and call the matching UserController method, which
 * closes this control when done. Facebook calls also pass the current access token and its expiry,
 * while Google Play, Game Center and Mock share the game-service calls.
 */
using I2.Loc;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class ConflictPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private GameObject _serverButton;
    [SerializeField]
    private GameObject _localButton;
    [SerializeField]
    private GameObject _loadingText;

    [SerializeField]
    private Image _serviceIcon;
    [SerializeField]
    private Sprite _facebookIcon;
    [SerializeField]
    private Sprite _googlePlayIcon;
    [SerializeField]
    private Sprite _gameServicesIcon;

    private string _userId = string.Empty;

    public void SetUserId(string id)
    {
        _userId = id;
    }

    /// <summary>
    /// Falls back to Generic when no ConflictPopup is attached; that leaves the icon empty and
    /// makes both choices only log.
    /// </summary>
    public ConflictPopup.Service GetService()
    {
        var popup = GetPopup<ConflictPopup>();
        return popup == null ? ConflictPopup.Service.Generic : popup.UsingService;
    }

    public override void BeginPopup()
    {
        base.BeginPopup();

        ConflictPopup.Service service = GetService();
        switch (service)
        {
            case ConflictPopup.Service.Facebook:
                _serviceIcon.sprite = _facebookIcon;
                break;
            case ConflictPopup.Service.GooglePlay:
                _serviceIcon.sprite = _googlePlayIcon;
                break;
            case ConflictPopup.Service.GameCenter:
                _serviceIcon.sprite = _gameServicesIcon;
                break;
            default:
                _serviceIcon.sprite = null;
                break;
        }
    }

    public void UseServer()
    {
        GetPopup<ConflictPopup>().isServer = true;
        // The buttons are hidden before the request starts, so a second choice can't be made while
        // it runs.
        DisableButtons();

        ConflictPopup.Service service = GetService();
        switch (service)
        {
            case ConflictPopup.Service.Facebook:
                UserController.RetrieveFacebookAccount(_userId, FB.AccessToken, FB.AccessTokenExpiresAt, Close);
                break;
            case ConflictPopup.Service.GooglePlay:
            case ConflictPopup.Service.GameCenter:
            case ConflictPopup.Service.Mock:
                UserController.RetrieveGameServiceAccount(_userId, Close);
                break;
            default:
                Debug.Log("Generic use server goes here if you wanna do anything with that");
                break;
        }
    }

    public void UseLocal()
    {
        GetPopup<ConflictPopup>().isServer = false;
        DisableButtons();

        ConflictPopup.Service service = GetService();
        switch (service)
        {
            case ConflictPopup.Service.Facebook:
                // Local choice: the local data overwrites the account tied to this Facebook id.
                UserController.OverwriteFacebookAccount(_userId, FB.AccessToken, FB.AccessTokenExpiresAt, Close);
                break;
            case ConflictPopup.Service.GooglePlay:
            case ConflictPopup.Service.GameCenter: 
            case ConflictPopup.Service.Mock:
                UserController.OverwriteGameServiceAccount(_userId, Close);
                break;
            default:
                Debug.Log("Generic use local goes here if you wanna do anything with that");
                break;
        }
    }

    private void DisableButtons()
    {
        _serverButton.SetActive(false);
        _localButton.SetActive(false);
        _loadingText.SetActive(true);
    }

    /// <summary>
    /// Left empty, so the back action does nothing here and one of the two choices is needed.
    /// </summary>
    public override void Escape()
    {
    }
}
