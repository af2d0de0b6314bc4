/*
 * UI state for the Story scene that holds a callback and runs it, if one is set, when CallCallback
 * is invoked.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UserInterface.System;
using UserInterface;

public class StoryState : UiState
{
	private Action _callback;

	public StoryState(Action callback)
	{
		_callback = callback;
	}

	public override string SceneToLoad
	{
		get
		{
			return "Story";
		}
	}

	protected override string UiToLoad
	{
		get
		{
			return "StoryUi";
		}
	}

	public void CallCallback()
	{
		if (_callback != null)
		{
			_callback();
		}
	}
}
