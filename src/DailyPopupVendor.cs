/*
 * Picks at most one daily popup from a fixed set of trackers and remembers when each was last
 * shown. The tracker list is built lazily on first access, and its last-reveal times are restored
 * from a serialized file, matched to trackers by position. GetDailyPopup keeps the trackers whose
 * refresh period has passed, picks one at random and asks it to build its popup asynchronously. It
 * then hands the caller the popup plus an action, and only when the caller runs that action is the
 * reveal time stamped and the whole list of times written back to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParseModule;
using SocialModule;
using UnityEngine;
using UserInterface.System;

public class DailyPopupVendor
{
    /// <summary>
    /// Backing list for DailyPopups; it stays null until the first read, which triggers loading.
    /// </summary>
    private static List<DailyPopupTracker> _dailyPopups;

    private static List<DailyPopupTracker> DailyPopups
    {
        get
        {
            if (_dailyPopups == null)
                LoadDailyPopups();
            return _dailyPopups;
        }
    }

    #region Loading and Storing
    private static void LoadDailyPopups()
    {
        // The order here is the order of the saved reveal times, so reordering or inserting
        // trackers shifts which stored time each tracker receives.
        _dailyPopups = new List<DailyPopupTracker>()
        {
            new SendLivesTracker(),
            new InviteFriendsTracker(),
        };

        if (FileIO.FileExists(FileName, string.Empty))
        {
            // Reads the list written by GetDailyPopup's confirm action. With no file, trackers
            // keep the default lastReveal, which CanShow treats as long past.
            SetLastRevealTimes(FileIO.Deserialize<List<DateTime>> (FileIO.ReadFromDisk<byte[]>(FileName),true));
        }
    }
    private const string FileName = "DailyPopups";
    #endregion
    #region External Calls
    public static void GetDailyPopup(Action<Popup, Action> callback)
    {
        List<DailyPopupTracker> possiblePopups = new List<DailyPopupTracker>();
        for (int i = 0; i < DailyPopups.Count; i++)
        {
            if (DailyPopups[i].CanShow())
                possiblePopups.Add(DailyPopups[i]);
            Debug.Log("reveal : " + DailyPopups[i].RefreshRate);
        }
        // With no eligible tracker the callback still fires, with both arguments null, so callers
        // get a null popup.
        if (possiblePopups.Count == 0)
        {
            if (callback != null)
            {
                callback(null, null);
            }
            return;
        }
        // The integer overload of Random.Range excludes the upper bound, so popupId is a valid
        // index; two eligible trackers give 0 or 1.
        int popupId = UnityEngine.Random.Range(0, possiblePopups.Count);
        // Without a callback no popup is built and no reveal is recorded.
        if (callback != null)
        {
            possiblePopups[popupId].CreatePopup(newPopup => 
            {
                if (callback != null)
                {
                    // The second argument defers the bookkeeping: the reveal is recorded only when
                    // the caller invokes it, so a popup that is built but never confirmed can be
                    // offered again.
                    callback(newPopup, () =>
                    {
                        possiblePopups[popupId].SetLastReveal();
                        // Saves every tracker's time, not just this one's, because the file is a
                        // positional list that SetLastRevealTimes reads back.
                        FileIO.WriteToDisk(FileIO.Serialize(GetLastRevealTimes(), true), FileName);
                    });
                }
            });
        }
    }
    #endregion

    /// <summary>
    /// Builds the times in tracker order, the layout SetLastRevealTimes expects.
    /// </summary>
    private static List<DateTime> GetLastRevealTimes()
    {
        List<DateTime> output = new List<DateTime>();
        for (int i = 0; i < DailyPopups.Count; i++)
        {
            output.Add(DailyPopups[i].lastReveal);
        }
        return output;
    }

    /// <summary>
    /// Called from LoadDailyPopups after _dailyPopups is assigned, so reading DailyPopups here
    /// returns that list instead of loading again. revealTimes[i] goes to the i-th tracker.
    /// </summary>
    private static void SetLastRevealTimes(List<DateTime> revealTimes)
    {
        for (int i = 0; i < DailyPopups.Count; i++)
        {
            DailyPopups[i].lastReveal = revealTimes[i];
        }
    }
}

/// <summary>
/// Base for a popup that may appear once per RefreshRate; subclasses override Name, RefreshRate and
/// CreatePopup.
/// </summary>
public class DailyPopupTracker
{
    public virtual string Name { get; private set; }
    public virtual TimeSpan RefreshRate { get; private set; }
    public DateTime lastReveal;

    public bool CanShow()
    {
        // True once more than RefreshRate has passed since lastReveal, measured in local time.
        // With a 24-hour rate, a reveal 25 hours ago allows showing and one 23 hours ago does not.
        return (DateTime.Now - lastReveal) > RefreshRate;
    }

    public void SetLastReveal()
    {
        lastReveal = DateTime.Now;
    }

    /// <summary>
    /// Overrides deliver the built popup through callback, possibly later; this base version only
    /// logs an error and does not invoke it.
    /// </summary>
    public virtual void CreatePopup(Action<Popup> callback)
    {
        Debug.LogError("Popup creation not implemented");
    }
}

public class SendLivesTracker : DailyPopupTracker
{
    /// <summary>
    /// Upper bound on how many friends are placed in the popup.
    /// </summary>
    private const int PeopleDisplayed = 5;
    /// <summary>
    /// A friend whose returned value is below this counts as needing lives.
    /// </summary>
    private const int DesiredLives = 5;
    public override TimeSpan RefreshRate
    {
        get { return new TimeSpan(24,0,0); }
    }

    public override string Name
    {
        get { return "SendLives"; }
    }

    public override void CreatePopup(Action<Popup> callback)
    {
        List<string> friendIds = SocialConduit.friendIds;
        
        //check how many runs out of lives
        var parameters = new Dictionary<string, object>
        {
            {"Class","User"},
            {"Key","facebookId"},
            {"Value",friendIds}
        };
        
        // Asks the server for one value per id in friendIds; indices into the returned list are
        // used below as indices into friendIds.
        Server.CloudCall<int>("FetchFriendLivesState", parameters,
            delegate(ServerResult<IList<int>> result)
            {
                var scores = result.payload;
                List<int> emptyFriends = new List<int>();
                List<int> numbersRemaining = new List<int>();
                
                //separate friends with a life used
                for (int i = 0; i < scores.Count; i++)
                {
                    // Example: scores [5, 3, 5, 0] give emptyFriends [1, 3].
                    if (scores[i] < DesiredLives)
                        emptyFriends.Add(i);
                }

                //select random friends (unusual circumstance that we get few results)
                for (int i = 0; i < Mathf.Min(scores.Count, PeopleDisplayed); i++)
                {
                    // Fills up to min(scores.Count, 5) distinct indices. The first draw for each
                    // slot is uniform over all friends. A draw that repeats a chosen index is
                    // redrawn from emptyFriends while the slot number is below emptyFriends.Count,
                    // and from all friends otherwise.
                    int randomId = UnityEngine.Random.Range(0, scores.Count);
                    while (numbersRemaining.Contains(randomId))
                    {
                        if (i < emptyFriends.Count)
                            randomId = emptyFriends[UnityEngine.Random.Range(0, emptyFriends.Count)];
                        else
                            randomId = UnityEngine.Random.Range(0, scores.Count);
                    }
                    numbersRemaining.Add(randomId);
                }

                //Load their data and array it to the box
                List<ISocialUser> usersbyId = new List<ISocialUser>();

                for (int i = 0; i < numbersRemaining.Count; i++)
                {
                    // Maps each chosen index back to its friend id and looks the user up in
                    // friendRegister, keeping the draw order.
                    usersbyId.Add(SocialConduit.friendRegister[friendIds[numbersRemaining[i]]]);
                }
                
                Popup popup = new SendLivesPopup(usersbyId.ToArray());
                if (callback != null)
                {
                    callback(popup);
                }
            });
    }
}

/// <summary>
/// Offers the invite popup every 24 hours and builds it synchronously.
/// </summary>
public class InviteFriendsTracker : DailyPopupTracker
{
    public override TimeSpan RefreshRate
    {
        get { return new TimeSpan(24, 0, 0); }
    }

    public override string Name
    {
        get { return "InviteFriends"; }
    }

    public override void CreatePopup(Action<Popup> callback)
    {
        if (callback != null)
        {
            callback(new InviteFriendsPopup());
        }
    }
}

/// <summary>
/// Same 24-hour pattern, building a send-moves popup.
/// </summary>
public class SendMovesTracker : DailyPopupTracker
{
    public override TimeSpan RefreshRate
    {
        get { return new TimeSpan(24, 0, 0); }
    }

    public override string Name
    {
        get { return "SendMoves"; }
    }

    public override void CreatePopup(Action<Popup> callback)
    {
        if (callback != null)
        {
            callback(new SendMovesPopup());
        }
    }
}
