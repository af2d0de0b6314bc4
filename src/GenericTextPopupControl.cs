/*
 * Fills the text popup's labels from its popup and runs the popup's callback when it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericTextPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _messageText;
    [SerializeField]
    private Text _buttonText;
    [SerializeField]
    private GameObject _button;

    public override void BeginPopup()
    {
        base.BeginPopup();

        GenericTextPopup popup = GetPopup<GenericTextPopup>();
        if (popup == null)
        {
            return;
        }

        _titleText.text = popup.Title;
        _messageText.text = popup.Message;
        _buttonText.text = popup.Button;
        // An empty label hides the button, as the two-string constructor produces.
        _button.SetActive(popup.Button.Length != 0);
    }

    public override void Close()
    {
        // The callback runs after the base close, and only when a GenericTextPopup is attached.
        base.Close();

        GenericTextPopup popup = GetPopup<GenericTextPopup>();
        if (popup == null)
        {
            return;
        }

        popup.UseCallback();
    }
}
