/*
 * UI state for the AppleWatch scene that keeps the model list and the starting index, and passes
 * both to WatchControl.Init once the state begins.
 */
using System.Collections.Generic;
using UnityEngine;
using UserInterface;
using UserInterface.System;

public class WatchState : UiState
{
	private List<WatchModelData> _models;
	private int _index;

	public WatchState(List<WatchModelData> models, int startingIndex)
	{
		_models = models;
		_index = startingIndex;
	}

	public override string SceneToLoad
	{
		get
		{
			return "AppleWatch";
		}
	}

	protected override string UiToLoad
	{
		get
		{
			return "WatchUi";
		}
	}

	public override void BeginState()
	{
		base.BeginState();
		GetControl<WatchControl>().Init(_models, _index);
	}
}
