/*
 * Drives a scrolling list of selectable friend panels that shows at most 49 entries at a time.
 * SetUp turns the social users into FriendPanelData, keeps them in original order, in an
 * alphabetical copy and in a current view array, and asks the ElementTiler for panels that it
 * fills back through UpdatePanel. Each frame, Update watches the name filter to rebuild the view
 * and suppresses toggle taps while the pointer is dragging. Profile pictures are fetched once per
 * friend, stored on the shared data objects and pushed to visible panels; selection is read back
 * from the current view only.
 */
using System.Collections.Generic;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;

public class FriendContentTiler : MonoBehaviour
{
    // Vars
    private const int DisplayCap = 49;

    public ElementTiler tiler;
    public ISocialUser[] friends;
    /// <summary>
    /// Current view, which panel content indices refer to: either a random sample of the original
    /// order or the first matches of a filter over the alphabetical order.
    /// </summary>
    private FriendPanelData[] data = null;
    /// <summary>
    /// All friends in input order. Index i matches friends[i] and FriendPanelData.id, which
    /// SaveProfilePic relies on.
    /// </summary>
    private FriendPanelData[] facebookOrderedFriends = null;
    private FriendPanelData[] friendsAsc = null;
    private FriendPanel[] panels;
    public Sprite defaultProfile;
    private string currentFilter = string.Empty;
    private bool selectionState;
    public InputField nameFilter;
    private bool _downloadFriendPics;
    private Vector2 _tapStartPos;
    /// <summary>
    /// True while a drag has switched panel toggles off; keeps CheckSetToggles from repeating the
    /// switch.
    /// </summary>
    private bool setTogglesToInactive = false;

    private FriendEnabledCheck _friendEnabled;
    #region Friendlist methods

    public void SetUp(ISocialUser[] invFriends,bool downloadFriendPics , bool defaultSelection = false , FriendEnabledCheck enabledCheck = null)
    {
        friends = invFriends;
        _downloadFriendPics = downloadFriendPics;
        _friendEnabled = enabledCheck;
        selectionState = defaultSelection;
        // The panel count is capped at 49 even when more friends exist; 120 friends give 49 panels
        // and 120 data entries.
        panels = GetPanelBehaviours(tiler.SetUp(Mathf.Min(friends.Length,DisplayCap), UpdatePanel));
        facebookOrderedFriends = FormatFriendData(friends);
        // The three arrays hold the same FriendPanelData objects, so a selection, disabled flag or
        // picture set through one is seen through the others.
        data = RandomSample(facebookOrderedFriends);
        friendsAsc = SortAsc(facebookOrderedFriends);
        //Initial content setting
        UpdateInitialPanels();
    }

    private FriendPanelData[] RandomSample(FriendPanelData[] input)
    {
        if (input.Length <= DisplayCap)
            return input;
        return input.GetRandom(DisplayCap);
    }

    /// <summary>
    /// Keeps the first 49 in order; used for filter results so they stay alphabetical.
    /// </summary>
    private FriendPanelData[] SelectRange(FriendPanelData[] input)
    {
        if (input.Length <= DisplayCap)
            return input;
        FriendPanelData[] output = new FriendPanelData[DisplayCap];
        for (int i = 0; i < output.Length; i++)
            output[i] = input[i];
        return output;
    }

    void Update()
    {
        // The implicit bool conversion of a Unity object is false when none is assigned or it was
        // destroyed, and then neither filtering nor drag handling runs.
        if (!nameFilter)
            return;
        // Polls the field text each frame; any difference from the last applied filter rebuilds
        // the view.
        if (currentFilter != nameFilter.text)
            OnFilterChanged(nameFilter.text);
        CheckSetToggles();
    }

