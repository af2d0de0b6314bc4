/*
 * Lists friends two per row in a tiled view whose rows are reused, so the player can select some
 * friends and send them a level challenge. SetUp asks the tiler for enough rows for half the
 * friends, rounded up, and registers UpdatePanel as the callback that fills a row. The friend data
 * sits in an array parallel to friends, and a friend's index decides its column: even indexes go
 * left and odd ones go right. Each profile picture is fetched once and kept in that data, so
 * reused rows show it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SocialModule;
using ParseModule;

public class BeatFriendContentTiler : MonoBehaviour
{

    public ElementTiler tiler;
    public ISocialUser[] friends;
    private FriendPanelData[] data;
    private InvitableFriendPair[] panels;
    public Sprite defaultProfile;
    private bool defaultSelectionState = true;
    private bool selectionState;
    private int _level;

    public void SetUp(ISocialUser[] invFriends, int level)
    {
        _level = level;
        friends = invFriends;
        selectionState = defaultSelectionState;
        // For example, 5 friends give ceil(2.5) = 3 rows, and UpdatePanel hides the last row's
        // right slot. The data is built after the tiler is set up, and the visible rows are filled
        // afterwards.
        panels = GetPanelBehaviours(tiler.SetUp(Mathf.CeilToInt(friends.Length / 2f), UpdatePanel));
        data = FormatFriendData(friends);

        UpdateInitialPanels();
    }

    //only update the panels that are enabled, needed due to the unity async bug with .SetActive calls
    private void UpdateInitialPanels()
    {
        // At setup, row i shows content row i.
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].gameObject.activeSelf)
            {
                UpdatePanel(i, i);
            }
        }
    }
    //Needed due to the async delay in unity for setting an object active, required a delay. 
    private void UpdatePanelPictures()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].gameObject.activeSelf)
            {
                panels[i].panelLeft.UpdateProfilePicture();
                panels[i].panelRight.UpdateProfilePicture();
            }
        }
    }

    private FriendPanelData[] FormatFriendData(ISocialUser[] friends)
    {
        FriendPanelData[] dataList = new FriendPanelData[friends.Length];
        for (int i = 0; i < friends.Length; i++)
        {
            // Every friend starts selected, because defaultSelectionState is true.
            dataList[i] = new FriendPanelData(friends[i].Id, friends[i].Name, defaultSelectionState, i);
        }
        return dataList;
    }

    private InvitableFriendPair[] GetPanelBehaviours(GameObject[] panels)
    {
        InvitableFriendPair[] pairs = new InvitableFriendPair[panels.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            pairs[i] = panels[i].GetComponent<InvitableFriendPair>();
        }
        return pairs;
    }

    public void UpdatePanel(int panel, int content)
    {
        // content is a row index, and doubling it gives the left friend's index; row 2 shows
        // friends 4 and 5, and with 5 friends the check below hides the right slot because 5 >= 5.
        content *= 2;
        UpdateSubPanel(panel, content);
        UpdateSubPanel(panel, content + 1);
        if (content + 1 >= data.Length)
        {
            panels[panel].panelRight.Active = false;
        }
        else if (!panels[panel].panelRight.Active)
        {
            panels[panel].panelRight.Active = true;
        }
    }

    public void UpdateSubPanel(int panel, int content)
    {
        if (content >= data.Length)
        {
            return;
        }
        // The column follows the parity of the friend index.
        bool left = content % 2 == 0;
        FriendPanel fPanel = left ? panels[panel].panelLeft : panels[panel].panelRight;
        fPanel.SetUp(data[content]);
        DownloadProfile(content, fPanel);
    }

    public void DownloadProfile(int content, FriendPanel friend)
    {
        // A positive status reuses the saved sprite. A negative one starts a single download and
        // sets the status to zero, so the friend is not requested again while waiting. A status of
        // zero does nothing.
        if (data[content].profileRetrievalStatus > 0)
        {
            friend.profile.sprite = data[content].profile;
        }
        else if (data[content].profileRetrievalStatus < 0)
        {
            data[content].profileRetrievalStatus = 0;
            data[content].profile = defaultProfile;
            SocialNetwork.Service.RetrieveProfilePicture(friends[content].Id, (SocialModule.Result result, Texture2D pic) =>
            {
                // A failed download leaves the status at zero, so that friend is not requested
                // again.
                if (String.IsNullOrEmpty(result.error)) SaveProfilePic(content, pic);
            });
        }
    }

    private void SaveProfilePic(int friend, Texture2D picture)
    {
        friend %= data.Length;
        Sprite spriteProfile = SpriteTools.SpriteFromTexture(picture);
        friends[friend].Avatar = picture;
        data[friend].profile = spriteProfile;
        data[friend].profileRetrievalStatus = 1;
        // Refreshes every visible row, because the friend's row may have been reused while the
        // download was running.
        UpdatePanelPictures();
    }

    public void ToggleFriends()
    {
        // The flip works from one shared state rather than per friend, so any mix of manual
        // selections all turns into the new state.
        selectionState = !selectionState;
        ToggleAllFriends(selectionState);
    }

    private void ToggleAllFriends(bool state)
    {
        for (int i = 0; i < data.Length; i++)
        {
            data[i].selected = state;
        }

        for (int i = 0; i < panels.Length; i++)
        {
            var focusedPanels = panels[i];
            focusedPanels.panelLeft.UpdateSelectionStatus();
            focusedPanels.panelRight.UpdateSelectionStatus();
        }
    }


    public void SendChallenge()
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].selected)
            {
                ids.Add(data[i].socialNetworkId);
            }
        }

        // Nothing is sent when no friend is selected; the message carries the level number as
        // text.
        if (ids.Count > 0)
        {
            SocialConduit.SendMessages(ids, new Message("Challenge", _level.ToString()));
        }
    }


}
