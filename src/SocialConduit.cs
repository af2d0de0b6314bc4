/*
 * Connects the game to a social network service: initialisation and login lead into a friend fetch
 * that fills parallel caches (Friends, friendIds, friendRegister, friendByName), which message
 * linking, score lookup and referral checks then read. Messages live in a lazily loaded list
 * mirrored to the "Messages" file and rewritten after each change. Sends open the network's
 * request dialog first; the server send, gating, sound and analytics follow only on success.
 * Friend scores are fetched per map, throttled by LastScoreRetrievedPerMap, and written into
 * Friends by index, so Friends must keep friendIds order.
 */
using System;
using System.Collections.Generic;
using Facebook;
using ParseModule;
using SocialModule;
using SocialModule.Network;
using UnityEngine;
using I2.Loc;


public static class SocialConduit
{
	/// <summary>
	/// Set after RetreiveReferrals has run UpdateReferrals, so that check happens at most once
	/// while the static state lives; Logout does not reset it.
	/// </summary>
	static bool referralsUpdated = false;
	/// <summary>
	/// Whole seconds of realtimeSinceStartup at the last RetrieveMessages; starts far negative so
	/// it reads as long ago until the first fetch.
	/// </summary>
	public static int LastMessageCheck = -10000;
	/// <summary>
	/// Null until CacheFriends runs; entry f belongs to friendIds[f] and to the outer index of
	/// fetched score results.
	/// </summary>
	public static List<ISocialPlayer> Friends { get; private set;}
	/// <summary>
	/// Map index to the whole second of its last score fetch.
	/// </summary>
	public static Dictionary<int, int> LastScoreRetrievedPerMap = new Dictionary<int, int>();
	public static Dictionary<string, ISocialUser> friendRegister; // id, ISocialUser
	/// <summary>
	/// Keyed by display name; a later friend with the same name overwrites the earlier one.
	/// </summary>
	public static Dictionary<string, ISocialUser> friendByName;
	public static List<string> friendIds;
	/// <summary>
	/// Holds names, not ids, of friends missing from the saved list; null until FindNewFriends
	/// runs.
	/// </summary>
	static List<string> newFriends;
	/// <summary>
	/// Lets RetrievedScores treat an empty friend list as complete once a fetch has succeeded.
	/// </summary>
	public static bool friendsRetrieved = false;

	#region messages

	/// <summary>
	/// Reading this loads messages from disk on first use.
	/// </summary>
	public static int MessageCount
	{ get{ return Messages.Count; } }

	static List<Message> _messages;

	/// <summary>
	/// Loaded once from the "Messages" file, or started empty; every later change writes the whole
	/// list back to that file.
	/// </summary>
	static List<Message> Messages
	{
		get
		{
			if (_messages == null)
			{
				if (FileIO.FileExists("Messages", string.Empty))
					_messages = FileIO.Deserialize<List<Message>>(FileIO.ReadFromDisk<string>("Messages", string.Empty));
				else
					_messages = new List<Message>();
			}
			return _messages;
		}
	}

	/// <summary>
	/// Builds a fresh list on each read, so changes to friends or messages show up next time.
	/// </summary>
	public static List<LinkedMessage> LinkedMessages
	{
		get
		{
			return CreateLinkedMessages(Messages);
		}
	}

	#endregion

	/// <summary>
	/// A new SocialPlayer on each read, pairing the network user with the local user's current
	/// scores.
	/// </summary>
	public static ISocialPlayer Player
	{
		get
		{			
			return new SocialPlayer(SocialNetwork.Service.User, UserController.LocalUser.GameState.Scores);
		}
	}

