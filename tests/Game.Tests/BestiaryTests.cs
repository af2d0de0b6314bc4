/*
 * Drives the bestiary end to end through a booted game host. Stars are scored straight into the
 * save, the map is reached, and screens are opened by text commands while the assertions read the
 * texts, popups and scene objects on show. Each test body runs inside Fresh.Run and ends by
 * asserting that EngineLoop recorded no errors. The viewer's button cannot be pressed, so that
 * test spawns the viewer popup on the engine loop and goes on from there. The Shown helper reports
 * which animal the viewer currently displays.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The bestiary (J16): pages unlocked by stars, the unlock popup on the map; the 3-D viewer (J17), whose button
    /// the game keeps hidden: its popup is opened as the button would open it.
    /// </summary>
    public class BestiaryTests
    {
        [Fact]
        public void TheBestiaryShowsThePagesTheStarsUnlockAndLocksTheRest()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 3, 3, 3, 2); // 11 stars: the rabbit (5) and the wolf (10), not the fox (30)
                MapPlay.ToMap(host);
                host.Command("click OpenBestiary");
                MapPlay.Reach("Bestiary");
                Assert.Contains("B_A_Rabbit", host.TextsShown());
                // Tabs are put in their on-screen order by sibling index. Each name is that of the
                // first child under the tab's Icon, so an unlocked creature gives its own icon
                // clone and a locked one gives the shared lock icon.
                string[] icons = Object.FindObjectsOfType<BestiaryTab>().OrderBy(t => t.transform.GetSiblingIndex())
                    .Select(t => t.transform.Find("Icon").GetChild(0).name).ToArray();
                // With 11 stars only the rabbit's and the wolf's thresholds are met, so exactly
                // those two icons lead and seven tabs show the lock.
                Assert.Equal(new[] { "RabbitIcon(Clone)", "WolfIcon(Clone)" }, icons.Take(2).ToArray());
                Assert.Equal(7, icons.Count(i => i == "LockedIcon(Clone)"));

                host.Command("click NextPage"); // the book stands upright: first the entry's right page
                host.Command("click NextPage");
                Assert.Contains("B_A_Wolf", host.TextsShown());
                host.Command("click NextPage");
                host.Command("click NextPage");
                // The two earlier presses pass the wolf's pages. The next entry is still locked,
                // so its page shows the lock mark and the star count it needs.
                Assert.Contains("BEST_LockedMark", host.TextsShown());
                Assert.Contains("30", host.TextsShown());

                host.Command("click SelectIndex 2"); // the creatures' tab
                Assert.Contains("100", host.TextsShown());
                host.Command("click BackToMenu");
                MapPlay.Reach("Map");
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AnUnlockPopsUpOnceOnTheMapAndTheBestiaryClearsTheCount()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                // Two levels at three stars each give 6 stars. That reaches the rabbit's threshold
                // of 5 and falls short of the wolf's 10, hence the "5" in the popup.
                MapPlay.Score(0, 3, 3);
                host.Command("click PlayNow");
                Play.Until(() => host.OpenPopups().Contains("BestiaryUnlockPopup"));
                Assert.Contains("5", host.TextsShown());
                Play.Until(() => !host.OpenPopups().Contains("BestiaryUnlockPopup")); // it closes by itself
                // The unlock counter left by the popup stays at 1 until the bestiary is visited.
                Assert.Equal(1, PlayerPrefs.GetInt("BMNotifAmnt"));

                host.Command("click OpenBestiary");
                MapPlay.Reach("Bestiary");
                // Opening the bestiary zeroes the counter and records 6, the star total at the
                // visit, as last seen. The return to the map below must then not show the popup
                // again.
                Assert.Equal(0, PlayerPrefs.GetInt("BMNotifAmnt"));
                Assert.Equal(6, PlayerPrefs.GetInt("BMLastSeen"));
                host.Command("click BackToMenu");
                MapPlay.Reach("Map");
                host.Command("wait 2");
                Assert.DoesNotContain("BestiaryUnlockPopup", host.OpenPopups());

                MapPlay.Score(0, 3, 3, 3, 3); // 12 stars: the wolf
                // The map is left for the menu and entered again through PlayNow, where the popup
                // appeared before. 12 stars pass the wolf's 10, so it now shows "10".
                host.Command("back");
                MapPlay.Reach("Menu");
                host.Command("click PlayNow");
                Play.Until(() => host.OpenPopups().Contains("BestiaryUnlockPopup"));
                Assert.Contains("10", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheViewerTurnsThroughTheUnlockedAnimals()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 3, 3, 3, 2);
                MapPlay.ToMap(host);
                host.Command("click OpenBestiary");
                MapPlay.Reach("Bestiary");
                // The button is hidden, so the host answers that it cannot press it. The popup is
                // then spawned on the engine loop with entry 0,0, as the button would spawn it.
                Assert.Equal("can't press OpenWatchApp", host.Command("click OpenWatchApp"));
                EngineLoop.Invoke(() => PopupMachine.Spawn(new WatchTutorialPopup(BestiaryData.GetEntry(0, 0)), false));
                host.Command("wait 1");
                Assert.Equal(new[] { "WatchTutorialPopup" }, host.OpenPopups());
                host.Command("click OpenWatch");
                MapPlay.Reach("AppleWatch");
                Transform animals = GameObject.Find("AnimalCycle").transform.Find("Animals");
                // Only unlocked animals are built into the viewer: two children for 11 stars, with
                // one page pip for each.
                Assert.Equal(new[] { "Rabbit(Clone)", "Wolf(Clone)" }, Enumerable.Range(0, animals.childCount).Select(i => animals.GetChild(i).name).ToArray());
                Assert.Equal("Rabbit(Clone)", Shown(animals));
                Image[] pips = Object.FindObjectOfType<WatchControl>().GetComponentsInChildren<Image>();
                Assert.Equal(2, pips.Length);

                host.Command("click Cycle 1");
                Assert.Equal("Wolf(Clone)", Shown(animals));
                Assert.Equal(new[] { "pipUnselected", "pipSelected" }, pips.Select(p => p.sprite.name).ToArray());
                // The viewer is tapped before the base is toggled, and the stone base must be
                // active afterwards.
                host.Command("tap AnimalCycle");
                host.Command("click ToggleBase");
                Assert.True(GameObject.Find("AnimalCycle").transform.Find("Bases/Stone").gameObject.activeSelf);
                // Cycling forward from the wolf, the last of the two animals, wraps back to the
                // rabbit.
                host.Command("click Cycle 1");
                Assert.Equal("Rabbit(Clone)", Shown(animals));

                host.Command("click Close");
                MapPlay.Reach("Bestiary");
                Assert.Empty(EngineLoop.Errors);
            });
        }

        /// <summary>
        /// Returns the name of the one active animal. Single throws when none or several are
        /// active, so each call also checks that exactly one is shown.
        /// </summary>
        private static string Shown(Transform animals)
        {
            return Enumerable.Range(0, animals.childCount).Select(animals.GetChild).Single(t => t.gameObject.activeSelf).name;
        }
    }
}
