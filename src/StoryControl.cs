/*
 * Drives the intro story: it plays the intro sound, watches the main animator, and leaves the
 * story when the animator reaches StoryOff or the user skips. Skipping takes two presses. The
 * first shows the skip prompt, which hides again after _skipTime seconds, and a second press while
 * the prompt shows exits. ExitScene acts once, guarded by _ended, and hands off to an exit popup
 * that calls the story state's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;
using UserInterface;

public class StoryControl : UiControl
{
	[SerializeField] private Animator _mainAnimation;
	[SerializeField] private GameObject _skipText;
	[SerializeField] private float _skipTime;
	
	private AudioSource _soundSource;
	private bool _ended;
	private float _skipTicker;
	
	
	private void Start()
	{
	    if (FirstPlayAnalytics.IsFirstPlay())
	    {
	        AnalyticsEventHandler.firstPlay.FireEvent("Story Started");
	    }
		_skipText.SetActive(false);
		_soundSource = AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.introSFX);
		_skipTicker = 0;
	}

	public void Skip()
	{
		if (_ended)
		{
			return;
		}

		if (!_skipText.activeSelf)
		{
			_skipText.SetActive(true);
			_skipTicker = 0;
			return;
		}

		Debug.Log("Story skipped by user!");
		ExitScene();
	}

	private void Update()
	{
		if (_ended)
		{
			return;
		}

		if (_skipText.activeSelf)
		{
			_skipTicker += Time.deltaTime;
			if (_skipTicker > _skipTime)
			{
				_skipText.SetActive(false);
				_skipTicker = 0;
			}
		}

		if (_mainAnimation.GetCurrentAnimatorStateInfo(0).IsName("StoryOff"))
		{
			ExitScene();
		}
	}

	private void ExitScene()
	{	//stop the intro sound
		_soundSource.Stop();
		_soundSource.clip = null;

		_ended = true;
		StoryState state = StateMachine.State as StoryState;
		if (state == null)
		{
			return;
		}
		PopupMachine.Spawn(new IntroExitPopup(state.CallCallback), true);
	}
}
