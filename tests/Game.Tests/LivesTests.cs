/*
 * Tests that drive the game from the map through the host's commands and check the player's lives
 * in three places: the game state, the map's counter and the lives popup. Each test runs inside
 * Fresh.Run, so it starts from a new game with five lives on its own data folder. It reaches the
 * map through EconomyTests.OnTheMap and changes state inside EngineLoop.Invoke. A "wait" command
 * then lets the game catch up before anything is read back. Every test ends by requiring that the
 * engine loop logged no errors.
 */
using System;
using System.Linq;
using Host;
using ParseModule;
using Purchasing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lives: taken and given back by puzzles, refilled over time, bought, asked for, unlimited (JOBS J55).</summary>
    public class LivesTests
    {
        #region Helpers

        /// <summary>
        /// Read through UserController.LocalUser on every access, so each assertion sees the state
        /// the game holds at that moment rather than one taken earlier.
        /// </summary>
        static ParseModule.LocalData.GameState State
        {
            get { return UserController.LocalUser.GameState; }
        }

        /// <summary>Opens the lives popup from the map.</summary>
        static void OpenLives(GameHost host)
        {
            host.Command("click BuyMoreLives");
        }

        /// <summary>What the map's lives counter shows: the lives, then the time to the next one (or full).</summary>
        static string[] Counter()
        {
            // Single keeps only the display inside the map's MapControl and throws if there is
            // none or more than one, so a test fails loudly when the map has not been built.
            LifeDisplay display = UnityEngine.Object.FindObjectsOfType<LifeDisplay>().Single(d => d.GetComponentInParent<UserInterface.MapControl>() != null);
            return new[] { display._lifeLabel.text, display._timeLabel.text };
        }

        #endregion

        [Fact]
        public void APuzzleTakesALifeWhenPlayedAndGivesItBackWhenWon()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                host.Command("tap Node(Clone)");
                host.Command("click PlayLevel");
                // The first puzzle opens under a tutorial popup that must be closed before any
                // move; no life has been taken yet.
                Play.Until(() => host.OpenPopups().Contains("TutorialFoodPopup"));
                host.Command("wait 1");
                host.Command("click Close");
                Assert.Equal(5, State.Lives);

                PuzzleTests.Drag(host, PuzzleTests.Line(0).Take(2));
                Assert.Equal(4, State.Lives);
                PuzzleTests.Solve(host);
                Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
                Assert.Equal(5, State.Lives);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheLifePopupRefillsTheLivesForAcorns()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(2));
                OpenLives(host);
                // Worked case: 5 less the 2 taken leaves 3 on the counter, which the FillLife
                // button must bring back to 5.
                Assert.Equal("3", Counter()[0]);

                host.Command("click FillLife");
                Assert.Equal("LifePurchasePopup", host.OpenPopups().First());
                host.Command("click Confirm");
                host.Command("wait 1");

                Assert.Equal(5, State.Lives);
                // The acorn balance must fall by 12 from the 30 the assertion starts from, the
                // refill's price.
                Assert.Equal(30 - 12, Bank.Gold);
                Assert.Equal(new[] { "PurchaseSuccessPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WithFullLivesThePopupOffersNothingAndAskingFriendsNeedsFacebook()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                OpenLives(host);
                Assert.Equal(new[] { "5", "MAP_Full" }, Counter());
                Assert.Contains("BUYL_Full", host.TextsShown());
                // With full lives there is no FillLife button at all; after one life is taken and
                // the game runs a second, the button appears.
                Assert.Null(GameObject.Find("FillLife"));

                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(1));
                host.Command("wait 1");
                Assert.NotNull(GameObject.Find("FillLife"));
                host.Command("click AskFriends");
                Assert.Equal("ConnectHelpPopup", host.OpenPopups().First());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void LivesComeBackOnePerHalfHourWhileAwayUpToTheMax()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                // Worked case: 65 minutes away with one life holds two whole half-hours. Lives
                // rise to 3 and the refill start moves forward 60 minutes. The 5 leftover minutes
                // leave 25:00 on the timer, or 24:59 if a second ticks first.
                DateTime left = DateTime.UtcNow.AddMinutes(-65);
                EngineLoop.Invoke(() =>
                {
                    State.Lives = 1;
                    State.LifeRefillStart = left;
                });
                OpenLives(host);

                Assert.Equal(3, State.Lives);
                Assert.Equal(left.AddMinutes(60), State.LifeRefillStart);
                string[] counter = Counter();
                Assert.Equal("3", counter[0]);
                Assert.Contains(counter[1], new[] { "25:00", "24:59" });

                // Ten hours back is far more than enough, so lives stop at the maximum of 5, and
                // the user saved on disk must already hold that capped count.
                EngineLoop.Invoke(() => State.LifeRefillStart = left.AddHours(-10));
                host.Command("wait 1");
                Assert.Equal(new[] { "5", "MAP_Full" }, Counter());
                Assert.Equal(5, FileIO.Deserialize<ParseModule.LocalData.User>(FileIO.ReadFromDisk<byte[]>("LocalUser"), true).GameState.Lives);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void UnlimitedLivesTakeNoLifeUntilTheirTimeOut()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                // Two hours of unlimited lives read as 1:59: on the counter once a moment has
                // passed, and TakeLife leaves all five lives in place meanwhile.
                EngineLoop.Invoke(() => LifeTracker.SetUnlimitedTimeOut(TimeSpan.FromHours(2)));
                OpenLives(host);
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(1));
                host.Command("wait 1");
                Assert.Equal(5, State.Lives);
                Assert.NotNull(GameObject.Find("Lives/UnlimitedIcon"));
                Assert.Null(GameObject.Find("Lives/LifeIcon"));
                Assert.StartsWith("1:59:", Counter()[1]);

                // Moving the time-out one second into the past ends unlimited lives, so the next
                // TakeLife counts again: 5 becomes 4 and the unlimited icon goes.
                EngineLoop.Invoke(() => State.UnlimitedLivesTimeOut = DateTime.UtcNow.AddSeconds(-1));
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(1));
                host.Command("wait 1");
                Assert.Equal(4, State.Lives);
                Assert.Equal("4", Counter()[0]);
                Assert.Null(GameObject.Find("Lives/UnlimitedIcon"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void GiftedLivesCountOnce()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                // Worked case: 5 less 3 leaves 2, and a gift of 2 must give 4, not 6, so the gift
                // is added only once.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(3));
                host.Command("wait 1");
                EngineLoop.Invoke(() => GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Life, 2));
                host.Command("wait 1");
                Assert.Equal(4, State.Lives);
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
