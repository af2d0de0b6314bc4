/*
 * Keeps the player account in two copies, LocalUser saved to the "LocalUser" file and ServerUser
 * for the server session, and moves data between them with Populate in each direction. Login picks
 * one of three paths: load with a server sync, load a user created offline, or create a new
 * offline user. Each path passes LoginComplete as its final callback, and LoginComplete runs the
 * callback stored at login. Registration checks that a random username is unused, derives its
 * password, builds a ServerUser and signs up. Save writes to disk first and reaches the server
 * only under session, reachability and throttle rules.
 */
using System;
using System.Text;
using System.Collections.Generic;
using SocialModule;
using UserInterface;
using UserInterface.System;
using Parse;

using UnityEngine;

namespace ParseModule
{
	public static class UserController 
	{
        /// <summary>
        /// Null until Login loads or creates it. Save returns early on null, but other members such
        /// as IsOfflineUser read it without a check.
        /// </summary>
        public static LocalData.User LocalUser { get; private set; }
        /// <summary>
        /// Filled from the server session in Load and in the account-switch methods, or built by
        /// RegisterWithServer. IsUserSignedUp is just this null test, while IsUserLoggedIn asks the
        /// server about a session.
        /// </summary>
        private static ServerData.User ServerUser { get; set; }
        /// <summary>
        /// Only gates the error log when NewUserLogin's login fails.
        /// </summary>
        public static bool DEBUG_MODE = true;

        public static SerializedUser serializedUser;

        // Constants - Username
        private const int _USERNAME_LENGTH = 10;
        private const string _USERNAME_PREFIX = "U";
        /// <summary>
        /// Holds 36 characters. Both random usernames and derived passwords draw from this set, so
        /// changing it changes every derived password.
        /// </summary>
        private const string _CHARACTERS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Name given to users created without a server account. IsOfflineUser and VerifyUsername
        /// recognise an offline user by this exact value.
        /// </summary>
        private const string _DEFAULT_OFFLINE_USERNAME = "OFFLINEUSER";

        // Login
        private static Action _loginCompleteCallback;
        /// <summary>
        /// True from the start of Login until LoginComplete. While it is set, Save writes only to
        /// disk and skips both re-registration and the server save.
        /// </summary>
        private static bool _isLoggingIn;

        // Username & Password
        private static StringBuilder _username;
        /// <summary>
        /// _username and _password are scratch values set by GenerateUsername and VerifyUsername.
        /// RegisterWithServer copies them onto LocalUser whenever _username is non-null.
        /// </summary>
        private static string _password;



		public static bool IsUserLoggedIn()
        {
            return Server.IsUserLoggedIn();
        }
        public static bool IsUserSignedUp()
        {
            return (ServerUser != null);
        }
        public static bool IsOfflineUser()
        {
            return (LocalUser.Username == _DEFAULT_OFFLINE_USERNAME);
        }

        /// <summary>
        /// Chooses a start path from two facts, a cached server session and the saved LocalUser
        /// file, and passes LoginComplete as the final callback on each path. The caller's callback
        /// is kept until LoginComplete runs it.
        /// </summary>
        public static void Login(Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - Login()"); }

            _isLoggingIn = true;

            _loginCompleteCallback = callback;

            // A session with no local file falls to the last branch, so that case also starts a
            // fresh offline user.
            if(Server.FetchCurrentUser() != null &&
                FileIO.FileExists("LocalUser"))
            {
                // Local user has logged in before.
                Load(true, LoginComplete);
            }
            else if(Server.FetchCurrentUser() == null &&
                    FileIO.FileExists("LocalUser"))
            {
                // Local user exists but has never logged into server
                // because they were created offline.
                Load(false, LoginComplete);
            }
            else
            {
                // This is a brand new user.
                GenerateUsername(false, LoginComplete);
            }
        }
        /// <summary>
        /// Logs in with LocalUser.Username and the scratch _password. On failure it only logs, so
        /// neither LoginComplete nor the stored callback runs.
        /// </summary>
        private static void NewUserLogin()
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - NewUserLogin()"); }

            Server.LoginUser(LocalUser.Username, _password, (ServerResult result) =>
                {
                    if(result.isSuccessful)
                    {
                        LoginComplete();
                    }
                    else
                    {
                        if(DEBUG_MODE) Debug.LogError("User Login Failed");
                    }
                }
            );
        }
        private static void LoginComplete()
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - LoginComplete()"); }

