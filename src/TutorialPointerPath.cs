/*
 * Animates a tutorial hand pointer that demonstrates a path. The pointer fades and slides in from
 * an offset to the first point, switches to the pressed sprite, travels through every point on an
 * eased curve with a trail, then slides back out from the last point, pausing between stages.
 * Update dispatches on _currentState. Each Start method sets the current state and the next state
 * and resets the shared _ticker. Each Handle method advances _ticker by frame time and hands over
 * to Delay when finished, so the sequence loops while Playing is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPointerPath : MonoBehaviour
{
    #region Public

    /// <summary>
    /// Any assignment, even of the current value, restarts the animation from the entry stage.
    /// </summary>
    public bool Playing
    {
        get { return _playing; }
        set
        {
            _playing = value;
            Reset();
        }
    }

    #endregion

    // ================================
    #region Private Serializable Enums

    private enum PointerState
    {
        Entry,
        Path,
        Exit,
        Delay
    }

    #endregion
    // ================================
    #region Private Serializable Fields

    // Curves
    [SerializeField]
    private AnimationCurve _lerpCurve;
    [SerializeField]
    private AnimationCurve _entryCurve;

	// Animation
	[SerializeField, Header("Animation")]
    private float _timePerNode = 0.5f;
    [SerializeField]
    private float _stateDelay = 0.5f;
    [SerializeField]
    private float _entryTime = 0.8f;

    [SerializeField, Header("Positioning")]
    private Vector2 _pointerOffset;
    [SerializeField]
    private float _zDepth;
    [SerializeField]
    private Vector2 _entryOffset;

    // Sprites
    [SerializeField, Header("Graphics")]
    private Sprite _pointerUp;
    [SerializeField]
    private Sprite _pointerDown;

    // Colour
    [SerializeField, Header("Colouring")]
    private Color _hiddenColor;
    [SerializeField]
    private Color _shownColor;

    // Renderers
    [SerializeField, Header("Rendering")]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private TrailRenderer _trailRenderer;

    #endregion
    // ================================
    #region Private Fields

    private PointerState _currentState;
    /// <summary>
    /// The state that Delay switches to when its wait ends.
    /// </summary>
    private PointerState _nextState = PointerState.Delay;

    /// <summary>
    /// World positions the pointer visits; entry and exit index into it, and the path stage needs
    /// at least two points to move.
    /// </summary>
    private List<Vector3> _points = new List<Vector3>();

    /// <summary>
    /// Seconds elapsed in the current state; every Start method zeroes it.
    /// </summary>
    private float _ticker;
    private bool _playing;

    #endregion
    // ================================
    #region Private Methods

    private void Reset()
    {
        // Rewinds to the beginning of the entry stage.
        _ticker = 0.0f;
        StartEntry();
    }

    #endregion
    // ================================
    #region Private Properties

    private int TotalNodes
    {
        get { return _points.Count; }
    }

    private float TotalTime
    {
        // Each gap between neighbouring points gets _timePerNode; e.g. 5 points at 0.5 give 2
        // seconds.
        get { return (TotalNodes - 1) * _timePerNode; }
    }

    #endregion
    // ================================
    #region Public Methods

    public void LoadNewPoints(List<Vector3> points)
    {
        // Copies the list, so later changes to the caller's list do not affect the pointer.
        _points = new List<Vector3>(points);
    }

    public void LoadNewPoints(List<Transform> points)
    {
        // Refills the list with the transforms' positions at call time; later movement of those
        // transforms is not followed.
        _points.Clear();

        for (int i = 0; i < points.Count; i++)
        {
            Transform point = points[i];
            _points.Add(point.position);
        }
    }

    public void LoadNewPoints(Transform[] points)
    {
        LoadNewPoints(new List<Transform>(points));
    }

    public void LoadNewNodes(List<GridElement> nodes)
    {
        List<Transform> points = new List<Transform>();

        for (int i = 0; i < nodes.Count; i++)
        {
            GridElement element = nodes[i];
            points.Add(element.transform);
        }

        LoadNewPoints(points);
    }

    #endregion
    // ================================
    #region Private Methods

    private void SetPosition(Vector2 newPos)
    {
        SetPosition((Vector3)newPos);
    }

    private void SetPosition(Vector3 newPos)
    {
        // Adds the offset in x and y and replaces z with the fixed depth.
        transform.position = new Vector3(newPos.x + _pointerOffset.x, newPos.y + _pointerOffset.y, _zDepth);
    }

    #endregion
    // ================================
    #region Unity Event Functions

    void Update()
    {
        if (!Playing)
            return;

        // While a popup or the options ring is open, the pointer is held at the start of entry and
        // restarts each frame until it closes.
        if (UserInterface.System.PopupMachine.IsPopupActive || OptionsSpawn.RingOpen)
        {
            Reset();
            return;
        }

        switch (_currentState)
        {
            case PointerState.Entry:
                HandleEntry();
                break;
            case PointerState.Path:
                HandlePath();
                break;
            case PointerState.Exit:
                // Exit reuses the entry motion played backwards.
                HandleEntry(true);
                break;
            case PointerState.Delay:
                HandleDelay();
                break;
        }
    }

    #endregion
    // ================================
    #region Entry/Exit

    private void StartEntry(bool isExit = false)
    {
        // The trail is hidden during entry and exit, so only the path leaves a streak.
        _trailRenderer.gameObject.SetActive(false);

        // Entry leads to the path and exit leads back to entry, which makes the demonstration
        // loop.
        _currentState = isExit ? PointerState.Exit : PointerState.Entry;
        _nextState = isExit ? PointerState.Entry : PointerState.Path;
        _ticker = 0.0f;

        _spriteRenderer.sprite = _pointerUp;
        // Exit begins fully shown; entry begins hidden.
        _spriteRenderer.color = isExit ? _shownColor : _hiddenColor;
    }

    private void HandleEntry(bool isExit = false)
    {
        bool done = false;

        // Entry aims at the first point, exit at the last.
        Vector3 target = !isExit ? _points[0] : _points[Mathf.Max((_points.Count - 1), 0)];
        Vector3 start = target + (Vector3)_entryOffset;

        _ticker += Time.deltaTime;
        // Clamps the ticker at the end of the stage and marks it done, so the final frame is drawn
        // at the end position.
        if (_ticker >= _entryTime)
        {
            _ticker = _entryTime - Mathf.Epsilon;
            done = true;
        }

        float t = _ticker / _entryTime;

        // Reversing t moves the pointer from the target back out to the offset start and fades it
        // to hidden; e.g. with _entryTime 0.8, at 0.2 s entry uses 0.25 before the curve while
        // exit uses 0.75.
        if (isExit)
            t = 1.0f - t;

        t = _entryCurve.Evaluate(t);

        SetPosition(Vector3.Lerp(start, target, t));
        _spriteRenderer.color = Color.Lerp(_hiddenColor, _shownColor, t);

        if (!done)
            return;

        // After entry the pointer shows the pressed sprite for the path; after exit it is left
        // fully hidden.
        if (!isExit)
        {
            _spriteRenderer.sprite = _pointerDown;
            _spriteRenderer.color = _shownColor;
        }
        else
        {
            _spriteRenderer.color = _hiddenColor;
        }

        StartDelay(_nextState);
    }

    #endregion
    // ================================
    #region Path

    private void StartPath()
    {
        _trailRenderer.gameObject.SetActive(true);

        _currentState = PointerState.Path;
        _nextState = PointerState.Exit;
        _ticker = 0.0f;
    }

    private void HandlePath()
    {
        bool done = false;

        _ticker += Time.deltaTime;
        if (_ticker >= TotalTime)
        {
            _ticker = TotalTime - Mathf.Epsilon;
            done = true;
        }

        // Overall progress along the whole path, eased by _lerpCurve.
        float t = _ticker / TotalTime;
        t = _lerpCurve.Evaluate(t);

        // Splits eased progress into a segment index and the fraction within it; e.g. 5 points and
        // t 0.6 give 2.4, so index 2 and 0.4 of the way from point 2 to point 3.
        float scaledT = ((t * (TotalNodes - 1)) % 1.0f);
        int index = Mathf.FloorToInt(t * (TotalNodes - 1));

        // If the eased value reaches 1, the index lands on the last point and the position is left
        // unchanged that frame.
        if (index < _points.Count - 1)
        {
            SetPosition(Vector3.Lerp(_points[index], _points[index + 1], scaledT));
        }

        if (!done)
            return;

        StartDelay(_nextState);
    }

    #endregion
    // ================================
    #region Delay

    private void StartDelay(PointerState toState)
    {
        // Holds the pointer still for _stateDelay seconds before starting _nextState.
        _currentState = PointerState.Delay;
        _nextState = toState;
        _ticker = 0.0f;
    }

    private void HandleDelay()
    {
        _ticker += Time.deltaTime;

        if (_ticker < _stateDelay)
            return;
        
        switch (_nextState)
        {
            case PointerState.Path:
                StartPath();
                break;
            case PointerState.Entry:
                StartEntry();
                break;
            case PointerState.Exit:
                StartEntry(true);
                break;
            // A next state of Delay falls back to entry.
            default:
                StartEntry();
                break;
        }
    }

    #endregion
}
