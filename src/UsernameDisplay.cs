/*
 * Writes the local user's username into a localized format string on Start; Reset runs the same
 * formatting again.
 */
using Parse;
using UnityEngine.UI;

public class UsernameDisplay : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private Text _displayText;
    [UnityEngine.SerializeField]
    private string _localizedTag;

    private void Start()
    {
        if (_displayText == null || _localizedTag == null)
            return;
        // The localized string receives the username as its {0} argument.
        _displayText.text = string.Format(I2.Loc.ScriptLocalization.Get(_localizedTag), ParseModule.UserController.LocalUser.Username);
    }

    public void Reset()
    {
        Start();
    }
}
