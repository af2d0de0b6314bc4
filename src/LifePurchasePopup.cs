/*
 * Confirmation popup for buying lives that stores an action from its creator and runs it, if
 * present, when CallCallback is invoked.
 */
using System;
using UnityEngine;
using ParseModule;
using UserInterface;
using UserInterface.System;

public class LifePurchasePopup : Popup
{

    private Action _callback;

    public LifePurchasePopup(Action callback)
    {
        _callback = callback;
    }


    protected override string UiToLoad
    {
        get
        {
            return "LifePurchasePopup";
        }
    }

    public void CallCallback()
    {
        if (_callback != null)
            _callback();
    }
}
