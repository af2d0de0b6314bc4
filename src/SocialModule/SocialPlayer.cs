/*
 * Pairs a social user with nested scores indexed by map, quest and level. Progress is recomputed
 * on every read as the last map, quest and level present. Score queries return 0 for positions
 * that LevelData's ordering places after that progress.
 */
using System;
using System.Collections.Generic;

namespace SocialModule {
	public class SocialPlayer : ISocialPlayer {
		List<List<List<float>>> _scores = new List<List<List<float>>>();
		public SocialPlayer(ISocialUser user) {
			this.User = user;
		}

		public SocialPlayer( ISocialUser user, List<List<List<float>>> scores ) {
			this.User = user;
			this.Scores = scores;
		}


		public ISocialUser User { get; private set; }

		public List<List<List<float>>> Scores {
			get {
				return _scores;
			}
			set {
				_scores = value;
			}
		}

		public LevelData Progress {
			get {
				return CalculateProgress();
			}
		}


		public float GetLevelScore(LevelData data)
		{
			// A level later than the player's progress scores 0 without indexing Scores.
			if(Progress.CompareTo(data) < 0)
				return 0;

			return GetLevelScore(data.map, data.quest, data.level);
		}

		/// <summary>
		/// Indexes directly, so a position outside the lists throws ArgumentOutOfRangeException.
		/// </summary>
		float GetLevelScore(int map, int quest, int puzzle)
		{
			return Scores[map][quest][puzzle];
		}

		/// <summary>
		/// Empty Scores give map 0, quest 0, level -1. Otherwise the last index is taken at each
		/// depth, so 2 maps whose last has 3 quests, the last holding 4 levels, give (1, 2, 3). The
		/// last map and its last quest must be non-empty, or indexing with -1 throws.
		/// </summary>
		LevelData CalculateProgress()
		{
			if (Scores.Count == 0) {
				return new LevelData(0, 0, -1, string.Empty);
			}

			int mapIndex = Scores.Count - 1;
			int questIndex = Scores[mapIndex].Count - 1;
			int levelIndex = Scores[mapIndex][questIndex].Count - 1;

			LevelData result = new LevelData();
			result.map = mapIndex;
			result.quest = questIndex;
			result.level = levelIndex;
			return result;
		}

		/// <summary>
		/// Returns the mean of the quest's level scores, so [3, 2, 1] gives 2. An empty quest gives
		/// 0f / 0, which is NaN.
		/// </summary>
		public float GetLevelAverage(int map, int quest) {
			if (Progress.CompareTo(new LevelData(map, quest, 0, string.Empty)) < 0)
				return 0;
		
			float sum = 0;
			for(int i = 0; i < Scores[map][quest].Count; i ++) {
				sum += Scores[map][quest][i];
			}
			return sum / Scores[map][quest].Count;
		}
	}
}
