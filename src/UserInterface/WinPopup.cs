using UnityEngine;
using UserInterface.System;

namespace UserInterface
{
    /// <summary>
    /// Displaying win popup.
    /// </summary>
    public class WinPopup : PreloadablePopup<WinPopupControl>
    {
        #region Initialization

        /// <summary>
        /// The <see cref="WinPopup"/> level to display.
        /// </summary>
        private LevelData _levelData;

        /// <summary>
        /// The <see cref="WinPopup"/> completion data to display.
        /// </summary>
        private CompletionData _completionData;

        /// <summary>
        /// default constructor.
        /// </summary>
        /// <param name="data">the level data to display info for</param>
        /// <param name="completionData">the completion data containing, total stars,
        /// time taken and score</param>
        public WinPopup(LevelData data, CompletionData completionData, float previousScore)
        {
            _levelData = data;
            _completionData = completionData;

            PreviousScore = previousScore;
        }
        
        public WinPopup(WinPopupControl preSpawn, LevelData data, CompletionData completionData, float previousScore)
        {
            PreloadedUi = preSpawn;
            _levelData = data;
            _completionData = completionData;

            PreviousScore = previousScore;
        }

        protected override string UiToLoad
        {
            get
            {
                return "WinPopup";
            }
        }

        /// <summary>
        /// Gets the <see cref="WinPopup"/> level to display.
        /// </summary>
        public LevelData LevelData
        {
            get
            {
                return _levelData;
            }
        }

        /// <summary>
        /// Gets the <see cref="WinPopup"/> completion data to display.
        /// </summary>
        public CompletionData CompletionData
        {
            get
            {
                return _completionData;
            }
        }

        /// <summary>
        /// Gets the amount of points the player got out of that level.
        /// </summary>
        /// <value>The score.</value>
        public float Score { get; private set; }

        /// <summary>
        /// Gets the previous score, useful for overtakes.
        /// </summary>
        public float PreviousScore { get; private set; }

        #endregion


        #region Logic

        /// <summary>
        /// Called by the popup when map is pressed, returns to the level select page.
        /// </summary>
        public void MapReturn()
        {
            LevelEndNavigation.MapReturn(_levelData);
        }

        public void MapExit()
        {
            LevelEndNavigation.MapReturn(_levelData, true);
        }

        /// <summary>
        /// Causes the level to be restarted.
        /// </summary>
        public void RestartLevel()
        {
            
            int globalLevelNumber = MapConstants.GlobalPuzzleNumber(_levelData.map, 
                                                                    _levelData.quest, 
                                                                    _levelData.level);
            AnalyticsEventHandler.levelRetry.FireEvent(globalLevelNumber);

            StateMachine.LoadNewState(new GameState(_levelData));
        }

        #endregion
    }
}
