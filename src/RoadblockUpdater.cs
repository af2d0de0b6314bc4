/*
 * Unlocks the map's current roadblock once enough friends have helped or it has been bought, and
 * refreshes its pictures when friend help changes. Start subscribes to the game state's roadblock
 * events and, a frame later, checks whether stored progress already meets the unlock condition.
 * OnDestroy removes the subscriptions. Unlocking recenters the map, records the roadblock as
 * completed and resets the clouds. If a roadblock icon is found, it plays the icon's unlock before
 * refreshing quests and asks the decorator to move the avatar.
 */
using System;
using System.Collections;
using UnityEngine;

public class RoadblockUpdater : MonoBehaviour
{
    public WorldMapDecorator decorator;
    private bool _unlockQueued;

    public IEnumerator Start()
    {
        if (UserInterface.System.StateMachine.State != null) //make sure scene is not reloading endlessly
        {
            SubscribeToRoadBlockEvents();
            yield return null;
            // Three or more completed roadblock quests or helping friends unlock the roadblock on
            // load.
            if (ParseModule.GameStateController.GameState.RbQuestsCompleted >= MapConstants.ROADBLOCK_PUZZLES ||
                ParseModule.GameStateController.GameState.RbFriendIDs.Count >= MapConstants.ROADBLOCK_PUZZLES)
            {
                UnlockRoadBlock();
            }
        }
    }

    void SubscribeToRoadBlockEvents()
    {
        ParseModule.GameStateController.OnRoadBlockFriendsUpdated += UpdateRoadBlockPictures;
        ParseModule.GameStateController.OnRoadblockBought += UnlockRoadBlock;
    }

    void UnSubscribeToRoadBlockEvents()
    {
        ParseModule.GameStateController.OnRoadBlockFriendsUpdated -= UpdateRoadBlockPictures;
        ParseModule.GameStateController.OnRoadblockBought -= UnlockRoadBlock;
    }

    void OnDestroy()
    {
        UnSubscribeToRoadBlockEvents();
    }

    void UpdateRoadBlockPictures()
    {
        if (ParseModule.GameStateController.GameState.RbFriendIDs.Count >= MapConstants.ROADBLOCK_PUZZLES)
        {
            // The unlock is deferred until no popup is showing, so it never plays underneath an
            // open popup; further help meanwhile queues no second unlock.
            if (!_unlockQueued)
            {
                _unlockQueued = true;
                StartCoroutine(YieldWhilePopup(UnlockRoadBlock));
            }
        }
        else
        {
            var roadblock = WorldMapTiler.Instance.FindActiveRoadblock();
            // With fewer than three helpers the roadblock only redraws its friend pictures.
            if (roadblock)
            {
                roadblock.Refresh();
            }
        }
    }

    IEnumerator YieldWhilePopup(Action action)
    {
        while (UserInterface.System.PopupMachine.IsPopupActive)
        {
            yield return null;
        }
        if (action != null)
        {
            action();
        }
    }

    void UnlockRoadBlock()
    {
        _unlockQueued = false;
        WorldMapTiler.Instance.CenterMapOnPosition();
        var roadBlockIcon = WorldMapTiler.Instance.FindActiveRoadblock();
        ParseModule.GameStateController.UpdateCompletedRoadblocks(
            () => ParseModule.GameStateController.ClearRoadblockProgress());
        WorldMapTiler.Instance.SetUpClouds();
        if (roadBlockIcon != null)
        {
            roadBlockIcon.UnlockRoadBlock(WorldMapTiler.Instance.RefreshQuests);
            decorator.MoveAvatar();
        }
        else
        {
            WorldMapTiler.Instance.RefreshQuests();
        }
    }
}
