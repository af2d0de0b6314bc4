/*
 * Declares the backend contract the game talks to: fetching, counting and saving Parse objects,
 * user login, sign-up and Facebook linking, named cloud functions and remote config. Most calls
 * are asynchronous and report through a callback taking a ServerResult typed by the payload
 * expected back, while a few members return directly. The cloud calls share one name and argument
 * list, so the compiler picks the overload from the callback's delegate type, and a caller chooses
 * the result type by the lambda it passes.
 */
using System;
using System.Collections.Generic;
using Parse;

namespace ParseModule
{
    internal interface IServer
    {
        /// <summary>
        /// T1 is the type of the value looked up under field; T2 is the ParseObject subtype handed
        /// to the callback.
        /// </summary>
        void FetchParseObject<T1, T2>(string className, string field, T1 value, Action<ServerResult<T2>> callback) where T2 : ParseObject;
        /// <summary>
        /// Takes a list of values instead of one, and the callback receives a list of objects.
        /// </summary>
        void FetchParseObjects<T1, T2>(string className, string field, List<T1> value, Action<ServerResult<IList<T2>>> callback) where T2 : ParseObject;
        void CountParseObject<T>(string className, string field, T value, Action<ServerResult<int>> callback);
        /// <summary>
        /// Objects and users each have two save overloads; the callback-free form gives the caller
        /// no way to learn the outcome.
        /// </summary>
        void SaveParseObject(ParseObject parseObject);
        void SaveParseObject(ParseObject parseObject, Action<ServerResult> callback);
        void SaveServerUser(ParseUser serverUser);
        void SaveServerUser(ParseUser serverUser, Action<ServerResult> callback);
        /// <summary>
        /// Synchronous, unlike the login calls, and returns the game's own User data type instead
        /// of a ParseUser.
        /// </summary>
        ServerData.User FetchCurrentUser();
        void LoginUser(string username, string password, Action<ServerResult> callback);
        void LogoutUser(Action<ServerResult> callback);
        void SignUpUser(ParseUser serverUser, Action<ServerResult> callback);
        void RequestPasswordReset(string email);
        bool IsUserLoggedIn();
        /// <summary>
        /// The Facebook credentials arrive as a plain id, token and expiry, so this contract uses
        /// no Facebook SDK types.
        /// </summary>
        void LoginWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback);
        void SignUpWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback);
        bool IsLinkedWithFacebook(ParseUser serverUser);
        void LinkFacebookWithUser(ParseUser serverUser, string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback);
        void UnLinkFacebookWithUser(ParseUser serverUser, Action<ServerResult> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<int>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<float>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<string>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<DateTime>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ServerData.User>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<byte[]>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ParseObject>> callback);
        /// <summary>
        /// For element types without their own overload the caller names T; where a non-generic
        /// overload matches equally, C# prefers the non-generic one.
        /// </summary>
        void CloudCall<T>(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<T>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ServerData.Announcement>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<int>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<string>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<IList<IList<IList<float>>>>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<ServerData.VirtualProduct>>> callback);
        void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<ServerData.FiatProduct>>> callback);
        /// <summary>
        /// FetchConfig returns a config at once, while RetrieveConfig delivers one later through
        /// its callback.
        /// </summary>
        ParseConfig FetchConfig();
        void RetrieveConfig(Action<ParseConfig> callback);
    }
}