    void CheckSetToggles()
    {
        if (Input.GetMouseButtonDown(0))
            _tapStartPos = Input.mousePosition;
        if (Input.GetMouseButton(0))
            if (!setTogglesToInactive)
            {
                // The drag threshold is 1% of screen height, measured vertically from the press.
                // On a 1920-pixel-high screen a move beyond 19.2 pixels disables the toggles, so
                // scrolling does not flip selections.
                if (Mathf.Abs(Input.mousePosition.y - _tapStartPos.y) / Screen.height > .01f)
                    SetTogglesInteractivity(false);
            }
        // Re-enables toggles on release only if a drag had disabled them.
        if (Input.GetMouseButtonUp(0))
            if (setTogglesToInactive)
                SetTogglesInteractivity(true);
    }

    void SetTogglesInteractivity(bool interactive)
    {
        for (int i = 0; i < panels.Length; i++)
            panels[i].toggle.interactable = interactive;
        setTogglesToInactive = !interactive;
    }

    public void OnFilterChanged(string text)
    {
        // Clearing a non-empty filter returns to a fresh random sample of the original order. Any
        // other change filters the alphabetical list and keeps its first 49.
        if (currentFilter.Length > 0 && text.Length == 0)
        {
            data = facebookOrderedFriends;
            data = RandomSample(data);
        }
        else
        {
            data = ApplyStringFilter(text,friendsAsc);
            data = SelectRange(data);
        }
        tiler.UpdatePanels(data.Length,0);
        // Content index equals panel index here, so the list is repainted from the top of the new
        // view.
        UpdateInitialPanels();
        currentFilter = text;
    }

