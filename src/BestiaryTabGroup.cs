/*
 * Manages the entry tabs for the open bestiary category. SpawnCategory destroys the old tabs and
 * spawns one per entry. Selecting a tab updates every tab's selected state, centres it in the
 * scroll view a frame later and tells BestiaryControl. The last notification star counts are
 * stored so that tabs spawned later get the same notification state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UserInterface.System;

public class BestiaryTabGroup : MonoBehaviour
{
    [SerializeField]
    private BestiaryControl _control;
    [SerializeField]
    private ScrollRectEnsureVisible _enVis;

    private List<BestiaryTab> _tabs = new List<BestiaryTab>();
    /// <summary>
    /// -1 until a category is spawned or a tab is selected.
    /// </summary>
    private int _current = -1;

    private int _got;
    private int _seen;

    public void SpawnTab(BestiaryEntry entry, bool initial = false)
    {
        // The new tab's index is the list count before adding, so indices match list positions.
        BestiaryTab tab = BestiaryTab.Spawn(transform, _tabs.Count, entry, SelectIndex, initial);
        _tabs.Add(tab);

        // Refreshes every tab, not only the new one, using the stored star counts.
        UpdateNotifications();

        if (initial)
            SetScrollTarget(tab.transform as RectTransform);
    }

    public void SelectIndex(int index)
    {
        for (int i = 0; i < _tabs.Count; i++)
            _tabs[i].SetSelected(i == index);

        _current = index;
        SetScrollTarget(_tabs[index].transform as RectTransform);

        _control.SelectTab(index);
    }

    private void SetScrollTarget(RectTransform target)
    {
        StartCoroutine(SetTargetDelay(target));
    }

    private IEnumerator SetTargetDelay(RectTransform target)
    {
        //Required, as the list arrangement needs one frame to set the alignment of items before our distance calculation gives good results.
        yield return null;

        _enVis.CenterOnItem(target);
    }

    public void SetNotifications(int got, int seen)
    {
        _got = got;
        _seen = seen;

        UpdateNotifications();
    }

    private void UpdateNotifications()
    {
        for (int i = 0; i < _tabs.Count; i++)
            _tabs[i].SetNotification(_got, _seen);
    }

    public void SelectReverseIndex(int index)
    {
        index = Mathf.Abs(index);
        // Counts back from the end: index -1 or 1 selects the last tab, and -2 the second to last.
        SelectIndex(_tabs.Count - index);
    }

    public void SpawnCategory(int index, bool inverseSelection = false)
    {
        for (int i = 0; i < _tabs.Count; i++)
        {
            BestiaryTab tab = _tabs[i];
            // Destroy completes at the end of the frame, but the list is cleared at once, so the
            // new tabs start at index 0.
            Destroy(tab.gameObject);
        }
        _tabs.Clear();

        int count = BestiaryData.GetEntryCount(index);
        for (int i = 0; i < count; i++)
        {
            BestiaryEntry entry = BestiaryData.GetEntry(index, i);
            // The first tab starts selected, or the last one when inverseSelection is set.
            SpawnTab(entry, inverseSelection ? i == count - 1 : i == 0);
        }

        // Only _current is set; no SelectIndex call is made, so BestiaryControl is not notified
        // from here.
        _current = inverseSelection ? count - 1 : 0;
    }

    public int IncreaseTab(int amount = 1)
    {
        // A negative result is how far before the first tab the move went, and a positive one how
        // far past the last. With 5 tabs and _current 4, amount 1 returns 1; a return of 0 means
        // the tab was selected.
        int goalIndex = _current + amount;

        if (goalIndex < 0)
            return goalIndex;
        if (goalIndex >= _tabs.Count)
            return goalIndex + 1 - _tabs.Count;

        SelectIndex(goalIndex);
        return 0;
    }
}
