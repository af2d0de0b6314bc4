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
                for (int frame = 0; frame < 90 && !(StateMachine.State is FirstLoadState); frame++)
                {
                    EngineLoop.Frame();
                }
                Assert.IsType<FirstLoadState>(StateMachine.State);
                Assert.NotNull(GameObject.Find("FirstLoadUi(Clone)"));

                EngineLoop.Run(5f);
                Assert.IsType<SplashState>(StateMachine.State);
                Assert.Null(GameObject.Find("FirstLoadUi(Clone)"));
                Assert.NotNull(Object.FindObjectOfType<SplashControl>());
                Assert.Equal("Menu", EngineLoop.SceneName);
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
