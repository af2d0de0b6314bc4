/*
 * Adapts the Google Play Games plugin to IGameService. Init activates PlayGamesPlatform as
 * Social.Active and initialises Achievements. Initialised is true only while the active Social
 * platform is that plugin's instance. Login state and the user come from Social.localUser, and
 * User stays cached until the next Login.
 */
using System;
using UnityEngine;
using SocialModule;
using GooglePlayGames;

namespace SocialModule {
	// This class is just a wrapper around the GooglePlayServices (SDK version) library that implements the IGameService protocol
	class GooglePlayBridge : IGameService, IAuthenticate {
		ISocialUser _user;

		public bool Initialised {
			get {
				return (Social.Active as PlayGamesPlatform) == PlayGamesPlatform.Instance;
			}
		}

		public bool IsLoggedIn {
			get {
				return Social.localUser.authenticated;
			}
		}

		public string UserId {
			get {
				return Social.localUser.id;
			}
		}

		public ISocialUser User {
			get {
				if (_user == null) {
					_user = new SocialUser(UserId, Social.localUser.userName, Social.localUser.image);
				}

				return _user;
			}
		}

		public void Init(Action<Result> callback) {
			PlayGamesPlatform.Activate();
			Achievements.Init();

			// An empty error string makes Result.Succeeded true.
			string err = Initialised ? string.Empty : "Error occured";

			if(callback != null)
            {
                callback(new Result(err));
            }
		}


		public void Login(Action<Result, ISocialUser> callback) {
			Social.localUser.Authenticate((signedIn) => {
				_user = null;
				if(callback != null)
                    callback(new Result(signedIn ? string.Empty : "Couldn't Sign in"), User);
			}
			);
		}


		public void Logout() {
			PlayGamesPlatform.Instance.SignOut();
		}


		public void ShowAchievements() {
			Social.ShowAchievementsUI();
		}


		public void ReportProgress(string id, double progress) {

			// Only an amount of exactly 100.0 goes to Achievements.UpdateAchievement; every other
			// amount is sent as an increment, and the increment callbacks ignore their result.
			if(progress == 100.0)
            {
                Achievements.UpdateAchievement(id, progress);
            }
			else
            {
				// The cast truncates, so 20.7 becomes a step of 20. Amounts below 1, such as 0.2
				// or negative values, become a step of 1, so every call moves progress by at least
				// one step.
				if (progress >= 1)
				{
					int apiProgress = (int)progress;
					PlayGamesPlatform.Instance.IncrementAchievement(id, apiProgress, (bool success) => {
					});
				}
				else 
				{
					int apiProgress = 1;
					PlayGamesPlatform.Instance.IncrementAchievement(id, apiProgress, (bool success) => {
					});
				}
            }
		}
	}
}
