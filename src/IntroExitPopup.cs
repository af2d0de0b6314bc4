/*
 * Popup holding the action to run when the player leaves through TreeExit; a null action is
 * skipped.
 */
using System;
using I2.Loc;
using UserInterface.System;

public class IntroExitPopup : Popup
{
    private readonly Action _callback;

    public IntroExitPopup(Action callback)
    {
        _callback = callback;
    }

    protected override string UiToLoad
    {
        get { return "IntroExitPopup"; }
    }

    public void CallCallback()
    {
        if (_callback != null)
        {
            _callback();
        }
    }
}
