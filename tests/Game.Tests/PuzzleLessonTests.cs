/*
 * Tests that boot the game through a test host and check what a puzzle teaches: the tutorial
 * popups, pointer and hint lessons, a new animal's introduction and the legend, and the
 * roadblock's timed stages. Levels are opened and solved with the static helpers of PuzzleTests,
 * which Open, Load, Plan, Line, Drag, Solve and Played come from. Each test runs inside Fresh.Run,
 * drives the game with host commands and engine time, and ends by checking that the engine loop
 * logged no errors.
 */
using System.Linq;
using Host;
using ParseModule;
using SocialModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;
using static Game.Tests.PuzzleTests;

namespace Game.Tests
{
    /// <summary>What a puzzle teaches and the roadblock's timed puzzles: tutorials, new animals, the legend (JOBS J28-J30).</summary>
    public class PuzzleLessonTests
    {
        /// <summary>
        /// Looks up a direct child of the GameControl object by name and reports whether that child
        /// is active itself, whatever its parents' state; a name with no such child makes the call
        /// throw rather than return false.
        /// </summary>
        static bool Shown(GameHost host, string name)
        {
            GameObject ui = Object.FindObjectOfType<GameControl>().gameObject;
            return ui.transform.Find(name).gameObject.activeSelf;
        }

        #region J28 Tutorials

