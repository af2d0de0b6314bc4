using System;

namespace SocialModule
{
	/// <summary>
	/// The sign-in half of TwitterBridge. No Twitter SDK is part of the game, so it can neither
	/// initialise nor sign in: both report failure through their callbacks.
	/// </summary>
	public partial class TwitterBridge
	{
		private const string _NOT_SUPPORTED = "Twitter is not supported";

		public void Init(Action<Result> callback)
		{
			Initialised = false;
			if (callback != null)
				callback(new Result(_NOT_SUPPORTED));
		}

		public void Login(Action<Result, ISocialUser> callback)
		{
			IsLoggedIn = false;
			if (callback != null)
				callback(new Result(_NOT_SUPPORTED), null);
		}

		public void Logout()
		{
			IsLoggedIn = false;
			UserId = null;
			User = null;
		}
	}
}
