/*
 * Drives a tiled list of invitable friends. SetUp builds panel data from the social users, asks
 * ElementTiler for panels, and registers UpdatePanel as its fill callback. Three arrays hold the
 * same FriendPanelData objects: facebookOrderedFriends in the original order, friendsAsc sorted by
 * name, and data, the filtered view that panel contents index into. Update polls the name field
 * and re-filters whenever its text changes. Each profile picture is downloaded once and cached on
 * the shared data object, after which the visible panels are refreshed.
 */
using System;
using UnityEngine;
using SocialModule;
using SocialModule.Network;


public class FriendContentTilerDemo : MonoBehaviour {

    public ElementTiler tiler;
	public SocialModule.ISocialUser[] friends;
    FriendPanelData[] data;
    FriendPanelData[] facebookOrderedFriends;
    FriendPanelData[] friendsAsc;

    InvitableFriend[] panels;

    public Sprite defaultProfile;

    bool defaultSelectionState = true;

    public UnityEngine.UI.InputField nameFilter;

    string currentFilter = string.Empty;

    public void SetUp(ISocialUser[] invFriends)
    {
        friends = invFriends;
        // Panels and data must both exist before UpdateVisiblePanels runs. currentFilter is synced
        // last so the first Update sees no change and does not re-filter.
        panels = GetPanelBehaviours( tiler.SetUp(friends.Length, UpdatePanel) );
        facebookOrderedFriends = FormatFriendData(friends);
        data = facebookOrderedFriends;
        friendsAsc = SortAsc(facebookOrderedFriends);
        UpdateVisiblePanels();
        currentFilter = nameFilter.text;
    }

    void Update() {
        if (currentFilter != nameFilter.text) {
            OnFilterChanged( nameFilter.text );
        }
    }

    public void OnFilterChanged( string text ) {

        // Text equal to the placeholder prompt is ignored so the prompt itself is never used as a
        // filter.
        if (text == "Enter a name to search") {
            return;
        }

        // Clearing a non-empty filter restores the original order. New text that contains the old
        // filter can only narrow the list, so it filters the current result. Anything else filters
        // the full name-sorted list. For example, "an" followed by "ann" filters the "an" results,
        // while "ann" followed by "an" filters friendsAsc.
        if (currentFilter.Length > 0 && text.Length == 0) {
            data = facebookOrderedFriends;
        } else if (currentFilter.Length != 0 && Contains( text, currentFilter ) ) {
            data = ApplyStringFilter( text, data );
        } else {
            data = ApplyStringFilter( text, friendsAsc );
        }

        tiler.UpdatePanels( data.Length, 0 );
        UpdateVisiblePanels();
        currentFilter = text;
    }

    /// <summary>
    /// Fills each active panel i with the data item at the same index i.
    /// </summary>
    void UpdateVisiblePanels () {

        for (int i = 0; i < panels.Length; i ++) {
            if (panels[i].gameObject.activeSelf) {
                UpdatePanel(i, i);
            }
        }

    }


    FriendPanelData[] SortAsc(FriendPanelData[] friends) {

        FriendPanelData[] clone = (FriendPanelData[])friends.Clone();
        Array.Sort( clone, CompareFriendsNames );
        return clone;
    }

    int CompareFriendsNames ( FriendPanelData f1, FriendPanelData f2 ) {
        return f1.name.CompareTo( f2.name );
    }




    FriendPanelData[] FormatFriendData(ISocialUser[] friends)
    {
        FriendPanelData[] result = new FriendPanelData[friends.Length];

        for(int i = 0; i < friends.Length; i ++)
        {
            result[i] = new FriendPanelData(friends[i].Id, friends[i].Name, defaultSelectionState, i);
        }

        return result;
    }

    InvitableFriend[] GetPanelBehaviours(GameObject[] panels)
    {
        InvitableFriend[] result = new InvitableFriend[panels.Length];

        for(int i = 0; i < panels.Length; i ++)
        {
            result[i] = panels[i].GetComponent<InvitableFriend>();
        }

        return result;
    }

    /// <summary>
    /// profileRetrievalStatus acts as a three-state flag: negative means not yet requested, 0 means
    /// a download is in progress, and positive means a sprite is stored. A negative status starts
    /// exactly one download and shows the default sprite in the meantime.
    /// </summary>
    public void UpdatePanel(int panel, int content)
    { 
        panels[panel].SetUp(data[content]);

        // if we have a stored profile pic apply that
        if (data[content].profileRetrievalStatus > 0)
        {
            panels[panel].profile.sprite = data[content].profile;
        }
        else
        {
            // if we haven't tried to get the profile pic
            if (data[content].profileRetrievalStatus < 0)
            {
                data[content].profileRetrievalStatus = 0;
                panels[panel].profile.sprite = defaultProfile;


                int friendId = data[content].id;
                // The callback uses friendId, the friend's original index, because data may be
                // re-filtered before the download ends. That index addresses both friends and
                // facebookOrderedFriends. The this == null check uses Unity's overloaded null to
                // stop work once the component has been destroyed.
                AsyncWebDownloader.Instance.DownloadImage(friends[data[content].id].Link, (Texture2D pic) =>
                    {
                        if (this == null)
                            return;
                        SaveProfilePic( friendId , pic);
                    }
                );
            }
            else
            {
                // ignore all profile pic requests while retrieval is in progress
            }
        }
       
    }

    /// <summary>
    /// The sprite is stored on the shared FriendPanelData object, so every view array sees it.
    /// </summary>
    void SaveProfilePic(int friend, Texture2D picture)
    {
        Sprite image = SpriteTools.SpriteFromTexture(picture);   
        facebookOrderedFriends[friend].profile = image;
        facebookOrderedFriends[friend].profileRetrievalStatus = 1;

        UpdateVisiblePanels();
    }

	public void ToggleFriendsOn() {
        ToggleAllFriends( true );
	}

    public void ToggleFriendsOff () {
        ToggleAllFriends( false );
    }


    /// <summary>
    /// Changes selection only for items in the current filtered view; each panel then re-reads its
    /// data's flag.
    /// </summary>
    void ToggleAllFriends( bool state ) {

        foreach (FriendPanelData panelData in data) {
            panelData.selected = state;
        }


        foreach (InvitableFriend panel in panels) {
            panel.UpdateSelectionStatus();
        }
    }






    #region Name Filters
    /// <summary>
    /// Keeps the source order and returns a new array holding the same object references.
    /// </summary>
    public FriendPanelData[] ApplyStringFilter(string input, FriendPanelData[] source) {


        System.Collections.Generic.List<FriendPanelData> filteredData = new System.Collections.Generic.List<FriendPanelData>();

        for (int i = 0; i < source.Length; i++) {

            if ( Contains(source[i].name, input)) {
                filteredData.Add( source[i] );
            }


        }
        Debug.Log("Filtered Friends: " + filteredData.Count);
        return filteredData.ToArray();
    }

    /// <summary>
    /// Escaping the target makes it match literally and case-insensitively, so "a.b" does not match
    /// "axb". An empty target matches every name.
    /// </summary>
    bool Contains(string baseText, string target) {
        return System.Text.RegularExpressions.Regex.Match( baseText, System.Text.RegularExpressions.Regex.Escape( target ), System.Text.RegularExpressions.RegexOptions.IgnoreCase ).Success;
    }

    #endregion
}
