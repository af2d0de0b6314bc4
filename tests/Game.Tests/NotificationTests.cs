using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Push and local notifications (J86): Pushwoosh at the start; NotificationManager's goblin-gate and lives notifications.
    /// </summary>
    public class NotificationTests
    {
        [Fact]
        public void PushIsRegisteredAtTheStartAndStays()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                PushNotificationsAndroid push = Object.FindObjectOfType<PushNotificationsAndroid>();
                Assert.NotNull(push);
                Assert.NotNull(push.GetComponent<PushwooshInitialiser>());
                Assert.Equal("Menu", EngineLoop.SceneName);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheGoblinGateNotificationIsSetAndCancelledFromTheRoadblockStages()
        {
            Fresh.Run(() =>
            {
                // A player with map 0's quests done wins the roadblock's first stage; the map then shows the stages.
                GameHost host = Play.Boot();
                PuzzleTests.Played(10);
                PuzzleTests.Load(0, -1, 0);
                host.Command("click Close");
                PuzzleTests.Solve(host);
                Play.Until(() => host.OpenPopups().Contains("RoadblockWinPopup"));
                EngineLoop.Run(1f);
                host.Command("click CallCallback");
                Play.Until(() => host.OpenPopups().Contains("RoadblockLevelsPopup"));
                EngineLoop.Run(1f);

                host.Command("click SetNotification"); // the gate's notification toggle
                Assert.Equal(new[] { "Goblin" }, Scheduled());
                host.Command("click SetNotification");
                Assert.Empty(Scheduled());
                Assert.Equal(2, PlayerPrefs.GetInt("PPNotifiTimeStatus"));

                host.Command("click SetNotification");
                host.Command("click PlayPuzzle");
                Assert.Empty(Scheduled());
                Assert.Equal(0, PlayerPrefs.GetInt("PPNotifiTimeStatus"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        /// <summary>The kinds of the notifications scheduled with the device and not cancelled.</summary>
        public static List<string> Scheduled()
        {
            var list = (IList)typeof(NotificationManager).GetField("_scheduled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return list.Cast<object>().Select(n => (string)n.GetType().GetField("kind").GetValue(n)).ToList();
        }
    }
}
