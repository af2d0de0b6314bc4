/*
 * Fills a left and a right FriendPanel from two data entries, so one row shows two friends.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitableFriendPair : MonoBehaviour
{

    public FriendPanel panelLeft;
    public FriendPanel panelRight;

    public void SetUp(FriendPanelData panelL, FriendPanelData panelR)
    {
        panelLeft.SetUp(panelL);
        panelRight.SetUp(panelR);
    }

}
