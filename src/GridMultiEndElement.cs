using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traversable element for grid that specifies the end of the grid traversal for the player
/// </summary>
public class GridMultiEndElement : IGridElement
{
    #region Variables
    /// <summary>
    /// The sprite render of the start element
    /// </summary>
    public SpriteRenderer Sprite { get; set; }

    /// <summary>
    /// The actual sprite to retrieve positional data from for the sprite effects 
    /// </summary>
    public Transform SpritePos { get; set; }

    /// <summary>
    /// The position of this element in the grid
    /// </summary>
    public IntVector2 GridPosition { get; set; }

    /// <summary>
    /// The inputs the element uses to move through the grid
    /// </summary>
    public List<GridElement> TileInputs { get; set; }

    /// <summary>
    /// The outputs the element uses to move through the grid
    /// </summary>
    public List<GridElement> TileOutputs { get; set; }

    /// <summary>
    /// The type of background for this grid element - used incase of backgrounds with different techniques
    /// </summary>
    public string BackgroundIdentifier { get; set; }

    /// <summary>
    /// The sprite used for this element in the current puzzle context
    /// </summary>
    public int SpriteId { get; set; }

    /// <summary>
    /// The line ids of the input lines to this element
    /// </summary>
    public List<int> LineIds { get; set; }
    #endregion Variables

    /// <summary>
    /// Completes all required class initializations and starts any internal timers/events
    /// </summary>
    public void Init()
    {
        //Set up the inputs and outputs lists and ends
        TileInputs = new List<GridElement>();
        TileInputs.Add(null);
        TileInputs.Add(null);
        TileOutputs = new List<GridElement>();
        TileOutputs.Add(null);
        LineIds = new List<int>();
        LineIds.Add(-1);
        LineIds.Add(-1);
        BackgroundIdentifier = "Normal";
    }

    private bool _completed1;
    private bool _completed2;
    private bool spriteInitialised;

    private int _lastEnteredId;
    private GridElement _lastEnteredElement;
    /// <summary>
    /// Logic to determine if the player has left this tile
    /// </summary>
    /// <param name="element">The element that the player is now traversing to</param>
    /// <returns>True if the player has left the element</returns>
	public bool LeftTileLogic(GridElement element)
    {
        if (element.node.GetCurrentLineID() == _lastEnteredId && element == _lastEnteredElement)
        {
            GridInput.Instance.backTrackId = _lastEnteredId;
            GridInput.Instance.collectablePossible = true;
            return false;
        }

        GridInput.Instance.collectablePossible = false;
        return true;
    }

    /// <summary>
    /// Logic that is used when verifing that the point has been completed.  Usually when the completion is built up by multiple lines
    /// </summary>
    /// <returns>True if the point has been completed</returns>
    public bool VerifyPointCompletion()
    {
        return true;
    }

    /// <summary>
    /// Used to determine whether this element allows alpha fade in the GridObject
    /// </summary>
    /// <returns>True (Need to fade in) / False (Not fade in) </returns>
    public bool AllowAlphaFade()
    {
        return false;
    }

    /// <summary>
    /// Logic to determine if the pencil is allowed to be broken
    /// </summary>
    /// <param name="element">The element the pencil is currently on</param>
    /// <returns>True if the point is not locked / False when it is locked</returns>
    public bool CheckSourcePointReset(GridElement element)
    {
        return true;
    }

    /// <summary>
    /// Logic used to check the input tiles are a valid traverable tile or if they are restricted
    /// </summary>
    /// <param name="element">The element that is currently being checked</param>
    /// <returns>True if the tile is allowed / False if barred</returns>
    public bool CheckValidInput(GridElement element)
    {
        return true;
    }

    /// <summary>
    /// Logic that is used to determine if the tile movement is now completed and to trigger the snapping and bounce animation
    /// </summary>
    /// <returns>True when grid element has completed the snap</returns>
    public bool ContinueMoveCompletion()
    {
        return true;
    }

    /// <summary>
    /// Logic to determine if the queue should proceed on the next tile
    /// </summary>
    /// <param name="element">The element the queue is attempting to move too</param>
    /// <returns>False (Stop) / True (Continue)</returns>
    public bool CheckContinuePolling(GridElement element)
    {
        if (_completed1 && _completed2)
            return true;

        #region test
        if (TileInputs[1] == TileInputs[0])
            TileInputs[1] = null;
        #endregion test

        if ((TileInputs[0] != null && TileInputs[1] != null))
            return true;

        if (element.node.GetCurrentLineID() != LineIds[0] && element.node.GetCurrentLineID() != LineIds[1])
            return true;

        if (!ProceedQeueCompletion(GridPosition, element.node.GridPosition))
            return true;

        return false;
    }

