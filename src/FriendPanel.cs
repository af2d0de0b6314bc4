/*
 * Shows one friend's abbreviated name, picture and selection toggle, and writes selection changes
 * back into the bound FriendPanelData, which the tiler also reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FriendPanel : MonoBehaviour
{

    public string socialNetworkId;
    public Image profile;
    public Text nameText;
    public Toggle toggle;
    bool selected;
    public FriendPanelData data;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            // Disabled friends cannot be selected: the toggle is forced off, and neither the field
            // nor the data changes.
            if (data.disabled)
            {
                toggle.isOn = false;
                return;
            }
            // Skipping unchanged values avoids rewriting toggle.isOn and data.selected.
            if (selected == value)
                return;
            selected = value;
            toggle.isOn = selected;
            data.selected = selected;
        }
    }

    public bool Active
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public void SetUp(FriendPanelData friend)
    {
        data = friend;
        string lastName = LastName(data.name);
        // Shows the first name plus the initial of what follows. "Ana Maria Lopez" becomes "Ana
        // M.", while a single-word name is shown whole.
        nameText.text = lastName.Length > 0 ? string.Format("{0} {1}.",FirstName(data.name),lastName[0]) : data.name;
        socialNetworkId = data.socialNetworkId;
        Selected = data.selected;
        SetState();
    }

    private string FirstName(string name)
    {
        return GetStringCompopnents(name, 0);
    }

    private string LastName(string name)
    {
        // This is the length of the first word plus its space, so "Ana Lopez" gives 4 and the rest
        // is "Lopez". When it reaches the name's length, there is no further part.
        int firstNameLength = FirstName(name).Length + 1;
        if (firstNameLength >= name.Length)
            return string.Empty;
        return name.Substring(firstNameLength, name.Length - firstNameLength);
    }

    private string GetStringCompopnents(string text, int component)
    {
        string[] parts = text.Split(' ');
        return parts.Length > component ? parts[component] : string.Empty;
    }
    
    public void UpdateSelectionStatus()
    {
        if (data == null)
            return;
        Selected = data.selected;
    }

    public void UpdateProfilePicture()
    {
        if (data == null)
            return;
        profile.sprite = data.profile;
    }

    public void SetState()
    {
        // Disabled panels show unchecked with a grey tint; enabled ones show the stored selection
        // on white.
        if (!data.disabled)
        {
            toggle.isOn = selected;
            toggle.image.color = Color.white;
        }
        else
        {
            toggle.isOn = false;
            toggle.image.color = new Color(.85f, .85f, .85f, 1f);
        }
    }
}

public class FriendPanelData
{
    public string socialNetworkId;
    public Sprite profile;
    public string name;
    public bool selected;
    /// <summary>
    /// Index of this friend in the tiler's original list.
    /// </summary>
    public int id;
    public bool disabled = false;
    /// <summary>
    /// -1 means not requested, 0 means requested, and 1 means a picture is stored;
    /// FriendContentTiler reads and sets it.
    /// </summary>
    public int profileRetrievalStatus = -1;

    public FriendPanelData(string fbId, string name, bool selected, int id)
    {
        this.socialNetworkId = fbId;
        this.name = name;
        this.selected = selected;
        this.id = id;
    }
}
