// Stand-in for the Google Play Games plugin: PlayGamesPlatform (the local social platform of
// SocialPlatforms.cs, with the player "g-local-player"; Activate makes it Social.Active) and the
// Invitation type. GooglePlayGames.ReportProgress and InvitationReceivedDelegate are the game's own.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        PlayGamesPlatform() : base("g-local-player", "Local Player") { }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>Signs the player out; the achievements stay.</summary>
        public void SignOut()
        {
            SignOutUser();
            Debug.Log("Google Play Games: signed out");
        }

        /// <summary>Adds steps, counted as percentage points, to an achievement.</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            double progress = 0;
            LoadAchievements(all =>
            {
                foreach (var a in all) if (a.id == achievementID) progress = a.percentCompleted;
            });
            ReportProgress(achievementID, progress + steps, callback);
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}
