/*
 * Turns mouse or single-touch input into path drawing on the puzzle grid. Each frame, Update
 * handles three cases. On release it ends the turn and reports a completed move to Puzzle. On
 * press it raycasts to a GridElement and starts a line if the node accepts it. On hold it raycasts
 * again and queues every tile between the last tile and the one under the pointer. The queue is
 * then drained in order: each tile extends the active line, cuts the line back on a
 * self-collision, or cuts another line and then extends. _lastTile is the shared cursor these
 * steps advance, and DrawPath feeds the same queue to replay hint lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GridInput : MonoBehaviour
{
    private static GridInput _instance;

    public static GridInput Instance
    {
        get
        {
            if (_instance != null) return _instance;
            _instance = FindObjectOfType(typeof(GridInput)) as GridInput;
            return _instance;
        }
    }

    public GridEffects gridEffects;
    public GridCursor gridCursor;

    [SerializeField]
    private Grid _grid;

    private Ray _ray;
    private RaycastHit _hit;
    /// <summary>
    /// The tile the active line last reached; each queued step is checked against it, and it moves
    /// to the newly added tile.
    /// </summary>
    private GridElement _lastTile;
    public bool touchDown;
    /// <summary>
    /// Line id taken from the tile where the turn started; it drives the grow sound, the animal
    /// mover and the check that ignores self-collision cuts on other lines.
    /// </summary>
    public int activeLineId;
    public int activeSpriteId;

    public bool delayRestart;

    public bool collectablePossible = true;

    /// <summary>
    /// True from an accepted press until release; the release only ends the cursor, reports the
    /// turn and stops the grow loop when this is set.
    /// </summary>
    private bool _validTurn;

    public bool inputStopped;

    public int backTrackId;

    /// <summary>
    /// While set, hold handling and crossed-line cuts are skipped.
    /// </summary>
    public bool processFrame;

    /// <summary>
    /// Tiles waiting to be applied to the active line, in path order; CompletePath and DrawPath
    /// fill it, and the end of Update drains it.
    /// </summary>
    private readonly Queue<GridElement> _gridQue = new Queue<GridElement>();

    /// <summary>
    /// Set only when a move actually extended a line, so a release without any move reports no
    /// completed turn.
    /// </summary>
    private bool _pathDrawn;

    /// <summary>
    /// Ends the cursor and unlocks rotation before setting the flag; the parameter defaults to
    /// true, so StopInput(false) resumes input.
    /// </summary>
    public void StopInput(bool stop = true)
    {
        gridCursor.EndMouseCursor();
        LockOrientation(false);
        inputStopped = stop;
    }

    private void Start()
    {
        touchDown = false;
        _validTurn = false;
    }

    private void Update()
    {
        // Returning here also skips the queue drain below, so nothing is applied while input is
        // stopped, a popup is open, or more than one finger touches.
        if (inputStopped || UserInterface.System.PopupMachine.IsPopupActive || Input.touchCount > 1) return;

        #region Mouse Up

        if (Input.GetMouseButtonUp(0))
        {
            if (_validTurn)
            {
                gridCursor.EndMouseCursor();

                // Completion is reported only if a tile was added since the last report and the
                // puzzle is still running.
                if (_pathDrawn && Puzzle.Instance.PuzzleActive)
                {
                    Puzzle.Instance.CompletedTurn();
                    _pathDrawn = false;
                }

                AudioPool.Instance.StopGrowLoop();
            }

            _validTurn = false;
            touchDown = false;
            collectablePossible = true;

            LockOrientation(false);

            // The tutorial pointer is destroyed on each press and respawned on each release.
            TutorialSequencer.NewPointer();
        }

        #endregion

        #region Mouse Down

        if (Input.GetMouseButtonDown(0))
        {
            _ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Seeds _lastTile from the first tile hit when none is set yet.
            if (_lastTile == null && Physics.Raycast(_ray, out _hit))
            {
                _lastTile = _hit.collider.GetComponent<GridElement>();
            }

            TutorialSequencer.DestroyPointer();

            if (Physics.Raycast(_ray, out _hit))
            {
                var newTile = _hit.collider.gameObject.GetComponent<GridElement>();

                // Pressing a line's source point resets the cursor to it, so drawing restarts from
                // there.
                if (newTile.node.CheckSourcePointReset(_lastTile))
                {
                    _lastTile = newTile;
                }

                // Starts a turn when CheckValidInput returns false for the pressed tile, or when a
                // turn is already valid; otherwise touchDown stays false and holds are ignored.
                if (!newTile.node.CheckValidInput(_lastTile) || _validTurn)
                {
                    touchDown = true;
                    _validTurn = true;
                    LockOrientation(true);

                    // The first accepted press starts the puzzle timer.
                    if (!Puzzle.Instance.GetTimerActive())
                    {
                        Puzzle.Instance.StartPuzzle();
                    }

                    activeLineId = newTile.node.GetCurrentLineID();
                    AudioPool.Instance.PlayGrowLoop(activeLineId);
                    activeSpriteId = newTile.node.SpriteId;

                    Puzzle.Instance.HighlightEndPoint(activeLineId);

                    // Update returns early when input is already stopped, so this only skips the
                    // cursor if one of the calls above stopped input.
                    if (!inputStopped)
                        gridCursor.MoveMouseCursor(activeSpriteId);
                }
                else touchDown = false;
            }
        }

        #endregion

        #region Mouse Held

        if (Input.GetMouseButton(0))
        {
            // Returning here also skips this frame's queue drain.
            if (!touchDown || processFrame) return;

            _ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (_lastTile == null && Physics.Raycast(_ray, out _hit))
            {
                _lastTile = _hit.collider.GetComponent<GridElement>();
            }

            if (Physics.Raycast(_ray, out _hit))
            {
                var newTile = _hit.collider.gameObject.GetComponent<GridElement>();

                // When the last tile's LeftTileLogic or the new tile's CheckContinuePolling
                // returns true, or delayRestart is set, nothing is queued and the drain is skipped
                // this frame.
                if (_lastTile.node.LeftTileLogic(newTile)) return;
                if (newTile.node.CheckContinuePolling(_lastTile) || delayRestart) return;

                // Touching the active line cuts it back to this tile; touching another line cuts
                // that line and then fills the gap up to this tile.
                if (newTile.node.CheckSelfCollision(_lastTile))
                {
                    GridEffects.Instance.HaltEffect();
                    AudioPool.Instance.PlaySingleSound(AudioPool.Instance.Clips.pathBreak);
                    BackTrackLine(newTile);
                }
                else if (newTile.node.CheckOtherCollision(_lastTile))
                {
                    GridEffects.Instance.HaltEffect();
                    AudioPool.Instance.PlaySingleSound(AudioPool.Instance.Clips.pathBreak);
                    BackTrackCrossedLine(newTile);
                    CompletePath(newTile, _lastTile);
                }
                else
                {
                    CompletePath(newTile, _lastTile);
                }
            }
        }

        #endregion

        // Applies queued tiles in order; when a tile is refused, the rest of the queue is
        // discarded so later tiles are not applied past it.
        while (_gridQue.Count > 0)
        {
            var nextEl = _gridQue.Dequeue();

            if (nextEl.node.CheckContinuePolling(_lastTile) || _lastTile.node.LeftTileLogic(nextEl)) _gridQue.Clear();
            else if (nextEl.node.CheckSelfCollision(_lastTile)) BackTrackLine(nextEl);
            else if (nextEl.node.CheckOtherCollision(_lastTile))
            {
                BackTrackCrossedLine(nextEl);
                // After the crossed line is cut, the tile is taken over by the active line.
                CompleteMove(nextEl);
            }
            else CompleteMove(nextEl);
        }
    }

    /// <summary>
    /// True disables autorotation to all four orientations; false re-enables all of them.
    /// </summary>
    public void LockOrientation(bool lockOrientation)
    {
        if (lockOrientation)
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToPortrait = false;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.autorotateToPortrait = true;
        }
    }

    public void SetCollectableFalse()
    {
        collectablePossible = false;
    }

    public void ClearQue()
    {
        _gridQue.Clear();
    }

    #region Draw Path

    public void DrawHintPath(List<GridElement> line)
    {
        StartCoroutine(DrawPath(line));
    }

    /// <summary>
    /// Sets the active line from the first tile and queues that tile, then one frame later queues
    /// the rest for the Update drain to apply as if drawn; the list must hold at least one tile.
    /// </summary>
    public IEnumerator DrawPath(List<GridElement> line)
    {
        activeLineId = line[0].node.GetCurrentLineID();
        activeSpriteId = line[0].node.SpriteId;
        _lastTile = line[0];

        _gridQue.Enqueue(line[0]);

        // StartCoroutine runs up to here at once, so the next Update applies the first tile alone
        // before the remainder is queued.
        yield return null;

        for (int i = 1; i < line.Count; i++)
        {
            _gridQue.Enqueue(line[i]);
        }
    }

    #endregion

    /// <summary>
    /// Returns true when the positions are orthogonal neighbours one step apart on exactly one
    /// axis; e.g. (3,4) and (2,4) give true, (3,4) and (2,3) give false.
    /// </summary>
    private bool ProceedQeueCompletion(IntVector2 currentPos, IntVector2 previousPos)
    {
        if (currentPos.x - 1 == previousPos.x && currentPos.y == previousPos.y) return true;
        if (currentPos.x + 1 == previousPos.x && currentPos.y == previousPos.y) return true;
        if (currentPos.y - 1 == previousPos.y && currentPos.x == previousPos.x) return true;
        if (currentPos.y + 1 == previousPos.y && currentPos.x == previousPos.x) return true;

        return false;
    }

    /// <summary>
    /// Queues the cells from startElement to targetElement one step at a time, moving along the
    /// axis with the larger remaining distance, so the result is orthogonally connected; the start
    /// is not queued, the target is.
    /// </summary>
    private void CompletePath(GridElement targetElement, GridElement startElement)
    {
        //Calculate base path nodes
        int deltaX = startElement.node.GridPosition.x - targetElement.node.GridPosition.x;
        int deltaY = startElement.node.GridPosition.y - targetElement.node.GridPosition.y;

        // Reduces each delta to a unit step toward the target; a zero delta becomes +1, which is
        // never used because that axis is only chosen while its distance exceeds the other's.
        if (deltaX > 0) deltaX = -1;
        else deltaX = 1;
        if (deltaY > 0) deltaY = -1;
        else deltaY = 1;

        var checkElement = startElement;

        while (checkElement.node.GridPosition != targetElement.node.GridPosition)
        {
            // Ties go to y; e.g. from (0,0) to (2,1) the queue receives (1,0), (1,1) and (2,1).
            if (Mathf.Abs(checkElement.node.GridPosition.x - targetElement.node.GridPosition.x) >
                Mathf.Abs(checkElement.node.GridPosition.y - targetElement.node.GridPosition.y))
            {
                checkElement = Grid.Get(checkElement.node.GridPosition.x + deltaX, (checkElement.node.GridPosition.y));
            }

            else
            {
                checkElement = Grid.Get(checkElement.node.GridPosition.x, (checkElement.node.GridPosition.y + deltaY));
            }

            _gridQue.Enqueue(checkElement);
        }
    }

    /// <summary>
    /// Extends the active line into hitElement only if its node allows it: moves the line's animal,
    /// links exit and entry between the two tiles, plays the trail effect and advances _lastTile.
    /// </summary>
    private void CompleteMove(GridElement hitElement)
    {
        if (hitElement.node.ContinueMoveCompletion())
        {
            _pathDrawn = true;
            GridPathObjects.Instance.MoveAnimalObject(activeLineId, _lastTile);
            _lastTile.node.ExitElement(hitElement, _lastTile);
            hitElement.node.EnterElement(_lastTile);

            gridEffects.PlayTrailEffect(hitElement, activeSpriteId);

            _lastTile = hitElement;

            Puzzle.Instance.TriggerEmptyChanged();
        }
    }

    /// <summary>
    /// Cuts the active line back to hitElement and ignores tiles of other lines; the tile's input
    /// is read before Backtrack runs and set back afterwards, and the tile becomes the new end.
    /// </summary>
    private void BackTrackLine(GridElement hitElement)
    {
        if (hitElement.node.GetCurrentLineID() != activeLineId)
            return;

        var previousElement = hitElement.node.GetTileInput(_lastTile);

        Backtrack(hitElement);
        hitElement.node.SetInput(previousElement);

        _lastTile = hitElement;
        hitElement.node.UpdateProgressGraphic();

        GridPathObjects.Instance.ResetAnimalLocation(activeLineId, hitElement);
    }

    /// <summary>
    /// Performs the same cut as BackTrackLine on whichever line the element belongs to, without the
    /// line check and without moving _lastTile.
    /// </summary>
    public void GoblinBacktrackLine(GridElement element)
    {
        var previousElement = element.node.GetTileInput(_lastTile);

        Backtrack(element);
        element.node.SetInput(previousElement);

        element.node.UpdateProgressGraphic();

        GridPathObjects.Instance.ResetAnimalLocation(element.node.GetCurrentLineID(), element);
    }

    /// <summary>
    /// Walks from hitElement along node outputs while CheckBacktrackContinuation allows it, calling
    /// BacktrackElement on tiles of the same line and playing a break effect on each successor, and
    /// stops at a tile with no successor. Records the cut line in backTrackId and unlocks the
    /// achievement on every call.
    /// </summary>
    private void Backtrack(GridElement hitElement)
    {
        var checkElement = hitElement;
        var previousElement = hitElement;

        backTrackId = hitElement.node.GetCurrentLineID();

        AchievementTriggers.UnlockUDunGoofd();

        while (checkElement.node.CheckBacktrackContinuation())
        {
			var successiveNode = checkElement.node.GetTileOutput(previousElement);

            if (checkElement.node.GetCurrentLineID() == previousElement.node.GetCurrentLineID())
            {
                checkElement.node.BacktrackElement(previousElement);
                previousElement = checkElement;
                checkElement = successiveNode;
            }

            if (successiveNode == null) break;

            GridEffects.Instance.PlayBreakEffect(successiveNode);
        }

        Puzzle.Instance.TriggerEmptyChanged();
    }

    /// <summary>
    /// Cuts another line at hitElement, then detaches that line from the tile before it, either
    /// refreshing that tile's progress graphic or resetting it if it is the start element.
    /// </summary>
    private void BackTrackCrossedLine(GridElement hitElement)
    {
        if (processFrame) return;

        var previousElement = hitElement.node.GetTileInput(hitElement);

        Backtrack(hitElement);
        previousElement.node.ClearOutput(hitElement);

        // Exact type comparison, so a subclass of GridStartElement takes the progress-graphic
        // branch.
        if (previousElement.node.GetType() != typeof(GridStartElement))
        {
            previousElement.node.UpdateProgressGraphic();
        }
        else
        {
            previousElement.node.ResetElement();
        }

        GridPathObjects.Instance.ResetAnimalLocation(hitElement.node.GetCurrentLineID(), previousElement);
    }

    #region Public Methods


    /// <summary>
    /// Sets inputStopped directly, without the cursor end and orientation unlock that StopInput
    /// performs.
    /// </summary>
    public void InputToggle(bool input)
    {
        inputStopped = input;
    }

    public void CompleteEndPointAnimalMovement(GridElement element)
    {
        GridPathObjects.Instance.MoveAnimalObject(activeLineId, element, true);
    }

    #endregion
}
