/*
 * End-to-end tests boot a GameHost and follow the game from first load through the splash into
 * story, puzzle and map. Each test body runs inside Fresh.Run. Play moves forward through host
 * commands such as "click", "back" and "wait", or through Play.Until with a condition. Each step
 * is checked against StateMachine.State, EngineLoop.SceneName, GameObjects found by name or type,
 * and the exact ordered list from host.OpenPopups. Most tests also require EngineLoop.Errors to be
 * empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;
using Object = UnityEngine.Object;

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
                // The boot is kept short and the test then waits for FirstLoadState itself, so
                // FirstLoadUi can be found before the splash replaces it.
                host.Boot(seconds: 0.1f);
                Play.Until(() => StateMachine.State is FirstLoadState, 3f);
                Assert.NotNull(GameObject.Find("FirstLoadUi(Clone)"));

                // The splash counts as reached only once a SplashControl exists; by then the
                // first-load UI must be gone and the scene must be "Menu".
                Play.Until(() => Object.FindObjectOfType<SplashControl>() != null, 10f);
                Assert.IsType<SplashState>(StateMachine.State);
                Assert.Null(GameObject.Find("FirstLoadUi(Clone)"));
                Assert.NotNull(Object.FindObjectOfType<SplashControl>());
                Assert.Equal("Menu", EngineLoop.SceneName);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FirstLoadRegistersTheNewPlayerAndPricesTheShop()
        {
            Fresh.Run(() =>
            {
                // Play.Boot returns the host, which this test does not need. The asserts read what
                // boot left behind: a reachable server, exactly one _User object in ParseStore,
                // and a logged-in user linked with the game service.
                Play.Boot();

                Assert.True(Reachability.IsServerReachable);
                Assert.True(Reachability.SuccessChecks > 0);
                Assert.Single(Parse.ParseStore.Objects("_User"));
                Assert.False(UserController.IsOfflineUser());
                Assert.True(UserController.IsUserLoggedIn());
                Assert.True(UserController.IsLinkedWithGameService());
                // Only products priced in fiat currency are checked for a "$" prefix; products in
                // other currencies are filtered out first.
                var packs = ProductList.AcornStoreProducts.Where(p => p.currency == Purchasing.Currency.Fiat).ToList();
                Assert.NotEmpty(packs);
                Assert.All(packs, p => Assert.StartsWith("$", p.price));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ANewerVersionOnTheServerHoldsTheFirstLoadAtTheUpdatePopup()
        {
            Fresh.Run(() =>
            {
                // The server config is set before boot to an Android version the test treats as
                // newer. A ten-second boot then stays in FirstLoadState with only OldVersionPopup
                // open.
                Parse.ParseStore.Config["androidBinaryVersion"] = "1.0.1";
                var host = new GameHost();
                host.Boot(seconds: 10f);
                Assert.IsType<FirstLoadState>(StateMachine.State);
                Assert.Equal(new[] { "OldVersionPopup" }, host.OpenPopups());

                // Console.Out is swapped for a StringWriter only around the back command and
                // restored before asserting, so only that command's output is searched.
                TextWriter console = Console.Out;
                var log = new StringWriter();
                Console.SetOut(log);
                // Logs are switched on before the command so its Application.OpenURL line can
                // reach the captured writer.
                EngineLoop.ShowLogs = true;
                host.Command("back");
                Console.SetOut(console);
                Assert.Contains("Application.OpenURL: " + ConfigController.Config.StoreUrl, log.ToString());
                // Back opens the store URL but does not close the update popup.
                Assert.Equal(new[] { "OldVersionPopup" }, host.OpenPopups());
            });
        }

        [Fact]
        public void ChangingStateShowsTheLoadingScreenWithATip()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("wait 2");
                // SettleTime is zeroed before the click, so the test waits for the FadeOverlay
                // with its LeafFade on its own instead of through the command.
                host.SettleTime = 0f;
                host.Command("click PlayNow");

                Play.Until(() => GameObject.Find("FadeOverlay") != null && GameObject.Find("FadeOverlay").GetComponent<LeafFade>() != null);
                GameObject fade = GameObject.Find("FadeOverlay");
                Assert.Equal("Foreground", fade.transform.parent.name);
                // The tip text must be exactly LTIP_ followed by digits. "LTIP_16" passes and
                // "LTIP_17" fails. A failed match short-circuits the && before int.Parse runs.
                Match tip = Regex.Match(fade.GetComponentInChildren<UnityEngine.UI.Text>().text, "^LTIP_([0-9]+)$");
                Assert.True(tip.Success && int.Parse(tip.Groups[1].Value) < 17);

                Play.Until(() => Object.FindObjectOfType<StoryControl>() != null);
                Assert.IsType<StoryState>(StateMachine.State);
                Assert.Equal("Story", EngineLoop.SceneName);
                Assert.Null(GameObject.Find("SplashUi(Clone)"));
                // The story UI is parented under Panel, and the overlay must disappear within the
                // later wait.
                Assert.Equal("Panel", GameObject.Find("StoryUi(Clone)").transform.parent.name);
                Play.Until(() => GameObject.Find("FadeOverlay") == null, 3f);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void PopupsOpenOneAtATimeAboveTheScreen()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click ConnectHelp");
                Assert.Equal("can't press ConnectHelp", host.Command("click ConnectHelp")); // the popup lies over the splash
                EngineLoop.Invoke(() => PopupMachine.Spawn(new ConnectHelpPopup("LND_Help"))); // a second, queued
                // Two popups were requested but only the first is open; the second waits in the
                // queue.
                Assert.Equal(new[] { "ConnectHelpPopup" }, host.OpenPopups());
                Assert.Contains("LND_Help", host.TextsShown());
                Assert.Equal("Popup", GameObject.Find("ConnectHelpPopup(Clone)").transform.parent.name);
                Assert.Equal("Panel", GameObject.Find("SplashUi(Clone)").transform.parent.name);

                // The first back closes the open popup and the queued one takes its place, so the
                // list still shows one ConnectHelpPopup; the second back empties it.
                host.Command("back");
                Assert.Equal(new[] { "ConnectHelpPopup" }, host.OpenPopups());
                host.Command("back");
                Assert.Empty(host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AConcurrentPopupOpensAtOnceWhileQueuedOnesWait()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click ConnectHelp");
                EngineLoop.Invoke(() => PopupMachine.Spawn(new MenuPopup(), false)); // queued
                Assert.Equal(new[] { "ConnectHelpPopup" }, host.OpenPopups());

                host.SettleTime = 0f;
                // Connect opens FacebookConnectPopup at once, listed before the ConnectHelpPopup
                // it lies over. The queued MenuPopup stays back until it becomes the only open
                // popup.
                host.Command("click Connect");
                Assert.Equal(new[] { "FacebookConnectPopup", "ConnectHelpPopup" }, host.OpenPopups());
                Play.Until(() => host.OpenPopups().SequenceEqual(new[] { "MenuPopup" }), 5f);

                // With settling restored, closing leaves only FacebookSuccessPopup open.
                host.SettleTime = 1f;
                host.Command("wait 1");
                host.Command("click Close");
                Assert.Equal(new[] { "FacebookSuccessPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void BackOnTheSplashAsksBeforeQuitting()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("back");
                Assert.Empty(host.OpenPopups()); // still fading in: the screen ignores the key

                // Once the fade-in is over, back asks for confirmation. A second back dismisses
                // the popup without requesting quit.
                host.Command("back");
                Assert.Equal(new[] { "AppExitConfirmationPopup" }, host.OpenPopups());
                host.Command("back");
                Assert.Empty(host.OpenPopups());
                Assert.False(EngineLoop.QuitRequested);

                // The popup is reopened and confirmed this time, which requests quit and leaves no
                // popup behind.
                host.Command("back");
                host.Command("click ConfirmQuit");
                Assert.True(EngineLoop.QuitRequested);
                Assert.Empty(host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FirstPlayTellsTheStoryThenStartsTheFirstPuzzle()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("wait 2");
                Assert.IsType<StoryState>(StateMachine.State);
                // The analytics event string must match exactly, including its colon-separated
                // parts.
                Assert.Contains("Design:First Play:Story Started", GA.GameAnalyticsLog.Events);
                Assert.Equal(new[] { "IntroExitPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);

                // Leaving the intro starts puzzle 0,0,0 in the "Game" scene.
                host.Command("click TreeExit");
                Play.Until(() => StateMachine.State is GameState);
                Assert.Equal(new LevelData(0, 0, 0), ((GameState)StateMachine.State).LevelData);
                Assert.Equal("Game", EngineLoop.SceneName);
            });
        }

        [Fact]
        public void TheStoryEndsOnceAndBackLeavesItForTheFirstPuzzle()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("wait 2");
                // Skip is pressed twice, but only one IntroExitPopup may be open afterwards.
                host.Command("click Skip");
                host.Command("click Skip");
                Assert.Equal(new[] { "IntroExitPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);

                // Back on the exit popup leaves the story the same way TreeExit does.
                host.Command("back");
                Play.Until(() => StateMachine.State is GameState);
                Assert.Equal(new LevelData(0, 0, 0), ((GameState)StateMachine.State).LevelData);
            });
        }

        [Fact]
        public void PlayNowAfterAWonPuzzleGoesToTheMap()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Recording a score of 100 for puzzle 0,0,0 before pressing PlayNow sends play to
                // the map instead of the story.
                GameStateController.UpdateUserScore(new LevelData(0, 0, 0), 100f);
                host.Command("click PlayNow");
                Play.Until(() => StateMachine.State is MapState);
                Assert.Equal("Map", EngineLoop.SceneName);
            });
        }
    }
}