	/// <summary>
	/// Does nothing with the service when FBPing is unreachable; the callback then gets a failed
	/// Result carrying FBPing.LastError.
	/// </summary>
	public static void Init(Action<Result> callback)
	{
		if (FBPing.IsReachable == true)
		{
			SocialNetwork.Service.Init((Result result) =>
				{
					if (!result.Succeeded)
					{
						if (callback != null)
							callback(result);

						return;
					}

					FBWrapper fb = (FBWrapper)SocialNetwork.Service;
					if (fb != null)
						FocusDetector.OnFocusChanged += (bool focused) =>
						{
							if (focused == true) fb.ActivateApp();
						};

					// When already logged in, the callback waits for the friend fetch and receives
					// its result instead of the init result.
					if (SocialNetwork.Service.IsLoggedIn == true)
					{
						RetrieveFriends((Result friendResult) =>
						{
							if (callback != null)
								callback(friendResult);
						});
					}
					else if (callback != null)
					{
						callback(result);
					}
				});
		}
		else if (callback != null)
		{
			callback(new Result(FBPing.LastError, string.Empty));
		}
	}

	/// <summary>
	/// Initialises first when needed; an init failure reaches the callback as a wrapped error with
	/// a null user.
	/// </summary>
	public static void Login(Action<Result, ISocialUser> callback)
	{
		if (SocialNetwork.Service.Initialised == true)
		{
			ResumeLogin(callback);
		}
		else
		{
			Init((Result result) =>
				{
					if (result.Succeeded == true)
						ResumeLogin(callback);
					else
						callback(new Result("Network not initialised, Error: " + result.error, string.Empty), null);
				});
		}
	}

	/// <summary>
	/// A successful login still reports the friend-fetch result, so a failed friend fetch is passed
	/// on as the outcome.
	/// </summary>
	static void ResumeLogin(Action<Result, ISocialUser> callback)
	{
		SocialNetwork.Service.Login((Result result, ISocialUser user) =>
			{
				if (result.Succeeded == true)
				{
					RetrieveFriends((Result friendResult) =>
					{
						if (callback != null)
							callback(friendResult, user);
					});
				}
				else if (callback != null)
				{
					callback(result, user);
				}
			});
	}


	#region Messages
	public static void RetrieveMessages(Action<int> callback = null)
	{
		// Stamped when the request starts, not when the reply arrives.
		LastMessageCheck = (int)Time.realtimeSinceStartup;
		MessageController.FetchMessages((List<Message> messages) =>
		{
			Debug.Log("Retreived messages : " +messages.Count);
			messages = FilterMessages(messages);
			if (messages.Count > 0)
			{
				Messages.AddRange(messages);
				// Only written when filtering left something new; the callback gets the total
				// stored count, not the number added.
				FileIO.WriteToDisk(FileIO.Serialize(Messages), "Messages", string.Empty);
			}

			if (callback != null)
				callback(Messages.Count);
		});
	}

	/// <summary>
	/// Non-Unlock messages always pass; Unlock ones pass only while on a roadblock and within the
	/// quota. Example: one RbFriendID and one stored Unlock give a quota of 1, so of two incoming
	/// Unlocks the first is kept and the second dropped.
	/// </summary>
	static List<Message> FilterMessages(List<Message> messages)
	{
		List<Message> filteredMessages = new List<Message>();
		int maxRoadBlockMessages = RequiredRoadBlockPasses();
		for (int m = 0; m < messages.Count; m++)
		{
			if (messages[m].type != "Unlock")
			{
				filteredMessages.Add(messages[m]);
				continue;
			}
			if (GameStateController.IsOnRoadblock() && maxRoadBlockMessages > 0)
			{
				filteredMessages.Add(messages[m]);
				maxRoadBlockMessages--;
			}
		}
		return filteredMessages;
	}
	static int RequiredRoadBlockPasses()
	{
		// Three minus friends already recorded minus Unlock messages already stored; may go
		// negative, which FilterMessages treats as no quota.
		int max = 3 - GameStateController.GameState.RbFriendIDs.Count;
		int count = 0;
		List<Message> currentMessages = Messages;
		for (int m = 0; m < currentMessages.Count; m++)
		{
			if (currentMessages[m].type == "Unlock")
				count++;
		}
		return max - count;
	}

	static List<LinkedMessage> CreateLinkedMessages(List<Message> messages)
	{
		List<LinkedMessage> linkedMessages = new List<LinkedMessage>();
		for (int m = 0; m < messages.Count; m++)
		{
			Message message = messages[m];
			// Support messages pass without a friend entry; GetFriend then logs a warning and
			// returns null as the sender.
			if (FriendExists(message.senderId) == false && message.senderId != "Support")
				continue;
			linkedMessages.Add(new LinkedMessage(message, GetFriend(message.senderId)));
		}
		return linkedMessages;
	}

