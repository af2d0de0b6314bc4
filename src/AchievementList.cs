using SocialModule;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Contains a list of achievements and functions for retrieving them
/// </summary>
public class AchievementList : MonoBehaviour
{
    /// <summary>
    /// The list of all available achievements
    /// </summary>
    public static List<AchievementData> achievements = new List<AchievementData>
    {
        // Stargazing | 200 Stars
        new AchievementData("Stargazing", "CgkI-5ixo9MTEAIQBg", "fh_200Stars"),
        
        // Shoot For The Stars | 1200 Stars
        new AchievementData("Shoot For The Stars", "CgkI-5ixo9MTEAIQBw", "fh_1200Stars"),

        // You're A Star | 2000 Stars
        new AchievementData("You're A Star", "CgkI-5ixo9MTEAIQCA", "fh_2000Stars"),

        // One Small Step | Complete 50 Levels
        new AchievementData("One Small Step", "CgkI-5ixo9MTEAIQCQ", "fh_50Levels"),
        
        // The Horizon, Bring It To Me | Complete 500 Levels
        new AchievementData("The Horizon, Bring It To Me", "CgkI-5ixo9MTEAIQCg", "fh_500Levels"),

        // Progression Raiding | Complete 750 Levels
        new AchievementData("Progression Raiding", "CgkI-5ixo9MTEAIQCw", "fh_750Levels"),

        // Completionist
        new AchievementData("Completionist", "CgkI-5ixo9MTEAIQDA", "fh_3Star500"),
        
        // Safe Passage
        new AchievementData("Safe Passage", "CgkI-5ixo9MTEAIQDQ", "fh_SecondRoadblock"),
        
        // A Journey Begins | Complete the first Adventurers Guide.
        new AchievementData("A Journey Begins", "CgkI-5ixo9MTEAIQDg", "fh_CompleteFirstQuest"),
        
        // Journeyman | Complete 50 Quests.
        new AchievementData("Journeyman", "CgkI-5ixo9MTEAIQDw", "fh_50Quests"),
        
        // Crossy Roads | Make it across the log bridge for the 4th time.
        new AchievementData("Crossy Roads", "CgkI-5ixo9MTEAIQEA", "fh_Cross4Bridge"),

        // Quality Documentation | Unlock the Animal Catalogue.
        new AchievementData("Quality Documentation", "CgkI-5ixo9MTEAIQEQ", "fh_UnlockAnimals"),

        // Connected | Sync your progress with Facebook.
        new AchievementData("Connected", "CgkI-5ixo9MTEAIQEg", "fh_FBConnect"),
        
        // Lifebringer | Send life to a friend.
        new AchievementData("Lifebringer", "CgkI-5ixo9MTEAIQEw", "fh_SendLife"),
        
        // Raising The Bar | Beat one of your Facebook Friends.
        new AchievementData("Raising The Bar", "CgkI-5ixo9MTEAIQFA", "fh_BeatFriend"),
        
        // Acres of Acorns | Collect a lot of Acorns.
        new AchievementData("Acres of Acorns", "CgkI-5ixo9MTEAIQFQ", "fh_WinAcorns"),
        
        // U Dun Goof'd | Stand on a tile you're not supposed to.
        new AchievementData("U Dun Goof'd", "CgkI-5ixo9MTEAIQFg", "fh_BreathPathFinalMove"),
        
        // The Prophecy
        new AchievementData("The Prophecy", "CgkI-5ixo9MTEAIQFw", "fh_WinPuzWithHint"),
        
        // You Spin Me Right Round | Spin a Totem 20 times.
        new AchievementData("You Spin Me Right Round", "CgkI-5ixo9MTEAIQGA", "fh_SpintTotem20"),
        
        // I See All | Use the hint button 5 times.
        new AchievementData("I See All", "CgkI-5ixo9MTEAIQGg", "fh_5Hints"),
        
        // Crystal Ball | Use the hint button 20 times.
        new AchievementData("Crystal Ball", "CgkI-5ixo9MTEAIQGw", "fh_20Hints"),

        // Quick Thinking
        new AchievementData("Quick Thinking", "CgkI-5ixo9MTEAIQHA", "fh_2Seconds")
    };

    public static AchievementData GetAchievement(string name)
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            AchievementData ach = achievements[i];
            if (ach.name == name)
            {
                return ach;
            }
        }
        return null;
    }

    public static void UnlockAchievement(string name, double amount = 100)
    {
        AchievementData ach = GetAchievement(name);
        if (ach == null)
        {
            Debug.Log("No achievement of name " + name + " found.");
            return;
        }
        GameService.Service.ReportProgress(ach.googleId, amount);
    }

    public static string GetAchievemenId(string name)
    {
        return GetAchievement(name).googleId;
    }
}

/// <summary>
/// Creates a format for different networks' achievements (Google Play, iCloud etc)
/// </summary>
public class AchievementData : IAchievement
{
    public string name;

    public AchievementData(string name, string googleId, string appleId)
    {
        this.googleId = googleId;
        this.appleId = appleId;

        percentCompleted = 0;
        completed = false;
        hidden = false;

        this.name = name;
    }

    public void ReportProgress(System.Action<bool> callback)
    {
        Debug.LogError("Ohhh no you didn't");
        return;
    }

    #region IAchievement implementation

    public string id { get; set; }

    public string googleId { get; set; }

    public string appleId { get; set; }

    public double percentCompleted { get; set; }

    public bool completed { get; private set; }

    public bool hidden { get; private set; }

    public System.DateTime lastReportedDate { get; private set; }

    #endregion
}
