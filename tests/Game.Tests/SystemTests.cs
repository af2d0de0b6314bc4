/*
 * System tests cover the jobs beneath every screen: offline start-up, the timed return from
 * offline mode, save on pause and return after a long absence, clearing popups, sound settings and
 * rotation. Server faults are injected before boot through ParseStore.Error or a ParseServer.json
 * file under Application.persistentDataPath. Elapsed time is faked by reading private DateTime
 * fields through reflection and moving them back. Results are read from found engine objects,
 * PlayerPrefs keys and the LocalUser file on disk. Each test ends by requiring EngineLoop.Errors
 * to be empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Parse;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The system jobs under every screen: connectivity, pause and resume, sound settings.
    /// </summary>
    public class SystemTests
    {
        [Fact]
        public void NoConnectionAtFirstLaunchPlaysOfflineAndSaysSo()
        {
            Fresh.Run(() =>
            {
                // The error code is set before boot so the first server contact fails.
                ParseStore.Error = 100;
                var host = Play.Boot();
                host.Command("wait 2");

                Assert.Equal(new[] { "GenericTextPopup" }, host.OpenPopups());
                Assert.Equal(new[] { "OFFLINE_Title", "OFFLINE_Body", "OFFLINE_Okay" }, host.TextsShown());
                // Reachability checks still ran even though the server counts as unreachable, so
                // both values are asserted. No _User is created.
                Assert.True(Reachability.SuccessChecks > 0);
                Assert.False(Reachability.IsServerReachable);
                Assert.Empty(ParseStore.Objects("_User"));

                // The offline notice is a single GenericTextPopup whose Close button leaves no
                // popup open.
                host.Command("click Close");
                Assert.Empty(host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheServersRequestLimitPlaysOfflineAndSaysSo()
        {
            Fresh.Run(() =>
            {
                // This fault comes from a file written before boot rather than from
                // ParseStore.Error. Unlike the plain no-connection case, the test requires
                // ForcedOfflineMode to be on and checks only the first open popup.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "ParseServer.json"), "{\"error\": 155}");
                var host = Play.Boot();
                host.Command("wait 2");

                Assert.Equal("GenericTextPopup", host.OpenPopups()[0]);
                Assert.Equal(new[] { "OFFLINE_Title", "OFFLINE_Body", "OFFLINE_Okay" }, host.TextsShown());
                Assert.True(Reachability.ForcedOfflineMode);
                Assert.Empty(ParseStore.Objects("_User"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void OfflineModeLastsFifteenMinutesThenTheServerIsUsedAgain()
        {
            Fresh.Run(() =>
            {
                ParseStore.Error = 100;
                Play.Boot();
                // The fault is cleared after boot, so any later failure to register comes from
                // offline mode alone.
                ParseStore.Error = 0;

                // A pause and a one-second run inside the offline window still create no _User.
                EngineLoop.SendApplicationPause(true);
                EngineLoop.Run(1f);
                Assert.Empty(ParseStore.Objects("_User"));

                // a quarter of an hour and a minute pass
                FieldInfo start = typeof(Reachability).GetField("_offlineModeStart", BindingFlags.NonPublic | BindingFlags.Static);
                // The private static start time must be a non-nullable DateTime for this cast. It
                // is moved back 16 minutes, one past the fifteen the test allows.
                start.SetValue(null, (DateTime)start.GetValue(null) - TimeSpan.FromMinutes(16));
                // A resume followed by a fresh pause lets the next run contact the server again.
                // It must then register exactly one user and leave forced offline mode.
                EngineLoop.SendApplicationPause(false);
                EngineLoop.SendApplicationPause(true);
                EngineLoop.Run(1f);
                Assert.Single(ParseStore.Objects("_User"));
                Assert.False(Reachability.ForcedOfflineMode);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void PauseSavesAndAnHourAwayReturnsToTheSplash()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click PlayNow");
                // The score is recorded after PlayNow, and the pause that follows must save it.
                GameStateController.UpdateUserScore(new LevelData(0, 0, 0), 100f);

                EngineLoop.SendApplicationPause(true);
                // The saved user is read straight from the "LocalUser" file; Scores[0][0][0] is
                // the entry for LevelData(0, 0, 0).
                ParseModule.LocalData.User saved = FileIO.Deserialize<ParseModule.LocalData.User>(FileIO.ReadFromDisk<byte[]>("LocalUser"), true);
                Assert.Equal(100f, saved.GameState.Scores[0][0][0]);

                // A short pause resumes in place, still in the story with its exit popup.
                EngineLoop.SendApplicationPause(false);
                host.Command("wait 2");
                Assert.IsType<StoryState>(StateMachine.State);
                Assert.Equal(new[] { "IntroExitPopup" }, host.OpenPopups());

                EngineLoop.SendApplicationPause(true);
                // an hour and a minute pass
                var focus = UnityEngine.Object.FindObjectOfType<FocusDetector>();
                FieldInfo lost = typeof(FocusDetector).GetField("_focusLost", BindingFlags.NonPublic | BindingFlags.Instance);
                // _focusLost is a nullable instance field. .Value succeeds only because the
                // preceding pause set it. Moving it back 61 minutes makes the resume count as more
                // than an hour away.
                lost.SetValue(focus, ((DateTime?)lost.GetValue(focus)).Value - TimeSpan.FromMinutes(61));
                EngineLoop.SendApplicationPause(false);
                Play.Until(() => UnityEngine.Object.FindObjectOfType<UserInterface.SplashControl>() != null);
                host.Command("wait 2");
                Assert.IsType<SplashState>(StateMachine.State);
                Assert.Empty(host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ClearingThePopupsClosesEachAndAFadeLiesOverAWaitOverlay()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // a message popup over a wait overlay
                EngineLoop.Invoke(() =>
                {
                    AsyncOverlay.Open(string.Empty);
                    PopupMachine.Spawn(new GenericTextPopup("Title", "Body", "Okay"), true);
                });
                host.Command("wait 1");
                // The wait overlay is listed before the message popup, and ClearAll must close
                // both.
                Assert.Equal(new[] { "AsyncOverlay", "GenericTextPopup" }, host.OpenPopups());
                EngineLoop.Invoke(PopupMachine.ClearAll);
                host.Command("wait 1");
                Assert.Empty(host.OpenPopups());

                // the screen changes while a wait overlay is up: its fade goes over the overlay
                EngineLoop.Invoke(() =>
                {
                    AsyncOverlay.Open(string.Empty);
                    // The state change is requested while an overlay is open.
                    StateMachine.LoadNewState(new BestiaryState());
                });
                Play.Until(() => GameObject.Find("FadeOverlay") != null);
                Transform fade = GameObject.Find("FadeOverlay").transform;
                // The fade must be the last sibling under its parent, so it draws over the wait
                // overlay.
                Assert.Equal(fade.parent.childCount - 1, fade.GetSiblingIndex());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheOptionsSetMusicAndEffectsAndKeepThem()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click ShowMenu");
                Assert.Equal(new[] { "MenuPopup" }, host.OpenPopups());
                host.Command("click DisableMusic");
                // Music is muted by button and effects are set by typing 0.4 into the slider. Both
                // must reach the audio sources and PlayerPrefs.
                host.Command("type Effects/Volume 0.4");

                AudioPool audio = AudioPool.Instance;
                Assert.Equal(0f, audio.music.volume);
                Assert.Equal(0.4f, audio.lineEffect.volume);
                Assert.Equal(1, PlayerPrefs.GetInt("cfg_MusicMuted", 0));
                Assert.Equal(0.4f, PlayerPrefs.GetFloat("cfg_EffectsVolume", 1f));

                // Clicking the same button again unmutes, setting music volume to 0.5. The GetInt
                // default of 1 makes the assert fail unless 0 was really written.
                host.Command("click DisableMusic");
                Assert.Equal(0.5f, audio.music.volume);
                Assert.Equal(0, PlayerPrefs.GetInt("cfg_MusicMuted", 1));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void SoundSettingsOfTheLastSessionAreApplied()
        {
            Fresh.Run(() =>
            {
                // The prefs are written before boot so the host starts from last session's values:
                // music at 0.3 and effects muted.
                PlayerPrefs.SetFloat("cfg_MusicVolume", 0.3f);
                PlayerPrefs.SetInt("cfg_EffectsMuted", 1);
                var host = Play.Boot();
                host.Command("wait 2");

                AudioPool audio = AudioPool.Instance;
                Assert.True(audio.music.isPlaying);
                Assert.Equal(0.3f, audio.music.volume);
                // Muted effects put lineEffect and every AudioSource on an object named "Effects"
                // at zero, while music plays at 0.3.
                Assert.Equal(0f, audio.secondaryMusic.volume);
                Assert.Equal(0f, audio.lineEffect.volume);
                Assert.All(audio.GetComponentsInChildren<AudioSource>().Where(s => s.gameObject.name == "Effects"), s => Assert.Equal(0f, s.volume));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TurningTheDeviceReLaysOutThePuzzleTheMapAndTheBestiary()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("wait 2");
                host.Command("click TreeExit");
                host.Command("wait 5");
                Assert.IsType<GameState>(StateMachine.State);
                // The portrait camera size is kept to compare against after turning.
                float portrait = Camera.main.orthographicSize;
                Transform hud = UnityEngine.Object.FindObjectOfType<GameControl>().transform;

                host.Command("turn");
                // In landscape the camera shrinks and the background is scaled to twice the
                // orthographic size, the full view height. The Moves text limit becomes 2 and
                // AnimalName is hidden.
                Assert.True(Camera.main.orthographicSize < portrait);
                Assert.Equal(Camera.main.orthographicSize * 2f, GameObject.Find("BG_Loader").transform.GetChild(0).localScale.y);
                Assert.Equal(2, hud.Find("Moves").GetComponent<Text>().resizeTextMaxSize);
                Assert.False(hud.Find("AnimalName").gameObject.activeSelf);
                // Turning back must restore the exact portrait camera size and the HUD.
                host.Command("turn");
                Assert.Equal(portrait, Camera.main.orthographicSize);
                Assert.Equal(1, hud.Find("Moves").GetComponent<Text>().resizeTextMaxSize);
                Assert.True(hud.Find("AnimalName").gameObject.activeSelf);

                host.Command("click Back");
                MapPlay.Reach("Map");
                host.Command("back");
                var messages = (RectTransform)UnityEngine.Object.FindObjectOfType<MessageIconListener>().transform;
                // On the map in portrait, the message icons sit at y -109 and scale 1; after
                // turning to landscape they sit at 0 and scale 1.775.
                Assert.Equal((-109f, 1f), (messages.anchoredPosition.y, messages.localScale.x));
                host.Command("turn");
                Assert.Equal((0f, 1.775f), (messages.anchoredPosition.y, messages.localScale.x));

                host.Command("click OpenBestiary");
                MapPlay.Reach("Bestiary");
                Transform book = UnityEngine.Object.FindObjectOfType<BestiaryControl>().transform;
                // The bestiary opens in landscape, so the Portrait animator flag is false and only
                // the landscape tab is visible; turning flips both.
                Assert.False(book.Find("Pages").GetComponent<Animator>().GetBool("Portrait"));
                Assert.Equal((0f, 1f), (book.Find("BookTabs/Portrait").GetComponent<CanvasGroup>().alpha, book.Find("BookTabs/Landscape").GetComponent<CanvasGroup>().alpha));
                host.Command("turn");
                Assert.True(book.Find("Pages").GetComponent<Animator>().GetBool("Portrait"));
                Assert.Equal((1f, 0f), (book.Find("BookTabs/Portrait").GetComponent<CanvasGroup>().alpha, book.Find("BookTabs/Landscape").GetComponent<CanvasGroup>().alpha));
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }
}
