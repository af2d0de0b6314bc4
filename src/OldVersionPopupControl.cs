/*
 * Both the update button and the escape key open the configured store URL. Escape therefore never
 * closes this popup.
 */
using UnityEngine;
using UserInterface.System;

public class OldVersionPopupControl : AnimatedPopupControl
{
    public void OpenUpdate()
    {
        Application.OpenURL(ParseModule.ConfigController.Config.StoreUrl);
    }

    public override void Escape()
    {
        OpenUpdate();
    }
}
