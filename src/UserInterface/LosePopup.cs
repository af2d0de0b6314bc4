/*
 * Holds the level the player just lost and turns the lose screen's choices into state changes: the
 * map state for that level, or a new game state replaying it.
 */
using UserInterface.System;

namespace UserInterface
{
    public class LosePopup : Popup
    {
        private LevelData _levelData;

        public LosePopup(LevelData data)
        {
            _levelData = data;
        }

        public void MapReturn()
        {
            StateMachine.LoadNewState(new MapState(_levelData, false));
        }

        public void RestartLevel()
        {
            StateMachine.LoadNewState(new GameState(_levelData));
        }

        protected override string UiToLoad
        {
            get { return "LosePopup"; }
        }
    }
}
