/*
 * Keeps one selected category among the book tabs and reports each selection to BestiaryControl,
 * which respawns that category's entry tabs. IncreaseTab moves relative to the current category.
 * SetNotifications marks categories that hold entries newly earned since the player last looked.
 */
using UnityEngine;
using UserInterface.System;

public class BestiaryBookTabGroup : MonoBehaviour
{
    [SerializeField]
    private BestiaryBookTabCollection[] _tabs;
    [SerializeField]
    private BestiaryControl _control;

    private int _current;

    public void SelectIndex(int index)
    {
        SelectIndex(index, false);
    }

    public void SelectIndex(int index, bool inverseSelection)
    {
        for (int i = 0; i < _tabs.Length; i++)
            _tabs[i].SetSelected(i == index);

        _current = index;
        _control.SelectBookTab(index, inverseSelection);
    }

    public int IncreaseTab(int amount = 1)
    {
        // Returns how far the move would fall outside the range instead of moving. With 4
        // categories and _current 3, amount 1 gives goalIndex 4 and returns 1; from 0, amount -1
        // returns -1. A return of 0 means the move happened, and a backwards move asks the control
        // to open the new category at its last entry.
        int goalIndex = _current + amount;
        bool inverseSelection = goalIndex < _current;

        if (goalIndex < 0)
            return goalIndex;
        if (goalIndex >= _tabs.Length)
            return goalIndex + 1 - _tabs.Length;

        SelectIndex(goalIndex, inverseSelection);
        return 0;
    }

    public void SetNotifications(int got, int seen)
    {
        // Only categories present both in the data and in _tabs are checked.
        int count = Mathf.Min(_tabs.Length, BestiaryData.GetCategoryCount());
        for (int tab = 0; tab < count; tab++)
        {
            bool notify = false;
            int entryCount = BestiaryData.GetEntryCount(tab);
            for (int entry = 0; entry < entryCount; entry++)
            {
                BestiaryEntry curEntry = BestiaryData.GetEntry(tab, entry);
                // An entry notifies when its star requirement lies above seen and at most got.
                // With seen 10 and got 15, requirements 11 to 15 light the tab.
                if (curEntry.starRequirement > seen && curEntry.starRequirement <= got)
                    notify = true;
            }

            _tabs[tab].SetNotification(notify);
        }
    }
}
