using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traversable element for grid that specifies the beginning of a grid
/// </summary>
public class GridStartElement : IGridElement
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
    /// The line ids of the input lines to this element
    /// </summary>
    public List<int> LineIds { get; set; } //Lazy, should just be lineId

    /// <summary>
    /// The sprite used for this element in the current puzzle context
    /// </summary>
    public int SpriteId { get; set; }
    #endregion Variables

    /// <summary>
    /// Completes all required class initializations and starts any internal timers/events
    /// </summary>
    public void Init()
    {
        //Set up the inputs and outputs lists and ends
        TileInputs = new List<GridElement>();
        TileInputs.Add(null);
        TileOutputs = new List<GridElement>();
        TileOutputs.Add(null);
        LineIds = new List<int>();
        LineIds.Add(-1);
        BackgroundIdentifier = "Normal";
    }

    /// <summary>
    /// Logic to determine if the player has left this tile
    /// </summary>
    /// <param name="element">The element that the player is now traversing to</param>
    /// <returns>True if the player has left the element</returns>
    public bool LeftTileLogic(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Gets the current line id for this element
    /// </summary>
    /// <returns>The updated line id</returns>
    public int GetCurrentLineID()
    {
        return LineIds[0];
    }

    /// <summary>
    /// Logic to determine if the pencil is allowed to be broken
    /// </summary>
    /// <param name="element">The element the pencil is currently on</param>
    /// <returns>True if the point is not locked / False when it is locked</returns>
    public bool CheckSourcePointReset(GridElement element)
    {
        GridInput.Instance.delayRestart = false;
        return true;
    }

    /// <summary>
    /// Logic used when verifing that the point has been completed.  Usually when the completion is built up by multiple lines
    /// </summary>
    /// <returns></returns>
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
    /// Logic used to check the input tiles are a valid traverable tile or if they are restricted
    /// </summary>
    /// <param name="element">The element that is currently being checked</param>
    /// <returns>True if the tile is allowed / False if barred</returns>
    public bool CheckValidInput(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Logic that is used to determine if the tile movement is now completed and to trigger the snapping and bounce animation
    /// </summary>
    /// <returns>True when grid element has completed the snap</returns>
    public bool ContinueMoveCompletion()
    {
        if (TileOutputs[0] == null)
           return true;
        
        return false;
    }

    /// <summary>
    /// Logic to determine if the queue should proceed on the next tile
    /// </summary>
    /// <param name="element">The element the queue is attempting to move too</param>
    /// <returns>False (Stop) / True (Continue)</returns>
    public bool CheckContinuePolling(GridElement element)
    {
        if (TileOutputs[0] != null && element.node.LineIds[0] == LineIds[0])
            return false;

        if (TileOutputs[0] == null)
        {
            if (Sprite.sprite != GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source))
            {
                Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source);
            }
        }
        return true;
    }

    /// <summary>
    /// Checks if the grid is starting point that the current element is starting from - used to Z-axis lines where they need to overlap onto the original element
    /// </summary>
    /// <param name="element">The element that is being checked</param>
    /// <returns>True if the input element collides with itself / False if no collision occurs</returns>
    public bool CheckSelfCollision(GridElement element)
    {
        if (element.node.LineIds[0] == LineIds[0])
            return true;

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
    /// Resets the element back to its source state
    /// </summary>
    public void ResetElement()
    {
        //Remove the input line id
        Puzzle.Instance.RemoveCompletedPoint(LineIds[0]);
        Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source);
        TileInputs[0] = null;
        TileOutputs[0] = null;
        GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source);
    }
    /// <summary>
    /// Reset all inputs back into the start element
    /// </summary>
    /// <param name="element">The element we are reseting backwards into</param>
    public void BacktrackElement(GridElement element)
    {
        //Clear the current input and remove from the completed progression
        ResetElement();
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
    /// Action to perform when GridElement is entered
    /// </summary>
    /// <param name="element">The element the player has entered</param>
    public void EnterElement(GridElement element)
    {
        Debug.Log("Entered!");
        LineIds[0] = element.node.LineIds[0];
        TileInputs[0] = element;
        UpdateProgressGraphic();
    }

    /// <summary>
    /// Action to perform when GridElement is exited
    /// </summary>
    /// <param name="element">The element that is being exited</param>
    /// <param name="lastElement">The last element that the player was on</param>
    public void ExitElement(GridElement element, GridElement lastElement)
    {
        TileOutputs[0] = element;
        Puzzle.Instance.AddStartPoint();
        UpdateGraphic();
    }

    /// <summary>
    /// Loads the current visual in the case the element needs a visual change
    /// </summary>
    public void UpdateGraphic()
    {
        Sprite.sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source);

        if (TileOutputs[0] == null)
            return;

        var sprite = new Sprite();
        var tilePosition = GetTilePosition(GridPosition, TileOutputs[0].node.GridPosition);

        if (tilePosition == TilePosition.Right)
        {
            sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.StartRight);
        }
        else if (tilePosition == TilePosition.Below)
        {
            sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.StartDown);
        }
        else if (tilePosition == TilePosition.Above)
        {
            sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.StartUp);
        }
        else if (tilePosition == TilePosition.Left)
        {
            sprite = GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.StartLeft);
        }

        GridEffects.Instance.SpawnTileEffect(sprite,SpritePos,Sprite);
    }
    /// <summary>
    /// Updates the progression graphic for the element
    /// </summary>
    public void UpdateProgressGraphic()
    {
        GridSprites.Instance.GetSprite(SpriteId, SpriteDefinitions.SpriteTypes.Source);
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
        TileInputs = new List<GridElement>();
        TileInputs.Add(element);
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
        TileInputs[0] = null;
    }
    /// <summary>
    /// Clears this elements output
    /// </summary>
    /// <param name="element">
    /// The element that requests for the output to be cleared
    /// </param>
    public void ClearOutput(GridElement element)
    {
        TileOutputs[0] = null;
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

    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left
    }
}
