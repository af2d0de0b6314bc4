/*
 * Declares TwitterBridge's IAuthenticate state: initialised and login flags, user id and user, all
 * with private setters.
 */
using SocialModule;
using UnityEngine;

namespace SocialModule
{
	public partial class TwitterBridge : IAuthenticate
	{
		#region IAuthenticate implementation

		public bool Initialised { get; private set; }

		public bool IsLoggedIn { get; private set; }

		public string UserId { get; private set; }

		public SocialModule.ISocialUser User { get; private set; }

		#endregion
	}
}
