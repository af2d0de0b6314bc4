/*
 * Exposes one static facade through which game code reaches the Parse backend, plus helpers for
 * handling its failures and for returning work to Unity's main thread. Every Server method
 * forwards its arguments to a single lazily created IServer implementation, so callers never hold
 * that object themselves. Results come back through callbacks carrying ServerResult or
 * ServerResult<T>, which hold a success flag, an error string and, in the generic form, a payload.
 * Exception and ValidateException turn an AggregateException into log lines, analytics events,
 * offline-mode switches or a message string. ThreadManager queues actions from any thread and runs
 * them in order during Unity's Update.
 */
using System;
using System.Collections.Generic;
using Parse;
using DateTime = System.DateTime;
using Task = System.Threading.Tasks.Task;

namespace ParseModule
{
    /// <summary>
    /// Every member is static, so callers use it without an instance; the only state is the cached
    /// Interface.
    /// </summary>
    public class Server
    {
        /// <summary>
        /// Backing field for Interface; it stays null until the first Server call reads Interface.
        /// </summary>
        private static IServer _interface;

        private static IServer Interface
        {
            // The ?? assignment runs only while the field is null, so the ParseWrapper made on
            // first access is reused by every forwarding method below.
            get { return _interface ?? (_interface = new ParseWrapper()); }
        }

        /// <summary>
        /// The generic arguments only shape the types passed on; T2 must derive from ParseObject,
        /// so the callback's payload is a Parse object subclass.
        /// </summary>
        public static void FetchParseObject<T1, T2>(string className, string field, T1 value, Action<ServerResult<T2>> callback)
            where T2 : ParseObject
        {
            Interface.FetchParseObject(className, field, value, callback);
        }

        /// <summary>
        /// Same shape as FetchParseObject, but it takes a list of values and delivers an IList of
        /// results.
        /// </summary>
        public static void FetchParseObjects<T1, T2>(string className, string field, List<T1> value, Action<ServerResult<IList<T2>>> callback)
            where T2 : ParseObject
        {
            Interface.FetchParseObjects(className, field, value, callback);
        }

        /// <summary>
        /// The count arrives in the callback's payload rather than as a return value.
        /// </summary>
        public static void CountParseObject<T>(string className, string field, T value, Action<ServerResult<int>> callback)
        {
            Interface.CountParseObject(className, field, value, callback);
        }

        /// <summary>
        /// The callback may be omitted, in which case null is handed to the wrapper as is.
        /// </summary>
        public static void SaveParseObject(ParseObject parseObject, Action<ServerResult> callback = null)
        {
            Interface.SaveParseObject(parseObject, callback);
        }

        public static void SaveUser(ServerData.User serverUser)
        {
            // Overload with no callback, for callers that do not need the outcome of the save.
            Interface.SaveServerUser(serverUser);
        }

        public static void SaveUser(ServerData.User serverUser, Action<ServerResult> callback)
        {
            Interface.SaveServerUser(serverUser, callback);
        }

        public static ServerData.User FetchCurrentUser()
        {
            // Returns synchronously, unlike most methods here, which report through callbacks.
            return Interface.FetchCurrentUser();
        }

        public static void LoginUser(string username, string password, Action<ServerResult> callback)
        {
            Interface.LoginUser(username, password, callback);
        }

        public static void LogoutUser(Action<ServerResult> callback = null)
        {
            // The callback is optional, as with SaveParseObject.
            Interface.LogoutUser(callback);
        }

        public static void SignUpUser(ServerData.User serverUser, Action<ServerResult> callback)
        {
            Interface.SignUpUser(serverUser, callback);
        }

        public static void RequestPasswordReset(string email)
        {
            // There is no callback, so this call gives the caller no success or failure report.
            Interface.RequestPasswordReset(email);
        }

        public static bool IsUserLoggedIn()
        {
            return Interface.IsUserLoggedIn();
        }

