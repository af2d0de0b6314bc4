/*
 * Runs the win popup from preload to exit. The popup is spawned hidden, then revealed in
 * BeginPopup, which fills in the stats, shows the pre-level star total and starts loading friend
 * scores. After that, BeginPostAnimation plays a timed star count-up. The social callback may
 * record overtaken friends in _beatData. The exit buttons read _beatData to show a beat-friend
 * popup first, and otherwise hand navigation back to the owning WinPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UserInterface.System;
using ParseModule;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace UserInterface
{
    /// <summary>
    /// Control for win popup.
    /// </summary>
    public class WinPopupControl : AnimatedPopupControl
    {
        #region Serialized Fields

        /// <summary>
        /// Reference to the source canvas group
        /// Will toggle off during promotions
        /// </summary>
        [SerializeField]
        private CanvasGroup _group;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s star spawner.
        /// </summary>
        [SerializeField]
        [Header("Stars")]
        private StarDisplaySpawn _stars;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s total star display.
        /// </summary>
        [SerializeField]
        private Text _starTotal;

        /// <summary>
        /// The <see cref="Animator"/> of the star total object.
        /// </summary>
        [SerializeField]
        private Animator _starTotalAnimator;

        /// <summary>
        /// The star popups that are animated onto the popup and the old # ripped off
        /// </summary>
        [SerializeField]
        private GameObject[] _animatedStars;

        /// <summary>
        /// Particle objects paired by index with _animatedStars; entry n-1 is switched on together
        /// with animated star n.
        /// </summary>
        [SerializeField]
        private GameObject[] _starParticles;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s score display.
        /// </summary>
        [SerializeField]
        [Header("Score")]
        private Text _scoreText;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s moves display.
        /// </summary>
        [SerializeField]
        private Text _movesText;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s time display.
        /// </summary>
        [SerializeField]
        private Text _timeText;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s tiles display.
        /// </summary>
        [SerializeField]
        private Text _tilesText;

        /// <summary>
        /// Title text; DisplayValues sets it first, and DetermineChallengeTitle may replace it
        /// later for challenge levels.
        /// </summary>
        [SerializeField]
        private Text _titleText;

        /// <summary>
        /// The <see cref="WinPopupControl"/>'s retry button object.
        /// </summary>
        [SerializeField]
        private GameObject _retryButton;

        /// <summary>
        /// Tiles text colour used when fewer tiles were filled than required.
        /// </summary>
        [SerializeField]
        [Header("Tile Colors")]
        private Color _redColor;

        /// <summary>
        /// Tiles text colour used when the required tile count was reached.
        /// </summary>
        [SerializeField]
        private Color _greenColor;

        /// <summary>
        /// Friend score panel; it is optional, and DisplaySocial does nothing when it is null.
        /// </summary>
        [SerializeField]
        [Header("Social")]
        private MiniScorePanel _scorePanel;

        #endregion


        #region Private Variables

        /// <summary>
        /// The spawned star display.
        /// </summary>
        private StarDisplay _starDisplay;

        /// <summary>
        /// Time it takes for stat count calculation anims
        /// </summary>
        private const float _ANIM_TIME = 0.15f;
        /// <summary>
        /// The number of star steps in StarAnimation; SetStarText subtracts the star difference
        /// from it.
        /// </summary>
        private const int _DIFF_MAX = 3;

        /// <summary>
        /// Filled only by CheckForOvertake; BeatFriend reads its overtakenFriends list when the
        /// popup closes.
        /// </summary>
        private BeatFriendData _beatData;

        /// <summary>
        /// Star total before this level, taken from the completion data in DisplayValues.
        /// </summary>
        private int _starTotalPre;
        /// <summary>
        /// Star total read from GameStateController after the level, in CalculateStarDifference.
        /// </summary>
        private int _starTotalPost;
        /// <summary>
        /// Stars gained by this level (post minus pre). It stays 0 unless _starTotalAnimator
        /// exists, because CalculateStarDifference only runs in that case.
        /// </summary>
        private int _starDifference;

        #endregion


        #region Initialization

        /// <summary>
        /// default constructor.
        /// </summary>
        public WinPopupControl() { }

        /// <summary>
        /// Keeps a preloaded popup invisible and unclickable by zeroing the group's alpha,
        /// interactable and raycast blocking. BeginPopup later restores all three.
        /// </summary>
        public void Preloadables()
        {
            // The star display is spawned here, so StarAnimation depends on this preload step
            // having run.
            _starDisplay = _stars.Spawn();
            RemoveOverlay(true);

            _group.alpha = 0.0f;
            _group.interactable = false;
            _group.blocksRaycasts = false;
        }

        public override void BeginPopup()
        {
            base.BeginPopup();

            _group.alpha = 1.0f;
            _group.interactable = true;
            _group.blocksRaycasts = true;

            RemoveOverlay(false);

            // Without a WinPopup owner, no values are shown and the star and achievement steps are
            // skipped.
            WinPopup data = Base as WinPopup;
            if (data == null)
            {
                return;
            }

            DisplayValues(data);

            // Setup animation fixing
            if (_starTotalAnimator != null)
            {
                _starTotalAnimator.SetBool("Show", true);

                CalculateStarDifference();
                // Shows the pre-level total straight away. With a difference of 2: diffSub = 1,
                // plusTotalFinal = max(0 - 1, 0) = 0, so the text reads the pre total.
                SetStarText(0, true);
            }

            // Achievement triggers
            AchievementTriggers.StarCountChecks(GameStateController.RetrieveUserTotalStarCount());
            AchievementTriggers.LevelCountCheck();

            // Check for quest
            GameState gameState = StateMachine.State as GameState;
            if (gameState != null && _retryButton != null)
            {
                // The retry button is hidden when the level finished a quest, since
                // LevelEndNavigation then spawns the quest popup.
                _retryButton.SetActive(!gameState.FinishedQuest);
            }
        }

        public void DisplayValues(WinPopup data)
        {
            // Set the ui values
            float score = data.CompletionData.score;
            _scoreText.text = score.ToString();

            // Check for puzzle
            if (Puzzle.Instance != null)
            {
                // With a live puzzle, the move count shown is usedMoves + 1; otherwise the
                // completion data's count is shown unchanged.
                _movesText.text = (Puzzle.Instance.usedMoves + 1).ToString();
            }
            else
            {
                _movesText.text = data.CompletionData.usedMoves.ToString();
            }

            // "n2" gives two decimals with group separators, for example 12.5 shows as "12.50".
            _timeText.text = data.CompletionData.timeTaken.ToString("n2");

            _tilesText.text = string.Format("{0}/{1}", data.CompletionData.tilesFilled, data.CompletionData.tilesRequired);
            // For example, 7/9 turns red and 9/9 turns green.
            _tilesText.color = (data.CompletionData.tilesFilled < data.CompletionData.tilesRequired ? _redColor : _greenColor);

            _starTotalPre = data.CompletionData.previousStarTotal;
            // Challenge levels get a default title. Otherwise fewer than 3 stars gives the result
            // title, and 3 or more gives the win title.
            if (data.LevelData.IsChallenge)
            {
                // Set atleast once, replace for different results
                _titleText.text = ScriptLocalization.Get("CHALLENGE_Default");
            }
            else if (data.CompletionData.stars < 3)
            {
                _titleText.text = ScriptLocalization.Get("WIN_TitleResult");
            }
            else
            {
                _titleText.text = ScriptLocalization.Get("WIN_TitleYouWin");
            }

            DisplaySocial(data);
        }

        public override void BeginPostAnimation()
        {
            base.BeginPostAnimation();

            WinPopup data = Base as WinPopup;
            if (data == null)
            {
                return;
            }

            // Stars
            int stars = data.CompletionData.stars;
            IEnumerator starAnim = StarAnimation(stars);

            // Start async
            StartCoroutine(starAnim);
        }

        private IEnumerator StarAnimation(int stars)
        {
            // Timeline: after 0.2s the stars appear and step 1 runs, then steps 2 and 3 follow
            // 0.15s apart. Each counter pump lands 0.9s after its step.
            yield return new WaitForSeconds(0.2f);
            _starDisplay.ShowStars(stars, true);

            // Goto next
            SetStarText(1);

            yield return new WaitForSeconds(_ANIM_TIME);
            SetStarText(2);

            yield return new WaitForSeconds(_ANIM_TIME);
            SetStarText(3);
        }

        private void SetStarText(int plusTotal, bool instant = false)
        {
            // With difference d: steps 1..d each pump the counter to pre+step and light star index
            // step-1. For example, d = 2 animates steps 1 and 2 only, and step 3 does nothing.
            int diffSub = _DIFF_MAX - _starDifference;
            // Only used on the instant path, to set the text without animation.
            int plusTotalFinal = Mathf.Max(plusTotal - diffSub, 0);

            // Set number
            if (instant)
            {
                _starTotal.text = (_starTotalPre + plusTotalFinal).ToString();
            }

            // Requiring plusTotal > 0 keeps the initial call from animating. Because d is 0
            // without an animator, PumpAfterAnim only runs when _starTotalAnimator is set.
            if ((_starDifference >= plusTotal) && (plusTotal > 0))
            {
                StartCoroutine(PumpAfterAnim((_starTotalPre + plusTotal).ToString()));
                // Both arrays need at least as many entries as the largest step reached (up to 3).
                _animatedStars[plusTotal - 1].SetActive(true);
                _starParticles[plusTotal - 1].SetActive(true); 
            }
        }

        /// <summary>
        /// Delays the visible count change so that it lands after the flying-star animation, then
        /// triggers the animator's "Pump".
        /// </summary>
        private IEnumerator PumpAfterAnim(string nText, float wait = 0.9f)
        {
            yield return new WaitForSeconds(wait);
            _starTotalAnimator.SetTrigger("Pump");
            _starTotal.text = nText;
        }

        private void CalculateStarDifference()
        {
            _starTotalPost = GameStateController.RetrieveUserTotalStarCount();
            _starDifference = _starTotalPost - _starTotalPre;
        }

        /// <summary>
        /// When logged in, it requests friend scores asynchronously. When not, it gives the panel a
        /// callback that calls this method again once login succeeds.
        /// </summary>
        private void DisplaySocial(WinPopup data)
        {
            if (_scorePanel == null)
            {
                return;
            }

            if (SocialNetwork.Service.IsLoggedIn)
            {
                // Create and display the scorepanel
                SocialConduit.RetrieveLevelScores(data.LevelData, delegate(List<ISocialPlayer> friends)
                {
                    // The popup may have been destroyed before the scores arrive, so the panel is
                    // checked again inside the callback.
                    if (_scorePanel == null)
                    {
                        return;
                    }

                    // Apply
                    var payloads = SocialConduit.FormatHighscores(data.LevelData, friends);
                    _scorePanel.Init(payloads, true);

                    // Overtakes are checked only when the first formatted entry is the current
                    // user.
                    if (payloads[0].person.Id == SocialNetwork.Service.UserId)
                    {
                        CheckForOvertake(data, friends);
                    }

                    if (data.LevelData.IsChallenge)
                    {
                        DetermineChallengeTitle(data.LevelData, data.CompletionData.score, friends);
                    }
                });
            }
            else
            {
                _scorePanel.Init(delegate()
                {
                    if (!SocialNetwork.Service.IsLoggedIn)
                    {
                        return;
                    }

                    DisplaySocial(data);
                });
            }
        }

        /// <summary>
        /// Uses the first friend whose User.Id matches level.challenger. If none matches, the
        /// default challenge title stays. Only a strictly higher score wins, so a tie shows the
        /// lose title.
        /// </summary>
        private void DetermineChallengeTitle(LevelData level, float score, List<ISocialPlayer> friends)
        {
            ISocialPlayer challenger = null;
            for (int i = 0; i < friends.Count; ++i)
            {
                if (friends[i].User.Id == level.challenger)
                {
                    challenger = friends[i];
                    break;
                }
            }

            if (challenger == null)
            {
                return;
            }

            _titleText.text = ScriptLocalization.Get((
                score > challenger.GetLevelScore(level)) ? "CHALLENGE_Win" : "CHALLENGE_Lose"
            );
        }

        /// <summary>
        /// Collects friends whose score lies strictly between the previous and new scores. For
        /// example, with previous 100 and new 150, a friend on 120 is added, while friends on 100
        /// or 150 are not.
        /// </summary>
        private void CheckForOvertake(WinPopup data, List<ISocialPlayer> friends)
        {
            Debug.Log("Checking for Overtake");

            // Did the person break any high scores?
            if (data.CompletionData.score <= data.PreviousScore)
            {
                // If the score did not improve, _beatData is left as it was.
                return;
            }

            // Find which person they knocked off
            List<ISocialPlayer> overtaken = new List<ISocialPlayer>();
            for (int i = 0; i < friends.Count; ++i)
            {
                float fScore = friends[i].GetLevelScore(data.LevelData);
                if (fScore <= data.PreviousScore)
                {
                    continue;
                }

                if (fScore >= data.CompletionData.score)
                {
                    continue;
                }

                // This is a person we have overtaken
                overtaken.Add(friends[i]);
            }

            // Sort the last beat to first
            overtaken.Sort(delegate (ISocialPlayer f1, ISocialPlayer f2)
            {
                // Comparing f2 to f1 sorts descending, so the highest overtaken score comes first.
                return f2.GetLevelScore(data.LevelData).CompareTo(f1.GetLevelScore(data.LevelData));
            });

            _beatData = new BeatFriendData
            {
                overtakenFriends = overtaken,
                player = SocialConduit.Player,
                levelData = data.LevelData,
            };
        }

        #endregion


        #region Logic

        /// <summary>
        /// User control to restart the level
        /// </summary>
        public void RestartLevel()
        {
            // Input is ignored while the popup animates, which stops double actions.
            if (IsAnimating)
            {
                return;
            }

            Close();

            // Restart
            WinPopup data = GetPopup<WinPopup>();
            if (data == null)
            {
                return;
            }

            // Call restart level to pass it back up the chain
            data.RestartLevel();
        }

        /// <summary>
        /// Return to the level selection map
        /// </summary>
        public void ExitGame()
        {
            if (IsAnimating)
            {
                return;
            }
            Close();

            // A beat-friend popup takes priority over navigation; MapReturn is not called in that
            // case.
            if (BeatFriend())
            {
                SpawnBeatFriend();
                return;
            }

            // Actual Deal
            WinPopup data = GetPopup<WinPopup>();
            if (data == null)
            {
                // With no owning WinPopup, it falls back to a plain map state.
                StateMachine.LoadNewState(new MapState(false));
                return;
            }

            // Hand back up
            data.MapReturn();
        }

        private bool BeatFriend()
        {
            return (_beatData.overtakenFriends != null && _beatData.overtakenFriends.Count > 0);
        }

        private void SpawnBeatFriend()
        {
            AchievementTriggers.UnlockRaisingTheBar();

            PopupMachine.Spawn(new BeatFriendPopup(_beatData));
        }

        public void CloseButton()
        {
            if (IsAnimating)
            {
                return;
            }
            Close();

            if (BeatFriend())
            {
                SpawnBeatFriend();
                return;
            }

            // Actual Deal
            WinPopup data = GetPopup<WinPopup>();
            if (data == null)
            {
                // Same fallback as ExitGame. The difference is that the normal path calls MapExit,
                // which passes closeButton = true to LevelEndNavigation.
                StateMachine.LoadNewState(new MapState(false));
                return;
            }

            // Hand back up
            data.MapExit();
        }

        /// <summary>
        /// The escape key behaves exactly like the close button.
        /// </summary>
        public override void Escape()
        {
            CloseButton();
        }

        #endregion
    }
}
