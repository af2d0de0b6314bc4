/*
 * Life popup carrying one flag, set at construction, that tells its control whether it was opened
 * in the purchase flow.
 */
using UnityEngine;
using UnityEngine.UI;
using ParseModule;
using SocialModule;
using UserInterface;
using UserInterface.System;
using I2.Loc;

public class LifePopup : Popup
{
    public bool IsPurchaseFlow { get; private set; }

    public LifePopup(bool purchaseFlow = false)
    {
        IsPurchaseFlow = purchaseFlow;
    }

    protected override string UiToLoad
    {
        get
        {
            return "LifePopup";
        }
    }
}
