/*
 * Controls the invite-friends popup. On start it loads invitable friends into a FriendContentTiler
 * with everyone preselected, shows avatars of stored referrals, and grants a currency reward once
 * five or more referrals exist. Send reads the selected names and ids, logs analytics, sends a
 * single or group request through the social network, trims groups of 50 or more to 49 random
 * picks, and closes at once. When the request reports the dialog was not closed, the invited names
 * are added as referrals and a confirmation popup appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using ParseModule;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class InviteFriendsPopupControl : AnimatedPopupControl
{
    private const int RewardMoney = 20;
    
    [SerializeField]
    private FriendContentTiler _tiler;

    [Header("Selection")]
    [SerializeField]
    private Toggle _selectAllButton;

    [Header("Scroll")]
    [SerializeField]
    private RectTransform _scrollTransform;

    [SerializeField]
    [Header("Content")]
    private InviteFriendsSlide _friendSlidePrefab;
    [SerializeField]
    private Image[] _avatars;
    [SerializeField] 
    private GameObject _bottom;
    
    public void Send()
    {
        // Ignored while the popup animates, so a tap during opening or closing sends nothing.
        if(IsAnimating)
            return;
        List<string> friendsToSend = _tiler.RetrieveSelectedNames();
        // Names and ids come from the same walk over the tiler's view, so they are parallel lists.
        List<string> ids = _tiler.RetrieveSelected();
        if (friendsToSend.Count == 0)
            return;

        RecordInviteAnalytics(friendsToSend.Count);

        if (friendsToSend.Count == 1)
        {
            // A single invite goes to ids[0] with a localized message and title.
            SocialNetwork.Service.SendRequest(ScriptLocalization.Get("FBPOPUP_InvReqMsg"), ids[0], ScriptLocalization.Get("FBPOPUP_InvReqTitle"), delegate(Result result, bool closed)
            {
                if (!closed)
                {
                    AddFriendsToReferrals(friendsToSend);
                    MessageSentPopup();
                }
                Debug.Log(string.Format("Message send succedded {0} error {1} closed {2}", result.Succeeded, result.error, closed));
            });
        }
        else
        {
            // At 50 or more selections a random 49 are kept, and the names are trimmed to match,
            // so referrals record only those invited; 60 selected give 49 sent.
            var friends = ids.Count >= 50 ? CullTheHerd(ids, ref friendsToSend): ids.ToArray();
            SocialNetwork.Service.SendGroupRequest(ScriptLocalization.Get("FBPOPUP_InvReqMsg"), friends, ScriptLocalization.Get("FBPOPUP_InvReqTitle"), delegate(Result result, bool closed)
            {
                // Referrals and the confirmation are added only when closed is false.
                if (!closed)
                {
                    AddFriendsToReferrals(friendsToSend);
                    MessageSentPopup();
                }
                Debug.Log(string.Format("Message send succedded {0} error {1} closed {2}", result.Succeeded, result.error, closed));
            });
        }
        // Closes without waiting for the request callback.
        Close();
    }

    private static void RecordInviteAnalytics(int length)
    {
        string name = SocialNetwork.Service.NetworkName;
        // Events are cumulative. A count of 1 fires only Invited Friend; 12 fires Invited Multiple
        // Friends, 5+ and 10+; 50 fires every threshold from 5+ to 50+.
        if (length > 1)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Multiple Friends", name));
        }
        else
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend", name));
            return;
        }
        if (length >= 5)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (5+)", name));
        }
        if (length >= 10)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (10+)", name));
        }
        if (length >= 15)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (15+)", name));
        }
        if (length >= 30)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (30+)", name));
        }
        if (length >= 50)
        {
            AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (50+)", name));
        }
    }

    private string[] CullTheHerd(List<string> friendIds, ref List<string> names)
    {
        // Draws 49 without replacement by removing each pick from both lists at the same index,
        // which keeps names paired with ids. Both caller lists lose the picked entries, and names
        // is then replaced by the picked names in draw order.
        string[] trimmedSet = new string[49];
        List<string> trimmedNames = new List<string>();
        for (int i = 0; i < trimmedSet.Length; i++)
        {
            int random = UnityEngine.Random.Range(0, friendIds.Count);
            trimmedSet[i] = friendIds[random];
            trimmedNames.Add(names[random]);
            friendIds.RemoveAt(random);
            names.RemoveAt(random);
        }
        names = trimmedNames;
        return trimmedSet;
    }

    private void AddFriendsToReferrals(List<string> friends)
    {
        for (int i = 0; i < friends.Count; i++)
        {
            Debug.Log("Adding friend " + friends[i] + " to referrals");
            // Referrals are keyed by display name here, not by id.
            SocialController.AddNewReferral(friends[i]);
        }
    }
    
    private void Start()
    {
        // When logged out there is no friend list, no avatars and no reward.
        if (!SocialNetwork.Service.IsLoggedIn)
            return;
        var overlay = AsyncOverlay.Open(string.Empty);
        SocialNetwork.Service.RetrieveInvitableFriends(delegate(Result result, ISocialUser[] friends)
        {
            // The overlay closes on success and on failure; on failure the tiler stays unset.
            overlay.Close();
            if(!result.Succeeded)
                return;
            // Downloads pictures by link, preselects every friend and applies no enabled check.
            _tiler.SetUp(friends,true,true,null);
        });
        var referrals = SocialConduit.RetreiveReferrals();
        // Fills avatars from the first referrals, up to the number of avatar slots.
        for (int i = 0; i < Mathf.Min(referrals.Count, _avatars.Length); i++)
            LoadAvatar(_avatars[i], referrals[i].Id);
        //check if the friend count is enough
        if (referrals.Count >= 5)
        {
            var referralIds = new List<string>();
            // Consumes the first five referrals by name, then grants the reward.
            for (int i = 0; i < 5; i++)
                referralIds.Add(referrals[i].Name);
            SocialController.RemoveAcceptedReferral(null, referralIds, null);
            GivePrize();
        }
    }

    private void LoadAvatar(Image image , string id)
    {
        SocialNetwork.Service.RetrieveProfilePicture(id, (result, img) =>
        {
            // Unity reports a destroyed Image as null, so a picture arriving after the popup is
            // gone is dropped.
            if (image == null)
                return;
            if (result.Succeeded)
                image.sprite = SpriteTools.SpriteFromTexture(img);
        });
    }

    private void GivePrize()
    {
        WalletController.Currency += RewardMoney;
        // Saves the user after changing the currency.
        UserController.Save();
    }

    private void MessageSentPopup()
    {
        string message = ScriptLocalization.Get("MSGSENT_Invitation");
        PopupMachine.Spawn(new GenericTextPopup(ScriptLocalization.Get("BEATF_Success"), message, null), true);
    }
}
