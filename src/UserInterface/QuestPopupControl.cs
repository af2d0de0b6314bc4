/*
 * Fills the quest popup in two variants, chosen by _complete. SetData is the entry point: it shows
 * the quest's average stars and score. For the regular variant it also shows per-level stars, grid
 * sizes and the play label, then selects the first unfinished level through StartPuzzle.
 * StartPuzzle shows that level's stars and score, updates the play button and refreshes the
 * friends score panel, and PlayLevel starts the selected level. Life change events keep the play
 * label current while the popup exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface {
	public class QuestPopupControl : AnimatedPopupControl {

		private LevelData _questData;
		
		[SerializeField, Header("Quest Complete Toggle")] private bool _complete;

		[SerializeField, Header("Level Info Display")]
		private Text _questIndexDisplay;

		[SerializeField] private Text _scoreDisplay;
		

		[Header("Quest Button Display"), SerializeField]
		private Button[] _questButtons;

		[SerializeField] private StarControl[] _questStars;
		[SerializeField] private Text[] _questGridSizes;
		[SerializeField] private GameObject[] _selectedOverlays;
		[SerializeField] private GameObject[] _clearedOverlays;
		
		[Header("Header Star Display")]
		[SerializeField] private StarDisplaySpawn _stars;
		[SerializeField] private QuestCompleteStars _starDisp;
		
		[Header("Play Quest Button"), SerializeField] private Text _playText;

		[SerializeField] private Button _playButton;
		
		[Header("Social Panel")]
		[SerializeField] private MiniScorePanel _scorePanel;
		
		private int _selectedLevel;
		/// <summary>
		/// Spawned in BeginPopup; when it exists, every star display uses it instead of _starDisp.
		/// </summary>
		private StarDisplay _starDisplay;
		
		public void UpdateLives() {
			if (_complete) {
				return;
			}
			
			bool lifeAvailable = LifeTracker.Instance.Life > 0;
			_playText.text = lifeAvailable ? I2.Loc.ScriptLocalization.Get("QUEST_Play") : I2.Loc.ScriptLocalization.Get("QUEST_Lives");
		}
		
		public void UpdateQuestButton() {
			if (_complete) {
				return;
			}
			
			// A level is playable when the quest is not a tutorial, the level is the first one, or
			// the previous level has a positive score.
			bool questAvailable = (
				!MapConstants.IsQuestTutorial(_questData)
				||
				_questData.level == 0
				||
				StorageMediator.GetScore(_questData.map, _questData.quest, _questData.level-1).score > 0
			);
			
			bool lifeAvailable = LifeTracker.Instance.Life > 0;

			// No lives takes precedence over a locked level, which takes precedence over play.
			// Interactability depends only on questAvailable, so a playable level with no lives
			// stays clickable and PlayLevel opens the life popup.
			string tag = "QUEST_Play";
			if (!questAvailable) {
				tag = "QUEST_DoPrev";
			}
			if (!lifeAvailable) {
				tag = "QUEST_Lives";
			}
			_playText.text = I2.Loc.ScriptLocalization.Get(tag);

			_playButton.interactable = questAvailable;
		}
		
		public override void BeginPopup () {
			base.BeginPopup ();
			
			// If the quest was completed, play the quest complete sound.
			if (_complete) {
				AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.questComplete);
				
				AchievementTriggers.QuestCountCheck();
				if (FirstPlayAnalytics.IsFirstPlay()) {
					AnalyticsEventHandler.firstPlay.FireEvent("Finished Quest " + AchievementTriggers.GetCompletedQuests() );
				}

				ParseModule.UserController.Save( null, true, false );
			}

			if (_stars != null) {
				_starDisplay = _stars.Spawn();
			}
		}
		
		public void StartPuzzle(int index) {
			for (int i = 0; i < _selectedOverlays.Length; i++) {
				GameObject overlay = _selectedOverlays[i];
				overlay.SetActive(false);
			}
			_selectedLevel = index;
			_questData.level = _selectedLevel;
			
			// index must be valid for _selectedOverlays; after the loop above, the matching
			// overlay is the only one left active.
			_selectedOverlays[_selectedLevel].SetActive(true);
			
			if (!_complete) {
				_questIndexDisplay.text = string.Format(I2.Loc.ScriptLocalization.Get("QUEST_NumFormat"),  _questData.Global + 1);
			} else if (_questIndexDisplay != null) {
				_questIndexDisplay.text = "Quest Complete";
			}
			
			ScoreHolder holder = StorageMediator.GetScore(_questData.map, _questData.quest, index);
			int score = Mathf.RoundToInt(holder.score);
			
			// A positive rounded score marks the level as played; otherwise the stars are emptied
			// and "Not Completed" is shown.
			if (score > 0) {
				if (_starDisplay != null) {
					_starDisplay.ShowStars( holder.stars, false );
				} else if (_starDisp != null) {
					_starDisp.ShowStars( holder.stars, false );
				}
				
				if (_scoreDisplay != null) {
					_scoreDisplay.text = string.Format("Score: {0}", score);
				}
			} else {
				if (_starDisplay != null) {
					_starDisplay.Empty();
				} else if (_starDisp != null) {
					_starDisp.Empty();
				}
				
				if (_scoreDisplay != null) {
					_scoreDisplay.text = string.Format("Not Completed");
				}
			}
			
			UpdateLives();
			UpdateQuestButton();
			PopulateSocial(_selectedLevel);
		}
		
		public void PlayLevel() {
			if (IsAnimating) {
				return;
			}
			
			if (LifeTracker.Instance.Life < 1) {
				UserInterface.System.PopupMachine.Spawn(new LifePopup(false), true);
				return;
			}
			
			Close();
			
			_questData.level = _selectedLevel;
			UserInterface.System.StateMachine.LoadNewState(new GameState(_questData));
		}
		
		public void SetQuestStars() {
			int numButtons = _questButtons.Length;
			LevelData data = new LevelData(_questData.map, _questData.quest);
			for (int i=0; i < numButtons; ++i) {
				data.level = i;
				// CompareTo above zero means the level lies beyond saved progress, so its cleared
				// overlay is hidden as well.
				if (data.CompareTo(StorageMediator.Progress) > 0) {
					// We can not get to this level. Set the stars to 0.
					_questStars[i].Empty();
					_clearedOverlays[i].SetActive(false);
				} else {
					int rating = StorageMediator.GetStars(new LevelData(_questData.map, _questData.quest, i));
					_questStars[i].Display(rating);
					// The cleared overlay shows for any level with at least one star.
					_clearedOverlays[i].SetActive(rating > 0);
				}
			}
		}
		
		public void InitStars() {
			if (!_complete) {
				_questIndexDisplay.text = string.Format(I2.Loc.ScriptLocalization.Get("QUEST_NumFormat"), _questData.Global+1);
			} else if (_questIndexDisplay != null) {
				_questIndexDisplay.text = "Quest Complete";
			}
			
			int starAverage = StorageMediator.GetStarsAvg(_questData.map, _questData.quest);
			float scoreAverage = StorageMediator.GetScoresAvg(_questData.map, _questData.quest);
			
			if (_starDisplay != null) {
				_starDisplay.ShowStars( starAverage, false);
			} else if (_starDisp != null) {
				_starDisp.ShowStars( starAverage, false );
			}
			if (_scoreDisplay != null) {
				if (!_complete) {
					_scoreDisplay.text = string.Format("Average Quest Score: {0}", Mathf.FloorToInt(scoreAverage));
				} else {
					_scoreDisplay.text = string.Format("{0}", Mathf.FloorToInt(scoreAverage));
				}
			}
		}
		
		private void PopulateSocial(int index) {
			if (_scorePanel == null) {
				return;
			}
			
			LevelData data = _questData;
			data.level = index;
			
			DisplaySocial(data);
		}
		
		private void DisplaySocial(LevelData data) {
			if (_scorePanel == null) {
				return;
			}

			if (SocialModule.SocialNetwork.Service.IsLoggedIn) {
				// The second argument is true when the level is negative, which SetData passes as
				// -1 for the complete variant.
				_scorePanel.Init(SocialConduit.FormatHighscores(data, SocialConduit.Friends), data.level < 0);
			} else {
				global::System.Action connectCallback;
				// After a login, the complete variant refreshes the panel in place, while the
				// regular variant reloads the map state with this quest and closes.
				if (_complete) {
					connectCallback = () => {
						if (!SocialModule.SocialNetwork.Service.IsLoggedIn) {
							return;
						}
						DisplaySocial(data);
					};
				} else {
					connectCallback = () => {
						if (!SocialModule.SocialNetwork.Service.IsLoggedIn) {
							return;
						}
						UserInterface.System.StateMachine.LoadNewState(new MapState(_questData, false));
						Close();
					};
				}
				_scorePanel.Init(connectCallback);
			}
		}
		
		public void SetData(LevelData data) {
			_questData = data;
			
			InitStars();
			if (!_complete) {
				SetQuestStars();
				SetGridSizes(data);

				UpdateLives();
				StartPuzzle(GetInitialPuzzle());
			}
			// The complete variant shows quest-wide scores with level -1; the regular variant
			// shows the level that StartPuzzle selected.
			PopulateSocial(_complete ? -1 : _selectedLevel);
		}
		
		/// <summary>
		/// Returns the first level that is past saved progress or has no stars, so reached levels
		/// with stars 3, 2 and 0 give 2.
		/// </summary>
		public int GetInitialPuzzle() {
			int numButtons = _questButtons.Length;
			LevelData data = new LevelData(_questData.map, _questData.quest);
			
			for (int i=0; i < numButtons; ++i) {
				data.level = i;
				if (data.CompareTo(StorageMediator.Progress) > 0) {
					// We can not get to this level.
					return i;
				} else {
					int stars = StorageMediator.GetStars(new LevelData(_questData.map, _questData.quest, i));
					if (stars <= 0) {
						// Start with this puzzle
						return i;
					}
				}
			}
			// If there is no puzzle that has not been conquered, start at the first one again.
			return 0;
		}
		
		private void SetGridSizes(LevelData data) {
			for (int i=0; i < _questGridSizes.Length; ++i) {
				data.level = i;
				int gridSize = MapConstants.GridSize(data);
				// A grid size of 5 displays as "5x5".
				_questGridSizes[i].text = string.Format("{0}x{0}", gridSize);
			}
		}
		
		private void Start() {
			// Subscribed in Start and removed in OnDestroy, so a destroyed popup no longer
			// receives life updates.
			LifeTracker.LifeUpdatedEvent += LifeTrackerOnLifeUpdatedEvent;
		}
		
		private void OnDestroy() {
			LifeTracker.LifeUpdatedEvent -= LifeTrackerOnLifeUpdatedEvent;
		}
		
		private void LifeTrackerOnLifeUpdatedEvent(int newLife, global::System.TimeSpan newTime) {
			UpdateLives();
		}
	}
}
