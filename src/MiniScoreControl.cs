/*
 * Fills one leaderboard row from a MiniScoreData and can send that person a life. Setting Data or
 * calling SetData stores the data and the crown flag, then refreshes the labels, picture, button
 * state, sprite and crown. SendLife runs the row's action override when one is given, or else
 * sends a Life message and disables the button once the send completes.
 */
using UnityEngine.UI;
using UnityEngine;
using SocialModule;
using System.Globalization;
using I2.Loc;
using UserInterface.System;
using UserInterface;

public class MiniScoreControl : MonoBehaviour
{
    [SerializeField]
    private Text _positionLabel;

    [SerializeField]
    private Text _scoreLabel;

    [SerializeField]
    private Text _nameLabel;

    [SerializeField]
    private Image _userImage;

    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Button _button;

    private MiniScoreData _data;

    public bool Interactable
    {
        get
        {
            // Reads the button's effective interactable state, which also depends on any parent
            // canvas groups.
            return _button.IsInteractable();
        }
        set
        {
            _button.interactable = value;
        }
    }

    private bool _showCrown;
    [SerializeField]
    private Image _crown;

    public MiniScoreData Data
    {
        get
        {
            return _data;
        }
        set
        {
            // The setter always clears the crown flag, since SetData defaults showCrown to false.
            SetData(value);
        }
    }

    public void SetData(MiniScoreData newData, bool showCrown = false)
    {
        _data = newData;
        _showCrown = showCrown;
        Refresh();
    }

    private void Refresh()
    {
        if (_positionLabel != null)
        {
            _positionLabel.text = string.Format("#{0}", _data.position);
        }
        if (_scoreLabel != null)
        {
            // The score is rounded and gets invariant group separators, so 12345.6 shows as
            // 12,346.
            _scoreLabel.text = Mathf.RoundToInt(_data.score).ToString("N0", CultureInfo.InvariantCulture);
        }
        if (_nameLabel != null)
        {
            _nameLabel.text = _data.name;
        }
        if (_userImage != null)
        {
            // The picture arrives through a callback that may run after the row is gone, so the
            // image is checked for null before use.
            SocialNetwork.Service.RetrieveProfilePicture(_data.person.Id, (Result result, Texture2D pic) =>
            {
                if (string.IsNullOrEmpty(result.error) && _userImage != null)
                {
                    _userImage.sprite = SpriteTools.SpriteFromTexture(pic);
                }
            });
        }

        // The button is turned off on the local user's own row and when gating forbids another
        // message of this type. Refresh never turns it back on.
        if (_data.person.Id == SocialNetwork.Service.UserId || !MessageTimeGating.CanSendMessage(_data.person.Id, _data.messageType))
        {
            _button.interactable = false;
        }

        if (_data.spriteOverride != null)
        {
            _buttonImage.sprite = _data.spriteOverride;
        }

        // The crown is only ever switched on, so a row given new data keeps a crown it already
        // shows.
        if (_showCrown && _data.position == 1)
        {
            _crown.gameObject.SetActive(true);
        }
    }

    private void TintImageDark(Image image)
    {
        Color sourceColor = image.color;
        image.color = new Color(sourceColor.r / 2f, sourceColor.g / 2f, sourceColor.b / 2f, sourceColor.a);
        _button.enabled = false;
    }

    public void SendLife()
    {
        // Once disabled, the row ignores further taps.
        if (!_button.interactable)
        {
            return;
        }
        Debug.Log(string.Format("Sending a message to {0}({1})", _data.person.Name, _data.person.Id));

        if (_data.actionOverride != null)
        {
            _data.actionOverride(_data.person.Id);
        }
        else
        {
            SocialConduit.SendMessage(_data.person.Id, new ParseModule.Message("Life"), (bool sent) =>
            {
                if (sent)
                {
                    MessageSentPopup();
                }
                // The callback can run after the row is destroyed. Unity's null check then skips
                // the button, though the popup still appears.
                if (this == null)
                {
                    return;
                }
                _button.interactable = false;
            });
        }
    }

    private void MessageSentPopup()
    {
        PopupMachine.Spawn(new GenericTextPopup(ScriptLocalization.Get("BEATF_Success"), ScriptLocalization.Get(string.Format("MSGSENT_{0}", _data.messageType)), null));
    }
}
