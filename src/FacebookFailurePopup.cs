using System;
using I2.Loc;
using UserInterface.System;

//just a failure when it fails to add facebook to account (including other popups in between)
public class FacebookFailurePopup : Popup
{
    private Action _onComplete;

    public FacebookFailurePopup(Action onComplete)
    {
        _onComplete = onComplete;
    }

    protected override string UiToLoad
    {
        get { return "FacebookFailurePopup"; }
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
