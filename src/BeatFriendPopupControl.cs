/*
 * Shows the result after the player passes one or more friends on a level and lets the player
 * challenge them. SetUp fills in the player and the first overtaken friend and stores the data. It
 * also fetches the friend's picture in the background, builds the score rows and plays a sound.
 * LetThemKnow and SendToAll then send challenge messages that carry the level data. Every button
 * handler reads the stored data, the replaced friend and the rows, so SetUp must run first.
 */
using System.Collections.Generic;
using I2.Loc;
using SocialModule;
using SocialModule.Network;
using UnityEngine;
using UnityEngine.UI;

public class BeatFriendPopupControl : AnimatedPopupControl
{
    [Header("Avatars")]
    [SerializeField]
    private Image _friendImage;
    [SerializeField]
    private Image _playerImage;

    [SerializeField]
    [Header("Names")]
    private Text _friendName;
    [SerializeField]
    private Text _playerName;

    [Header("Scores")]
    [SerializeField]
    private Text _friendScore;
    [SerializeField]
    private Text _playerScore;

    [SerializeField]
    [Header("Social Panel")]
    private MiniScorePanel _scorePanel;

    [Header("Buttons")]
    [SerializeField]
    private GameObject _letThemKnow;
    [SerializeField]
    private Button _sendToAll;
    [SerializeField]
    private GameObject _continue;

    /// <summary>
    /// First entry of the overtaken friends list; the feed post and the follow-up challenge in
    /// LetThemKnow both go to this friend's id.
    /// </summary>
    private ISocialPlayer _replacedFriend;
    private BeatFriendData _data;
    /// <summary>
    /// Rows returned by the score panel; stays null when there is no panel or the user is logged
    /// out, which makes SendToAll a no-op.
    /// </summary>
    private List<MiniScoreControl> _miniScores;

    /// <summary>
    /// Posts to the replaced friend through the social network. In the post's callback it hides the
    /// let-them-know button, shows continue and sends that friend a challenge.
    /// </summary>
    public void LetThemKnow()
    {
        string friendLinkName = ScriptLocalization.Get("FBPOPUP_LinkName");
        string linkDescription = ScriptLocalization.Get("FBPOPUP_LinkDescription");
        const string linkPicture = "http://i.imgur.com/ZSjOcwL.png";

        SocialNetwork.Service.Post(_replacedFriend.User.Id, string.Empty, friendLinkName, string.Empty, linkDescription, linkPicture, string.Empty, string.Empty, string.Empty, string.Empty, null, delegate(Result result)
        {
            // The result is never read, so these steps run whether or not the post went through.
            SwapSocialButtons();

            SendChallengeMessage(_replacedFriend.User.Id);
        });
    }

    private void SwapSocialButtons()
    {
        _letThemKnow.SetActive(false);
        _continue.SetActive(true);
    }

    private void SendChallengeMessage(string id)
    {
        // Also used as each row's action in MiniScoreFromFriend, where it receives that row's user
        // id; the success popup appears only when sending reports true.
        SocialConduit.SendMessage(id, GetChallengeMessage(), sent =>
        {
            if (sent)
            {
                MessageSentPopup();
            }
        });
    }

    private ParseModule.Message GetChallengeMessage()
    {
        // Type "Challenge" with the level data serialized by FileIO as its body; needs _data from
        // SetUp.
        return new ParseModule.Message("Challenge", FileIO.Serialize(_data.levelData));
    }

