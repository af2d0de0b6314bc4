/*
 * Tests of the world map, the quest popup and finishing the game, each run in a fresh game that is
 * booted, given progress through MapPlay and walked to the map. MapPlay writes stars and scores
 * through GameStateController as a won puzzle would. It waits on scenes through both the loaded
 * scene name and the state machine, and reads back the saved user, the quest nodes in order and
 * what the game logs. World positions are compared exactly, so any change to the map's layout
 * shows up here. Every test ends by requiring no engine loop errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world map (J12), the quest popup (J13) and finishing everything (J44).
    /// Quest nodes are tapped as "Node(Clone)" (the host taps the first; a test taps the one it means).
    /// </summary>
    public class MapTests
    {
        [Fact]
        public void PlayNowOpensTheMapWithItsQuestsAndTheAvatarAtTheProgress()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Quest 0 gets two puzzles scored, with 3 and 2 stars, which leaves quest 0 open
                // and the next quest still locked.
                MapPlay.Score(0, 3, 2);
                MapPlay.ToMap(host);

                Assert.Equal("Map", EngineLoop.SceneName);
                // Nodes come sorted by z: nodes[0] and nodes[1] are map 0's quests, and nodes[2]
                // is map 1's first quest at z 36.
                QuestIcon[] nodes = MapPlay.Nodes();
                Assert.Equal(3, nodes.Length);
                Assert.Equal(new Vector3(-1f, 0f, 6f), nodes[0].transform.position);
                Assert.Equal(new Vector3(1f, 0f, 12f), nodes[1].transform.position);
                Assert.Equal(new Vector3(-1f, 0f, 36f), nodes[2].transform.position);
                // Map 0's roadblock stands between the maps; the last map's lies past the last level.
                Assert.Equal(new[] { new Vector3(0f, 0f, 20f) }, UnityEngine.Object.FindObjectsOfType<RoadBlockIcon>().Select(r => r.transform.position));
                // The avatar stands at the current quest, node 0, shifted 0.3 along z, and the
                // pulse marks that same node.
                Assert.Equal(new Vector3(-1f, 0f, 6.3f), GameObject.Find("FriendMarker(Clone)").transform.position);
                Assert.Equal(nodes[0].transform.position, GameObject.Find("NodePulse(Clone)").transform.position);

                // Tapping the second quest before the first is finished gives the locked message
                // instead of the quest popup.
                MapPlay.Tap(nodes[1]);
                Assert.Equal(new[] { "GenericTextPopup" }, host.OpenPopups());
                Assert.Contains("MAP_Locked", host.TextsShown());
                host.Command("click Close");
                host.Command("tap Node(Clone)");
                Assert.Equal(new[] { "QuestPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheQuestPopupShowsThePuzzlesAndPlaysTheChosenOneInOrder()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // One puzzle scored with two stars, so the popup picks puzzle 1, the first not yet
                // played.
                MapPlay.Score(0, 2);
                MapPlay.ToMap(host);
                host.Command("tap Node(Clone)");

                var texts = host.TextsShown();
                // Only the texts holding an x are the puzzle sizes, listed in puzzle order: two
                // 4x4 puzzles, then three 5x5.
                Assert.Equal(new[] { "4x4", "4x4", "5x5", "5x5", "5x5" }, texts.Where(t => t.Contains("x")).ToArray());
                Assert.Contains("Not Completed", texts); // the first puzzle not played is chosen
                Transform popup = UnityEngine.Object.FindObjectOfType<QuestPopupControl>().transform;
                // Lit gives 1 per lit star, so puzzle 0's two stars read 1, 1, 0, and the unplayed
                // puzzle 1 reads all zeros.
                Assert.Equal(new[] { 1f, 1f, 0f }, MapPlay.Lit(popup.Find("Puzzles/P0/Stars").GetComponent<StarControl>()));
                Assert.Equal(new[] { 0f, 0f, 0f }, MapPlay.Lit(popup.Find("Puzzles/P1/Stars").GetComponent<StarControl>()));

                host.Command("click StartPuzzle 0");
                // 100 is the score that MapPlay.ScoreOn saves for every puzzle it scores.
                Assert.Contains("Score: 100", host.TextsShown());
                host.Command("click StartPuzzle 2"); // the tutorial quest is played in order
                Assert.Contains("QUEST_DoPrev", host.TextsShown());
                Assert.Equal("can't press PlayLevel", host.Command("click PlayLevel")); // Play is disabled

                host.Command("click StartPuzzle 1");
                Assert.Contains("QUEST_Play", host.TextsShown());
                host.Command("click PlayLevel");
                MapPlay.Reach("Game");
                // LevelData here reads map 0, quest 0, puzzle 1, the same order ScoreOn uses when
                // it saves scores.
                Assert.Equal(new LevelData(0, 0, 1), ((GameState)StateMachine.State).LevelData);
                // the animals stand on the grid as their models face, unturned
                Assert.All(UnityEngine.Object.FindObjectsOfType<PathObject>(), p => Assert.Equal(Quaternion.identity, p.thisTransform.GetChild(0).localRotation));

                Assert.Equal("can't press Back", host.Command("click Back")); // under the lesson's popup
                host.Command("click Close");
                host.Command("click Back"); // leaving the puzzle reopens its quest
                // Leaving the puzzle changes scene, so the test waits for the map scene and the
                // reopened quest popup together.
                Play.Until(() => EngineLoop.SceneName == "Map" && host.OpenPopups().Contains("QuestPopup"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WithNoLivesPlayIsRefusedWithTheLifePopup()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 3);
                // Taking as many lives as the tracker holds leaves none, so the quest popup shows
                // the lives message and Play stays on the map.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(LifeTracker.Instance.Life));
                MapPlay.ToMap(host);
                host.Command("tap Node(Clone)");
                Assert.Contains("QUEST_Lives", host.TextsShown());

                host.Command("click PlayLevel");
                Assert.Equal("Map", EngineLoop.SceneName);
                Assert.Contains("LifePopup", host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AFinishedQuestGivesATokenIsSavedAndTheAvatarWalksOnAfterTheTotem()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Four puzzles of quest 0 are scored, so FinishQuest plays and wins the fifth, its
                // last.
                MapPlay.Score(0, 3, 3, 3, 3);
                MapPlay.ToMap(host);
                MapPlay.FinishQuest(host, MapPlay.Nodes()[0]);
                Assert.Contains("Quest Complete", host.TextsShown());
                // One spin token is held in memory and the same in the saved user, so the reward
                // reaches the disk when it is given.
                Assert.Equal(1, GameStateController.GameState.SpinTokens);
                Assert.Equal(1, MapPlay.Saved().GameState.SpinTokens);

                host.Command("click Close");
                MapPlay.Reach("Totem");
                host.Command("back"); // with the quest's spin left, Continue is hidden
                // The map scene is loaded again, so the test waits for the avatar to exist before
                // reading its position.
                Play.Until(() => GameObject.Find("FriendMarker(Clone)") != null);
                Transform avatar = GameObject.Find("FriendMarker(Clone)").transform;
                Assert.True(avatar.position.z < 7f, "the walk starts at the finished quest");
                host.Command("wait 3");
                Assert.Equal(new Vector3(1f, 0.3f, 12f), avatar.position); // at the new quest, hovering
                MapPlay.Tap(MapPlay.Nodes()[1]);
                Assert.Equal(new[] { "QuestPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FinishingTheLastQuestSaysEverythingIsFinished()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Both quests of map 0 are fully scored and its roadblock counted as done. Four
                // puzzles of map 1's first quest are scored, so finishing nodes[2] finishes
                // everything.
                MapPlay.Score(0, 3, 3, 3, 3, 3);
                MapPlay.Score(1, 3, 3, 3, 3, 3);
                EngineLoop.Invoke(() => GameStateController.GameState.RoadblocksCompleted = 1);
                MapPlay.ScoreOn(1, 0, 3, 3, 3, 3);
                MapPlay.ToMap(host);
                MapPlay.FinishQuest(host, MapPlay.Nodes()[2]);
                host.Command("click Close");
                MapPlay.Reach("Totem");
                host.Command("back"); // with the quest's spin left, Continue is hidden
                MapPlay.Reach("Map");
                Play.Until(() => host.OpenPopups().Contains("FinishedAllPopup"));
                // The avatar stops at the last quest, its z of 36 plus the usual 0.3.
                Assert.Equal(new Vector3(-1f, 0f, 36.3f), GameObject.Find("FriendMarker(Clone)").transform.position);

                // Logged catches the console output of the click, where the engine reports the
                // page it opens; the click must also close the popup.
                Assert.Contains("Application.OpenURL: https://www.facebook.com/ExampleGameStudio", MapPlay.Logged(() => host.Command("click FacebookPage")));
                Assert.DoesNotContain("FinishedAllPopup", host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void HelpStoredPastThreeUnlocksTheRoadblockAsTheMapLoads()
        {
            Fresh.Run(() =>
            {
                // a stage won and three friends' help, kept from another device
                var host = Play.Boot();
                // The roadblock's list holds one "Quest" entry for a won stage and three friends'
                // ids. The map settles this as it loads: the roadblock goes, the list empties and
                // progress unlocks map 1's first puzzle.
                MapPlay.Score(0, 3, 3, 3, 3, 3);
                MapPlay.Score(1, 3, 3, 3, 3, 3);
                EngineLoop.Invoke(() => GameStateController.GameState.RbFriendIDs = new List<string> { "Quest", Friends.Sam, Friends.Kit, Friends.Jo });
                MapPlay.ToMap(host);

                Play.Until(() => UnityEngine.Object.FindObjectOfType<RoadBlockIcon>() == null);
                Assert.Equal(1, GameStateController.GameState.RoadblocksCompleted);
                Assert.Empty(GameStateController.GameState.RbFriendIDs);
                // UnlockedProgress (1, 0, 0) means map 1, quest 0, puzzle 0, in LevelData's map,
                // quest, puzzle order.
                Assert.Equal(new LevelData(1, 0, 0), StorageMediator.UnlockedProgress);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void HelpAcceptedPastThreeUnderAPopupUnlocksTheRoadblockOnce()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                foreach (string friend in Friends.All) Friends.Plays(friend, 5);
                MapPlay.Score(0, 3, 3, 3, 3, 3);
                MapPlay.Score(1, 3, 3, 3, 3, 3);
                Friends.Connect(host);
                // Three friends send unlock requests, which wait in the messages until accepted.
                foreach (string friend in new[] { Friends.Sam, Friends.Kit, Friends.Jo }) Friends.Sends(friend, "Unlock");
                Friends.ToMap(host);
                // two of the roadblock's stages won since the help came in, as a won stage records them
                EngineLoop.Invoke(() =>
                {
                    GameStateController.UpdateFriendIDs("Quest");
                    GameStateController.UpdateFriendIDs("Quest");
                });

                host.Command("click OpenMessages");
                host.Command("click AcceptAll"); // the help reaches three, four and five under the popup
                // While the messages popup stays open the roadblock stays on the map, even with
                // the help already past three.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<RoadBlockIcon>());
                host.Command("click Okay");
                Play.Until(() => UnityEngine.Object.FindObjectOfType<RoadBlockIcon>() == null);
                host.Command("wait 3");
                // Five entries, two won stages and three friends, still complete exactly one
                // roadblock.
                Assert.Equal(1, GameStateController.GameState.RoadblocksCompleted);
                Assert.Equal(new LevelData(1, 0, 0), StorageMediator.UnlockedProgress);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ADragScrollsTheMapOnToTheNextMap()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 1);
                MapPlay.ToMap(host);
                Transform camera = Camera.main.transform;
                float start = camera.position.z;
                Vector3 next = MapPlay.Nodes()[2].transform.position; // map 1's quest, beyond the top of the screen
                // The quest starts above the screen's top edge, so only the drag can bring it into
                // view.
                Assert.True(EngineLoop.WorldToScreenPoint(Camera.main, next).y > Screen.height);

                // The finger moves from near the bottom of the screen to near the top, which must
                // push the camera forward along z by more than 10 units.
                host.Command("drag 540,1800 540,1000 540,200");
                Assert.True(camera.position.z > start + 10f);
                Assert.InRange(EngineLoop.WorldToScreenPoint(Camera.main, next).y, 0f, Screen.height);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheMapsButtonsOpenWhatTheyName()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 1);
                MapPlay.ToMap(host);
                // Each pair is a MapControl handler and the popup it must open; "back" must close
                // that popup before the next pair is tried.
                foreach (var (handler, popup) in new[] { ("BackToMenu", "MenuPopup"), ("OpenOptions", "MenuPopup"), ("BuyMoreLives", "LifePopup"),
                    ("OpenStore", "StorePopup"), ("OpenBoosterStore", "StorePopup"), ("OpenInvites", "ConnectHelpPopup"), ("OpenSendLives", "ConnectHelpPopup"),
                    ("OpenMessages", "MessagesPopup") })
                {
                    Assert.Equal("clicked MapControl." + handler, host.Command("click " + handler));
                    Assert.Equal(popup, host.OpenPopups().FirstOrDefault());
                    host.Command("back");
                    Assert.Empty(host.OpenPopups());
                }
                // The bestiary and the totem open scenes, not popups, so each is reached and then
                // left with back to return to the map.
                host.Command("click OpenBestiary");
                MapPlay.Reach("Bestiary");
                host.Command("back");
                MapPlay.Reach("Map");
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                host.Command("back");
                MapPlay.Reach("Map");
                // Back pressed on the map itself leaves to the splash state.
                host.Command("back");
                Play.Until(() => StateMachine.State is SplashState);
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }

    /// <summary>What the map's tests share: progress saved as the game saves it, the way in, taps and reading back.</summary>
    internal static class MapPlay
    {
        /// <summary>Saves a score and the given stars for each puzzle of a quest, in order, as a won puzzle does.</summary>
        public static void Score(int quest, params int[] stars)
        {
            // Scores quests on map 0 only; ScoreOn takes the map as well.
            ScoreOn(0, quest, stars);
        }

        public static void ScoreOn(int map, int quest, params int[] stars)
        {
            EngineLoop.Invoke(() =>
            {
                // Each puzzle index gets its stars and a score of 100 inside one engine-loop call,
                // as a won puzzle would record them.
                for (int i = 0; i < stars.Length; i++)
                {
                    GameStateController.UpdateUserStarCount(map, quest, i, stars[i]);
                    GameStateController.UpdateUserScore(new LevelData(map, quest, i), 100f);
                }
            });
        }

        /// <summary>From the splash to the map, its world built.</summary>
        public static void ToMap(GameHost host)
        {
            // After the map scene loads, the avatar must appear and any bestiary unlock popup must
            // close before taps reach the map.
            host.Command("click PlayNow");
            Reach("Map");
            Play.Until(() => GameObject.Find("FriendMarker(Clone)") != null);
            Play.Until(() => !host.OpenPopups().Contains("BestiaryUnlockPopup"));
        }

        /// <summary>Until the scene is loaded and the screen no longer fades.</summary>
        public static void Reach(string scene)
        {
            // The check holds only when the loaded scene and the UiState's target scene are both
            // the one asked for and no fade is running.
            Func<bool> shown = () => EngineLoop.SceneName == scene && StateMachine.State is UiState state && state.SceneToLoad == scene && !FadeManager.IsFadeActive;
            Play.Until(shown);
            EngineLoop.Run(0.5f); // the loading screen lifts after the scene is in
            Play.Until(shown);
        }

        /// <summary>Plays the quest's next puzzle, its last, and wins it (the debug win), up to the quest complete popup.</summary>
        public static void FinishQuest(GameHost host, QuestIcon node)
        {
            Tap(node);
            host.Command("click PlayLevel");
            Reach("Game");
            if (host.OpenPopups().Count > 0)
            {
                host.Command("click Close"); // the lesson's popup lies over the puzzle
            }
            host.Command("click DebugWin");
            // A win can open several popups in turn; each one is closed, the win popup through
            // ExitGame, until the quest complete popup shows.
            while (!host.OpenPopups().Contains("QuestCompletePopup"))
            {
                Play.Until(() => host.OpenPopups().Count > 0);
                host.Command(host.OpenPopups()[0] == "WinPopup" ? "click ExitGame" : "click Close");
            }
        }

        /// <summary>The quest nodes on the map, in quest order.</summary>
        public static QuestIcon[] Nodes()
        {
            // Ordering by z gives quest order because later quests lie further along z, as the
            // positions checked in the map tests show.
            return UnityEngine.Object.FindObjectsOfType<QuestIcon>().OrderBy(n => n.transform.position.z).ToArray();
        }

        /// <summary>A finger on a world object, as the host's tap gives it.</summary>
        public static void Tap(Component target)
        {
            EngineLoop.Tap(target.gameObject);
            // One second of engine time lets the tap be handled before the caller looks for
            // popups.
            EngineLoop.Run(1f);
        }

        public static float[] Lit(StarControl stars)
        {
            return stars.GetComponentsInChildren<Image>().Select(i => i.color.a * i.color.r).ToArray(); // lit: white; unlit: clear or black
        }

        /// <summary>The player as saved on the device.</summary>
        public static ParseModule.LocalData.User Saved()
        {
            // Reads the bytes saved under "LocalUser" and deserializes them the same way the lives
            // tests do to check the saved user.
            return FileIO.Deserialize<ParseModule.LocalData.User>(FileIO.ReadFromDisk<byte[]>("LocalUser"), true);
        }

        /// <summary>What the game logs while the action runs.</summary>
        public static string Logged(Action action)
        {
            // Console output goes to a StringWriter with the engine's logs switched on. The
            // finally restores both even when the action throws, so later output and tests are
            // unaffected.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            EngineLoop.ShowLogs = true;
            try
            {
                action();
            }
            finally
            {
                EngineLoop.ShowLogs = false;
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}
