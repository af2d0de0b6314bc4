/*
 * Popup descriptor for a roadblock win that holds the caller's action. CallCallback runs it, or,
 * when it is null, logs an error and loads the map state as a fallback.
 */
using System;
using UnityEngine;
using UserInterface;
using UserInterface.System;

public class RoadblockWinPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "RoadblockWinPopup";
		}
	}

	public RoadblockWinPopup(Action callback)
	{
		this._callback = callback;
	}

	public void CallCallback()
	{
		if (this._callback == null)
		{
			Debug.LogError("No callback specified for roadblock win popup - returning to map as contingency");
			StateMachine.LoadNewState(new MapState(false));
			return;
		}
		this._callback();
	}

	private Action _callback;
}
