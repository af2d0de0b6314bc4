/*
 * Logs the player in to the social network and then reconciles the login with the game server
 * account. After login, the birthday and gender go to analytics. If the server can be reached, a
 * Facebook id lookup decides whether to link, re-sign-up, switch, reload, pull cloud data or ask
 * the player. Each outcome either reloads into the splash state with a message, or closes the
 * connect control and spawns a success, failure or conflict popup that carries the on-connected
 * action.
 */
using System;
using System.Globalization;
using I2.Loc;
using ParseModule;
using SocialModule;
using SocialModule.Network;
using UnityEngine;
using UserInterface.System;

namespace UserInterface
{
    public class FacebookConnectPopup : Popup
    {
        /// <summary>
        /// Passed on to the follow-up popup; stays null when no callback was given outside the map
        /// state.
        /// </summary>
        private Action _onConnected;

        public FacebookConnectPopup(Action callback = null)
        {
            _onConnected = callback;
            // With no callback while the map state is active, the default reloads a fresh map
            // state.
            if (_onConnected == null)
            {
                IState state = StateMachine.State;
                if (state is MapState)
                {
                    _onConnected = delegate
                    {
                        StateMachine.LoadNewState(new MapState());
                    };
                }
            }
        }

        protected override string UiToLoad
        {
            get { return "FacebookConnectPopup"; }
        }

        public void Connect()
        {
            // Called by the control once its opening animation ends.
            SocialConduit.Login(ConnectionComplete);
        }

        private void ConnectionComplete(Result result, ISocialUser user)
        {
            // A failed login, a missing user or a logged-out service all lead to the failure
            // popup.
            if (!result.Succeeded || user == null || !SocialNetwork.Service.IsLoggedIn)
            {
                Failure();
                return;
            }

            // Stays -1 when the birthday doesn't parse as MM/dd/yyyy; otherwise it is the current
            // year minus the birth year, from the years alone.
            int age = -1;

            DateTime bday;
            if (DateTime.TryParseExact(SocialNetwork.Service.Birthday, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out bday))
            {
                age = DateTime.Now.Year - bday.Year;
            }

            LevelAnalytics.SetDemographicData(SocialNetwork.Service.Gender, age);

            // The account steps run only when the server is reachable; otherwise the method ends
            // after analytics and spawns no follow-up popup.
            if (Reachability.IsServerReachable)
            {
                UserController.CheckFacebookId(user.Id, delegate (int i)
                {
                    // The log text describes 0 as no server user found for this Facebook id.
                    if (i == 0)
                    {
                        // The current user is already tied to Facebook, so a new user is signed up
                        // and linked instead; the outcome shows on the splash state and
                        // _onConnected is not run.
                        if (UserController.IsLinkedWithFacebook())
                        {
                            if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                            {
                                Debug.Log("FacebookConnect - Current user is already linked, and no user found with current Facebook. Create new user and link Facebook.");
                            }

                            UserController.ReSignUp(delegate ()
                            {
                                UserController.LinkFacebook(user.Id, FB.AccessToken, FB.AccessTokenExpiresAt, delegate ()
                                {
                                    StateMachine.LoadNewState(new SplashState(new GenericTextPopup(ScriptLocalization.Get("SPLASHFB_NewTitle"), ScriptLocalization.Get("SPLASHFB_New"),
                                        ScriptLocalization.Get("SPLASHFB_Continue"))));
                                });
                            });
                        }
                        else
                        {
                            if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                            {
                                Debug.Log("FacebookConnect - Link Facebook to current server user.");
                            }

                            UserController.LinkFacebook(user.Id, FB.AccessToken, FB.AccessTokenExpiresAt, Success);
                        }
                    }
                    else if (UserController.IsLinkedWithFacebook() && FB.UserId != UserController.LocalUser.SocialNetworkId)
                    {
                        // Linked to a different Facebook id than the logged-in one, so the app
                        // switches to the server account for the new id and reloads into the
                        // splash state.
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        {
                            Debug.Log("FacebookConnect - Current server user is already linked to a different Facebook, switch to server account linked to the current Facebook.");
                        }

                        UserController.SwitchFacebookUser(user.Id, FB.AccessToken, FB.AccessTokenExpiresAt, delegate ()
                        {
                            StateMachine.LoadNewState(new SplashState(new GenericTextPopup(ScriptLocalization.Get("SPLASHFB_ExistingTitle"), ScriptLocalization.Get("SPLASHFB_Existing"),
                                ScriptLocalization.Get("SPLASHFB_Continue"))));
                        });
                    }
                    else if (UserController.IsLinkedWithFacebook() && FB.UserId == UserController.LocalUser.SocialNetworkId)
                    {
                        // The same id is already linked, so the data reloads from the server and
                        // then success is shown.
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        {
                            Debug.Log("FacebookConnect - User already linked, check if needs updating from server.");
                        }

                        UserController.Load(true, Success);
                    }
                    else if (GameStateController.IsFreshAccount())
                    {
                        // Reached only when the user is not linked; an empty local account takes
                        // the cloud copy without asking.
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        {
                            Debug.Log("FacebookConnect - Local account is empty, pull cloud data.");
                        }

                        UserController.RetrieveFacebookAccount(user.Id, FB.AccessToken, FB.AccessTokenExpiresAt, Success);
                    }
                    else
                    {
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Info))
                        {
                            Debug.Log("FacebookConnect -Local account has progress, show conflict popup.");
                        }

                        // Last case, unlinked with local progress: the conflict popup decides and
                        // gets _onConnected as its close action.
                        var control = SpawnedControl as FacebookConnectPopupControl;
                        if (control == null)
                        {
                            return;
                        }

                        control.Close();
                        PopupMachine.Spawn(new ConflictPopup(ConflictPopup.Service.Facebook, user.Id, _onConnected));
                    }
                });
            }
        }

        private void Success()
        {
            // Without a connect control there is nothing to close, and no follow-up popup is
            // spawned.
            var control = SpawnedControl as FacebookConnectPopupControl;
            if (control == null)
            {
                return;
            }

            control.Close();
            PopupMachine.Spawn(new FacebookSuccessPopup(_onConnected));
        }

        private void Failure()
        {
            var control = SpawnedControl as FacebookConnectPopupControl;
            if (control == null)
            {
                return;
            }

            control.Close();
            // The failure popup also runs _onConnected when it ends, so that action fires on
            // failure too.
            PopupMachine.Spawn(new FacebookFailurePopup(_onConnected));
        }
    }
}
