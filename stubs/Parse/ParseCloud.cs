// Stand-in for the Parse SDK and the game's Parse cloud code: ParseCloud.CallFunctionAsync and each
// cloud function the game calls, doing the plain storage work its name and parameters say over the
// in-process store. Results are converted into the CLR shape the caller asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseCloud
    {
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            // Unlike the SDK, which sends the call to the Parse server and runs the cloud code
            // there, this runs the function in this process against ParseStore, encoding the
            // parameters and converting the result to T here.
            return ParseStore.Run(() =>
            {
                var encoded = (Dictionary<string, object>)ParseStore.Encode(parameters ?? new Dictionary<string, object>());
                return ParseStore.Convert<T>(CloudFunctions.Call(name, encoded));
            });
        }
    }

    /// <summary>
    /// The cloud functions. Parameters come as the code sends them: "Class" ("User" is the "_User"
    /// class), "Key" (a field; case is not significant, "facebookId" is the user's Facebook id) and
    /// "Value" (one value, or a list of them for the functions about several friends).
    /// </summary>
    static class CloudFunctions
    {
        internal static object Call(string name, Dictionary<string, object> p)
        {
            switch (name)
            {
                case "countParseObject":
                    return (long)Matching(p).Count();
                case "fetchUsername":
                    return ParseStore.Get(Matching(p).FirstOrDefault(), "username");
                case "deleteObject":
                    {
                        var row = Matching(p).FirstOrDefault();
                        if (row != null) ParseStore.Rows(ClassOf(p)).Remove(row);
                        return null;
                    }
                case "fetchUserModifiedAt":
                    return Field(Single(p), "modifiedAt") ?? default(DateTime);
                case "fetchUserData":
                    return ParseStore.Pointer(ClassOf(p), Single(p));
                case "fetchMessages":
                    {
                        var inbox = Inbox(Single(p));
                        var texts = inbox.Select(m => m is byte[] ? (object)Encoding.UTF8.GetString((byte[])m) : m).ToList();
                        inbox.Clear();
                        return texts;
                    }
                case "fetchMessageCount":
                    return (long)Inbox(Single(p)).Count;
                case "sendMessage":
                    {
                        var message = Encoding.UTF8.GetBytes((string)Param(p, "Message") ?? string.Empty);
                        foreach (var recipient in Values(Param(p, "Value")))
                            foreach (var row in Where(ClassOf(p), KeyOf(p), recipient))
                                Inbox(row).Add(message.Clone());
                        return null;
                    }
                case "fetchUserScore":
                    {
                        var row = Where(ClassOf(p), KeyOf(p), Param(p, "Value")).FirstOrDefault();
                        var maps = Field(GameState(row), "scores");
                        return At(At(At(maps, Param(p, "MapId")), Param(p, "QuestId")), Param(p, "PuzzleId")) ?? 0.0;
                    }
                case "fetchFriendScores":
                    {
                        var mapIds = Values(Param(p, "MapIds"));
                        return Values(Param(p, "Value")).Select(id =>
                        {
                            var maps = Field(GameState(Where(ClassOf(p), KeyOf(p), id).FirstOrDefault()), "scores");
                            return (object)mapIds.Select(map => At(maps, map) ?? new List<object>()).ToList();
                        }).ToList();
                    }
                case "fetchUserProgress":
                    return Stars(Where(ClassOf(p), KeyOf(p), Param(p, "Value")).FirstOrDefault());
                case "fetchUsersProgress":
                    return Values(Param(p, "Value")).Select(id => (object)Stars(Where(ClassOf(p), KeyOf(p), id).FirstOrDefault())).ToList();
                case "FetchFriendLivesState":
                    return Values(Param(p, "Value")).Select(id => Field(GameState(Where(ClassOf(p), KeyOf(p), id).FirstOrDefault()), "lives") ?? 0L).ToList();
                case "fetchClassData":
                    return ParseStore.Rows(ClassOf(p)).Select(row => (object)ParseStore.Pointer(ClassOf(p), row)).ToList();
                case "fetchObjects":
                    {
                        var wanted = Values(Param(p, "Values"));
                        var field = (string)Param(p, "Field");
                        return ParseStore.Rows(ClassOf(p)).Where(row => wanted.Any(w => Same(Field(row, field), w)))
                            .Select(row => (object)ParseStore.Pointer(ClassOf(p), row)).ToList();
                    }
                case "FetchAnnouncement":
                    {
                        // The announcement of highest priority (the newest among equals) that is not among those already read.
                        var className = (string)Param(p, "Class") ?? "Announcement";
                        var key = KeyOf(p) ?? "objectId";
                        var read = Values(Param(p, "Value"));
                        var rows = ParseStore.Rows(className);
                        var next = rows.Where(row => !read.Any(r => Same(Field(row, key), r)))
                            .OrderByDescending(row => Convert.ToDouble(Field(row, "priority") ?? 0L)).ThenByDescending(row => rows.IndexOf(row)).FirstOrDefault();
                        return next == null ? null : ParseStore.Pointer(className, next);
                    }
                case "CheckAssetLibrary":
                    {
                        // The names of the assets changed since the given time.
                        var since = Param(p, "DateTime") as DateTime? ?? DateTime.MinValue;
                        return ParseStore.Rows(ClassOf(p)).Where(row => (DateTime)row["updatedAt"] > since).Select(row => Field(row, "name")).ToList();
                    }
                default:
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
            }
        }

        static object Param(Dictionary<string, object> p, string name)
        {
            return ParseStore.Get(p, name);
        }

        static string ClassOf(Dictionary<string, object> p)
        {
            var className = (string)Param(p, "Class");
            return className == null || className == "User" ? "_User" : className;
        }

        static string KeyOf(Dictionary<string, object> p)
        {
            return (string)Param(p, "Key");
        }

        /// <summary>A list parameter's items; a single value counts as a list of one.</summary>
        static List<object> Values(object value)
        {
            if (value == null) return new List<object>();
            return value as List<object> ?? new List<object> { value };
        }

        /// <summary>A row's field; case does not matter, and "facebookId" reads the user's Facebook id.</summary>
        static object Field(Dictionary<string, object> row, string key)
        {
            if (row == null || key == null) return null;
            object value;
            if (row.TryGetValue(key, out value)) return value;
            foreach (var field in row)
                if (string.Equals(field.Key, key, StringComparison.OrdinalIgnoreCase)) return field.Value;
            if (key == "facebookId") return Field(row, "socialNetworkId") ?? ParseFacebookUtils.FacebookId(Field(row, "authData"));
            return null;
        }

        static bool Same(object stored, object wanted)
        {
            return ParseQuery<ParseObject>.Matches(stored, wanted);
        }

        static IEnumerable<Dictionary<string, object>> Where(string className, string key, object value)
        {
            return ParseStore.Rows(className).Where(row => Same(Field(row, key), value)).ToList();
        }

        static IEnumerable<Dictionary<string, object>> Matching(Dictionary<string, object> p)
        {
            return Where(ClassOf(p), KeyOf(p), Param(p, "Value"));
        }

        /// <summary>The one row the parameters name; none fails as "object not found".</summary>
        static Dictionary<string, object> Single(Dictionary<string, object> p)
        {
            var row = Matching(p).FirstOrDefault();
            if (row == null)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "object not found: no " + Param(p, "Class") + " with " + KeyOf(p) + " " + Param(p, "Value"));
            return row;
        }

        static Dictionary<string, object> GameState(Dictionary<string, object> user)
        {
            return ParseStore.Follow(Field(user, "gameState"));
        }

        /// <summary>The messages waiting for a user (its Messages object's "bytes"), made if it has none.</summary>
        static List<object> Inbox(Dictionary<string, object> user)
        {
            var messages = ParseStore.Follow(Field(user, "messages"));
            if (messages == null)
            {
                var id = ParseStore.Add("Messages", new Dictionary<string, object> { { "bytes", new List<object>() } });
                messages = ParseStore.Find("Messages", id);
                user["messages"] = ParseStore.Pointer("Messages", id);
            }
            var bytes = ParseStore.Get(messages, "bytes") as List<object>;
            if (bytes == null) messages["bytes"] = bytes = new List<object>();
            messages["updatedAt"] = DateTime.UtcNow;
            return bytes;
        }

        static object At(object list, object index)
        {
            var items = list as IList;
            if (items == null || index == null) return null;
            var i = Convert.ToInt32(index);
            return i >= 0 && i < items.Count ? items[i] : null;
        }

        /// <summary>A user's total stars: the sum of its game state's "stars".</summary>
        static long Stars(Dictionary<string, object> user)
        {
            long total = 0;
            Action<object> add = null;
            add = value =>
            {
                if (value is IList) foreach (var item in (IList)value) add(item);
                else if (value is long || value is double) total += Convert.ToInt64(value);
            };
            add(Field(GameState(user), "stars"));
            return total;
        }
    }
}
