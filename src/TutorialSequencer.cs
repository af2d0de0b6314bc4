/*
 * Static manager for the tutorial pointer and tutorial triggers. NewPointer replaces any existing
 * pointer with one instantiated from a Resources prefab and loaded with HintVendor's tutorial
 * line, but only while tutorials are active. GridInput destroys the pointer on each press and
 * requests a new one on each release. Interpret maps a trigger string to a tutorial popup, firing
 * a first-play analytics event, or shows the current game state's draw text.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TutorialSequencer
{
    private static bool _isActive;
    public static bool IsActive
    {
        get { return _isActive; }

        set
        {
            _isActive = value;

            // Turning tutorials off also removes any pointer on screen.
            if (!_isActive)
                DestroyPointer();
        }
    }

    private static TutorialPointerPath _pointer = null;

    public static void NewPointer()
    {
        // The old pointer is always removed first, so at most one exists, and none while tutorials
        // are off.
        DestroyPointer();

        if (!IsActive)
            return;

        TutorialPointerPath pointerPathPrefab = Resources.Load<TutorialPointerPath>("Tutorial/TutorialPointer");

        // A missing prefab leaves no pointer and reports nothing.
        if (pointerPathPrefab == null)
            return;

        _pointer = GameObject.Instantiate(pointerPathPrefab);

        if (_pointer == null)
            return;

        List<GridElement> points = HintVendor.GetTutorialLine();
        _pointer.LoadNewNodes(points);
        // Setting Playing starts the pointer's animation from its entry stage.
        _pointer.Playing = true;
    }

    public static void DestroyPointer()
    {
        if (_pointer == null)
            return;

        Object.Destroy(_pointer.gameObject);
        _pointer = null;
    }

    public static void Interpret(string criteria)
    {
        if (criteria == null)
        {
            return;
        }

        // Matching ignores case; strings that match no case are logged and otherwise ignored.
        criteria = criteria.ToLower();
        Debug.Log(string.Format("Interpret Tutorial String: {0}", criteria));

        switch (criteria)
        {
            case "food_pickup":
                if (FirstPlayAnalytics.IsFirstPlay())
                    AnalyticsEventHandler.firstPlay.FireEvent("Food Pickup Tutorial");

                UserInterface.System.PopupMachine.Spawn(new TutorialFoodPopup(), false);
                break;
            case "multi_end":
                if (FirstPlayAnalytics.IsFirstPlay())
                    AnalyticsEventHandler.firstPlay.FireEvent("Multi-End Tutorial");

                UserInterface.System.PopupMachine.Spawn(new TutorialMultiHomePopup(), false);
                break;
            case "bridge_pop":
                if (FirstPlayAnalytics.IsFirstPlay())
                    AnalyticsEventHandler.firstPlay.FireEvent("Bridge Tutorial");

                UserInterface.System.PopupMachine.Spawn(new TutorialBridgePopup(), false);
                break;

            case "first_draw":
                // Only acts when the current UI state is a GameState.
                GameState gamestate = UserInterface.System.StateMachine.State as GameState;
                if (gamestate == null) return;

                gamestate.ShowDrawText();

                break;
        }
    }
}
