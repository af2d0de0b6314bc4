/*
 * Drives the in-game HUD: GameState pushes moves or time text, bar targets, star markers, booster
 * state and error banners into it, while UI buttons call Back, Retry, Hint and similar methods.
 * Start picks the bar mode from the current GameState, either subscribing UpdateBar to
 * Puzzle.EmptyChanged or filling the bar for a roadblock, and OnDestroy removes that subscription.
 * SetLevelData must run before Back, Retry or HintBooster, since they read the stored level data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UserInterface.System;
using UnityEngine.UI;

/// <summary>
/// Provides the control to the UI for UI elements, such as moves remaining text
/// Also sets up buttons for retrying a level and such
/// </summary>
public class GameControl : UiControl
{
	/// <summary>
	/// Assigned only by SetLevelData; its map, quest and level feed the global puzzle number used
	/// for analytics.
	/// </summary>
	private LevelData _levelData;
	/// <summary>
	/// Captured in Start; null when the active state is not a GameState, in which case Start sets
	/// up neither bar mode.
	/// </summary>
	private GameState _gameState;

	[Header("Moves Display")]
	[SerializeField] private Text _movesText;
	[SerializeField] private Text _roadblockTimeText;

	[Header("Hint Indicator")]

	[SerializeField] private GameObject _hintIndicator;
	[SerializeField] private Text _hintTextScore;

	[SerializeField]
	[Header("Grid Fill Bar")]
	private GridFillBar _fillBar;

	[SerializeField] private LerpBetween _fillError;
	[SerializeField] private Animator _fillErrorRoadblock;

	[SerializeField] private UnityEngine.UI.Text _errorText;

	[SerializeField]
	[Header("Continue Tap")]
	private GameObject _tapToContinue;

	[Header("Animation")]
	[SerializeField] private Animator _animator;

	[SerializeField] private GameObject _hintButton;
	[SerializeField] private Animator _hintAnimator;

	[SerializeField] private Text _animalName;

	[Header("Tutorials")]
	[SerializeField] private GameObject _hintTutorial;
	[SerializeField] private LerpCanvasGroup _hintTutorialCanvas;

	[Header("Misc")]
	[SerializeField] private Text _roadblockLifeDisplay;
	private bool _hintTutorialActive;

	/// <summary>
	/// Remembers which message _errorText holds, so the localized lookup only reruns when switching
	/// between the food and fill messages.
	/// </summary>
	private bool _isFoodError;
	/// <summary>
	/// Pending HideFoodError coroutine, kept so a new show request can cancel it before it hides
	/// the banner.
	/// </summary>
	private IEnumerator _foodHider;

	/// <summary>
	/// Pops up a dialog box to quit, if a puzzle is playing
	/// else it will just quit back to the map
	/// </summary>
	public void Back()
	{
		// During a live puzzle the confirmation popup is spawned with false, while Retry passes
		// true to the same popup for restarting.
		if (Puzzle.Instance.PuzzleActive)
			PopupMachine.Spawn(new QuitConfirmationPopup(_levelData, false), true);
		else
			LevelEndNavigation.MapReturn(_levelData, true);
	}

	/// <summary>
	/// Resets the game
	/// </summary>
	public void Reset()
	{
		Application.LoadLevel(Application.loadedLevel);
	}

	public void HideHintButton()
	{
		_hintButton.SetActive(false);
	}

	public void EnableHintTutorial()
	{
		_hintTutorial.SetActive(true);
		_hintTutorialCanvas.SetVisible(true);
		_hintTutorialActive = true;
	}

	/// <summary>
	/// DEBUGS
	/// </summary>
	public void DebugWin()
	{
		// Only acts when the current state is a GameState; the win uses fixed values apart from
		// the stored star total.
		var gameState = StateMachine.State as GameState;

		if (gameState == null) return;

		var data = new CompletionData
		{
			score = 999999f,
			usedMoves = 1,
			stars = 1,
			tilesRequired = 1,
			tilesFilled = 1,
			previousStarTotal = ParseModule.GameStateController.RetrieveUserTotalStarCount()
		};

		gameState.Win(data);
	}

	/// <summary>
	/// Pops up a dialog box to restart, if a puzzle is playing
	/// else it will just restart the level
	/// </summary>
	public void Retry()
	{
		if (Puzzle.Instance.PuzzleActive)
		{
			PopupMachine.Spawn(new QuitConfirmationPopup(_levelData, true), true);
			return;
		}

		// Without a live puzzle, the retry is logged under the global puzzle number and a fresh
		// GameState for the same level replaces the current one.
		int levelNumber = MapConstants.GlobalPuzzleNumber(_levelData.map, _levelData.quest, _levelData.level);

		AnalyticsEventHandler.levelReset.FireEvent(levelNumber);
		LevelAnalytics.SaveRetryHit(levelNumber);

		StateMachine.LoadNewState(new GameState(_levelData));
	}

	public void Hint()
	{
		HintBooster();

		if (_hintTutorialActive)
		{
			_hintTutorialCanvas.SetVisibleInstant(false);
			_hintTutorial.SetActive(false);
			_hintTutorialActive = false;
		}
	}

	public void UpdateRoadblockLifeDisplay()
	{
		UpdateRoadblockLifeDisplay(LifeTracker.Instance.Life);
	}

	/// <summary>
	/// Unlimited lives blank the text; otherwise it reads amount over the cap, e.g. 3 and a cap of
	/// 5 show "3/5".
	/// </summary>
	private void UpdateRoadblockLifeDisplay(int amount)
	{
		if (LifeTracker.Instance.UnlimitedLives())
		{
			_roadblockLifeDisplay.text = string.Empty;
		}
		else
		{
			_roadblockLifeDisplay.text = string.Format("{0}/{1}", amount, LifeTracker.MaxLives);
		}
	}

	/// <summary>
	/// What happens when you start a game
	/// </summary>
	public void StartGame()
	{
		Puzzle.Instance.StartPuzzle();
	}

	public void SetLevelData(LevelData newData, bool isTutorial = false)
	{
		_levelData = newData;
	}

	public void HintBooster()
	{
		// Nothing happens once the game is finished or grid input is stopped. With hints left and
		// an eligible puzzle, one hint is consumed, logged and the achievement queued; eligible
		// with no hints opens the hint store.
		if (Puzzle.Instance.GameFinished)
			return;

		if (GridInput.Instance.inputStopped) return;

		if (ParseModule.UserController.LocalUser.GameState.Hints > 0 && Puzzle.Instance.hintEligable)
		{
			Boosters.ConsumeBooster(new BoosterHints());

			int globalPuzzleNumber = MapConstants.GlobalPuzzleNumber(_levelData.map, _levelData.quest, _levelData.level);
			LevelAnalytics.SaveHintHit(globalPuzzleNumber);
			AnalyticsEventHandler.levelHint.FireEvent(globalPuzzleNumber);

			StartCoroutine(UnlockAchievement());
		}
		else if (Puzzle.Instance.hintEligable)
		{
			UserInterface.Store.StorePopup.SpawnHintStore(true);
		}
	}

	private IEnumerator UnlockAchievement()
	{
		yield return new WaitForSeconds(0.5f);
		AchievementTriggers.UnlockTheProphecy();
	}

	public void SetBoosterActive(bool booster, string text)
	{
		_hintIndicator.SetActive(booster);
		_hintTextScore.text = text;
	}

	public void UpdateGameText(string moves)
	{
		_movesText.text = moves;
	}

	public void UpdateTimeText(string time)
	{
		_roadblockTimeText.text = time;
	}

	public void ShowLegend()
	{
		PopupMachine.Spawn(new LegendPopup(), false);
	}

	public void UpdatebarStars(float[] starPositions)
	{
		_fillBar.SetStarLocations(starPositions);
	}

	private void UpdateBar()
	{
		// Non-roadblock bar mode: the target is the puzzle's empty amount, refreshed on every
		// EmptyChanged event.
		float newValue = Puzzle.Instance.GetEmptyAmount();
		_fillBar.SetTarget(newValue);
	}

	public void UpdateGoblinBar(float value)
	{
		_fillBar.SetTarget(value);
	}

	private void Start()
	{
		_hintTutorialCanvas.SetVisibleInstant(false);
		_hintTutorial.SetActive(false);
		_hintTutorialActive = false;

		_gameState = StateMachine.State as GameState;

		if (_gameState != null && !_gameState.IsRoadblock())
		{
			Puzzle.Instance.EmptyChanged += UpdateBar;
			UpdateBar();
			_fillBar.SetRoadblock(false);
		}
		else if (_gameState != null && _gameState.IsRoadblock())
		{
			// Roadblock bar mode: the bar starts full, hides star markers and shows the current
			// lives.
			UpdateGoblinBar(1.0f);
			_fillBar.DisableStars();
			_fillBar.SetRoadblock(true);
			UpdateRoadblockLifeDisplay();
		}

		_tapToContinue.SetActive(false);
		ShowFillError(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (Puzzle.Instance == null)
			return;

		Puzzle.Instance.EmptyChanged -= UpdateBar;
	}

	public void ShowTapToContinue(bool show)
	{
		_tapToContinue.SetActive(show);
	}

	public void HideUi(bool hide = true)
	{
		if (_animator == null)
			return;

		_animator.SetBool("Hidden", hide);
	}

	public void AnimalNameText(string animalName, bool on = true)
	{
		_animalName.text = animalName;
		_animalName.gameObject.SetActive(on);
	}

	public void LineCompleted()
	{
		if (!_hintButton.activeSelf) return;
		_hintAnimator.SetTrigger("Line");
	}


	public void ShowFillError(bool show = true, bool foodError = false)
	{
		// Both indicators follow show; the text changes only when foodError differs from the last
		// call.
		if (_fillError.gameObject.activeSelf)
			_fillError.Offset(show);
		
		if(_fillErrorRoadblock.gameObject.activeInHierarchy)
			_fillErrorRoadblock.SetBool("Flash", show);

		if (_isFoodError != foodError)
		{
			_isFoodError = foodError;
			_errorText.text = I2.Loc.ScriptLocalization.Get(foodError ? "GAME_MissedFood" : "GAME_NotEnoughFill", false);
		}
			
		// Any show cancels a pending auto-hide, so a repeated food error restarts the two-second
		// timer instead of being hidden early by the earlier one.
		if (_foodHider != null && show)
		{
			StopCoroutine(_foodHider);
			_foodHider = null;
		}

		if (foodError && show)
		{
			_foodHider = HideFoodError();
			StartCoroutine(_foodHider);
		}
	}

	private IEnumerator HideFoodError()
	{
		yield return new WaitForSeconds(2.0f);
		// Passing true keeps the food message in place while the banner hides, since _isFoodError
		// is unchanged.
		ShowFillError(false, true);
	}

	/// <summary>
	/// Static route for callers without a GameControl reference; it goes through the current
	/// GameState, which calls ShowFillError(true, true) here.
	/// </summary>
	public static void ShowFoodError()
	{
		var gameState = StateMachine.State as GameState;

		if (gameState == null) return;

		gameState.ShowFoodError();
	}

	public void ShowRoadblockTutorial()
	{
		PopupMachine.Spawn(new TutorialRoadblockPopup(), false);
	}

	public void ShowDrawNowText()
	{
		// The text is set without updating _isFoodError, so it stays until a ShowFillError call
		// with a different foodError flag replaces it.
		StartCoroutine(ShowDrawNowTextWait(0.6f));
	}

	private IEnumerator ShowDrawNowTextWait(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		_fillError.Offset(true);
		_errorText.text = I2.Loc.ScriptLocalization.Get("GAME_PathInstruct", false);
	}

}
