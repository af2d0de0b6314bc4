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
