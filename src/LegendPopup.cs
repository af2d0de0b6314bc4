/*
 * Legend popup that, when it begins, marks every introduced animal as seen in LegendStorage.
 */
using UserInterface.System;
using ParseModule;

public class LegendPopup : Popup
{
    protected override string UiToLoad
    {
        get
        {
            return "LegendPopup";
        }
    }

    public override void Begin()
    {
        base.Begin();
        LegendStorage.UpdateSeen();
    }
}
