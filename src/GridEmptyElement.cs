using System.Collections.Generic;
using UnityEngine;

public class GridEmptyElement : IGridElement
{
    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left,
    }

    #region interface implementation
    public SpriteRenderer Sprite { get; set; }
    public Transform SpritePos { get; set; }
    public IntVector2 GridPosition { get; set; }
    public List<GridElement> TileInputs { get; set; }
    public List<GridElement> TileOutputs { get; set; }

    /// <summary>
    /// Default: Normal, but can be overwritten for a different background in grid.cs
    /// </summary>
    public string BackgroundIdentifier { get; set; }
    public int SpriteId { get; set; }
    public bool CompletedElement { get; set; }
    public List<int> LineIds { get; set; }

    /// <summary>
    /// Collider cache the collider component.
    /// </summary>
    public BoxCollider Collider { get; set; }

    /// <summary>
    /// Initialize any essential values for this element here (lists, etc.)
    /// </summary>
    public void Init()
    {
        TileInputs = new List<GridElement> { null};
        TileOutputs = new List<GridElement> { null };
        LineIds = new List<int> { -1 };
        BackgroundIdentifier = "Normal";
    }

    public bool VerifyPointCompletion()
    {
        return true;
    }

    public bool LeftTileLogic(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Check for grid tile reset when this element is the starting point of the puzzle.
    /// </summary>
    /// <param name="element">comparison</param>
    /// <returns>true; reset tiles ; false: don't</returns>
    public bool CheckSourcePointReset(GridElement element)
    {
        return true;
    }

    public bool AllowAlphaFade()
    {
        return true;
    }

    /// <summary>
    /// Check if the tile is a valid input for the current input line.
    /// </summary>
    /// <param name="element">comparison</param>
    /// <returns>valid input</returns>
    public bool CheckValidInput(GridElement element)
    {
        GridElement adj = null;

        if (Grid.GridSize.x > this.GridPosition.x + 1)
        {
            adj = Grid.Get(GridPosition.x + 1, this.GridPosition.y);
            if (adj.node.GetType() == typeof(GridBridgeElement))
                return false;
            if (adj.node.GetTileOutput(null) != null && this.TileInputs[0] != null)
                return false;
        }
        if (GridPosition.x - 1 >= 0)
        {
            adj = Grid.Get(this.GridPosition.x - 1, this.GridPosition.y);
            if (adj.node.GetType() == typeof(GridBridgeElement))
                return false;
            if (adj.node.GetTileOutput(null) != null && this.TileInputs[0] != null)
                return false;
        }
        if (Grid.GridSize.y > this.GridPosition.y + 1)
        {
            adj = Grid.Get(this.GridPosition.x, this.GridPosition.y + 1);
            if (adj.node.GetType() == typeof(GridBridgeElement))
                return false;
            if (adj.node.GetTileOutput(null) != null && this.TileInputs[0] != null)
                return false;
        }
        if (GridPosition.y - 1 >= 0)
        {
            adj = Grid.Get(this.GridPosition.x, this.GridPosition.y - 1);
            if (adj.node.GetType() == typeof(GridBridgeElement))
                return false;
            if (adj.node.GetTileOutput(null) != null && this.TileInputs[0] != null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Check Tile completion on input (defines if the tile logic should still be following a path or
    /// if it is completed already).
    /// </summary>
    /// <returns>used for Tile logic loop</returns>
    public bool ContinueMoveCompletion()
    {
        if (TileInputs[0] == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Check condition for comparison of grid tiles in input logic.
    /// </summary>
    /// <param name="element">comparison tile</param>
    /// <returns>break check on return true;</returns>
    public bool CheckContinuePolling(GridElement element)
    {            
        if (TileInputs[0] != null && this.LineIds[0] == GridInput.Instance.activeLineId)
        {
            GridInput.Instance.delayRestart = false;
        }
        return false;
    }

    /// <summary>
    /// Check for restart condition on tile grid.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public bool CheckSelfCollision(GridElement element)
    {
        return (TileInputs[0] != null && TileOutputs[0] != null && element.node.GetCurrentLineID() == this.LineIds[0]);      
    }

    /// <summary>
    /// Check for restart condition on grid tiles.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public bool CheckOtherCollision(GridElement element)
    {
        return (TileInputs[0] != null && element.node.GetCurrentLineID() != this.LineIds[0]);
    }

    /// <summary>
    /// Reset current element in and output and other changes to default.
    /// </summary>
    public void ResetElement()
    {
        TileInputs[0] = null;
        TileOutputs[0] = null;
        this.Sprite.sprite = null;
        this.CompletedElement = false;

        // Set to old size - to prevent odd looking art.
        this.Collider.size = new Vector3(0.5f, 0.5f, 0.5f);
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
        this.SpriteId = GridInput.Instance.activeSpriteId;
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
        this.CompletedElement = true;
        this.UpdateGraphic();

        // Reset collider size - to prevent other elements to overlap.
        this.Collider.size = new Vector3(0.35f, 0.35f, 0.35f);
    }

    /// <summary>
    /// Update the grid tile graphic at any time. (not stand gridsprites)
    /// </summary>
    public void UpdateGraphic()
    {
        if (TileInputs[0] == null || TileOutputs[0] == null)
        {
            return;
        }

        Sprite sprite = new Sprite();

        var input = GetTilePosition(this.GridPosition, this.TileInputs[0].node.GridPosition);
        var output = GetTilePosition(this.GridPosition, this.TileOutputs[0].node.GridPosition);

        if ((input == TilePosition.Left && output == TilePosition.Right) ||
            (input == TilePosition.Right && output == TilePosition.Left))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId,SpriteDefinitions.SpriteTypes.Horizontal);
        }
        else if ((input == TilePosition.Above && output == TilePosition.Below) ||
                (input == TilePosition.Below && output == TilePosition.Above))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.Vertical);
        }
        else if ((input == TilePosition.Right && output == TilePosition.Below) ||
            (input == TilePosition.Below && output == TilePosition.Right))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.BottomRight);
        }
        else if ((input == TilePosition.Left && output == TilePosition.Below) ||
            (input == TilePosition.Below && output == TilePosition.Left))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.BottomLeft);
        }
        else if ((input == TilePosition.Left && output == TilePosition.Above) ||
            (input == TilePosition.Above && output == TilePosition.Left))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.TopLeft);
        }
        else if ((input == TilePosition.Right && output == TilePosition.Above) ||
            (input == TilePosition.Above && output == TilePosition.Right))
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.TopRight);
        }

        // Instatiate particle effect with the grid tiles' sprite.
        GridEffects.Instance.SpawnTileEffect(sprite, this.SpritePos, this.Sprite,this);
    }

    /// <summary>
    /// Updates the progress graphic on the tile.
    /// </summary>
    public void UpdateProgressGraphic()
    {
        if (this.TileInputs.Count > 0 && this.TileOutputs.Count > 0)
        {
            var input = GetTilePosition(this.GridPosition, this.TileInputs[0].node.GridPosition);
            
            switch (input)
            {
                case TilePosition.Above:
                    this.Sprite.sprite = GridSprites.Instance.GetSprite(this.SpriteId,SpriteDefinitions.SpriteTypes.ProgressAbove);
                    break;
                case TilePosition.Below:
                    this.Sprite.sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.ProgressBelow);
                    break;
                case TilePosition.Right:
                    this.Sprite.sprite =  GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.ProgressLeft);
                    break;
                case TilePosition.Left:
                    this.Sprite.sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.ProgressRight);
                    break;
            }
        }

        // Set grid tile collider to a bigger size from now on - intended for isometric view.
        this.Collider.size = new Vector3(0.5f, 0.5f, 0.5f);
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

    /// <summary>
    /// Get the position for the current tile.
    /// </summary>
    /// <param name="currentTile">tile to compare</param>
    /// <param name="comparisonTile">the current tile</param>
    /// <returns></returns>
    public static TilePosition GetTilePosition(IntVector2 currentTile, IntVector2 comparisonTile)
    {
        var tilePosition = TilePosition.Above;
        if (currentTile.x == comparisonTile.x && currentTile.y > comparisonTile.y)
        {
            tilePosition = TilePosition.Above;
        }
        else if (currentTile.x == comparisonTile.x && currentTile.y < comparisonTile.y)
        {
            tilePosition = TilePosition.Below;
        }
        else if (currentTile.y == comparisonTile.y && currentTile.x < comparisonTile.x)
        {
            tilePosition = TilePosition.Right;
        }
        else if (currentTile.y == comparisonTile.y && currentTile.x > comparisonTile.x)
        {
            tilePosition = TilePosition.Left;
        }

        return tilePosition;
    }

    #endregion
}
