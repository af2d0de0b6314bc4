/*
 * Checks the exact lists of analytics events GameAnalyticsLog records while the game is played
 * through GameHost: the key setup at boot, the first-play funnel, the per-level and per-puzzle
 * records of a win, and those of a retry and a loss. Tests clear the log just before the part they
 * compare, and the win test strips trailing numbers so only event names are compared.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GA;
using Host;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Analytics (J85): the game's events reach the GameAnalytics stand-in through AnalyticsWrapper; the first-play funnel;
    /// LevelAnalytics' records.
    /// </summary>
    public class AnalyticsTests
    {
        [Fact]
        public void AFirstPlaySendsEachFunnelStepOnceAndTheWonLevelsRecords()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                // At boot only the key setup is logged, and gender and age group start as Unknown.
                Assert.Equal(new[] { "SetupKeys:YOUR_GAME_KEY" }, GameAnalyticsLog.Events);
                Assert.Equal("Unknown", PlayerPrefs.GetString("Analytics-Gender"));
                Assert.Equal("Unknown", PlayerPrefs.GetString("Analytics-AgeGroup"));

                host.Command("click PlayNow");
                Play.Until(() => Object.FindObjectOfType<StoryControl>() != null);
                host.Command("wait 1");
                // Skip(1) drops the key setup entry, leaving the two funnel steps.
                Assert.Equal(new[] { "Design:First Play:Play Button Hit", "Design:First Play:Story Started" }, GameAnalyticsLog.Events.Skip(1));

                host.Command("click TreeExit");
                Play.Until(() => StateMachine.State is GameState && PuzzleTests.Plan() != null && !GridInput.Instance.inputStopped);
                // Cleared so only the win's events are compared.
                GameAnalyticsLog.Events.Clear();
                PuzzleTests.Solve(host);
                Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
                // The regex removes a final colon and number, so Design:Puzzle 1:Complete Stars:3
                // becomes Design:Puzzle 1:Complete Stars and values such as time need not match;
                // the star count is checked on the next line.
                Assert.Equal(new[] { "Design:Level 1", "Design:Level 1:Star 3", "Design:Achievement Earned:Completionist", "Design:Level 1:Score",
                    "Design:Level 1:Time Taken", "Design:Level 1:Used Moves", "Design:Level 1:Stars", "Design:Puzzle 1:Complete Time",
                    "Design:Puzzle 1:Complete Score", "Design:Puzzle 1:Complete Moves", "Design:Puzzle 1:Complete Stars" },
                    GameAnalyticsLog.Events.Select(e => Regex.Replace(e, ":[0-9.]+$", "")));
                Assert.Contains("Design:Puzzle 1:Complete Stars:3", GameAnalyticsLog.Events);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ARetryAndALossRecordTheSamePuzzleNumber()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                PuzzleTests.Played(5);
                PuzzleTests.Load(0, 1, 2);
                // Cleared after loading, so only the retry and the loss are compared.
                GameAnalyticsLog.Events.Clear();
                PuzzleTests.Drag(host, PuzzleTests.Line(0).Take(2));
                Puzzle before = Puzzle.Instance;
                host.Command("click Retry");
                host.Command("click ConfirmQuit");
                // Waits for a new Puzzle instance with a plan and input on before any move.
                Play.Until(() => !ReferenceEquals(before, Puzzle.Instance) && PuzzleTests.Plan() != null && !GridInput.Instance.inputStopped);
                host.Command("wait 1");
                for (int move = 0; move < PuzzleTests.Plan().moves; move++)
                {
                    PuzzleTests.Drag(host, PuzzleTests.Line(0).Take(2 + move % 2));
                }
                Play.Until(() => host.OpenPopups().Contains("LosePopup"));
                // The reset, the retry, the fail and the failed level all carry the number 8.
                Assert.Equal(new[] { "Design:Level 8:Reset", "Design:Puzzle 8:Retry Hit", "Design:Puzzle 8:Fail", "Design:Level 8:Failed" }, GameAnalyticsLog.Events);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AReturningPlayerSendsNoFunnelSteps()
        {
            Fresh.Run(() =>
            {
                // Set before the boot, so the game sees this phone as played on before and sends
                // no First Play events.
                PlayerPrefs.SetInt("FirstPlayTrack", 1); // played on this phone before
                GameHost host = Play.Boot();
                host.Command("click PlayNow");
                Play.Until(() => Object.FindObjectOfType<StoryControl>() != null);
                host.Command("wait 1");
                Assert.IsType<StoryState>(StateMachine.State);
                Assert.DoesNotContain(GameAnalyticsLog.Events, e => e.Contains("First Play"));
            });
        }
    }
}
