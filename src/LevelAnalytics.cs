/*
 * Records what happens on each puzzle, numbered as the callers number it, as design events named
 * "Puzzle N:<what happened>" through the analytics module, next to the events AnalyticsEventHandler
 * sends. It also keeps the player's gender and age group, which the alpha review records carry.
 */
using AnalyticsModule;
using UnityEngine;

public static class LevelAnalytics
{
    #region Statics

    private const string _GENDER_PREF = "Analytics-Gender";
    private const string _AGE_GROUP_PREF = "Analytics-AgeGroup";
    private const string _UNKNOWN = "Unknown";

    #endregion

    #region Level Records

    public static void SaveLevelComplete(int level, float timeTaken, float score, int usedMoves, int stars)
    {
        Record(level, "Complete Time", timeTaken);
        Record(level, "Complete Score", score);
        Record(level, "Complete Moves", usedMoves);
        Record(level, "Complete Stars", stars);
    }

    public static void SaveFail(int puzzleNumber)
    {
        Record(puzzleNumber, "Fail", null);
    }

    public static void SaveRetryHit(int puzzleNumber)
    {
        Record(puzzleNumber, "Retry Hit", null);
    }

    public static void SaveHintHit(int globalPuzzleNumber)
    {
        Record(globalPuzzleNumber, "Hint Hit", null);
    }

    private static void Record(int puzzleNumber, string action, float? value)
    {
        Analytics.Event("Puzzle " + puzzleNumber, action, value);
    }

    #endregion

    #region Demographics

    /// <summary>
    /// Keeps the player's gender and age group as the social network gives them.
    /// </summary>
    /// <param name="gender">The network's gender text; empty when not known.</param>
    /// <param name="age">The age in years, -1 when not known.</param>
    public static void SetDemographicData(string gender, int age)
    {
        PlayerPrefs.SetString(_GENDER_PREF, string.IsNullOrEmpty(gender) ? _UNKNOWN : gender);
        PlayerPrefs.SetString(_AGE_GROUP_PREF, AgeGroup(age));
        PlayerPrefs.Save();
    }

    private static string AgeGroup(int age)
    {
        if (age < 0) return _UNKNOWN;
        if (age < 18) return "Under 18";
        if (age < 25) return "18-24";
        if (age < 35) return "25-34";
        if (age < 45) return "35-44";
        if (age < 55) return "45-54";
        return "55+";
    }

    #endregion
}
