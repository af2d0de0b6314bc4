/*
 * Drives the whole game through GameHost and EngineLoop to check the player's account: sign-up on
 * the server, the save kept on the device, which copy wins at the next start, timed server saves,
 * and a connection lost midway through taking or changing an account. Each test runs inside
 * Fresh.Run; tests that pass one Fresh.Device value to several runs share that device's files, so
 * each later run is a next start of the same phone. The server side is ParseStore: tests read and
 * edit its rows directly and set its Error field to cut or restore the connection. The helpers at
 * the top hold the shared steps that the tests call in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Host;
using Parse;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's account: sign-up, the local save, server saves, the next start and a change of account cut off midway (JOBS J70).</summary>
    public class AccountTests
    {
        #region Helpers

        /// <summary>The server's row of the player.</summary>
        static Dictionary<string, object> ServerUser()
        {
            // Single throws unless exactly one _User row carries the local user's name, so a
            // duplicate sign-up or a missing row fails the calling test right here.
            return ParseStore.Objects("_User").Single(r => (string)r["username"] == UserController.LocalUser.Username);
        }

        /// <summary>Boots the game on a device without a connection, as far as the splash.</summary>
        static GameHost BootOffline()
        {
            // Error is set before the host exists, so the very first server calls already fail;
            // 100 is the same value Offline uses, and BackOnline puts it back to 0.
            ParseStore.Error = 100;
            EngineLoop.ShowLogs = false;
            var host = new GameHost();
            host.Boot(seconds: 0f);
            // TempOfflineMode is called only after the loop has created a Reachability object;
            // then the loop runs on until the splash screen is there.
            Play.Until(() => UnityEngine.Object.FindObjectOfType<Reachability>() != null);
            Reachability.TempOfflineMode();
            Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
            return host;
        }

        /// <summary>The player leaves the game for a moment and comes back.</summary>
        static void Pause(GameHost host)
        {
            // Callers read the saved state, on the device or on the server, right after this, so
            // the pause and one second of play are what lead to the save those checks see.
            EngineLoop.SendApplicationPause(true);
            host.Command("wait 1");
            EngineLoop.SendApplicationPause(false);
        }

        /// <summary>The connection is back and the fifteen minutes of offline mode have passed.</summary>
        static void BackOnline()
        {
            ParseStore.Error = 0;
            // Reflection moves the private static _offlineModeStart sixteen minutes back, one more
            // than the fifteen minutes of offline mode, so the game sees that period as over
            // without waiting for it.
            typeof(Reachability).GetField("_offlineModeStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.UtcNow.AddMinutes(-16));
        }

        /// <summary>The connection drops.</summary>
        static void Offline()
        {
            ParseStore.Error = 100;
        }

        /// <summary>The conflict popup's choice of the device's own progress, run until its server account is deleted; gives its username.</summary>
        static string KeepOwnUntilItsAccountIsDeleted(GameHost host)
        {
            // Waits for the conflict popup before clicking, since UseLocal is only on that popup.
            Play.Until(() => host.OpenPopups().Contains("ConflictPopup"));
            // Taken before the click, so the caller can later check that the device still holds
            // this user.
            string own = UserController.LocalUser.Username;
            // A settle time of 0 lets the click and the game's reaction run with no pause between
            // commands, so the connection can be cut at the exact point the loop below stops.
            host.SettleTime = 0f;
            host.Command("click UseLocal");
            Play.Until(() => Friends.User(own) == null);
            return own;
        }

        #endregion

        [Fact]
        public void ANewPlayerSignsUpWithItsPartsAndIsSavedOnTheDevice()
        {
            Fresh.Run(() =>
            {
                Play.Boot();

                // A signed-up name is U followed by exactly ten digits or capital letters; the
                // offline name OFFLINEUSER does not match.
                ParseModule.LocalData.User user = UserController.LocalUser;
                Assert.Matches("^U[0-9A-Z]{10}$", user.Username);
                Dictionary<string, object> row = ServerUser();
                Assert.Equal(user.Password, row["password"]);
                // Follow must reach a row for each of the five parts linked from the user row; any
                // missing part fails here.
                foreach (string part in new[] { "social", "gameState", "wallet", "support", "messages" })
                {
                    Assert.NotNull(ParseStore.Follow(row[part]));
                }
                // The user row is publicly readable but not writable, while the wallet row is not
                // even publicly readable.
                Assert.True(((ParseACL)row["ACL"]).PublicReadAccess);
                Assert.False(((ParseACL)row["ACL"]).PublicWriteAccess);
                Assert.False(((ParseACL)ParseStore.Follow(row["wallet"])["ACL"]).PublicReadAccess);
                // A new wallet starts at 30, held as a long on the server side.
                Assert.Equal(30L, ParseStore.Follow(row["wallet"])["currency"]);
                // The device's save carries the same name as the server row.
                Assert.Equal(user.Username, MapPlay.Saved().Username);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void APlayerWhoStartedOfflineIsSignedUpAtTheNextStartWithItsSave()
        {
            // One device id shared by both runs, so the second start finds the first run's files.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                GameHost host = BootOffline();
                // Offline, the local user keeps the placeholder name and no _User row is ever
                // made, as the checks at the end of this run confirm.
                Assert.Equal("OFFLINEUSER", UserController.LocalUser.Username);
                host.Command("wait 2");
                Play.CloseAll(host); // the offline popups
                host.Command("click DebugUnlock");
                Pause(host);
                // After DebugUnlock and the pause, the device's save holds 3 at Stars[0][1][4]
                // while the server still has no user.
                Assert.Equal(3, MapPlay.Saved().GameState.Stars[0][1][4]);
                Assert.Empty(ParseStore.Objects("_User"));
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(device, () =>
            {
                GameHost host = Play.Boot();
                // Back online, the start signs up a real name and uploads the save: the server's
                // gameState holds the same 3, as a long inside nested lists.
                Assert.Matches("^U[0-9A-Z]{10}$", UserController.LocalUser.Username);
                var stars = (List<object>)ParseStore.Follow(ServerUser()["gameState"])["stars"];
                Assert.Equal(3L, ((List<object>)((List<object>)stars[0])[1])[4]);
                Assert.Empty(EngineLoop.Errors);
                // Reaching MapState after PlayNow shows the start carried on normally after the
                // late sign-up.
                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is MapState);
            });
        }

        [Fact]
        public void AtTheNextStartTheNewerOfTheDeviceAndTheServerCopyWins()
        {
            // Three runs on one device: a sign-up, then a start where the server is newer, then
            // one where the device is newer.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                Play.Boot();
            });
            Fresh.Run(device, () =>
            {
                // Played since on another device: the server's copy is newer.
                Dictionary<string, object> row = ParseStore.Objects("_User").Single();
                // A modifiedAt five minutes ahead makes the server row newer than the device's
                // save, so the boot below takes the server's wallet of 77 into both the local user
                // and the save.
                row["modifiedAt"] = DateTime.UtcNow.AddMinutes(5);
                ParseStore.Follow(row["wallet"])["currency"] = 77L;
                ParseStore.Follow(row["gameState"])["scores"] = new List<object> { new List<object> { new List<object> { 1.0, 0.0, 0.0, 0.0, 0.0 } } };

                GameHost host = Play.Boot();
                Assert.Equal(77, UserController.LocalUser.Wallet.Currency);
                Assert.Equal(77, MapPlay.Saved().Wallet.Currency);
                Assert.Empty(EngineLoop.Errors);
                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is MapState);
            });
            Fresh.Run(device, () =>
            {
                // The server missed the last saves: the device's copy is newer and is sent.
                Dictionary<string, object> row = ParseStore.Objects("_User").Single();
                // A modifiedAt far in the past makes the device's save newer; the boot sends it,
                // so the server's 1 becomes the device's 77 and modifiedAt becomes about now,
                // checked as within the last five minutes.
                row["modifiedAt"] = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                ParseStore.Follow(row["wallet"])["currency"] = 1L;

                Play.Boot();
                Assert.Equal(77L, ParseStore.Follow(row["wallet"])["currency"]);
                Assert.True((DateTime)row["modifiedAt"] > DateTime.UtcNow.AddMinutes(-5));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AUserTheServerNoLongerKnowsIsSignedUpAgainWithItsSave()
        {
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                GameHost host = Play.Boot();
                host.Command("click DebugUnlock");
                Pause(host);
            });
            Fresh.Run(device, () =>
            {
                // Removing every _User row leaves the device with a user the server no longer
                // knows.
                ParseStore.Objects("_User").Clear();

                Play.Boot();
                // The boot signs the device's user up again under the same name and uploads the
                // stars saved in the first run.
                Assert.Equal(UserController.LocalUser.Username, ParseUser.CurrentUser.Username);
                var stars = (List<object>)ParseStore.Follow(ServerUser()["gameState"])["stars"];
                Assert.Equal(3L, ((List<object>)((List<object>)stars[0])[1])[4]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ServerSavesWaitForTheSaveIntervalAndForChanges()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click DebugUnlock");
                Pause(host);
                // With the default save interval, the unlock and pause did not reach the server:
                // its stars list is still empty.
                Assert.Empty((List<object>)ParseStore.Follow(ServerUser()["gameState"])["stars"]);
            });
            Fresh.Run(() =>
            {
                // With a zero interval every pause may save, so the three pauses below show the
                // change rule: the first moves modifiedAt off its sign-up value, the second, with
                // nothing new, leaves it alone, and the one after DebugUnlock saves again with
                // stars.
                ParseStore.Config["userSaveInterval"] = 0;
                GameHost host = Play.Boot();
                object signedUp = ServerUser()["modifiedAt"];
                Pause(host);
                object saved = ServerUser()["modifiedAt"];
                Assert.NotEqual(signedUp, saved);

                Pause(host);
                Assert.Equal(saved, ServerUser()["modifiedAt"]);

                host.Command("click DebugUnlock");
                Pause(host);
                Assert.NotEqual(saved, ServerUser()["modifiedAt"]);
                Assert.NotEmpty((List<object>)ParseStore.Follow(ServerUser()["gameState"])["stars"]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void LinkingTheGameServiceOnceTheConnectionIsBackSignsAnOfflineAccountUpAndEndsOnce()
        {
            Fresh.Run(() =>
            {
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), ""); // refused at the start
                GameHost host = BootOffline();
                host.Command("wait 2");
                Play.CloseAll(host); // the offline popups

                // The connection and the game service player come back only after the offline
                // start, so the sign-up happens through the options tap below.
                BackOnline();
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), "g-local-player");
                host.Command("click OpenOptions");
                // MapPlay.Logged gives the log written during the callback; a single "Checked Game
                // Service" shows the check ended once, and the server row now carries the player
                // id.
                string log = MapPlay.Logged(() =>
                {
                    host.Command("click GameServiceTap");
                    host.Command("wait 2");
                });

                Assert.Single(Regex.Matches(log, "Checked Game Service"));
                Assert.Equal("g-local-player", ServerUser()["gameServiceId"]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AServerUserMadeWithoutItsPartsIsGivenThemFromTheDevice()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                // Populate fills a new server-side User from the local user; its parts must come
                // out set, with 30 currency and 3 hints.
                ParseModule.ServerData.User user = new ParseModule.ServerData.User().Populate(UserController.LocalUser);

                Assert.Equal(30, user.Wallet.Currency);
                Assert.Equal(3, user.GameState.Hints);
                Assert.NotNull(user.Social);
                Assert.NotNull(user.Support);
            });
        }

        [Fact]
        public void TheConnectionLostWhileTakingOrOverwritingTheGameServicesAccountLetsTheStartGoOn()
        {
            Fresh.Run(() =>
            {
                // An empty phone takes the account of its game service's player at the start.
                Friends.Account(null, "g-local-player", 200f);
                EngineLoop.ShowLogs = false;
                var host = new GameHost();
                host.Boot(seconds: 0f);
                // The count rising to 2 and then falling to 1 shows the own account was made and
                // then removed for the other; the connection is cut right after that.
                Play.Until(() => ParseStore.Objects("_User").Count == 2); // its own account signed up
                Play.Until(() => ParseStore.Objects("_User").Count == 1); // and given up for the other
                Offline();

                Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                // The start still reaches the splash, and no scores came from either account.
                Assert.Empty(GameStateController.GameState.Scores);
                Assert.Empty(EngineLoop.Errors);
            });
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                // This run builds progress while not signed in to the game service, then the other
                // account appears and the pause saves.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), ""); // not signed in yet
                GameHost host = Play.Boot();
                host.Command("click DebugUnlock");
                Friends.Account(null, "g-local-player", 200f);
                EngineLoop.SendApplicationPause(true);
            });
            Fresh.Run(device, () =>
            {
                // Signed in now: the phone keeps its own progress over the other account.
                File.Delete(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"));
                var host = new GameHost();
                // Booted by hand rather than through Play.Boot, so the conflict popup can be
                // handled as it opens.
                host.Boot(seconds: 0.1f);
                string own = KeepOwnUntilItsAccountIsDeleted(host);
                Offline();

                Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                Assert.Equal(own, UserController.LocalUser.Username);
                // The device's own stars from the previous run are kept.
                Assert.Equal(3, GameStateController.GameState.Stars[0][1][4]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheConnectionLostMidwayThroughAFacebookAccountChangeEndsItWithoutACrash()
        {
            // Two passes: in pass 0 the connection is lost once the device's own account is
            // deleted, in pass 1 once the login has reached UOTHERPHONE400.
            for (int cut = 0; cut < 2; cut++)
            {
                // The lambda reads this per-pass copy rather than the loop variable.
                int afterLogin = cut;
                Fresh.Run(() =>
                {
                    // An empty device takes the Facebook's account: lost once its own is deleted, or once logged in.
                    GameHost host = Play.Boot();
                    Friends.Account(Friends.Me, null, 400f);
                    string own = UserController.LocalUser.Username;
                    host.SettleTime = 0f;
                    host.Command("click Connect");
                    Play.Until(() => afterLogin == 1 ? ParseUser.CurrentUser.Username == "UOTHERPHONE400" : Friends.User(own) == null);
                    Offline();

                    Play.Until(() => !host.OpenPopups().Contains("FacebookConnectPopup"));
                    // Either way the popup closes, the device keeps its own user name and no
                    // scores arrive.
                    Assert.Equal(own, UserController.LocalUser.Username);
                    Assert.Empty(GameStateController.GameState.Scores);
                    Assert.Empty(EngineLoop.Errors);
                });
            }
            Fresh.Run(() =>
            {
                // A device linked to another Facebook switches to this one's account: lost once logged out.
                ParseStore.Config["configRefreshInterval"] = 24;
                GameHost host = Play.Boot();
                Friends.Account(Friends.Me, null, 400f);
                // EngineLoop.Invoke runs the edit on the game's loop, marking the current user as
                // linked to Friends.Sam both on the server user and locally.
                EngineLoop.Invoke(() =>
                {
                    ParseUser.CurrentUser["authData"] = new Dictionary<string, object> { { "facebook", new Dictionary<string, object> { { "id", Friends.Sam } } } };
                    UserController.LocalUser.SocialNetworkId = Friends.Sam;
                });
                host.SettleTime = 0f;
                host.Command("click Connect");
                // The switch runs until the server user is logged out, and only then is the
                // connection cut.
                Play.Until(() => ParseUser.CurrentUser == null);
                Offline();

                Play.Until(() => !host.OpenPopups().Contains("FacebookConnectPopup"));
                // The local user stays linked to Sam after the switch breaks off.
                Assert.Equal(Friends.Sam, UserController.LocalUser.SocialNetworkId);

                BackOnline();
                Pause(host); // its save signs the device's progress up again
                Assert.Equal(UserController.LocalUser.Username, ParseUser.CurrentUser.Username);
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(() =>
            {
                // A device with progress keeps it over the Facebook's account: lost once its own is deleted.
                GameHost host = Play.Boot();
                Friends.Account(Friends.Me, null, 300f);
                // The 700 set here is the score the last check reads back, showing the device's
                // own progress was kept.
                Friends.Score(0, 700f, 5);
                host.Command("click Connect");
                // The device has progress, so connecting leads to the conflict popup, and its own
                // progress is chosen.
                string own = KeepOwnUntilItsAccountIsDeleted(host);
                Offline();

                Play.Until(() => host.OpenPopups().Count == 0);
                // The local user ends with no social network id while its own scores stay.
                Assert.True(string.IsNullOrEmpty(UserController.LocalUser.SocialNetworkId));
                Assert.Equal(700f, GameStateController.GameState.Scores[0][0][4]);
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
