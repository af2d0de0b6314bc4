/*
 * Models a crossing tile where one path can run horizontally and another vertically. It holds a
 * GridHorizontalBridge and a GridVerticalBridge and forwards each interface call to one of them.
 * _isHorizontalMode picks the target, and GetInputDirection sets it from whether the element
 * passed in sits left or right of this tile (horizontal) or above or below it (vertical); most
 * calls run it first. LineIds keeps one line id per axis, and Sprite is repointed between the
 * horizontal and vertical renderers as the axis changes. Init must run after positions and
 * renderers are assigned and before any forwarded call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridBridgeElement : IGridElement
{
    /// <summary>
    /// Side on which a neighbouring tile lies relative to this one, as returned by GetTilePosition:
    /// Above means the neighbour's y is smaller, and Right means its x is larger.
    /// </summary>
    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left
    }
    
    /// <summary>
    /// Selects which child bridge every forwarded call goes to. False means vertical, which stays
    /// the axis until GetInputDirection sees a left or right neighbour.
    /// </summary>
    private bool _isHorizontalMode = false;
    
    /// <summary>
    /// Both children are created only in Init, so Init has to run before any forwarded call or the
    /// SpriteId property is used.
    /// </summary>
    private GridHorizontalBridge _horizontalBridge = null;
    private GridVerticalBridge _verticalBridge = null;
    
	//
    //INTERFACE IMPLEMENTATIONS
	//
    
    #region IGridElement implementation
    
    #region Members
    
    public SpriteRenderer Sprite { get; set; }                              //Current sprite gameobject in use
    public Transform SpritePos { get; set; }                                //Position of the sprite to spawn element objects eg. (particles)
    public IntVector2 GridPosition { get; set; }                            //Grid position in tile coordinates

    //Sources
    public List<GridElement> TileInputs { get; set; }                       //Directional input sources
    public List<GridElement> TileOutputs { get; set; }                      //Directional output sources
    /// <summary>
    /// Holds two slots: index 0 is the horizontal line id and index 1 the vertical one, with -1
    /// meaning no line on that axis.
    /// </summary>
    public List<int> LineIds { get; set; }                                  //The most activeLineId for current multi-tile range

    public string BackgroundIdentifier { get; set; }                        //Bookmark for the background record - used for random background generation
    
    #endregion
    
    #region Bridge members
    
    /// <summary>
    /// horizontalSprite must be assigned by the caller. _verticalSprite is captured from Sprite in
    /// Init, and Sprite is later pointed at whichever of the two matches the current axis.
    /// </summary>
    public SpriteRenderer horizontalSprite { get; set; }                    //Sprite for the horizontal tile
    private SpriteRenderer _verticalSprite { get; set; }                    //Sprite for the vertical tile
    
    public SpriteRenderer bridgeSprite { get; set; }                        //Sprite for the entire bridge - completion graphic

    /// <summary>
    /// Reads and writes the SpriteId of the child chosen by the current mode, so the value seen
    /// changes when the axis switches.
    /// </summary>
    public int SpriteId { get { if (_isHorizontalMode) return _horizontalBridge.SpriteId; return _verticalBridge.SpriteId; }
        set { if (_isHorizontalMode) _horizontalBridge.SpriteId = value; else _verticalBridge.SpriteId = value; }}
    
    /// <summary>
    /// GridPosition must be set first because it is copied into both children here. bridgeSprite
    /// and Sprite must already be assigned, since one is dereferenced and the other captured.
    /// </summary>
    public void Init ()
    {
        //New objects and private initialisation
        _horizontalBridge = new GridHorizontalBridge ();
        _horizontalBridge.GridPosition = GridPosition;
        _horizontalBridge.Init ();

        _verticalBridge = new GridVerticalBridge ();
        _verticalBridge.GridPosition = GridPosition;
        _verticalBridge.Init ();

        //Public objects
        LineIds = new List<int> { -1, -1 };
        BackgroundIdentifier = "Normal";

        // Gives the completion graphic its sprite from global slot 1, then nudges it up by 0.027
        // on y while keeping x and z.
        bridgeSprite.sprite = GridSprites.Instance.GetGlobalSprite (1);
        Transform bridgeTransform = bridgeSprite.gameObject.transform;
        bridgeTransform.localPosition = new Vector3 (bridgeTransform.position.x, bridgeTransform.position.y + 0.027f, bridgeTransform.position.z);

        // Remembers the renderer passed in as Sprite so it can be restored after Sprite has been
        // pointed at horizontalSprite.
        _verticalSprite = Sprite;

        TileOutputs = new List<GridElement> (); TileOutputs.Add (null);
    }

    public bool AllowAlphaFade()
    {
        return false;
    }
    
    /// <summary>
    /// LeftTileLogic and CheckValidInput forward without calling GetInputDirection, so they use
    /// whichever axis the last direction-aware call selected.
    /// </summary>
    public bool LeftTileLogic (GridElement element)
    {
        if (_isHorizontalMode) return _horizontalBridge.LeftTileLogic(element);
        return _verticalBridge.LeftTileLogic(element);
    }
    
    /// <summary>
    /// CheckSourcePointReset, ContinueMoveCompletion, CheckBacktrackContinuation and
    /// VerifyPointCompletion return true unconditionally for a bridge.
    /// </summary>
    public bool CheckSourcePointReset (GridElement element)
    {
        return true;
    }
    
    public bool CheckValidInput (GridElement element)
    {
        if (_isHorizontalMode) return _horizontalBridge.CheckValidInput(element);
        return _verticalBridge.CheckValidInput(element);
    }

    public bool ContinueMoveCompletion ()
    {
        return true;
    }
    
    /// <summary>
    /// Polling and collision checks first re-derive the axis from element's position. A caller
    /// arriving from the left or right is therefore tested against the horizontal child, even if
    /// the previous call was vertical.
    /// </summary>
    public bool CheckContinuePolling (GridElement element)
    {
        GetInputDirection(element);
        if (_isHorizontalMode) return _horizontalBridge.CheckContinuePolling(element);
        return _verticalBridge.CheckContinuePolling(element);
    }

    public bool CheckSelfCollision (GridElement element)
    {
        GetInputDirection(element);
        if (_isHorizontalMode) return _horizontalBridge.CheckSelfCollision(element);
        return _verticalBridge.CheckSelfCollision(element);
    }

    public bool CheckOtherCollision (GridElement element)
    {
        GetInputDirection(element);
        if (_isHorizontalMode) return _horizontalBridge.CheckOtherCollision(element);
        return _verticalBridge.CheckOtherCollision(element);
    }

    /// <summary>
    /// Only the child for the current axis is reset and only its renderer cleared; the other axis
    /// keeps its path and sprite.
    /// </summary>
    public void ResetElement ()
    {
        if (_isHorizontalMode)
        {
            _horizontalBridge.ResetElement();
            horizontalSprite.sprite = null;
        }
        else
        {
            Sprite.sprite = null;
            _verticalBridge.ResetElement();
        }
    }

    public void BacktrackElement (GridElement element)
    {
        GetInputDirection(element);

        // Sets the bridge depth for the line being backtracked before either axis is cleared.
        GridPathObjects.Instance.SetBridgeDepth(true, element.node.GetCurrentLineID(), null);

        if (_isHorizontalMode)
        {
            horizontalSprite.sprite = null;
            _horizontalBridge.BacktrackElement(element);

            LineIds[0] = -1;
        }
        else
        {
            // Sprite may still point at horizontalSprite from an earlier horizontal call, so it is
            // restored before being cleared.
            Sprite = _verticalSprite;
            Sprite.sprite = null;
            _verticalBridge.BacktrackElement(element);
		
            LineIds[1] = -1;
        }
    }

    public bool CheckBacktrackContinuation ()
    {
        return true;
    }

    public void EnterElement (GridElement element)
    {
        // processFrame is true only for the duration of this entry and is switched back off at the
        // end.
        GridInput.Instance.processFrame = true;
        GetInputDirection (element);
        
        // Particle depth follows the axis: it is not lowered for horizontal and is lowered for
        // vertical. The active sprite id is stored on the chosen child after its own EnterElement
        // has run.
        if (_isHorizontalMode) { GridEffects.Instance.lowerParticleDepth = false;
            _horizontalBridge.EnterElement(element);
            _horizontalBridge.SpriteId = GridInput.Instance.activeSpriteId; }
        else { GridEffects.Instance.lowerParticleDepth = true;
            _verticalBridge.EnterElement(element);
            _verticalBridge.SpriteId = GridInput.Instance.activeSpriteId; }
            
        UpdateProgressGraphic ();
        // Refreshes the incoming element's graphic as well as this tile's progress sprite.
        element.node.UpdateGraphic ();
        
        GridInput.Instance.processFrame = false;
    }
    
    public void ExitElement (GridElement element, GridElement lastElement)
    {
        if (_isHorizontalMode) { _horizontalBridge.ExitElement (element, lastElement);
            LineIds[0] = _horizontalBridge.GetCurrentLineID (); }
        else { _verticalBridge.ExitElement (element, lastElement);
            LineIds[1] = _verticalBridge.GetCurrentLineID (); }
            
        // The axis is re-derived from element after the slot is written, so UpdateGraphic draws
        // for the side element lies on.
        GetInputDirection (element);
        UpdateGraphic ();
    }
    
    /// <summary>
    /// Points Sprite at the renderer for the current axis and spawns a completed tile effect.
    /// Horizontal uses BridgeHorizontalComplete at horizontalSprite's transform, and vertical uses
    /// Vertical at SpritePos. Nothing is spawned when the lookup yields no sprite.
    /// </summary>
    public void UpdateGraphic ()
    {
        Sprite newSprite = null;
        if (_isHorizontalMode) { Sprite = horizontalSprite;
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.BridgeHorizontalComplete);
            if (newSprite) GridEffects.Instance.SpawnTileEffect(newSprite, horizontalSprite.transform, Sprite); }
			
        if (!_isHorizontalMode) { Sprite = _verticalSprite;
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.Vertical);
            if (newSprite) GridEffects.Instance.SpawnTileEffect(newSprite, SpritePos, Sprite); }
    }
    
    /// <summary>
    /// Draws the partial sprite for the current axis from where that child's input lies. Sprite is
    /// switched before the early return, so it changes even when no input is set.
    /// </summary>
    public void UpdateProgressGraphic ()
    {
        if (_isHorizontalMode) //Horizontal
        {
            Sprite = horizontalSprite;
            if (_horizontalBridge.TileInputs[0] == null) return;
            
            TilePosition inputDirection = GetTilePosition(GridPosition, _horizontalBridge.TileInputs[0].node.GridPosition);

            // Horizontal progress fades its own renderer here, while AllowAlphaFade reports false
            // for the bridge as a whole.
            GridEffects.Instance.FadeAlphaForTile(horizontalSprite);

            // An input on the right yields BridgeProgressLeft and one on the left yields
            // BridgeProgressRight; Above or Below leaves the sprite untouched.
            switch (inputDirection)
            {
                case TilePosition.Right:
                    Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.BridgeProgressLeft);
                    break;
                case TilePosition.Left:
                    Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.BridgeProgressRight);
                    break;
            }
        }
        
        if (!_isHorizontalMode) //Vertical
        {
            Sprite = _verticalSprite;
            if (_verticalBridge.TileInputs[0] == null) return;
            
            TilePosition inputDirection = GetTilePosition(GridPosition, _verticalBridge.TileInputs[0].node.GridPosition);

            // Only Above and Below have a vertical progress sprite, so a left or right input
            // leaves the sprite as it was.
            switch (inputDirection)
            {
            case TilePosition.Above:
                Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.ProgressAbove);
                break;
            case TilePosition.Below:
                Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.ProgressBelow);
                break;
            }
        }
    }
    
    public GridElement GetTileInput (GridElement element)
    {
        //Apply delegation to child tile sets
        GetInputDirection (element);
        
        if (_isHorizontalMode) return _horizontalBridge.GetTileInput (element);
        return _verticalBridge.GetTileInput (element);
    }
    
    /// <summary>
    /// element may be null here; the mode is then left unchanged and the call goes to the axis last
    /// selected.
    /// </summary>
    public GridElement GetTileOutput (GridElement element)
    {
        //Apply delegation to child tile sets
		if (element != null) GetInputDirection (element);
		
        if (_isHorizontalMode) return _horizontalBridge.GetTileOutput (element);
        return _verticalBridge.GetTileOutput (element);
    }

    public void SetInput (GridElement element)
    {
        if (_isHorizontalMode) _horizontalBridge.SetInput (element);
        else _verticalBridge.SetInput (element);
    }

    public void ClearInputOutput (GridElement element)
    {
        if (_isHorizontalMode) _horizontalBridge.ClearInputOutput (element);
        else _verticalBridge.ClearInputOutput (element);
    }

    public void ClearInput ()
    {
        if (_isHorizontalMode) _horizontalBridge.ClearInput ();
        else _verticalBridge.ClearInput ();
    }

    /// <summary>
    /// element only steers the axis; the child itself always receives null.
    /// </summary>
    public void ClearOutput (GridElement element)
    {
        if (element != null) GetInputDirection (element);
        
        if (_isHorizontalMode) _horizontalBridge.ClearOutput (null);
        else _verticalBridge.ClearOutput (null);
    }
    
    public int GetCurrentLineID ()
    {
        if (_isHorizontalMode) return _horizontalBridge.GetCurrentLineID ();
        return _verticalBridge.GetCurrentLineID ();
    }
    
    /// <summary>
    /// Compares two cells along a shared row or column. For example, current (3,4) against (3,2)
    /// gives Above, and against (5,4) gives Right. Equal or diagonal cells fall through to the
    /// default Above.
    /// </summary>
    public static TilePosition GetTilePosition (IntVector2 currentTile, IntVector2 comparisonTile)
    {
        TilePosition returnTile = TilePosition.Above;

        if (currentTile.x == comparisonTile.x && currentTile.y > comparisonTile.y) returnTile = TilePosition.Above;
        else if (currentTile.x == comparisonTile.x && currentTile.y < comparisonTile.y) returnTile = TilePosition.Below;
        else if (currentTile.y == comparisonTile.y && currentTile.x < comparisonTile.x) returnTile = TilePosition.Right;
        else if (currentTile.y == comparisonTile.y && currentTile.x > comparisonTile.x) returnTile = TilePosition.Left;

        return returnTile;
    }
    
    /// <summary>
    /// Leaves the axis unchanged when element is on this tile. A diagonal neighbour reads as Above
    /// and so selects vertical.
    /// </summary>
    private void GetInputDirection (GridElement element)
    {
        if (element.node.GridPosition == GridPosition) return;

        TilePosition tilePos = GetTilePosition (GridPosition, element.node.GridPosition);
        
        if (tilePos == TilePosition.Right || tilePos == TilePosition.Left) _isHorizontalMode = true;
        else if (tilePos == TilePosition.Below || tilePos == TilePosition.Above) _isHorizontalMode = false;
    }
    
    public bool VerifyPointCompletion ()
    {
        return true;
    }

    #endregion
    
    #endregion
}
