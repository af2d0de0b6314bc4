/*
 * A popup for the message list. After the base Begin, it asks its control to fetch and lay out the
 * messages, and does nothing if the control is missing.
 */
using UnityEngine;
using UserInterface;
using UserInterface.System;

public class MessagesPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "MessagesPopup"; }
    }

    public override void Begin()
    {
        base.Begin();
        MessagesPopupControl control = GetControl<MessagesPopupControl>();

        if (control == null)
        {
            return;
        }

        control.FetchMessages();
    }
}