        public static void LoginWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback)
        {
            // Facebook identity is passed as user id, access token and token expiry;
            // SignUpWithFacebook and LinkFacebookWithUser take the same three values.
            Interface.LoginWithFacebook(userId, accessToken, accessTokenExpiry, callback);
        }

        public static void SignUpWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback)
        {
            Interface.SignUpWithFacebook(userId, accessToken, accessTokenExpiry, callback);
        }

        public static bool IsLinkedWithFacebook(ServerData.User serverUser)
        {
            // Returns a bool directly instead of reporting through a callback.
            return Interface.IsLinkedWithFacebook(serverUser);
        }

        public static void LinkFacebookWithUser(ServerData.User serverUser, string userId, string accessToken, DateTime accessTokenExpiry,
            Action<ServerResult> callback)
        {
            Interface.LinkFacebookWithUser(serverUser, userId, accessToken, accessTokenExpiry, callback);
        }

        public static void UnLinkFacebookWithUser(ServerData.User serverUser, Action<ServerResult> callback)
        {
            Interface.UnLinkFacebookWithUser(serverUser, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult> callback)
        {
            // The CloudCall overloads differ only in the callback's result type; C# picks one from
            // the callback's declared type at compile time, and each forwards to the IServer
            // overload of the same shape.
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<Int32>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<float>> callback)
        {
          	Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<string>> callback)
        {
           	Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<DateTime>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ParseObject>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall<T>(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<T>>> callback)
        {
            // Used for list types with no dedicated overload; for example an
            // Action<ServerResult<IList<int>>> binds to the non-generic IList<int> overload below,
            // because C# prefers a non-generic method when both fit equally well.
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict,
            Action<ServerResult<ServerData.Announcement>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ServerData.User>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<byte[]>>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<int>>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<string>>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<IList<IList<IList<float>>>>>> callback)
        {
            // Four levels of nested float lists; compare GameState.Scores, which holds three.
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict,
            Action<ServerResult<IList<ServerData.VirtualProduct>>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static void CloudCall(string functionName, IDictionary<string, object> dict,
            Action<ServerResult<IList<ServerData.FiatProduct>>> callback)
        {
            Interface.CloudCall(functionName, dict, callback);
        }

        public static ParseConfig FetchConfig()
        {
            // Synchronous fetch, used by the lazy getter of Config.ParseConfig.
            return Interface.FetchConfig();
        }

        public static void RetrieveConfig(Action<ParseConfig> callback)
        {
            // Callback form of FetchConfig; the callback receives the ParseConfig itself rather
            // than a ServerResult, so it carries no success flag or error text.
            Interface.RetrieveConfig(callback);
        }

        public static void Exception(AggregateException exception)
        {
            // Each inner exception is handled on its own, so one AggregateException can fire
            // several analytics events and several offline-mode switches.
            for (int i = 0; i < exception.InnerExceptions.Count; i++)
            {
                string message;
                try
                {
                    // The cast throws for any inner exception that is not a ParseException, and
                    // the catch then handles it as a generic exception.
                    ParseException innerException = (ParseException)exception.InnerExceptions[i];
                    // Both the message and the numeric code are logged, but only the message feeds
                    // the keyword checks below.
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server : Parse Exception message: " + innerException.Message);
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server : Parse Exception code: " + innerException.Code);
                    message = innerException.Message;
                }
                catch
                {
                    Exception innerException = exception.InnerExceptions[i];
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server : Generic Exception message: " + innerException);
                    // ToString includes the exception type and stack trace, so the keyword checks
                    // below scan that text as well.
                    message = innerException.ToString();
                }

                // The checks run in order and the first match wins, using case-sensitive substring
                // tests; a message containing both "Could not connect" and "404" counts only as a
                // lost connection.
                if (message.Contains("resolve host") || message.Contains("Could not connect") ||
                    message.Contains("connection was lost") || message.Contains("appears to be offline") ||
                    message.Contains("hostname could not be found"))
                {
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server Exception : Could not resolve host - Application has lost internet connectivity. " +
                        message);
                    AnalyticsEventHandler.parseException.FireEvent("No Internet Connection");
                    // Starts Reachability's timed offline mode without showing a popup, unlike the
                    // request-limit branch.
                    Reachability.TempOfflineMode();
                }
                else if (message.Contains("404"))
                {
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server Exception : " + message);
                    AnalyticsEventHandler.parseException.FireEvent("404 Not Found");
                }
                else if (message.Contains("400"))
                {
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server Exception : " + message);
                    AnalyticsEventHandler.parseException.FireEvent("400 Bad Request");
                }
                else if (message.Contains("155") || message.Contains("request limit"))
                {
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server Exception : " + message);
                    // Reached when the text contains "155" or "request limit"; besides the offline
                    // switch, this branch also spawns the offline popup.
                    AnalyticsEventHandler.parseException.FireEvent("155 Request Limit Exceeded");
                    Reachability.TempOfflineMode();
                    Reachability.ShowOfflinePopup();
                }
                else
                {
                    if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                        UnityEngine.Debug.LogWarning("Server Exception : " + message);
                    // Any message that matches none of the keywords is reported under one generic
                    // label.
                    AnalyticsEventHandler.parseException.FireEvent("Unknown Error");
                }
            }
        }

        /// <summary>
        /// Only the first inner exception is read: a ParseException yields its Message, while any
        /// other type falls into the catch, is logged, and yields the fixed text "Unknown Error".
        /// </summary>
        public static string ValidateException(AggregateException exception)
        {
            try
            {
                var ex = (ParseException)exception.InnerExceptions[0];
                return ex.Message;
            }
            catch
            {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                    UnityEngine.Debug.LogWarning("Server : Exception received " + exception.InnerExceptions[0].Message);
                return "Unknown Error";
            }
        }

    }

    /// <summary>
    /// Carries an outcome to Action&lt;ServerResult&lt;T&gt;&gt; callbacks as three public fields;
    /// nothing here ties payload or error to isSuccessful, so readers check the flag themselves.
    /// </summary>
    public class ServerResult<T>
    {
        public bool isSuccessful;
        public T payload;
        public string error;
    }

    /// <summary>
    /// Non-generic form for callbacks that receive no payload.
    /// </summary>
    public class ServerResult
    {
        public bool isSuccessful;
        public string error;
    }

    /// <summary>
    /// Lets code on other threads hand work to Unity's main thread, where Update drains the queue
    /// once per frame.
    /// </summary>
    public class ThreadManager : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Set by Init; SendToMainThread dereferences it, so Init has to run before any action is
        /// queued.
        /// </summary>
        private static ThreadManager Instance { get; set; }
        /// <summary>
        /// Shared between the threads that add actions and Update; every add and every remove
        /// happens under a lock on this list.
        /// </summary>
        private readonly List<Action> _actions = new List<Action>();

        public static void Init()
        {
            // Repeated calls do nothing more, because a later call finds Instance already set.
            if (Instance == null)
            {
                // Create our GameObject
                UnityEngine.GameObject parent = new UnityEngine.GameObject("ThreadManager");
                Instance = parent.AddComponent<ThreadManager>();
                // Keeps the component, and with it the queue, alive across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(Instance);
            }
        }

        public static void SendToMainThread(Action action)
        {
            // Locking on the list itself pairs with the lock in Update, so an add cannot
            // interleave with a removal.
            lock (Instance._actions)
            {
                Instance._actions.Add(action);
            }
        }

        private void Update()
        {
            // Count is read outside the lock while removal happens inside it; actions queued
            // during the drain, including by a running action, run in this same frame.
            while (_actions.Count > 0)
            {
                Action action;
                lock (_actions)
                {
                    // Taking from the front runs actions in the order they were queued.
                    action = _actions[0];
                    _actions.RemoveAt(0);
                }
                // Invoked outside the lock, so other threads are not held up while the action
                // runs.
                action.Invoke();
            }
        }
    }
}
