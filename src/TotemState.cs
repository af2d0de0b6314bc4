/*
 * UI state for the totem scene that preloads the store popups and returns to the map on exit. When
 * built with level data it counts as a finished quest and passes that data to the map; when built
 * empty it loads the map without it. Escape goes through the control's BackToMap, which refuses
 * while the totem spins.
 */
using ParseModule.LocalData;
using UnityEngine;
using UserInterface;
using UserInterface.System;

public class TotemState : UiState
{
	private bool _questComplete;
	private LevelData _levelData;

	public TotemState()
	{
		_questComplete = false;
	}

	public TotemState(LevelData levelData)
	{
		_levelData = levelData;
		_questComplete = true;
	}

	public override string SceneToLoad
	{
		get
		{
			return "Totem";
		}
	}

	protected override string UiToLoad
	{
		get
		{
			return "TotemUi";
		}
	}

	protected override string[] GetAsyncPreloadResources()
	{
		return new string[] { "PurchaseSuccessPopup", "StorePopup", "StoreSlide" };
	}

	public override void Escape()
	{
		base.Escape();
		TotemControl control = GetControl<TotemControl>();
		if (control == null)
		{
			return;
		}
		control.BackToMap();
	}

	public void ExitTotem()
	{
		if (!_questComplete)
		{
			StateMachine.LoadNewState(new MapState(false));
			return;
		}
		StateMachine.LoadNewState(new MapState(_levelData, true));
	}
}
