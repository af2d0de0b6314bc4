/*
 * Game-scene UI state for one puzzle or roadblock level, built from level data or from an override
 * resource path or TextAsset. BeginState prespawns the win popup, keeps the screen awake, applies
 * roadblock styling and loads the grid; Win and Lose run the end-of-level flow, and most other
 * methods forward display updates to the cached GameControl. A negative quest marks a roadblock
 * level throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using UserInterface;
using UserInterface.System;
using UserInterface.Store;

public class GameState : UiState
{
	/// <summary>
	/// PlayerPrefs flag; any nonzero value means the roadblock tutorial has already been shown on
	/// this device.
	/// </summary>
	private const string _RB_TUT_PREF = "FHRoadblockTutShown";
	private const int _REQUIRED_STARS_ROADBLOCK = 3;

	private GameControl _gameControl;
	private LevelData _levelData;

	private bool _overrideLoad;
	private string _overrideResource = string.Empty;
	private TextAsset _overrideAsset;
	/// <summary>
	/// Created in BeginState and handed to WinPopup by DisplayPopup; EndState destroys it when no
	/// win popup used it.
	/// </summary>
	private WinPopupControl _prespawnedWinPopup;

	/// <summary>
	/// Makes Win refund at most one life per state instance, even if Win runs more than once.
	/// </summary>
	private bool _lifeReturned;
	private bool _usedWinPopup;

	public GameState(LevelData data) : base() { _levelData = data; }
	public GameState(string overrideResourcePath) : base() { _overrideLoad = true; _overrideResource = overrideResourcePath; }
	public GameState(TextAsset overrideAsset) : base() { _overrideLoad = true; _overrideAsset = overrideAsset; }

	public override string SceneToLoad { get { return "Game"; } }
	protected override string UiToLoad { get { return "GameUi"; } }
	protected override string[] GetAsyncPreloadResources() 
	{ 
		return new string[] 
		{
			"QuitConfirmationPopup",
			"LosePopup",
			"QuestCompletePopup",
			"StorePopup",
			"StoreSlide",
			"PurchaseSuccessPopup",
			"LegendPopup",
			"TutorialRoadblockPopup"
		};
	}

	public override void Escape()
	{
		base.Escape();

		// The escape key therefore behaves like the HUD back button.
		var gameControl = this.GetControl<GameControl>();
		if (gameControl == null)
			return;

		gameControl.Back();
	}

	public LevelData LevelData
	{
		get { return _levelData; }
	}

	public bool FinishedQuest { get; set; }

	private void PrespawnWinPopup()
	{
		var win = MainCanvas.AddGameObject("WinPopup", UiDepth.Popup, null);
		_prespawnedWinPopup = win.GetComponent<WinPopupControl>();
		_prespawnedWinPopup.Preloadables();
	}

	public override void BeginState()
	{
		base.BeginState();
		// Prespawned before the grid loads so the win popup already exists when a level ends.
		PrespawnWinPopup();
		// Restored to SystemSetting in EndState.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		_gameControl = SpawnedUi.GetComponent<GameControl>();

		if (IsRoadblock())
		{
			GridFrameModifier.Instance.ChangeStyle(GridFrameModifier.FrameType.Roadblock);
			TestRoadblockTutorial();
		}

		var loader = GameObject.FindObjectOfType<GridLoader>();

		if (loader == null)
		{
			Debug.LogError("No grid loader found in scene!");
			return;
		}

		if (_overrideLoad)
		{
			OverriddenLoad(loader);
			return;
		}

		// Quest 0 or above loads by map, quest and level; a negative quest loads a roadblock by
		// map and level only.
		bool isLoaded;
		if (_levelData.quest >= 0)
			isLoaded = loader.LoadFromIndex(_levelData.map, _levelData.quest, _levelData.level);
		else
			isLoaded = loader.LoadRoadblock(_levelData.map, _levelData.level);

		if (_gameControl != null)
		{
			_gameControl.SetLevelData(_levelData);
			_gameControl.AnimalNameText(string.Empty, false);
		}

		// A failed load goes straight into the win flow with fixed completion data.
		if (!isLoaded)
			Win(new CompletionData { score = 1.0f, stars = 1, timeTaken = 30, usedMoves = 8, tilesFilled = 1, tilesRequired = 1, previousStarTotal = ParseModule.GameStateController.RetrieveUserTotalStarCount() });
	}

	private void OverriddenLoad(GridLoader loader)
	{
		bool isLoaded;

		// A non-empty resource path takes priority over the TextAsset.
		if (_overrideResource.Length > 0)
		{
			Debug.Log("_overrideResource");
			isLoaded = loader.LoadResource(_overrideResource);
		}
		else
		{
			isLoaded = loader.LoadManual(_overrideAsset);
		}

		if (!isLoaded)
			Debug.LogError("Level does not exist.");
	}
	
	private void TestRoadblockTutorial()
	{
		// Shows the popup once, then sets the flag.
		if (PlayerPrefs.GetInt(_RB_TUT_PREF, 0) != 0)
			return;

		PopupMachine.Spawn(new TutorialRoadblockPopup(), false);

		PlayerPrefs.SetInt(_RB_TUT_PREF, 1);
	}

	public void Win(CompletionData data)
	{
		if (!_lifeReturned)
		{
			LifeTracker.Instance.AddLife(1);

			if(LifeTracker.Instance.LivesFull)
				NotificationManager.CancelLivesNotification();

			_lifeReturned = true;
		}

		if (_gameControl != null)
			_gameControl.HideUi();

		// For roadblocks, only the one whose map equals RoadblocksCompleted resets the quest data
		// and reports analytics, under the level -(RbQuestsCompleted + RoadblocksCompleted ×
		// ROADBLOCK_PUZZLES); any other roadblock just shows the popup and returns to the map.
		if (_levelData.quest < 0)
		{
			if (_levelData.map == ParseModule.GameStateController.GameState.RoadblocksCompleted)
			{
				//Reset Roadblock Quest
				ParseModule.GameStateController.UpdateCompletedQuests(null);
				ParseModule.GameStateController.SetGateTimer(true, null);
				ParseModule.GameStateController.UpdateFriendIDs("Quest", null);
				ParseModule.GameStateController.UpdateQuestCompletedTime(null);

				SendAnalyticsData(data, -ParseModule.GameStateController.GameState.RbQuestsCompleted - (ParseModule.GameStateController.GameState.RoadblocksCompleted * MapConstants.ROADBLOCK_PUZZLES));

				PopupMachine.Spawn(new RoadblockWinPopup(() =>
				{
					// Fewer friend IDs than ROADBLOCK_PUZZLES reopens the map with this level
					// data; otherwise a plain map state loads.
					if (ParseModule.GameStateController.GameState.RbFriendIDs.Count < MapConstants.ROADBLOCK_PUZZLES)
						StateMachine.LoadNewState(new MapState(true, _levelData));
					else
						StateMachine.LoadNewState(new MapState(false));
				}), false);
			}
			else
			{
				// Tried doing a roadblock level (probably at the end of the game)
				PopupMachine.Spawn(new RoadblockWinPopup(() =>
				{
					StateMachine.LoadNewState(new MapState(false));
				}), false);
			}
			return;
		}

		SendAnalyticsData(data, MapConstants.GlobalPuzzleNumber(_levelData.map, _levelData.quest, _levelData.level));

		// The old score is read before saving so the popup can compare against it, and the popup
		// only spawns once the save callback runs.
		ScoreHolder previousScore = StorageMediator.GetScore(_levelData.map, _levelData.quest, _levelData.level);
		StorageMediator.SaveScore(new ScoreHolder(_levelData.map, _levelData.quest, _levelData.level, data.score, data.stars), () =>
		{
			DisplayPopup(_levelData, data, previousScore);
		});
	}

	public bool IsRoadblock()
	{
		return _levelData.quest < 0;
	}

	private void SendAnalyticsData(CompletionData data, int level)
	{
		Dictionary<string, object> dimensions = new Dictionary<string, object>
		{
			{ "level", level },
			{ "timeTaken", data.timeTaken },
			{ "score", data.score },
			{ "usedMoves", data.usedMoves },
			{ "stars", data.stars }
		};

		AnalyticsEventHandler.levelComplete.FireEvent(dimensions);
		LevelAnalytics.SaveLevelComplete(level, data.timeTaken, data.score, data.usedMoves, data.stars);
	}

	private void DisplayPopup(LevelData levelData, CompletionData completionData, ScoreHolder previousScore)
	{
		PopupMachine.Spawn(new WinPopup(_prespawnedWinPopup, levelData, completionData, previousScore.score), false);
		_usedWinPopup = true;
	}

	public void Lose()
	{
		if (!IsRoadblock())
		{
			PopupMachine.Spawn(new LosePopup(_levelData), true);
		}
		else
		{
			// Roadblock losses refresh the lives text before the popup spawns.
			_gameControl.UpdateRoadblockLifeDisplay();
			PopupMachine.Spawn(new RoadblockLosePopup(_levelData), true);
		}
	}

	public void SetPickupHeld(bool booster, string text)
	{
		if (_gameControl != null)
			_gameControl.SetBoosterActive(booster, text);
	}

	public void UpdateMovesText(string text)
	{
		// Normal levels show remaining moves; roadblocks send the same text to the time field
		// instead.
		if (!IsRoadblock())
			_gameControl.UpdateGameText(text);
		else
			_gameControl.UpdateTimeText(text);

	}

	public override void EndState()
	{
		base.EndState();
		TutorialSequencer.IsActive = false;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		if(!_usedWinPopup)
			GameObject.Destroy(_prespawnedWinPopup.gameObject);
	}

	// Takes the star score thresholds
	public void SetStarThresholds(int[] scoreThresholds)
	{
		// Only the first two percentages are read and the last marker sits at the bar's end, e.g.
		// [40, 70] gives 0.4, 0.7 and 1.0.
		float[] starPositions = new float[3];
		// Thresholds are stored as ints (as a percentage)
		starPositions[0] = scoreThresholds[0]*0.01f;
		starPositions[1] = scoreThresholds[1]*0.01f;
		starPositions[2] = 1.0f;
		_gameControl.UpdatebarStars(starPositions);
	}

	public void ShowFillError(bool show = true)
	{
			_gameControl.ShowFillError(show);
	}

	// Same as above but has the food text specifically
	public void ShowFoodError(bool show = true)
	{
		_gameControl.ShowFillError(show, true);
	}

	public void ShowDrawText()
	{
		_gameControl.ShowDrawNowText();
	}

	public void ShowTapToContinue(bool show)
	{
		_gameControl.ShowTapToContinue(show);
	}

	public void HideHintButton(bool validate = true)
	{
		if (!validate)
		{
			_gameControl.HideHintButton();
			return;
		}

		// With validation the button hides only when map and quest are at most 0 and level at most
		// 2, e.g. map 0, quest 0, level 3 keeps it.
		if (_levelData.map <= 0 && _levelData.quest <= 0 && _levelData.level <= 2)
			_gameControl.HideHintButton();
	}

	public void EnableHintTutorial()
	{
		_gameControl.EnableHintTutorial();
	}

	public void ShowAnimalNameText(string animalName, bool visible = true)
	{
		_gameControl.AnimalNameText(animalName, visible);
	}

	public void LineCompleted()
	{
		// Looked up afresh and null-checked, unlike the other forwarders that use the cached
		// _gameControl.
		var game = this.GetControl<GameControl>();
		if (game == null)
			return;

		game.LineCompleted();
	}

	public void UpdateGoblinBar(float value)
	{
		_gameControl.UpdateGoblinBar(value);
	}
}