	/// <summary>
	/// Adopts the caller's list as the stored list, but only when its count differs; an equal count
	/// is taken as unchanged.
	/// </summary>
	public static void ReturnRetainedMessages(List<Message> messages)
	{
		if (Messages.Count == messages.Count)
			return;
		_messages = messages;
		FileIO.WriteToDisk(FileIO.Serialize(Messages), "Messages", string.Empty);
	}

	/// <summary>
	/// Works on the backing field, so the list must already have been loaded through Messages.
	/// </summary>
	public static void RemoveMessage(Message message)
	{
		_messages.Remove(message);
		FileIO.WriteToDisk(FileIO.Serialize(Messages), "Messages", string.Empty);
	}

	/// <summary>
	/// Offline, the callback gets false at once and no dialog opens. Success means an empty error
	/// and no cancel; only then does the message go to the server, gating update and the sound
	/// play.
	/// </summary>
	public static void SendMessage(string recipient, Message message, Action<bool> callback = null)
	{
		if (Reachability.IsServerReachable == false)
		{
			if (callback != null)
				callback(false);
			return;
		}

		SocialNetwork.Service.SendRequest(GetMessageText(message.type), recipient, ScriptLocalization.Get("FBPOPUP_Request"), (Result result, bool cancelled) =>
			{
				Debug.Log(string.Format("Message sent: {1} error {0}", result.error, cancelled));
				if (string.IsNullOrEmpty(result.error) == true && cancelled == false)
				{
					Debug.Log("Sending Message on parse");
					SendMessagesOnServer(new List<string>{ recipient }, message);
					MessageTimeGating.UpdateMessageGating(recipient, message.type);
					AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.messageSent);
				}

				if (callback != null)			
					callback(string.IsNullOrEmpty(result.error) == true && cancelled == false);
			}
		);
	}

	public static void SendMessages(List<string> recipients, Message message, Action<bool> callback = null)
	{
		if (Reachability.IsServerReachable == false)
		{
			if (callback != null)
				callback(false);
			return;
		}
		// Same flow as SendMessage for a group; gating is updated once per recipient.
		SocialNetwork.Service.SendGroupRequest(GetMessageText(message.type), recipients.ToArray(), ScriptLocalization.Get("FBPOPUP_MultiTitle"), (Result result, bool cancelled) =>
			{
				Debug.Log(string.Format("Messages sent: {1} error {0}", result.error, cancelled));
				if (string.IsNullOrEmpty(result.error) == true && cancelled == false)
				{
					Debug.Log("Sending Message on parse");
					SendMessagesOnServer(recipients, message);
					for (int r = 0; r < recipients.Count; r++)
						MessageTimeGating.UpdateMessageGating(recipients[r], message.type);
					AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.messageSent);
				}

				if (callback != null)			
					callback(string.IsNullOrEmpty(result.error) == true && cancelled == false);
			}
		);
	}

	static void SendMessagesOnServer(List<string> recipients, Message message)
	{
		if (message.type == "Life")
			AchievementTriggers.UnlockLifeBringer();

		// Sets the sender on the caller's Message object before it goes to the server.
		message.senderId = SocialNetwork.Service.UserId;		

		RecordMessageAnalytics(recipients.Count, message.type);

		MessageController.SendMessage(message, recipients, () =>
			{
				Debug.Log("Message Sent");
			});
	}

	static string GetMessageText(string messageType)
	{
		// The dictionary indexer throws for a type that MessageTypes lacks.
		return MessageTypes.Messages[messageType].MessageTitle;
	}

	/// <summary>
	/// One recipient or fewer fires only the single event. Otherwise "Multiple" fires, the (5+)
	/// event is added at 10 or more and the (20+) event at 100 or more; 12 recipients fire two
	/// events.
	/// </summary>
	static void RecordMessageAnalytics(int count, string type)
	{
		string networkName = SocialNetwork.Service.NetworkName;

		if (count > 1)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Sent Multiple {1} Message", networkName, type));
		else
		{
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Sent {1} Message", networkName, type));
			return;
		}
		if (count >= 10)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Sent Multiple (5+) {1} Message", networkName, type));
		if (count >= 100)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Sent Multiple (20+) {1} Message", networkName, type));
	}

	#endregion

	#region friends

	static void RetrieveFriends(Action<Result> callback)
	{
		// On failure the earlier caches are left as they were; the callback gets the result either
		// way.
		SocialNetwork.Service.RetrieveFriends((Result result, ISocialUser[] fbFriends) =>
			{
				if (result.Succeeded)
				{
					friendsRetrieved = true;
					CacheFriends(fbFriends);
				}

				if (callback != null)
					callback(result);
			});
	}

	/// <summary>
	/// All four collections are replaced before the null check, so a null list clears them rather
	/// than leaving old data. They are filled in one pass so index f lines up across Friends and
	/// friendIds; a repeated Id makes Dictionary.Add throw.
	/// </summary>
	static void CacheFriends(ISocialUser[] socialFriends)
	{
		friendRegister = new Dictionary<string, ISocialUser>();
		Friends = new List<ISocialPlayer>();
		friendIds = new List<string>();
		friendByName = new Dictionary<string, ISocialUser>();
		if (socialFriends == null)
			return;

		for (int f = 0; f < socialFriends.Length; f++)
		{
			ISocialUser user = socialFriends[f];
			friendRegister.Add(user.Id, user);
			Friends.Add(new SocialPlayer(user));
			friendIds.Add(user.Id);
			friendByName[user.Name] = user;
		}

		FindNewFriends();
	}

	/// <summary>
	/// Compares current ids with those saved in "friendList.bytes". Equal counts end the check with
	/// no new friends and no save. Example: saved [a, b] and current [a, b, c] give newFriends
	/// holding c's name, and [a, b, c] is saved.
	/// </summary>
	static void FindNewFriends()
	{
		List<string> prevFriendIds;
		if (FileIO.FileExists("friendList.bytes", string.Empty))
		{
			byte[] bytes = FileIO.ReadFromDisk<byte[]>("friendList.bytes", string.Empty);
			prevFriendIds = FileIO.Deserialize<List<string>>(bytes, false);
		}
		else
			prevFriendIds = new List<string>();

		newFriends = new List<string>();
		if (prevFriendIds.Count == friendIds.Count)
			return;

		foreach(string str in friendIds)
		{
			if (prevFriendIds.Contains(str) == false)
				newFriends.Add(friendRegister[str].Name);
		}
		FileIO.WriteToDisk(FileIO.Serialize(friendIds, false), "friendList.bytes", string.Empty);
	}

	/// <summary>
	/// Logs a warning and returns null for an id not in the register.
	/// </summary>
	public static ISocialUser GetFriend(string friendId)
	{
		if (FriendExists(friendId) == true)
			return friendRegister[friendId];
		Debug.LogWarning("Could not find " + friendId + " in list of friends");
		return null;
	}

	/// <summary>
	/// False until friends have been cached.
	/// </summary>
	static bool FriendExists(string friendId)
	{
		return friendRegister != null && friendRegister.ContainsKey(friendId);
	}

	public static void RetrieveInvitableFriends(Action<Result, ISocialUser[]> callback)
	{
		// Passes the result through; invitable friends are not cached.
		SocialNetwork.Service.RetrieveInvitableFriends((Result result, ISocialUser[] invFriends) =>
			{		
				if (callback != null)
					callback(result, invFriends);
			});
	}

	public static void RetrieveLevelScores(LevelData data, Action<List<ISocialPlayer>> callback)
	{
		// Fetches the level's map, then orders the players by that level's score.
		RetrieveMapScores(new List<int> { data.map }, (List<ISocialPlayer> friends) =>
			{
				if (callback != null)
					callback(SortByLevel(friends, data));
			});
	}

	/// <summary>
	/// When no requested map is due, the cached Friends go back without a request. Otherwise every
	/// requested map is fetched, even those not yet due, and all are stamped afterwards.
	/// </summary>
	public static void RetrieveMapScores(List<int> maps, Action<List<ISocialPlayer>> callback)
	{		
		if (RefreshScores(maps) == false)
		{
			if (callback != null)
				callback(Friends);
			return;
		}
		
		Debug.Log("maps.Count " + maps.Count);
		GameStateController.RetrieveFriendScores(friendIds, maps, (List<List<List<List<float>>>> scores) =>
			{
				AssignFriendsScores(maps, scores);	
				UpdateMapRetrieveTime(maps);
			
				if (callback != null)
					callback(Friends);
			});
	}

	static void UpdateMapRetrieveTime(List<int> maps)
	{
		for (int m = 0; m < maps.Count; m++)
		{
			if (LastScoreRetrievedPerMap.ContainsKey(maps[m]) == true)
				LastScoreRetrievedPerMap[maps[m]] = (int)Time.realtimeSinceStartup;
			else
				LastScoreRetrievedPerMap.Add(maps[m], (int)Time.realtimeSinceStartup);
		}
	}

	/// <summary>
	/// True if any map is due; an empty list gives false.
	/// </summary>
	static bool RefreshScores(List<int> maps)
	{
		for (int m = 0; m < maps.Count; m++)
		{
			if (RefreshScores(maps[m]) == true)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A map never fetched is due. Otherwise it is due when elapsed seconds exceed
	/// FriendProgressPollRate: stored 100, now 161.3, rate 60 gives 61.3 &gt; 60, so due.
	/// </summary>
	static bool RefreshScores(int map)
	{
		if (LastScoreRetrievedPerMap.ContainsKey(map) == false)
			return true;

		return Time.realtimeSinceStartup - LastScoreRetrievedPerMap[map] > ConfigController.Config.FriendProgressPollRate;
	}

	/// <summary>
	/// scores[f] belongs to Friends[f]; scores[f][s] belongs to maps[s]. Empty entries are skipped,
	/// keeping what the friend already had for that map.
	/// </summary>
	static void AssignFriendsScores(List<int> maps, List<List<List<List<float>>>> scores)
	{		
		for (int f = 0; f < scores.Count; f++)
		{
			for (int s = 0; s < scores[f].Count; s++)
			{
				if (scores[f][s].Count == 0)
					continue;
				AssignFriendScore(maps[s], f, scores[f][s]);
			}
		}
	}

	/// <summary>
	/// Pads Scores with empty lists up to the map index before appending. Example: Count 2 and map
	/// 4 add empties at 2 and 3, then scores at 4.
	/// </summary>
	static void AssignFriendScore(int map, int friend, List<List<float>> scores)
	{
		if (Friends[friend].Scores.Count > map)
			Friends[friend].Scores[map] = scores;
		else
		{
			while (Friends[friend].Scores.Count < map)
				Friends[friend].Scores.Add(new List<List<float>>());

			Friends[friend].Scores.Add(scores);
		}
	}

	/// <summary>
	/// True only when every map passes; an empty list gives true.
	/// </summary>
	static bool RetrievedScores(List<int> maps)
	{
		for (int m = 0; m < maps.Count; m++)
		{
			if (RetrievedScores(maps[m]) == false)
				return false;
		}
		return true;
	}

	static bool RetrievedScores(int map)
	{
		// Only the first friend's scores are checked, as a sign the whole list was filled for this
		// map.
		bool retrieved = ((friendsRetrieved == true && Friends.Count == 0) || Friends.Count > 0 && Friends[0].Scores.Count > map && Friends[0].Scores[map].Count > 0);
		Debug.Log("Retreived: " + retrieved);
		return retrieved;
	}

	/// <summary>
	/// Rows are: up to three friends ahead of the player; then, when the player scores above zero,
	/// the friend just ahead if not already shown, the player, and up to two friends behind.
	/// </summary>
	public static List<MiniScoreData> FormatHighscores(LevelData puzzle, List<ISocialPlayer> unsortedFriends = null)
	{
		if (unsortedFriends == null)
			unsortedFriends = Friends;
		List<ISocialPlayer> sortedFriends = SortByLevel(unsortedFriends, puzzle);
		Func<ISocialPlayer, ISocialPlayer, LevelData, int> compareFunc;
		Func<ISocialPlayer, float> scoreFunc;
		if (puzzle.level < 0)
		{
			compareFunc = FriendCompareQuestTo;
			scoreFunc = (ISocialPlayer target) => { return target.GetLevelAverage(puzzle.map, puzzle.quest); };
		}
		else
		{
			compareFunc = FriendCompareLevelTo;
			scoreFunc = (ISocialPlayer target) => { return target.GetLevelScore(puzzle); };
		}

		ISocialPlayer player = SocialConduit.Player;

		List<MiniScoreData> MiniScores = new List<MiniScoreData>();

		int position = 0;
		// Stops at the first friend the player equals or beats, so position counts friends with a
		// strictly higher score; ties rank the player first.
		for (position = 0; position < sortedFriends.Count; position++)
		{
			if (compareFunc(player, sortedFriends[position], puzzle) <= 0)
				break;
		}

		for (int i = 0; i < Mathf.Min(new int[] { 3, position, sortedFriends.Count }); i++)
		{
			MiniScores.Add(FriendAsMiniScore(sortedFriends[i], i + 1, scoreFunc(sortedFriends[i])));
		}
		
		// A zero score shows only the friends ahead.
		if (scoreFunc(player) == 0)
			return MiniScores;

		// Example: position 6 gives ranks 1 to 3, then the friend at index 5 as rank 6, then the
		// player as rank 7.
		int above = position - 1;
		if (position > 3)
			MiniScores.Add(FriendAsMiniScore(sortedFriends[above], above + 1, scoreFunc(sortedFriends[above])));
		
		MiniScores.Add(FriendAsMiniScore(player, position + 1, scoreFunc(player)));
		
		// Ranks shift by two because the player holds rank position + 1. Position 0 allows two
		// friends below, position 5 only one; a zero-score friend ends the run.
		for (int below = position; below < Mathf.Min(Mathf.Max(position + 1, 2), Friends.Count); below++)
		{
			if (scoreFunc(sortedFriends[below]) == 0)
				break;
			MiniScores.Add(FriendAsMiniScore(sortedFriends[below], below + 2, scoreFunc(sortedFriends[below])));
		}

		return MiniScores;
	}

	static MiniScoreData FriendAsMiniScore(ISocialPlayer friend, int position, float score)
	{
		// Shows only the text before the first space of the name; messageType is always "Life".
		return new MiniScoreData() { name = friend.User.Name.Split(' ')[0], score = score, position = position, person = friend.User, messageType = "Life" };
	}

	/// <summary>
	/// Sorts the list returned by Clone, highest score first; a negative level ranks by the quest
	/// average instead of a level score.
	/// </summary>
	static List<ISocialPlayer> SortByLevel(List<ISocialPlayer> players, LevelData data)
	{
		List<ISocialPlayer> sorted = players.Clone();
		sorted.Sort((ISocialPlayer f1, ISocialPlayer f2) =>
			{
				if (data.level < 0)				
					return FriendCompareQuestTo(f1, f2, data);
				
				return FriendCompareLevelTo(f1, f2, data);
				
			});
		return sorted;
	}

	static int FriendCompareLevelTo(ISocialPlayer f1, ISocialPlayer f2, LevelData data)
	{
		// Negating CompareTo puts higher scores first.
		return f1.GetLevelScore(data).CompareTo(f2.GetLevelScore(data)) * -1;
	}

	static int FriendCompareQuestTo(ISocialPlayer f1, ISocialPlayer f2, LevelData data)
	{
		return f1.GetLevelAverage(data.map, data.quest).CompareTo(f2.GetLevelAverage(data.map, data.quest)) * -1;

	}

	#endregion



	#region invite Friends

	/// <summary>
	/// Success is judged by result.Succeeded. A cancel reports false and saves nothing; with
	/// storeReferal false nothing is saved and no invite analytics fire.
	/// </summary>
	public static void InviteFriend(string id, bool storeReferal = true, Action<bool> callback = null)
	{
		SocialNetwork.Service.SendRequest("Oi get this game", id, "Send an invite", (Result result, bool cancelled) =>
			{
				if (result.Succeeded)
				{
					if (cancelled)
						Debug.Log("Cancelled before sending message");
					else if (storeReferal)
						SaveInvite(new string[] {id });

					if (callback != null)
						callback(!cancelled);
				}
				else
				{
					Debug.Log("Error sending request. Error: " + result.error);
					if (callback != null)
						callback(false);
				}
			});	
	}

	public static void InviteFriend(string[] ids, bool storeReferal = true, Action<bool> callback = null)
	{
		SocialNetwork.Service.SendGroupRequest("Oi get this game", ids, "Send an invite", (Result result, bool cancelled) =>
			{
				// Unlike the single-id overload, success here is judged by an empty error.
				if (string.IsNullOrEmpty(result.error))
				{
					if (cancelled)
						Debug.Log("Cancelled before sending message");
					else if (storeReferal)
						SaveInvite(ids);

					if (callback != null)
						callback(!cancelled);
				}
				else
				{
					Debug.Log("Error sending request. Error: " + result.error);
					if (callback != null)
						callback(false);
				}
			});
	}

	/// <summary>
	/// Records every id as a referral, then fires one batch of analytics for the whole group.
	/// </summary>
	static void SaveInvite(string[] ids)
	{
		for (int i = 0; i < ids.Length; i++)
			SocialController.AddNewReferral(ids[i]);

		RecordInviteAnalytics(ids.Length);
	}

	/// <summary>
	/// One id fires only the single event. Larger groups fire "Multiple" plus every tier reached:
	/// 60 ids fire 5+, 10+, 15+, 30+ and 50+.
	/// </summary>
	static void RecordInviteAnalytics(int length)
	{
		string networkName = SocialNetwork.Service.NetworkName;

		if (length > 1)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Multiple Friends", networkName));
		else
		{
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend", networkName));
			return;
		}
		if (length >= 5)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (5+)", networkName));
		if (length >= 10)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (10+)", networkName));
		if (length >= 15)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (15+)", networkName));
		if (length >= 30)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (30+)", networkName));
		if (length >= 50)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (50+)", networkName));
		if (length >= 100)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (100+)", networkName));
		if (length >= 200)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (200+)", networkName));
		if (length >= 500)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (500+)", networkName));
		if (length >= 1000)
			AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend (1000+)", networkName));

	}

	/// <summary>
	/// Needs newFriends filled by FindNewFriends. Each sent referral equal to a newly seen friend's
	/// name fires the joined event and changes its status.
	/// </summary>
	public static void UpdateReferrals()
	{
		List<string> sentReferrals = SocialController.Social.ReferralsSent;
		for (int r = 0; r < sentReferrals.Count; r++)
		{
			for (int f = 0; f < newFriends.Count; f++)
			{
				if (sentReferrals[r] == newFriends[f])
				{
					AnalyticsEventHandler.socialEvent.FireEvent(string.Format("{0} - Invited Friend Joined", SocialNetwork.Service.NetworkName));
					SocialController.ChangeReferralStatus(sentReferrals[r]);
				}
			}
		}
	}

	public static List<ISocialUser> RetreiveReferrals()
	{
		if (referralsUpdated == false && newFriends != null)
		{
			UpdateReferrals();
			referralsUpdated = true;
		}
		List<ISocialUser> acceptedReferrals = new List<ISocialUser>();
		// Accepted referrals are looked up as display names; any not among current friends are
		// skipped.
		List<string> newReferrals = SocialController.Social.ReferralsAccepted;
		for (int n = 0; n < newReferrals.Count; n++)
		{
			if (friendByName != null && friendByName.ContainsKey(newReferrals[n]))
			{
				acceptedReferrals.Add(friendByName[newReferrals[n]]);
			}
		}
		return acceptedReferrals;
	}

	#endregion

	/// <summary>
	/// Clears score timestamps so the next score request fetches again; friend caches and messages
	/// stay.
	/// </summary>
	public static void Logout()
	{
		SocialNetwork.Service.Logout();
		LastScoreRetrievedPerMap = new Dictionary<int, int>();
	}
}
