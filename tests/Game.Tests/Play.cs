using System;
using Host;
using UnityEngine;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What most tests start with: the game booted by the host, as a player starts it.
    /// </summary>
    public static class Play
    {
        /// <summary>Boots the game and lets it run until the splash is shown.</summary>
        public static GameHost Boot()
        {
            EngineLoop.ShowLogs = false;
            var host = new GameHost();
            host.Boot(seconds: 0.1f);
            Until(() => StateMachine.State is SplashState && UnityEngine.Object.FindObjectOfType<UserInterface.SplashControl>() != null);
            return host;
        }

        /// <summary>Closes the open popups, top-most first; fails on one a finger can't close.</summary>
        public static void CloseAll(GameHost host)
        {
            while (host.OpenPopups().Count > 0)
            {
                Assert.StartsWith("clicked", host.Command("click Close"));
            }
        }

        /// <summary>Runs frames until the condition holds; fails after <paramref name="seconds"/> of game time.</summary>
        public static void Until(Func<bool> condition, float seconds = 30f)
        {
            for (float waited = 0f; !condition(); waited += EngineLoop.FrameTime)
            {
                Assert.True(waited < seconds, "timed out waiting");
                EngineLoop.Frame();
            }
        }
    }
}
