using System.Collections.Generic;
using UnityEngine;

public class GridHorizontalBridge : IGridElement
{
    private bool horizontalInput;
    private GridElement leftTile;
    private GridElement rightTile;
    private GridElement aboveTile;
    private GridElement bottomTile;

    #region interface implementation
    public SpriteRenderer Sprite { get; set; }
    public Transform SpritePos { get; set; }
    public IntVector2 GridPosition { get; set; }
    public List<GridElement> TileInputs { get; set; }
    public List<GridElement> TileOutputs { get; set; }
    public List<int> LineIds { get; set; }

    /// <summary>
    /// Default: Normal, but can be overwritten for a different background in grid.cs
    /// </summary>
    public string BackgroundIdentifier { get; set; }
    public int SpriteId { get; set; }

    /// <summary>
    /// Initialize any essential values for this element here (lists, etc.)
    /// </summary>
    public void Init()
    {
        TileInputs = new List<GridElement> { null };
        TileOutputs = new List<GridElement> { null };
        LineIds = new List<int> { -1 };
        BackgroundIdentifier = "Normal";

        this.horizontalInput = true;

        // for extra calculation for valid input in CheckValidInput()
        if (this.horizontalInput)
        {
            this.leftTile = Grid.Get(this.GridPosition.x - 1, this.GridPosition.y);
            this.rightTile = Grid.Get(this.GridPosition.x + 1, this.GridPosition.y);
        }
        else if (!this.horizontalInput)
        {
            this.aboveTile = Grid.Get(this.GridPosition.x, this.GridPosition.y - 1);
            this.bottomTile = Grid.Get(this.GridPosition.x, this.GridPosition.y + 1);
        }
    }

    public bool AllowAlphaFade()
    {
        return false;
    }

    public bool VerifyPointCompletion()
    {
        return true;
    }

    /// <summary>
    /// Called when the left tiles are checked.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public bool LeftTileLogic(GridElement element)
    {
        if (element != this.rightTile && element != this.leftTile)
        {
            return true;
        }

        return false;
    }

    public void SetHorizontal(bool check)
    {
        if (check)
        {
            this.horizontalInput = true;
        }
    }

