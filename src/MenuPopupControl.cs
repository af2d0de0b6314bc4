/*
 * Runs the options menu popup. On entry it syncs its widgets with current state: the connection
 * label, the service icon, the language tick, and the audio mute and volume settings. Its buttons
 * change audio settings, switch language, open external pages or credits, return to the splash
 * state, and connect or disconnect the social network. Most actions that close the menu or leave
 * it ignore presses while the popup is animating.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using I2.Loc;

public class MenuPopupControl : AnimatedPopupControl
{
	/// <summary>
	/// The array is indexed by language id, and SetLanguageSelected reparents the tick under the
	/// matching button. The attribute lets data stored under the earlier field name still load.
	/// </summary>
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("_laguangeButtons")]
	private Transform[] _languageButtons;

	[SerializeField]
	private Transform _languageTick;

    [SerializeField]
    private Text _connectionText;

    [SerializeField]
    private Toggle _musicToggle;

	[SerializeField]
	private Toggle _effectsToggle;

	[SerializeField]
	private VersionDisplay _versionDisplay;

	[SerializeField]
	private UsernameDisplay _usernameDisplay;

    [SerializeField]
    private Slider _musicSlider;

    [SerializeField]
    private Slider _effectsSlider;

    [SerializeField]
    private Image _serviceImage;

    [SerializeField]
    private Sprite _androidServiceSprite;

    [SerializeField]
    private Sprite _iosServiceSprite;

    /// <summary>
    /// Runs after the base entry so labels, icon and tick are correct when shown.
    /// </summary>
    public override void BeginPopup()
    {
        base.BeginPopup();
        UpdateConnectionText();
        SetServiceIcon();
        SetLanguageSelected(LanguageGlobal.GetCurrentId());

        // With no audio pool, the toggles and sliders keep whatever values they already had.
        if (AudioPool.Instance == null)
        {
            return;
        }

        // The toggles show the muted state, so a toggle that is on means that channel is silent.
        _musicToggle.isOn = AudioPool.Instance.MusicMuted;
        _effectsToggle.isOn = AudioPool.Instance.EffectsMuted;
        _musicSlider.value = AudioPool.Instance.MusicVolume;
        _effectsSlider.value = AudioPool.Instance.EffectsVolume;
    }

    public void SetServiceIcon()
    {
        _serviceImage.sprite = _androidServiceSprite;
    }

    /// <summary>
    /// The same button toggles between the two actions, according to the social network's current
    /// login state.
    /// </summary>
    public void PressConnection()
    {
        if (SocialModule.SocialNetwork.Service.IsLoggedIn)
        {
            Disconnect();
        }
        else
        {
            Connect();
        }
    }

    private void Connect()
    {
        if (IsAnimating)
        {
            return;
        }

        // The menu closes before the connect popup is spawned.
        Close();

        PopupMachine.Spawn(new FacebookConnectPopup(), false);
    }

    private void Disconnect()
    {
        if (IsAnimating)
        {
            return;
        }

        Close();
        // Logout and the follow-up popup only happen if the player confirms in the confirmation
        // popup.
        System.Action logoutCallback = () =>
            {
                SocialConduit.Logout();
                PopupMachine.Spawn(new FacebookDisconnectedPopup(), true);
            };

        Popup popup = new FacebookDisconnectConfirmPopup(logoutCallback);

        // Outside the splash state, the confirmation popup is handed to a new SplashState rather
        // than spawned here. Inside it, the popup is spawned directly.
        if (StateMachine.State.GetType() != typeof(SplashState))
        {
            StateMachine.LoadNewState(new SplashState(popup));
        }
        else
        {
            PopupMachine.Spawn(popup, true);
        }
    }

    private void UpdateConnectionText()
    {
        // The label names the opposite action: a logged-in player sees the disconnect term, anyone
        // else sees connect.
        string termId = SocialModule.SocialNetwork.Service.IsLoggedIn
            ? "OPTP_Disconnect"
            : "OPTP_Connect";

        _connectionText.text = ScriptLocalization.Get(termId);
    }

    public void GameServiceTap()
    {
        if (SocialModule.GameService.Service.IsLoggedIn)
        {
            SocialModule.GameService.Service.ShowAchievements();
        }
        else
        {
            // The game-service check runs in the login callback whatever the result, because only
            // Succeeded is logged and nothing branches on it.
            SocialModule.GameService.Service.Login((result, user) =>
                {
                    Debug.Log("Game Service Initialization result: " + result.Succeeded);
                    ParseModule.UserController.CheckGameService(() =>
                        {
                            Debug.Log("Checked Game Service");
                        });
                });
        }
    }

	/// <summary>
	/// This and the three audio setters below silently do nothing when there is no audio pool.
	/// </summary>
	public void DisableMusic(bool disable)
	{
		if (AudioPool.Instance == null)
		{
			return;
		}

		AudioPool.Instance.MusicMuted = disable;
	}

	public void DisableSfx(bool disable)
	{
		if (AudioPool.Instance == null)
		{
			return;
		}

		AudioPool.Instance.EffectsMuted = disable;
	}

    public void SetMusic(float amount)
    {
        if (AudioPool.Instance == null)
        {
            return;
        }

        AudioPool.Instance.MusicVolume = amount;
    }

    public void SetSfx(float amount)
    {
        if (AudioPool.Instance == null)
        {
            return;
        }

        AudioPool.Instance.EffectsVolume = amount;
    }

    private void SetLanguageSelected(int index)
    {
        // Passing false keeps the tick's local position, so it sits in the same spot on whichever
        // button it is moved to.
        _languageTick.SetParent(_languageButtons[index], false);
    }

	public void SelectLanguage(int index)
	{
        SetLanguageSelected(index);
        // The language is changed before the texts are refreshed, so the connection label and the
        // version and username displays pick up the new language.
        LanguageGlobal.Change(index);
        UpdateConnectionText();

        if (_versionDisplay != null)
        {
            _versionDisplay.Reset();
        }

        if (_usernameDisplay != null)
        {
            _usernameDisplay.Reset();
        }
    }

    /// <summary>
    /// These three page links ignore taps while the popup is animating. Credits below has no such
    /// check.
    /// </summary>
    public void TermsOfService()
    {
        if (IsAnimating)
        {
            return;
        }

        Application.OpenURL("http://www.studio.example/terms.php");
    }

    public void PrivacyPolicy()
    {
        if (IsAnimating)
        {
            return;
        }

        Application.OpenURL("http://www.studio.example/privacy.php");
    }

    public void Support()
    {
        if (IsAnimating)
        {
            return;
        }

        Application.OpenURL("https://support.studio.example/hc/");
    }

    public void Credits()
    {
        PopupMachine.Spawn(new CreditsPopup(), true);
    }

    public void BackHome()
    {
        if (IsAnimating)
        {
            return;
        }

        // The menu closes before the new splash state loads.
        Close();
        StateMachine.LoadNewState(new SplashState());
    }
}
