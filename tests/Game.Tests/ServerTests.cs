/*
 * Tests of the game's server data against the in-process Parse store: the game state kept on the
 * device and sent to the server, remote config and its refresh, virtual product lists,
 * announcements with gifts and pictures, the user's support record, and asset bundle downloads.
 * The helpers read the local user, read a part of the user's row on the server, and boot without
 * waiting for the splash. Tests that need a restart reuse one device id across several Fresh.Run
 * calls, so the files kept by one run are there for the next. Server numbers come back as long and
 * double, so the tests compare against 5L and similar values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Host;
using Parse;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>The server's data: game state, remote config, product lists, announcements, support records and asset bundles (JOBS J71-J76).</summary>
    public class ServerTests
    {
        #region Helpers

        /// <summary>
        /// The user the game holds locally; ServerPart matches the server row by this user's
        /// username.
        /// </summary>
        static ParseModule.LocalData.User User
        {
            get { return UserController.LocalUser; }
        }

        /// <summary>A part (gameState, wallet, support...) of the player's row on the server.</summary>
        static Dictionary<string, object> ServerPart(string part)
        {
            // Single throws unless exactly one _User row has the local username; the named field
            // of that row is passed through ParseStore.Follow to get its fields as a dictionary.
            return ParseStore.Follow(ParseStore.Objects("_User").Single(r => (string)r["username"] == User.Username)[part]);
        }

        /// <summary>Boots the game without waiting for the splash.</summary>
        static GameHost Start()
        {
            // Logs are turned off and the host boots for only 0.1 s, so it returns before the
            // splash, which the config and update tests need to watch.
            EngineLoop.ShowLogs = false;
            var host = new GameHost();
            host.Boot(seconds: 0.1f);
            return host;
        }

        #endregion

        #region J71 game state

        [Fact]
        public void WinningTheFirstPuzzleKeepsItsScoreStarsAndAttempt()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("click TreeExit");
                // The wait covers the state switch, the loaded puzzle data and input being
                // enabled, so Solve's drags are not lost.
                Play.Until(() => StateMachine.State is GameState && PuzzleTests.Plan() != null && !GridInput.Instance.inputStopped);
                PuzzleTests.Solve(host);
                Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));

                ParseModule.LocalData.GameState saved = MapPlay.Saved().GameState;
                Assert.True(saved.Scores[0][0][0] > 0f);
                Assert.Equal(3, saved.Stars[0][0][0]);
                // One win records one attempt, three stars, a positive score and progress at the
                // first level.
                Assert.Equal(1, saved.Attempts[0][0][0]);
                Assert.Equal(new LevelData(0, 0, 0), StorageMediator.Progress);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ProgressIsKeptOnTheDeviceAndTakesThePlayerToTheMap()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                // The debug unlock fills quest 1 of map 0 with score 1, three stars and one
                // attempt on each level; the pause makes the game save before the checks.
                host.Command("click DebugUnlock");
                EngineLoop.SendApplicationPause(true);

                ParseModule.LocalData.GameState saved = MapPlay.Saved().GameState;
                Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f }, saved.Scores[0][1]);
                Assert.Equal(new[] { 3, 3, 3, 3, 3 }, saved.Stars[0][1]);
                Assert.Equal(new[] { 1, 1, 1, 1, 1 }, saved.Attempts[0][1]);
                Assert.Equal(new LevelData(0, 1, 4), StorageMediator.Progress);
                // Progress at the last level of quest 1 puts the player at the roadblock, so
                // PlayNow leads to the map.
                Assert.True(GameStateController.IsOnRoadblock());
                Assert.Empty(EngineLoop.Errors);
                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is MapState);
            });
        }

        [Fact]
        public void AScoreOrStarCountIsKeptOnlyWhenBetterAndTheMediatorAnswersFromThem()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                // Three saves of one level: scores 0.5, 0.3 and 0.8, stars 2, 3 and 1; score and
                // stars are each kept at their best, 0.8 and 3, even though they come from
                // different saves.
                EngineLoop.Invoke(() => StorageMediator.SaveScore(new ScoreHolder(0, 0, 1, 0.5f, 2), null));
                EngineLoop.Invoke(() => StorageMediator.SaveScore(new ScoreHolder(0, 0, 1, 0.3f, 3), null));
                EngineLoop.Invoke(() => StorageMediator.SaveScore(new ScoreHolder(0, 0, 1, 0.8f, 1), null));

                ScoreHolder kept = StorageMediator.GetScore(0, 0, 1);
                Assert.Equal(0.8f, kept.score);
                Assert.Equal(3, kept.stars);
                Assert.Equal(new LevelData(0, 0, 1), StorageMediator.Progress);
                // A level never saved answers score 0 and zero stars rather than failing.
                Assert.Equal(0f, StorageMediator.GetScore(0, 0, 2).score);
                Assert.Equal(0, StorageMediator.GetStars(new LevelData(0, 1, 0)));
                // 3 / 5 is integer division, so the expected average is 0.
                Assert.Equal(3 / 5, StorageMediator.GetStarsAvg(0, 0));
                Assert.False(GameStateController.CompletedQuest(0, 0));

                for (int level = 0; level < 5; level++)
                {
                    // The loop variable is copied because a for loop's variable is shared across
                    // iterations; each closure gets its own level number.
                    int puzzle = level;
                    EngineLoop.Invoke(() => StorageMediator.SaveScore(new ScoreHolder(0, 0, puzzle, 1f, 3), null));
                }
                // With all five levels of quest 0 saved the quest counts as complete, the next
                // quest unlocks and the stars add up to 5 × 3 = 15.
                Assert.True(GameStateController.CompletedQuest(0, 0));
                Assert.Equal(new LevelData(0, 1, 0), StorageMediator.UnlockedProgress);
                Assert.Equal(15, MapPlay.Saved().GameState.Stars[0][0].Sum());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheGameStateGoesToTheServerWhole()
        {
            Fresh.Run(() =>
            {
                // A save interval of 0 set before boot lets the pause below send the game state at
                // once; the wait then gives the send time to reach the store.
                ParseStore.Config["userSaveInterval"] = 0;
                GameHost host = Play.Boot();
                EngineLoop.Invoke(() =>
                {
                    GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Hint, 2);
                    GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.SpinToken, 4);
                    GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.RevealLocation, 1);
                    GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.MovesPercent);
                    GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Extra3Lives);
                    GameStateController.UpdateCompletedRoadblocks();
                    GameStateController.UpdateCompletedQuests();
                    GameStateController.UpdateFriendIDs("friend-1");
                    GameStateController.SetLastDailyChestIndex(2);
                    GameStateController.GameState.IntroducedAnimals = 3;
                    GameStateController.UpdateLevelAttempts(new LevelData(0, 0, 0));
                });
                EngineLoop.SendApplicationPause(true);
                host.Command("wait 1");

                Dictionary<string, object> state = ServerPart("gameState");
                // A fresh game holds 3 hints, so 2 given make 5; the extra-lives booster makes the
                // maximum 8; MovesPercent sets the moves boost to 1.
                Assert.Equal(5L, state["hints"]);
                Assert.Equal(4L, state["spinTokens"]);
                Assert.Equal(1L, state["revealLocationBooster"]);
                Assert.Equal(1L, state["movesBoost"]);
                Assert.Equal(8L, state["maxLives"]);
                Assert.Equal(1L, state["roadblocksCompleted"]);
                Assert.Equal(1L, state["rbQuestsCompleted"]);
                Assert.Equal(new List<object> { "friend-1" }, state["rbFriendIDs"]);
                Assert.Equal(2L, state["lastDailyChestIndex"]);
                Assert.Equal(3L, state["introducedAnimals"]);
                // Attempts are nested as map, quest, level lists; the one attempt recorded is at
                // 0, 0, 0.
                Assert.Equal(1L, ((List<object>)((List<object>)((List<object>)state["attempts"])[0])[0])[0]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AGoodGivenWithACallbackIsSavedAndTheCallbackRuns()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                bool given = false;
                EngineLoop.Invoke(() => GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Hint, 2, () => given = true));

                // The callback has run and the good is counted as soon as Invoke returns, before
                // any further frame.
                Assert.True(given);
                Assert.Equal(5, MapPlay.Saved().GameState.Hints);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ServerAnswersSentFromOtherThreadsAreEachRunOnceOnTheGamesThread()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                int ran = 0;
                // Eight bursts, each of two long-running senders released together by the event so
                // their posts overlap; the main thread keeps stepping frames until both finish.
                for (int burst = 0; burst < 8; burst++)
                {
                    var go = new ManualResetEventSlim();
                    Task[] senders = Enumerable.Range(0, 2).Select(_ => Task.Factory.StartNew(() =>
                    {
                        go.Wait();
                        for (int i = 0; i < 20000; i++)
                        {
                            // The counter is only ever changed on the game's thread, so if each
                            // posted action runs once the count is exact.
                            ThreadManager.SendToMainThread(() => ran++);
                            Thread.SpinWait(20);
                        }
                    }, TaskCreationOptions.LongRunning)).ToArray();
                    go.Set();
                    while (!Task.WaitAll(senders, 0))
                    {
                        EngineLoop.Frame();
                    }
                }
                // A last second of frames drains actions posted after the final Frame call; 8 × 2
                // × 20000 = 320000.
                EngineLoop.Run(1f);

                Assert.Equal(8 * 2 * 20000, ran);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FriendQueriesAnswerEachFriendsScoresAndStars()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                // Scores and stars are nested lists map, quest, level; the friend has levels 0 and
                // 1 of quest 0 on map 0.
                var scores = new List<object> { new List<object> { new List<object> { 0.5, 0.75 } } };
                var stars = new List<object> { new List<object> { new List<object> { 2L, 3L } } };
                var state = new ParseObject("GameState") { ["scores"] = scores, ["stars"] = stars };
                ParseStore.Add("_User", new Dictionary<string, object> { { "username", "friend" }, { "socialNetworkId", "fb-1" }, { "gameState", state } });

                float score = -1f;
                List<List<List<List<float>>>> friendScores = null;
                int progress = -1;
                IList<int> progresses = null;
                EngineLoop.Invoke(() =>
                {
                    // Four queries in one call: one friend's score for level 1, scores for a known
                    // and an unknown friend on map 0, one friend's progress and progress for two
                    // friends.
                    GameStateController.RetrieveFriendScore("fb-1", new LevelData(0, 0, 1), s => score = s);
                    GameStateController.RetrieveFriendScores(new List<string> { "fb-1", "fb-none" }, new List<int> { 0 }, s => friendScores = s);
                    GameStateController.RetrieveFriendProgress("fb-1", p => progress = p);
                    GameStateController.RetrieveFriendProgress(new List<string> { "fb-none", "fb-1" }, p => progresses = p);
                });
                // Only the last query's result is waited for, before all four are checked.
                Play.Until(() => progresses != null);

                Assert.Equal(0.75f, score);
                Assert.Equal(new[] { 0.5f, 0.75f }, friendScores[0][0][0]);
                // The unknown friend is answered with an empty list, not left out, so indexes
                // follow the request order.
                Assert.Empty(friendScores[1][0]);
                Assert.Equal(5, progress);
                // Progress for a list keeps the request order, with 0 for the friend who is not
                // found.
                Assert.Equal(new[] { 0, 5 }, progresses);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J72 remote config

        [Fact]
        public void TheServersBinaryVersionAsksForTheUpdateFromItsStoreUrl()
        {
            Fresh.Run(() =>
            {
                // A binary version newer than the app's makes the boot show the update popup
                // instead of going on.
                ParseStore.Config["androidBinaryVersion"] = "1.2.0";
                ParseStore.Config["googleStoreUrl"] = "https://store.example/forest";
                GameHost host = Start();
                Play.Until(() => host.OpenPopups().Contains("OldVersionPopup"));

                // The update button opens the store address from the config, and the game stays in
                // its first-load state.
                Assert.Contains("Application.OpenURL: https://store.example/forest", MapPlay.Logged(() => host.Command("click OpenUpdate")));
                Assert.IsType<FirstLoadState>(StateMachine.State);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheConfigIsFetchedAgainOnlyOnceItIsOlderThanTheRefreshInterval()
        {
            // Three runs on one device: the config fetched in the first is kept for the others
            // until it is older than the refresh interval.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                ParseStore.Config["configRefreshInterval"] = 24;
                Play.Boot();
                // The first boot has the config's interval plus values the store does not set,
                // here 180 and 25.
                Assert.Equal(180, ConfigController.Config.UserSaveInterval);
                Assert.Equal(25, ConfigController.Config.TotemWinChance);
            });
            Fresh.Run(device, () =>
            {
                // The newer binary version on the server is not seen, because the kept config is
                // under 24 hours old.
                ParseStore.Config["androidBinaryVersion"] = "1.2.0";
                GameHost host = Play.Boot();
                Assert.Empty(host.OpenPopups());
                Assert.Equal(24, ConfigController.Config.ConfigRefreshInterval);
            });
            Fresh.Run(device, () =>
            {
                // Writing the last fetch time 25 hours back makes the kept config older than the
                // 24-hour interval, so this boot fetches again and shows the update popup.
                FileIO.WriteToDisk(FileIO.Serialize(new DateTimeHolder(DateTime.UtcNow.AddHours(-25))), "LastConfigFetch", string.Empty);
                GameHost host = Start();
                Play.Until(() => host.OpenPopups().Contains("OldVersionPopup"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J73 product lists

        /// <summary>The server's booster list, newer than the shipped one: refilling the lives costs 7 acorns.</summary>
        static void NewerBoosterList(int price)
        {
            // The list version in the config is what tells the game to fetch this list; the
            // store's product table is emptied first so the list holds only the one booster.
            ParseStore.Config["virtualProductListVersion"] = "1.10";
            ParseStore.Objects("VirtualProducts").Clear();
            ParseStore.Add("VirtualProducts", new Dictionary<string, object>
            {
                { "productId", "foresthome.virtual.refillLives" }, { "price", price }, { "name", "RefillLives" },
                { "displayType", "popular" }, { "store", "Booster|RefillLives" }, { "order", 1 }
            });
        }

        [Fact]
        public void ANewerProductListFromTheServerIsSoldAndKept()
        {
            // Two runs on one device: the first fetches and sells the list at 7; the second sees
            // price 9 on the server under the same version and keeps the list it saved.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                NewerBoosterList(7);
                GameHost host = EconomyTests.OnTheMap();
                host.Command("click OpenBoosterStore");
                // The booster store shows the product's name text followed at once by its price
                // from the server.
                Assert.Equal(new[] { "BSTORE_RefillLives", "7" }, host.TextsShown().SkipWhile(t => t != "BSTORE_RefillLives").Take(2));
                Assert.Single(UnityEngine.Object.FindObjectsOfType<UserInterface.ProductSlide.ProductSlideControl>());
                // Only the virtual list is fetched, so no fiat product list is written.
                Assert.False(FileIO.FileExists("FiatProductList.bytes"));
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(device, () =>
            {
                NewerBoosterList(9);
                Play.Boot();
                Assert.Equal(7, ProductController.VirtualProducts.Single().Price);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WithoutANewerListOrAServerTheShippedListsAreSold()
        {
            // Three fresh runs: no newer list on the server, a store that fails every call, and a
            // connection that fails after the config is fetched; each sells the shipped list, with
            // more than one product, and writes no list file.
            Fresh.Run(() =>
            {
                Play.Boot();
                Assert.True(ProductController.VirtualProducts.Count > 1);
                Assert.False(FileIO.FileExists("VirtualProductList.bytes"));
            });
            Fresh.Run(() =>
            {
                NewerBoosterList(7);
                // Error 100 makes every store call fail from this boot on.
                ParseStore.Error = 100;
                Play.Boot();
                Assert.True(ProductController.VirtualProducts.Count > 1);
                Assert.False(FileIO.FileExists("VirtualProductList.bytes"));
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(() =>
            {
                // The config names the newer list, and the connection drops as the lists are fetched.
                NewerBoosterList(7);
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), "");
                Start();
                // Waiting for the fetch time file means the config, which names the newer list,
                // has arrived before the failure is turned on.
                Play.Until(() => FileIO.FileExists("LastConfigFetch", string.Empty));
                ParseStore.Error = 100;
                Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                Assert.True(ProductController.VirtualProducts.Count > 1);
                Assert.False(FileIO.FileExists("VirtualProductList.bytes"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J74 announcements

        /// <summary>Puts an announcement on the server, titled in English and Japanese; returns its id.</summary>
        static string Announce(int priority, string title, string unit = null, int amount = 0, ParseFile picture = null)
        {
            // Title and text are JSON objects keyed by language index, with the English text under
            // "0" and the Japanese under "3"; the title is placed into the JSON as it is given.
            var fields = new Dictionary<string, object>
            {
                { "priority", priority }, { "unit", unit }, { "amount", amount },
                { "title", "{\"0\":\"" + title + "\",\"3\":\"" + title + " (ja)\"}" },
                { "textInfo", "{\"0\":\"" + title + " text\",\"3\":\"" + title + " text (ja)\"}" }
            };
            // One picture serves both the full-screen and the pop image fields.
            if (picture != null)
            {
                fields["fullScreen"] = picture;
                fields["popImage"] = picture;
            }
            return ParseStore.Add("Announcement", fields);
        }

        [Fact]
        public void AnAnnouncementIsShownOnTheSplashWithItsGift()
        {
            Fresh.Run(() =>
            {
                // The 5-acorn gift is given as the announcement is shown at boot, so the wallet
                // reads 35 while the popup is still open.
                Announce(1, "News", "acorn", 5);
                GameHost host = Play.Boot();
                Assert.Equal(new[] { "AnnouncementPopup" }, host.OpenPopups());
                Assert.Equal(new[] { "News", "News text", "ANNOUNCE_Okay" }, EconomyTests.TextsOf<AnnouncementPopupControl>());
                Assert.Equal(35, User.Wallet.Currency);

                // A second passes before the bottom button is clicked, and the click closes the
                // popup.
                host.Command("wait 1");
                host.Command("click HandleBottomButton");
                Assert.Empty(host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void EachAnnouncementIsShownOnceInTheChosenLanguageAndGivesItsGiftOnce()
        {
            // Three runs on one device: the announcement of priority 2 is shown first, then the
            // other in the language chosen, then none.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                Announce(1, "Old");
                Announce(2, "New", "hint", 2);
                GameHost host = Play.Boot();
                Assert.Contains("New", EconomyTests.TextsOf<AnnouncementPopupControl>());
                // The 2-hint gift takes the hints from 3 to 5; the pause saves the shown
                // announcement for the next run.
                Assert.Equal(5, User.GameState.Hints);
                EngineLoop.SendApplicationPause(true);
            });
            Fresh.Run(device, () =>
            {
                PlayerPrefs.SetInt("cfg_Language", (int)LanguageGlobal.eLanguages.JAPANESE);
                GameHost host = Play.Boot();
                // With Japanese chosen the second announcement is shown with its "3" texts, and
                // hints stay 5 because the first gift is not given again.
                Assert.Equal(new[] { "Old (ja)", "Old text (ja)", "ANNOUNCE_Okay" }, EconomyTests.TextsOf<AnnouncementPopupControl>());
                Assert.Equal(5, User.GameState.Hints);
            });
            Fresh.Run(device, () =>
            {
                GameHost host = Play.Boot();
                // Both announcements having been shown, the third boot opens no popup.
                Assert.Empty(host.OpenPopups());
                Assert.Equal(5, User.GameState.Hints);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AnAnnouncementsPicturesAreDownloadedAndShown()
        {
            Fresh.Run(() =>
            {
                Announce(1, "Pictures", picture: new ParseFile("banner.png", Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==")));
                GameHost host = Play.Boot();
                var popup = UnityEngine.Object.FindObjectOfType<AnnouncementPopupControl>();
                // The downloaded picture turns on both the full-screen and the image buttons, each
                // with a sprite.
                Assert.True(popup.fullScreenButton.gameObject.activeSelf);
                Assert.NotNull(popup.fullScreenButton.image.sprite);
                Assert.True(popup.imageButton.gameObject.activeSelf);
                Assert.NotNull(popup.imageButton.image.sprite);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AnAnnouncementWhosePicturesFailToDownloadIsShownWithoutThem()
        {
            Fresh.Run(() =>
            {
                // The picture's address is a file that does not exist, so its download fails.
                Announce(1, "Pictures", picture: new ParseFile("banner.png", new Uri(Path.Combine(Application.persistentDataPath, "gone.png"))));
                GameHost host = Play.Boot();
                Assert.Equal(new[] { "AnnouncementPopup" }, host.OpenPopups());
                var popup = UnityEngine.Object.FindObjectOfType<AnnouncementPopupControl>();
                // The popup still opens, with both picture buttons hidden.
                Assert.False(popup.fullScreenButton.gameObject.activeSelf);
                Assert.False(popup.imageButton.gameObject.activeSelf);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J75 support records

        [Fact]
        public void TheDevicePingsAndFailedPurchasesAreKeptOnTheUsersSupport()
        {
            // Two runs on one device: the first records the device and the store purchase on the
            // user's support row; the second boot on the same device adds no second device.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                ParseStore.Config["userSaveInterval"] = 0;
                GameHost host = EconomyTests.OnTheMap();
                host.Command("click OpenStore");
                // The purchase started here is recorded as failed, under the product id checked
                // below.
                host.Command("click PurchaseProduct");
                host.Command("click Close");
                EngineLoop.SendApplicationPause(true);
                host.Command("wait 1");

                Dictionary<string, object> support = ServerPart("support");
                // The device entry is a string that includes the device model; ping figures on the
                // server match the local record.
                Assert.Contains(SystemInfo.deviceModel, (string)((List<object>)support["devices"]).Single());
                Assert.Equal((long)User.Support.FailedPings, support["failedPings"]);
                Assert.Equal((double)User.Support.AveragePingTime, support["averagePingTime"]);
                Assert.Contains("foresthome.acorns.150", (string)((List<object>)support["failedPurchases"]).Single());
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(device, () =>
            {
                Play.Boot();
                Assert.Single(User.Support.Devices);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J76 asset bundles

        [Fact]
        public void ABundleThatFailsToDownloadEndsTheCheckAndIsFetchedAtTheNextOne()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                // The bundle's address is a local file that does not exist yet, so the first
                // check's download fails.
                string bundle = Path.Combine(Application.persistentDataPath, "server-forest.unity3d");
                ParseStore.Add("AssetLibrary", new Dictionary<string, object> { { "name", "forest" }, { "androidBundle", new ParseFile("forest.unity3d", new Uri(bundle)) } });
                int checks = 0;
                EngineLoop.Invoke(() => AssetDownloader.CheckForUpdates(() => checks++));
                // The check's callback runs once even though the download failed, and no download
                // is left in progress or written.
                Play.Until(() => checks == 1);
                Assert.False(AssetDownloader.isDownloading);
                Assert.False(FileIO.FileExists("forest.unity3d", string.Empty));

                // With the file in place the second check downloads the bundle and keeps it under
                // its own name.
                File.WriteAllBytes(bundle, new byte[] { 1, 2, 3 }); // the server answers again
                EngineLoop.Invoke(() => AssetDownloader.CheckForUpdates(() => checks++));
                Play.Until(() => checks == 2);
                Assert.True(FileIO.FileExists("forest.unity3d", string.Empty));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }
}
