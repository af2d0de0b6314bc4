/*
 * An IGameService built on Unity's Social API. Login state, id and name come from
 * Social.localUser, and Init reports success immediately. Achievements.Init runs on the first
 * successful login if it has not already run, and progress goes through
 * Achievements.UpdateAchievement.
 */
using System;
using UnityEngine;

using UnityEngine.SocialPlatforms;



namespace SocialModule {
	internal class GameCenterBridge : IGameService, IAuthenticate {
		ISocialUser _user;

		public bool Initialised {
			get {
				return true;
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

		/// <summary>
		/// User is built lazily from the local user and cached. Login clears the cache so the next
		/// read reflects the new sign-in.
		/// </summary>
		public ISocialUser User {
			get {
				if (_user == null)
				{
					_user = new SocialUser(UserId, Social.localUser.userName, Social.localUser.image);
				}

				return _user;
			}
		}

		public void Init(Action<Result> callback) {
			callback(new Result());
		}


		public void Login(Action<Result, ISocialUser> callback) {
			Social.localUser.Authenticate((signedIn) =>
				{
					if (signedIn && !Achievements.Initialised)
					{
						Achievements.Init();
					}


					_user = null;
					// The callback receives User even when sign-in fails, built from whatever the
					// local user holds at that moment.
					if (callback != null)
						callback(new Result(signedIn ? string.Empty : "Couldn't Sign in"), User);
				}
			);
		}

		/// <summary>
		/// Only logs a message; IsLoggedIn keeps reporting the platform's state.
		/// </summary>
		public void Logout() {
			Debug.Log("GameCenterBridge - Logout is not currently supported.");
		}

		public void ShowAchievements() {

			Social.ShowAchievementsUI();
		}

		public void ReportProgress( string id, double progress ) {
			Debug.Log( "Attempting to report progress for achievement: " + id + " with the amount " + progress );

			Achievements.UpdateAchievement( id, progress );
		} 
	}
}
