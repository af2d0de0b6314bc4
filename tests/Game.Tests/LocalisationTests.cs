/*
 * Tests of the game's language choice, each in a fresh game: picking a language in the options,
 * following the phone's UI culture on a first launch, and keeping a saved choice over the phone's.
 * The choice is stored in PlayerPrefs under "cfg_Language" as the eLanguages value cast to int,
 * and the shown texts are checked to prove the switch reached the screen.
 */
using System.Globalization;
using Host;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Localisation (J88): LanguageGlobal takes the phone's language on the first launch, keeps it, and changes it.
    /// </summary>
    public class LocalisationTests
    {
        [Fact]
        public void ThePlayerPicksALanguageInTheOptionsAndItIsKept()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click OpenOptions");
                Assert.Contains("Connect", host.TextsShown());

                // Option 3 is Japanese here, as both the Japanese button text and the saved
                // preference confirm.
                host.Command("click SelectLanguage 3");
                Assert.Contains("接続", host.TextsShown());
                Assert.Equal((int)LanguageGlobal.eLanguages.JAPANESE, PlayerPrefs.GetInt("cfg_Language"));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheFirstLaunchTakesThePhonesLanguage()
        {
            Fresh.Run(() =>
            {
                CultureInfo phone = CultureInfo.CurrentUICulture;
                try
                {
                    // The culture must be set before Play.Boot, because the first launch reads it
                    // then. CultureInfo is not among the assemblies Fresh loads anew, so the
                    // finally must put the phone's culture back or it would carry into later
                    // tests.
                    CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
                    GameHost host = Play.Boot();
                    Assert.Equal((short)LanguageGlobal.eLanguages.JAPANESE, LanguageGlobal.GetCurrentId());
                    host.Command("click OpenOptions");
                    Assert.Contains("接続", host.TextsShown());
                    Assert.Empty(EngineLoop.Errors);
                }
                finally
                {
                    CultureInfo.CurrentUICulture = phone;
                }
            });
        }

        [Fact]
        public void AKeptLanguageOutlastsThePhonesAndTaiwanReadsTraditionalChinese()
        {
            Fresh.Run(() =>
            {
                CultureInfo phone = CultureInfo.CurrentUICulture;
                try
                {
                    CultureInfo.CurrentUICulture = new CultureInfo("zh-TW");
                    // Detection maps the zh-TW culture to Traditional Chinese in the localization
                    // manager.
                    LanguageGlobal.AutoDetect(false);
                    Assert.Equal("Chinese (Traditional)", LocalizationManager.CurrentLanguage);

                    // A choice saved before boot must win over the zh-TW culture, so the game
                    // starts in Russian in both LanguageGlobal and the localization manager.
                    PlayerPrefs.SetInt("cfg_Language", (int)LanguageGlobal.eLanguages.RUSSIAN); // chosen in an earlier session
                    Play.Boot();
                    Assert.Equal((short)LanguageGlobal.eLanguages.RUSSIAN, LanguageGlobal.GetCurrentId());
                    Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
                }
                finally
                {
                    CultureInfo.CurrentUICulture = phone;
                }
            });
        }
    }
}
