/*
 * Wraps the Facebook SDK's static FB calls in callback-based methods for login, user and friend
 * retrieval, profile pictures, permissions, feed posts, photo uploads, app requests and page
 * likes. Each call forwards to an FB method and turns the SDK's response into a Result handed to
 * an optional callback. A local table of permission states is refreshed by SyncPermissions from
 * /me/permissions. GetPermission reads that table before PostPhoto, RetrieveInvitableFriends,
 * RetrieveProfileBirthday and LikesPage, and asks for a missing permission through another login.
 * User, Friends and a friend register keyed by id cache fetched data, and the register also keeps
 * downloaded friend avatars.
 */
using Facebook.MiniJSON;
using SocialModule;
using SocialModule.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SocialModule.Network
{
    public class FBWrapper : IAuthenticate, ISocialNetwork, ISocialService
    {
        /// <summary>
        /// Local mirror of a permission's status: StringToPermissionState maps "granted" and
        /// "declined" to Granted and Declined, and any other status string to Unassigned.
        /// </summary>
        public enum PermissionState
        {
            Unassigned,
            Granted,
            Declined
        }

        #region Members

        /// <summary>
        /// Stays null until RetrieveFriends first succeeds, then is rebuilt on every success, keyed
        /// by friend Id; RetrieveProfilePicture and CachedProfilePic use it as an avatar cache.
        /// </summary>
        private Dictionary<string, ISocialUser> _friendRegister;
        /// <summary>
        /// Only the names seeded in the constructor are tracked: SyncPermissions skips any other
        /// permission in the response, and CheckPermissionState reports Unassigned for untracked
        /// names.
        /// </summary>
        private Dictionary<string, PermissionState> _permissions;
        /// <summary>
        /// Used whenever a picture request is made without explicit dimensions.
        /// </summary>
        private PictureDimentions _defaultAvatarDimensions;
        #endregion

        #region Constructors

        public FBWrapper()
        {
            // Every tracked permission starts as Unassigned and only gets a real status once
            // SyncPermissions succeeds.
            _permissions = new Dictionary<string, PermissionState>()
            {
                { "public_profile", PermissionState.Unassigned },
                { "email", PermissionState.Unassigned },
                { "user_friends", PermissionState.Unassigned },
                { "publish_actions", PermissionState.Unassigned },
                { "user_birthday", PermissionState.Unassigned },
                { "user_location", PermissionState.Unassigned },
                { "user_photos", PermissionState.Unassigned },
                { "user_likes", PermissionState.Unassigned }
            };

            // Default avatar request: type "square" at 128 by 128.
            _defaultAvatarDimensions = new PictureDimentions(PictureSize.square, 128, 128);
        }

        #endregion

        #region Accessors

        public bool Initialised
        {
            get { return FB.IsInitialized; }
        }

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        public string UserId
        {
            get { return FB.UserId; }
        }

        /// <summary>
        /// Set by RetrieveUser on a successful /me call and cleared by Logout; RetrieveUser returns
        /// this cached value without a network call while it is non-null.
        /// </summary>
        public ISocialUser User { get; private set; }
        /// <summary>
        /// Replaced by each successful RetrieveFriends and cleared by Logout.
        /// </summary>
        public ISocialUser[] Friends { get; private set; }
        /// <summary>
        /// Replaced by each successful RetrieveInvitableFriends; Logout leaves it in place.
        /// </summary>
        public ISocialUser[] InvitableFriends { get; private set; }
        public PictureDimentions PictureDimentions
        {
            get { return _defaultAvatarDimensions; }
        }

        /// <summary>
        /// Birthday and Gender are side effects of ParseUser: Birthday is empty and Gender is
        /// "unset" when the /me response lacks those keys.
        /// </summary>
        public string Birthday { get; private set; }
        public string Gender { get; private set; }
        #endregion

        #region IAuthenticate implementation

        public string NetworkName
        {
            get { return "Facebook"; }
        }

        /// <summary>
        /// Once the SDK is initialised, an existing session triggers user retrieval and then a
        /// permission sync before the callback runs; with no session the callback gets a default
        /// Result at once.
        /// </summary>
        public void Init(Action<Result> callback)
        {
            FB.Init(() =>
            {
                if (FB.IsLoggedIn)
                {
                    RetrieveUser((assignUserResult, user) =>
                    {
                        // The result of RetrieveUser is dropped here, so the Init callback reports
                        // only the SyncPermissions outcome.
                        SyncPermissions(callback);
                    });
                }
                else
                {
                    if (callback != null)
                    {
                        callback(new Result());
                    }
                }
                // Called whether or not a session exists; ActivateApp itself checks Initialised.
                ActivateApp();

            }, null);
        }

        public void ActivateApp()
        {
            if (Initialised)
            {
                FB.ActivateApp();
            }
        }

        public void Login(Action<Result, ISocialUser> callback)
        {
            // The one-argument login asks only for user_friends; other permissions are requested
            // later through GetPermission.
            string defaultPermissions = "user_friends";

            Login(defaultPermissions, (result) =>
            {
                // User may still be null here if user retrieval failed.
                callback(result, User);
            });
        }

        /// <summary>
        /// Login with the given permissions
        /// </summary>
        /// <param name="permissions"></param>
        /// <param name="callBack"></param>
        public void Login(string permissions, Action<Result> callBack = null, bool assignUser = true)
        {
            // On success with assignUser, the user is fetched first and permissions are synced
            // only when a user came back; without assignUser, permissions are synced straight
            // away. In both sync paths the callback receives the SyncPermissions result.
            FB.Login(permissions, loginResult =>
            {
                Result result = new Result();
                if (loginResult.Error == null)
                {
                    if (assignUser)
                    {
                        RetrieveUser((assignUserResult, user) =>
                        {
                            // Because RetrieveUser uses the cached User when one exists, a second
                            // login makes no /me call and reaches SyncPermissions directly.
                            result = assignUserResult;
                            if (user != null)
                            {
                                SyncPermissions(callBack);
                            }
                            else if (callBack != null)
                            {
                                callBack(result);
                            }
                        });
                    }
                    else
                    {
                        SyncPermissions(callBack);
                    }
                }
                else
                {
                    // A login error skips both user retrieval and permission sync, so cached User
                    // and permission states stay as they were.
                    result.error = loginResult.Error;
                    if (callBack != null)
                    {
                        callBack(result);
                    }
                }
            });
        }

        public void RetrieveUser(Action<Result, ISocialUser> callBack = null, bool refreshFromFacebook = false, PictureDimentions picDimensions = null)
        {
            // A refresh is made only when forced or when no user is cached yet; otherwise the
            // callback gets the cached User and a default Result.
            if (refreshFromFacebook || User == null)
            {
                FB.API("/me", Facebook.HttpMethod.GET, userResult =>
                {
                    if (userResult.Error != null)
                    {
                        Debug.Log("Could not retrieve user. Error: " + userResult.Error);
                        if (callBack != null)
                        {
                            // On failure the previously cached User, possibly null, is passed
                            // along with the error.
                            callBack(new Result(userResult.Error), User);
                        }
                    }
                    else
                    {
                        Debug.Log("Retrieved User: " + userResult.Text + "\n Fetching Profile Pic");
                        // User is replaced before the picture request, so the callback sees the
                        // new user even if the avatar download fails.
                        User = ParseUser(userResult.Text);
                        RetrieveProfilePicture(User.Id, picDimensions, (profileResult, texture) =>
                        {
                            // The avatar is set to whatever texture came back, which may be null
                            // if the picture request failed.
                            User.Avatar = texture;
                            if (callBack != null)
                            {
                                // The callback's Result reflects the picture request, not the /me
                                // request, which had already succeeded at this point.
                                callBack(profileResult, User);
                            }
                        });
                    }
                });
            }
            else
            {
                if (callBack != null)
                {
                    callBack(new Result(), User);
                }
            }
        }

        /// <summary>
        /// Retrieves profile picture from given id
        /// </summary>
        /// <param name="userId"></param>
        private void RetrieveProfilePicture(string userId, PictureDimentions picDimensions, Action<Result, Texture2D> callBack = null)
        {
            // A null argument falls back to the default square 128 by 128 request.
            if (picDimensions == null)
            {
                picDimensions = _defaultAvatarDimensions;
            }

            //  Parameters
            Dictionary<string, string> queryParams = new Dictionary<string, string>()
            {
                {"redirect", "true"},
                {"height", picDimensions.height + string.Empty },
                {"type", picDimensions.size.ToString()},
                {"width", picDimensions.width + string.Empty}
            };

            // With the defaults, the query parameters are height "128", type "square" and width
            // "128"; appending string.Empty converts the int fields to strings.
            FB.API(userId + "/picture", Facebook.HttpMethod.GET, pictureResult =>
            {
                // Friend avatars are stored in the register so that CachedProfilePic can return
                // them later; the user's own avatar is stored by RetrieveUser instead.
                if (_friendRegister != null && _friendRegister.ContainsKey(userId))
                {
                    _friendRegister[userId].Avatar = pictureResult.Texture;
                }
                if (callBack != null)
                {
                    // The texture is passed on even when the Result carries an error.
                    callBack(new Result(pictureResult.Error), pictureResult.Texture);
                }
            }, queryParams);
        }

        /// <summary>
        /// The cache is checked first; a friend who is in the register but has no avatar yet
        /// returns null here and falls through to a download at default size.
        /// </summary>
        public void RetrieveProfilePicture(string id, Action<Result, Texture2D> callback = null)
        {
            Texture2D texture = CachedProfilePic(id);

            if (texture != null)
            {
                if (callback != null)
                {
                    callback(new Result(), texture);
                }
                return;
            }
            RetrieveProfilePicture(id, _defaultAvatarDimensions, callback);
        }

        /// <summary>
        /// The friend register is searched before the user's own id, and null means no cached
        /// texture.
        /// </summary>
        Texture2D CachedProfilePic(string id)
        {
            if (_friendRegister != null && _friendRegister.ContainsKey(id))
            {
                return _friendRegister[id].Avatar;
            }
            else if (id == UserId && User != null)
            {
                return User.Avatar;
            }
            return null;
        }

        /// <summary>
        /// Resets local state and ends the SDK session; the friend register and InvitableFriends
        /// are not cleared, so friend avatars can still be returned from the cache afterwards.
        /// </summary>
        public void Logout()
        {
            User = null;
            Friends = null;
            // A new dictionary with the same keys is built so that every tracked permission goes
            // back to Unassigned and the table keeps the same shape.
            Dictionary<string, PermissionState> dict = new Dictionary<string, PermissionState>();
            foreach (KeyValuePair<string, PermissionState> perm in _permissions)
            {
                dict.Add(perm.Key, PermissionState.Unassigned);
            }
            _permissions = dict;
            FB.Logout();
        }
        #endregion

        #region Permissions

        /// <summary>
        /// When the permission is not Granted, it runs a login for that single permission and then
        /// re-reads all statuses. The login result itself is not examined: the bool passed back
        /// comes from the refreshed table, and it stays as before if the sync fails.
        /// </summary>
        public void AskForPermission(string permission, Action<Result, bool> callBack = null)
        {
            if (CheckPermissionState(permission) != PermissionState.Granted)
            {
                FB.Login(permission, result =>
                {
                    SyncPermissions(syncResult =>
                    {
                        if (callBack != null)
                        {
                            callBack(syncResult, CheckPermissionState(permission) == PermissionState.Granted);
                        }
                    });
                });
            }
            else
            {
                if (callBack != null)
                {
                    callBack(new Result(), CheckPermissionState(permission) == PermissionState.Granted);
                }
            }
        }

        public PermissionState CheckPermissionState(string permission)
        {
            // Untracked names such as "user_posts" give Unassigned rather than an exception.
            if (_permissions.ContainsKey(permission))
            {
                return _permissions[permission];
            }
            return PermissionState.Unassigned;
        }

        /// <summary>
        /// With askIfDenied false, a permission already Declined fails at once without prompting
        /// the user; PostPhoto passes true, while invitable friends, birthday and likes pass false.
        /// The callback is invoked without a null check, so callers must supply one.
        /// </summary>
        void GetPermission(string permission, bool askIfDenied, Action<Result, bool> callback)
        {
            //  Check if permission has already been denied
            if (!askIfDenied && CheckPermissionState(permission) == PermissionState.Declined)
            {
                callback(new Result("User denied permission for " + permission), false);
                return;
            }

            //  If permission has not been assigned
            if (CheckPermissionState(permission) != PermissionState.Granted)
            {
                AskForPermission(permission, (result, granted) =>
                {
                    //  Check for error and retrieve results
                    if (result.Succeeded)
                    {
                        if (granted)
                        {
                            Debug.Log("Permission for " + permission + " granted");
                            callback(result, true);
                        }
                        else //  If denied..
                        {
                            Debug.Log("User denied permission for " + permission);
                            callback(new Result("User denied permission for " + permission), false);
                        }
                    }
                    else
                    {
                        Debug.Log("Permission request failed. Error: " + result.error);
                        callback(result, false);
                    }
                });
            }
            else
            {
                // An already granted permission needs no network call.
                Debug.Log("Permission for " + permission + " granted");
                callback(new Result(string.Empty), true);
            }
        }
        #endregion
        #region Posting
        /// <summary>
        /// Showing the facebook feed dialog for wall post
        /// </summary>
        public void Post(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Action<Result> callback = null)
        {
            // Every argument goes unchanged to the SDK feed dialog, and the Result carries both
            // the error and the response text.
            FB.Feed(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, actionName, actionLink, reference, properties, result =>
            {
                if (callback != null)
                {
                    callback(new Result(result.Error, result.Text));
                }
            });
        }

        /// <summary>
        /// Shortcut post message, leave variables empty if not required
        /// </summary>
        /// <param name="toId"></param>
        /// <param name="title"></param>
        /// <param name="caption"></param>
        /// <param name="description"></param>
        /// <param name="imageTileURL"></param>
        /// <param name="link"></param>
        public void PostMessage(string toId = "", string title = "", string caption = null, string description = null, string imageTileURL = null, string link = null, Action<Result> callback = null)
        {
            // Maps title to linkName, caption to linkCaption, imageTileURL to picture and link to
            // actionLink; the feed's own link, mediaSource and reference keep Post's empty
            // defaults.
            Post(toId: toId, linkName: title, linkCaption: caption, linkDescription: description, picture: imageTileURL, actionLink: link, callback: (result) =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Needs publish_actions and asks for it again even after a decline; by default the photo
        /// goes to the "me" target.
        /// </summary>
        public void PostPhoto(byte[] image, string imageName, string message, Action<Result> callback = null, string toId = "me")
        {
            GetPermission("publish_actions", true, (result, hasPermission) =>
            {
                if (hasPermission)
                {
                    // Reached only when the permission table shows publish_actions as Granted.
                    PostPhotoApproved(image, imageName, message, callback, toId);
                }
                else if (callback != null)
                {
                    callback(result);
                }
            });
        }

        void PostPhotoApproved(byte[] image, string imageName, string message, Action<Result> callback, string toId)
        {
            // Builds a multipart form: the bytes go under field "image" with imageName as the file
            // name, and the caption goes under "message".
            var wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", image, imageName);
            wwwForm.AddField("message", message);

            // Posts the form to the target's photos edge; the callback gets the error and response
            // text whether or not the upload worked.
            FB.API(toId + "/photos", Facebook.HttpMethod.POST, (result) =>
            {
                if (result.Error != null)
                {
                    Debug.Log("Couldn't upload screen shot. Error: " + result.Error);
                }
                else
                {
                    Debug.Log("Uploaded Screen Shot " + result.Text);
                }
                if (callback != null)
                {
                    callback(new Result(result.Error, result.Text));
                }
            }, wwwForm);
        }

        /// <summary>
        /// Posts a link to a player's Facebook feed
        /// </summary>
        /// <param name="link"></param>
        /// <param name="linkTitle"></param>
        /// <param name="linkCaption"></param>
        /// <param name="linkDescription"></param>
        /// <param name="imageTileURL"></param>
        /// <param name="secondaryLink"></param>
        /// <param name="toId"></param>
        public void PostLink(string link, string linkTitle = "", string linkCaption = "", string linkDescription = "", string imageTileURL = "", string secondaryLink = "", string toId = "", Action<Result> callback = null)
        {
            // toId is passed positionally as Post's first parameter, and secondaryLink becomes the
            // action link.
            Post(toId, link: link, linkName: linkTitle, linkCaption: linkCaption, linkDescription: linkDescription, picture: imageTileURL, actionLink: secondaryLink, callback: (result) =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }
        #endregion
        #region Application Request
        /// <summary>
        /// Send facebook request to named user, if no recipient is specified it will appear as an account level request
        /// </summary>
        /// <param name="message"></param>
        public void SendRequest(string message, string to = "", string title = "", Action<Result, bool> callback = null)
        {
            // A single recipient is wrapped in a one-element array, so an empty "to" still sends
            // an array holding one empty string.
            var groupRequests = new string[] { to };
            SendGroupRequest(message, groupRequests, title, (result, cancelled) =>
            {
                if (callback != null)
                {
                    callback(result, cancelled);
                }
            });


        }

        /// <summary>
        /// Method designed specfically to send group facebook request from group request dialog
        /// </summary>
        /// <param name="message"></param>
        public void SendGroupRequest(string message, string[] toArr, string title = "", Action<Result, bool> callback = null)
        {

            FB.AppRequest(message: message, to: toArr, title: title, callback: result =>
            {
                Debug.Log("Result Text: " + result.Text);
                if (callback != null)
                {
                    // Cancellation is detected only by the word "canceled" in the response text;
                    // the callback's bool means cancelled, not success, and an error can still
                    // come with false.
                    if (result.Text.Contains("canceled"))
                    {
                        callback(new Result(result.Error, result.Text), true);
                    }
                    else
                    {
                        callback(new Result(result.Error, result.Text), false);
                    }
                }
            });
        }

        /// <summary>
        /// Static, so it can be used without an FBWrapper instance; unlike SendGroupRequest it
        /// exposes filters, exclusions, a recipient cap and data, and it does not detect
        /// cancellation.
        /// </summary>
        public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<Result> callback = null)
        {
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, result =>
           {
               if (callback != null)
               {
                   callback(new Result(result.Error, result.Text));
               }

           });
        }
        #endregion
        #region Connecting
        public void RetrieveFriends(Action<Result, ISocialUser[]> callBack)
        {
            // Goes straight to the friends endpoint without the GetPermission check that
            // RetrieveInvitableFriends uses.
            RetrieveFriendsApproved(callBack);
        }

        void RetrieveFriendsApproved(Action<Result, ISocialUser[]> callBack)
        {
            FB.API("/me/friends", Facebook.HttpMethod.GET, userResult =>
            {
                if (userResult.Error == null)
                {
                    Friends = ParseFriends(userResult.Text);
                    // Building a new register throws away avatars cached in the previous one;
                    // Dictionary.Add would throw if the response held the same id twice.
                    _friendRegister = new Dictionary<string, ISocialUser>();
                    for (int i = 0; i < Friends.Length; i++)
                    {
                        _friendRegister.Add(Friends[i].Id, Friends[i]);
                    }

                    if (callBack != null)
                    {
                        callBack(new Result(), Friends);
                    }
                }
                else if (callBack != null)
                {
                    // On error, Friends and the register keep their earlier values and the
                    // callback gets a null array.
                    callBack(new Result(userResult.Error), null);
                }
            });
        }

        /// <summary>
        /// Gets a list of all invitable players (friends who are yet to sign up players)
        /// </summary>
        /// <param name="callBack"></param>
        public void RetrieveInvitableFriends(Action<Result, ISocialUser[]> callBack)
        {
            // Does not prompt again if user_friends was already declined.
            GetPermission("user_friends", false, (result, hasPermission) =>
            {
                if (hasPermission)
                {
                    RetrieveInvitableFriendsApproved(callBack);
                }
                else if (callBack != null)
                {
                    callBack(result, null);
                }
            });
        }

        void RetrieveInvitableFriendsApproved(Action<Result, ISocialUser[]> callBack)
        {
            FB.API("/me/invitable_friends", Facebook.HttpMethod.GET, userResult =>
            {
                if (userResult.Error == null)
                {
                    // Invitable friends carry avatar URLs from the response and are not added to
                    // the friend register, so CachedProfilePic never returns them.
                    InvitableFriends = ParseInvitableFriends(userResult.Text);
                    {
                        if (callBack != null)
                        {
                            callBack(new Result(string.Empty), InvitableFriends);
                        }
                    }
                }
                else if (callBack != null)
                {
                    callBack(new Result(userResult.Error), null);
                }
            });
        }
        #endregion
        #region Retrieving Profile Info

        /// <summary>
        /// Retrieve user's profile birthday
        /// </summary>
        /// <param name="callBack"></param>
        public void RetrieveProfileBirthday(Action<Result, string> callBack = null)
        {
            // A declined user_birthday fails at once without prompting, and the callback then gets
            // an empty string.
            GetPermission("user_birthday", false, (result, hasPermission) =>
            {
                if (hasPermission)
                {
                    RetrieveProfileBirthdayApproved(callBack);
                }
                else if (callBack != null)
                {
                    callBack(result, string.Empty);
                }
            });
        }

        void RetrieveProfileBirthdayApproved(Action<Result, string> callBack = null)
        {
            // The raw response text is passed through unparsed, even alongside an error; Birthday
            // is filled only by ParseUser.
            FB.API("me/birthday", Facebook.HttpMethod.GET, result =>
            {
                if (callBack != null)
                {
                    callBack(new Result(result.Error), result.Text);
                }
            });
        }

        /// <summary>
        /// Returns true if the user likes a page with the given id, false if not.
        /// </summary>
        /// <param name="pageId">The id of the page</param>
        /// <param name="callBack"></param>
        public void LikesPage(string pageId, Action<Result, bool> callBack)
        {
            // A declined user_likes fails at once without prompting, and the callback then gets
            // false.
            GetPermission("user_likes", false, (result, hasPermission) =>
            {
                if (hasPermission)
                {
                    LikesPageAppoved(pageId, callBack);
                }
                else if (callBack != null)
                {
                    callBack(result, false);
                }
            });
        }

        void LikesPageAppoved(string pageId, Action<Result, bool> callBack)
        {
            FB.API("me/likes/" + pageId, Facebook.HttpMethod.GET, result =>
            {
                bool likes = false;
                if (result.Error == null)
                {
                    // The page counts as liked when the returned data array is non-empty, so
                    // {"data":[]} gives false.
                    likes = ParsePage(result.Text);
                }
                else
                {
                    Debug.Log("Could Not Retrieve Like Status. Error: " + result.Error);
                }

                if (callBack != null)
                {
                    // On error, likes stays false and the Result carries the error.
                    callBack(new Result(result.Error), likes);
                }
            });
        }
        #endregion
        #region Sync Permissions
        /// <summary>
        /// Clears out all permissions for the user (Will also logout user)
        /// </summary>
        public void ClearPermissions()
        {
            // Logout runs whatever the DELETE result is, so local state resets even if the server
            // call failed.
            FB.API("me/permissions", Facebook.HttpMethod.DELETE, result =>
            {
                Debug.Log("clear permissions: " + result.Error + " | text: " + result.Text);
                Logout();
            });
        }

        /// <summary>
        /// Get the user's current permissions to make sure they haven't been remotely changed
        /// </summary>
        public void SyncPermissions(Action<Result> callBack = null)
        {
            // Only tracked permissions that appear in the response are updated, and one missing
            // from the response keeps its earlier state. On error the table is left alone and the
            // callback gets a Result with that error.
            FB.API("/me/permissions", Facebook.HttpMethod.GET, result =>
            {
                if (result.Error == null)
                {
                    Debug.Log("Retrieved user permissions " + result.Text);
                    Dictionary<string, string> parsedStates = ParsePermissions(result.Text);
                    foreach (KeyValuePair<string, string> state in parsedStates)
                    {
                        if (_permissions.ContainsKey(state.Key))
                        {
                            _permissions[state.Key] = StringToPermissionState(state.Value);
                            Debug.Log("Permission " + state.Key + " set to " + _permissions[state.Key]);
                        }
                    }
                }
                if (callBack != null)
                {
                    callBack(new Result(result.Error));
                }
            });
        }

        /// <summary>
        /// Status matching is exact and case-sensitive, so "Granted" maps to Unassigned.
        /// </summary>
        PermissionState StringToPermissionState(string value)
        {
            switch (value)
            {
                case "granted": return PermissionState.Granted;
                case "declined": return PermissionState.Declined;
                default: return PermissionState.Unassigned;
            }
        }
        #endregion
        #region Parsing

        ISocialUser ParseUser(string json)
        {
            // Missing id or name becomes an empty string rather than an error; the debug line is
            // written only when Log.Validate allows Social info output.
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            Birthday = dict.ContainsKey("birthday") ? dict["birthday"].ToString() : string.Empty;
            Gender = dict.ContainsKey("gender") ? dict["gender"].ToString() : "unset";
            if (Log.Validate(Log.Type.Social, Log.Verbosity.Info))
            {
                Debug.Log("birthday : " + Birthday + " gender: " + Gender);
            }
            return new SocialUser(dict.ContainsKey("id") ? dict["id"].ToString() : string.Empty,
                                    dict.ContainsKey("name") ? dict["name"].ToString() : string.Empty);
        }

        /// <summary>
        /// Expects {"data":[{"id":...,"name":...}, ...]}; unlike ParseUser, a missing key or a
        /// differently shaped entry throws here instead of falling back to a default.
        /// </summary>
        ISocialUser[] ParseFriends(string json)
        {
            var connects = new List<ISocialUser>();
            var jsonFriends = Json.Deserialize(json) as Dictionary<string, object>;
            var jsonData = (List<object>)jsonFriends["data"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                var dict = (Dictionary<string, object>)jsonData[i];
                connects.Add(new SocialUser(dict["id"].ToString(), dict["name"].ToString()));
            }
            return connects.ToArray();
        }

        /// <summary>
        /// Each entry must also contain picture.data.url, which is read through ParsePictureUrl.
        /// </summary>
        ISocialUser[] ParseInvitableFriends(string json)
        {
            var connects = new List<ISocialUser>();
            var jsonFriends = Json.Deserialize(json) as Dictionary<string, object>;
            var jsonData = (List<object>)jsonFriends["data"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                var dict = (Dictionary<string, object>)jsonData[i];
                var avatarUrl = ParsePictureUrl((Dictionary<string, object>)dict["picture"]);
                connects.Add(new SocialUser(dict["id"].ToString(), dict["name"].ToString(), avatarUrl));
            }
            return connects.ToArray();
        }

        /// <summary>
        /// Reads the nested data.url of a picture object, for example {"data":{"url":...}} returns
        /// its url.
        /// </summary>
        string ParsePictureUrl(Dictionary<string, object> json)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)json["data"];
            return dict["url"].ToString();
        }

        bool ParsePage(string json)
        {
            var jsonPages = Json.Deserialize(json) as Dictionary<string, object>;
            var jsonData = (List<object>)jsonPages["data"];
            return jsonData.Count > 0;
        }

        /// <summary>
        /// Builds a map from permission name to raw status string, for example
        /// {"data":[{"permission":"email","status":"granted"}]} gives email → "granted"; a name
        /// listed twice would make Add throw.
        /// </summary>
        Dictionary<string, string> ParsePermissions(string json)
        {
            var dict = new Dictionary<string, string>();
            var jsonPages = Json.Deserialize(json) as Dictionary<string, object>;
            var jsonData = (List<object>)jsonPages["data"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                var state = (Dictionary<string, object>)jsonData[i];
                dict.Add(state["permission"].ToString(), state["status"].ToString());
            }
            return dict;
        }
        #endregion
    }
}
