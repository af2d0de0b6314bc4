/*
 * As a struct, copies of this data still share one overtakenFriends list reference.
 */
using System.Collections.Generic;
using SocialModule;
using UnityEngine;

/// <summary>
/// Container class that holds what friends have been overtaken by the player
/// and also Friend object, that is used to track time/score
/// </summary>
public struct BeatFriendData {
	public ISocialPlayer player;
	public List<ISocialPlayer> overtakenFriends;
    public LevelData levelData;
}
