/*
 * Holds a title, a message, an optional button label and an optional callback for a reusable text
 * popup. The first constructor sets the label to an empty string, which the control treats as no
 * button. UseCallback runs the callback and does nothing when none was given.
 */
using System;
using UserInterface.System;

public class GenericTextPopup : Popup
{
    private readonly Action _callback;

    public GenericTextPopup(string title, string message, Action callback = null)
    {
        Title = title;
        Message = message;
        Button = string.Empty;
        _callback = callback;
    }

    public GenericTextPopup(string title, string message, string button, Action callback = null)
    {
        Title = title;
        Message = message;
        Button = button;
        _callback = callback;
    }

    protected override string UiToLoad
    {
        get { return "GenericTextPopup"; }
    }

    public string Title
    {
        get;
        private set;
    }

    public string Message
    {
        get;
        private set;
    }

    public string Button
    {
        get;
        private set;
    }

    public void UseCallback()
    {
        if (_callback != null)
        {
            _callback();
        }
    }
}
