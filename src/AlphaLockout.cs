/*
 * Counts failures in a static counter shared by all instances. From the third failure on, each
 * failure grants one hint booster and marks a hint tutorial pref as 1. TestHintTutorial moves that
 * mark from 1 to 2, and ResetFail zeroes the count.
 */
using UnityEngine;

public class AlphaLockout : MonoBehaviour
{
    private static int failCount = 0;
    [SerializeField]
    private bool _inverse;
    private void Start()
    {
        gameObject.SetActive(!_inverse);
    }

    public static void IncreaseFail()
    {
        failCount++;
        // The count keeps rising past 3, so every later call before ResetFail grants another
        // booster.
        if (HasFailedEnough)
        {
            Boosters.BuyBooster(new BoosterHints(), 1);
            if (!PlayerPrefs.HasKey(_ALPHA_HINT_TUTORIAL_PREF))
            {
                PlayerPrefs.SetInt(_ALPHA_HINT_TUTORIAL_PREF, 1);
            }
        }
    }

    private const string _ALPHA_HINT_TUTORIAL_PREF = "AlphaHintTutorialGiven";
    public static void TestHintTutorial()
    {
        if (!PlayerPrefs.HasKey(_ALPHA_HINT_TUTORIAL_PREF))
        {
            return;
        }
        if (PlayerPrefs.GetInt(_ALPHA_HINT_TUTORIAL_PREF) != 1)
        {
            return;
        }
        PlayerPrefs.SetInt(_ALPHA_HINT_TUTORIAL_PREF, 2);
    }

    public static bool HasFailedEnough
    {
        get
        {
            return (failCount >= 3);
        }
    }


    public static void ResetFail()
    {
        failCount = 0;
    }
}
