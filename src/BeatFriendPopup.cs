/*
 * Popup that loads the BeatFriendPopup UI and hands its stored challenge data to the control's
 * SetUp after the UI begins.
 */
using UserInterface;
using UserInterface.System;

public class BeatFriendPopup : Popup
{
	private BeatFriendData _beatData;
	public BeatFriendPopup(BeatFriendData _data)
	{
		 _beatData = _data;
	}
	
	protected override string UiToLoad
	{
		get { return "BeatFriendPopup"; }
	}

    public override void Begin()
    {
        base.Begin();

        var control = GetControl<BeatFriendPopupControl>();
        if (control == null)
        {
            return;
        }
        control.SetUp(_beatData);
    }
}
