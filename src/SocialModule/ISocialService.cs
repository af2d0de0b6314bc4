/*
 * An authenticating service that also exposes a friends list and fetches it asynchronously.
 */
using System;

namespace SocialModule
{
	public interface ISocialService : IAuthenticate
	{
		ISocialUser[] Friends { get; }
		void RetrieveFriends(Action<Result, ISocialUser[]> callback);
	}
}
