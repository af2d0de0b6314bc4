/*
 * A social player's user, nested score lists, level progress, and per-level score and average
 * lookups.
 */
using System;
using System.Collections.Generic;

namespace SocialModule
{
	public interface ISocialPlayer
	{
		ISocialUser User { get; }
		List<List<List<float>>> Scores { get; set; }
		LevelData Progress { get; }
		float GetLevelScore(LevelData data);
		float GetLevelAverage(int map, int quest);
	}
}
