/*
 * Drives the roadblock levels screen. Icons show completed, available and locked levels based on
 * the count of roadblock friend IDs, and buttons play the next level, buy a pass with currency or
 * ask friends. A 12-hour countdown from the game state's gate timer, with a notification toggle
 * saved in PlayerPrefs, covers the locked case. PuzzleAvailable returns true, so the timer and
 * toggle paths are skipped and the play UI is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoadblockLevelsPopupControl : AnimatedPopupControl {
	public const bool NO_TIMEGATE = true;

	private const string _PREF_NOTIFICATION_STORAGE = "PPNotifiTimeStore";
	private const string _PREF_NOTIFICATION_STATUS = "PPNotifiTimeStatus";

	[SerializeField, Header("Icon Objects")] private Image[] _icons;

	[SerializeField, Header("Icon Sprites")] private Sprite _availableIcon;
	[SerializeField] private Sprite _lockedIcon;
	[SerializeField] private Sprite _completedIcon;

	[SerializeField, Header("Timer")]
	private Text _timerText;

	[SerializeField, Header("Notifications")]
	private Toggle _notificationToggle;

	[SerializeField] private RoadblockToggleKnob _notificationKnob;

	[SerializeField, Header("Play Interation")]
	private GameObject _playButton;

	[SerializeField, Header("Text Display")]
	private GameObject[] _availableTextObjects;

	[SerializeField] private GameObject[] _timerTextObjects;

	/// <summary>
	/// Length of the gate, compared against the time elapsed since GateTimer.
	/// </summary>
	private readonly System.TimeSpan _defaultTimegate = new System.TimeSpan(12, 0, 0);

	private System.DateTime _startTime;
	
	private int _roadblockProgress;
	private bool _currentTextDisplayed;


	private bool _noToggleTrigger;
	
	private System.DateTime _notificationDate;
	private int _notificationStatus;
	
	private LevelData _data;

	public override void BeginPopup () {
		base.BeginPopup ();

		_startTime = ParseModule.GameStateController.GameState.GateTimer;

		// The count of stored friend IDs serves as the index of the next playable level and as the
		// level passed to StartLevel.
		_roadblockProgress = ParseModule.GameStateController.GameState.RbFriendIDs.Count;

		UpdateIcons();
		UpdateTimer();

		// Set opposite to availability so the first UpdateTextDisplay call passes its change check
		// and applies the display.
		_currentTextDisplayed = !PuzzleAvailable();
		UpdateTextDisplay();
	}

	private bool PuzzleAvailable() {
		return true;
	}

	private bool TimeGatingElapsed() {
		System.TimeSpan difference = System.DateTime.UtcNow - _startTime;
		
		return (difference >= _defaultTimegate);
	}

	private void UpdateIcons() {
		for (int i=0; i < _icons.Length; i++) {
			// With progress 2, icons 0 and 1 show completed, icon 2 shows available and the rest
			// show locked.
			if (i < _roadblockProgress) {
				_icons[i].sprite = _completedIcon;
			} else if (PuzzleAvailable() && i == _roadblockProgress) {
				_icons[i].sprite = _availableIcon;
			} else {
				_icons[i].sprite = _lockedIcon;
			}
		}
	}

	private void UpdateTimer() {
		if (PuzzleAvailable()) {
			return;
		}

		// Remaining time is the gate minus the elapsed time, so 9 h 30 m elapsed gives 02:30:00.
		// Only hours, minutes and seconds are formatted.
		System.TimeSpan dif = _defaultTimegate - (System.DateTime.UtcNow - _startTime);

		string remainingTime = string.Format("{0:00}:{1:00}:{2:00}", dif.Hours, dif.Minutes, dif.Seconds);

		_timerText.text = remainingTime;
	}

	private void UpdateTextDisplay() {
		bool puzzleAvailable = PuzzleAvailable();

		// Returns unless availability has changed, so the per-frame Update rebuilds the display
		// only on a transition.
		if (puzzleAvailable == _currentTextDisplayed) {
			return;
		}

		UpdateIcons();

		for (int i = 0; i < _availableTextObjects.Length; ++i) {
			GameObject go = _availableTextObjects[i];
			go.SetActive( puzzleAvailable );
		}

		for (int i = 0; i < _timerTextObjects.Length; ++i) {
			GameObject go = _timerTextObjects[i];
			go.SetActive( !puzzleAvailable );
		}

		if (!puzzleAvailable) {
			InitToggle();
		}

		_playButton.SetActive( puzzleAvailable );

		_currentTextDisplayed = puzzleAvailable;
	}

	private void Update() {
		UpdateTimer();
		UpdateTextDisplay();
	}

	public void PlayPuzzle() {
		Close();
		StartLevel();
	}
	
	private void StartLevel() {
		RemoveNotification();
		UserInterface.System.StateMachine.LoadNewState(
			new GameState( new LevelData(_data.map, -1, _roadblockProgress, string.Empty))
		);
	}
	
	public void Back() {
		if (IsAnimating) {
			return;
		}
		
		Close();
		
		UserInterface.System.PopupMachine.Spawn( new UserInterface.RoadblockPopup(_data), false );
	}

	private void InitToggle() {
		LoadNotificationInfo();
		// Status 0 turns the toggle on through its normal callback, and status 2 sets it off
		// silently. Status 1 turns it on normally while the saved date is in the future, and
		// silently once that date has passed.
		if (_notificationStatus <= 0) {
			_notificationToggle.isOn = true;
		} else if (_notificationStatus >= 2) {
			SetToggleWithoutCallback(false);
		} else if (_notificationDate > System.DateTime.UtcNow) {
			_notificationToggle.isOn = true;
		} else {
			SetToggleWithoutCallback(true);
		}
	}
	
	
	public void SetToggleWithoutCallback(bool newValue) {
		// SetNotification checks this flag and returns, so this assignment neither schedules nor
		// cancels anything.
		_noToggleTrigger = true;
		_notificationToggle.isOn = newValue;
		_noToggleTrigger = false;
	}
	
	public void SetNotification(bool toggled) {
		if (_noToggleTrigger) {
			return;
		}
		
		if (toggled) {
			System.TimeSpan dif = _defaultTimegate - (System.DateTime.UtcNow - _startTime);
			// Seconds left until the gate ends. The saved date, now plus that span, equals the
			// gate's end time.
			int secondsLeft = (int)dif.TotalSeconds;
			
			NotificationManager.SetGoblinNotification(secondsLeft);
			
			SetNotificationInfo(System.DateTime.UtcNow + dif, 1);
		} else {
			NotificationManager.CancelGoblinNotification();
			
			// Status 2 records that notifications were turned off, and InitToggle restores that as
			// an unchecked toggle.
			SetNotificationInfo(System.DateTime.MinValue, 2);
		}
	}
	
	public void RemoveNotification() {
		NotificationManager.CancelLocalNotifcations();
		SetNotificationInfo(System.DateTime.MinValue, 0);
	}
	
	private void LoadNotificationInfo() {
		_notificationStatus = PlayerPrefs.GetInt( _PREF_NOTIFICATION_STATUS, 0 );
		
		switch(_notificationStatus) {
		case 0:
			_notificationDate = System.DateTime.MinValue;
			break;
		case 1:
			// Status 1 reads back the DateTime.ToBinary value that SetNotificationInfo saved as a
			// decimal string.
			long temp = System.Convert.ToInt64(PlayerPrefs.GetString(_PREF_NOTIFICATION_STORAGE));
			_notificationDate = System.DateTime.FromBinary(temp);
			break;
		case 2:
			_notificationDate = System.DateTime.MinValue;
			break;
		}
	}
	
	private void SetNotificationInfo(System.DateTime newTime, int status = 1) {
		_notificationDate = newTime;
		
		// PlayerPrefs has no 64-bit integer type, so the binary date is stored as a string.
		PlayerPrefs.SetString(_PREF_NOTIFICATION_STORAGE, newTime.ToBinary().ToString());
		PlayerPrefs.SetInt(_PREF_NOTIFICATION_STATUS, status);
	}

	public void SetData(LevelData data) {
		_data = data;
	}

	public override void Escape() {
		Back();
	}

	public void HitButtonIndex(int index) {
		// Completed and current indices both start the level at the roadblock progress index.
		// Later indices, and the locked state, go to the gold unlock.
		if (!PuzzleAvailable()) {
			UnlockGold();
		} else {
			if (index < _roadblockProgress) { // We hit a complete level
				PlayPuzzle();
			} else if (index == _roadblockProgress) { // We hit the available level.
				PlayPuzzle();
			} else { // We hit a level that we can not reach yet.
				UnlockGold();
			}
		}
	}
	
	public void UnlockGold() {
		if (IsAnimating) {
			return;
		}
		
		Purchasing.BoosterProduct product = ProductList.PassRoadblock;
		if (product == null) {
			Debug.LogError("Pass Roadblock product is null");
			return;
		}
		
		// With enough currency, a skip popup is spawned whose callback runs the purchase; on
		// success, notifications are cleared and this popup closes. Otherwise the gold store
		// opens.
		if (ParseModule.WalletController.Currency >= product.virtualPrice) { // Enough to deficit purchase
			UserInterface.System.PopupMachine.Spawn(new RoadblockSkipPopup(
				() => {
					Purchasing.Store.Purchase(
						product,
						result => {
							if (result == Purchasing.PurchaseResult.Succeeded) {
								RemoveNotification();
								
								Close();
							}
						}
					);
				}
			), true);
		} else { // Not enough, send to store.
			UserInterface.Store.StorePopup.SpawnGoldStore(true);
		}
	}
	
	public void AskFriends() {
		if (IsAnimating) {
			return;
		}
		
		// Players who are not logged in get a connect help popup; logged-in players pick friends
		// to ask.
		if (!SocialModule.SocialNetwork.Service.IsLoggedIn) {
			UserInterface.System.PopupMachine.Spawn( new ConnectHelpPopup("CONH_RoadblockPass"), true );
		} else {
			UserInterface.System.PopupMachine.Spawn( new RequestTicketPopup(), true );
		}
	}
	
	public void WatchAd() {
		
	}
}