            // Cleared first so that saves made from here on are no longer held to disk only.
            _isLoggingIn = false;

            // Called without a callback, so a new device model triggers a disk save that nothing
            // waits on.
            SupportController.RecordSystemInfo();

            DataValidate.Check();

            // Config is fetched only when the server is reachable and a fetch is due, and in that
            // case RetrieveConfig is handed the stored login callback. Otherwise the callback runs
            // here, and a null one is skipped.
            if(Reachability.IsServerReachable && ConfigController.ConfigFetchRequired())
            {
                ConfigController.RetrieveConfig(_loginCompleteCallback);
            }
            else if(_loginCompleteCallback != null)
            {
                _loginCompleteCallback();
            }
        }
        /// <summary>
        /// Ignores the logout result and starts over with an offline user through
        /// GenerateUsername(false). GenerateLocalUser then registers it when the server is
        /// reachable, which replaces the offline name with a random one.
        /// </summary>
        public static void ReSignUp(Action callback)
        {
            Server.LogoutUser( (ServerResult logoutResult) =>
                {
                    GenerateUsername(false,callback);
                }
            );
        }
        /// <summary>
        /// With verify true it builds a candidate of the prefix plus ten random characters, 11
        /// characters in all, and leaves the password empty until VerifyUsername accepts the name.
        /// With verify false it sets the offline name and fixed password and goes straight to
        /// creating a local user.
        /// </summary>
        private static void GenerateUsername(bool verify, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - GetUniqueUsername()"); }

            if(verify)
            {
                _username = new StringBuilder(_USERNAME_PREFIX);
                _password = string.Empty; 
                for (int i = 0; i < _USERNAME_LENGTH; i++)
                {
                    // The int overload of Range excludes the upper bound, so the index runs from 0
                    // to 35.
                    int rngCharacter = UnityEngine.Random.Range(0, _CHARACTERS.Length);
                    _username.Append(_CHARACTERS[rngCharacter]);
                }
            }
            else
            {
                _username = new StringBuilder(_DEFAULT_OFFLINE_USERNAME);
                _password = "OFFLINEUSER_PASSWORD";
            }

            if(verify)
            {
                // VerifyUsername calls back into this method with verify true whenever the
                // candidate is taken, so generation repeats until the server reports an unused
                // name.
                VerifyUsername(_username.ToString(), callback);
            }
            else
            {
                GenerateLocalUser(_username.ToString(), _password, callback);
            }
        }
        private static void VerifyUsername(string username, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - VerifyUsername()"); }

            // The offline name is never sent to the server. It always triggers a random
            // replacement, which is then verified in turn.
            if(username == _DEFAULT_OFFLINE_USERNAME)
            {
                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                { Debug.Log("UserController - VerifyUsername() - Offline User, generate new Username!"); }

                GenerateUsername(true, callback);
            }
            else
            {
                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                { Debug.Log("UserController - VerifyUsername() - Verify if username is unique."); }

                IDictionary<string, object> parameters = new Dictionary<string, object>
                { 
                    {"Class", "User"},
                    {"Key", "Username"},
                    {"Value", username}
                };

                // countParseObject returns how many User objects have this Username, and any count
                // above zero means the name is taken.
                Server.CloudCall("countParseObject",parameters, (ServerResult<int> result) =>
                {
                    int count = result.payload;
                    if(count > 0)
                    {
                        if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        { Debug.Log("UserController - VerifyUsername() - Username taken, generate new username!"); }

                        GenerateUsername(true, callback);
                    }
                    else
                    {   
                        if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        { Debug.Log("UserController - VerifyUsername() - Username unique, sign up!"); }

                        // The password is derived only once the name is accepted, so when the
                        // callback runs, _username and _password hold the pair that
                        // RegisterWithServer copies onto LocalUser.
                        _password = DerivePassword(username);
                        callback();                        
                    }
                });
            }
        }
        /// <summary>
        /// Maps a username to a fixed password. The seed is the sum of its character codes, so "AB"
        /// gives 65 + 66 = 131, and ten characters are then drawn from Unity's global generator.
        /// The same name always gives the same password, which is how the login paths recompute it
        /// instead of storing it. Changing the seed rule, the length or the character set would
        /// stop existing accounts from logging in.
        /// </summary>
        private static string DerivePassword(string username)
        {
            StringBuilder passwordStringBuilder = new StringBuilder();

            int seed = 0;
            for (int i = 0; i < username.Length; i++)
            {
                seed += username[i];
            }
            // Seeding the shared generator makes every following Range call repeatable.
            UnityEngine.Random.seed = seed;

            for (int i = 0; i < _USERNAME_LENGTH; i++)
            {
                int rngCharacter = UnityEngine.Random.Range(0, _CHARACTERS.Length);
                passwordStringBuilder.Append(_CHARACTERS[rngCharacter]);
            }
            // Reseeds from the clock so later random draws, such as username candidates, do not
            // follow the fixed sequence left by the seed above. The long tick count is truncated
            // to int.
            UnityEngine.Random.seed = (int)System.DateTime.UtcNow.Ticks;

            return passwordStringBuilder.ToString();
        }
        /// <summary>
        /// Builds a fresh LocalUser with the starting amounts from Constants and empty lists
        /// everywhere. Later code can then append to those lists without null checks, for example
        /// when RecordSystemInfo adds the first device record.
        /// </summary>
        private static void GenerateLocalUser(string username, string password, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("GenerateLocalUser() : Create a local user."); }

            LocalUser = new LocalData.User
            {
                Username           = username,
                Password           = password,
                SocialNetworkId    = string.Empty,
                GameServiceId      = string.Empty,
                ModifiedAt         = System.DateTime.UtcNow,
                Social             = new LocalData.Social
                {
                    ReferralsSent     = new List<string>(),
                    ReferralsAccepted = new List<string>()
                },
                GameState          = new LocalData.GameState 
                { 
                    RevealLocationBooster   = 0,
                    Hints                   = Constants.INITIAL_HINTS,
                    Lives                   = Constants.INITIAL_LIVES, 
                    MaxLives                = Constants.INITIAL_MAX_LIVES,
                    SpinTokens              = Constants.INITIAL_SPIN_TOKENS, 
                    Scores                  = new List<List<List<float>>>(), 
                    Stars                   = new List<List<List<int>>>(),
                    Attempts                = new List<List<List<int>>>(),
                    GateTimer               = new DateTime(),
                    RoadblocksCompleted     = 0,
                    RbQuestsCompleted       = 0,
                    RbFriendIDs             = new List<string>(),
                    RbQuestCompletedTime    = new DateTime(),
                    IntroducedAnimals       = 0,
                    LastDailyChestIndex     = 0
                }, 
                Wallet             = new LocalData.Wallet 
                { 
                    Currency         = Constants.INITIAL_CURRENCY, 
                    FiatReceipts     = new List<string>(), 
                    VirtualReceipts  = new List<string>()
                },
                Support            = new LocalData.Support
                {
                    FailedPurchases  = new List<string>(),
                    FailedPings      = 0,
                    AveragePingTime  = 0,
                    Devices          = new List<string>()
                },
                Messages           = new LocalData.Messages
                {
                    Bytes            = new List<byte[]>()
                }
            };

            // When offline, the user stays local under the given name until a later Load or Save
            // registers it; otherwise registration starts right away.
            if(Reachability.IsServerReachable)
            {
                RegisterWithServer(callback);
            }
            else
            {
                Save(callback);
            }
        }

        /// <summary>
        /// Sends ServerUser to the server and then, whatever the result, sets its ACLs and saves.
        /// Four sections get public read with no public write, and Wallet gets an ACL for the owner
        /// without public read.
        /// </summary>
        private static void SignUp(Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - SignUp()"); }

            Server.SignUpUser(ServerUser, (ServerResult result) => 
            {
                ServerUser.ACL           = new ParseACL(ServerUser) { PublicReadAccess = true, PublicWriteAccess = false };

                ServerUser.Social.ACL    = new ParseACL(ServerUser) { PublicReadAccess = true, PublicWriteAccess = false };

                ServerUser.GameState.ACL = new ParseACL(ServerUser) { PublicReadAccess = true, PublicWriteAccess = false };

                ServerUser.Support.ACL   = new ParseACL(ServerUser) { PublicReadAccess = true, PublicWriteAccess = false };

                ServerUser.Wallet.ACL    = new ParseACL(ServerUser);
                
                // Save with default flags writes only to disk and then runs the callback, which
                // during Login is LoginComplete.
                Save(callback);
            });
        }

        /// <summary>
        /// Verifies LocalUser.Username, renaming it when it was the offline name or already taken,
        /// then builds an empty ServerUser, fills it from LocalUser and signs up. For example, an
        /// offline user is renamed to a random "U" name, gets DerivePassword of that name, and
        /// signs up with it.
        /// </summary>
        private static void RegisterWithServer(Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - RegisterWithServer()"); }

            VerifyUsername(LocalUser.Username, () =>
                {
                    if(_username != null)
                    {
                        LocalUser.Username = _username.ToString();
                        LocalUser.Password = _password;
                    }

                    ServerUser = new ServerData.User
                        {
                            Social    = new ServerData.Social(),
                            GameState = new ServerData.GameState(),
                            Wallet    = new ServerData.Wallet(),
                            Support   = new ServerData.Support(),
                            Messages  = new ServerData.Messages
                            {
                                Bytes = new List<byte[]>()
                            }
                        };

                    // Populate's return value replaces ServerUser, and the password is set after
                    // it from LocalUser.
                    ServerUser = ServerUser.Populate(LocalUser);
                    ServerUser.Password = LocalUser.Password;

                    SignUp( callback);
                }
            );
        }

        public static bool IsLinkedWithFacebook()
        {
            return Server.IsLinkedWithFacebook(ServerUser);
        }
        /// <summary>
        /// Hands the callback the number of User objects whose socialNetworkId matches, so zero
        /// means no account uses this id.
        /// </summary>
        public static void CheckFacebookId(string socialId, Action<int> callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - CheckFacebookId()"); }

            IDictionary<string, object> parameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "socialNetworkId"},
                {"Value", socialId}
            };

            Server.CloudCall("countParseObject", parameters, (ServerResult<int> result) =>
            {
                callback(result.payload);
            });
        }
        /// <summary>
        /// Fills ServerUser from LocalUser before linking. On success the id is stored locally and
        /// the callback is passed on to FacebookSignUpBonus. On failure only a warning is logged
        /// and the callback is not called.
        /// </summary>
        public static void LinkFacebook(string socialId, string accessToken, System.DateTime accessTokenExpiry, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - LinkFacebook()"); }

            Server.LinkFacebookWithUser(ServerUser.Populate(LocalUser), socialId, accessToken, accessTokenExpiry, (ServerResult result) =>
                {
                    if(result.isSuccessful)
                    {
                        LocalUser.SocialNetworkId = socialId;

                        SocialController.FacebookSignUpBonus(callback);
                    }
                    else if(Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
                    {
                        Debug.LogWarning("UserController - LinkFacebook Failed with " + result.error);
                    }
                }
            );
        }
        public static bool IsLinkedWithGameService()
        {
            return (string.IsNullOrEmpty(LocalUser.GameServiceId) == false);
        }
        /// <summary>
        /// Hands the callback the username the server finds for this game service id.
        /// CheckGameService treats null or empty as no linked account.
        /// </summary>
        public static void CheckGameServiceId(string serviceId, Action<string> callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - CheckGameServiceId()"); }

            IDictionary<string, object> parameters = new Dictionary<string, object>
            { 
                {"Key", "gameServiceId"},
                {"Value", serviceId}
            };

            Server.CloudCall("fetchUsername", parameters, (ServerResult<string> result) =>
            {
                callback(result.payload);

            });
        }
        /// <summary>
        /// Both save flags are set, so the new id skips the server save throttle and is pushed at
        /// once when a session exists and the server is reachable.
        /// </summary>
        public static void LinkGameService(string serviceId, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - LinkGameService()"); }

            // Set before Save so the id is included in both the disk file and the forced server
            // save.
            LocalUser.GameServiceId = serviceId;

            Save(callback, true, true);
        }
        /// <summary>
        /// Compares the game service login with LocalUser.GameServiceId. If the player is not
        /// signed in to the service, or the ids are equal, nothing changes. If LocalUser is linked
        /// to another id, it is relinked to the current one. If it is not linked, the server is
        /// asked who owns the current id; the account is linked if nobody does, the owner's account
        /// is pulled if local progress is fresh, and otherwise the player chooses in a conflict
        /// popup.
        /// </summary>
        public static void CheckGameService(Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - CheckGameService()"); }

            if(GameService.Service.IsLoggedIn == false ||
                LocalUser.GameServiceId        == GameService.Service.UserId)
            {
                // Local user is linked.
                callback();
            }
            else if(GameService.Service.IsLoggedIn &&
                   IsLinkedWithGameService()       &&
                   LocalUser.GameServiceId != GameService.Service.UserId)
            {
                // User is linked with Game Service, mismatching ids.
                LinkGameService(GameService.Service.UserId, callback);
            }
            else if(GameService.Service.IsLoggedIn && IsLinkedWithGameService() == false)
            {
                CheckGameServiceId(GameService.Service.UserId, 
                    (string username)=>{

                        if(string.IsNullOrEmpty(username))
                        {
                            // User is not linked with the game service, and there's no id stored in server.
                            // Link this account.
                            LinkGameService(GameService.Service.UserId, callback);
                        }
                        else if(GameStateController.IsFreshAccount())
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                            { Debug.Log("CheckGameService - Local account is empty, pull cloud data."); }

                            RetrieveGameServiceAccount(username, callback);
                        }
                        else
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                            { Debug.Log("CheckGameService - Local account has progress, show conflict popup."); }

                            // The popup always names GooglePlay and receives the server username
                            // and the callback.
                            ConflictPopup.Service service = ConflictPopup.Service.GooglePlay;
                            PopupMachine.Spawn(new ConflictPopup(service,username, callback));
                        }
                    }
                );
            }
            else
            {
                // User is not linked with game service.
                // Sign in. We want to avoid resetting player profile.
                callback();
            }
        }
        /// <summary>
        /// Deletes the current user's server object by username, ignoring the delete result, then
        /// logs in with Facebook and force-saves the current LocalUser over that account, so local
        /// progress is kept. A failed login just runs the callback.
        /// </summary>
        public static void OverwriteFacebookAccount(string userId, string accessToken, System.DateTime accessTokenExpiry, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - OverwriteServerAccount()"); }

            IDictionary<string, object> deleteParameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "username"},
                {"Value", LocalUser.Username}
            };

            Server.CloudCall("deleteObject", deleteParameters, (ServerResult result) => 
            {
                Server.LoginWithFacebook(userId, accessToken, accessTokenExpiry, (ServerResult loginResult) =>
                {
                    if(loginResult.isSuccessful)
                    {
                        LocalUser.SocialNetworkId = userId;
                        // ServerUser now points to the Facebook account, so the forced save below
                        // writes LocalUser's data onto it.
                        ServerUser = Server.FetchCurrentUser();
                
                        Save(callback, true, true);
                    }
                    else
                    {
                        callback();
                    }
                });
            });
        }
        /// <summary>
        /// Runs the same delete and Facebook login as OverwriteFacebookAccount but keeps the
        /// server's progress instead. The password is re-derived from the server username, server
        /// data is pulled over LocalUser, and then the device is recorded, whose save runs the
        /// callback.
        /// </summary>
        public static void RetrieveFacebookAccount(string userId, string accessToken, System.DateTime accessTokenExpiry, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - RetrieveServerAccount()"); }

            IDictionary<string, object> deleteParameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "username"},
                {"Value", LocalUser.Username}
            };
            Server.CloudCall("deleteObject", deleteParameters, (ServerResult result) => 
            {
                Server.LoginWithFacebook(userId, accessToken, accessTokenExpiry, (ServerResult loginResult) =>
                {
                    if(loginResult.isSuccessful)
                    {
                        ServerUser = Server.FetchCurrentUser();
                        // Re-derived so LocalUser holds the password DerivePassword gives for the
                        // account now in use.
                        LocalUser.Password = DerivePassword(ServerUser.Username);
                    
                        FetchUserData(() => 
                            {
                                SupportController.RecordSystemInfo(callback);
                            }
                        );
                    }
                    else
                    {
                        callback();
                    }
                });
            });
        }
        /// <summary>
        /// Logs out instead of deleting, so the previous server account remains, then logs in with
        /// Facebook and pulls that account's data over LocalUser. Unlike RetrieveFacebookAccount,
        /// it does not record device info.
        /// </summary>
        public static void SwitchFacebookUser(string userId, string accessToken, System.DateTime accessTokenExpiry, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - SwitchFacebookUser()"); }

            Server.LogoutUser( (ServerResult logoutResult) =>
                {
                    Server.LoginWithFacebook(userId, accessToken, accessTokenExpiry, (ServerResult loginResult) =>
                        {
                            if(loginResult.isSuccessful)
                            {
                                ServerUser = Server.FetchCurrentUser();
                                LocalUser.Password = DerivePassword(ServerUser.Username);

                                FetchUserData(callback);
                            }
                            else
                            {
                                callback();
                            }
                        }
                    );
                }
            );//LogoutUser
        }
        /// <summary>
        /// Works like OverwriteFacebookAccount but logs in by username. That login works when the
        /// account's password came from DerivePassword, as it does for accounts registered through
        /// VerifyUsername.
        /// </summary>
        public static void OverwriteGameServiceAccount(string username, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - OverwriteGameServiceAccount()"); }

            IDictionary<string, object> deleteParameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "username"},
                {"Value", LocalUser.Username}
            };

            Server.CloudCall("deleteObject", deleteParameters, (ServerResult result) => 
            {
                // The login password is recomputed from the target username, not read from
                // storage.
                Server.LoginUser(username, DerivePassword(username), (ServerResult loginResult) => 
                {
                    if(loginResult.isSuccessful)
                    {
                        ServerUser = Server.FetchCurrentUser();
                        Save(callback, true, true);
                    }
                    else
                    {
                        if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                        { Debug.LogError("UserController - OverwriteGameServiceAccount() : User Login Failed"); }

                        callback();
                    }
                });
            });
        }
        /// <summary>
        /// Game service counterpart of RetrieveFacebookAccount. It deletes the current server
        /// object, logs in by username with the derived password, pulls that account's data, then
        /// records device info before the callback.
        /// </summary>
        public static void RetrieveGameServiceAccount(string username, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - RetrieveGameServiceAccount()"); }

            IDictionary<string, object> deleteParameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "username"},
                {"Value", LocalUser.Username}
            };

            Server.CloudCall("deleteObject", deleteParameters, (ServerResult result) => 
            {
                Server.LoginUser(username, DerivePassword(username), (ServerResult loginResult) => 
                {
                    if(loginResult.isSuccessful)
                    {
                        ServerUser = Server.FetchCurrentUser();
                        LocalUser.Password = DerivePassword(ServerUser.Username);
                    
                        FetchUserData(()=> 
                            {
                                SupportController.RecordSystemInfo(callback);
                            }
                        );
                    }
                    else
                    {
                        if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                        { Debug.LogError("UserController - RetrieveGameServiceAccount() : User Login Failed"); }

                        callback();
                    }
                });
            });
        }

        /// <summary>
        /// Writes LocalUser to disk, then decides whether to register, throttle or push to the
        /// server. saveServerUser asks for a throttled server save. forceServerSave pushes
        /// regardless of the throttle but never triggers registration, because that branch also
        /// needs saveServerUser.
        /// </summary>
        public static void Save(Action callback = null, bool saveServerUser = false, bool forceServerSave = false)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - Save()"); }

            // Without a LocalUser nothing is written and the callback is not called.
            if(LocalUser == null)
            {
                return;
            }

            // One timestamp serves both copies, so a local and a server save from the same call
            // carry equal ModifiedAt values, which Load reads as in sync.
            System.DateTime modifiedAt = System.DateTime.UtcNow;

            SaveLocalUser(modifiedAt, () =>
                {
                    if(_isLoggingIn == false && saveServerUser && Reachability.IsServerReachable)
                    {
                        // With no server user or no session, the caller's callback is stored as
                        // the login callback and registration runs instead. SignUp's save then
                        // reaches LoginComplete, which runs that callback. The return skips the
                        // server save below.
                        if(ServerUser == null || IsUserLoggedIn() == false)
                        {
                            _loginCompleteCallback = callback;
                            RegisterWithServer(LoginComplete);
                            return;
                        }
                        else if(forceServerSave == false)
                        {
                            // Server User data will only be saved out if local user has changes and is outdated.
                            System.TimeSpan serverSaveThreshold = System.TimeSpan.FromSeconds(ConfigController.Config.UserSaveInterval);

                            // With UserSaveInterval 60, a ServerUser.ModifiedAt 30 seconds old
                            // skips the save. At 90 seconds old with a change count of 3, the
                            // count is reset and the save goes ahead; at 90 seconds with 0
                            // changes, the save is skipped.
                            if(System.DateTime.UtcNow - ServerUser.ModifiedAt > serverSaveThreshold)
                            {
                                if(LocalUser.FetchChangesCount() == 0)
                                {
                                    if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                                    { Debug.Log("UserController - Save() : ServerUser does not require save, no differences with LocalUser."); }

                                    saveServerUser = false;
                                }
                                else
                                {
                                    // The count is reset before the server save is sent, not after
                                    // it succeeds.
                                    LocalUser.ResetChangesCount();
                                }
                            }
                            else
                            {
                                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                                { Debug.Log("UserController - Save() - ServerUser has been saved too recently to save again."); }

                               saveServerUser = false;
                            }
                        }
                    }

                    // Any server push still needs login to be over, an active session and a
                    // reachable server; otherwise the callback runs directly if there is one.
                    if(_isLoggingIn == false &&
                   (saveServerUser || forceServerSave) &&
                    IsUserLoggedIn() && Reachability.IsServerReachable)
                    {
                        SaveServerUser(modifiedAt, callback);
                    }
                    else if(callback != null)
                    {
                        callback();
                    }
                }
            );//SaveLocalUser
        }

        /// <summary>
        /// Stamps ServerUser, refills it from LocalUser and saves. With a callback, the callback
        /// runs after the server replies, whether or not the save succeeded; without one, the save
        /// is not waited on.
        /// </summary>
        private static void SaveServerUser(System.DateTime modifiedAt, Action callback = null)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - SaveServerUser()"); }

            ServerUser.ModifiedAt = modifiedAt;

            if(callback != null)
            {
                Server.SaveUser(ServerUser.Populate(LocalUser), (result) => 
                {
                    callback();
                });
            }
            else
            {
                Server.SaveUser(ServerUser.Populate(LocalUser));
            }
        }
        private static void SaveLocalUser(System.DateTime modifiedAt, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            {  Debug.Log("UserController - SaveLocalUser()"); }

            // Ping figures are copied into LocalUser first so the file written below includes
            // them.
            SupportController.RecordDiagnostics();

            LocalUser.ModifiedAt = modifiedAt;
            
            // The callback runs directly after WriteToDisk returns, so Save's server decisions
            // follow the disk write.
            FileIO.WriteToDisk(FileIO.Serialize(LocalUser, true), "LocalUser");

            if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Reads LocalUser from disk and takes the session user, then, when the server is
        /// reachable, either syncs by comparing timestamps or registers the user. Passing
        /// fetchServerUser as false, or having the offline name, leads to registration. An
        /// unreachable server runs the callback with local data only.
        /// </summary>
        public static void Load(bool fetchServerUser, Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - Load()"); }

            LocalUser  = FileIO.Deserialize<LocalData.User>( FileIO.ReadFromDisk<byte[]>("LocalUser"),true);
            // Taken from the cached session, so it can be set before any server call is made.
            ServerUser = Server.FetchCurrentUser();

            if(Reachability.IsServerReachable)
            {
                if(fetchServerUser && IsOfflineUser() == false)
                {
                    if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                    {  Debug.Log("UserController - Load(): LocalUser modifiedAt: " + LocalUser.ModifiedAt); }

                    IDictionary<string, object> parameters = new Dictionary<string, object>
                    { 
                        {"Class", "User"},
                        {"Key", "username"},
                        {"Value", LocalUser.Username}
                    };

                    // fetchUserModifiedAt returns the server's ModifiedAt for this username. When
                    // the call fails, the error text picks the recovery path.
                    Server.CloudCall("fetchUserModifiedAt", parameters, (ServerResult<System.DateTime> result) =>
                    {
                        if(result.isSuccessful)
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                            {  Debug.Log("UserController - Load() : ServerUser modifiedAt: " + result.payload); }

                            System.DateTime modifiedAt = result.payload;
                            // Compare is positive when the server copy is later. If the server
                            // copy is five minutes newer, server data is pulled. In the reverse
                            // case, LocalUser is pushed with its own timestamp.
                            int differenceInArrival = System.DateTime.Compare(modifiedAt, LocalUser.ModifiedAt);

                            if(differenceInArrival > 0)
                            {
                                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                                { Debug.Log("UserController - Load() : Fetch server user data."); }

                                FetchUserData(callback);
                            }
                            else if(differenceInArrival < 0)
                            {
                                // Local user is more up to date, save it.
                                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                                { Debug.Log("UserController - Load() : Update server user data."); }

                                // The local timestamp is reused, so the server ends with the same
                                // ModifiedAt and the next Load finds the two equal.
                                SaveServerUser(LocalUser.ModifiedAt, callback);
                            }
                            else
                            {
                                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                                { Debug.Log("UserController - Load() : Local & server user data match."); }

                                if(callback != null)
                                {
                                    callback();
                                }
                            }
                        }
                        else if(result.error.Contains("invalid session token"))
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                            { Debug.LogError("UserController - Load() : Invalid Session Token, Log In."); }

                            // An expired session is recovered by logging in again with the
                            // password derived from the username and then pulling server data.
                            Server.LoginUser(LocalUser.Username, DerivePassword(LocalUser.Username), (ServerResult loginResult) =>
                            {
                                if(loginResult.isSuccessful)
                                {
                                    ServerUser = Server.FetchCurrentUser();
                                    LocalUser.Password = DerivePassword(ServerUser.Username);

                                    FetchUserData(callback);
                                }
                                else
                                {
                                    if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                                    {  Debug.LogError("User Login Failed with " + loginResult.error); }

                                    // If the account is gone or the login is rejected, the user is
                                    // logged out and signed up again with its local data. Other
                                    // errors just run the callback.
                                    if(loginResult.error.Contains("object not found") || 
                                        loginResult.error.Contains("FileNotFound") ||
                                        loginResult.error.Contains("invalid login parameters"))
                                    {
                                        LogoutAndRegister(callback);
                                    }
                                    else
                                    {
                                        callback();
                                    }
                                }
                            });
                        }
                        else if(result.error.Contains("object not found") || result.error.Contains("FileNotFound"))
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                            { Debug.LogError("UserController - Load() : No ServerUser found, re-sign up user."); }

                            LogoutAndRegister(callback);
                        }
                        else
                        {
                            if(Log.Validate(Log.Type.Server, Log.Verbosity.Error))
                            { Debug.LogError("UserController - Load() : Misc error: " + result.error); }

                            callback();
                        }
                    });
                }
                else
                {
                    // App has been loaded with a local offline user.
                    // Simply sign up as new server user.
                    if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                    { Debug.Log("UserController - Load() : Offline User, sign up with server."); }

                    // Registration verifies the name first, so an offline user is renamed before
                    // sign-up.
                    RegisterWithServer(callback);
                }
            }
            else
            {
                callback();
            }
        }
        /// <summary>
        /// Clears LocalUser's social id and refreshes ServerUser after logout, then registers
        /// LocalUser as a new server account.
        /// </summary>
        private static void LogoutAndRegister(Action callback)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - LogoutAndRegister()"); }

            Server.LogoutUser( (ServerResult logoutResult) =>
                {
                    if(string.IsNullOrEmpty(LocalUser.SocialNetworkId) == false)
                    {
                        LocalUser.SocialNetworkId = string.Empty;
                    }
                    ServerUser = Server.FetchCurrentUser();

                    RegisterWithServer(callback);
                }
            );
           
        }

        /// <summary>
        /// Pulls the server's data for ServerUser.Username. On failure the callback runs with
        /// nothing changed. On success, selected fields are copied into ServerUser and then over
        /// LocalUser.
        /// </summary>
        private static void FetchUserData(Action callback = null)
        {
            if(Log.Validate(Log.Type.Server, Log.Verbosity.Entry))
            { Debug.Log("UserController - FetchUserData()"); }

            IDictionary<string, object> parameters = new Dictionary<string, object>
            { 
                {"Class", "User"},
                {"Key", "username"},
                {"Value", ServerUser.Username}
            };

            Server.CloudCall("fetchUserData", parameters, (ServerResult<ServerData.User> result) =>
            {
                if(result.isSuccessful == false)
                {
                    if(callback != null)
                    {
                        callback();
                    }
                    return;
                }

                // Only the ids, ModifiedAt and four sections are copied; Messages and any other
                // fields on ServerUser stay as they were.
                ServerUser.SocialNetworkId = result.payload.SocialNetworkId;
                ServerUser.GameServiceId   = result.payload.GameServiceId;
                ServerUser.ModifiedAt      = result.payload.ModifiedAt;

                ServerUser.Social     = result.payload.Social;
                ServerUser.GameState  = result.payload.GameState;
                ServerUser.Wallet     = result.payload.Wallet;
                ServerUser.Support    = result.payload.Support;
                    
                // Populate's return value replaces LocalUser with the merged server data.
                LocalUser = LocalUser.Populate(ServerUser);
                // Receives the server's ModifiedAt, not the new local stamp that Save sets below.
                LifeTracker.CalculateLifeRestore(result.payload.ModifiedAt);
                
                // Default flags mean a disk-only save. Save stamps LocalUser with the current
                // time, so a later Load sees the local copy as newer than the server and pushes it
                // back.
                Save();
                if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                { Debug.Log("FetchUserData() - User data successfully fetched."); }

                if(callback != null)
                {
                    callback();
                }
            });
        }
	}
}
