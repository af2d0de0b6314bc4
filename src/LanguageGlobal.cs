/*
 * The language the game is shown in: kept in PlayerPrefs as its index in eLanguages (the order of
 * the menu's language buttons, which also keys the announcements' texts), taken from the system's
 * language the first time, and handed to I2 Localization by name.
 */
using System.Globalization;
using UnityEngine;

public static class LanguageGlobal
{
    #region Statics

    private const string _LANGUAGE_PREF = "cfg_Language";

    public enum eLanguages
    {
        AMERICAN,
        CHINESE_T,
        CHINESE_S,
        JAPANESE,
        RUSSIAN
    }

    /// <summary>
    /// The I2 language name of each of eLanguages, in the same order.
    /// </summary>
    private static readonly string[] _languageNames =
    {
        "English",
        "Chinese (Traditional)",
        "Chinese (Simplified)",
        "Japanese",
        "Russian"
    };

    #endregion

    #region Methods

    /// <summary>
    /// Picks the language from the system's when none has been kept yet, or always when forced;
    /// otherwise applies the kept one.
    /// </summary>
    public static void AutoDetect(bool force)
    {
        if (force || !PlayerPrefs.HasKey(_LANGUAGE_PREF))
        {
            Change((int)FromCulture(CultureInfo.CurrentUICulture));
        }
        else
        {
            Change(GetCurrentId());
        }
    }

    /// <summary>
    /// Keeps and shows the language at the given index of eLanguages.
    /// </summary>
    public static void Change(int index)
    {
        if (index < 0 || index >= _languageNames.Length)
        {
            index = (int)eLanguages.AMERICAN;
        }

        PlayerPrefs.SetInt(_LANGUAGE_PREF, index);
        PlayerPrefs.Save();

        I2.Loc.LocalizationManager.CurrentLanguage = _languageNames[index];
    }

    /// <summary>
    /// The index in eLanguages of the language kept.
    /// </summary>
    public static short GetCurrentId()
    {
        return (short)PlayerPrefs.GetInt(_LANGUAGE_PREF, (int)eLanguages.AMERICAN);
    }

    private static eLanguages FromCulture(CultureInfo culture)
    {
        switch (culture.TwoLetterISOLanguageName)
        {
            case "zh":
                // Taiwan, Hong Kong, Macau and the Hant scripts write traditional characters.
                string name = culture.Name;
                if (name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO"))
                {
                    return eLanguages.CHINESE_T;
                }
                return eLanguages.CHINESE_S;
            case "ja":
                return eLanguages.JAPANESE;
            case "ru":
                return eLanguages.RUSSIAN;
            default:
                return eLanguages.AMERICAN;
        }
    }

    #endregion
}
