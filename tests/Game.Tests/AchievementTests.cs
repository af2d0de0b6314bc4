/*
 * Plays puzzles or calls AchievementTriggers directly, then reads back what the game service holds
 * through Social.LoadAchievements, by way of the Reported and Progress helpers at the end.
 * Progress maps a name to an id with AchievementList and gives -1 for an achievement never
 * reported, so a test can tell partial progress, completion at 100 and nothing at all apart. The
 * analytics events in GameAnalyticsLog are checked alongside.
 */
using System.Collections.Generic;
using System.Linq;
using GA;
using Host;
using SocialModule;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Achievements (J80): AchievementTriggers report through GameService (the Google Play stand-in keeps them in memory)
    /// while the game service is signed in, each once.
    /// </summary>
    public class AchievementTests
    {
        [Fact]
        public void AQuickThreeStarWinEarnsQuickThinkingAndAStepOfCompletionist()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                PuzzleTests.Played(5);
                PuzzleTests.Load(0, 1, 0);
                host.SettleTime = 0f; // a quick player: no pause between the lines
                PuzzleTests.Solve(host);
                Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
                // One quick three-star win sets Quick Thinking to 100 but Completionist only to 1.
                Assert.Equal(100, Progress("Quick Thinking"));
                Assert.Equal(1, Progress("Completionist"));
                Assert.Contains("Design:Achievement Earned:Quick Thinking", GameAnalyticsLog.Events);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AHintAndTheFirstQuestsLastPuzzleEarnTheirAchievements()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                PuzzleTests.Played(4);
                PuzzleTests.Load(0, 0, 4);
                host.Command("click Close");
                host.Command("click Hint");
                // One hint gives 20 to I See All and 5 to Crystal Ball, so five hints fill the
                // first and twenty the second.
                Assert.Equal(20, Progress("I See All"));
                Assert.Equal(5, Progress("Crystal Ball"));

                PuzzleTests.Solve(host);
                Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
                // A second of play lets the win screen finish before ExitGame; the quest popup
                // follows and shows A Journey Begins at 100.
                EngineLoop.Run(1f);
                host.Command("click ExitGame");
                Play.Until(() => host.OpenPopups().Contains("QuestCompletePopup"));
                Assert.Equal(100, Progress("A Journey Begins"));
                Assert.Contains("Design:First Play:Finished Quest 1", GameAnalyticsLog.Events);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ConnectingEarnsConnectedOnceAndNothingIsReportedSignedOut()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                // The boot signs the game service in, which any report needs.
                Assert.True(GameService.Service.IsLoggedIn);
                host.Command("click Connect");
                Assert.Equal(100, Progress("Connected"));
                Assert.Equal("female", PlayerPrefs.GetString("Analytics-Gender"));
                Assert.Equal("35-44", PlayerPrefs.GetString("Analytics-AgeGroup"));
                // Every step must be accepted as a click; after disconnecting and connecting again
                // only the success popup is open, and Connected was logged once.
                foreach (string command in new[] { "click Close", "click Disconnect", "click Confirm", "click Close", "click Connect" })
                {
                    Assert.StartsWith("clicked", host.Command(command));
                }
                Assert.Equal(new[] { "FacebookSuccessPopup" }, host.OpenPopups());
                Assert.Single(GameAnalyticsLog.Events, "Design:Achievement Earned:Connected");

                GameService.Service.Logout(); // the phone's game service account signs out
                AchievementTriggers.UnlockLifeBringer();
                // Signed out, the trigger reports nothing: Lifebringer stays at -1.
                Assert.Equal(-1, Progress("Lifebringer"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FiveHintsCompleteISeeAllAndTwentyCrystalBall()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                for (int i = 0; i < 6; i++)
                {
                    AchievementTriggers.ProgressHintsUsed();
                }
                Assert.Equal(100, Progress("I See All"));
                // Six hints give 100 for I See All, not 120, and 30 for Crystal Ball.
                Assert.Equal(30, Progress("Crystal Ball"));
            });
        }

        [Fact]
        public void TriggersWaitForTheirThresholds()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                // Values just below each threshold report nothing: 199 stars, 2.1 seconds, 9 and
                // 1.
                AchievementTriggers.StarCountChecks(199);
                AchievementTriggers.UnlockQuickThinking(2.1f);
                AchievementTriggers.UnlockAcresOfAcorns(9);
                AchievementTriggers.UnlockSafePassage(1);
                Assert.Empty(Reported());

                // 1200 stars, 2 seconds, 10 and 2 complete them, so 2 seconds itself is quick
                // enough.
                AchievementTriggers.StarCountChecks(1200);
                AchievementTriggers.UnlockQuickThinking(2f);
                AchievementTriggers.UnlockAcresOfAcorns(10);
                AchievementTriggers.UnlockSafePassage(2);
                Assert.Equal(new[] { "Acres of Acorns", "Quick Thinking", "Safe Passage", "Shoot For The Stars", "Stargazing" }, // the lower star threshold too
                    AchievementList.achievements.Where(a => Progress(a.name) == 100).Select(a => a.name).OrderBy(n => n));
            });
        }

        /// <summary>What the game service holds: percent complete by id.</summary>
        public static Dictionary<string, double> Reported()
        {
            var reported = new Dictionary<string, double>();
            // The dictionary is returned right after this call, so it holds results only if the
            // callback runs before LoadAchievements returns.
            Social.LoadAchievements(all =>
            {
                foreach (var a in all)
                {
                    // An id seen twice keeps its last percent.
                    reported[a.id] = a.percentCompleted;
                }
            });
            return reported;
        }

        /// <summary>The percent complete the game service holds for the named achievement, -1 if never reported.</summary>
        public static double Progress(string name)
        {
            double percent;
            return Reported().TryGetValue(AchievementList.GetAchievemenId(name), out percent) ? percent : -1;
        }
    }
}
