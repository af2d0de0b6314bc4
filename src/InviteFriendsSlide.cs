/*
 * Holds references for a friend row with a toggle, name text and avatar image; only the name can
 * be set, and the toggle is exposed read-only.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendsSlide : MonoBehaviour
{
    [SerializeField]
    Toggle _toggleButton;
    public Toggle ToggleButton
    {
        get
        {
            return _toggleButton;
        }
    }

    [SerializeField]
    Text _nameText;

    [SerializeField]
    Image _avatarImage;

    public void SetText(string newText)
    {
        _nameText.text = newText;
    }
    public void Selected(bool selected)
    {

    }

}
