/*
 * Confirm runs the popup's stored action and then closes; Cancel and Escape only close. Both are
 * ignored while the popup animates, and Confirm also does nothing if no RoadblockSkipPopup is
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class RoadblockSkipPopupControl : AnimatedPopupControl
{
	public void Confirm()
	{
		if (base.IsAnimating)
		{
			return;
		}
		RoadblockSkipPopup popup = base.GetPopup<RoadblockSkipPopup>();
		if (popup == null)
		{
			return;
		}
		popup.CallCallback();
		base.Close();
	}

	public void Cancel()
	{
		if (base.IsAnimating)
		{
			return;
		}
		base.Close();
	}

	public override void Escape()
	{
		this.Cancel();
	}
}
