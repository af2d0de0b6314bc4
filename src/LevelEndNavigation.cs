using UnityEngine;
using UserInterface;
using ParseModule;
using UserInterface.System;

/// <summary>
/// Used by the win and lose popups for returning to the level select page.
/// </summary>
public static class LevelEndNavigation
{
    #region Constants

    /// <summary>
    /// The number of tokens that are awarded for a completed quest
    /// </summary>
    private const int _SPIN_TOKENS_PER_QUEST = 1;

    #endregion

    #region Exit Game

    /// <summary>
    /// Used to return to the map state, can be overwritted for challenge levels.
    /// </summary>
    public static void MapReturn(LevelData levelData, bool closeButton = false)
    {
        // Shortcircuit for roadblock levels
        if (levelData.Roadblock)
        {
            StateMachine.LoadNewState(new MapState(false));
            return;
        }

        // Stop tutorial resetting
        if (levelData.level < 0)
        {
            StateMachine.LoadNewState(new MapState(false));
            return;
        }

        // Section if is challenge
        // Just return
        if (levelData.IsChallenge)
        {
            StateMachine.LoadNewState(new MapState(false));
            return;
        }

        // Section if is a quest
        GameState gameState = StateMachine.State as GameState;
        if (gameState != null && gameState.FinishedQuest)
        {
            // Act as if it were a map return and open the popup immediatly
            QuestComplete(levelData);
            return;
        }

        // End of quest logic requires the final map
        // This is what should apply to majority of cases
        if (closeButton)
        {
            StateMachine.LoadNewState(new MapState(levelData, false));
        }
        else if (StorageMediator.UnlockedProgress.map > levelData.map 
            || StorageMediator.UnlockedProgress.quest > levelData.quest)
        {
            // Player has already unlocked after this level, go straight to next level
            if (levelData.level == MapConstants.PuzzleAmount(levelData.map, levelData.quest) - 1)
            {
                // Last part, should never happen? Return to map
                StateMachine.LoadNewState(new MapState(false));
            }
            else
            {
                levelData.level++;
                StateMachine.LoadNewState(new GameState(levelData));
            }
        }
        else
        {
            // Player hasn't finished previous level
            // Refer to user progress list
            // See if we are last lvl
            if (GameStateController.CompletedLevelSet())
            {
                // First one the player has gotten, load popup!
                // Also add the SpinToken
                QuestComplete(levelData);
            }
            else
            {
                // Check if out of sync / new lvl unlocked
                levelData = GameStateController.NextIncompleteLevel(levelData);
                StateMachine.LoadNewState(new GameState(levelData));
            }
        }
    }

    private static void QuestComplete(LevelData levelData)
    {
        GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.SpinToken,
                                               _SPIN_TOKENS_PER_QUEST);

        PopupMachine.Spawn(new QuestPopup(levelData, true));
    }

    #endregion
}
