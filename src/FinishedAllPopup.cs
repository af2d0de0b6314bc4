/*
 * Popup that names "FinishedAllPopup" as its UI and has no other members.
 */
using UserInterface.System;

public class FinishedAllPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "FinishedAllPopup"; }
    }
}
