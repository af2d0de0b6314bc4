/*
 * Detects the first launch: Init checks a PlayerPrefs key and writes it when it is missing, so
 * IsFirstPlay returns true only in that session.
 */
using UnityEngine;

public static class FirstPlayAnalytics
{
    public static int totemSpins = 0;

    private static bool _isFirstPlay = false;

    public static void Init()
    {
        if (PlayerPrefs.HasKey("FirstPlayTrack"))
        {
            _isFirstPlay = false;
        }
        else
        {
            _isFirstPlay = true;
            PlayerPrefs.SetInt("FirstPlayTrack", 1);
        }
    }

    /// <summary>
    /// Reads false until Init has run.
    /// </summary>
    public static bool IsFirstPlay()
    {
        return _isFirstPlay;
    }

}
