/*
 * Keeps a local list of the player's achievements loaded through Unity's Social API, and reports
 * progress or unlocks back to it. Init or InitialiseMockList must run first, since every lookup
 * reads the shared static list. A load replaces the list from the service callback, and lookups
 * scan it by id. UpdateAchievement and UnlockAchievement report through the existing entry when
 * the id is listed; otherwise they create a new achievement and add it to the list once the
 * service accepts it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Achievements
{
    /// <summary>
    /// Shared by every method and null until Init or InitialiseMockList runs.
    /// </summary>
    private static List<IAchievement> _playerAchievements;

    public static bool Initialised { get; private set; }


    public static void Init()
    {
        _playerAchievements = new List<IAchievement>();
        LoadAchievements();
        // Set as soon as the load is requested, whether or not the load callback has returned any
        // results yet.
        Initialised = true;
    }

    /// <summary>
    /// Gives an empty list without contacting the social service and leaves Initialised unchanged.
    /// </summary>
    public static void InitialiseMockList()
    {
        _playerAchievements = new List<IAchievement>();
    }

    private static void LoadAchievements()
    {
        Social.LoadAchievements(achievements =>
        {
            // An empty result keeps whatever the list already holds rather than clearing it.
            if (achievements.Length > 0)
            {
                Debug.Log("Got " + achievements.Length + " achievement instances");

                // Cleared before refilling so that a reload replaces entries instead of
                // duplicating them.
                _playerAchievements.Clear();
                for (int i = 0; i < achievements.Length; i++)
                {
                    _playerAchievements.Add(achievements[i]);
                }
            }
            else
            {
                Debug.Log("No achievements returned");
            }
        });
    }


    [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _ReportAchievement(string achievementID, float progress);


    /// <summary>
    /// Returns the completed flag of the first matching entry; an id not in the list counts as not
    /// completed.
    /// </summary>
    public static bool GetAchievementStatus(string id)
    {

        for (int i = 0; i < _playerAchievements.Count; i++)
        {
            if (_playerAchievements[i].id == id)
            {
                return _playerAchievements[i].completed;
            }
        }

        return false;
    }

    public static int GetPercentComplete(string id)
    {

        // An empty list requests a load before the search.
        if (_playerAchievements.Count == 0)
        {
            LoadAchievements();
        }

        for (int i = 0; i < _playerAchievements.Count; i++)
        {
            if (_playerAchievements[i].id == id)
            {
                // The cast truncates toward zero, so 66.7 percent gives 66.
                return (int)_playerAchievements[i].percentCompleted;
            }
        }

        // -1 marks an id not in the list, which keeps it apart from a real 0 percent.
        return -1;
    }

    /// <summary>
    /// percentCompleted is an increment added to the stored progress, not a new total.
    /// </summary>
    public static void UpdateAchievement(string id, double percentCompleted)
    {
        LoadAchievements();

        IAchievement achievement = CheckAchievementExists(id);
        if (achievement != null)
        {
            // A completed achievement is never reported again.
            if (achievement.completed)
            {
                return;
            }

            // Example: stored progress of 40 plus an increment of 25 reports 65.
            double finalProgress = achievement.percentCompleted;
            finalProgress += percentCompleted;

            Social.ReportProgress(achievement.id, finalProgress, (result) =>
            {
                if (result)
                {
                    UpdateAchivementProgress(achievement.id, finalProgress);
                    Debug.Log("Successfully reported progress");
                }
                else
                {
                    Debug.Log("Failed to report progress");
                }
            });

        }
        else
        {
            // An unlisted id becomes a new achievement whose progress is the increment itself. It
            // joins the list only if the report succeeds, so after a failure the next call creates
            // it again.
            achievement = Social.CreateAchievement();
            achievement.id = id;
            achievement.percentCompleted = percentCompleted;

            achievement.ReportProgress((bool result) =>
            {
                if (result)
                {
                    _playerAchievements.Add(achievement);
                    Debug.Log("Successfully reported progress");
                }
                else
                {
                    Debug.Log("Failed to report progress");
                }
            });
        }
    }

    /// <summary>
    /// Reports 100 percent for the id and skips ids already completed; otherwise it follows the
    /// same two paths as UpdateAchievement.
    /// </summary>
    public static void UnlockAchievement(string id)
    {
        IAchievement achievement = CheckAchievementExists(id);

        if (achievement != null)
        {
            if (achievement.completed)
            {
                return;
            }

            double finalProgress = 100;

            Social.ReportProgress(achievement.id, finalProgress, (result) =>
            {
                if (result)
                {
                    Debug.Log("Successfully reported progress");
                }
                else
                {
                    Debug.Log("Failed to report progress");
                }
            });

        }
        else
        {
            achievement = Social.CreateAchievement();
            achievement.id = id;
            achievement.percentCompleted = 100f;

            achievement.ReportProgress((bool result) =>
            {
                if (result)
                {
                    _playerAchievements.Add(achievement);
                    Debug.Log("Successfully reported progress");
                }
                else
                {
                    Debug.Log("Failed to report progress");
                }
            });
        }
    }


    private static void UpdateAchivementProgress(string id, double amnt)
    {
        for (int i = 0; i < _playerAchievements.Count; i++)
        {
            if (_playerAchievements[i].id == id)
            {
                _playerAchievements[i].percentCompleted = amnt;
            }
        }
    }

    private static IAchievement CheckAchievementExists(string id)
    {
        for (int i = 0; i < _playerAchievements.Count; i++)
        {
            if (_playerAchievements[i].id == id)
            {
                return _playerAchievements[i];
            }
        }

        return null;
    }
}
