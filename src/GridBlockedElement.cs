/*
 * Tile behaviour for a blocked cell: it holds no line and reports no collisions or backtracking.
 * Most input, output and lifecycle hooks do nothing or return fixed answers. Only the graphic
 * update and the continue-polling check touch other objects, setting global sprite 0 and the
 * input's delayRestart flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridBlockedElement : IGridElement
{
	#region Properties
	public SpriteRenderer Sprite { get; set; }
	public Transform SpritePos { get; set; }
	public IntVector2 GridPosition { get; set; }
	public List<GridElement> TileInputs { get; set; }
	public List<GridElement> TileOutputs { get; set; }
	public List<int> LineIds { get; set; }
	public string BackgroundIdentifier { get; set; }
    public int SpriteId { get; set; }
	#endregion

	#region Public Functions
	/// <summary>
	/// Each list starts with one placeholder slot (a null element and line id -1), so index 0
	/// exists. The background is fixed to "Normal".
	/// </summary>
	public void Init()
	{
		TileInputs = new List<GridElement>();
		TileInputs.Add(null);
		TileOutputs = new List<GridElement>();
		TileOutputs.Add(null);
		LineIds = new List<int>();
		LineIds.Add(-1);
		BackgroundIdentifier = "Normal";
	}

    public bool AllowAlphaFade()
    {
        return false;
    }
	
	public bool LeftTileLogic(GridElement element)
	{
		return false;
	}
	
	public bool CheckSourcePointReset(GridElement element)
	{
		return true;
	}
	
	public bool CheckValidInput(GridElement element)
	{
		return true;
	}

    public bool ContinueMoveCompletion()
    {
        return false;
    }
	
	public bool CheckContinuePolling(GridElement element)
	{
        // Polling continues, with GridInput told to delay its restart.
        GridInput.Instance.delayRestart = true;
		return true;
	}
	
	public bool CheckSelfCollision(GridElement element)
	{
		return false;
	}
	
	public bool CheckOtherCollision(GridElement element)
	{
		return false;
	}
	
	public void ResetElement()
	{
	}
	
	public void BacktrackElement(GridElement element)
	{
	}

    public bool CheckBacktrackContinuation()
    {
        return false;
    }
	
	public void EnterElement(GridElement element)
	{
	}

	public void ExitElement(GridElement element, GridElement lastElement)
	{
	}
	
	public void UpdateGraphic()
	{
		Sprite.sprite = GridSprites.Instance.GetGlobalSprite(0);
	}
	
	public void UpdateProgressGraphic()
	{
	}
	
	public GridElement GetTileInput(GridElement element)
	{
		return null;
	}
	
	public GridElement GetTileOutput(GridElement element)
	{
		return null;
	}
	
	public void SetInput(GridElement element)
	{
	}
	
	public void ClearInputOutput(GridElement element)
	{
	}
	
	public void ClearInput()
	{
	}
	
	public void ClearOutput(GridElement element)
	{
	}

	public int GetCurrentLineID()
	{
		// -1 matches the placeholder line id set in Init, meaning no line.
		return -1;
	}
	
	public bool VerifyPointCompletion()
	{
		return true;
	}
	#endregion
}
