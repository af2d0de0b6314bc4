/*
 * Drives the roadblock lose popup. When it opens, it takes the level data from its popup and hooks
 * life-count updates so the retry button text follows the life count. It also force-closes any
 * open quit confirmation and plays a laugh sound. Quit and Escape return to the map. Retry opens
 * the life popup when no lives remain; otherwise it plays a life-loss fall animation and, after
 * its wait time, closes the popup, records retry analytics and reloads the same level.
 * _isLifeFalling, set by the coroutine, blocks both buttons during that animation.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class RoadblockLosePopupControl : AnimatedPopupControl
{
	public override void BeginPopup()
	{
		base.BeginPopup();
		RoadblockLosePopup popup = base.GetPopup<RoadblockLosePopup>();
		// If the popup is missing or of another type, nothing is subscribed and _data stays unset.
		if (popup == null)
		{
			return;
		}
		this._data = popup.Data;
		this.Subscribe();
		// Any quit confirmation still open is force-closed once this popup begins.
		QuitConfirmationPopup confirmation = PopupMachine.GetActiveOfType<QuitConfirmationPopup>();
		if (confirmation != null)
		{
			confirmation.ForceClose();
		}
		AudioPool.Instance.PlayGoblinLaughSound();
	}

	private void Subscribe()
	{
		// _attached keeps the handler from being added twice to the static event if BeginPopup
		// runs again.
		if (this._attached)
		{
			return;
		}
		LifeTracker.LifeUpdatedEvent += this.LifeUpdatedEvent;
		// The handler is called once right away, so the button text matches the current life count
		// before any event fires.
		this.LifeUpdatedEvent(LifeTracker.Instance.Life, LifeTracker.Instance.GetRemaining());
		this._attached = true;
	}

	private void LifeUpdatedEvent(int newLife, TimeSpan newTime)
	{
		// One or more lives shows the retry term; 0 lives shows the QUEST_Lives term instead.
		this._okayText.text = ScriptLocalization.Get((newLife >= 1) ? _OKAY_TAG : _NO_LIVES_TAG, false);
	}

	private void OnDestroy()
	{
		// The handler is removed only if Subscribe added it; without this, the static event would
		// keep a delegate to the destroyed control.
		if (this._attached)
		{
			LifeTracker.LifeUpdatedEvent -= this.LifeUpdatedEvent;
		}
	}

	public void ConfirmQuit()
	{
		// Quit is ignored while the life-loss fall runs or the popup animates, so quit and retry
		// can't both fire.
		if (this._isLifeFalling)
		{
			return;
		}
		if (base.IsAnimating)
		{
			return;
		}
		base.Close();
		LevelEndNavigation.MapReturn(this._data, true);
	}

	public void Retry()
	{
		if (this._isLifeFalling)
		{
			return;
		}
		if (base.IsAnimating)
		{
			return;
		}
		// With no lives, retrying opens the life popup and leaves this popup open.
		if (LifeTracker.Instance.Life < 1)
		{
			PopupMachine.Spawn(new LifePopup(false), true);
			return;
		}
		AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.loseLife);
		// Closing, analytics and the level reload run only after the fall's wait time, through the
		// callback.
		base.StartCoroutine(this.RetryCoroutine(delegate
		{
			base.Close();
			int puzzleNumber = MapConstants.GlobalPuzzleNumber(this._data.map, this._data.quest, this._data.level);
			AnalyticsEventHandler.levelReset.FireEvent(puzzleNumber);
			LevelAnalytics.SaveRetryHit(puzzleNumber);
			StateMachine.LoadNewState(new GameState(this._data));
		}));
	}

	private IEnumerator RetryCoroutine(Action callback)
	{
		// The flag is set before the wait and cleared before the callback, so the buttons stay
		// blocked for WaitTime seconds.
		this._isLifeFalling = true;
		this._lifeFall.StartLerp();
		yield return new WaitForSeconds(this._lifeFall.WaitTime);
		this._isLifeFalling = false;
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	public override void Escape()
	{
		this.ConfirmQuit();
	}

	private const string _OKAY_TAG = "ROADBLOCKLOSE_Retry";

	private const string _NO_LIVES_TAG = "QUEST_Lives";

	private LevelData _data;

	[SerializeField]
	private LifeLossFall _lifeFall;

	[SerializeField]
	private Text _okayText;

	private bool _attached;

	private bool _isLifeFalling;
}
