/*
 * Closes the win popup, then runs the popup's stored action. If no RoadblockWinPopup is found, it
 * logs an error and loads the map state instead.
 */
using UnityEngine;
using UserInterface;
using UserInterface.System;

public class RoadblockWinPopupControl : AnimatedPopupControl
{
	public void CallCallback()
	{
		base.Close();
		RoadblockWinPopup popup = base.GetPopup<RoadblockWinPopup>();
		if (popup == null)
		{
			Debug.LogError("Something is super bad with the roadblock ending - popup doesn't exist");
			StateMachine.LoadNewState(new MapState(false));
			return;
		}
		popup.CallCallback();
	}
}
