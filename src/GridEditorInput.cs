/*
 * Turns each left click into an edit. A ray from the main camera finds the clicked cell's
 * EditorGridSquare, and inputIndex decides the action. Most modes run once and then fall back to
 * 0. Path and bridge modes stay active across clicks, and path mode ends when the current line's
 * end is clicked.
 */
using UnityEngine;

public class GridEditorInput : MonoBehaviour
{
    private Ray _ray;
    private RaycastHit _hit;
    public EditorGridInfo gridInfo;
    public GridEditorUI gridEditorUI;

    //0 == None, 1 == Start, 2 == End, 3 == Path, 4 == Collection Point, 5 == Bridge Path
    public int inputIndex = 0;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Only objects with colliders can be hit; a click that hits nothing does nothing.
            if (Physics.Raycast(_ray, out _hit))
            {
                var info = _hit.transform.GetComponent<EditorGridSquare>();

                switch (inputIndex)
                {
                    case 1:
                        //Check if the chosen square is occupied
                        if (gridInfo.CheckOccupiedSpot(info) == -99)
                        {
                            gridInfo.AddStartPoint(info);
                        }

                        inputIndex = 0;

                        break;

                    case 2:
                        //Add point to the solution end
                        //Check if the chosen square is occupied
                        if (gridInfo.CheckOccupiedPath(info) == -99 && info && gridInfo.Lines[gridInfo.globalIndex].startPoint != info)
                        {
                            gridInfo.AddEndPoint(info);
                        }

                        // Clean the collection points, after a line requires to be deleted for multiend lines
                        if (gridInfo.CheckIfMultiEnd())
                        {
                            gridInfo.CleanEndPoints();
                        }

                        inputIndex = 0;

                        break;

                    case 3:
                        //only if input index of 3
                        //Add the solution path
                        if (info.isStart && (info.lineId == gridInfo.globalIndex))
                        {
                            Debug.Log("Hit the start");
                        }

                        else if (info.isEnd && (info.lineId == gridInfo.globalIndex || info.secondaryLineId == gridInfo.globalIndex))
                        {
                            Debug.Log("Hit the end");
                            inputIndex = 0;
                        }

                        else
                        {
                            gridInfo.AddSolutionPath(info, false);
                        }

                        break;

                    case 4:
                        //Check if the chosen square is occupied & the right colour
                        if (gridInfo.CheckOccupiedSpot(info) == gridInfo.globalIndex && !gridInfo.CheckCriticalPoint(info) && !gridInfo.CheckIfMultiEnd())
                        {
                            gridInfo.AddCollectionPoint(info);
                        }

                        inputIndex = 0;

                        break;
                    case 5:
                        // Bridges go only on squares that no line owns.
                        if (info.lineId == -99)
                        {
                            gridInfo.AddBridgPoint(info);
                        }
                        break;
                    // Clears the current line's path in a single click.
                    case 6:
                        gridInfo.ClearSolutionPath();
                        inputIndex = 0;
                        break;
                    case 100:
                        // Clicking any owned square makes its line current, then shows the line
                        // tools.
                        if (gridInfo.CheckOccupiedSpot(info) != -99)
                        {
                            gridInfo.globalIndex = info.lineId;
                            gridInfo.UpdateBackground();
                            gridEditorUI.OpenLineAddPanel();
                            gridInfo.SetSolutionHelpers(false);
                        }
                        inputIndex = 0;
                        break;
                }
            }
        }
    }
}