    /// <summary>
    /// Needs at least one overtaken friend, since index 0 is read without a check.
    /// </summary>
    public void SetUp(BeatFriendData data)
    {
        _playerImage.sprite = SpriteTools.SpriteFromTexture(data.player.User.Avatar);
        _playerName.text = data.player.User.Name;
        _playerScore.text = data.player.GetLevelScore(data.levelData).ToString();

        _replacedFriend = data.overtakenFriends[0];
        // Stored before DisplaySocial, which reads the friends and level from _data.
        _data = data;

        // The picture arrives later; on failure the friend image keeps whatever sprite it already
        // had.
        SocialNetwork.Service.RetrieveProfilePicture(_replacedFriend.User.Id, delegate(Result result, Texture2D picture)
        {
            if (result.Succeeded)
            {
                _friendImage.sprite = SpriteTools.SpriteFromTexture(picture);
            }
        });
        _friendName.text = _replacedFriend.User.Name;
        _friendScore.text = _replacedFriend.GetLevelScore(data.levelData).ToString();

        DisplaySocial();

        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.beatAFriend);
    }

    private ISocialUser[] GetFriendsAsFBUsers(List<ISocialPlayer> friends)
    {
        var result = new ISocialUser[friends.Count];

        for (int i = 0; i < result.Length; i++)
        {
            result[i] = friends[i].User;
        }

        Debug.Log("You Overtook " + result.Length + " friends");
        return result;
    }

    public override void Close()
    {
        base.Close();

        // Runs after the base close and hands the level data to map navigation.
        LevelEndNavigation.MapReturn(_data.levelData, false);
    }

    public void SendToAll()
    {
        // No rows were built (no panel or logged out), so there is no one to send to.
        if (_miniScores == null)
        {
            return;
        }

        List<string> ids = new List<string>();
        for (int i = 0; i < _miniScores.Count; i ++)
        {
            // Skips the signed-in user's own row and any row already made non-interactable.
            if (_miniScores[i].Data.person.Id != SocialNetwork.Service.UserId && _miniScores[i].Interactable)
            {
                ids.Add(_miniScores[i].Data.person.Id);
                // Locked before sending, so a later tap skips this friend.
                _miniScores[i].Interactable = false;
            }
        }

        if (ids.Count == 0)
        {
            return;
        }
        // One recipient goes through SendChallengeMessage; two or more share one SendMessages
        // call, and only that path disables the send-to-all button.
        if (ids.Count == 1)
        {
            SendChallengeMessage(ids[0]);
        }
        else
        {
            SocialConduit.SendMessages(ids, GetChallengeMessage(), delegate(bool sent) 
            {
                if (sent)
                {
                    MessageSentPopup();
                }
                // Unity's overloaded equality reports a destroyed object as null, so the button is
                // left alone if the popup is gone by the time the reply arrives.
                if (this == null)
                {
                    return;
                }
                _sendToAll.interactable = false;
            });
        }
    }

    private string FirstName(string name)
    {
        // Keeps the text before the first space: "First Middle Last" gives "First", and a name
        // with no space comes back whole.
        return name.Split(' ')[0];
    }

    private void DisplaySocial()
    {
        if (_scorePanel == null)
        {
            return;
        }

        if (SocialNetwork.Service.IsLoggedIn)
        {
            _miniScores = _scorePanel.Init(GenerateMiniScores(_data.overtakenFriends, _data.levelData), false);
        }
        else
        {
            // The panel gets no rows and its return value is dropped, leaving _miniScores null.
            _scorePanel.Init(null, false);
        }
    }

    private List<MiniScoreData> GenerateMiniScores(List<ISocialPlayer> overtakenFriends, LevelData level)
    {
        Sprite challengeIcon = Resources.Load<Sprite>("ChallengeIcon");

        List<MiniScoreData> scores = new List<MiniScoreData>();
        // The player takes position 1 and friends follow in list order from 2, so two friends give
        // positions 1, 2 and 3; every row gets the challenge icon and action, the player's own row
        // included.
        scores.Add(MiniScoreFromFriend(SocialConduit.Player, 1, level, challengeIcon));

        for (int i = 0; i < overtakenFriends.Count; i ++)
        {
            scores.Add(MiniScoreFromFriend(overtakenFriends[i], i + 2, level, challengeIcon));
        }

        return scores;
    }

    private MiniScoreData MiniScoreFromFriend(ISocialPlayer player, int pos, LevelData level, Sprite challengeIcon)
    {
        return new MiniScoreData()
        {
            name = FirstName(player.User.Name),
            person = player.User,
            position = pos,
            score = player.GetLevelScore(level),
            spriteOverride = challengeIcon,
            actionOverride = SendChallengeMessage,
            messageType = "Challenge",
        };
    }

    private void MessageSentPopup()
    {
        // Uses the two-string constructor, so the button label is empty and the control hides the
        // button.
        UserInterface.System.PopupMachine.Spawn(new GenericTextPopup(ScriptLocalization.Get("BEATF_Success"), ScriptLocalization.Get("MSGSENT_Challenge")));
    }
}
