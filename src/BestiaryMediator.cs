/*
 * Keeps the bestiary unlock notification state in PlayerPrefs. The state is how many stars have
 * already been announced, when the bestiary was last seen, and a running count of unseen unlocks.
 * GetNextUnlock finds the entries whose star requirement lies above StarsNotified and at or below
 * the stars the user now owns. It adds how many there are to NotificationAmount, which raises
 * NotificationUpdate. PopupNextUnlock then moves StarsNotified up to StarsOwned, so a later scan
 * does not count the same entries again.
 */
using UnityEngine;

public static class BestiaryMediator {
    public delegate void BestiaryNotificationUpdate(int newAmount);

    private const string _NOTI_PREF = "BMStarsNoti";
    private const string _AMNT_PREF = "BMNotifAmnt";
    private const string _LAST_SEEN_PREF = "BMLastSeen";

    public static event BestiaryNotificationUpdate NotificationUpdate;

    public static int StarsNotified {
        private set { PlayerPrefs.SetInt(_NOTI_PREF, value); }
        get { return PlayerPrefs.GetInt(_NOTI_PREF, 0); }
    }

    public static int LastSeen {
        set { PlayerPrefs.SetInt(_LAST_SEEN_PREF, value); }
        get { return PlayerPrefs.GetInt(_LAST_SEEN_PREF, 0); }
    }

    public static int StarsOwned {
        get { return ParseModule.GameStateController.RetrieveUserTotalStarCount(); }
    }

    public static int NotificationAmount {
        // Persists the count first, then hands the same value to any NotificationUpdate
        // subscribers.
        private set { PlayerPrefs.SetInt(_AMNT_PREF, value); if (NotificationUpdate != null) NotificationUpdate(value); }
        get { return PlayerPrefs.GetInt(_AMNT_PREF, 0); }
    }


    /// <summary>
    /// Calling this again before StarsNotified moves up counts the same entries twice, because the
    /// window it scans has not changed.
    /// </summary>
    public static BestiaryEntry GetNextUnlock() {
        var toReturn = new BestiaryEntry();
        int notified = BestiaryMediator.StarsNotified;
        int star = BestiaryMediator.StarsOwned;
        int newAmount = 0;
        for (int c = 0, categoryCount = BestiaryData.GetCategoryCount(); c < categoryCount; c++) {
            for (int i = 0, entryCount = BestiaryData.GetEntryCount(c); i < entryCount; i++) {
                var cEntry = BestiaryData.GetEntry(c, i);
                // The window is (notified, star]. With notified 10 and star 25, entries needing 5,
                // 15, 20 and 30 give newAmount 2, and the entry needing 20 is returned.
                if (cEntry.starRequirement > notified && cEntry.starRequirement <= star) {
                    newAmount += 1;
                    // Among the matching entries, the one with the highest requirement wins.
                    if (cEntry.starRequirement > toReturn.starRequirement) {
                        toReturn = cEntry;
                    }
                }
            }
        }

        if (newAmount > 0) {
            NotificationAmount += newAmount;
            return toReturn;
        }
        // A requirement of -1 marks the case where no new entry fell inside the window.
        return new BestiaryEntry() { starRequirement = -1 };
    }

    public static void PopupNextUnlock() {
        var unlock = GetNextUnlock();
        if (unlock.IsInvalid) return;

        // Moving up the watermark here is what stops the same unlocks from being counted or shown
        // again.
        StarsNotified = StarsOwned;
        var popup = new BestiaryUnlockPopup(unlock);
        UserInterface.System.PopupMachine.Spawn(popup, false);
    }

    public static void ResetNotifications() {
        NotificationAmount = 0;
    }
}
