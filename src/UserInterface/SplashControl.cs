/*
 * Button handlers for the splash screen: starting play, social connect and disconnect, help, the
 * bestiary and the menu. Play goes to the map when saved progress exists; otherwise it plays the
 * story, whose completion callback starts the first level. The static debug helpers either
 * overwrite the saved game state with full-score progress up to a given map or wipe it.
 */
using UnityEngine;
using UserInterface.System;
using UserInterface.Store;
using ParseModule;
using SocialModule;
using System.Collections.Generic;

namespace UserInterface
{
	/// <summary>
	/// Handles input from the Splash UI.
	/// </summary>
	public class SplashControl : UiControl
	{
		public void ShowMenu ()
		{
			PopupMachine.Spawn (new MenuPopup (), false);
		}

		public void PlayNow ()
		{
			if (IsProgress ())
			{
				// True marks the map state as loaded from the splash screen.
				StateMachine.LoadNewState (new MapState (true));
            }
            else
			{
                // The analytics event fires only on a first play, and only on this no-progress
                // path.
                if (FirstPlayAnalytics.IsFirstPlay())
		        {
					AnalyticsEventHandler.firstPlay.FireEvent("Play Button Hit");
				}
				StateMachine.LoadNewState(new StoryState(delegate
				{
					// Runs when the story state invokes its callback, starting at map 0, quest 0,
					// level 0.
					StateMachine.LoadNewState(new GameState(new LevelData(0,0,0)));
				}));
			}
		}

		public void Connect ()
		{	
			PopupMachine.Spawn (new FacebookConnectPopup(null), false);
		}

		/// <summary>
		/// Is the player in the middle of a level? First time Users will still count as false.
		/// </summary>
		private bool IsProgress ()
		{
			// Progress at or after map 0, quest 0, level 0 counts as started; any LevelData that
			// compares below it counts as no progress.
			return StorageMediator.Progress.CompareTo (new LevelData(0,0,0)) >= 0;
		}

		public void Disconnect ()
		{
            // Logout happens only if the player confirms in the first popup, and the disconnected
            // popup follows it.
            PopupMachine.Spawn(new FacebookDisconnectConfirmPopup(delegate ()
            {
                SocialConduit.Logout();
                PopupMachine.Spawn(new FacebookDisconnectedPopup(), true);
            }), true);
		}

	    public void ToggleInternet()
	    {
	        
	    }

		public void ConnectHelp ()
		{
			PopupMachine.Spawn(new ConnectHelpPopup("LND_Help"));
		}

		public void OpenBestiary ()
		{
			StateMachine.LoadNewState(new BestiaryState ());
		}

		//DEBUG
		public void DebugUnlock ()
		{
			DebugUnlocker (0);
		}

		public void OpenOptions ()
		{
			PopupMachine.Spawn (new MenuPopup ());
		}

		private void Start ()
		{
		}

	    public static void DebugUnlocker (int index)
	    {
	        if (index < 0)
	        {
                Reset();
	        }

            // Scores and stars are nested by map, then quest, then puzzle, matching the loop
            // nesting below.
            List<List<List<float>>> scores = new List<List<List<float>>>();
            List<List<List<int>>> stars = new List<List<List<int>>>();



                GameStateController.GameState.RoadblocksCompleted = index;
                GameStateController.GameState.RbFriendIDs = new List<string>();
                GameStateController.GameState.RbQuestsCompleted = 0;

                // Maps 0 through index inclusive are filled. For example, index 1 fills maps 0 and
                // 1, each puzzle gets score 1 and 3 stars, and an attempt is recorded for every
                // puzzle.
                for (int i = 0; i < index + 1; i++)
                {
                    List<List<float>> subScores = new List<List<float>>();
                    List<List<int>> subStars = new List<List<int>>();

                    for (int j = 0; j < MapConstants.QuestAmount(i); j++)
                    {
                        List<float> subSubScores = new List<float>();
                        List<int> subSubStars = new List<int>();
                        for (int k = 0; k < MapConstants.PuzzleAmount(i, j); k++)
                        {
                            subSubScores.Add(1f);
                            subSubStars.Add(3);
                            GameStateController.UpdateLevelAttempts(new LevelData(i, j, k), null);
                        }
                        subScores.Add(subSubScores);
                        subStars.Add(subSubStars);
                    }
                    scores.Add(subScores);
                    stars.Add(subStars);
                }

                GameStateController.GameState.Scores = scores;
                GameStateController.GameState.Stars = stars;
	    }

		/// <summary>
		/// Clears roadblock progress and replaces scores and stars with empty lists.
		/// </summary>
		public static void Reset()
		{
			GameStateController.GameState.RoadblocksCompleted = 0;
            GameStateController.GameState.RbFriendIDs = new List<string>();
            GameStateController.GameState.RbQuestsCompleted = 0;

		    List<List<List<float>>> scores = new List<List<List<float>>>();
		    List<List<List<int>>> stars = new List<List<List<int>>>();
			GameStateController.GameState.Scores = scores;
			GameStateController.GameState.Stars = stars;		    
		}
	}
}
