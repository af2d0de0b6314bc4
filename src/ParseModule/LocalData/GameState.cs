/*
 * The local twin of ServerData.GameState: boosters, lives, the score, star and attempt of every
 * puzzle played (map, then quest, then puzzle; a quest's row is made when its first puzzle is
 * scored), and the roadblock state. The times of the lives' refill and of unlimited lives are
 * kept only here, on the device.
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class GameState
    {
        public int RevealLocationBooster;
        public int Hints;
        public int Lives;
        public int MaxLives;
        public int SpinTokens;
        public int MovesBoost;
        public List<List<List<float>>> Scores;
        public List<List<List<int>>> Stars;
        public List<List<List<int>>> Attempts;
        public DateTime GateTimer;
        public int RoadblocksCompleted;
        public int RbQuestsCompleted;
        public List<string> RbFriendIDs;
        public DateTime RbQuestCompletedTime;
        public int IntroducedAnimals;
        public int LastDailyChestIndex;

        /// <summary>
        /// When the life being refilled started to refill (UTC), for LifeTracker.
        /// </summary>
        public DateTime LifeRefillStart;

        /// <summary>
        /// Until when lives are unlimited (UTC), for LifeTracker.
        /// </summary>
        public DateTime UnlimitedLivesTimeOut;

        /// <summary>
        /// Changes made since the last server save.
        /// </summary>
        public int Changes;

        /// <summary>
        /// The last puzzle completed, going through the scores in order; (0, 0, -1) when none is.
        /// </summary>
        public LevelData Progress
        {
            get
            {
                for (int map = Scores.Count - 1; map >= 0; map--)
                {
                    for (int quest = Scores[map].Count - 1; quest >= 0; quest--)
                    {
                        for (int level = Scores[map][quest].Count - 1; level >= 0; level--)
                        {
                            if (Scores[map][quest][level] > 0f)
                            {
                                return new LevelData(map, quest, level);
                            }
                        }
                    }
                }
                return new LevelData(0, 0, -1);
            }
        }
    }
}
