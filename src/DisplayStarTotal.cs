/*
 * At Start, writes the user's total star count into the label through _formatString. The update is
 * skipped when there is no label or no local user.
 */
using UnityEngine;
using UnityEngine.UI;
using ParseModule;

public class DisplayStarTotal : MonoBehaviour
{
    [SerializeField]
    private Text _displayText;
    [SerializeField]
    private string _formatString = "{0}";

    private void Start()
    {
        if (_displayText == null)
        {
            return;
        }

        if (UserController.LocalUser == null)
        {
            return;
        }
        _displayText.text = string.Format(_formatString, GameStateController.RetrieveUserTotalStarCount());
    }
}
