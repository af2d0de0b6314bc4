/*
 * Shows a tick for the select-all state, starting from the tick's enabled state and flipping both
 * on each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAllFriendsButton : MonoBehaviour
{

    public Image tick;
    bool selectionStatus = true;

    void Start()
    {
        selectionStatus = tick.enabled;
    }
    public void ToggleTick()
    {
        selectionStatus = !selectionStatus;
        tick.enabled = selectionStatus;
    }
}
