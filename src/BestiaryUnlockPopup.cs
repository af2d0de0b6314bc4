/*
 * Popup that names "BestiaryUnlockPopup" as its UI and holds the bestiary entry its control reads
 * through GetEntry.
 */
using UserInterface.System;

public class BestiaryUnlockPopup : Popup
{
    private BestiaryEntry _entry;

    public BestiaryUnlockPopup(BestiaryEntry entry)
    {
        _entry = entry;
    }

    protected override string UiToLoad
    {
        get { return "BestiaryUnlockPopup"; }
    }

    public BestiaryEntry GetEntry()
    {
        return _entry;
    }
}
