/*
 * Popup that names "CreditsPopup" as the UI to load.
 */
using UserInterface.System;

public class CreditsPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "CreditsPopup"; }
    }
}
