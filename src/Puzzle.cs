/*
 * Runs one puzzle round as a scene singleton: InitPuzzle loads the move budget, time limit, target
 * time and star thresholds from level data, and StartPuzzle starts the clock and takes a life.
 * Input code reports moves through CompletedTurn and line changes through CompletePath and
 * PointDisconnected. CompletePath starts CheckCompletion, which either rejects a win for too
 * little fill, plays a rising chime, or ends the round: it scores the grid, waits for animations
 * or a tap, and calls WinLevel. Update advances the timer, and on timed levels UpdateTimer shows a
 * countdown and loses at zero. Roadblock levels add a GoblinTimer with camera shake and track
 * started lines for penalties. InitPuzzle must run first because it sets _gameState, which many
 * methods dereference.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using ParseModule;
using UserInterface;

public class Puzzle : MonoBehaviour
{
	/// <summary>
	/// Pairs a grid element with a line id; the lookup methods search endPointsList by id.
	/// </summary>
	public struct EndPoint
	{
		public GridElement element;
		public int id;
	}
	
	/// <summary>
	/// Counts of completed empty tiles (filled) against all empty tiles (required), as reported in
	/// CompletionData.
	/// </summary>
	private struct TileFilled
	{
		public int filled;
		public int required;
	}

	public delegate void TileNotification();

	public event TileNotification EmptyChanged;

	public const float TIME_PENALTY = 1f;

	// This class is a singleton.
	private static Puzzle _instance;

	/// <summary>
	/// Caches the first Puzzle found in the scene; while none exists, every access searches again
	/// and returns null.
	/// </summary>
	public static Puzzle Instance
	{
		get
		{
			if (_instance != null) return _instance;

			_instance = FindObjectOfType(typeof(Puzzle)) as Puzzle;
			return _instance;
		}
	}

	/// <summary>
	/// CheckintroStatus compares this with the count of introduced animals to decide whether to
	/// showcase a new one.
	/// </summary>
	public int HighestSpriteId { get; set; }
	public int HighestSpriteLineId { get; set; }

	// Most other values are initialized based on level data.
	private GameState _gameState;
	
	// Animal introduction.
	public AnimalIntroduction introductionHandler;

	public int RequiredPoints { get; set; }

	public int CompletedPoints { get; set; }

	public int AllowedTurns { get; set; }

	// Line rendering specific stuff!
	GridElement _pickupPosition; // Used for line artwork rendering
	public bool PuzzleActive { get; set; } // Should be fairly self explanatory... hopefully

	private int _starRating;
	private int _startingTurns;
	private float _completedSquares;
	private AudioSource _countdownSource;
    private PuzzleData _puzzleData;

	private const float _PICKUP_BONUS = 5000f;

    /// <summary>
    /// The most recently started line is kept at index 0 (AddStartPoint inserts there), and that is
    /// the line IssueRoadblockPenalty backtracks.
    /// </summary>
    public List<GridElement> startedRoadblockLines;
    public float TargetTime { get; set; }

    public float TimePenalty { get; set; }

    private float _hintPenalty;

    private int _hintsUsed;
    public int usedMoves;
    private GoblinTimer _goblinTimer;

	/// <summary>
	/// Seconds of play, advanced in Update only while _timerActive is set; IssueRoadblockPenalty
	/// can also add to it.
	/// </summary>
	private float _timer = 0;
	private bool _timerActive = false;

    public bool GameFinished { get; set; }

    private CompletionData _tempData;

    private bool _lifeTaken = false;

    public int TimeLimit { get; set; }
    /// <summary>
    /// Last whole-second countdown value shown, used to skip redundant redraws and as a gate in
    /// IssueRoadblockPenalty.
    /// </summary>
    public int lastTime = 0;

    public bool IsTimed
    {
		get
		{
			// TimeLimit defaults to -1 in InitPuzzle, so untimed levels use -1; a limit of 0 also
			// counts as untimed.
			return TimeLimit > 0;
		}
	}

    public int[] ScoreThresholds { get; set; }

	public bool continueToScore { get; set; }

	public bool TuteLevel { get; set; }

    public int Bridges { get; set; }
    /// <summary>
    /// Triggers an event where any puzzle observer is informed that there are no more empty tiles to fill.
    /// </summary>
    public void TriggerEmptyChanged()
	{
		if (EmptyChanged != null)
			EmptyChanged();
	}

	void Update()
	{
		if (_timerActive == true)
			_timer += Time.deltaTime;
		
		UpdateTimer();

		// A tap after the finish sets continueToScore, which CheckCompletion polls to skip its
		// animation waits.
		if (GameFinished && Input.GetMouseButtonDown(0))
			continueToScore = true;
	}

	void OnDestroy()
	{
		if (AudioPool.Instance)
			AudioPool.Instance.ClearLineEffects();
	}

	// Initializes values for the puzzle based on level data of selected level
	// size: symmetrical (square) size of puzzle grid
	// requiredPoints: goal defined in level data (how many complete lines)
	// turns: allowed turns (definition: moving on to any square that isn't the start; starting line may be infinite)
	// gridSize: area occupied by the uncomplete loops
	// isTuteLevel: is this a tutorial level
	// timeLimit: A time limit for the puzzle
	public void InitPuzzle( PuzzleData puzzleData, int requiredPoints, int turns, int gridSize, bool isTuteLevel, int timeLimit = -1 )
	{
        AudioPool.Instance.StopAllSounds();

		_puzzleData = puzzleData;
        _completedSquares = 0;
        _gameState = UserInterface.System.StateMachine.State as GameState;

		RequiredPoints = requiredPoints;
        // The boost multiplies the budget by 1.2 and rounds; for example, 20 turns become 24 and
        // 12 turns become 14 (from 14.4).
        if (GameStateController.GameState.MovesBoost == 1)
            AllowedTurns = Mathf.RoundToInt(turns * 1.2f);
        else
            AllowedTurns = turns;

        // Saved after the boost, so used moves are later computed as this minus the remaining
        // AllowedTurns.
        _startingTurns = AllowedTurns;
        TimeLimit = timeLimit;

		CompletedPoints = 0;
		_starRating = 0;
		_timer = 0;

		PuzzleActive = false;

        _tempData = new CompletionData();

        // SetTargetTime also sets _hintPenalty; the default case leaves the previous penalty in
        // place.
        TargetTime = SetTargetTime(gridSize);

        isSizingBackground = true;
        backgroundResolutionCheck = true;

        ScoreThresholds = SetScoreThresholds(gridSize);

        //Redundancy to prevent possible interruption timing issue.
        if (_gameState != null)
            _gameState.SetStarThresholds(ScoreThresholds);

		GameFinished = false;

		UpdateMovesText();
		StartCoroutine(CheckintroStatus());
		pitchJump = 0.5f / requiredPoints;
		TuteLevel = isTuteLevel;

		_hintsUsed = 0;
        // Must come after _gameState and TimeLimit are set above, since both decide whether a
        // goblin timer is created.
        CheckGoblinTimer();
	}

    private int[] SetScoreThresholds(int gridSize)
    {
        // Returns the fill percentages needed for one and two stars; roadblock levels demand 100
        // for both.
        if (_gameState.IsRoadblock())
            return new int[] { 100, 100 };
        
        switch (gridSize)
        {
            case 81:
                return new int[] { 50, 75 };
            case 64:
                return new int[] { 60, 80 };
            case 49:
                return new int[] { 65, 80 };
            case 36:
                return new int[] { 70, 85 };
            case 25:
                return new int[] { 70, 90 };
            case 16:
                return new int[] { 70, 90 };
            default:
                return new int[] { 60, 80 };
        }
    }

    /// <summary>
    /// Target seconds feed the time ratio in CalculatePuzzleScore; a larger area gets less time but
    /// a higher hint penalty.
    /// </summary>
    private int SetTargetTime(int gridSize)
    {
        switch (gridSize)
        {
            case 81:
                _hintPenalty = 1.5f;
                return 12;
            case 64:
                _hintPenalty = 1.4f;
                return 15;
            case 49:
                _hintPenalty = 1.0f;
                return 20;
            case 36:
                _hintPenalty = 0.8f;
                return 25;
            case 25:
                _hintPenalty = 0.7f;
                return 30;
            case 16:
                _hintPenalty = 0.6f;
                return 30;
            default:
                return 40;
        }
    }

    private float GetPickupTime(int gridSize)
    {
        switch (gridSize)
        {
            case 81:
                return 8f;
            case 64:
                return 8;
            case 49:
                return 8f;
            case 36:
                return 7f;
            case 25:
                return 5f;
            case 16:
                return 5f;
            default:
                return 10f;
        }
    }

	public void StartPuzzle()
	{
        PuzzleActive = true;
		_timerActive = true;

        // The flag makes sure a life is taken only once per Puzzle instance, even when
        // EnforceTimePenalty starts the puzzle early.
        if (!_lifeTaken)
		{
            LifeTracker.Instance.TakeLife(1);
            _lifeTaken = true;
		}

        if (_goblinTimer != null && _gameState.IsRoadblock())
            _goblinTimer.StartGoblinTimer();

        if (!_gameState.IsRoadblock())
        {
            GameStateController.UpdateLevelAttempts(_gameState.LevelData, null);
        }
	}

    /// <summary>
    /// Returns the fraction of GridEmptyElement tiles that are completed, matching the exact type
    /// only. It also caches the fraction in _completedSquares, which CalculatePuzzleScore reads for
    /// stars, so CheckCompletion calling this first keeps the star rating current.
    /// </summary>
    public float GetEmptyAmount()
    {
        IntVector2 size = Grid.GridSize;
        int emptyTiles = 0;
        int filledTiles = 0;
        
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                IGridElement element = Grid.Get( x, y ).node;
                if (element.GetType() == typeof(GridEmptyElement))
                {
                    emptyTiles++;
                    GridEmptyElement emptyElement = element as GridEmptyElement;
                    if (emptyElement != null && emptyElement.CompletedElement)
                        filledTiles++;
                }
            }
        }

        _completedSquares = (float)filledTiles / emptyTiles;
        return (float)filledTiles / emptyTiles;
    }

    /// <summary>
    /// Same count as GetEmptyAmount, but it returns raw numbers and leaves _completedSquares alone.
    /// </summary>
    private TileFilled GetTileFillData()
    {
        IntVector2 size = Grid.GridSize;
        int emptyTiles = 0;
        int filledTiles = 0;

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                IGridElement element = Grid.Get(x, y).node;
                if (element.GetType() == typeof(GridEmptyElement))
                {
                    emptyTiles++;
                    GridEmptyElement emptyElement = element as GridEmptyElement;
                    if (emptyElement != null && emptyElement.CompletedElement)
                        filledTiles++;
                }
            }
        }

        return new TileFilled() {filled = filledTiles, required = emptyTiles};
    }

    public void HaltGoblinTimer()
    {
        if (_goblinTimer != null)
            _goblinTimer.gameFinished = true;
    }

    private void UpdateTimer()
    {
        if (_gameState != null)
        {
            if (IsTimed)
            {
                string stringTimer;

                // Remaining whole seconds, clamped at 0; for example, limit 90 and _timer 27.4
                // give floor(62.6) = 62, shown as "1:02".
                int finalTimer = Mathf.Max(0, Mathf.FloorToInt(TimeLimit - _timer));

				// The countdown sound starts once, at three seconds; _soundStarted is never
				// cleared on this instance.
				if(finalTimer == 3 && !_soundStarted)
				{
					_countdownSource = AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.goblinCountDown);
					_soundStarted = true;
				}

				if(finalTimer == lastTime || finalTimer < 0)
					return;

                // Pads the seconds to two digits, so 62 seconds shows as "1:02" and not "1:2".
                string s = (finalTimer % 60) + string.Empty;
                if (s.Length == 1)
                    s = "0" + s;
                stringTimer = string.Format("{0}:{1}", finalTimer / 60, s);
                lastTime = finalTimer;

                // Setting gameFinished on the goblin timer keeps this loss from firing on later
                // frames that also read zero.
                if (finalTimer <= 0 && !_goblinTimer.gameFinished)
				{
                    _goblinTimer.gameFinished = true;
                    _goblinTimer.StopGoblinCoroutine();
                    AudioPool.Instance.StopGrowLoop();
                    Lose();
                }

                _gameState.UpdateMovesText(stringTimer);
            }
        }
    }

    public bool GetTimerActive()
    {
        return _timerActive;
    }

    private IEnumerator CheckintroStatus()
    {
        GridInput.Instance.StopInput(true);
        yield return null;
        // Input stays stopped until either of the two public background flags becomes false, which
        // is set outside this code.
        while (isSizingBackground == true && backgroundResolutionCheck == true)
            yield return null;

        yield return null;

        int animalIntro = -1;
        // A new animal is introduced only on untimed levels whose highest sprite id equals the
        // number already introduced, and that count then advances. When an animal is showcased,
        // input is left stopped here.
        if (IsTimed == false && HighestSpriteId == GameStateController.GameState.IntroducedAnimals)
        {
            animalIntro = HighestSpriteLineId;
            GameStateController.GameState.IntroducedAnimals++;
            LegendStorage.TriggerSeen();
        }

        if (animalIntro != -1)
            introductionHandler.ShowcaseAnimal(animalIntro, HighestSpriteId);
        else
        {
            GridInput.Instance.StopInput(false);

            if (!string.IsNullOrEmpty(_puzzleData.isTutorial))
                CheckTutorialMisc();
        }



    }

    public bool isSizingBackground = true;
    public bool backgroundResolutionCheck = true;

    private IEnumerator CheckCompletion()
    {
        // All lines are joined but too little is filled; for example, a threshold of 70 with 60
        // percent filled shows the fill error and does not finish.
        if (GetEmptyAmount() < ScoreThresholds[0] * 0.01 && RequiredPoints == CompletedPoints)
        {
            var state = UserInterface.System.StateMachine.State as GameState;
            if(state != null)
                state.ShowFillError(true);
        }
        else if (RequiredPoints == CompletedPoints && PuzzleActive)
        {
            AudioPool.Instance.StopGrowLoop();;
            AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.puzzleComplete);

            GridInput.Instance.StopInput(true);

            if( _countdownSource != null )
                _countdownSource.Stop();

            if (_gameState.IsRoadblock() && _goblinTimer != null)
            {
                _goblinTimer.GoblinFall();
                _goblinTimer.StopGoblinCoroutine();
            }

            PuzzleActive = false;
            _timerActive = false;

            GameFinished = true;
            continueToScore = false;

			if (!TuteLevel)
				AchievementTriggers.UnlockQuickThinking(_timer);
			
			AchievementTriggers.UnlockCrossyRoad();

            GameState state = UserInterface.System.StateMachine.State as GameState;
            if (state != null)
                state.ShowTapToContinue(true);

            if(!_gameState.IsRoadblock())
                _gameState.UpdateMovesText((AllowedTurns - 1).ToString());

            // Must run before the CompletionData is built, because it sets _starRating and
            // usedMoves.
            float score = CalculatePuzzleScore();
            TileFilled fillData = GetTileFillData();

            CompletionData data = new CompletionData
            {
                score = score,
                usedMoves = _startingTurns - AllowedTurns,
                timeTaken = _timer,
                stars = _starRating,
                tilesFilled = fillData.filled,
                tilesRequired = fillData.required,
                previousStarTotal = GameStateController.RetrieveUserTotalStarCount()
            };

            _tempData = data;
            // Waits while path objects are walking, and then for the active line's animation (a 2
            // second clip gives a rate of 0.5); a tap breaks out of either wait.
            while (GridPathObjects.Instance.CheckAnyWalking())
            {
                if (continueToScore)
                    break;

                yield return null;
            }
            if (!continueToScore) {
                float time = GridPathObjects.Instance.PlayAnimationLength(GridInput.Instance.activeLineId);
                float degradeRate = 1 / time;
                float index = 0; 
                while( index < 1)
                {
                    index += Time.deltaTime * degradeRate;
                    if (continueToScore)
                        break;

                    yield return null;    
                }
            }

            if (state != null)
                state.ShowTapToContinue(false);

            WinLevel();
        }
        else
        {
            // This path covers a line completed while the puzzle is unfinished; the chime rises by
            // pitchJump for each point already completed.
            AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star1, 1 + (pitchJump * ( CompletedPoints - 1 )));
        }
    }

    /// <summary>
    /// Re-enables the input and timer that CheckTurns stopped when the moves ran out.
    /// </summary>
    public void AddMovesContinue(int amount = 5)
    {
        AllowedTurns += amount;
        UpdateMovesText();
		GridInput.Instance.StopInput(false);
        _timerActive = true;

        AnalyticsEventHandler.virtualPurchase.FireEvent("Buy More Moves");
    }

    public void PointDisconnected(int id)
    {
		GameState state = UserInterface.System.StateMachine.State as GameState;

        CompletedPoints--;
		if ( state != null )
			state.ShowFillError(false);
    }

    public void WinLevel()
    {

        // On non-roadblock levels, compares the new stars with the stored stars; a stored value of
        // 0 means a first completion, and a higher new value fires a new rating event.
        if (!_gameState.IsRoadblock())
        {
            int attempts = GameStateController.GameState.Attempts[_gameState.LevelData.map][_gameState.LevelData.quest][_gameState.LevelData.level];
            int lastStars = 0;

            if (GameStateController.RetrieveUserStarCount(_gameState.LevelData) > 0)
                lastStars = GameStateController.GameState.Stars[_gameState.LevelData.map][_gameState.LevelData.quest][_gameState.LevelData.level];

            if (lastStars == 0)
            {
                AnalyticsEventHandler.initialComplete.FireEvent(GridLoader.levelLoaded + 1);
                AnalyticsEventHandler.newStarRating.FireEvent(_tempData.stars, attempts, GridLoader.levelLoaded + 1);

				if( _tempData.stars == 3 )
					AchievementTriggers.ProgressThreeStarsEarned();
            }
            else if( lastStars < _tempData.stars )
            {
                AnalyticsEventHandler.newStarRating.FireEvent(_tempData.stars, attempts, GridLoader.levelLoaded + 1);

				if( _tempData.stars == 3 )
					AchievementTriggers.ProgressThreeStarsEarned();
            }

        }

        _gameState.Win(_tempData);
    }

    /// <summary>
    /// Increments first so that CheckCompletion sees the new count. The goblin timer resets only
    /// when the completed line differs from the last one connected, so repeatedly reconnecting the
    /// same line does not keep resetting it.
    /// </summary>
    public void CompletePath()
    {
        //Check completion criteria and increment if met.
        int id = GridInput.Instance.activeLineId;
        
        CompletedPoints++;
		_gameState.LineCompleted();
        StartCoroutine( CheckCompletion() );

        if (_goblinTimer != null && _gameState.IsRoadblock() && PuzzleActive && _lastConnectedPoint != id)
        {
            _lastConnectedPoint = id;
            _goblinTimer.ResetGoblinTimer();
        }
    }
    
    public bool hintEligable = true;

    /// <summary>
    /// Checks the hint eligability.
    /// </summary>
    /// <returns><c>true</c>, if hint eligability was checked, <c>false</c> otherwise.</returns>
    /// <param name="frames">Frames.</param>
    public bool CheckHintEligability(int frames)
    { 
        if (hintEligable == false)
            return false;

        StartCoroutine(WaitHintLength(frames));

        if (PuzzleActive == true && _timerActive == true)
            return true;

        if (_timer == 0)
            return true;

        return false;

    }

    /// <summary>
    /// Waits the length of the hint animation.
    /// </summary>
    /// <returns>Nothing.</returns>
    /// <param name="frames">Amount of frames for the animation.</param>
    private IEnumerator WaitHintLength(int frames)
    {
        // The cooldown lasts frames + 5 frames plus 0.1 seconds; for example, 30 frames give 35
        // frames and then 0.1 seconds.
        hintEligable = false;

        int i = 0;
        while (i < (frames + 5) )
        {
            yield return null;
            i++;
        }

        yield return new WaitForSeconds(0.1f);
        hintEligable = true;

    }

    public void CompletedTurn()
    {
        // Only untimed levels spend moves. Once all lines are complete, the text update and loss
        // check are skipped so that the win path is not pre-empted.
        if( IsTimed == false )
            AllowedTurns--;

        if ( RequiredPoints != CompletedPoints )
        {
            UpdateMovesText();
            CheckTurns();
        }
    }

    public void EnforceTimePenalty()
    {
        // Using a hint before the first move starts the round. Each hint adds _hintPenalty seconds
        // to the scoring time.
        if (PuzzleActive == false)
            StartPuzzle();

        _hintsUsed++;
    }

    public void CheckTutorialMisc()
    {
        LevelData data = _gameState.LevelData;

        if (_puzzleData.isTutorial == "hint_pop")
        {
            ScoreHolder score = StorageMediator.GetScore(data.map, data.quest, data.level);
            // The hint popup appears only when the level has no score yet and the player still
            // holds the initial number of hints.
            if (score.score <= 0 && ParseModule.UserController.LocalUser.GameState.Hints == Constants.INITIAL_HINTS)
                UserInterface.System.PopupMachine.Spawn(new TutorialHintPopup(), false);
        }
    }

    public bool CheckTurns()
    {
		GridInput.Instance.LockOrientation( false );

        // A loss needs moves at exactly 0 while the puzzle is active and unfinished; the method
        // returns true only in that case.
        if (AllowedTurns == 0 && PuzzleActive == true && RequiredPoints != CompletedPoints)
        {
            if (_gameState != null)
            {
                GridInput.Instance.StopInput(true);
                _timerActive = false;
            }

            if (_gameState == null)
                Debug.LogError("Not in GameState, but game is being played!");
            else
                Lose();

            return true;
        }
        else
            return false;
    }

    private void Lose()
    {
        LevelAnalytics.SaveFail(GridLoader.levelLoaded + 1);
        AnalyticsEventHandler.levelFailed.FireEvent(GridLoader.levelLoaded + 1);
        _gameState.Lose();
    }

    public float CalculatePuzzleScore()
    {
         // Each required line gets a zero slot, indexed by line id, that PerformScoringTally fills
         // with that line's completed-tile count.
         for (int i = 0; i < RequiredPoints; i++)
            _lineLengths.Add(0);

        //Get grid size
        IntVector2 size = Grid.GridSize;

		List< GridElement > traversed = new List < GridElement > ();
        
        int nonBlank = 0;
        float score = 0;
        
        for( int i = 0; i < size.x; i ++ )
        {
            for( int j = 0; j < size.y; j ++ )
            {
                GridElement element = Grid.Get(i,j);
                PerformScoringTally(element.node.GetType().ToString(), element);
                traversed.Add(element);

                // These special tiles are subtracted from the tile count when deciding whether
                // every fillable tile is covered.
                if( element.node.GetType( ) == typeof( GridStartElement ) || element.node.GetType( ) == typeof( GridEndElement ) 
                  || element.node.GetType( ) == typeof( GridMultiEndElement ) || element.node.GetType( ) == typeof( GridBridgeElement )
                  || element.node.GetType() == typeof(GridBlockedElement) || element.node.GetType() == typeof(GridCollectionElement) )
                    nonBlank++;
            }
        }

        foreach (int i in _lineLengths)
            score += i;

        int tileCount = size.x * size.y;
        
        // One star above the first threshold and two above the second, using the fill fraction
        // cached by GetEmptyAmount. Three stars come when the completed tiles reach every tile
        // that is not special.
        if ( _completedSquares > ( ScoreThresholds[0] ) * 0.01)
            _starRating = 1;
        if (_completedSquares > (ScoreThresholds[1]) * 0.01)
            _starRating = 2;
        if (tileCount - nonBlank <= score)
            _starRating = 3;

        // Worked example: TargetTime 25, _timer 17, no hints gives timer 18 and ratio 25/19. With
        // 20 tiles, 4 lines and width 6, that is 24 × 1.316 × 6 ≈ 189.47. Ten turns give counted =
        // 6, so the score is × 200/7, about 5414.
        float timer = _timer + (_hintsUsed * _hintPenalty) + 1;

        //+ 1's to prevent divide by 0
        float timeRatio = TargetTime / (timer + 1);

        int turns = _startingTurns - AllowedTurns;
        usedMoves = turns;
        int counted = turns - RequiredPoints;
        score = (score + RequiredPoints) * timeRatio * Grid.GridSize.x;  //time / score, adjust for grid size
        // The Max keeps the divisor at 1 or more when fewer turns were used than there are
        // required lines.
        score *= 200f / Math.Max(counted+1, 1);                        //multiple by 200, less if you used more moves than needed
        score = Mathf.Round(score);

        return score;
    }

    /// <summary>
    /// Matches on the node's type name. A collection tile counts only if its node can be cast to
    /// GridEmptyElement.
    /// </summary>
    private void PerformScoringTally(string type, GridElement element)
    {
        switch (type)
        {
            case "GridEmptyElement":
            case "GridCollectionElement":
                var emptyElement = element.node as GridEmptyElement;
                if (emptyElement != null && emptyElement.CompletedElement)
                    _lineLengths[element.node.GetCurrentLineID()] += 1;
                break;
        }
    }

    private readonly List<int> _lineLengths = new List<int>();

    private void UpdateMovesText()
	{
        if (_gameState != null && IsTimed == false)
            _gameState.UpdateMovesText(AllowedTurns.ToString());
	}
    
	// End Line Stuff! 

    public List<EndPoint>endPointsList = new List<EndPoint>();

    private List<GridElement> _startPoints = new List<GridElement>();

    private int _lastConnectedPoint = -1;

    /// <summary>
    /// If several entries share the id, the last one in the list is used.
    /// </summary>
    public void HighlightEndPoint(int id)
    {
        GridElement endPoint = null;
        for (int i = 0; i < endPointsList.Count; i++)
            if (endPointsList[i].id == id)
                endPoint = endPointsList[i].element;

        if (endPoint != null)
            StartCoroutine(ContinuedPulse(endPoint));
    }

    public void ShowHome(int id)
    {
        GridElement endPoint = null;
        for (int i = 0; i < endPointsList.Count; i++)
            if (endPointsList[i].id == id)
                endPoint = endPointsList[i].element;

        if (endPoint != null)
        {
            StartCoroutine(HomeJiggle(endPoint));
            StartCoroutine(HomePulsate(endPoint));
        }
    }

    public GridElement ReturnEndPoint(int id)
    {
        GridElement endPoint = null;
        for (int i = 0; i < endPointsList.Count; i++)
            if (endPointsList[i].id == id)
                endPoint = endPointsList[i].element;

        if (endPoint != null)
            return endPoint;
        else
            return null;
    }

    /// <summary>
    /// Repeats the jiggle and pulse every 4 seconds while the touch is held and the puzzle is
    /// active; releasing the touch ends the inner wait and the outer loop.
    /// </summary>
    private IEnumerator ContinuedPulse(GridElement point)
    {
        float time = 4;
        float degradeRate = 1 / time;
        float index = 0;
        while (GridInput.Instance.touchDown && PuzzleActive)
        {
            StartCoroutine(HomeJiggle(point));
            StartCoroutine(HomePulsate(point));
            while (index < 1)
            {
                index += Time.deltaTime * degradeRate;
                if (!GridInput.Instance.touchDown)
                    break;

                yield return null;
            }
            index = 0;
        }
    }

    /// <summary>
    /// Each frame rotates by degradeRate × 0.025, about 0.71 degrees. It turns forward for about
    /// 0.035 seconds, back for twice that, and forward again, so the result depends on frame
    /// timing; the final assignment snaps the angle back to zero.
    /// </summary>
    private IEnumerator HomeJiggle(GridElement element)
    {
        float time = 0.035f;
        float degradeRate = 1 / time;
        float index = 0;

        while (index < 1)
        {
            index += Time.deltaTime * degradeRate;

            element.transform.localEulerAngles += Vector3.forward * (degradeRate * 0.025f);

            yield return null;
        }

        index = 0;

        while (index < 2)
        {
            index += Time.deltaTime * degradeRate;

            element.transform.localEulerAngles -= Vector3.forward * (degradeRate * 0.025f);
            yield return null;
        }

        index = 0;

        while (index < 1)
        {
            index += Time.deltaTime * degradeRate;

            element.transform.localEulerAngles += Vector3.forward * (degradeRate * 0.025f);

            yield return null;
        }

        element.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Scales up in steps of 0.05 from 1 while below 1.3, then down from 1.3 while above 1, waiting
    /// 0.01 seconds between steps.
    /// </summary>
    private IEnumerator HomePulsate(GridElement element)
    {
        float result = 0;

        for (float i = 1; i < 1.3f; i += 0.05f)
        {
            result = i;
            element.transform.localScale = new Vector3(result, result, result);

            yield return new WaitForSeconds(0.01f);
        }

        for (float i = 1.3f; i > 1f; i -= 0.05f)
        {
            result = i;
            element.transform.localScale = new Vector3(result, result, result);

            yield return new WaitForSeconds(0.01f);
        }
    }
    private bool _soundStarted = false;
	public float pitchJump = 1f;

    private void CheckGoblinTimer()
    {
        // Only roadblock levels with a limit of zero or more get a goblin timer, plus a
        // CameraShake added to the main camera. The shake's rest point is set to x and y at zero
        // with the camera's z.
        if (TimeLimit > -1 && _gameState.IsRoadblock())
        {
            _goblinTimer = gameObject.AddComponent<GoblinTimer>();
            _goblinTimer.Init(TimeLimit, RequiredPoints, this);
            _goblinTimer.camerashake = Camera.main.gameObject.AddComponent<CameraShake>();
            _goblinTimer.camerashake.shakeAmount = 0.025f;
            _goblinTimer.camerashake.OverridePosition(new Vector3(0, 0, Camera.main.transform.localPosition.z));
            // The extra 5 seconds are added after Init has already been given the unextended
            // limit.
            if (RequiredPoints == 1)
                TimeLimit += 5;
        }
    }

    /// <summary>
    /// Appends every start tile on the grid; calling it again adds them a second time.
    /// </summary>
    public void GetStartPoints()
    {
        IntVector2 size = Grid.GridSize;

        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                GridElement element = Grid.Get(i, j);
                IGridElement node = element.node;
                if (node.GetType() == typeof(GridStartElement))
                {
                    _startPoints.Add(element);
                }
            }
        }
    }
    
    public void IssueRoadblockPenalty()
    {
        // If a roadblock line has been started, the touch is released and the most recent line is
        // backtracked. Otherwise, with more than 4 seconds shown, 10 percent of the limit,
        // floored, is added to the timer; for example, a 60 second limit costs 6 seconds.
        if (startedRoadblockLines.Count > 0)
        {
            GridInput.Instance.touchDown = false;
            GridInput.Instance.GoblinBacktrackLine(startedRoadblockLines[0]);
        }
        else if (lastTime > 4)
        {
            int penalty = Mathf.FloorToInt(TimeLimit * 0.1f);
            _timer += penalty;
        }
    }

    public void RemoveCompletedPoint(int id)
    {
        if (!_gameState.IsRoadblock())
            return;

        int toRemove = -1;

        // If several entries match the id, the last matching index is removed.
        for (int i = 0; i < startedRoadblockLines.Count; i++)
        {
            if (startedRoadblockLines[i].node.GetCurrentLineID() == id)
                toRemove = i;
        }

        if (toRemove != -1)
            startedRoadblockLines.RemoveAt(toRemove);
    }

    public void AddStartPoint()
    {
        if (!_gameState.IsRoadblock())
            return;

        for (int i = 0; i < _startPoints.Count; i++)
        {
            if (_startPoints[i].node.GetCurrentLineID() == GridInput.Instance.activeLineId)
            {
                startedRoadblockLines.Insert(0, _startPoints[i]);
            }
        }
    }
}
