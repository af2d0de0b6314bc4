/*
 * Popup that loads the AnnouncementPopup UI and passes its stored announcement to the control once
 * the UI has begun.
 */
using ParseModule.LocalData;
using UserInterface;
using UserInterface.System;

public class AnnouncementsPopup : Popup
{
    private Announcement _announcement;

    public AnnouncementsPopup(Announcement data)
    {
        _announcement = data;
    }

    protected override string UiToLoad
    {
        get { return "AnnouncementPopup"; }
    }

    public override void Begin()
    {
        base.Begin();

        var control = GetControl<AnnouncementPopupControl>();
        // Returns quietly if the loaded UI has no such control.
        if (control == null)
        {
            return;
        }
        control.Init(_announcement);
    }
}
