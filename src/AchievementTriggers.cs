/*
 * Gameplay code calls these static methods to check conditions and unlock achievements through
 * AchievementList. Each method first checks whether the achievement is already complete. Level and
 * quest counts come from walking GameStateController.GameState.Scores, a map → quest → level list
 * of scores, where a score above zero counts as completed. CheckUnlockStatus returns true while
 * the player is signed out, so every guarded unlock is skipped, and UnlockAchievement makes the
 * same login check itself. Progress-type achievements pass UnlockAchievement an amount other than
 * the default 100.
 */
using System.Collections.Generic;
using UnityEngine;
using SocialModule;
using ParseModule;

public class AchievementTriggers : MonoBehaviour {
	/******* GAMEPLAY ACHIEVEMENTS *******/

	public static void LevelCountCheck() {

		// The else-if chain only tries a tier once the one before it is unlocked, so one call
		// unlocks at most one tier. For example, with 600 completed levels and nothing unlocked,
		// the first call unlocks "One Small Step" and a second call is needed for "The Horizon,
		// Bring It To Me".
		if (!CheckUnlockStatus("One Small Step"))
			UnlockOneSmallStep();
		else if (!CheckUnlockStatus("The Horizon, Bring It To Me"))
			UnlockBringMeTheHorizon();
		else if (!CheckUnlockStatus("Progression Raiding"))
			UnlockProgressionRaiding();

	}

	public static void QuestCountCheck () {

		if (!CheckUnlockStatus("A Journey Begins"))
			UnlockAJourneyBegins();
		else if (!CheckUnlockStatus("Journeyman"))
			UnlockJourneyman();

	}

	static void UnlockAJourneyBegins() {

		if ( GetCompletedQuests() >= 1 ) {
			UnlockAchievement("A Journey Begins");
		}

	}

	static void UnlockJourneyman () {

		if ( GetCompletedQuests() >= 50 ) {
			UnlockAchievement("Journeyman");
		}

	}

