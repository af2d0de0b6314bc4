// Stand-in for the GameAnalytics SDK (GA.API Design, Business, User, Submit; GA_User.Gender): each
// call is logged and kept, in order, in GA.GameAnalyticsLog.Events (the stand-in's own, for tests).
using System.Collections.Generic;
using System.Globalization;

public class GA_User
{
    public enum Gender { Unknown, Male, Female }
}

namespace GA
{
    public static class GameAnalyticsLog
    {
        /// <summary>One line per call, e.g. "Design:Level Started:1", "Business:Acorns:USD:99".</summary>
        public static readonly List<string> Events = new List<string>();

        internal static void Add(string line)
        {
            Events.Add(line);
            UnityEngine.Debug.Log("GameAnalytics: " + line);
        }
    }
}

namespace GA.API
{
    public static class Design
    {
        public static void NewEvent(string eventName, float? eventValue = null)
        {
            GameAnalyticsLog.Add("Design:" + eventName + (eventValue.HasValue ? ":" + eventValue.Value.ToString(CultureInfo.InvariantCulture) : ""));
        }
    }

    public static class Business
    {
        public static void NewEvent(string eventName, string currency, int amount)
        {
            GameAnalyticsLog.Add("Business:" + eventName + ":" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static class User
    {
        public static void NewUser(GA_User.Gender gender = GA_User.Gender.Unknown, int? birthYear = null, int? friendCount = null)
        {
            GameAnalyticsLog.Add("User:" + gender + (birthYear.HasValue ? ":" + birthYear.Value.ToString(CultureInfo.InvariantCulture) : "")
                + (friendCount.HasValue ? ":" + friendCount.Value.ToString(CultureInfo.InvariantCulture) : ""));
        }
    }

    public static class Submit
    {
        /// <summary>
        /// The secret key is ignored here; the GameAnalytics SDK uses it to authorize the events it
        /// sends.
        /// </summary>
        public static void SetupKeys(string gameKey, string secretKey)
        {
            GameAnalyticsLog.Add("SetupKeys:" + gameKey);
        }
    }
}