    /// <summary>
    /// Grid queue movement check + completions
    /// End points need to be checked circularily from the left to right
    /// </summary>
    private bool ProceedQeueCompletion(IntVector2 currentPos, IntVector2 previousPos)
    {
        if (((currentPos.x - 1 == previousPos.x) && (currentPos.y == previousPos.y)) ||
           (((currentPos.x + 1 == previousPos.x) && (currentPos.y == previousPos.y))) ||
           ((currentPos.y - 1 == previousPos.y) && (currentPos.x == previousPos.x)) ||
           ((currentPos.y + 1 == previousPos.y) && (currentPos.x == previousPos.x)))
            return true;

        return false;
    }

    /// <summary>
    /// Checks if the grid is starting point that the current element is starting from - used to Z-axis lines where they need to overlap onto the original element
    /// </summary>
    /// <param name="element">The element that is being checked</param>
    /// <returns>True if the input element collides with itself / False if no collision occurs</returns>
    public bool CheckSelfCollision(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Checks if the starting node that loads the progression visual - used for cases when two lines attempt to initialise on the same grid element
    /// </summary>
    /// <param name="element">The element that is being checked</param>
    /// <returns>True if the tile contains progression already / False if no progression occurs</returns>
    public bool CheckOtherCollision(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Resets the element by refreshing its visual
    /// </summary>
    public void ResetElement()
    {
        UpdateGraphic();
    }
    /// <summary>
    ///  Reset all inputs back into the start element
    /// </summary>
    /// <param name="element">The element we are reseting backwards into</param>
    public void BacktrackElement(GridElement element)
    {
        if (element.node.GetCurrentLineID() == LineIds[0])
        {
            TileInputs[0] = null;
            _completed1 = false;
            Puzzle.Instance.PointDisconnected(element.node.GetCurrentLineID());
        }
        if (element.node.GetCurrentLineID() == LineIds[1])
        {
            TileInputs[1] = null;
            _completed2 = false;
            Puzzle.Instance.PointDisconnected(element.node.GetCurrentLineID());
        }

        UpdateGraphic();
    }

    /// <summary>
    /// Should only be fired once if we need to continue backtracking
    /// </summary>
    /// <returns>If this is part of the queue (Multi elements should return false, as single)</returns>
    public bool CheckBacktrackContinuation()
    {
        return true;
    }

    /// <summary>
    /// Gets the current line id for the ending element
    /// </summary>
    /// <returns>The updated line id</returns>
    public int GetCurrentLineID()
    {
        if (GridInput.Instance.backTrackId == LineIds[0])
            return LineIds[0];

        if (GridInput.Instance.backTrackId == LineIds[1])
            return LineIds[1];

        return -1;
    }
    /// <summary>
    /// Action yo perform when GridElement is entered
    /// </summary>
    /// <param name="element">The element the player has entered</param>
    public void EnterElement(GridElement element)
    {
        if (!_completed1 && element.node.GetCurrentLineID() == LineIds[0])
        {
            TileInputs[0] = element;
            _completed1 = true;
            _lastEnteredElement = element;
            GridInput.Instance.ClearQue();
            Puzzle.Instance.CompletePath();
            Puzzle.Instance.CheckTurns();
            _lastEnteredId = element.node.GetCurrentLineID();
        }

        if (!_completed2 && element.node.GetCurrentLineID() == LineIds[1])
        {
            TileInputs[1] = element;
            _lastEnteredId = element.node.GetCurrentLineID();
            _lastEnteredElement = element;
            _completed2 = true;
            GridInput.Instance.ClearQue();
            Puzzle.Instance.CompletePath();
        }

        UpdateGraphic();
        GridInput.Instance.CompleteEndPointAnimalMovement(Grid.Get(GridPosition));
    }
    /// <summary>
    /// Action to perform when GridElement is exited
    /// </summary>
    /// <param name="element">The element that is being exited</param>
    /// <param name="lastElement">The last element that the player was on</param>
    public void ExitElement(GridElement element, GridElement lastElement)
    {
        //Do nothing
    }
    /// <summary>
    /// Loads the current visual in the case the element needs a visual change
    /// </summary>
    public void UpdateGraphic()
    {
        if (!spriteInitialised)
        {
            Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.End);
            spriteInitialised = true;
            return;
        }

        if(TileInputs[0] == null && TileInputs[1] == null)
        {
            Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.End);
            return;
        }

        var sprite = new Sprite();
        if (TileInputs[0] != null && TileInputs[1] != null)
        {
            var position = TileInputs[0].node.GridPosition;
            var position2 = TileInputs[1].node.GridPosition;
            var tilePosition = GetTilePosition(GridPosition, position); 
            var tilePosition2 = GetTilePosition(GridPosition, position2);

            if(tilePosition == TilePosition.Right && tilePosition2 == TilePosition.Left || tilePosition == TilePosition.Left && tilePosition2 == TilePosition.Right)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndRightLeft);
            }
            else if(tilePosition == TilePosition.Above && tilePosition2 == TilePosition.Below || tilePosition == TilePosition.Below && tilePosition2 == TilePosition.Above)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndUpDown);
            }
            else if (tilePosition == TilePosition.Above && tilePosition2 == TilePosition.Right || tilePosition2 == TilePosition.Above && tilePosition == TilePosition.Right)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndUpRight);
            }
            else if (tilePosition == TilePosition.Above && tilePosition2 == TilePosition.Left || tilePosition2 == TilePosition.Above && tilePosition == TilePosition.Left)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndUpLeft);
            }
            else if (tilePosition == TilePosition.Below && tilePosition2 == TilePosition.Right || tilePosition2 == TilePosition.Below && tilePosition == TilePosition.Right)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndDownRight);
            }
            else if (tilePosition == TilePosition.Below && tilePosition2 == TilePosition.Left || tilePosition2 == TilePosition.Below && tilePosition == TilePosition.Left)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndDownLeft);
            }
        }
        else
        {
            IntVector2 position;
            if (TileInputs[0] != null)
                position = TileInputs[0].node.GridPosition;
            else
                position = TileInputs[1].node.GridPosition;

            var tilePosition = GetTilePosition(GridPosition, position);

            if (tilePosition == TilePosition.Right)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndRight);
            }
            else if (tilePosition == TilePosition.Below)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndDown);
            }
            else if (tilePosition == TilePosition.Above)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndUp);
            }
            else if (tilePosition == TilePosition.Left)
            {
                sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.EndLeft);
            }
        }

        GridEffects.Instance.SpawnTileEffect(sprite, SpritePos, Sprite);
    }
    /// <summary>
    /// Updates the progression graphic for the element
    /// </summary>
    public void UpdateProgressGraphic()
    {
    }
    /// <summary>
    /// Gets what if any input is being used from this element
    /// </summary>
    /// <param name="element">
    /// The element at the current position
    /// </param>
    /// <returns>Current input tile</returns>
    public GridElement GetTileInput(GridElement element)
    {
        return TileInputs[0];
    }
    /// <summary>
    /// Gets what if any output is being used from this element
    /// </summary>
    /// <param name="element">
    /// The element at the output position
    /// </param>
    /// <returns>Current output tile</returns>
    public GridElement GetTileOutput(GridElement element)
    {
        return TileOutputs[0];
    }
    /// <summary>
    /// Sets the current input for this element
    /// </summary>
    /// <param name="element">
    /// The element found at the input position
    /// </param>
    public void SetInput(GridElement element)
    {

    }
    /// <summary>
    /// Clears any input/output information for the found element
    /// </summary>
    /// <param name="element">
    /// The element to clear its information
    /// </param>
    public void ClearInputOutput(GridElement element)
    {
        TileInputs[0].node.ClearOutput(null);
    }
    /// <summary>
    /// Clears this elements input
    /// </summary>
    public void ClearInput()
    {

    }
    /// <summary>
    /// Clears this elements output
    /// </summary>
    /// <param name="element">
    /// The element that requests for the output to be cleared
    /// </param>
    public void ClearOutput(GridElement element)
    {

    }

    public static TilePosition GetTilePosition(IntVector2 currentTile, IntVector2 comparisonTile)
    {
        //Verify the position is above the select element
        TilePosition tilePosition = TilePosition.Above;
        if (currentTile.x == comparisonTile.x && currentTile.y > comparisonTile.y)
            tilePosition = TilePosition.Above;

        //Verify the position is below the select element
        else if (currentTile.x == comparisonTile.x && currentTile.y < comparisonTile.y)
            tilePosition = TilePosition.Below;

        //Verify the position is right of the select element
        else if (currentTile.y == comparisonTile.y && currentTile.x < comparisonTile.x)
            tilePosition = TilePosition.Right;

        //Verify the position is left of the select element
        else if (currentTile.y == comparisonTile.y && currentTile.x > comparisonTile.x)
            tilePosition = TilePosition.Left;

        return tilePosition;
    }

    #region circle sprite
    private Texture2D CombineTexture(Texture2D s1, Texture2D s2)
    {
        Texture2D combineTexture2D = new Texture2D(s1.width, s1.height);

        //map the pixels for the combined textures
        for (int x = 0; x < s1.width; x++)
        {
            for (int y = 0; y < s1.height; y++)
            {
                Color color = x < s1.width / 2f ? s1.GetPixel(x, y) : s2.GetPixel(x, y);
                combineTexture2D.SetPixel(x, y, color);
            }
        }

        combineTexture2D.Apply();

        return combineTexture2D;
    }
    #endregion circle sprite

    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left
    }
}
