/*
 * Handles the quit or retry confirmation: confirming plays a life-loss fall animation, then
 * returns to the map or reloads the level. In retry mode it listens for life changes and switches
 * the button label to the no-lives text. The _isLifeFalling flag blocks repeat confirms and any
 * Close until the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuitConfirmationPopupControl : AnimatedPopupControl {
	private const string _OKAY_TAG = "QUIT_Okay";
	private const string _NO_LIVES_TAG = "QUEST_Lives";
	
	private bool _isRetry;
	private LevelData _data;
	[SerializeField] private LifeLossFall _lifeFall;
	
	[SerializeField] private Text _okayText;
	
	private bool _attached;
	private bool _isLifeFalling;
	
	private bool _handlePreClose = false;

	public override void BeginPopup () {
		base.BeginPopup ();
		QuitConfirmationPopup popup = GetPopup<QuitConfirmationPopup>();
		if (popup == null) {
			return;
		}
		
		_isRetry = popup.IsRetry;
		if (_isRetry) {
			Subscribe();
		}
		_data = popup.Data;
		
		AudioPool.Instance.PlayGoblinLaughSound();
	}
	
	private void Subscribe() {
		if (_attached) {
			return;
		}
		LifeTracker.LifeUpdatedEvent += LifeUpdatedEvent;
		// Called once directly so the label is correct before any life change arrives.
		LifeUpdatedEvent(LifeTracker.Instance.Life, LifeTracker.Instance.GetRemaining());
		_attached = true;
	}
	
	private void LifeUpdatedEvent(int newLife, System.TimeSpan newTime) {
		_okayText.text = I2.Loc.ScriptLocalization.Get(newLife < 1 ? _NO_LIVES_TAG : _OKAY_TAG);
	}
	
	/// <summary>
	/// Unsubscribes only when Subscribe actually ran, which happens in retry mode.
	/// </summary>
	private void OnDestroy() {
		if (_attached) {
			LifeTracker.LifeUpdatedEvent -= LifeUpdatedEvent;
		}
	}

	public void ConfirmQuit() {
		if (IsAnimating) {
			return;
		}
		
		if (_isLifeFalling) {
			return;
		}
		
		AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.loseLife);
		
		// Retrying with zero lives opens the life popup instead, and no fall animation plays.
		if (_isRetry && LifeTracker.Instance.Life < 1) {
			Puzzle.Instance.HaltGoblinTimer();
			UserInterface.System.PopupMachine.Spawn(new LifePopup(false), true);
			return;
		}
		
		
		Puzzle.Instance.HaltGoblinTimer();
		StartCoroutine(ConfirmQuitCoroutine(
			() => {
				if (!_isRetry) {
					LevelEndNavigation.MapReturn(_data, true);
				} else  {
					Puzzle.Instance.HaltGoblinTimer();
					int puzzleNumber = MapConstants.GlobalPuzzleNumber(_data.map, _data.quest, _data.level);
					AnalyticsEventHandler.levelReset.FireEvent( puzzleNumber );
					LevelAnalytics.SaveRetryHit( puzzleNumber );
					
					UserInterface.System.StateMachine.LoadNewState(new GameState(_data));
				}
				
				Close();
			}
		));
	}
	
	private IEnumerator ConfirmQuitCoroutine(System.Action callback) {
		_isLifeFalling = true;
		_lifeFall.StartLerp();
		yield return new WaitForSeconds(_lifeFall.WaitTime);
		// The flag is cleared before the callback runs, because the callback calls Close, which
		// would otherwise return early.
		_isLifeFalling = false;
		if (callback != null) {
			callback();
		}
	}
	
	public override void BeginPostAnimation () {
		base.BeginPostAnimation ();
		// Finishes a ForceClose that was requested while the open animation was still running.
		if (_handlePreClose) {
			Close();
		}
	}
	
	public override void Close() {
		if (_isLifeFalling) {
			return;
		}
		base.Close();
	}
	
	public  void ForceClose() {
		if (IsAnimating) {
			_handlePreClose = true;	
		} else {
			Close();
		}
	}
}
