/// <summary>
/// Takes a friend id string and returns a bool answer for that friend.
/// </summary>
public delegate bool FriendEnabledCheck(string friendId);
