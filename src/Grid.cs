/*
 * Builds a rectangular grid of tiles, centres it about the origin and sizes the main camera to fit
 * it. Init stores the size and elements in static fields so the static Get can look tiles up from
 * anywhere, with elements indexed row by row as y * width + x. Camera fitting runs as a coroutine
 * one frame later and is rerun on each ResolutionChanged event. In game states it then adjusts the
 * camera and background for portrait or landscape.
 */
using System.Collections;
using UnityEngine;
using UserInterface.System;

public class Grid : MonoBehaviour
{

    [SerializeField]
    private Vector2 _defaultTileSize = new Vector2(0.5f, 0.5f);

    [SerializeField]
    public Sprite blankSprite;

    [SerializeField]
    private GameObject _gridFrame;

    /// <summary>
    /// Camera size and position captured at Init. Each refit starts from these values, so repeated
    /// orientation changes don't compound.
    /// </summary>
    private float _startCamSize = 0f;
    private Vector3 _startCamPos;
    /// <summary>
    /// Fitted orthographic size, used as the portrait size and as the base for the landscape
    /// shrink.
    /// </summary>
    private float _originalOrthSize = 0f;

    private Transform _bgLoad;
    private GameState _gameState;

    public Grid() { }

    static GridElement[] _gridElements = null;

    static IntVector2 _gridSize;
    public static IntVector2 GridSize
    {
        get { return _gridSize; }
    }

    private static bool _initialized = false;

    public void Init(int x, int y)
    {
        Init(new IntVector2(x, y));
    }

    public GridElement[] CreateEditorGrid(int x, int y)
    {
        return Init(new IntVector2(x, y));
    }

    public GridElement[] Init(IntVector2 gridSize)
    {
		ResolutionDetector.ResolutionChanged += ChangeOrientationEvent;
	        
        // Places the grid's top-left corner so that the grid is centred. For example, 6x4 tiles of
        // 0.5 put it at (-1.5, 1.0).
        transform.position = new Vector3(-gridSize.x / 2f * _defaultTileSize.x, gridSize.y / 2f * _defaultTileSize.y);
        
		_gameState = StateMachine.State as GameState;
		if(_gameState != null)
		{
			// A background object is looked up only in a GameState. Elsewhere _gameState stays
			// null and SizeLandscape does nothing.
			_bgLoad = GameObject.Find("BG_Loader").transform;
		}
		_startCamPos = Camera.main.transform.position;
		_startCamSize =  Camera.main.orthographicSize;
		
		SetCameraSize(gridSize);

        _gridSize = gridSize;
        _gridElements = new GridElement[gridSize.x * gridSize.y];

        Spawn();
        _initialized = true;

        return _gridElements;
    }

    private IEnumerator SetCamSize(IntVector2 gridSize)
    {
		yield return null;

		Camera.main.orthographicSize = _startCamSize;
		
		// Visible world width and height at the starting size, measured by projecting screen
		// corners.
		float screenWorldWidth = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x -
							 Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;

		float screenworldHeight = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y -
							  Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y;
		
		float spacing;
		float relativeSize;

		// Wide screens (height/width under 1.34) fit the grid height plus 2.2, and others fit its
		// width plus 0.38. For example, a 6-wide grid needs 3.38 world units, so on a 5-unit-wide
		// view the size is scaled by 0.676.
		if(CheckAspect())
		{
			spacing = 2.2f;
			relativeSize = (( gridSize.y * _defaultTileSize.y + spacing)/screenworldHeight);
		}
		else
		{
			spacing = 0.38f;
			relativeSize = (( gridSize.x * _defaultTileSize.x + spacing)/screenWorldWidth);
		}
		
		Camera.main.orthographicSize *= relativeSize;
		
		_originalOrthSize = Camera.main.orthographicSize;
		
        // Frame and cursor grow by 0.205 per column beyond 5: width 5 gives 1, and width 7 gives
        // 1.41.
        float frameScale = (1 + (gridSize.x - 5) * 0.205f);
        if (GridInput.Instance != null)
        	GridInput.Instance.gridCursor.AdjustSize (frameScale * 0.6f);
        if (_gridFrame)
        {
        	_gridFrame.transform.localScale = new Vector3(frameScale, frameScale, 1);
        }
		
		SizeLandscape(ResolutionDetector.IsPortrait());
    }

