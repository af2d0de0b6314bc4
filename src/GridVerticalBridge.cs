using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traversable element for grid that acts like a bridge for two lines that cross at this point
/// </summary>
public class GridVerticalBridge : IGridElement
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
    /// The line ids of the input lines to this element
    /// </summary>
    public List<int> LineIds { get; set; }

    /// <summary>
    /// The type of background for this grid element - used incase of backgrounds with different techniques
    /// </summary>
    public string BackgroundIdentifier { get; set; }

    /// <summary>
    /// The sprite used for this element in the current puzzle context
    /// </summary>
    public int SpriteId { get; set; }
    #endregion Variables

    private bool horizontalInput;
    private GridElement leftTile;
    private GridElement rightTile;
    private GridElement aboveTile;
    private GridElement bottomTile;

    /// <summary>
    /// Completes all required class initializations and starts any internal timers/events
    /// </summary>
    public void Init()
    {
        //Set up the inputs and outputs lists and ends
        TileInputs = new List<GridElement>() { null };
        TileOutputs = new List<GridElement>() { null};
        LineIds = new List<int>() { -1 };

        //set the background ID
        BackgroundIdentifier = "Normal";

        horizontalInput = false;

        if (horizontalInput == true)
        {
            leftTile = Grid.Get(GridPosition.x - 1, GridPosition.y);
            rightTile = Grid.Get(GridPosition.x + 1, GridPosition.y);
        }
        else
        {
            aboveTile = Grid.Get(GridPosition.x, GridPosition.y - 1);
            bottomTile = Grid.Get(GridPosition.x, GridPosition.y + 1);
        }
    }
    /// <summary>
    /// Logic to determine if the player has left this tile
    /// </summary>
    /// <param name="element">The element that the player is now traversing to</param>
    /// <returns>True if the player has left the element</returns>
    public bool LeftTileLogic(GridElement element)
    {
        if (element != aboveTile && element != bottomTile)
            return true;

        return false;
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
    /// Logic used when verifing that the point has been completed.  Usually when the completion is built up by multiple lines
    /// </summary>
    /// <returns>True if the point has been completed</returns>
    public bool VerifyPointCompletion()
    {
        return true;
    }

    /// <summary>
    /// Sets the carrossel alignment between horizontal and vertical for the grid bridge
    /// </summary>
    /// <param name="check">True if the grid carrossel will change etween horizontal and vertical / False stays as just horizontal</param>
    public void SetHorizontal(bool check)
    {
        if (check)
            horizontalInput = true;
        else return;
    }
    /// <summary>
    /// Logic to determine if the pencil is allowed to be broken
    /// </summary>
    /// <param name="element">The element the pencil is currently on</param>
    /// <returns>True if the point is not locked / False when it is locked</returns>
    public bool CheckSourcePointReset(GridElement element)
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
        if (horizontalInput == true)
        {
            if (Grid.GridSize.x > (float)(GridPosition.x + 1))
            {
                if (Grid.Get(GridPosition.x + 1, GridPosition.y).node.TileOutputs[0] != (GridElement)null && TileInputs[0] != (GridElement)null)
                    return false;
            }

            if (GridPosition.x - 1 >= 0)
            {
                if (Grid.Get(GridPosition.x - 1, GridPosition.y).node.TileOutputs[0] != (GridElement)null && TileInputs[0] != (GridElement)null)
                    return false;
            }
        }

        else if (horizontalInput == false)
        {
            if (Grid.GridSize.y > (float)(GridPosition.y + 1))
            {
                if ((Object)Grid.Get(GridPosition.x, GridPosition.y + 1).node.GetTileOutput(element) != null && TileInputs[0] != (GridElement)null)
                    return false;
            }

            if (GridPosition.y - 1 >= 0)
            {
                if ((Object)Grid.Get(GridPosition.x, GridPosition.y - 1).node.GetTileOutput(element) != null && TileInputs[0] != (GridElement)null)
                    return false;
            }
        }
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
        //Should not proceed on this current bridge input for a horizontal end
        if(horizontalInput == true)
        {
            if (element == rightTile || element == leftTile)
                return false;
        }

        //Should not proceed on this current bridge input for a vertical end
        else if(horizontalInput == false)
        {
            if (element == aboveTile || element == bottomTile)
                return false;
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
        bool returnCollision = TileInputs[0] != (GridElement)null && TileOutputs[0] != (GridElement)null && element.node.GetCurrentLineID() == LineIds[0];
        return returnCollision;
    }
    /// <summary>
    /// Checks if the starting node that loads the progression visual - used for cases when two lines attempt to initialise on the same grid element
    /// </summary>
    /// <param name="element">The element that is being checked</param>
    /// <returns>True if the tile contains progression already / False if no progression occurs</returns>
    public bool CheckOtherCollision(GridElement element)
    {
        bool returnCollision = TileInputs[0] != (GridElement)null && element.node.GetCurrentLineID() != LineIds[0];
        return returnCollision;
    }

    /// <summary>
    /// Clears the input and output of the element
    /// </summary>
    public void ResetElement()
    {
        TileInputs[0] = (GridElement)null;
        TileOutputs[0] = (GridElement)null;
    }
    /// <summary>
    /// Reset all inputs back into the start element
    /// </summary>
    /// <param name="element">The element we are reseting backwards into</param>
    public void BacktrackElement(GridElement element)
    {
        ResetElement();
    }
    /// <summary>
    /// Should only be fired once if we need to continue backtracking
    /// </summary>
    /// <returns>If this is part of the queue (Multi elements should return false, as single)</returns>
    public bool CheckBacktrackContinuation()
    {
        if (TileInputs[0] == (GridElement)null)
            return false;

        return true;
    }

    /// <summary>
    /// Action yo perform when GridElement is entered
    /// </summary>
    /// <param name="element">The element the player has entered</param>
    public void EnterElement(GridElement element)
    {
        //Set up input element

        LineIds[0] = element.node.GetCurrentLineID();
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
        element.node.SetInput(lastElement);
        UpdateGraphic();

    }
    /// <summary>
    /// Loads the current visual in the case the element needs a visual change
    /// </summary>
    public void UpdateGraphic()
    {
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
        //Set up input from passed element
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
        TileInputs[0] = (GridElement)null;
    }

    /// <summary>
    /// Clears this elements output
    /// </summary>
    /// <param name="element">
    /// The element that requests for the output to be cleared
    /// </param>
    public void ClearOutput(GridElement element)
    {
        TileOutputs[0] = (GridElement)null;
    }

    /// <summary>
    /// Gets the current line id for this element
    /// </summary>
    /// <returns>The updated line id</returns>
    public int GetCurrentLineID()
    {
        return LineIds[0];
    }
}
