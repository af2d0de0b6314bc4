/*
 * Checks the options popup and the rating popup through clicks and typed values sent to the host.
 * The first test changes sound and language and checks both the live setting and its saved
 * PlayerPrefs value. It also captures the log while link buttons are pressed, stacks the credits
 * over the menu and toggles the social login. The second test makes every totem spin win, so two
 * spins each end at the rating popup, answered first with later and then with yes.
 */
using I2.Loc;
using UnityEngine;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>The options (J40), the credits (J41) and the rate-the-game popup (J46).</summary>
    public class OptionsTests
    {
        [Fact]
        public void TheOptionsSetTheSoundAndTheLanguageAndOpenTheLinks()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 3);
                MapPlay.ToMap(host);
                host.Command("click OpenOptions");
                Assert.Equal(new[] { "MenuPopup" }, host.OpenPopups());
                Assert.Contains("Connect", host.TextsShown());

                host.Command("click DisableMusic");
                // The effects volume is typed in as a value; its saved float is read with 1 as the
                // default, so a missing key would fail the check.
                host.Command("type Effects/Volume 0.25");
                Assert.True(AudioPool.Instance.MusicMuted);
                Assert.Equal(1, PlayerPrefs.GetInt("cfg_MusicMuted"));
                Assert.Equal(0.25f, PlayerPrefs.GetFloat("cfg_EffectsVolume", 1f));

                // Language index 4 is saved as given and selects Russian, and the shown texts
                // switch with it.
                host.Command("click SelectLanguage 4");
                Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
                Assert.Equal(4, PlayerPrefs.GetInt("cfg_Language"));
                Assert.Contains("Подключить", host.TextsShown());
                Assert.Contains(host.TextsShown(), t => t.StartsWith("Версия "));

                // Logged captures what the host logs while the clicks run; link buttons show up as
                // Application.OpenURL lines.
                string log = MapPlay.Logged(() =>
                {
                    host.Command("click TermsOfService");
                    host.Command("click PrivacyPolicy");
                    host.Command("click Support");
                    host.Command("click GameServiceTap");
                });
                Assert.Contains("Application.OpenURL: http://www.studio.example/terms.php", log);
                Assert.Contains("Application.OpenURL: http://www.studio.example/privacy.php", log);
                Assert.Contains("Application.OpenURL: https://support.studio.example/hc/", log);
                Assert.Contains("Social: achievements UI", log);

                host.Command("click Credits");
                // The credits open on top of the menu and are listed first; closing them leaves
                // the menu open.
                Assert.Equal(new[] { "CreditsPopup", "MenuPopup" }, host.OpenPopups());
                host.Command("click Close");
                Assert.Equal(new[] { "MenuPopup" }, host.OpenPopups());
                host.Command("click BackHome");
                MapPlay.Reach("Menu");
                Assert.IsType<SplashState>(StateMachine.State);

                host.Command("click OpenOptions");
                // The first press logs in. Reopening the options then shows the disconnect text,
                // and a second press asks for confirmation instead of logging out.
                host.Command("click PressConnection");
                Assert.True(SocialModule.SocialNetwork.Service.IsLoggedIn);
                host.Command("back");
                host.Command("click OpenOptions");
                Assert.Contains("Отключить", host.TextsShown());
                host.Command("click PressConnection");
                Assert.Equal(new[] { "FacebookDisconnectConfirmPopup" }, host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void RatingLaterAsksAgainAndYesOpensTheStoreForGood()
        {
            Fresh.Run(() =>
            {
                // Asked after a totem prize once the player is past quest 5 (here on map 1), every spin a win.
                Parse.ParseStore.Config["totemWinChance"] = 100;
                var host = Play.Boot();
                PuzzleTests.Played(10);
                EngineLoop.Invoke(() => ParseModule.GameStateController.GameState.RoadblocksCompleted = 1);
                MapPlay.ScoreOn(1, 0, 3);
                EngineLoop.Invoke(() => ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.SpinToken, 2));
                MapPlay.ToMap(host);
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                SpinToThePrize(host);
                host.Command("click RateLater");
                // Later stores 1, so the next prize asks again; yes stores -1 and closes every
                // popup.
                Assert.Equal(1, PlayerPrefs.GetInt("ShowRatePopup"));
                SpinToThePrize(host);
                string log = MapPlay.Logged(() => host.Command("click RateYes"));
                Assert.Contains("Application.OpenURL: " + ParseModule.ConfigController.Config.StoreUrl, log);
                Assert.Equal(-1, PlayerPrefs.GetInt("ShowRatePopup"));
                Assert.Empty(host.OpenPopups());
                // The later answer is also reported as an analytics event.
                Assert.Contains(GA.GameAnalyticsLog.Events, e => e.Contains("Later"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        /// <summary>Pulls the totem's lever and closes the prize won, up to the rating popup.</summary>
        private static void SpinToThePrize(Host.GameHost host)
        {
            // Lever 1 pulls the lever; the waits let each popup finish showing before it is
            // clicked.
            host.Command("type Lever 1");
            Play.Until(() => host.OpenPopups().Contains("PurchaseSuccessPopup"));
            host.Command("wait 2");
            host.Command("click Close");
            Play.Until(() => host.OpenPopups().Contains("RateAppPopup"));
            host.Command("wait 1");
        }
    }
}
