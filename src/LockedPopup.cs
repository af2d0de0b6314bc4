/*
 * A popup that names "LockedPopup" as the UI for its base class to load.
 */
using UnityEngine;
using UserInterface.System;

public class LockedPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "LockedPopup"; }
    }
}
