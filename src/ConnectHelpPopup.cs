/*
 * Popup carrying an optional localization key for its help text; null means the control uses its
 * default.
 */
using UserInterface.System;

public class ConnectHelpPopup : Popup
{
    private readonly string _messageTag;

    public ConnectHelpPopup(string messageTag)
    {
        _messageTag = messageTag;
    }

    protected override string UiToLoad
    {
        get { return "ConnectHelpPopup"; }
    }

    public string MessageTag
    {
        get { return _messageTag; }
    }
}
