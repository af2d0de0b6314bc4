/*
 * Picks a solution line the player has not finished and turns its grid coordinates into
 * GridElements, either to draw as a hint or to return for a tutorial. LinkVenderToPuzzle must run
 * first, since every other method reads the two static fields it sets. A line is finished when
 * each of its tiles, walked in order, holds that line; the first unfilled tile ends the walk. Of
 * the unfinished lines, the longest is chosen.
 */
using System;
using System.Collections.Generic;

public static class HintVendor
{
    /// <summary>
    /// Shared by all callers; each link call replaces both.
    /// </summary>
    private static PuzzleData puzzlePlan;
    private static GridElement[] grid;

    public static void LinkVenderToPuzzle(PuzzleData plan, GridElement[] puzzle)
    {
        puzzlePlan = plan;
        grid = puzzle;
    }

    /// <summary>
    /// The whole path is built before the eligibility check; if it is refused there is no penalty,
    /// no drawing and no achievement progress.
    /// </summary>
    public static void ShowHint()
    {
        var coordinateHint = SelectHintPath();
        var gridHint = new List<GridElement>();

        for (int i = 0; i < coordinateHint.Count; i++)
        {
            gridHint.Add(grid[TranslateIndex(coordinateHint[i], puzzlePlan.gridSize.y)]);
        }

        if (!Puzzle.Instance.CheckHintEligability(gridHint.Count))
        {
            return;
        }

        Puzzle.Instance.EnforceTimePenalty();
        GridInput.Instance.DrawHintPath(gridHint);
        AchievementTriggers.ProgressHintsUsed();
    }

    public static List<GridElement> GetTutorialLine()
    {
        var coordinateHint = SelectHintPath();
        var gridHint = new List<GridElement>();

        for (int i = 0; i < coordinateHint.Count; i++)
        {
            gridHint.Add(grid[TranslateIndex(coordinateHint[i], puzzlePlan.gridSize.y)]);
        }

        return gridHint;
    }

    /// <summary>
    /// Throws through FindLongestPath when every line is already finished.
    /// </summary>
    static List<IntVector2> SelectHintPath()
    {
        var pathOptions = FindValidHintPaths();

        return FindLongestPath(pathOptions); //utilise this to always gain the longest hint available
    }

    static List<List<IntVector2>> FindValidHintPaths()
    {
        var hintPaths = new List<List<IntVector2>>();

        for (int i = 0; i < puzzlePlan.lineData.Count; i++)
        {
            int correctPieces = 0;

            // Counts only the leading run of correct tiles, so a correct tile after a gap does not
            // count.
            for (int j = 0; j < puzzlePlan.lineData[i].Count; j++)
            {
                int nextTileIndex = TranslateIndex(puzzlePlan.lineData[i][j], puzzlePlan.gridSize.y);

                if (TileCorrectlyFilled(nextTileIndex, i))
                {
                    correctPieces++;
                }
                else
                {
                    break;
                }
            }

            // Skips finished lines; an empty line gives 0 >= 0 and is skipped too.
            if (correctPieces >= puzzlePlan.lineData[i].Count) continue;

            hintPaths.Add(puzzlePlan.lineData[i]);
        }

        return hintPaths;
    }

    static bool TileCorrectlyFilled(int linePoint, int lineId)
    {
        // End tiles are judged by their inputs: valid when any non-null input's node carries the
        // line id.
        if (grid[linePoint].node.GetType() == typeof(GridEndElement) || grid[linePoint].node.GetType() == typeof(GridMultiEndElement))
        {
            var tileValid = false;

            for (int i = 0; i < grid[linePoint].node.TileInputs.Count; i++)
            {
                if (grid[linePoint].node.TileInputs[i] != null)
                {
                    tileValid = tileValid || grid[linePoint].node.TileInputs[i].node.LineIds.Contains(lineId);
                }
            }
            return tileValid;
        }

        // Other tiles must carry the line id, and an empty element must also have a first input.
        return grid[linePoint].node.LineIds.Contains(lineId) && (grid[linePoint].node.GetType() != typeof(GridEmptyElement) || grid[linePoint].node.TileInputs[0] != null);
    }

    /// <summary>
    /// Returns the line with the fewest points, keeping the earliest on ties; an empty list throws
    /// on paths[0].
    /// </summary>
    static List<IntVector2> FindShortestPath(List<List<IntVector2>> paths)
    {
        var smallestPath = paths[0];

        for (int i = 1; i < paths.Count; i++)
        {
            if (paths[i].Count < smallestPath.Count)
            {
                smallestPath = paths[i];
            }
        }

        return smallestPath;
    }

    static List<IntVector2> FindLongestPath(List<List<IntVector2>> paths)
    {
        if (paths.Count == 0)
        {
            throw new Exception("Hint Not Found Exception - No valid Hint paths found");
        }
        var longestPath = paths[0];


        // Strict > keeps the earliest line when two are equally long.
        for (int i = 1; i < paths.Count; i++)
        {
            if (paths[i].Count > longestPath.Count)
            {
                longestPath = paths[i];
            }
        }

        return longestPath;
    }

    /// <summary>
    /// Row-major index with gridHeight as row length: (x 2, y 3) with height 5 gives 3 * 5 + 2 =
    /// 17.
    /// </summary>
    static int TranslateIndex(IntVector2 coord, int gridHeight)
    {
        return coord.y * gridHeight + coord.x;
    }
}