	/// <summary>
	/// A quest counts as complete when every level score in it is above zero, so scores [3, 0, 2]
	/// leave it incomplete. An empty level list leaves complete true, so a quest with no levels
	/// still counts.
	/// </summary>
	public static int GetCompletedQuests () {
		int result = 0;

		List<List<List<float>>> scores = GameStateController.GameState.Scores;
		for (int i = 0; i < scores.Count; i++) {
			List<List<float>> quests = scores[i];
			for (int j = 0; j < quests.Count; j++) {
				List<float> levels = quests[j];

				bool complete = true;
				for (int k = 0; k < levels.Count; k++) {
					if (levels[k] <= 0f) {
						complete = false;
					}
				}

				if (complete) {
					result++;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Counts every level in every map and quest whose score is above zero, whether or not its
	/// quest is finished.
	/// </summary>
	static int GetCompletedLevels() {

		int result = 0;

		List<List<List<float>>> scores = GameStateController.GameState.Scores;
		for (int i = 0; i < scores.Count; i++) {
			List<List<float>> quests = scores[i];
			for (int j = 0; j < quests.Count; j++) {
				List<float> levels = quests[j];
				for (int k = 0; k < levels.Count; k++) {
					if (levels[k] > 0f) {
						result++;
					}
				}
			}
		}

		return result;

	}

	static void UnlockOneSmallStep() {

		if ( GetCompletedLevels() >= 50 ) {
			UnlockAchievement("One Small Step");
		}

	}

	static void UnlockBringMeTheHorizon() {

		if ( GetCompletedLevels() >= 500 ) {
			UnlockAchievement("The Horizon, Bring It To Me");
		}

	}

	static void UnlockProgressionRaiding() {

		if ( GetCompletedLevels() >= 750 ) {
			UnlockAchievement("Progression Raiding");
		}

	}




	/// <summary>
	/// These checks are independent rather than else-if, so an amount of 2000 triggers all three in
	/// one call and 1500 triggers both Shoot For The Stars and Stargazing.
	/// </summary>
	public static void StarCountChecks( int amount ) {

		if ( amount >= 2000 )
			UnlockYoureAStar();
		if ( amount >= 1200 )
			UnlockShootForTheStars();
		if ( amount >= 200 )
			UnlockStargazing();

	}

	static void UnlockYoureAStar() {

		if ( !CheckUnlockStatus("You're A Star") ) {
			UnlockAchievement("You're A Star");
		}

	}

	static void UnlockShootForTheStars() {

		if ( !CheckUnlockStatus("Shoot For The Stars") ) {
			UnlockAchievement("Shoot For The Stars");
		}

	}

	static void UnlockStargazing() {

		if ( !CheckUnlockStatus("Stargazing") ) {
			UnlockAchievement("Stargazing");
		}

	}

	   

	public static void UnlockQuickThinking ( float time ) {

		// Only a time of 2 or less qualifies; exactly 2.0 passes because the early return is for
		// strictly greater values.
		if ( time > 2f )
			return;

		if ( !CheckUnlockStatus("Quick Thinking") ) {
			UnlockAchievement("Quick Thinking");
		}

	}





	/// <summary>
	/// Both calls report a progress amount rather than the default 100: 20 for I See All and 5 for
	/// Crystal Ball.
	/// </summary>
	public static void ProgressHintsUsed () {

		if ( !CheckUnlockStatus("I See All") )
			UnlockAchievement("I See All", 20);

		if ( !CheckUnlockStatus("Crystal Ball") )
			UnlockAchievement("Crystal Ball", 5);

	}

	public static void ProgressThreeStarsEarned () {

		// 100f / 500f is 0.2. GooglePlayBridge turns any amount below 1 into an increment of 1.
		if ( !CheckUnlockStatus("Completionist") )
			UnlockAchievement("Completionist", 100f / 500f);

	}

	public static void ProgressTotemSpin () {

		if ( !CheckUnlockStatus("You Spin Me Right Round") )
			UnlockAchievement("You Spin Me Right Round", 5);

	}

	public static void UnlockTheProphecy () {

		if ( !CheckUnlockStatus("The Prophecy") ) {

			// Unlocks only when completed points exactly equal required points.
			if ( Puzzle.Instance.CompletedPoints == Puzzle.Instance.RequiredPoints )
				UnlockAchievement("The Prophecy");

		}

	}

	public static void UnlockUDunGoofd () {

		if ( !CheckUnlockStatus("U Dun Goof'd") ) {

			// Requires exactly one allowed turn and being exactly one point short of the required
			// total.
			if ( Puzzle.Instance.AllowedTurns == 1 && Puzzle.Instance.CompletedPoints == Puzzle.Instance.RequiredPoints - 1 )
				UnlockAchievement("U Dun Goof'd");

		}

	}

	public static void UnlockAcresOfAcorns ( int winAmount ) {

		if ( !CheckUnlockStatus("Acres of Acorns") ) {

			if ( winAmount >= 10 )
				UnlockAchievement("Acres of Acorns");

		}

	}

	public static void UnlockQualityDocumentation () {

		if ( !CheckUnlockStatus("Quality Documentation") ) {

			if ( BestiaryData.GetUnlockedInCategory( (int)BestiaryData.CreatureType.Creature ) >= 9 )
				UnlockAchievement("Quality Documentation");

		}

	}

	public static void UnlockSafePassage ( int amnt ) {

		if ( !CheckUnlockStatus("Safe Passage") ) {

			if ( amnt == 2 )
				UnlockAchievement("Safe Passage");

		}

	}

	public static void UnlockCrossyRoad() {

		if ( !CheckUnlockStatus("Crossy Roads") ) {

			if ( Puzzle.Instance.Bridges >= 4 )
				UnlockAchievement("Crossy Roads");

		}

	}

	public static void UnlockConnected () {

		if ( !CheckUnlockStatus("Connected") )
			UnlockAchievement("Connected");

	}

	public static void UnlockLifeBringer () {

		if ( !CheckUnlockStatus("Lifebringer") )
			UnlockAchievement("Lifebringer");

	}

	public static void UnlockRaisingTheBar () {

		if ( !CheckUnlockStatus("Raising The Bar") )
			UnlockAchievement("Raising The Bar");

	}
	




	/// <summary>
	/// Does nothing while signed out. It skips names that AchievementList.GetAchievement does not
	/// return data for, and fires the analytics event only after an unlock call is made.
	/// </summary>
	private static void UnlockAchievement(string name, double amount = 100) {

		if (GameService.Service.IsLoggedIn == false)
			return;

		AchievementData data = AchievementList.GetAchievement(name);
		if ( data != null && !CheckUnlockStatus(data.name)) {

			AchievementList.UnlockAchievement(data.name, amount);

			// Fire an analytics event
			AnalyticsEventHandler.achievementEarned.FireEvent( name );
		}

	}

	/// <summary>
	/// Returns true while signed out, which every caller treats as already unlocked and so does
	/// nothing. The name is mapped to an id through AchievementList before Achievements is queried.
	/// </summary>
	static bool CheckUnlockStatus( string name ) {
		if(GameService.Service.IsLoggedIn == false)
			return true;

		bool result = Achievements.GetAchievementStatus( AchievementList.GetAchievemenId( name ) );

		if ( result )
			Debug.Log( "Achievement already complete." );

		return result;
	}

	
}
