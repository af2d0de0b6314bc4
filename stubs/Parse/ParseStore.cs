// Stand-in for the Parse SDK and the game's Parse server: the server's store, held in this process and
// kept in a file between runs (ParseServerFile.cs) (ParseStore is the stand-in's own API for tests and
// the host, not a Parse API), plus what the SDK types share: the class registry, value encoding/conversion
// and the tasks, which all run on the frame loop's scheduler so they complete in frame order, or fail with
// the error the server's setting names (no connection or the request limit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    /// <summary>
    /// The server side, kept in a file between runs (ParseServerFile.cs). Each class is a list of rows in the order they were made; a row is a
    /// dictionary of stored fields plus "objectId", "createdAt" and "updatedAt". Stored values are
    /// string, bool, long, double, DateTime (UTC), byte[], ParseFile, ParseACL, List&lt;object&gt;,
    /// Dictionary&lt;string, object&gt; and pointers (a dictionary with "__type" = "Pointer",
    /// "className" and "objectId", as in Parse's JSON).
    /// </summary>
    public static class ParseStore
    {
        static readonly Dictionary<string, List<Dictionary<string, object>>> classes = new Dictionary<string, List<Dictionary<string, object>>>();
        static System.Random random = new System.Random(1);

        static Dictionary<string, object> config = new Dictionary<string, object>();
        static long error;
        static bool loaded;

        /// <summary>Values ParseConfig.GetAsync hands out; an absent key leaves the code's default.</summary>
        public static Dictionary<string, object> Config
        {
            get { Load(); return config; }
            private set { config = value; }
        }

        /// <summary>The server's setting "error": every call fails with this Parse error code, 100 no connection or 155 the request limit; 0 answers.</summary>
        public static long Error
        {
            get { Load(); return error; }
            set { Load(); error = value; }
        }

        /// <summary>Empties the server and forgets the signed-in user and the fetched config.</summary>
        public static void Reset()
        {
            loaded = true;
            classes.Clear();
            Config = new Dictionary<string, object>();
            error = 0;
            random = new System.Random(1);
            ParseUser.current = null;
            ParseConfig.current = null;
            Keep();
        }

        /// <summary>The live rows of a class (users are "_User"); an unknown class has none.</summary>
        public static IList<Dictionary<string, object>> Objects(string className)
        {
            return Rows(className);
        }

        /// <summary>The row a class and objectId name, or null.</summary>
        public static Dictionary<string, object> Find(string className, string objectId)
        {
            return Rows(className).FirstOrDefault(r => (string)r["objectId"] == objectId);
        }

        /// <summary>The row a stored pointer points at, or null.</summary>
        public static Dictionary<string, object> Follow(object pointer)
        {
            return IsPointer(pointer) ? Find((string)((IDictionary)pointer)["className"], (string)((IDictionary)pointer)["objectId"]) : null;
        }

        /// <summary>Stores a new row made of these fields (values as a ParseObject would take them); returns its objectId.</summary>
        public static string Add(string className, IDictionary<string, object> fields)
        {
            var obj = new ParseObject(className);
            foreach (var field in fields) obj[field.Key] = field.Value;
            Save(obj, true);
            Keep();
            return obj.ObjectId;
        }

        /// <summary>Saves an object (and the objects it holds) at once, without a task.</summary>
        public static void Add(ParseObject obj)
        {
            Save(obj, true);
            Keep();
        }

        #region Rows

        internal static List<Dictionary<string, object>> Rows(string className)
        {
            Load();
            List<Dictionary<string, object>> rows;
            if (!classes.TryGetValue(className, out rows)) classes[className] = rows = new List<Dictionary<string, object>>();
            return rows;
        }

        internal static string NewId(int length = 10)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var id = new char[length];
            for (int i = 0; i < length; i++) id[i] = chars[random.Next(chars.Length)];
            return new string(id);
        }

        internal static Dictionary<string, object> Pointer(string className, string objectId)
        {
            return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", className }, { "objectId", objectId } };
        }

        internal static Dictionary<string, object> Pointer(string className, Dictionary<string, object> row)
        {
            return Pointer(className, (string)row["objectId"]);
        }

        internal static bool IsPointer(object value)
        {
            var d = value as IDictionary;
            return d != null && d.Contains("__type") && "Pointer".Equals(d["__type"]);
        }

        /// <summary>Reads back the server kept in its file (ParseServerFile.cs), once, at the first use in this run.</summary>
        static void Load()
        {
            if (loaded) return;
            loaded = true;
            var kept = ParseServerFile.Read();
            if (kept == null) return;
            foreach (var c in (Dictionary<string, object>)kept.GetValueOrDefault("classes", new Dictionary<string, object>()))
                classes[c.Key] = ((List<object>)c.Value).Cast<Dictionary<string, object>>().ToList();
            config = (Dictionary<string, object>)kept.GetValueOrDefault("config", config);
            error = (long)kept.GetValueOrDefault("error", 0L);
            random = new System.Random(classes.Values.Sum(rows => rows.Count) + 1);
        }

        /// <summary>Writes the server to its file, after each call to it.</summary>
        static void Keep()
        {
            Load();
            ParseServerFile.Write(classes, config, error);
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes an object and, first, every object reachable from it that is new or changed. A new
        /// row takes all the object's fields; a known row takes the changed ones.
        /// </summary>
        internal static void Save(ParseObject root, bool signUp = false)
        {
            var order = new List<ParseObject>();
            Collect(root, order, new HashSet<object>(ReferenceEqualityComparer.Instance));
            foreach (var obj in order)
            {
                if (obj.ObjectId != null && obj.dirty.Count == 0 && obj != root) continue;
                if (obj is ParseUser && obj.ObjectId == null && !(signUp && obj == root))
                    throw new ParseException(ParseException.ErrorCode.MustCreateUserThroughSignup, "new users must be created through sign up");
                Write(obj);
            }
        }

        static void Collect(object value, List<ParseObject> order, HashSet<object> seen)
        {
            if (value == null || value is string || value is byte[]) return;
            var obj = value as ParseObject;
            if (obj != null)
            {
                if (!seen.Add(obj)) return;
                foreach (var v in obj.data.Values.ToList()) Collect(v, order, seen);
                order.Add(obj);
            }
            else if (value is IDictionary)
            {
                foreach (var v in ((IDictionary)value).Values) Collect(v, order, seen);
            }
            else if (value is IEnumerable)
            {
                foreach (var v in (IEnumerable)value) Collect(v, order, seen);
            }
        }

        static void Write(ParseObject obj)
        {
            var rows = Rows(obj.ClassName);
            var row = obj.ObjectId == null ? null : Find(obj.ClassName, obj.ObjectId);
            if (obj.ObjectId != null && row == null)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "object not found for update");
            var keys = row == null ? obj.data.Keys.ToList() : obj.dirty.ToList();
            if (obj is ParseUser)
            {
                object name, email;
                if (keys.Contains("username") && obj.data.TryGetValue("username", out name) && rows.Any(r => r != row && Equals(Get(r, "username"), name)))
                    throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
                if (keys.Contains("email") && obj.data.TryGetValue("email", out email) && !string.IsNullOrEmpty(email as string) && rows.Any(r => r != row && Equals(Get(r, "email"), email)))
                    throw new ParseException(ParseException.ErrorCode.EmailTaken, "the email address " + email + " has already been taken");
            }
            var now = DateTime.UtcNow;
            if (row == null)
            {
                row = new Dictionary<string, object> { { "objectId", NewId() }, { "createdAt", now } };
                rows.Add(row);
            }
            foreach (var key in keys)
            {
                object value;
                row[key] = obj.data.TryGetValue(key, out value) ? Encode(value) : null;
            }
            row["updatedAt"] = now;
            obj.ObjectId = (string)row["objectId"];
            obj.dirty.Clear();
            if (obj is ParseUser) obj.data.Remove("password");
        }

        internal static object Get(Dictionary<string, object> row, string key)
        {
            object value;
            return row != null && row.TryGetValue(key, out value) ? value : null;
        }

        #endregion

        #region Values

        /// <summary>A client value in its stored form.</summary>
        internal static object Encode(object value)
        {
            if (value == null || value is string || value is bool || value is ParseFile) return value;
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }
            if (value is byte[]) return ((byte[])value).Clone();
            if (value is ParseACL) return new ParseACL((ParseACL)value);
            var obj = value as ParseObject;
            if (obj != null)
            {
                if (obj.ObjectId == null) throw new ParseException(ParseException.ErrorCode.MissingObjectId, "a pointer to an unsaved object");
                return Pointer(obj.ClassName, obj.ObjectId);
            }
            if (value is float || value is double || value is decimal) return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (value is Enum) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is IConvertible && value.GetType().IsPrimitive) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is IDictionary)
            {
                var dict = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)value) dict[System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Encode(entry.Value);
                return dict;
            }
            if (value is IEnumerable)
            {
                var list = new List<object>();
                foreach (var item in (IEnumerable)value) list.Add(Encode(item));
                return list;
            }
            return value;
        }

        /// <summary>A stored value as a fresh client value: pointers become fetched objects.</summary>
        internal static object Decode(object value, int depth = 0)
        {
            if (IsPointer(value))
            {
                var d = (IDictionary)value;
                return Materialize((string)d["className"], Find((string)d["className"], (string)d["objectId"]), (string)d["objectId"], depth + 1);
            }
            if (value is byte[]) return ((byte[])value).Clone();
            if (value is ParseACL) return new ParseACL((ParseACL)value);
            if (value is IDictionary)
            {
                var dict = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)value) dict[(string)entry.Key] = Decode(entry.Value, depth);
                return dict;
            }
            if (value is IList)
            {
                var list = new List<object>();
                foreach (var item in (IList)value) list.Add(Decode(item, depth));
                return list;
            }
            return value;
        }

        internal static T Convert<T>(object value)
        {
            return (T)Convert(value, typeof(T));
        }

        /// <summary>A value as the CLR type the caller asks for (numbers, dates, nested lists, registered classes).</summary>
        internal static object Convert(object value, Type type)
        {
            if (IsPointer(value)) value = Decode(value);
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) return Convert(value, underlying);
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            if ((type.IsPrimitive || type == typeof(decimal)) && value is IConvertible && !(value is string))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsArray && value is IEnumerable && !(value is string))
            {
                var items = ((IEnumerable)value).Cast<object>().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if ((def == typeof(IList<>) || def == typeof(List<>) || def == typeof(ICollection<>) || def == typeof(IEnumerable<>)
                    || def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>)) && value is IEnumerable && !(value is string) && !(value is IDictionary))
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args[0]));
                    foreach (var item in (IEnumerable)value) list.Add(Convert(item, args[0]));
                    return list;
                }
                if ((def == typeof(IDictionary<,>) || def == typeof(Dictionary<,>) || def == typeof(IReadOnlyDictionary<,>)) && args[0] == typeof(string) && value is IDictionary)
                {
                    var dict = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                    foreach (DictionaryEntry entry in (IDictionary)value) dict[entry.Key] = Convert(entry.Value, args[1]);
                    return dict;
                }
            }
            throw new InvalidCastException("Unable to convert " + value.GetType().Name + " to " + type.Name + ".");
        }

        #endregion

        #region Classes

        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static readonly Dictionary<string, Type> registered = new Dictionary<string, Type>();
        static readonly Dictionary<(Type, string), string> fieldNames = new Dictionary<(Type, string), string>();
        static int scannedAssemblies = -1;

        /// <summary>The class name of a ParseObject type: its [ParseClassName], "_User" for users.</summary>
        internal static string ClassNameOf(Type type)
        {
            var attribute = type.GetCustomAttribute<ParseClassNameAttribute>(true);
            if (attribute != null) return attribute.ClassName;
            return typeof(ParseUser).IsAssignableFrom(type) ? "_User" : type.Name;
        }

        internal static void Register(Type type)
        {
            lock (typesByName) registered[ClassNameOf(type)] = type;
        }

        /// <summary>
        /// The subclass for a class name: the one registered with RegisterSubclass, else the
        /// [ParseClassName] subclass found in the loaded assemblies.
        /// </summary>
        internal static Type TypeFor(string className)
        {
            lock (typesByName)
            {
                Type found;
                if (registered.TryGetValue(className, out found)) return found;
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (assemblies.Length != scannedAssemblies)
                {
                    scannedAssemblies = assemblies.Length;
                    var mine = typeof(ParseObject).Assembly;
                    var myName = mine.GetName().Name;
                    foreach (var assembly in assemblies)
                    {
                        if (assembly != mine && !assembly.GetReferencedAssemblies().Any(a => a.Name == myName)) continue;
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (var type in types)
                        {
                            // Only subclasses of this copy of ParseObject (tests load the game more than once).
                            if (type.IsAbstract || !typeof(ParseObject).IsAssignableFrom(type)) continue;
                            var attribute = type.GetCustomAttribute<ParseClassNameAttribute>(false);
                            if (attribute != null) typesByName[attribute.ClassName] = type;
                        }
                    }
                }
                return typesByName.TryGetValue(className, out found) ? found : null;
            }
        }

        /// <summary>The stored key of a C# property: its [ParseFieldName], else the property name.</summary>
        internal static string FieldName(Type type, string propertyName)
        {
            lock (fieldNames)
            {
                string key;
                if (fieldNames.TryGetValue((type, propertyName), out key)) return key;
                key = propertyName;
                for (var t = type; t != null; t = t.BaseType)
                {
                    var property = t.GetProperty(propertyName, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (property == null) continue;
                    var attribute = property.GetCustomAttribute<ParseFieldNameAttribute>(true);
                    if (attribute != null) key = attribute.FieldName;
                    break;
                }
                return fieldNames[(type, propertyName)] = key;
            }
        }

        internal static ParseObject Create(string className)
        {
            var type = TypeFor(className);
            if (type != null) return (ParseObject)Activator.CreateInstance(type, true);
            return className == "_User" ? new ParseUser() : new ParseObject(className);
        }

        /// <summary>A fresh client object of the registered type holding a row's fields (no password).</summary>
        internal static ParseObject Materialize(string className, Dictionary<string, object> row, string objectId = null, int depth = 0)
        {
            var obj = Create(className);
            obj.ObjectId = row != null ? (string)row["objectId"] : objectId;
            if (row == null || depth > 16) return obj;
            foreach (var field in row)
            {
                if (field.Key == "objectId" || field.Key == "createdAt" || field.Key == "updatedAt" || field.Key == "password") continue;
                obj.data[field.Key] = Decode(field.Value, depth);
            }
            return obj;
        }

        #endregion

        #region Tasks

        /// <summary>The failure the setting Error names: the request limit for 155, else no connection.</summary>
        static ParseException Failure()
        {
            if (error == 155) return new ParseException(ParseException.ErrorCode.RequestLimitExceeded, "This application has exceeded its request limit.");
            return new ParseException(ParseException.ErrorCode.ConnectionFailed, "Could not connect to the server: the Internet connection appears to be offline.");
        }

        /// <summary>Work done by the server, at the next frame, on the frame loop's scheduler.</summary>
        internal static Task<T> Run<T>(Func<T> work, bool local = false)
        {
            return Task.Factory.StartNew(() =>
            {
                if (Error != 0 && !local) throw Failure();
                var result = work();
                Keep();
                return result;
            }, CancellationToken.None, TaskCreationOptions.None, EngineLoop.Scheduler);
        }

        internal static Task Run(Action work, bool local = false)
        {
            return Run<object>(() => { work(); return null; }, local);
        }

        #endregion
    }
}
