/*
 * Popup for a completed roadblock; when it begins, it hands its level data to its control, so the
 * control can start a level on the same map.
 */
using UserInterface.System;

public class CompletedRoadblockPopup : Popup
{
    private readonly LevelData _data;

    public CompletedRoadblockPopup(LevelData data)
    {
        _data = data;
    }

    protected override string UiToLoad
    {
        get { return "CompletedRoadblockPopup"; }
    }

    public override void Begin()
    {
        base.Begin();

        var control = GetControl<CompletedRoadblockPopupControl>();

        if (control == null)
        {
            return;
        }

        control.SetData(_data);
    }
}
