/*
 * Asks which save to keep for the service it was created with. Begin hands the user id to the
 * spawned control. The control records the player's choice in isServer, and End runs the follow-up
 * before the base end.
 */
using I2.Loc;
using System;
using UserInterface.System;

public class ConflictPopup : Popup
{
    public enum Service
    {
        Facebook,
        GooglePlay,
        GameCenter,
        Generic,
        Mock
    }

    /// <summary>
    /// Set by the control's buttons and read in End to pick the follow-up.
    /// </summary>
    public bool isServer;

    private string _userId;
    private Action _onClose;

    public ConflictPopup(Service useService, string userId, Action onClose)
    {
        UsingService = useService;
        _userId = userId;
        _onClose = onClose;
    }

    protected override string UiToLoad
    {
        get { return "ConflictPopup"; }
    }

    public Service UsingService
    {
        get;
        private set;
    }

    public override void Begin()
    {
        base.Begin();

        var control = SpawnedControl as ConflictPopupControl;
        if (control == null)
        {
            return;
        }

        control.SetUserId(_userId);
    }

    public override void End()
    {
        Action callback;

        IState state = StateMachine.State;
        // Choosing the server copy during gameplay reloads into the splash state with an
        // existing-account message; the caller's action is not run in that case.
        if (state is GameState && isServer)
        {
            callback = delegate
            {
                StateMachine.LoadNewState(new SplashState(new GenericTextPopup(ScriptLocalization.Get("SPLASHFB_ExistingTitle"), ScriptLocalization.Get("SPLASHFB_Existing"), ScriptLocalization.Get("SPLASHFB_Continue"))));
            };
        }
        else
        {
            callback = _onClose;
        }

        if (callback != null)
        {
            callback();
        }

        base.End();
    }
}
