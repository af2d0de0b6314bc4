/*
 * Contract for one grid cell that lines are built through. Each element has a sprite, a grid
 * position, lists of linked input and output elements and the ids of the lines through it. It
 * answers the path queries that decide whether a line may enter, continue, reset, backtrack or
 * collide. Most queries take the neighbouring GridElement involved, and the link lists hold the
 * concrete GridElement type rather than this interface.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IGridElement {

	SpriteRenderer Sprite				{ get; set; }
	Transform SpritePos					{ get; set; }
	/// <summary>
	/// Cell coordinates as an IntVector2.
	/// </summary>
	IntVector2 GridPosition				{ get; set; }
    /// <summary>
    /// Elements linked into this one; TileOutputs holds the elements it links onward to.
    /// </summary>
    List<GridElement> TileInputs        { get; set; }
	List<GridElement> TileOutputs		{ get; set; }
	List<int> LineIds					{ get; set; }
	string BackgroundIdentifier			{ get; set; }
	int SpriteId						{ get; set; }
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init();

	/// <summary>
	/// Pre-emptively alter the state (scale, colour) or polling direction if the element is not able to just directly join at default
	/// </summary>
	/// <returns><c>true</c>, if we want to check for backtracking, <c>false</c> otherwise.</returns>
	/// <param name="element">Determine various states,if this would be an appropiate path to test, dependent on hte element</param>
	bool LeftTileLogic(GridElement element);
	
	/// <summary>
	/// E.g. an element may force a state change to input rather than normal output if we are trying to join to the element with a non-translating element
	/// </summary>
	/// <returns><c>true</c>, if source point reset was checked, <c>false</c> otherwise.</returns>
	/// <param name="element">Element.</param>
	bool CheckSourcePointReset(GridElement element);

	/// <summary>
	/// If this element is checked for backtrack completion due to there is an (input) child element that is valid
	/// </summary>
	/// <returns><c>true</c>, if valid input was given, <c>false</c> otherwise.</returns>
	/// <param name="element">Element.</param>
	bool CheckValidInput(GridElement element);

	// Continues the move completion - e.g. we are changing the element to become a data carrier for an obtacle that we we have aligned up
	bool ContinueMoveCompletion();

	/// <summary>
	/// Returns whether polling continues past the given element.
	/// </summary>
	bool CheckContinuePolling(GridElement element);
	
	// Check whether we hit an element of the same line - back track
	bool CheckSelfCollision(GridElement element);

	// Check whether we are hitting an element of a different line - so block polling past it
	bool CheckOtherCollision(GridElement element);

	// Here because we need to be able to know when to reset the element
	void ResetElement();
	/// <summary>
	/// Backtracks this element with respect to the given element; CheckBacktrackContinuation
	/// reports whether backtracking goes on.
	/// </summary>
	void BacktrackElement(GridElement element);
	bool CheckBacktrackContinuation();

	// Used to interat with other GridElement classes
	void EnterElement(GridElement element);
	/// <summary>
	/// Takes both the element being left toward and the last element visited.
	/// </summary>
	void ExitElement(GridElement element, GridElement lastElement);

	// Update the element graphic (scale, color, build path, etc)
	void UpdateGraphic();
	
	/// <summary>
	/// Like FillPath but shows a progress chart instead, for removing undo states in progress.
	/// </summary>
	void UpdateProgressGraphic();

	/// <summary>
	/// For a given element; sets/returns the input / output element
	/// </summary>
	/// <param name="element">Element.</param>
	GridElement GetTileInput(GridElement element);
	/// <summary>
	/// Counterpart of GetTileInput for the output side.
	/// </summary>
	GridElement GetTileOutput(GridElement element);
    void SetInput(GridElement element);
    void ClearInputOutput(GridElement element);
	void ClearInput();
	/// <summary>
	/// Clears the output for one element, while ClearInput clears with no argument.
	/// </summary>
	void ClearOutput(GridElement element);



	/// <summary>
	/// Returns whether this element counts as a completed point.
	/// </summary>
	bool VerifyPointCompletion();

	// Used by state machine to determine the tile output direction
	int GetCurrentLineID();

	// Should trigger a high intensity pulse, often desired for things like door elements
	// where we want to know some small key has been finished
	bool AllowAlphaFade();
}
