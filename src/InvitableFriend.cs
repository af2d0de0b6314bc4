/*
 * A panel view of one friend that mirrors a shared FriendPanelData. SetUp copies the name and id
 * in, and the Selected setter keeps the toggle and the data's selected flag in step.
 */
using UnityEngine;
using SocialModule;
using UnityEngine.UI;
using SocialModule.Network;

public class InvitableFriend : MonoBehaviour {

    public string socialNetworkId;
    public UnityEngine.UI.Image profile;
    public Text nameText;
    public Toggle toggle;
    private bool selected;

    public FriendPanelData data;

    public bool Selected {
        get { 
            return selected; 
        }

        set {
            // Only a change in value writes to the toggle and the data.
            if (selected != value) {
                selected = value;
                toggle.isOn = selected;
                data.selected = selected;
            }
        }
    }


    public void SetUp(FriendPanelData data) {

        nameText.text = data.name;
        socialNetworkId = data.socialNetworkId;
        this.data = data;
        Selected = data.selected;
    }


    /// <summary>
    /// Called after the data's flag was changed elsewhere, for example by ToggleAllFriends, to sync
    /// the toggle.
    /// </summary>
    public void UpdateSelectionStatus () {
        Selected = data.selected;
    }
}
