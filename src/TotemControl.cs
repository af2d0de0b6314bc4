/*
 * Runs the totem screen: it links the lever to the slider, hides and shows buttons around a spin,
 * and manages a tutorial overlay. The overlay appears on a first visit when no completion key is
 * stored, and again after the slider sits idle, but only while the player has spin tokens. A
 * continue button and a pulsing buy animation appear when tokens run out, kept current through the
 * tokens event that Start subscribes to and OnDestroy removes.
 */
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class TotemControl : UiControl
{
    private const string _TUT_PREF = "TotemTutorialComplete";
    [SerializeField] private Slider _totemSlider;
    [SerializeField] private LerpCanvasGroup _tutorialOverlay;
    [SerializeField] private LerpCanvasGroup _continueButton;
    [SerializeField] private LerpCanvasGroup _optionsMenu;
    [SerializeField] private Animator _buyAnimator;
    [SerializeField] private RuntimeAnimatorController _normAnim;
    [SerializeField] private RuntimeAnimatorController _pulseAnim;
    private float _ticker;
    private bool _tutorialComplete = true;

    private float _tickerMax = 8;

    private void ReadTutorialStatus()
    {
        // The key's presence, not its value, marks the tutorial as done.
        _tutorialComplete = PlayerPrefs.HasKey(_TUT_PREF);
        SetTutorialStatus(!_tutorialComplete, true);
    }

    private void SetTutorialStatus(bool isActive = false, bool isInstant = false)
    {
		//hacky token check so tut only occurs if a token is available
        if (GameStateController.GameState.SpinTokens <= 0)
        {
            isActive = false;
        }


        if (!isInstant)
        {
            _tutorialOverlay.SetVisible(isActive);
        }
        else
        {
            _tutorialOverlay.SetVisibleInstant(isActive);
        }
    }

    private void SetBuyPulse(bool pulse)
    {
        // Swapping the controller switches the buy button between pulsing and normal animation.
        _buyAnimator.runtimeAnimatorController = pulse ? _pulseAnim : _normAnim;
    }

    public void BackToMap()
    {
        if (TotemMachine.Instance.spinning)
        {
            return;
        }
        var state = StateMachine.State as TotemState;
        if (state == null)
        {
            return;
        }
        state.ExitTotem();
    }

    public void OpenStore()
    {
        UserInterface.Store.StorePopup.SpawnTotemStore(true);
    }

    private void Start()
    {
        TotemMachine.SetStartActions(HideButtons);
        TotemMachine.SetEndActions(ShowButtons);
        _continueButton.SetVisibleInstant(false);
        AudioPool.Instance.PlayNewMusic(AudioPool.Instance.Clips.totemMusic, null, 0.7f);
        ReadTutorialStatus();
        var lever = FindObjectOfType<TotemLever>();
        if (lever == null)
        {
            Debug.LogError("Could not find totem lever to link slider!", this);
            return;
        }

        // The subscription below happens only when a lever was found; the early return above skips
        // it.
        lever.Init(_totemSlider);

        _continueButton.SetVisible(GameStateController.GameState.SpinTokens <= 0);
        TokenUpdated(GameStateController.GameState.SpinTokens);

        GameStateController.TokensUpdateEvent += TokenUpdated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameStateController.TokensUpdateEvent -= TokenUpdated;
    }

    private void TokenUpdated(int tokens)
    {
        // Token changes update the continue button and the pulse only while the button is already
        // visible; once it is hidden, ShowButtons has to bring it back.
        if (!_continueButton.GetVisible())
        {
            return;
        }

        _continueButton.SetVisible(tokens <= 0);
        SetBuyPulse(tokens <= 0);
    }

    public void SliderMoved()
    {
        // Any slider movement resets the idle timer; if the overlay is showing, it also records
        // the tutorial as done and fades the overlay out.
        _ticker = 0;
        if (!_tutorialOverlay.GetVisible())
        {
            return;
        }
        
        if (!_tutorialComplete)
        {
            PlayerPrefs.SetInt(_TUT_PREF, 1);
            _tutorialComplete = true;
        }
        SetTutorialStatus();
    }

    public void HideButtons()
    {
        _optionsMenu.SetVisible(false);
        _continueButton.SetVisible(false);
        SetBuyPulse(false);
    }

    public void ShowButtons()
    {
        _ticker = 0;
        _optionsMenu.SetVisible(true);
        _continueButton.SetVisible(GameStateController.GameState.SpinTokens <= 0);
        SetBuyPulse(GameStateController.GameState.SpinTokens <= 0);
    }

    public void OpenOptions()
    {
        PopupMachine.Spawn(new MenuPopup(), true);
    }

    //have the overlay turn on after a period of no action
    private void Update()
    {
        // Idle time counts only while the overlay is hidden, the player has tokens and no popup is
        // open.
        if (_tutorialOverlay.GetVisible() || GameStateController.GameState.SpinTokens <= 0 || PopupMachine.IsPopupActive)
        {
            return;
        }
        _ticker += Time.deltaTime;
        if (_ticker <= _tickerMax)
        {
            return;
        }

        _ticker = 0;
        // The first prompt comes after 8 idle seconds, and later ones after 10.
        _tickerMax = 10;
        _tutorialOverlay.SetVisible(true);
    }
}
