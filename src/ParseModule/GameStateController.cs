#region
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ParseModule {
    public static class GameStateController {
        public static Action OnRoadblockBought;
        public static Action OnRoadBlockFriendsUpdated;
        public static event TokensUpdate TokensUpdateEvent;

        public delegate void TokensUpdate(int tokens);

        public enum VirtualGoodType {
            RevealLocation,
            Hint,
            MovesPercent,
            SpinToken,
            UnlimitedLives,
            Life,
            RefillLives,
            Extra3Lives
        }

        public static LocalData.GameState GameState {
            get { return UserController.LocalUser.GameState; }
        }

        /// <summary>
        /// Gets the specified user's score.
        /// </summary>
        /// <returns> The user score. </returns>
        /// <param name="socialNetworkId"> user's SocialNetworkId </param>
        /// <param name="data">Data.</param>
        /// <param name="callback"> Callback with result. </param>
        public static void RetrieveFriendScore(string socialNetworkId, LevelData data, Action<float> callback) {
            var dictionary = new Dictionary<string, object> {
                {"Class","User"},
                {"Key","socialNetworkId"},
                {"Value",socialNetworkId},
                {"MapId",data.map},
                {"QuestId",data.quest},
                {"PuzzleId",data.level}
            };

            Server.CloudCall("fetchUserScore", dictionary, (ServerResult<float> result) => callback(result.payload));
        }

        /// <summary> Gets score of the selected friend(s). </summary>
        /// <param name="socialNetworkIds"> List of SocialNetworkIds. </param>
        /// <param name="mapIds">List of map Ids.</param>
        /// <param name="callback"> Callback with result. </param>
        public static void RetrieveFriendScores(List<string> socialNetworkIds, List<int> mapIds,
            Action<List<List<List<List<float>>>>> callback) {
            var dictionary = new Dictionary<string, object> {
                {"Class", "User"},
                {"Key", "socialNetworkId"},
                {"Value", socialNetworkIds},
                {"MapIds", mapIds}
            };

            Server.CloudCall("fetchFriendScores", dictionary,
                (ServerResult<IList<IList<IList<IList<float>>>>> result) => {
                                IList<IList<IList<IList<float>>>> doubleNestedScoreList = result.payload;
                                var nestedFriendScores = Extensions.CastNestedILists<float>(doubleNestedScoreList);
                                callback(nestedFriendScores);
                            });
        }

        /// <summary> Gets the specified user's total star count. </summary>
        /// <param name="socialNetworkId"> User's SocialNetworkId. </param>
        /// <param name="callback"> Callback with result. </param>
        public static void RetrieveFriendProgress(string socialNetworkId, Action<int> callback) {
            var dictionary = new Dictionary<string, object> {
                {"Class", "User"},
                {"Key", "socialNetworkId"},
                {"Value", socialNetworkId}
            };

            Server.CloudCall("fetchUserProgress", dictionary,
                (ServerResult<int> result) => callback(result.payload));
        }

        /// <summary> Gets star count of the selected friend(s). </summary>
        /// <param name="socialNetworkIds"> List of SocialNetworkIds. </param>
        /// <param name="callback"> Callback with result. </param>
        public static void RetrieveFriendProgress(List<string> socialNetworkIds, Action<IList<int>> callback) {
            // Create a dictionary //
            var dictionary = new Dictionary<string, object> {
																{"Class", "User"},
																{"Key", "socialNetworkId"},
																{"Value", socialNetworkIds}
															};

            Server.CloudCall("fetchUsersProgress", dictionary,
                (ServerResult<IList<int>> result) => {
                                callback(result.payload);
                            }
                );
        }

        /// <summary>Retrieves current user Progress.</summary>
        public static LevelData RetrieveUserProgress() {
            LocalData.GameState gameState = GameState;
            return gameState.Progress;
        }

        /// <summary> Gets if the Account is fresh. </summary>
        public static bool IsFreshAccount() {
            if (CompletedLevels() == 0) {
                return true;
            }
            return false;
        }


        /// <summary> Retrieves the current user's score. </summary>
        /// <returns> The user score. </returns>
        /// <param name="level"> Level data. </param>
        public static float RetrieveUserScore(LevelData level) {
            LocalData.GameState gameState = GameState;
            // Check to see if the requested level has been unlocked first. //
            if (gameState.Progress.CompareTo(level) < 0) return 0;

            return gameState.Scores[level.map][level.quest][level.level];
        }

        /// <summary> Gets the user's average score for a particular quest, returns 0 if the quest is locked </summary>
        /// <returns>The user average score.</returns>
        /// <param name="mapId">Map id.</param>
        /// <param name="questId">Quest id.</param>
        public static int RetrieveUserAverageScore(int mapId, int questId) {
            // Check if requested data has been unlocked first
            if (GameState.Progress.CompareTo(new LevelData(mapId, questId)) < 0) return 0;

            float totalScore = 0;
            var puzzleAmount = MapConstants.PuzzleAmount(mapId, questId);
            for (int puzzleId = 0; puzzleId < puzzleAmount; puzzleId++) {
                totalScore += RetrieveUserScore(new LevelData(mapId, questId, puzzleId));
            }
            return Mathf.RoundToInt(totalScore / puzzleAmount);
        }

        /// <summary> Retrieves the number of maps the user has scores recorded for. </summary>
        /// <returns>Score count.</returns>
        public static int RetrieveUserScoreCount() {
            LocalData.GameState gameState = GameState;
            return gameState.Scores.Count;
        }

        /// <summary>
        /// Saves the user's score after a game is complete.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="score">The score.</param>
        public static void UpdateUserScore(LevelData data, float score, Action callback = null) {
            LocalData.GameState gameState = GameState;
            // If the quest's map and quest do not exist yet, update them //
            if (data.map >= gameState.Scores.Count) {
                gameState.Scores.Add(new List<List<float>>());
            }
            if (data.quest >= gameState.Scores[data.map].Count) {
                // Generate an empty list for the quest's puzzles //
                List<float> puzzleRow = new List<float>();
                for (int i = 0; i < MapConstants.PuzzleAmount(data.map, data.quest); i++) {
                    puzzleRow.Add(0f);
                }
                gameState.Scores[data.map].Add(puzzleRow);
            }
            // If the user score is improved, update it as well //
            if (score > RetrieveUserScore(data)) {
                UpdateExistingScore(data.map, data.quest, data.level, score, callback);
            } else if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Stores the user's new score for a level.
        /// </summary>
        /// <param name="mapId">Map Id.</param>
        /// <param name="questId">Quest Id.</param>
        /// <param name="levelId">Level Id.</param>
        /// <param name="score">The user's score.</param>
        /// <param name="callback">Callback.</param>
        static void UpdateExistingScore(int mapId, int questId, int levelId, float score, Action callback = null) {
            LocalData.GameState gameState = GameState;
            gameState.Scores[mapId][questId][levelId] = score;
            gameState.Changes++;

            UserController.Save(callback, false);
        }

        /// <summary>
        /// Retrieves the specified users star count.
        /// </summary>
        /// <returns>User star count.</returns>
        /// <param name="data">Data.</param>
        public static int RetrieveUserStarCount(LevelData data) {
            LocalData.GameState gameState = GameState;
            // Check to see if key exists first. //
            if ((data.map < gameState.Stars.Count) && (data.quest < gameState.Stars[data.map].Count) &&
                (data.level < gameState.Stars[data.map][data.quest].Count)) {
                return gameState.Stars[data.map][data.quest][data.level];
            }
            // default case if map, quest or level does not exist //
            return 0;
        }

        /// <summary> Gets the user's average star count for a particular quest, returns 0 if the quest is locked </summary>
        /// <returns>The user average star count.</returns>
        /// <param name="mapId">Map identifier.</param>
        /// <param name="questId">Quest identifier.</param>
        public static int RetrieveUserAverageStarCount(int mapId, int questId) {
            if ((mapId < GameState.Stars.Count) && (questId < GameState.Stars[mapId].Count)) {
                int totalStars = 0;
                var puzzleAmount = MapConstants.PuzzleAmount(mapId, questId);
                for (int puzzleId = 0; puzzleId < puzzleAmount; puzzleId++) {
                    totalStars += RetrieveUserStarCount(new LevelData(mapId, questId, puzzleId));
                }
                return totalStars / puzzleAmount;
            }
            // default case if map or quest does not exist //
            return 0;
        }

        /// <summary>Retrieves current user's total star count.</summary>
        public static int RetrieveUserTotalStarCount() {
            LocalData.GameState gameState = GameState;

            var starCount = 0;
            for (int i = 0; i < gameState.Stars.Count; i++) {
                for (int j = 0; j < gameState.Stars[i].Count; j++) {
                    for (int k = 0; k < gameState.Stars[i][j].Count; k++) {
                        starCount += gameState.Stars[i][j][k];
                    }
                }
            }

            return starCount;
        }

        /// <summary> Saves the user's star count after a game is complete. </summary>
        /// <param name="mapId">Map Id.</param>
        /// <param name="questId">Quest Id.</param>
        /// <param name="levelId">Level Id.</param>
        /// <param name="stars">Stars the puzzle was completed with.</param>
        public static void UpdateUserStarCount(int mapId, int questId, int levelId, int stars,
            Action callback = null) {
            LocalData.GameState gameState = GameState;
            // If the quest's map and quest do not exist yet, update them //
            if (mapId >= gameState.Stars.Count) {
                gameState.Stars.Add(new List<List<int>>());
            }
            if (questId >= gameState.Stars[mapId].Count) {
                // Generate an empty list for the quest's puzzles //
                List<int> puzzleRow = new List<int>();
                for (int i = 0; i < MapConstants.PuzzleAmount(mapId, questId); i++) {
                    puzzleRow.Add(0);
                }
                gameState.Stars[mapId].Add(puzzleRow);
            }
            // If the user's star score is improved, update it also //
            if (stars > gameState.Stars[mapId][questId][levelId]) {
                UpdateExistingStarCount(mapId, questId, levelId, stars, callback);
            } else if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Appends a new star count to the quest's list of stars.
        /// </summary>
        /// <param name="mapId">Map identifier.</param>
        /// <param name="questId">Quest identifier.</param>
        /// <param name="stars">Stars.</param>
        /// <param name="callback">Callback.</param>
        static void AddNewStarCount(int mapId, int questId, int stars, Action callback = null) {
            GameState.Stars[mapId][questId].Add(stars);
            UserController.Save(callback, false);
        }

        /// <summary>
        /// Stores the user's new star count for a level.
        /// </summary>
        /// <param name="mapId">Map Id.</param>
        /// <param name="questId">Quest Id.</param>
        /// <param name="levelId">Level Id.</param>
        /// <param name="stars">Stars to save against.</param>
        /// <param name="callback">Callback.</param>
        static void UpdateExistingStarCount(int mapId, int questId, int levelId, int stars, Action callback = null) {
            LocalData.GameState gameState = GameState;

            gameState.Stars[mapId][questId][levelId] = stars;
            gameState.Changes++;

            UserController.Save(callback, false);
        }

        /// <summary>
        /// Updates the level attempts made by the local user when a puzzle is attempted.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callback"> Callback with result. </param>
        public static void UpdateLevelAttempts(LevelData data, Action callback = null) {
            if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                Debug.Log("GameStateController() : Updating level attempts for " + data);
            }
            LocalData.GameState gameState = GameState;
            // If the attempt's map and quest do not exist yet, update them //
            if (data.map >= gameState.Attempts.Count) {
                gameState.Attempts.Add(new List<List<int>>());
            }
            if (data.quest >= gameState.Attempts[data.map].Count) {
                // Generate an empty list for the quest's puzzles //
                List<int> puzzleRow = new List<int>();
                for (int i = 0; i < MapConstants.PuzzleAmount(data.map, data.quest); i++) {
                    puzzleRow.Add(0);
                }
                gameState.Attempts[data.map].Add(puzzleRow);
            }

            gameState.Attempts[data.map][data.quest][data.level]++;

            gameState.Changes++;

            UserController.Save(callback, false);
        }

        /// <summary> Updates the user virtual goods as they are earned. </summary>
        /// <param name="virtualGood">Virtual good type.</param>
        /// <param name="amount">Amount to add if countable.</param>
        /// <param name="callback">Callback.</param>
        public static void UpdateVirtualGoods(VirtualGoodType virtualGood, int amount = 0,
            Action callback = null) {
            switch (virtualGood) {
                case VirtualGoodType.RevealLocation:
                    GameState.RevealLocationBooster += amount;
                    break;
                case VirtualGoodType.Hint:
                    GameState.Hints += amount;
                    break;
                case VirtualGoodType.MovesPercent:
                    GameState.MovesBoost = 1;
                    break;
                case VirtualGoodType.SpinToken:
                    GameState.SpinTokens += amount;
                    // Update the Lucky Spin Button value //
                    if (TokensUpdateEvent != null) {
                        TokensUpdateEvent(GameState.SpinTokens);
                    }
                    break;
                case VirtualGoodType.UnlimitedLives:
                    LifeTracker.SetUnlimitedTimeOut(new TimeSpan(2, 0, 0)); // 2 hours
                    break;
                case VirtualGoodType.RefillLives:
                    LifeTracker.Instance.RefillLives();
                    break;
                case VirtualGoodType.Extra3Lives:
                    GameState.MaxLives += 3;
                    break;
                case VirtualGoodType.Life:
                    GameState.Lives += amount;
                    LifeTracker.Instance.AddLife(amount);
                    break;
            }
            GameState.Changes++;

            UserController.Save(callback, false);
        }

        /// <summary> Sets the time the Gate Challenge was purchased. </summary>
        public static void SetGateTimer(bool saveToServer = false, Action callback = null) {
            GameState.GateTimer = System.DateTime.UtcNow;
            UserController.Save(callback, saveToServer, false);
        }

        /// <summary> Returns the Gate Timer date.  </summary>
        public static DateTime GetGateTimer() {
            return GameState.GateTimer;
        }

        /// <summary> Updates the number of road blocks that the user has completed. </summary>
        /// <param name="callback"> Callback </param>
        public static void UpdateCompletedRoadblocks(Action callback = null) {
            GameState.RoadblocksCompleted++;
            if (callback != null) callback();
            AchievementTriggers.UnlockSafePassage(GameState.RoadblocksCompleted);
        }

        /// <summary> Clears all the numbers related to the RBs' progress.  </summary>
        /// <param name="callback"> Callback </param>
        public static void ClearRoadblockProgress(Action callback = null) {
            LocalData.GameState gameState = GameState;
            gameState.RbQuestsCompleted = 0;
            gameState.RbFriendIDs = new List<string>();

            UserController.Save(callback, true);
        }

        /// <summary> Adds unique friends to the ones who have helped on the RB only when it counts toward into the 3 friend limit. </summary>
        /// <param name="callback">Callback.</param>
        public static void UpdateFriendIDs(string newFriendId, Action callback = null) {
            LocalData.GameState gameState = GameState;

            if (newFriendId != "Quest")
                if (gameState.RbFriendIDs.Contains(newFriendId)) return;

            gameState.RbFriendIDs.Add(newFriendId);

            gameState.Changes++;

            if (OnRoadBlockFriendsUpdated != null) {
                OnRoadBlockFriendsUpdated();
            }
            UserController.Save(callback, false);
        }

        /// <summary> Updates the RB quest completed DateTime. </summary>
        /// <param name="callback">Callback</param>
        public static void UpdateQuestCompletedTime(Action callback = null) {
            GameState.RbQuestCompletedTime = DateTime.UtcNow;
            UserController.Save(callback, false);
        }

        /// <summary> Updates number of completed quests in a road block quest. </summary>
        /// <param name="callback">Callback.</param>
        public static void UpdateCompletedQuests(Action callback = null) {
            GameState.RbQuestsCompleted++;
            UserController.Save(callback, false);
        }

        /// <summary> Sets the last Daily Chest index opened. </summary>
        /// <param name="callback">Callback.</param>
        public static void SetLastDailyChestIndex(int newIndex, Action callback = null) {
            GameState.LastDailyChestIndex = newIndex;
            UserController.Save(callback, false);
        }

        public static bool CompletedLevelSet() {
            if (StorageMediator.Progress.CompareTo(new LevelData(0, 0, -1)) == 0) return false;

            List<float> row = GameState.Scores[GameState.Progress.map][GameState.Progress.quest];
            foreach (float score in row) {
                if (score == 0.0f) return false;
            }
            return true;
        }

        public static int CompletedLevels() {
            if (StorageMediator.Progress.CompareTo(new LevelData(0, 0, -1)) == 0) return 0;

            List<float> row = GameState.Scores[GameState.Progress.map][GameState.Progress.quest];
            int completed = 0;
            foreach (float score in row) {
                if (score > 0) {
                    completed++;
                }
            }
            return completed;
        }

        public static LevelData NextIncompleteLevel(LevelData data) {
            int currentId = data.level;
            int puzzleAmount = MapConstants.PuzzleAmount(data.map, data.quest);

            for (int i = 1; i < puzzleAmount; i++) {
                // Cycle through the remaining puzzles of this quest
                int nextId = (currentId + i) % puzzleAmount;
                data.level = nextId;
                if (RetrieveUserScore(data) == 0) {
                    // If puzzle is not finished, quit loop.
                    break;
                }
            }
            return data;
        }

        public static bool CompletedQuest(int map, int quest) {
            if (StorageMediator.Progress.CompareTo(new LevelData(map, quest, 0)) < 0) return false; // That quest does not exist yet

            List<float> row = GameState.Scores[map][quest];
            foreach (float score in row) {
                if (score <= 0.0f) return false;
            }
            return true;
        }

        /// <summary> Returns True if the user is on a roadblock at this moment. </summary>
        /// <returns></returns>
        public static bool IsOnRoadblock() {
            LevelData progress = StorageMediator.UnlockedProgress;
            return progress.quest == MapConstants.QuestAmount(progress.map);
        }
    }
}
