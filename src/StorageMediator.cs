using System;
using UserInterface.System;
using UnityEngine;

/// <summary>
/// Helper class to retreive and save levels based on a LevelData struct or map/quest/level data
/// </summary>
public static class StorageMediator
{
	public static int QuestsPerMap { get { return 10; } }
	public static int LevelsPerQuest { get { return 5; } }
	public static int LevelsPerMap { get { return QuestsPerMap * LevelsPerQuest + LevelsPerRoadblock; } }
	public static int LevelsPerRoadblock { get { return 3; } }
	public static int GetMapStartIndex(int map) { return map * LevelsPerMap; }
	public static int GetQuestStartIndex(int map, int quest) { return GetMapStartIndex(map) + LevelsPerQuest * quest; }
	public static int GetLevelIndex(int map, int quest, int level) { return GetQuestStartIndex(map, quest) + level; }
	public static int GetRoadblockIndex(int map, int level) { return GetMapStartIndex(map + 1) - LevelsPerRoadblock + level; }

	public static int GetIndex(ScoreHolder request)
	{
		if (request.quest >= 0)
			return GetLevelIndex(request.map, request.quest, request.level);

		if (request.level < 0)
		{
			Debug.LogError("ROADBLOCK LEVEL IS STILL -1");
			request.level = 0;
		}

		return GetRoadblockIndex(request.map, request.level);
	}

	public static LevelData Progress
	{
		get { return ParseModule.GameStateController.RetrieveUserProgress(); }
	}

	public static LevelData UnlockedProgress
	{
		get
		{
			return ParseModule.GameStateController.CompletedLevelSet()
					//if they have already beaten the current level unlock the next level
					? UnlockedFromProgress(Progress)
					//otherwise use the current level
					: Progress;
		}
	}

	/// <summary>
	/// Helper method to increase a level data by one unlock, 
	/// used to retrieve the most recently unlocked level.
	/// </summary>
	/// <param name="progress"></param>
	/// <returns></returns>
	public static LevelData UnlockedFromProgress(LevelData progress)
	{
		progress.level++;

		if (progress.level == MapConstants.PuzzleAmount(progress.map, progress.quest))
		{
			progress.level = 0;
			progress.quest++;
		}

		if (progress.quest == MapConstants.QuestAmount(progress.map))
		{
			if (ParseModule.GameStateController.GameState.RoadblocksCompleted == progress.map)
				return progress;
			progress.quest = 0;
			progress.map++;
		}

		return progress;
	}

	/// <summary>
	/// Updates the passed ScoreHolder object with a retrieved score for the given request, and returns it.
	/// </summary>
	/// <param name="request"></param>
	/// <returns></returns>
	public static ScoreHolder GetScore(ScoreHolder request)
	{
		LevelData progress = new LevelData(request.map, request.quest, request.level, string.Empty);
		request.score = ParseModule.GameStateController.RetrieveUserScore(progress);
		request.stars = ParseModule.GameStateController.RetrieveUserStarCount(progress);

		return request;
	}

	public static int GetScoresAvg(int map, int quest)
	{
		return ParseModule.GameStateController.RetrieveUserAverageScore(map, quest);
	}

	public static ScoreHolder GetScore(int map, int quest, int level)
	{
		return GetScore(new ScoreHolder(map, quest, level));
	}

	public static int GetStars(LevelData levelData)
	{
		return ParseModule.GameStateController.RetrieveUserStarCount(levelData);
	}

	public static int GetStarsAvg(int map, int quest)
	{
		return ParseModule.GameStateController.RetrieveUserAverageStarCount(map, quest);
	}

	public static void SaveScore(ScoreHolder request, Action callback)
	{
		AsyncOverlay overlay = AsyncOverlay.Open(string.Empty);

		float previousScore = ParseModule.GameStateController.RetrieveUserScore(new LevelData(request.map, request.quest, request.level, string.Empty));

		// Mark the quest as finished if we will complete it by answering this request
		if (ParseModule.GameStateController.CompletedLevels() == MapConstants.PuzzleAmount(request.map, request.quest) - 1
		    && previousScore == 0)
		{
			GameState currentState = UserInterface.System.StateMachine.State as GameState;
			if (currentState != null)
				currentState.FinishedQuest = true;
		}

		ParseModule.GameStateController.UpdateUserStarCount(request.map, request.quest, request.level, request.stars, () =>
		   ParseModule.GameStateController.UpdateUserScore(new LevelData(request.map, request.quest, request.level, string.Empty), request.score, () =>
		    {
		 		 overlay.Close();
			     if (callback != null)
				  callback();
		  }));
	}
}