    void UpdateInitialPanels()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].gameObject.activeSelf)
                UpdatePanel(i, i);
        }
    }

    void UpdatePanelPictures()
    {
        // Unity's overloaded equality reports a destroyed component as null, so late download
        // callbacks stop here.
        if (this == null)
            return;
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].gameObject.activeSelf)
                panels[i].UpdateProfilePicture();
        }
    }

    void UpdatePanelState()
    {
        if(panels == null || this == null)
            return;
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].gameObject.activeSelf)
                panels[i].SetState();
        }
    }

    public void UpdateDataStates()
    {
        if (_friendEnabled == null)
            return;
        for (int i = 0; i < facebookOrderedFriends.Length; i++)
        {
            // Recomputes disabled for every friend, not just the view, then repaints the visible
            // panels.
            facebookOrderedFriends[i].disabled = !IsFriendEnabled(facebookOrderedFriends[i].socialNetworkId);
        }
        UpdatePanelState();
    }

    private FriendPanelData[] SortAsc(FriendPanelData[] friends)
    {
        // Array.Clone makes a shallow copy: the array is new, but its elements are the same
        // objects.
        FriendPanelData[] sortedFriends = friends.Clone() as FriendPanelData[];
        Array.Sort(sortedFriends, CompareFriendsNames);
        return sortedFriends;
    }

    private int CompareFriendsNames(FriendPanelData f1 , FriendPanelData f2)
    {
        // string.CompareTo is culture-sensitive, so the order follows the device's current
        // culture.
        return f1.name.CompareTo(f2.name);
    }

    private FriendPanelData[] FormatFriendData(ISocialUser[] friends)
    {
        FriendPanelData[] output = new FriendPanelData[friends.Length];
        for (int i = 0; i < friends.Length; i++)
        {
            // Position i is stored as id so later lookups can return to friends[i] and
            // facebookOrderedFriends[i]. Every entry starts with the current selectionState.
            output[i] = new FriendPanelData(friends[i].Id, friends[i].Name, selectionState, i);
            output[i].disabled = !IsFriendEnabled(output[i].socialNetworkId);
        }
        return output;
    }

    bool IsFriendEnabled(string id)
    {
        // Without a check delegate, every friend is enabled.
        if (_friendEnabled == null)
            return true;
        return _friendEnabled(id);
    }

    private FriendPanel[] GetPanelBehaviours(GameObject[] panels)
    {
        FriendPanel[] output = new FriendPanel[panels.Length];
        for (int i = 0; i < panels.Length; i++)
            output[i] = panels[i].GetComponent<FriendPanel>();
        return output;
    }

    public void UpdatePanel(int panel, int content)
    {
        // The tiler can ask for content past the end of a shorter filtered view; those panels are
        // left unchanged.
        if (content >= data.Length)
            return;
        panels[panel].SetUp(data[content]);
        DownloadProfile(content, panels[panel]);
    }

    public void DownloadProfile(int content, FriendPanel friend)
    {
        // profileRetrievalStatus is above 0 when loaded, 0 while a request is in flight and below
        // 0 before any request. Setting 0 before requesting keeps repeated refreshes of the same
        // entry from requesting again, and the default sprite shows meanwhile.
        if (data[content].profileRetrievalStatus > 0)
            friend.profile.sprite = data[content].profile;
        else if (data[content].profileRetrievalStatus < 0)
        {
            data[content].profileRetrievalStatus = 0;
            friend.profile.sprite = defaultProfile;
            // Captured as an index into facebookOrderedFriends for use in the callback.
            var friendId = data[content].id;
            if (_downloadFriendPics)
            {
                // Downloads from the user's Link when downloadFriendPics is set, and otherwise
                // goes through the social network service by id. Only the service path checks for
                // an error and a destroyed tiler.
                AsyncWebDownloader.Instance.DownloadImage(friends[data[content].id].Link, pic =>
                {
                    SaveProfilePic(friendId, pic);
                });
            }
            else
            {
                SocialNetwork.Service.RetrieveProfilePicture(friends[data[content].id].Id, delegate(Result result, Texture2D pic)
                {
                    if (!string.IsNullOrEmpty(result.error) || this == null)
                        return;
                    SaveProfilePic(friendId, pic);
                });
            }
        }
    }

    private void SaveProfilePic(int friend, Texture2D picture)
    {
        Sprite profileImage = SpriteTools.SpriteFromTexture(picture);
        // Stored on the shared data object, so the picture also appears in any other view
        // containing this friend.
        facebookOrderedFriends[friend].profile = profileImage;
        facebookOrderedFriends[friend].profileRetrievalStatus = 1;
        UpdatePanelPictures();
    }

    public void ToggleFriends()
    {
        selectionState = !selectionState;
        // Applies to the current view only; friends outside it keep their flags.
        ToggleAllFriends(selectionState);
    }

    private void ToggleAllFriends(bool state)
    {
        for (int i = 0; i < data.Length; i++)
            data[i].selected = state;
        for (int i = 0; i < panels.Length; i++)
            panels[i].UpdateSelectionStatus();
    }

    public List<string> RetrieveSelected()
    {
        // Collects the selected, not-disabled entries of the current view in view order.
        // RetrieveSelectedNames walks the same order, so the two lists line up index by index.
        List<string> selected = new List<string>();
        for (int i = 0; i < data.Length; i++)
            if (data[i].selected && !data[i].disabled)
                selected.Add(data[i].socialNetworkId);
        return selected;
    }

    public List<string> RetrieveSelectedNames()
    {
        List<string> selected = new List<string>();
        for (int i = 0; i < data.Length; i++)
            if (data[i].selected && !data[i].disabled)
                selected.Add(data[i].name);
        return selected;
    }

    #endregion

    #region String filtering
    public FriendPanelData[] ApplyStringFilter(string input, FriendPanelData[] source)
    {
        List<FriendPanelData> filteredList = new List<FriendPanelData>();
        for (int i = 0; i < source.Length; i++)
        {
            if (Contains(source[i].name, input))
                filteredList.Add(source[i]);
        }
        return filteredList.ToArray();
    }

    private bool Contains(string baseText, string target)
    {
        // Regex.Escape makes the filter text match literally, so this is a case-insensitive
        // substring test. "an" matches "Dana", and an empty filter matches every name.
        return Regex.Match(baseText, Regex.Escape(target), RegexOptions.IgnoreCase).Success;
    }
    #endregion
}
