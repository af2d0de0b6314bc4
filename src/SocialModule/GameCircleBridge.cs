using System;
using UnityEngine;
#if UNITY_ANDROID
using UnityEngine.SocialPlatforms;
#endif

namespace SocialModule {
	class GameCircleBridge : IGameService, IAuthenticate {
		ISocialUser _user;


        public bool Initialised
        {
            get
            {
                return true;
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                return Social.localUser.authenticated;
            }
        }

        public string UserId
        {
            get
            {
				return Social.localUser.id;
            }
        }

        public ISocialUser User
        {
            get
            {
                if (_user == null)
                {
                    _user = new SocialUser(UserId, Social.localUser.userName, Social.localUser.image);
                }

                return _user;
            }
        }

        public void Init(Action<Result> callback)
        {
			Achievements.Init();
            callback(new Result("Game Sevice Doesn't Exist"));
        }


        public void Login(Action<Result, ISocialUser> callback)
        {
            Social.localUser.Authenticate((signedIn) =>
                {
                    _user = null;
                    if(callback != null)
                        callback(new Result(signedIn ? string.Empty : "Couldn't Sign in"), User);
                }
            );
        }


        public void Logout()
        {
			Debug.Log("GameCircleBridge - Logout is not currently supported.");
        }


        public void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }


        public void ReportProgress(string id, double progress)
        {
            Achievements.UpdateAchievement(id, progress);
        }
	}
}