    public void SetCameraSize(IntVector2 gridSize)
    {
        StartCoroutine(SetCamSize(gridSize));

    }

    private void ChangeOrientationEvent(IntVector2 res, bool portrait)
    {
        if (Puzzle.Instance != null) Puzzle.Instance.introductionHandler.VoidIntroduction();
        SetCameraSize(_gridSize);
    }

    private void SizeLandscape(bool portrait){
		
		float factor = 0.35f;
		
		if(_gameState == null)
			return;
		
		if(_gameState.IsRoadblock())
		{
			if(portrait)
			{
				Camera.main.transform.position = _startCamPos;
				if(_bgLoad)
				{
					_bgLoad.transform.position = new Vector3(_startCamPos.x,_startCamPos.y, _bgLoad.transform.position.z);
				}
			}
			else
			{
				Camera.main.transform.position = new Vector3(_startCamPos.x, 0.25f, _startCamPos.z);
				if(_bgLoad)
				{
					_bgLoad.transform.position = new Vector3(_startCamPos.x, 0.25f, _bgLoad.transform.position.z);
				}
			}
			Puzzle.Instance.backgroundResolutionCheck = false;
			return;
		}
		
		if(portrait)
		{
			Camera.main.orthographicSize = _originalOrthSize;
			Camera.main.transform.position = _startCamPos;
			if(_bgLoad)
			{
				_bgLoad.transform.position = new Vector3(_startCamPos.x,_startCamPos.y, _bgLoad.transform.position.z);
			}
		}
		else
		{
			// Outside roadblocks, landscape zooms in by 0.35 and lifts the camera and background
			// by 0.35, or by 0.2 for grids up to 5 wide.
			Camera.main.orthographicSize = _originalOrthSize - 0.35f;
			if (GridSize.x <= 5)
				factor = 0.2f;
			Camera.main.transform.position = new Vector3(_startCamPos.x, _startCamPos.y + factor, _startCamPos.z);
			if(_bgLoad)
			{
				_bgLoad.transform.position = new Vector3(_startCamPos.x, _startCamPos.y + factor, _bgLoad.transform.position.z);
			}
		}

        Puzzle.Instance.backgroundResolutionCheck = false;
    }
	
	private bool CheckAspect(){
		float height = Screen.height;
		float width = Screen.width;
		
		if((height/width) < 1.34f)
		{
			return true;
		}
		return false;
	}

    void Spawn()
    {
        for (var i = 0; i < _gridElements.Length; i++)
        {

            var spawnPos = new IntVector2(i % _gridSize.x,Mathf.FloorToInt(i / (float)_gridSize.x));

            _gridElements[i] = GridElement.Dispense(blankSprite, _defaultTileSize, spawnPos);
            _gridElements[i].node.SpritePos.parent = transform;
        }

        Layout();
    }

    void Layout()
    {
        var t = _defaultTileSize * 0.5f;

        for (var i = 0; i < _gridElements.Length; i++)
        {
            var p = new IntVector2(i % _gridSize.x, Mathf.FloorToInt(i / (float)_gridSize.x));

            _gridElements[i].node.SpritePos.name = string.Format("Tile_{0}-{1}", p.x, p.y);
            // Tile centres sit half a tile in from the corner and move down as y increases. With
            // 0.5 tiles, tile (2,1) is at (1.25, -0.75).
            _gridElements[i].node.SpritePos.localPosition = new Vector3(t.x + p.x * _defaultTileSize.x, -t.y - p.y * _defaultTileSize.y);
        }
    }

    public static GridElement Get(int x, int y)
    {
        return Get(new IntVector2(x, y));
    }

    public static GridElement Get(IntVector2 gridPos)
    {
        // Returns null and logs a message when used before any Init, or when x or y is at or
        // beyond the grid size.
        if (!_initialized)
        {
            Debug.LogError("Attempting to use grid previous to grid init!");
            return null;
        }

        if ((gridPos.x >= _gridSize.x) || (gridPos.y >= _gridSize.y))
        {
            Debug.LogWarning(string.Format("Attempting to access invalid grid position! ({0})", gridPos));
            return null;
        }
        
        return _gridElements[(_gridSize.x * gridPos.y + gridPos.x)];
    }

	private void OnDestroy()
	{
		ResolutionDetector.ResolutionChanged -= ChangeOrientationEvent;
	}
}
