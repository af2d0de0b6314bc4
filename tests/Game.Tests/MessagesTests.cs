/*
 * Drives the friends' message inbox end to end. Each test boots the game, seeds the friends'
 * progress and scores, connects the player and has friends send messages. It then goes to the map
 * and checks the badge count, the texts the inbox shows, and what accepting or applying does to
 * lives, hints, friends' inboxes and the roadblock. Badge reads the count from the Text under the
 * map's MessageIconListener. The second test reuses one device across two runs, so what the first
 * run saves is read back in the second.
 */
using System.Linq;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The inbox of gifts and requests from friends (J64) and a friend's challenge played (J67): friends' games
    /// send through the server's sendMessage; the map polls it and shows the count on the messages badge.
    /// </summary>
    public class MessagesTests
    {
        /// <summary>The number on the map's messages badge.</summary>
        static string Badge()
        {
            // Reads the first Text found under the listener, so it relies on the badge number
            // being that Text.
            return Object.FindObjectOfType<MessageIconListener>().GetComponentInChildren<Text>().text;
        }

        [Fact]
        public void PollingShowsTheBadgeAndTheInboxAppliesEachKind()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                Friends.Score(0, 700f, 5);
                Friends.Connect(host);
                Friends.ToMap(host);
                Assert.Equal("0", Badge());
                // Taking one life first leaves room for the received life; after accepting, the
                // count is expected back at 5.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(1));
                // Kept so the support message can be checked to add exactly three hints.
                int hints = GameStateController.GameState.Hints;

                // Eight messages are sent but the badge expects seven, since the Unlock sent away
                // from a roadblock is dropped.
                Friends.Sends(Friends.Sam, "Life");
                Friends.Sends(Friends.Kit, "LifeRequest");
                Friends.Sends(Friends.Jo, "Moves");
                Friends.Sends(Friends.Max, "UnlockRequest");
                Friends.Sends(Friends.Sam, "Challenge", FileIO.Serialize(new LevelData(0, 0, 1)));
                Friends.Sends("Support", "Support", "foresthome.virtual.hints.3");
                Friends.Sends("Support", "Support", "a.product.no.longer.sold");
                Friends.Sends(Friends.Kit, "Unlock"); // not on a roadblock: dropped
                host.Command("wait 180");              // the next poll
                Assert.Equal("7", Badge());

                host.Command("click OpenMessages");
                var texts = host.TextsShown();
                // Each kind shows its own title, and the dropped Unlock shows none.
                foreach (string title in new[] { "MSGS_LifeGot", "MSGS_LifeGive", "Moves Recieved", "MSGS_UnlockReq", "MSGS_Challenge", "MSGS_SupportSubtext", "MSGS_SupportError" })
                    Assert.Contains(title, texts);
                Assert.DoesNotContain("MSGS_Unlock", texts);

                // AcceptAll applies every entry. The gift restores a life and the support product
                // adds hints. Each request sends the matching reply to the friend who asked: a
                // Life for the life request and an Unlock for the unlock request.
                host.Command("click AcceptAll");
                Assert.Equal(5, LifeTracker.Instance.Life);
                Assert.Equal(hints + 3, GameStateController.GameState.Hints);
                Assert.Equal(new[] { "Life" }, Friends.Inbox(Friends.Kit).Select(m => m.type));
                Assert.Equal(new[] { "Unlock" }, Friends.Inbox(Friends.Max).Select(m => m.type));
                // Nothing is left on the conduit once all are accepted; the badge only reads zero
                // after the inbox is closed.
                Assert.Equal(0, SocialConduit.MessageCount);
                host.Command("click Okay");
                Assert.Equal("0", Badge());
                Assert.IsType<MapState>(StateMachine.State); // accepting all does not start the challenge
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AMessageAppliedAloneGoesAndTheOthersAreKeptForTheNextStart()
        {
            // One device id for both runs, so the second start sees what the first one saved.
            string device = Fresh.Device();
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                Friends.Score(0, 700f, 5);
                Friends.Connect(host); // friends reach the player through its Facebook id
                Friends.Sends(Friends.Sam, "Life");
                Friends.Sends(Friends.Kit, "LifeRequest");
                Friends.ToMap(host);
                Assert.Equal("2", Badge());

                host.Command("click OpenMessages");
                host.Command("click Apply"); // the last: Kit asks for a life
                // Applying the life request answers it with a Life in that friend's inbox and
                // removes only that entry.
                Assert.Equal(new[] { "Life" }, Friends.Inbox(Friends.Kit).Select(m => m.type));
                host.Command("click Okay");
                Assert.Equal("1", Badge());
            });
            Fresh.Run(device, () =>
            {
                var host = Play.Boot();
                Friends.Connect(host);
                Friends.ToMap(host);
                // No messages are sent in this run; the one left is the life gift that was never
                // applied.
                Assert.Equal("1", Badge());
                host.Command("click OpenMessages");
                Assert.Contains("MSGS_LifeGot", host.TextsShown());
                Assert.DoesNotContain("MSGS_LifeGive", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void OnTheRoadblockOnlyTheThreeUnlocksNeededAreKept()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                Friends.Score(0, 700f, 5);
                Friends.Score(1, 700f, 5);
                Friends.Connect(host);
                // Every friend sends an Unlock while the player, with quests 0 and 1 scored,
                // stands at the roadblock.
                foreach (string friend in Friends.All) Friends.Sends(friend, "Unlock");
                Friends.ToMap(host);
                Assert.True(GameStateController.IsOnRoadblock());
                Assert.Equal("3", Badge());

                host.Command("click OpenMessages");
                host.Command("click AcceptAll");
                // The kept unlocks are recorded as the roadblock's friend ids, in this order.
                Assert.Equal(new[] { Friends.Sam, Friends.Kit, Friends.Jo }, GameStateController.GameState.RbFriendIDs);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AcceptingAChallengePlaysItsLevelAndTheWinPopupTellsWhoWon()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Seeds the challenger's scores and the player's own score on quest 1 before the
                // challenge arrives.
                Friends.Plays(Friends.Sam, 5, new[] { 600f, 600, 600, 600, 600 }, new[] { 300f });
                Friends.Score(0, 700f, 5);
                Friends.Score(1, 100f, 1);
                Friends.Connect(host);
                // The challenge carries a serialized LevelData, and applying it should load that
                // very level.
                Friends.Sends(Friends.Sam, "Challenge", FileIO.Serialize(new LevelData(0, 1, 0)));
                Friends.ToMap(host);

                host.Command("click OpenMessages");
                Assert.Contains("MSGS_ChallengeSubtext", host.TextsShown());
                host.Command("click Apply");
                Play.Until(() => Puzzle.Instance != null && EngineLoop.SceneName == "Game");
                // The loaded level equals the one sent and names the sender as its challenger.
                LevelData level = ((GameState)StateMachine.State).LevelData;
                Assert.Equal(new LevelData(0, 1, 0), level);
                Assert.Equal(Friends.Sam, level.challenger);

                host.Command("wait 2");
                // A debug win ends the puzzle without solving it, so the popup's challenge text
                // can be checked.
                host.Command("click DebugWin");
                Play.Until(() => host.OpenPopups().Contains("WinPopup"));
                host.Command("wait 1");
                Assert.Contains("CHALLENGE_Win", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
