/*
 * Defines the shared login contract and the social-network contract built on it. IAuthenticate
 * covers initialising, logging in and out, and the current user. ISocialNetwork adds invitable
 * friends, profile pictures, posts, photo uploads, requests and page likes, and these report back
 * through Result callbacks. Because ISocialNetwork inherits IAuthenticate both directly and
 * through ISocialService, an implementation supplies those members only once.
 */
using Parse;
using UnityEngine;
using ParseModule;
using System;
using System.Collections.Generic;

namespace SocialModule
{
	public interface IAuthenticate
	{
		bool Initialised { get; }
		bool IsLoggedIn { get; }
		string UserId { get; }
		ISocialUser User { get; }
		void Init(System.Action<Result> callback);
		void Login(System.Action<Result, ISocialUser> callback);
		void Logout();
	}
}
namespace SocialModule.Network
{
	public enum PictureSize
	{
		square = 0,
		small = 1,
		normal = 2,
		large = 3
	}

	public interface ISocialNetwork : SocialModule.IAuthenticate, SocialModule.ISocialService
	{
		ISocialUser[] InvitableFriends { get; }
		PictureDimentions PictureDimentions { get; }
		string Birthday { get; }
		string Gender { get; }
		string NetworkName { get; }

		void RetrieveProfilePicture(string id, System.Action<Result, Texture2D> callback = null);
		/// <summary>
		/// Every argument is optional, so callers name only the fields they need, as in Post(link:
		/// url, callback: cb).
		/// </summary>
		void Post(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Action<Result> callback = null);
		/// <summary>
		/// When no recipient is given, toId defaults to "me".
		/// </summary>
		void PostPhoto(byte[] image, string imageName, string message, System.Action<Result> callback = null, string toId = "me");
		void SendRequest(string message, string to, string title = "", Action<Result, bool> callback = null);
		void SendGroupRequest(string message, string[] toArr, string title = "", Action<Result, bool> callback = null);
		void RetrieveInvitableFriends(Action<Result, ISocialUser[]> callback);
		void LikesPage(string pageId, System.Action<Result, bool> callback);
	}
}
