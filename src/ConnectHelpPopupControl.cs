/*
 * Shows help text and offers a way into the Facebook connect popup.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;

public class ConnectHelpPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private Text _mainText;

    public override void BeginPopup()
    {
        base.BeginPopup();

        if (_mainText == null)
        {
            return;
        }

        var popup = GetPopup<ConnectHelpPopup>();
        if (popup == null)
        {
            return;
        }

        // With no key the text falls back to the "LND_Help" entry; any other key is looked up as
        // given.
        if (popup.MessageTag == null)
        {
            _mainText.text = ScriptLocalization.Get("LND_Help");
        }
        else
        {
            _mainText.text = ScriptLocalization.Get(popup.MessageTag);
        }
    }

    public void Connect()
    {
        // This popup closes before the connect popup is spawned.
        Close();

        PopupMachine.Spawn(new FacebookConnectPopup(), true);
    }
}
