// Stand-in for Unity's social API (UnityEngine.Social and UnityEngine.SocialPlatforms): the active
// platform is a local one whose user signs in at once, as the player the platform names at that
// moment (none: sign-in refused), and whose achievements are kept in memory with their progress.
// Google Play Games (PlayGamesPlatform.cs) is such a platform too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IUserProfile also has isFriend and state; only these three are declared here.
    /// </summary>
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also has friends, underage and LoadFriends, absent here.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
        void ReportProgress(Action<bool> callback);
    }

    /// <summary>
    /// Only the achievement members of Unity's ISocialPlatform are declared; its score,
    /// leaderboard, user loading and achievement description calls are absent.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ShowAchievementsUI();
    }

    /// <summary>A platform held in this process: a local user and the achievements reported, by id.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser user;
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public Local() : this(() => "local-player", "Local Player") { }

        internal Local(Func<string> player, string userName)
        {
            user = new LocalUser(player, userName);
        }

        public ILocalUser localUser { get { return user; } }

        internal void SignOutUser()
        {
            user.authenticated = false;
        }

        /// <summary>Progress is a percentage; 100 or more completes the achievement.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Achievement stored;
            if (!achievements.TryGetValue(achievementID, out stored)) achievements[achievementID] = stored = new Achievement(this) { id = achievementID };
            stored.percentCompleted = Math.Min(progress, 100.0);
            stored.lastReportedDate = DateTime.UtcNow;
            Debug.Log("Social: achievement " + achievementID + " at " + stored.percentCompleted + "%");
            if (callback != null) callback(true);
        }

        /// <summary>Copies of the achievements reported so far.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var copies = achievements.Values.Select(a => (IAchievement)new Achievement(this) { id = a.id, percentCompleted = a.percentCompleted, lastReportedDate = a.lastReportedDate }).ToArray();
            if (callback != null) callback(copies);
        }

        public IAchievement CreateAchievement()
        {
            return new Achievement(this);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements UI (" + achievements.Count + " achievements)");
        }

        class LocalUser : ILocalUser
        {
            readonly Func<string> player;

            public LocalUser(Func<string> player, string userName)
            {
                this.player = player;
                this.userName = userName;
            }

            public string id { get; private set; }
            public string userName { get; private set; }
            public Texture2D image { get; private set; }
            public bool authenticated { get; set; }

            /// <summary>Signs in as the player the platform names now; an empty id refuses.</summary>
            public void Authenticate(Action<bool> callback)
            {
                id = player();
                authenticated = !string.IsNullOrEmpty(id);
                if (image == null) image = new Texture2D(128, 128) { name = userName };
                Debug.Log(authenticated ? "Social: signed in as " + userName + " (" + id + ")" : "Social: sign-in refused");
                if (callback != null) callback(authenticated);
            }
        }

        class Achievement : IAchievement
        {
            readonly Local platform;

            public Achievement(Local platform)
            {
                this.platform = platform;
            }

            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
            public bool hidden { get { return false; } }
            public DateTime lastReportedDate { get; set; }

            public void ReportProgress(Action<bool> callback)
            {
                platform.ReportProgress(id, percentCompleted, callback);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only the achievement calls are forwarded; Unity's Social also has LoadUsers, ReportScore,
    /// LoadScores and the leaderboard calls.
    /// </summary>
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            // With nothing set, the local platform is made here on every system, whereas Unity
            // starts with Game Center on Apple platforms.
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static IAchievement CreateAchievement()
        {
            return Active.CreateAchievement();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
