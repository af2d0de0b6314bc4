/*
 * Exercises the debug shortcuts by pressing them through a booted game host. It then reads the
 * game state controller's scores, stars and attempts, the state machine's current state and the
 * loaded scene. Each test runs in Fresh.Run, and all but the last end by asserting that EngineLoop
 * logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The debug tools: the splash's DebugUnlock and its reset (J90); the game screen's DebugWin and Reset (J91).
    /// </summary>
    public class DebugTests
    {
        [Fact]
        public void DebugUnlockCompletesTheFirstMapAndPlayOpensTheMap()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                Assert.StartsWith("clicked", host.Command("click DebugUnlock"));
                var gameState = GameStateController.GameState;
                // One map of two quests, each holding five levels at a score of 1, adding up to 30
                // stars over the ten levels. Every level records exactly one attempt.
                Assert.Equal(new[] { 5, 5 }, gameState.Scores.Single().Select(q => q.Count(s => s == 1f)));
                Assert.Equal(30, GameStateController.RetrieveUserTotalStarCount());
                Assert.All(gameState.Attempts.Single(), q => Assert.Equal(new List<int> { 1, 1, 1, 1, 1 }, q));

                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is MapState && Object.FindObjectOfType<MapControl>() != null);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void DebugWinWinsTheLevelWithTheTopScore()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("click TreeExit");
                Play.Until(() => StateMachine.State is GameState && PuzzleTests.Plan() != null && !GridInput.Instance.inputStopped);
                host.Command("click DebugWin");
                Play.Until(() => host.TextsShown().Contains("999999"));
                // The win writes the top score 999999 into map 0, quest 0, level 0 and records a
                // star value of 1 there.
                Assert.Equal(999999f, GameStateController.GameState.Scores[0][0][0]);
                Assert.Equal(1, GameStateController.GameState.Stars[0][0][0]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ResetReloadsTheGameSceneAndRetryPlaysTheLevelAgain()
        {
            Fresh.Run(() =>
            {
                GameHost host = PuzzleTests.Open(0, 0, 0);
                Puzzle before = Puzzle.Instance;
                host.Command("click Reset");
                // Reset rebuilds the puzzle: the instance is a new object, no plan is loaded yet
                // and the scene is still Game.
                Assert.False(ReferenceEquals(before, Puzzle.Instance));
                Assert.Null(PuzzleTests.Plan());
                Assert.Equal("Game", EngineLoop.SceneName);

                host.Command("click Retry");
                Play.Until(() => PuzzleTests.Plan() != null && !GridInput.Instance.inputStopped);
                // Retry loads level 0,0,0 again. This is compared by value with a new LevelData.
                Assert.Equal(new LevelData(0, 0, 0), ((GameState)StateMachine.State).LevelData);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheResetTakesTheProgressBackToTheStory()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click DebugUnlock");
                // Passing -1 clears every score, so the star total drops to 0 and PlayNow leads
                // back to the story state instead of the map.
                SplashControl.DebugUnlocker(-1); // the reset: no button calls it
                Assert.Empty(GameStateController.GameState.Scores);
                Assert.Equal(0, GameStateController.RetrieveUserTotalStarCount());

                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is StoryState);
            });
        }
    }
}
