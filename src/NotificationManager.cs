/*
 * Schedules and cancels the game's local notifications: the goblin's roadblock gate opening and
 * the lives being full. It keeps what it has scheduled; showing a notification when it falls due
 * is the device's part, so scheduling and cancelling are written to the log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationManager
{
    #region Statics

    private const string _GOBLIN = "Goblin";
    private const string _LIVES = "Lives";

    /// <summary>
    /// A notification handed to the device: what it is for and when it shows.
    /// </summary>
    private struct LocalNotification
    {
        public string kind;
        public DateTime fireTime;
    }

    /// <summary>
    /// The notifications scheduled and not yet cancelled.
    /// </summary>
    private static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

    #endregion

    #region Methods

    /// <summary>
    /// Tells the player when the goblin's gate opens, replacing an earlier goblin notification.
    /// </summary>
    /// <param name="secondsLeft">Seconds until the gate opens.</param>
    public static void SetGoblinNotification(int secondsLeft)
    {
        Cancel(_GOBLIN);

        LocalNotification notification = new LocalNotification
        {
            kind = _GOBLIN,
            fireTime = DateTime.UtcNow.AddSeconds(secondsLeft)
        };
        _scheduled.Add(notification);

        Debug.Log("NotificationManager - Scheduled " + notification.kind + " notification for " + notification.fireTime + " UTC.");
    }

    public static void CancelGoblinNotification()
    {
        Cancel(_GOBLIN);
    }

    public static void CancelLivesNotification()
    {
        Cancel(_LIVES);
    }

    /// <summary>
    /// Cancels every local notification scheduled.
    /// </summary>
    public static void CancelLocalNotifcations()
    {
        _scheduled.Clear();
        Debug.Log("NotificationManager - Cancelled all local notifications.");
    }

    private static void Cancel(string kind)
    {
        if (_scheduled.RemoveAll(notification => notification.kind == kind) > 0)
        {
            Debug.Log("NotificationManager - Cancelled " + kind + " notification.");
        }
    }

    #endregion
}
