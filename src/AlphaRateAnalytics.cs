/*
 * Stores an alpha star rating and free-text feedback as a Parse object in the "AlphaReviews"
 * class, along with gender and age group read from PlayerPrefs. The save only starts when
 * Reachability reports the server reachable; otherwise the feedback is dropped and nothing is
 * queued for a retry.
 */
using UnityEngine;

using Parse;

public static class AlphaRateAnalytics
{
    public static void SendAlphaFeedback(int stars, string feedback)
    {
        SendAfterConnected(() => SendFeedback(stars, feedback));
    }

    private static void SendFeedback(int stars, string feedback)
    {
        var alphaFeedbackRecord = new ParseObject("AlphaReviews");

        alphaFeedbackRecord["starRating"] = stars;
        alphaFeedbackRecord["feedback"] = feedback;

        alphaFeedbackRecord["gender"] = PlayerPrefs.GetString("Analytics-Gender");
        alphaFeedbackRecord["ageGroup"] = PlayerPrefs.GetString("Analytics-AgeGroup");

        alphaFeedbackRecord.SaveAsync();
    }

    private static void SendAfterConnected(System.Action action)
    {
        if (Reachability.IsServerReachable)
        {
            if (action != null)
                action();
        }
    }
}