    /// <summary>
    /// Check for grid tile reset when this element is the starting point of the puzzle.
    /// </summary>
    /// <param name="element">comparison</param>
    /// <returns>true; reset tiles ; false: don't</returns>
    public bool CheckSourcePointReset(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Check if the tile is a valid input for the current input line.
    /// </summary>
    /// <param name="element">comparison</param>
    /// <returns>valid input</returns>
    public bool CheckValidInput(GridElement element)
    {
        if (this.horizontalInput == true)
        {
            if (Grid.GridSize.x > this.GridPosition.x + 1)
            {
                var right = Grid.Get(this.GridPosition.x + 1, this.GridPosition.y);
                if (right.node.GetTileOutput(element) != null && this.TileInputs[0] != null)
                {
                    return false;
                }
            }
            if (GridPosition.x - 1 >= 0)
            {
                var left = Grid.Get(this.GridPosition.x - 1, this.GridPosition.y);
                if (left.node.GetTileOutput(element) != null && this.TileInputs[0] != null)
                {
                    return false;
                }
            }
        }
        else if (this.horizontalInput == false)
        {
            if (Grid.GridSize.y > this.GridPosition.y + 1)
            {
                var above = Grid.Get(this.GridPosition.x, this.GridPosition.y + 1);
                if (above.node.GetTileOutput(element) != null && this.TileInputs[0] != null)
                {
                    return false;
                }
            }
            if (GridPosition.y - 1 >= 0)
            {
                var bottom = Grid.Get(this.GridPosition.x, this.GridPosition.y - 1);
                if (bottom.node.GetTileOutput(element) != null && this.TileInputs[0] != null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public bool ContinueMoveCompletion()
    {
        return true;
    }

    /// <summary>
    /// Check condition for comparison of grid tiles in input logic.
    /// </summary>
    /// <param name="element">comparison tile</param>
    /// <returns>break check on return true;</returns>
    public bool CheckContinuePolling(GridElement element)
    {
        if (this.horizontalInput)
        {
            if (element == this.rightTile || element == this.leftTile)
            {
                return false;
            }
        }
        else if (this.horizontalInput == false)
        {
            if (element == this.aboveTile || element == this.bottomTile)
            {
                return false;
            }
        }

        return true;
    }

    public bool CheckSelfCollision(GridElement element)
    {
        return (TileInputs[0] != null && TileOutputs[0] != null && element.node.GetCurrentLineID() == this.LineIds[0]);
    }

    public bool CheckOtherCollision(GridElement element)
    {
        return (TileInputs[0] != null && element.node.GetCurrentLineID() != this.LineIds[0]);
    }

    /// <summary>
    /// Reset current element in and output and other changes to default.
    /// </summary>
    public void ResetElement()
    {
        this.TileInputs[0] = null;
        this.TileOutputs[0] = null;
    }

    /// <summary>
    /// Reset any input and output from this element and is called on Grid.cs backtrack().
    /// </summary>
    /// <param name="element">comparison</param>
    public void BacktrackElement(GridElement element)
    {
        this.ResetElement();
    }

    /// <summary>
    /// Defines if the tile should still backtrack or not. (called on all grid tiles on input)
    /// </summary>
    /// <returns>true: continue, false: don't</returns>
    public bool CheckBacktrackContinuation()
    {
        if (this.TileInputs[0] == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called on grid tile when following a path.
    /// </summary>
    /// <param name="element"></param>
    public void EnterElement(GridElement element)
    {
        LineIds[0] = element.node.GetCurrentLineID();
        TileInputs[0] = element;

        // Always call after resetting input or assigning output!
        // as this will detect the proper sprite to be displayed depending on the input.
        this.UpdateProgressGraphic();
    }

    /// <summary>
    /// This is called when the tile has been left (so after EnterElement).
    /// </summary>
    /// <param name="element"></param>
    public void ExitElement(GridElement element, GridElement lastElement)
    {
        this.TileOutputs[0] = element;
        element.node.SetInput(lastElement);
        this.UpdateGraphic();
    }

    public void UpdateGraphic()
    {
        return;
    }

    public void UpdateProgressGraphic()
    {
        return;
    }

    /// <summary>
    /// Get the input for the current element
    /// </summary>
    /// <param name="element">not being used here.</param>
    /// <returns>input</returns>
    public GridElement GetTileInput(GridElement element)
    {
        return this.TileInputs[0];
    }

    /// <summary>
    /// Get the output for the current element
    /// </summary>
    /// <param name="element">not being used here.</param>
    /// <returns>output</returns>
    public GridElement GetTileOutput(GridElement element)
    {
        return this.TileOutputs[0];
    }

    /// <summary>
    /// Set current element input.
    /// </summary>
    /// <param name="element">new input</param>
    public void SetInput(GridElement element)
    {
        TileInputs = new List<GridElement>();
        this.TileInputs.Add(element);
    }

    /// <summary>
    /// Clear the input and output on current element node and end node.
    /// </summary>
    /// <param name="element">not being used here</param>
    public void ClearInputOutput(GridElement element)
    {
        this.TileInputs[0].node.ClearOutput(null);
    }

    /// <summary>
    /// Clear the current input
    /// </summary>
    public void ClearInput()
    {
        this.TileInputs[0] = null;
    }

    /// <summary>
    /// Clear the current output
    /// </summary>
    /// <param name="element">not being used</param>
    public void ClearOutput(GridElement element)
    {
        this.TileOutputs[0] = null;
    }

    /// <summary>
    /// Get the line id for the current logic.
    /// </summary>
    /// <returns>current line id</returns>
    public int GetCurrentLineID()
    {
        return this.LineIds[0];
    }

    #endregion
}
