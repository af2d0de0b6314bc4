// Stand-in for the Parse SDK: ParseUser (sign up, log in and out, the current user kept on the device, password reset)
// and ParseFacebookUtils (log in with, link and unlink a Facebook id), over the in-process store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        static ParseUser currentUser;
        static bool restored;

        /// <summary>
        /// The signed-in user. As the SDK does, it is kept on the device (PlayerPrefs "currentUser": its
        /// objectId and username), so it is still signed in at the next start.
        /// </summary>
        internal static ParseUser current
        {
            get
            {
                if (!restored)
                {
                    restored = true;
                    currentUser = Restore();
                }
                return currentUser;
            }
            set
            {
                restored = true;
                currentUser = value;
                PlayerPrefs.SetString("currentUser", value == null || value.ObjectId == null ? ""
                    : JsonSerializer.Serialize(new[] { value.ObjectId, value.Username }));
            }
        }

        /// <summary>The kept user: its row when the store has it, else its objectId and username alone.</summary>
        static ParseUser Restore()
        {
            string kept = PlayerPrefs.GetString("currentUser");
            if (string.IsNullOrEmpty(kept)) return null;
            string[] idAndName = JsonSerializer.Deserialize<string[]>(kept);
            var row = ParseStore.Find("_User", idAndName[0]);
            if (row != null) return (ParseUser)ParseStore.Materialize("_User", row);
            var user = (ParseUser)ParseStore.Create("_User");
            user.ObjectId = idAndName[0];
            user.data["username"] = idAndName[1];
            return user;
        }

        public ParseUser() { }

        /// <summary>The signed-in user, as the registered "_User" subclass; null when signed out.</summary>
        public static ParseUser CurrentUser
        {
            get { return current; }
        }

        public string Username
        {
            get { return Field("username"); }
            set { this["username"] = value; }
        }

        /// <summary>Sent on the next save and then forgotten, as the SDK does.</summary>
        public string Password
        {
            internal get { return Field("password"); }
            set { this["password"] = value; }
        }

        public string Email
        {
            get { return Field("email"); }
            set { this["email"] = value; }
        }

        string Field(string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value as string : null;
        }

        public Task SignUpAsync()
        {
            return ParseStore.Run(() =>
            {
                if (string.IsNullOrEmpty(Username))
                    throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
                if (string.IsNullOrEmpty(Password))
                    throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
                if (ObjectId != null)
                    throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Cannot sign up a user that has already signed up.");
                ParseStore.Save(this, true);
                current = this;
                Debug.Log("Parse: signed up user " + Username);
            });
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return ParseStore.Run(() =>
            {
                var row = ParseStore.Rows("_User").FirstOrDefault(r =>
                    username != null && username.Equals(ParseStore.Get(r, "username")) && password != null && password.Equals(ParseStore.Get(r, "password")));
                if (row == null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");
                current = (ParseUser)ParseStore.Materialize("_User", row);
                Debug.Log("Parse: logged in user " + username);
                return current;
            });
        }

        /// <summary>Forgets the signed-in user (this works without a connection).</summary>
        public static Task LogOutAsync()
        {
            return ParseStore.Run(() => { current = null; }, true);
        }

        public static Task RequestPasswordResetAsync(string email)
        {
            return ParseStore.Run(() =>
            {
                if (string.IsNullOrEmpty(email) || !ParseStore.Rows("_User").Any(r => email.Equals(ParseStore.Get(r, "email"))))
                    throw new ParseException(ParseException.ErrorCode.EmailNotFound, "no user found with email " + email);
                Debug.Log("Parse: password reset mail sent to " + email);
            });
        }
    }

    /// <summary>Users linked to a Facebook id: the link is kept in the user's "authData" field.</summary>
    public static class ParseFacebookUtils
    {
        internal static string FacebookId(object authData)
        {
            var auth = authData as IDictionary<string, object>;
            object facebook;
            if (auth == null || !auth.TryGetValue("facebook", out facebook)) return null;
            var fields = facebook as IDictionary<string, object>;
            object id;
            return fields != null && fields.TryGetValue("id", out id) ? id as string : null;
        }

        static Dictionary<string, object> AuthData(string userId, string accessToken, DateTime expiration)
        {
            return new Dictionary<string, object>
            {
                { "facebook", new Dictionary<string, object> { { "id", userId }, { "access_token", accessToken }, { "expiration_date", expiration } } }
            };
        }

        /// <summary>Logs in the user linked to this Facebook id, making one (with a generated username) if none is.</summary>
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
        {
            return ParseStore.Run(() =>
            {
                var row = ParseStore.Rows("_User").FirstOrDefault(r => userId != null && userId == FacebookId(ParseStore.Get(r, "authData")));
                ParseUser user;
                if (row != null)
                {
                    user = (ParseUser)ParseStore.Materialize("_User", row);
                    user["authData"] = AuthData(userId, accessToken, expiration);
                    ParseStore.Save(user);
                }
                else
                {
                    user = (ParseUser)ParseStore.Create("_User");
                    user.Username = ParseStore.NewId(25).ToLowerInvariant();
                    user["authData"] = AuthData(userId, accessToken, expiration);
                    ParseStore.Save(user, true);
                }
                ParseUser.current = user;
                Debug.Log("Parse: logged in with Facebook id " + userId + " as user " + user.Username);
                return user;
            });
        }

        public static bool IsLinked(ParseUser user)
        {
            object authData;
            return user != null && user.data.TryGetValue("authData", out authData) && FacebookId(authData) != null;
        }

        /// <summary>Links the user to a Facebook id and saves the user; fails if another user has that id.</summary>
        public static Task LinkAsync(ParseUser user, string facebookId, string accessToken, DateTime expiration)
        {
            return ParseStore.Run(() =>
            {
                if (ParseStore.Rows("_User").Any(r => facebookId == FacebookId(ParseStore.Get(r, "authData")) && (string)r["objectId"] != user.ObjectId))
                    throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "this Facebook account is already linked to another user");
                user["authData"] = AuthData(facebookId, accessToken, expiration);
                ParseStore.Save(user);
                Debug.Log("Parse: linked user " + user.Username + " to Facebook id " + facebookId);
            });
        }

        public static Task UnlinkAsync(ParseUser user)
        {
            return ParseStore.Run(() =>
            {
                user["authData"] = new Dictionary<string, object>();
                ParseStore.Save(user);
                Debug.Log("Parse: unlinked user " + user.Username + " from Facebook");
            });
        }
    }
}
