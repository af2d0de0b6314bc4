using System.Linq;
using Host;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootFadesThroughFirstLoadToTheSplash()
        {
            Fresh.Run(() =>
            {
                var host = new GameHost();
                host.Boot(seconds: 0.1f);
                Play.Until(() => StateMachine.State is FirstLoadState, 3f);
                Assert.NotNull(GameObject.Find("FirstLoadUi(Clone)"));

                Play.Until(() => Object.FindObjectOfType<SplashControl>() != null, 10f);
                Assert.IsType<SplashState>(StateMachine.State);
                Assert.Null(GameObject.Find("FirstLoadUi(Clone)"));
                Assert.NotNull(Object.FindObjectOfType<SplashControl>());
                Assert.Equal("Menu", EngineLoop.SceneName);
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
