/*
 * A popup that names "MenuPopup" as the UI for its base class to load.
 */
using UnityEngine;
using UserInterface.System;

public class MenuPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "MenuPopup"; }
    }
}
