/*
 * Implements a collectible grid tile that one line passes through once, keeping one input, one
 * output and one line id, each at index 0. EnterElement plays a pickup sound, records the entering
 * element and its line, and draws a progress sprite. ExitElement records the output, links the
 * next element back to the previous one and marks the tile complete; UpdateGraphic then picks a
 * straight or corner sprite from the input and output sides. ResetElement, also used for
 * backtracking, empties both slots and restores the item sprite. Init must run first, since the
 * other members index the lists it creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridCollectionElement : IGridElement
{
    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left
    }

    /// <summary>
    /// Lets UpdateGraphic draw the plain item sprite only on its first call.
    /// </summary>
    private bool _spriteInitialised = false;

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

    public string BackgroundIdentifier { get; set; }                        //Bookmark for the background record - used for random background generation
    
    #endregion

    #region Collection members
    
    /// <summary>
    /// Key for every GridSprites lookup on this tile.
    /// </summary>
    public int SpriteId { get; set; }                                       //The sprite id for the sprite path keys
    
    /// <summary>
    /// Set by ExitElement once a path has left the tile, and cleared again by ResetElement.
    /// </summary>
    public bool CompletedElement { get; set; }
    public List<int> LineIds { get; set; }                                  //The currently used line destin for this collection tile

    /// <summary>
    /// Lines whose id differs from this value bypass CheckValidInput and CheckContinuePolling,
    /// which both return true for them.
    /// </summary>
    public int CollectionId { get; set; }                                   //The unique identification of the destin for the current visual destin for collection
    
    #endregion
    
    #region Collection hooks
    
    /// <summary>
    /// Each list gets exactly one null slot, because the other members read index 0 directly.
    /// </summary>
    public void Init ()
    {
        //Public members
        TileInputs = new List<GridElement> (); TileInputs.Add (null);
        TileOutputs = new List<GridElement> (); TileOutputs.Add (null);
        LineIds = new List<int> (); LineIds.Add (-1);
        BackgroundIdentifier = "Normal";
    }
    
    public bool LeftTileLogic (GridElement element)
    {
        return false;
    }
    
    public bool CheckSourcePointReset (GridElement element)
    {
        return true;
    }
    
    public bool AllowAlphaFade()
    {
        return true;
    }
    
    /// <summary>
    /// For the matching line, input is refused only when this tile already has an input and some
    /// in-bounds orthogonal neighbour reports an output. Each bound check skips cells off the grid;
    /// for example, at x = 0 the left neighbour is never read.
    /// </summary>
    public bool CheckValidInput (GridElement element)
    {
        if (element.node.GetCurrentLineID () != CollectionId) return true;

        if (Grid.GridSize.x > GridPosition.x + 1) if ((Grid.Get(GridPosition.x + 1, GridPosition.y).node.GetTileOutput (null) != null) &&
            (TileInputs [0] != null)) return false;

        if (GridPosition.x - 1 >= 0) if ((Grid.Get(GridPosition.x - 1, GridPosition.y).node.GetTileOutput (null) != null) &&
            (TileInputs [0] != null)) return false;

        if (Grid.GridSize.y > GridPosition.y + 1) if ((Grid.Get(GridPosition.x, GridPosition.y + 1).node.GetTileOutput (null) != null) &&
            (TileInputs [0] != null)) return false;

        if (GridPosition.y - 1 >= 0) if ((Grid.Get(GridPosition.x, GridPosition.y - 1).node.GetTileOutput (null) != null) &&
            (TileInputs [0] != null)) return false;

        return true;
    }

    /// <summary>
    /// Returns true only while nothing has entered the tile.
    /// </summary>
    public bool ContinueMoveCompletion ()
    {
        if (TileInputs [0] == null) return true;
        return false;
    }
    
    /// <summary>
    /// For the matching line, polling always stops. If the active line has already entered here,
    /// delayRestart is cleared first.
    /// </summary>
    public bool CheckContinuePolling (GridElement element)
    {
        if (element.node.GetCurrentLineID () != CollectionId) return true;

        if ((TileInputs [0] != null) && (LineIds [0] == GridInput.Instance.activeLineId)) GridInput.Instance.delayRestart = false;

        return false;
    }

    /// <summary>
    /// Self collision needs a full pass (both input and output) by the same line, while other
    /// collision needs only an input from a different line.
    /// </summary>
    public bool CheckSelfCollision (GridElement element)
    {
        return ((TileInputs [0] != null) && (TileOutputs [0] != null) && (element.node.GetCurrentLineID () == LineIds [0]));
    }

    public bool CheckOtherCollision (GridElement element)
    {
        return ((TileInputs [0] != null) && (element.node.GetCurrentLineID () != LineIds [0]));
    }

    /// <summary>
    /// Clears both slots and restores the plain item sprite; LineIds keeps the last line id.
    /// </summary>
    public void ResetElement ()
    {
        TileInputs [0] = null;
        TileOutputs [0] = null;
        Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.CollectionItem);
        
        CompletedElement = false;
    }

    public void BacktrackElement (GridElement element)
    {
        ResetElement ();
    }
    
    /// <summary>
    /// Backtracking continues past this tile only when something had entered it.
    /// </summary>
    public bool CheckBacktrackContinuation ()
    {
        if (TileInputs [0] == null) return false;
        return true;
    }
    
    /// <summary>
    /// Records the line and element before drawing, so UpdateProgressGraphic can read
    /// TileInputs[0].
    /// </summary>
    public void EnterElement (GridElement element)
    {
        AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.pickupChomp);
        
        LineIds [0] = element.node.GetCurrentLineID ();
        TileInputs [0] = element;

        UpdateProgressGraphic ();
    }
    
    public void ExitElement (GridElement element, GridElement lastElement)
    {
        TileOutputs [0] = element;
        // Makes lastElement the next element's input, then marks this tile complete.
        element.node.SetInput (lastElement);

        CompletedElement = true;
        
        UpdateGraphic ();
    }
    
    public void UpdateGraphic ()
    {
        if (!_spriteInitialised)
        {
            Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.CollectionItem);
            _spriteInitialised = true;
        }
        
        // A through sprite needs both directions, so a tile that was entered but not exited keeps
        // its progress sprite.
        if ((TileInputs [0] == null) || (TileOutputs [0] == null)) return;

        Sprite newSprite = new Sprite();
        
        TilePosition inputDirection = GetTilePosition (GridPosition, TileInputs [0].node.GridPosition);
        TilePosition outputDirection = GetTilePosition (GridPosition, TileOutputs [0].node.GridPosition);

        // Each pair is matched in either order, so travel direction does not matter. For example,
        // input Left with output Below, or the reverse, both give BottomLeft.
        if ((inputDirection == TilePosition.Left && outputDirection == TilePosition.Right) ||
            (inputDirection == TilePosition.Right && outputDirection == TilePosition.Left))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.Horizontal);
        }

        else if ((inputDirection == TilePosition.Above && outputDirection == TilePosition.Below) ||
                 (inputDirection == TilePosition.Below && outputDirection == TilePosition.Above))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.Vertical);
        }

        else if ((inputDirection == TilePosition.Right && outputDirection == TilePosition.Below) ||
                 (inputDirection == TilePosition.Below && outputDirection == TilePosition.Right))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.BottomRight);
        }

        else if ((inputDirection == TilePosition.Left && outputDirection == TilePosition.Below) ||
                 (inputDirection == TilePosition.Below && outputDirection == TilePosition.Left))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.BottomLeft);
        }

        else if ((inputDirection == TilePosition.Left && outputDirection == TilePosition.Above) ||
                 (inputDirection == TilePosition.Above && outputDirection == TilePosition.Left))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.TopLeft);
        }

        else if ((inputDirection == TilePosition.Right && outputDirection == TilePosition.Above) ||
                 (inputDirection == TilePosition.Above && outputDirection == TilePosition.Right))
        {
            newSprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.TopRight);
        }

        GridEffects.Instance.SpawnTileEffect(newSprite, SpritePos, Sprite);
    }
    
    /// <summary>
    /// Shows the partial sprite toward the input side: Above or Below uses ProgressAbove or
    /// ProgressBelow, an input on the right uses ProgressLeft, and one on the left uses
    /// ProgressRight.
    /// </summary>
    public void UpdateProgressGraphic ()
    {
        if ((TileInputs.Count > 0) && (TileOutputs.Count > 0))
        {
            TilePosition inputDirection = GetTilePosition (GridPosition, TileInputs [0].node.GridPosition);
            
            switch (inputDirection)
            {
            case TilePosition.Above:
                Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.ProgressAbove);
                break;
            case TilePosition.Below:
                Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.ProgressBelow);
                break;
            case TilePosition.Right:
                Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.ProgressLeft);
                break;
            case TilePosition.Left:
                Sprite.sprite = GridSprites.Instance.GetSprite (SpriteId, SpriteDefinitions.SpriteTypes.ProgressRight);
                break;
            }
        }
    }
    
    public GridElement GetTileInput (GridElement element)
    {
        return TileInputs [0];
    }
    
    public GridElement GetTileOutput (GridElement element)
    {
        return TileOutputs [0];
    }

    /// <summary>
    /// Replaces the list with a fresh single-slot list rather than writing into index 0.
    /// </summary>
    public void SetInput (GridElement element)
    {
        TileInputs = new List<GridElement> ();
        TileInputs.Add (element);
    }

    /// <summary>
    /// Clears the output of the element feeding this tile; the argument is not used.
    /// </summary>
    public void ClearInputOutput (GridElement element)
    {
        TileInputs [0].node.ClearOutput (null);
    }

    public void ClearInput ()
    {
        TileInputs [0] = null;
    }

    /// <summary>
    /// The argument is not used; only slot 0 is emptied.
    /// </summary>
    public void ClearOutput (GridElement element)
    {
        TileOutputs [0] = null;
    }

    public int GetCurrentLineID ()
    {
        return LineIds [0];
    }
    
    public bool VerifyPointCompletion ()
    {
        //Check points have been linked
        return ((TileInputs [0] != null) && (TileOutputs [0] != null));
    }

    #endregion
    
    #region Collection locals

    /// <summary>
    /// Uses the same comparison as the bridge version but returns this class's own TilePosition. It
    /// gives the side of comparisonTile relative to currentTile and defaults to Above for equal or
    /// diagonal cells.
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

    #endregion

    #endregion
}
