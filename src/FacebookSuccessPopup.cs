using System;
using I2.Loc;
using UserInterface.System;

//just a success when a user successfully connects their account to facebook (including other popups in between)
public class FacebookSuccessPopup : Popup
{
    private Action _onComplete;

    public FacebookSuccessPopup(Action onComplete)
    {
        _onComplete = onComplete;
    }

    protected override string UiToLoad
    {
        get { return "FacebookSuccessPopup"; }
    }

    public override void End()
    {
        if (_onComplete != null)
        {
            _onComplete();
        }
        base.End();
    }
}
