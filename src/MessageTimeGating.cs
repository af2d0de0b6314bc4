/*
 * Limits how often a message of one type can go to one id, allowing one send per 24 hours. The
 * table maps id to type to the last UTC send time. It loads lazily from the "MessageGates" file
 * and is written back whole after every update or clear. CanSendMessage only sees sends that were
 * stamped through UpdateMessageGating.
 */
using System;
using System.Collections.Generic;


public static class MessageTimeGating
{
    private const string FileName = "MessageGates";

    private static Dictionary<string, Dictionary<string, DateTime>> _messageGates;
    /// <summary>
    /// Types listed here skip the time gate entirely.
    /// </summary>
    private static List<string> unrestrictedList = new List<string>()
    {
        "Challenge",
    };

    public static Dictionary<string, Dictionary<string, DateTime>> MessageGates
    {
        get
        {
            // When no file exists, the table starts empty, and nothing is written until an update
            // or a clear.
            if (_messageGates == null)
            {
                if (FileIO.FileExists(FileName))
                {
                    var bytes = FileIO.ReadFromDisk<string>(FileName);
                    _messageGates = FileIO.Deserialize<Dictionary<string, Dictionary<string, DateTime>>>(bytes);
                }
                else
                {
                    _messageGates = new Dictionary<string, Dictionary<string, DateTime>>();
                }
            }
            return _messageGates;
        }
    }

    public static bool CanSendMessage(string id, string messageType)
    {
        if (unrestrictedList.Contains(messageType))
            return true;

        if (!MessageGates.ContainsKey(id))
            return true;

        if (!MessageGates[id].ContainsKey(messageType))
            return true;

        var date = MessageGates[id][messageType];
        // The check is strictly more than 24 hours. A send at 10:00 UTC checked at exactly 10:00
        // the next day gives 24h, so it still returns false.
        if (DateTime.UtcNow - date > new TimeSpan(24, 0, 0))
            return true;

        return false;
    }

    public static void UpdateMessageGating(string id, string messageType)
    {
        if (!MessageGates.ContainsKey(id))
            MessageGates.Add(id, new Dictionary<string, DateTime>());

        // Stores the current time, overwriting any earlier one, and then persists the whole table.
        if (!MessageGates[id].ContainsKey(messageType))
            MessageGates[id].Add(messageType, DateTime.UtcNow);
        else
            MessageGates[id][messageType] = DateTime.UtcNow;
        var bytes = FileIO.Serialize(MessageGates);
        FileIO.WriteToDisk(bytes, FileName);
    }

    public static void ClearMessageGating()
    {
        // Replaces the cached table as well as the file, so a later read does not bring back the
        // old entries.
        _messageGates = new Dictionary<string, Dictionary<string, DateTime>>();
        var bytes = FileIO.Serialize(_messageGates);
        FileIO.WriteToDisk(bytes, FileName);
    }
}