        [Fact]
        public void EachTutorialPuzzleShowsItsLesson()
        {
            // Tutorial levels are quest 0 of map 0, levels 0 to 4; each tutorial popup is checked
            // as the first open popup and closed before the next Load, so the next level's popup
            // is the one at index 0.
            Fresh.Run(() =>
            {
                // first_draw: the finger draws the longest line; the hint button waits for later puzzles.
                GameHost host = Open(0, 0, 0);
                Assert.Contains("GAME_PathInstruct", host.TextsShown());
                Assert.NotNull(Object.FindObjectOfType<TutorialPointerPath>());
                Assert.False(Shown(host, "Hint"));

                // Load returns only once a new Puzzle instance takes input, so by then the level's
                // tutorial popup is already open.
                Load(0, 0, 1);
                Assert.Equal("TutorialFoodPopup", host.OpenPopups()[0]);
                host.Command("click Close");
                Load(0, 0, 2);
                Assert.Equal("TutorialMultiHomePopup", host.OpenPopups()[0]);
                host.Command("click Close");
                Load(0, 0, 3);
                Assert.Equal("TutorialBridgePopup", host.OpenPopups()[0]);
                host.Command("click Close");
                // The hint button is hidden on the first levels and appears once the bridge
                // level's popup is closed.
                Assert.True(Shown(host, "Hint"));

                // hint_pop: never scored with three hints: the popup, then the hint button's lesson.
                Load(0, 0, 4);
                Assert.Equal("TutorialHintPopup", host.OpenPopups()[0]);
                // On this level no pointer is drawn; the lesson is the hint popup and then the
                // HintTutorial overlay, which a click on Hint dismisses.
                Assert.Null(Object.FindObjectOfType<TutorialPointerPath>());
                host.Command("click Close");
                Assert.True(Shown(host, "HintTutorial"));
                host.Command("click Hint");
                Assert.False(Shown(host, "HintTutorial"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheRoadblockTutorialIsShownOnce()
        {
            Fresh.Run(() =>
            {
                // Quest -1 is the roadblock; its first stage opens the roadblock tutorial, and
                // after that is closed the next stage opens without it.
                GameHost host = Open(0, -1, 0);
                Assert.Equal("TutorialRoadblockPopup", host.OpenPopups()[0]);
                host.Command("click Close");
                Load(0, -1, 1);
                Assert.DoesNotContain("TutorialRoadblockPopup", host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J29 Animal introduction and legend

        [Fact]
        public void ANewAnimalIsIntroducedOnceAndJoinsTheLegend()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                // The level is loaded through the state machine rather than Load, because Load
                // waits for input to resume, which would let the introduction pass unseen.
                EngineLoop.Invoke(() => StateMachine.LoadNewState(new GameState(new LevelData(0, 0, 0))));
                Play.Until(() => host.TextsShown().Contains("ANIMAL_Rabbit"));
                // Input stays stopped while the rabbit's introduction text is shown and resumes
                // once it has gone.
                Assert.True(GridInput.Instance.inputStopped);
                Play.Until(() => !GridInput.Instance.inputStopped);
                Assert.DoesNotContain("ANIMAL_Rabbit", host.TextsShown());
                Assert.Equal(1, GameStateController.GameState.IntroducedAnimals);

                host.Command("click ShowLegend");
                Transform legend = Object.FindObjectOfType<LegendPopupControl>().transform;
                Assert.True(legend.Find("_animals0").gameObject.activeSelf);
                Assert.False(legend.Find("_animals1").gameObject.activeSelf);
                Assert.True(legend.Find("UnlockMore").gameObject.activeSelf);
                // Opening the legend records the count of animals seen in PlayerPrefs; only the
                // first animal group is shown, with the prompt to unlock more.
                Assert.Equal(1, PlayerPrefs.GetInt("LegendAnimalsSeen", 0));

                // Reloading the same level leaves the count at 1, so an animal is introduced only
                // once.
                Load(0, 0, 0);
                Assert.Equal(1, GameStateController.GameState.IntroducedAnimals);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J30 Roadblock

        [Fact]
        public void ThreeRoadblockStagesBeatenLetThePlayerPass()
        {
            Fresh.Run(() =>
            {
                // A player with map 0's quests done taps the roadblock between the maps and plays its stages.
                GameHost host = Play.Boot();
                // Played(10) marks puzzles 0 to 9 of map 0 as won, quests 0 and 1 with five levels
                // each, so map 0's quests are done and the roadblock is next.
                Played(10);
                MapPlay.ToMap(host);
                host.Command("tap Node(Clone) 3"); // map 1's quest, behind the roadblock
                Assert.Contains("MAP_Locked", host.TextsShown());
                host.Command("click Close");
                host.Command("tap Roadblock(Clone)");
                Assert.Equal(new[] { "RoadblockPopup" }, host.OpenPopups());
                host.Command("click PlayPuzzles");
                // Three stages in turn: each waits for the levels popup, remembers the current
                // puzzle so the wait can tell the new one from it, and plays it to the win popup.
                for (int stage = 0; stage < 3; stage++)
                {
                    Play.Until(() => host.OpenPopups().Contains("RoadblockLevelsPopup"));
                    EngineLoop.Run(1f);
                    Puzzle before = Puzzle.Instance;
                    host.Command("click PlayPuzzle");
                    Play.Until(() => Puzzle.Instance != null && !ReferenceEquals(Puzzle.Instance, before) && Plan() != null && !GridInput.Instance.inputStopped);
                    EngineLoop.Run(1f);
                    if (stage == 0)
                    {
                        Assert.Equal("TutorialRoadblockPopup", host.OpenPopups()[0]);
                        host.Command("click Close");
                    }
                    Assert.Equal(new LevelData(0, -1, stage), ((GameState)StateMachine.State).LevelData);
                    // The clock starts at seven seconds per line, written as two digits after
                    // "0:"; a two-line stage shows "0:14".
                    Assert.Contains("0:" + (Plan().lineData.Count * 7).ToString("00"), host.TextsShown());
                    Solve(host);
                    Play.Until(() => host.OpenPopups().Contains("RoadblockWinPopup"));
                    // Each win adds one roadblock quest and one friend ID, so after stage n both
                    // counts are n + 1.
                    Assert.Equal(stage + 1, GameStateController.GameState.RbQuestsCompleted);
                    Assert.Equal(stage + 1, GameStateController.GameState.RbFriendIDs.Count);
                    EngineLoop.Run(1f);
                    host.Command("click CallCallback");
                    MapPlay.Reach("Map");
                }

                // Back on the map after the third, the roadblock breaks and map 1 opens; Safe Passage waits for the second roadblock.
                Play.Until(() => Object.FindObjectOfType<RoadBlockIcon>() == null);
                Assert.Equal(1, GameStateController.GameState.RoadblocksCompleted);
                Assert.Equal(0, GameStateController.GameState.RbQuestsCompleted);
                Assert.Equal(new LevelData(1, 0, 0), StorageMediator.UnlockedProgress);
                Assert.True(GameService.Service.IsLoggedIn);
                Assert.Equal(-1, AchievementTests.Progress("Safe Passage"));
                host.Command("tap Node(Clone) 3");
                host.Command("click PlayLevel");
                MapPlay.Reach("Game");
                Assert.Equal(new LevelData(1, 0, 0), ((GameState)StateMachine.State).LevelData);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheGoblinTakesTimeWhenNoLineIsStartedAndRetryCostsALife()
        {
            Fresh.Run(() =>
            {
                // A touch on an animal starts the clock without starting its line.
                GameHost host = Open(0, -1, 2);
                host.Command("click Close");
                // A drag of one cell only touches the start; the puzzle is active and the clock
                // runs although no line is begun.
                Drag(host, new[] { Line(0)[0] });
                Assert.True(Puzzle.Instance.PuzzleActive);

                // At the goblin's strike (every 7 s of the 21) the clock loses a tenth of its limit.
                int before = Puzzle.Instance.lastTime;
                // Over 6.5 s the clock counts down about 6.5 s and the strike takes a tenth of the
                // 21 s limit, 2.1 s, about 8.6 in all, so the whole-second drop is 8 or 9.
                EngineLoop.Run(6.5f);
                Assert.InRange(before - Puzzle.Instance.lastTime, 8, 9);

                Play.Until(() => host.OpenPopups().Contains("RoadblockLosePopup"));
                // Lives are read at the lose popup; Retry reloads the same stage, and the life is
                // checked as taken once the retried puzzle is touched.
                int lives = LifeTracker.Instance.Life;
                EngineLoop.Run(1f);
                Puzzle lost = Puzzle.Instance;
                host.Command("click Retry");
                Play.Until(() => Puzzle.Instance != null && !ReferenceEquals(Puzzle.Instance, lost) && Plan() != null && !GridInput.Instance.inputStopped);
                Assert.Equal(2, ((GameState)StateMachine.State).LevelData.level);
                Drag(host, new[] { Line(0)[0] });
                Assert.Equal(lives - 1, LifeTracker.Instance.Life);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }
}
