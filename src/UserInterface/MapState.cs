/*
 * Defines the map scene state: its scene and UI names, the resources to preload synchronously and
 * asynchronously, and what happens when it begins. Each constructor sets flags that BeginState
 * reads to choose an opening popup. Returning from a roadblock win on the last quest of a map
 * shows the roadblock levels popup, and returning from an unfinished quest reopens that quest's
 * popup. Escape goes back to the splash state.
 */
using UnityEngine;
using UserInterface.System;

namespace UserInterface
{
    /**
	 * The UI state for players who select Quests.
	 **/
    public class MapState : UiState
    {
        private bool _overrideInit;
        private bool _overrideComplete;
        private bool _overrideRoadblock;

        private LevelData _questData;

        public MapState(bool loadedFromSplash = false)
        {
            LoadedFromSplash = loadedFromSplash;
        }

        public MapState(LevelData data, bool questComplete = false)
        {
            _overrideInit = true;
            _overrideComplete = questComplete;
            _questData = data;
            // The level index is set to -1, leaving map and quest to identify the quest popup to
            // reopen.
            _questData.level = -1;
        }

        public MapState(bool isRoadblockWin, LevelData data)
        {
            // With _overrideInit false, the quest-popup branch in BeginState cannot run after a
            // roadblock return.
            _overrideInit = false;
            _overrideRoadblock = true;
            _questData = data;
        }

        public override string SceneToLoad
        {
            get { return "Map"; }
        }

        protected override string UiToLoad
        {
            get { return "MapUi"; }
        }

        protected override string[] GetPreloadResources()
        {
            return new[]{"QuestPopup", "StarDisplayBase"};
        }

        protected override string[] GetAsyncPreloadResources()
        {
            return new[] { "StorePopup", "StoreSlide", "LifePopup", "RoadblockPopup", "GenericTextPopup", "PurchaseSuccessPopup", "InviteFriendsPopup", "SendLivesPopup", "MessagesPopup", "MessageSlide", "RoadblockLevelsPopup", "SelectFriendsPopup" };
        }

        public override void Escape()
        {
            base.Escape();
            StateMachine.LoadNewState(new SplashState());
        }

        public override void BeginState ()
        {
            base.BeginState ();

            // Example: if the unlocked map has 12 quests and UnlockedProgress.quest is 12, the
            // roadblock levels popup opens. At quest 11 nothing opens for a roadblock return.
            if (_overrideRoadblock && StorageMediator.UnlockedProgress.quest == MapConstants.QuestAmount(StorageMediator.UnlockedProgress.map))
            {
                PopupMachine.Spawn(new RoadblockLevelsPopup(_questData), true);
            }
            // Reopen the quest that was played.
            else if (_overrideInit && !_overrideComplete)
            {
                PopupMachine.Spawn(new QuestPopup(_questData, false), true);
            }
            PlayMusic ();

            BestiaryMediator.PopupNextUnlock();
        }
        
        private void PlayMusic()
        {
            AudioPool.Instance.ForceNewMusicTrack(AudioPool.Instance.Clips.menuMusic, AudioPool.Instance.Clips.menuAmbience, 0.7f, 0f);
        }

        public bool OverrideComplete
        {
            get { return _overrideComplete; }
        }

        public bool OverrideRoadblock
        {
            get { return _overrideRoadblock; }
        }

        public bool LoadedFromSplash { get; private set; }
    }
}
