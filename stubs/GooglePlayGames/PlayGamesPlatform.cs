// Stand-in for the Google Play Games plugin: PlayGamesPlatform (the local social platform of
// SocialPlatforms.cs; Activate makes it Social.Active) and the Invitation type. Its player is the phone's
// Google account: the id in PlayGamesPlayer.txt in the data folder, "g-local-player" without the file,
// none (sign-in refused) when it is empty. GooglePlayGames.ReportProgress and InvitationReceivedDelegate
// are the game's own.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        PlayGamesPlatform() : base(Player, "Local Player") { }

        /// <summary>The id in PlayGamesPlayer.txt in the data folder, read at each sign-in; "g-local-player" without the file.</summary>
        static string Player()
        {
            var path = Path.Combine(Application.persistentDataPath, "PlayGamesPlayer.txt");
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "g-local-player";
        }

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
