/*
 * Drives the booted game through text commands on a GameHost (click, tap, wait, back) and polls
 * with Play.Until until popups, scenes or objects appear. Server data is read and written directly
 * through ParseStore, and the Facebook friend lists through the data the FB class has loaded. The
 * static Friends helper seeds the server with friends' users, other accounts and scores, performs
 * the shared player steps (connect, go to the map, open invites) and reads back inboxes,
 * leaderboard rows, map crowns and earned achievements. Fresh.Run isolates each run. Passing the
 * same Fresh.Device() directory to several runs keeps that device's saved files, so a second run
 * behaves like the next start of the same phone. Most runs finish by checking that
 * EngineLoop.Errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Host;
using Parse;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Facebook and the game service (J60, J61), friends on the map and in the leaderboards (J62, J63),
    /// sending to friends (J65), invites (J66), beating a friend (J67) and the daily social popup (J68).
    /// Friends are the stand-in's facebook.json friends; their progress and inboxes are server users made here.
    /// </summary>
    public class SocialTests
    {
        #region J60 Facebook

        [Fact]
        public void ConnectingLinksTheAccountGivesTheBonusOnceAndDisconnects()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Connecting from the splash is asynchronous, so the test polls until the success
                // popup is open rather than checking right after the click.
                host.Command("click Connect");
                Play.Until(() => host.OpenPopups().Contains("FacebookSuccessPopup"));
                Dictionary<string, object> me = Friends.User(UserController.LocalUser.Username);
                Assert.Equal(Friends.Me, me["socialNetworkId"]);
                Assert.True(ParseFacebookUtils.IsLinked(ParseUser.CurrentUser));
                // The bonus shows in two places: the local wallet and the wallet object that the
                // server user points to, which ParseStore.Follow dereferences.
                Assert.Equal(36, ParseModule.WalletController.Currency);
                Assert.Equal(36L, ParseStore.Follow(me["wallet"])["currency"]);
                host.Command("click Close");

                host.Command("click Disconnect");
                // Disconnecting asks for confirmation first, so only the confirm popup may be open
                // at this point.
                Assert.Equal(new[] { "FacebookDisconnectConfirmPopup" }, host.OpenPopups());
                host.Command("click Confirm");
                Play.Until(() => host.OpenPopups().Contains("FacebookDisconnectedPopup"));
                Assert.False(FB.IsLoggedIn);
                host.Command("click Close");

                Friends.Connect(host); // the same Facebook again: no second bonus
                Assert.Equal(36, ParseModule.WalletController.Currency);
                // Reconnecting the same Facebook account must reuse the existing server user, so
                // the store still holds exactly one _User and the wallet stays at 36.
                Assert.Single(ParseStore.Objects("_User"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FacebookIsStillSignedInAtTheNextStart()
        {
            // Both runs share one device directory, so the second run starts with the first run's
            // saved login.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                Friends.Connect(Play.Boot());
            });
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                // No connect step happens in this run: the Facebook user's name must come from the
                // login kept since the previous start.
                Assert.Equal("Robin Ashgrove", SocialModule.SocialNetwork.Service.User.Name);
                host.Command("click OpenOptions");
                Assert.Contains("Disconnect", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ConnectingWithoutAConnectionFails()
        {
            Fresh.Run(() =>
            {
                // Makes the store fail its calls with this error code, so the connect attempt has
                // no working server behind it.
                ParseStore.Error = 100;
                var host = new GameHost();
                // Boots with no wait so the test can reach Reachability before the splash and
                // switch it to offline mode.
                host.Boot(seconds: 0f);
                Play.Until(() => UnityEngine.Object.FindObjectOfType<Reachability>() != null);
                Reachability.TempOfflineMode();
                Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                Play.CloseAll(host);

                host.Command("click Connect");
                Play.Until(() => host.OpenPopups().Contains("FacebookFailurePopup"));
                Assert.False(FB.IsLoggedIn);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void KeepingThisDevicesProgressOverwritesTheServerAccountOfThatFacebook()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // The server already holds an account for the same Facebook id with 300 on each
                // puzzle of quest 0, while this device has 700. That difference makes connecting
                // raise the conflict popup.
                Friends.Account(Friends.Me, null, 300f);
                Friends.Score(0, 700f, 5);

                host.Command("click Connect");
                Play.Until(() => host.OpenPopups().Contains("ConflictPopup"));
                host.Command("click UseLocal");
                Play.Until(() => host.OpenPopups().Count == 0);

                Dictionary<string, object> linked = ParseStore.Objects("_User").Single(); // the device's own server user is given up
                Assert.Equal(ParseUser.CurrentUser.ObjectId, linked["objectId"]);
                Assert.Equal(Friends.Me, linked["socialNetworkId"]);
                // Keeping the local progress writes this device's 700s over the 300s, and the
                // linked user is the device's current user rather than the older server account.
                Assert.Equal(new[] { 700.0, 700, 700, 700, 700 }, Friends.Scores(linked)[0]);
                Assert.Equal(Friends.Me, UserController.LocalUser.SocialNetworkId);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TakingTheServersAccountThenTheGameServiceConflictAtTheNextStart()
        {
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                // One account has the Facebook id and 400. The other has only the game service id
                // that the local player signs in with, and 200. The two choices below therefore
                // tell the accounts apart by score.
                Friends.Account(Friends.Me, null, 400f);                    // made on another phone, never on Google Play
                Friends.Account(null, "g-local-player", 200f);              // this Google player's other account
                Friends.Score(0, 700f, 5);

                host.Command("click Connect");
                Play.Until(() => host.OpenPopups().Contains("ConflictPopup"));
                host.Command("click UseServer");
                Play.Until(() => host.OpenPopups().Count == 0);
                // Taking the server side loads the Facebook account, so puzzle 4 of quest 0 reads
                // 400. That account has no game service id yet.
                Assert.Equal(400f, GameStateController.GameState.Scores[0][0][4]);
                Assert.Equal(Friends.Me, UserController.LocalUser.SocialNetworkId);
                Assert.True(string.IsNullOrEmpty(UserController.LocalUser.GameServiceId));
                Assert.Empty(EngineLoop.Errors);
            });
            Fresh.Run(device, () =>
            {
                var host = new GameHost();
                // A short boot that does not close popups, because the conflict popup at start is
                // what this run checks.
                host.Boot(seconds: 0.1f);
                Play.Until(() => host.OpenPopups().Contains("ConflictPopup")); // the game service's check at the start
                // Before the choice, the state is still the Facebook account's 400 kept from the
                // previous run.
                Assert.Equal(400f, GameStateController.GameState.Scores[0][0][4]);
                host.Command("click UseServer");
                Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                // Choosing the server here switches to the game service's own account, so the
                // score becomes 200 and the game service id is set.
                Assert.Equal(200f, GameStateController.GameState.Scores[0][0][4]);
                Assert.Equal("g-local-player", UserController.LocalUser.GameServiceId);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AMonthFirstBirthdayIsReadOnAPhoneSetToBritishEnglish()
        {
            string device = Fresh.Device();
            // Runs twice on one device. The first start connects, and the second finds FB already
            // logged in and skips connecting. The age group must come out the same both times.
            for (int start = 0; start < 2; start++) // connecting, then the next start signed in
            {
                Fresh.Run(device, () =>
                {
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    // Sets a day-month culture for the run so the birthday string is read under
                    // British date rules.
                    CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                    try
                    {
                        var host = Play.Boot();
                        if (!FB.IsLoggedIn) Friends.Connect(host);
                        Assert.Equal("35-44", PlayerPrefs.GetString("Analytics-AgeGroup"));
                        Assert.Empty(EngineLoop.Errors);
                    }
                    finally
                    {
                        // Restores the previous culture even when an assertion fails, so later
                        // tests do not inherit en-GB.
                        CultureInfo.CurrentCulture = culture;
                    }
                });
            }
        }

        #endregion

        #region J61 Game service

        [Fact]
        public void TheGameServiceGivesAnEmptyDeviceItsServerAccount()
        {
            string first = Fresh.Device(), second = Fresh.Device();
            Fresh.Run(first, () =>
            {
                Play.Boot();
                // Booting signed in to the game service stores its player id on the new server
                // user.
                Assert.Equal("g-local-player", Friends.User(UserController.LocalUser.Username)["gameServiceId"]);
                Friends.Score(0, 500f, 5);
                // Forces a save so the scores just made reach the server file before it is copied
                // to the second device.
                EngineLoop.Invoke(() => UserController.Save(null, true, true));
                EngineLoop.Run(1f);
            });
            File.Copy(Path.Combine(first, "ParseServer.json"), Path.Combine(second, "ParseServer.json")); // one server, a second phone
            // An empty player file means the second phone starts without a game service sign-in.
            File.WriteAllText(Path.Combine(second, "PlayGamesPlayer.txt"), "");                            // not yet signed in to Google
            Fresh.Run(second, () =>
            {
                var host = Play.Boot();
                // Without the game service, the second phone makes its own server user next to the
                // first device's, and it starts with no scores.
                Assert.Equal(2, ParseStore.Objects("_User").Count); // a new player of its own
                Assert.Empty(GameStateController.GameState.Scores);

                // Writing the id into the device's player file acts as signing in outside the
                // game. The tap in the options then picks it up.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), "g-local-player"); // signed in in the phone's settings
                host.Command("click OpenOptions");
                host.Command("click GameServiceTap");
                // After the game service sign-in, the second phone's own user is dropped and the
                // first device's account, with its five quest-0 scores, is used.
                Assert.Single(ParseStore.Objects("_User"));
                Assert.True(UnityEngine.Social.localUser.authenticated);
                Assert.Equal(5, GameStateController.GameState.Scores[0][0].Count);
                Assert.Equal("g-local-player", UserController.LocalUser.GameServiceId);
                Assert.Equal("g-local-player", SocialModule.GameService.Service.User.Id); // not the player of the refused sign-in
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WithTheGameServiceRefusedAPurchaseAsksToConnect()
        {
            Fresh.Run(() =>
            {
                // With no game service account, the purchase completes without one, and closing
                // the store afterwards leads to the connect prompt.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt"), ""); // no Google account on the phone
                var host = EconomyTests.OnTheMap();
                host.Command("click OpenBoosterStore");
                host.Command("click PurchaseProduct");
                host.Command("click Close");
                host.Command("click Close");
                Assert.Equal(new[] { "PostPurchaseConnectPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J62, J63 Friends' scores

        [Fact]
        public void FriendsStandOnTheMapAtTheirProgressAndTheBestAverageIsCrowned()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Sam has finished quest 0 at 600 and has two puzzles of quest 1. Kit has only
                // three puzzles of quest 0, so Kit stays on quest 0.
                Friends.Plays(Friends.Sam, 5, new[] { 600f, 600, 600, 600, 600 }, new[] { 100f, 100 });
                Friends.Plays(Friends.Kit, 5, new[] { 300f, 300, 300 });
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);

                // Markers and quest icons are both ordered by z, so quests[0] and quests[1] are
                // the first two nodes along the map. A marker counts as standing on a node when
                // its z is within one unit of that node.
                Vector3[] markers = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "FriendMarker(Clone)")
                    .Select(t => t.position).OrderBy(p => p.z).ToArray();
                QuestIcon[] quests = UnityEngine.Object.FindObjectsOfType<QuestIcon>().OrderBy(q => q.transform.position.z).ToArray();
                Assert.Equal(5, markers.Length); // the player, Sam on quest 1, Kit, and Jo and Max with no progress on quest 0
                // Kit, Jo and Max are on quest 0. The player, who finished quest 0, and Sam are on
                // quest 1.
                Assert.Equal(3, markers.Count(p => Mathf.Abs(p.z - quests[0].transform.position.z) < 1f));
                Assert.Equal(2, markers.Count(p => Mathf.Abs(p.z - quests[1].transform.position.z) < 1f));
                Assert.True(Friends.Crowned(quests[0]));  // 700 beats Sam's 600
                Assert.False(Friends.Crowned(quests[1])); // not completed
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheQuestPopupListsFriendsScoresAndSendsALifeOncePerDay()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Each friend gets five puzzle scores on quest 0, so every puzzle has its own
                // ranking. For example, Max leads puzzle 1 with 800 but is second on puzzle 0 with
                // 650.
                Friends.Plays(Friends.Sam, 5, new[] { 600f, 600, 600, 600, 600 });
                Friends.Plays(Friends.Kit, 5, new[] { 300f, 300, 300, 300, 300 });
                Friends.Plays(Friends.Max, 5, new[] { 650f, 800, 400, 400, 400 });
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);
                // Opens quest 0's popup. Each StartPuzzle click below shows that puzzle's
                // leaderboard.
                Friends.Tap(0);

                host.Command("click StartPuzzle 0");
                // Kit's 300 is not among the rows, so the list holds only the top three scores of
                // the puzzle.
                Assert.Equal(new[] { "#1", "Robin", "700", "#2", "Max", "650", "#3", "Sam", "600" }, Friends.Rows());
                host.Command("click StartPuzzle 1");
                Assert.Equal(new[] { "#1", "Max", "800", "#2", "Robin", "700", "#3", "Sam", "600" }, Friends.Rows());

                host.Command("click SendLife 3"); // Sam's row
                Assert.Equal("Life", Friends.Inbox(Friends.Sam).Single().type);
                Assert.Equal(Friends.Me, Friends.Inbox(Friends.Sam).Single().senderId);
                // The second press on the same row is refused by the host, and Sam's inbox still
                // holds a single message.
                Assert.Equal("can't press SendLife", host.Command("click SendLife 3"));
                Assert.Single(Friends.Inbox(Friends.Sam));
                // Opening another puzzle builds a new list. Sam's row there is still not
                // interactable because the send is gated per friend for the day, not per list.
                host.Command("click StartPuzzle 2"); // a new list: Sam's row stays shut for the day
                Assert.False(Friends.Row(Friends.Sam).Interactable);
                Assert.True(Friends.Row(Friends.Max).Interactable);

                // Moves the recorded send times back by more than a day, so the gate reopens
                // without waiting.
                Friends.DayPasses();
                host.Command("click StartPuzzle 2");
                Assert.True(Friends.Row(Friends.Sam).Interactable);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J65 Sending to friends

        [Fact]
        public void LivesAreSentToTheChosenFriendsOncePerDay()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Every friend gets a server user with five lives and no scores. Sending needs
                // those users to exist, since each inbox lives on its friend's user.
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);

                host.Command("click OpenSendLives");
                Assert.Contains("SLIFE_Title", host.TextsShown());
                // The toggle flips the selection. Here it selects the friends to send to.
                host.Command("click ToggleFriends");
                host.Command("click Send");
                Assert.Contains("MSGSENT_Life", host.TextsShown());
                Assert.All(Friends.All, f => Assert.Equal(new[] { "Life" }, Friends.Inbox(f).Select(m => m.type)));
                // Sending lives to friends earns this achievement, which the test reads from the
                // analytics log.
                Assert.Contains("Lifebringer", Friends.Achieved());
                host.Command("click Close");
                host.Command("click Close");

                host.Command("click OpenSendLives"); // every friend is shut for the day
                // On reopening, every panel is disabled because all four friends received a life
                // today. Toggling and sending again leaves each inbox with one message.
                Assert.All(UnityEngine.Object.FindObjectsOfType<FriendPanel>(), p => Assert.True(p.data.disabled));
                host.Command("click ToggleFriends");
                host.Command("click Send");
                Assert.All(Friends.All, f => Assert.Single(Friends.Inbox(f)));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ALifeGoesToTheOneFriendWhoseRowIsPressed()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                Friends.Plays(Friends.Sam, 5);
                Friends.Plays(Friends.Kit, 5);
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);

                host.Command("click OpenSendLives");
                // Pressing a single row selects just that friend. Row 2 is Kit here, and Sam gets
                // nothing.
                Assert.Equal("clicked FriendPanel.Selected", host.Command("click Selected 2"));
                host.Command("click Send");
                Assert.Empty(Friends.Inbox(Friends.Sam));
                Assert.Equal(new[] { "Life" }, Friends.Inbox(Friends.Kit).Select(m => m.type));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FriendsWithOneNameOrTheSameNameAreListed()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Adds a joined friend with a single name and a second one sharing Sam's full
                // name. Single names are shown as they are, and two-word names are cut to first
                // name and initial.
                Friends.Joined("Cher", "Sam Birchwood");
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);

                host.Command("click OpenSendLives");
                Assert.Contains("Cher", host.TextsShown());
                // Both people with the same name are listed, so the name appears twice.
                Assert.Equal(2, host.TextsShown().Count(t => t == "Sam B."));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void LivesAndARoadblockTicketAreAskedOfFriends()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                Friends.Score(0, 700f, 5);
                // Finishing quest 1 of map 0 as well puts map 0's roadblock on the map for the
                // second request.
                Friends.Score(1, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(1)); // with lives full the popup offers no asking

                host.Command("click BuyMoreLives");
                host.Command("click AskFriends");
                Assert.Contains("RLIFE_Title", host.TextsShown());
                host.Command("click ToggleFriends");
                host.Command("click Send");
                Assert.All(Friends.All, f => Assert.Equal(new[] { "LifeRequest" }, Friends.Inbox(f).Select(m => m.type)));
                Play.CloseAll(host);

                // Map 0 finished: its roadblock stands on the map before map 1.
                host.Command("tap Roadblock(Clone)");
                host.Command("click AskFriends");
                Assert.Contains("RBRT_Title", host.TextsShown());
                host.Command("click ToggleFriends");
                host.Command("click Send");
                // Inbox order is oldest first, so the life request precedes the unlock request.
                Assert.All(Friends.All, f => Assert.Equal(new[] { "LifeRequest", "UnlockRequest" }, Friends.Inbox(f).Select(m => m.type)));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J66 Invites

        [Fact]
        public void InvitesAreKeptAndFiveWhoJoinedGiveTwentyAcorns()
        {
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                // Sets up five invitable people, with the invite popup open and its list loaded.
                GameHost host = Friends.InvitingFive();
                host.Command("click Send"); // everyone is chosen at first
                Assert.Contains("MSGSENT_Invitation", host.TextsShown());
                // Every invited name is stored in the sent referrals, in list order.
                Assert.Equal(new[] { "Lee Thornbury", "Ash Willowby", "Rowan Mossfield", "Ivy Brookes", "Oli Ferndale" }, UserController.LocalUser.Social.ReferralsSent);
                // Checks that the wallet holds 36, the total expected after connecting. Sending
                // invites does not change it.
                Assert.Equal(30, ParseModule.WalletController.Currency - 6);
            });
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                // All five invited people now appear among the Facebook friends, which is what
                // counts as joining.
                Friends.Joined("Lee Thornbury", "Ash Willowby", "Rowan Mossfield", "Ivy Brookes", "Oli Ferndale");
                Friends.Connect(host);
                Friends.ToMap(host);

                host.Command("click OpenInvites");
                // Opening invites matches the five sent referrals to joined friends. It adds 20 to
                // the 36 and clears both referral lists.
                Assert.Equal(36 + 20, ParseModule.WalletController.Currency);
                Assert.Empty(UserController.LocalUser.Social.ReferralsSent);
                Assert.Empty(UserController.LocalUser.Social.ReferralsAccepted);
                host.Command("click Close");
                // With the referral lists cleared, opening again pays nothing more.
                host.Command("click OpenInvites"); // once only
                Assert.Equal(56, ParseModule.WalletController.Currency);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AFriendOfTheSameNameAsAnInvitedPersonIsNotTakenForThem()
        {
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                // This invitable person shares the name of a friend who already plays.
                Friends.Invitable("Sam Birchwood"); // not the friend Sam who plays
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);
                host.Command("click OpenInvites");
                // Short names appear once the invitable list has loaded, so the test waits for one
                // before sending.
                Play.Until(() => host.TextsShown().Contains("Lee T."));
                host.Command("click Send");
                Assert.Contains("Sam Birchwood", UserController.LocalUser.Social.ReferralsSent);
            });
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                // A person who was never invited joins. No referral is accepted, and the invited
                // person with the friend's name stays pending.
                Friends.Joined("Ivy Brookes"); // someone else joins
                Friends.Connect(host);
                Friends.ToMap(host);
                host.Command("click OpenInvites");
                Assert.Empty(UserController.LocalUser.Social.ReferralsAccepted);
                Assert.Contains("Sam Birchwood", UserController.LocalUser.Social.ReferralsSent);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void OnlyTheFriendWhoseRowIsPressedIsInvited()
        {
            Fresh.Run(() =>
            {
                GameHost host = Friends.InvitingFive();
                // Everyone is selected at first, so the toggle here clears the selection before a
                // single row is picked.
                host.Command("click ToggleFriends"); // none chosen
                host.Command("click Selected 4");
                host.Command("click Send");
                Assert.Equal(new[] { "Ivy Brookes" }, UserController.LocalUser.Social.ReferralsSent);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J67 Beat a friend

        [Fact]
        public void BeatingAFriendsScoreOffersToChallengeThem()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Sam's quest-1 score is 900 on puzzle 0 only, so winning that puzzle is measured
                // against it.
                Friends.Plays(Friends.Sam, 5, new[] { 600f, 600, 600, 600, 600 }, new[] { 900f });
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);
                // Quest 1 is the second node along the map, the one the player reached by
                // finishing quest 0.
                Friends.Tap(1);
                host.Command("click PlayLevel");
                // The puzzle needs both its instance and the Game scene before the debug win can
                // be clicked. The two-second wait lets the level finish starting.
                Play.Until(() => Puzzle.Instance != null && EngineLoop.SceneName == "Game");
                host.Command("wait 2");
                host.Command("click DebugWin");
                Play.Until(() => host.OpenPopups().Contains("WinPopup"));

                host.Command("click ExitGame");
                // The beat-friend popup comes only after leaving the win screen, and it names the
                // friend whose score was beaten.
                Play.Until(() => host.OpenPopups().Contains("BeatFriendPopup"));
                Assert.Contains("Raising The Bar", Friends.Achieved());
                Assert.Contains("Sam Birchwood", host.TextsShown());
                host.Command("click LetThemKnow");
                Message challenge = Friends.Inbox(Friends.Sam).Single();
                Assert.Equal("Challenge", challenge.type);
                // The challenge payload is the serialized level that was beaten: map 0, quest 1,
                // puzzle 0.
                Assert.Equal(new LevelData(0, 1, 0), FileIO.Deserialize<LevelData>(challenge.payload));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J68 Daily popup

        [Fact]
        public void TheDailyPopupOffersSendingLivesAndInvitingOnceADayEach()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Each friend gets a server user with one life and no scores.
                foreach (string friend in Friends.All) Friends.Plays(friend, 1);
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                var shown = new List<string>();
                // Goes from the splash to the map four times and records which of the two daily
                // popups were open on each visit. The back command returns to the splash before
                // the next visit.
                for (int visit = 0; visit < 4; visit++)
                {
                    host.Command("click PlayNow");
                    Play.Until(() => StateMachine.State is MapState && EngineLoop.SceneName == "Map");
                    host.Command("wait 2");
                    shown.AddRange(host.OpenPopups().Where(p => p == "SelectFriendsPopup" || p == "InviteFriendsPopup"));
                    Play.CloseAll(host);
                    host.Command("back");
                    Play.Until(() => UnityEngine.Object.FindObjectOfType<SplashControl>() != null);
                }
                // Across the four visits each daily popup is shown exactly once. Sorting makes the
                // check independent of which came first.
                Assert.Equal(new[] { "InviteFriendsPopup", "SelectFriendsPopup" }, shown.OrderBy(s => s));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }

    /// <summary>The friends of facebook.json, their server users, and the player's own steps around them.</summary>
    internal static class Friends
    {
        /// <summary>
        /// Facebook ids of the player and of the four friends. These are the values stored as
        /// socialNetworkId on server users and used to find inboxes.
        /// </summary>
        public const string Me = "100000000000100", Sam = "100000000000001", Kit = "100000000000002", Jo = "100000000000003", Max = "100000000000004";
        public static readonly string[] All = { Sam, Kit, Jo, Max };

        #region Set-up

        /// <summary>A friend who plays: a server user with that Facebook id, its lives and its scores on map 0 (a list a quest).</summary>
        public static void Plays(string id, int lives, params float[][] quests)
        {
            var state = new ParseObject("GameState");
            state["lives"] = lives;
            // The score lists are nested as maps, then quests, then puzzles. Only map 0 is filled,
            // with one inner list per quest passed in. Plain object lists give the shape that
            // ParseStore hands back when the test reads them.
            state["scores"] = new List<object> { quests.Select(q => (object)q.ToList()).ToList() };
            var user = new ParseObject("_User");
            // The username is derived from the id, so each friend gets its own user. Calling Plays
            // twice for one id would add a second user with the same name.
            user["username"] = "friend" + id;
            user["socialNetworkId"] = id;
            user["gameState"] = state;
            ParseStore.Add(user);
        }

        /// <summary>
        /// Another account of the player on the server, made on another phone: linked to a Facebook id or a game
        /// service id, with this score on each puzzle of quest 0.
        /// </summary>
        public static void Account(string facebookId, string gameServiceId, float score)
        {
            // The username includes the score, so two accounts in one test need different scores
            // to get distinct names.
            string name = "UOTHERPHONE" + score;
            // The private DerivePassword is called through reflection so the stored password is
            // the one the game derives for that username.
            MethodInfo derive = typeof(UserController).GetMethod("DerivePassword", BindingFlags.NonPublic | BindingFlags.Static);
            var user = new ParseModule.ServerData.User
            {
                Social = new ParseModule.ServerData.Social(), Wallet = new ParseModule.ServerData.Wallet(),
                Support = new ParseModule.ServerData.Support(), GameState = new ParseModule.ServerData.GameState(),
            };
            user.Username = name;
            user.Password = (string)derive.Invoke(null, new object[] { name });
            user.SocialNetworkId = facebookId;
            user.GameServiceId = gameServiceId;
            // The modification time is set to now so the account carries an up-to-date time.
            user.ModifiedAt = DateTime.UtcNow;
            user.Wallet.Currency = 30;
            // One map, one quest, five puzzles, each at the given score. This matches the five
            // puzzles that Score fills on this device.
            user.GameState.Scores = new List<IList<IList<float>>> { new List<IList<float>> { Enumerable.Repeat(score, 5).ToList() } };
            if (facebookId != null)
                user["authData"] = new Dictionary<string, object> { { "facebook", new Dictionary<string, object> { { "id", facebookId } } } };
            ParseStore.Add(user);
        }

        /// <summary>More people who don't play yet among the player's Facebook friends.</summary>
        public static void Invitable(params string[] names)
        {
            // Works on the loaded account dictionary itself, so added people appear in the next
            // invitable list the game reads.
            List<object> list = (List<object>)FacebookAccount()["invitable_friends"];
            foreach (string name in names)
                list.Add(new Dictionary<string, object> { { "id", "AV" + name.Replace(" ", "") }, { "name", name } });
        }

        /// <summary>Invited people have joined: they are the player's Facebook friends now.</summary>
        public static void Joined(params string[] names)
        {
            List<object> list = (List<object>)FacebookAccount()["friends"];
            for (int i = 0; i < names.Length; i++)
                list.Add(new Dictionary<string, object> { { "id", "10000000000020" + i }, { "name", names[i] } });
        }

        /// <summary>The stand-in's facebook.json as it has read it.</summary>
        static Dictionary<string, object> FacebookAccount()
        {
            // Reads the private static Account of FB by reflection. It returns the dictionary that
            // FB works from, not a copy, so changes to it reach the game.
            return (Dictionary<string, object>)typeof(FB).GetMethod("Account", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>A friend's game sends the player a message, as it does through the server.</summary>
        public static void Sends(string from, string type, string payload = "")
        {
            var message = new Message(type, payload) { senderId = from };
            // The cloud call runs on the engine loop. It addresses the users whose socialNetworkId
            // is the player's and carries the message serialized as text.
            EngineLoop.Invoke(() => ParseCloud.CallFunctionAsync<string>("sendMessage", new Dictionary<string, object>
            {
                { "Class", "User" }, { "Key", "socialNetworkId" }, { "Value", new List<string> { Me } }, { "Message", FileIO.Serialize(message) }
            }));
            // One frame lets the queued cloud call run before the test continues.
            EngineLoop.Frame();
        }

        /// <summary>Saves this score and three stars on the first puzzles of a quest of map 0, as won puzzles do.</summary>
        public static void Score(int quest, float score, int puzzles)
        {
            // Both updates run on the engine loop. For each of the first puzzles of the quest,
            // three stars and the score are recorded as a win would record them.
            EngineLoop.Invoke(() =>
            {
                for (int i = 0; i < puzzles; i++)
                {
                    GameStateController.UpdateUserStarCount(0, quest, i, 3);
                    GameStateController.UpdateUserScore(new LevelData(0, quest, i), score);
                }
            });
        }

        /// <summary>A day later: the sends of a day ago are open again.</summary>
        public static void DayPasses()
        {
            // MessageGates maps a target to a dictionary of message type to send time. Every time
            // is moved back 25 hours, more than a day, so each gate counts as expired.
            foreach (var gates in MessageTimeGating.MessageGates.Values)
                foreach (string type in gates.Keys.ToList())
                    gates[type] = gates[type].AddHours(-25);
        }

        #endregion

        #region Player steps

        /// <summary>Connects Facebook from the splash and closes the success popup.</summary>
        public static void Connect(GameHost host)
        {
            host.Command("click Connect");
            // Connecting is asynchronous. Waiting for the success popup ensures the link has
            // finished before the popup is closed.
            Play.Until(() => host.OpenPopups().Contains("FacebookSuccessPopup"));
            host.Command("click Close");
        }

        /// <summary>From the splash to the map, with the popups of the way in (the daily one among them) closed.</summary>
        public static void ToMap(GameHost host)
        {
            host.Command("click PlayNow");
            // Waits for the map state and its first quest icon. The two-second wait lets the entry
            // popups, including the daily one, open so CloseAll can shut them.
            Play.Until(() => StateMachine.State is MapState && UnityEngine.Object.FindObjectOfType<QuestIcon>() != null);
            host.Command("wait 2");
            Play.CloseAll(host);
        }

        /// <summary>On the map, connected, with two more people to invite (five): their invite popup opened and its list in.</summary>
        public static GameHost InvitingFive()
        {
            var host = Play.Boot();
            Invitable("Ivy Brookes", "Oli Ferndale");
            Score(0, 700f, 5);
            Connect(host);
            ToMap(host);
            host.Command("click OpenInvites");
            // The popup fills its list asynchronously. A shortened name of one of the added people
            // shows that the list is in.
            Play.Until(() => host.TextsShown().Contains("Oli F."));
            return host;
        }

        /// <summary>Taps a quest node of the map.
        public static void Tap(int quest)
        {
            // Nodes are ordered by z as in the marker test, so index 0 is the first quest along
            // the map. ElementAt throws if there are fewer nodes.
            QuestIcon node = UnityEngine.Object.FindObjectsOfType<QuestIcon>().OrderBy(q => q.transform.position.z).ElementAt(quest);
            EngineLoop.Tap(node.gameObject);
            // Runs a second so the quest popup can open before the caller clicks in it.
            EngineLoop.Run(1f);
        }

        #endregion

        #region Reading

        public static Dictionary<string, object> User(string username)
        {
            // Returns null when no user has that username, so callers indexing the result fail on
            // an unknown name.
            return ParseStore.Objects("_User").FirstOrDefault(r => r.ContainsKey("username") && (string)r["username"] == username);
        }

        /// <summary>A server user's scores of map 0.</summary>
        public static List<List<double>> Scores(Dictionary<string, object> user)
        {
            // Follow dereferences the game state pointer. Map 0's list of quests is then converted
            // to doubles, since stored numbers are not all of one numeric type.
            var maps = (List<object>)ParseStore.Follow(user["gameState"])["scores"];
            return ((List<object>)maps[0]).Select(q => ((List<object>)q).Select(Convert.ToDouble).ToList()).ToList();
        }

        /// <summary>The messages waiting on the server for a friend, oldest first.</summary>
        public static List<Message> Inbox(string id)
        {
            // First throws if no user has that Facebook id. A user without a messages field has an
            // empty inbox.
            Dictionary<string, object> user = ParseStore.Objects("_User").First(r => r.ContainsKey("socialNetworkId") && (string)r["socialNetworkId"] == id);
            Dictionary<string, object> box = user.ContainsKey("messages") ? ParseStore.Follow(user["messages"]) : null;
            return box == null ? new List<Message>() :
                ((List<object>)box["bytes"]).Select(b => FileIO.Deserialize<Message>(Encoding.UTF8.GetString((byte[])b))).ToList();
        }

        /// <summary>Position, name and score of each row of the open leaderboard.</summary>
        public static string[] Rows()
        {
            // Texts of every leaderboard row are flattened, and empty labels are dropped. Each row
            // then contributes position, name and score.
            return UnityEngine.Object.FindObjectsOfType<MiniScoreControl>().SelectMany(r => r.GetComponentsInChildren<Text>())
                .Where(t => t.text != "").Select(t => t.text).ToArray();
        }

        /// <summary>The open leaderboard's row of a friend.</summary>
        public static MiniScoreControl Row(string id)
        {
            // Single throws if the friend has no row or more than one row in the open leaderboard.
            return UnityEngine.Object.FindObjectsOfType<MiniScoreControl>().Single(r => r.Data.person.Id == id);
        }

        public static bool Crowned(QuestIcon quest)
        {
            // Inactive children are included in the search, so a crown that exists but is switched
            // off is found and reads as not crowned.
            return quest.GetComponentsInChildren<Transform>(true).Any(t => t.name == "Crown" && t.gameObject.activeSelf);
        }

        /// <summary>The analytics names of the achievements earned so far.</summary>
        public static List<string> Achieved()
        {
            // Substring(26) strips the "Design:Achievement Earned:" prefix, which is 26 characters
            // long, leaving the achievement's name.
            return GA.GameAnalyticsLog.Events.Where(e => e.StartsWith("Design:Achievement Earned:")).Select(e => e.Substring(26)).ToList();
        }

        #endregion
    }
}
