using System.Collections.Generic;
using UnityEngine;

public class GridEndElement : IGridElement
{
    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left,
    }

    private bool _completed;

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
    public List<int> LineIds { get; set; }

    /// <summary>
    /// If the element needs other elements to be completed first.
    /// </summary>
    public List<GridElement> RequiredCompletedPoints { get; set; }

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

    /// <summary>
    /// Not being used speciffically
    /// </summary>
    /// <returns></returns>
    public bool VerifyPointCompletion()
    {
        return  true;
    }

    public bool LeftTileLogic(GridElement element)
    {
        if (element == this.GetTileInput(null))
        {
            GridInput.Instance.collectablePossible = true;
            return false;
        }
        else
        {
            GridInput.Instance.collectablePossible = false;
            return true;
        }
    }

    public bool AllowAlphaFade()
    {
        return false;
    }

    /// <summary>
    /// Check if the tile should be reset after backtrack.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public bool CheckSourcePointReset(GridElement element)
    {
        return true;
    }

    public bool CheckValidInput(GridElement element)
    {
        if (_completed == true)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    
    /// <summary>
    /// Define if the tile is still being followed for input (or if it ended).
    /// </summary>
    /// <returns></returns>
    public bool ContinueMoveCompletion()
    {
        if (TileInputs[0] == null)
        {
            return true;
        }

        return false;
    }

    public bool CheckContinuePolling(GridElement element)
    {
        if (this._completed)
        {
            return true;
        }
        else
        { 
            if (element.node.GetCurrentLineID() == this.LineIds[0] && TileInputs[0] == null)
            {
                if (this.ProceedQeueCompletion(this.GridPosition, element.node.GridPosition))
                {
                    if (this.RequiredCompletedPoints != null)
                    {
                        for (int i = 0; i < this.RequiredCompletedPoints.Count; i++)
                        {
                            if (!this.RequiredCompletedPoints[i].node.VerifyPointCompletion())
                            {
                                if (this.RequiredCompletedPoints[i] != element)
                                {
                                    GameControl.ShowFoodError();
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
    }

    private bool ProceedQeueCompletion(IntVector2 currentPos, IntVector2 previousPos)
    {
        if (((currentPos.x - 1 == previousPos.x) && currentPos.y == previousPos.y) ||
                ((currentPos.x + 1 == previousPos.x) && currentPos.y == previousPos.y) ||
                ((currentPos.y - 1 == previousPos.y) && currentPos.x == previousPos.x) ||
                ((currentPos.y + 1 == previousPos.y) && currentPos.x == previousPos.x))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool CheckSelfCollision(GridElement element)
    {
        return false;
    }

    public bool CheckOtherCollision(GridElement element)
    {
        return false;
    }

    /// <summary>
    /// Can be called anytime - used to reset this elements to initial state.
    /// </summary>
    public void ResetElement()
    {
        this.Sprite.sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.End);
        this.TileInputs[0] = null;
        this.TileOutputs[0] = null;

        GridSprites.Instance.GetSprite(this.SpriteId,SpriteDefinitions.SpriteTypes.End);
    }

    /// <summary>
    /// Called on Grid.cs Backtrack() for each tile.
    /// </summary>
    /// <param name="element"></param>
    public void BacktrackElement(GridElement element)
    {
        this.ResetElement();
        this._completed = false;
        Puzzle.Instance.PointDisconnected(element.node.GetCurrentLineID());
    }

    /// <summary>
    /// Called when a Tile gets its input reset - defines if the tiles should still backtrack.
    /// </summary>
    /// <returns></returns>
    public bool CheckBacktrackContinuation()
    {
        return true;
    }

    /// <summary>
    /// Get the current line id.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLineID()
    {
        return this.LineIds[0];
    }

    /// <summary>
    /// This is called when the element is entered for the input logic.
    /// </summary>
    /// <param name="element"></param>
    public void EnterElement(GridElement element)
    {
        if (!this._completed)
        {
            this.TileInputs[0] = element;
            this._completed = true;
            GridInput.Instance.ClearQue();
            Puzzle.Instance.CompletePath();
            Puzzle.Instance.CheckTurns();
            GridInput.Instance.SetCollectableFalse();
        }

        GridInput.Instance.CompleteEndPointAnimalMovement(Grid.Get(GridPosition));

        this.UpdateGraphic();
    }

    /// <summary>
    /// Called after element has been left.
    /// </summary>
    /// <param name="element"></param>
    public void ExitElement(GridElement element, GridElement lastElement)
    {
        
    }

    /// <summary>
    /// Update the grid tile graphic at any time. (not stand gridsprites)
    /// </summary>
    public void UpdateGraphic()
    {
        this.Sprite.sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.End);
        

        if (this.TileInputs[0] == null)
        {
            return;
        }

        Sprite sprite = new Sprite();
        
        var input = GetTilePosition(this.GridPosition, this.TileInputs[0].node.GridPosition);
        
        if (input == TilePosition.Right)
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.EndRight);
        }
        else if (input == TilePosition.Below)
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.EndDown);
        }
        else if (input == TilePosition.Above)
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.EndUp);
        }
        else if (input == TilePosition.Left)
        {
            sprite = GridSprites.Instance.GetSprite(this.SpriteId, SpriteDefinitions.SpriteTypes.EndLeft);
        }

        //Instatiate particle effect with the tile sprite and specific tile data.
        GridEffects.Instance.SpawnTileEffect(sprite, this.SpritePos, this.Sprite);
    }

    /// <summary>
    /// Updates the progress graphic on the tile.
    /// </summary>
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
