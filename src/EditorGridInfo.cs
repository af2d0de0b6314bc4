/*
 * Holds the editor's line model and applies each grid edit both to that model and to the squares'
 * sprites. Lines maps a line id (0–9) to a LineInfo, and globalIndex picks the line that the Add
 * and Clear methods act on. Ids move between AvailableIds and UsedIds as lines are created and
 * deleted. InitialiseGrid must run first so that every cell carries an EditorGridSquare.
 * PossibleSquares gates the next path step, and ExportLevel and BuildExistingGrid convert Lines to
 * and from PuzzleData, with -99 meaning "no line".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EditorGridInfo : MonoBehaviour
{
    public GridEditorControl editorControl;
    /// <summary>
    /// Current line id; it also indexes colors and spriteIdObjects, so it must stay within 0–9.
    /// </summary>
    public int globalIndex = 0;

	public Sprite blankSprite;
	public Sprite startSprite;
	public Sprite endSprite;
    public Sprite bridgeSprite;
	public Sprite collectionSprite;

	/// <summary>
	/// One tint per line id, indexed directly by the id, so the ten entries match the ten ids in
	/// AvailableIds.
	/// </summary>
	public Color32[] colors =
	{
        new Color32(255,102,102,190),
        new Color32(255,178,102,190),
        new Color32(255,255,102,190),
        new Color32(178,255,102,190),
        new Color32(102,255,178,190),
        new Color32(102,255,255,190),
        new Color32(102,178,102,190),
        new Color32(102,102,255,190),
        new Color32(178,102,255,190),
        new Color32(255,153,204,190)
    };

	public InputField[] spriteIdObjects;
	public SpriteRenderer[] solutionHelpers;
	/// <summary>
	/// Grid positions next to the current path head, rebuilt by PossibleSquares; AddSolutionPath
	/// accepts only squares listed here unless it is told to override.
	/// </summary>
	public List<IntVector2> possibleSquares;
	/// <summary>
	/// Free line ids, each keyed and valued by the id itself; AddLine takes ids from here and
	/// DeleteLine returns them.
	/// </summary>
	public Dictionary<int, int> AvailableIds = new Dictionary<int, int>
	{
		{0, 0},
		{1, 1},
		{2, 2},
		{3, 3},
		{4, 4},
		{5, 5},
		{6, 6},
		{7, 7},
		{8, 8},
		{9, 9}
	};
	public Dictionary<int,int> UsedIds = new Dictionary<int, int>();
    public Dictionary<int, LineInfo> Lines = new Dictionary<int, LineInfo>();

    /// <summary>
    /// Editor record of one line; it holds references to the grid's own squares, so resetting a
    /// square changes what this record points at on screen.
    /// </summary>
    public class LineInfo
	{
		public EditorGridSquare endpoint;
		public int lineId;
		public List<EditorGridSquare> solutionPath;
		public EditorGridSquare startPoint;
		public List<EditorGridSquare> collectionPoints;

		public LineInfo()
		{
			solutionPath = new List<EditorGridSquare>();
			collectionPoints = new List<EditorGridSquare>();
		}

		/// <summary>
		/// Flattens the line into positions ordered start, path squares, end, so a path of two
		/// squares yields four points; startPoint and endpoint must both be set, which ExportLevel
		/// checks before calling.
		/// </summary>
		public List<IntVector2> ConstructLine()
		{
			var result = new List<IntVector2>();
			result.Add(startPoint.gridPosition);

			foreach (EditorGridSquare editorGridSquare in solutionPath)
			{
				result.Add(editorGridSquare.gridPosition);
			}

			result.Add(endpoint.gridPosition);
			return result;
		}

		/// <summary>
		/// Builds one CollectionItem per collection square using the square's own lineId;
		/// ExportLevel replaces that id with the line's export index.
		/// </summary>
		public List<CollectionItem> GetCollectionPoints()
		{
			var result = new List<CollectionItem>();
			foreach (EditorGridSquare editorGridSquare in collectionPoints)
			{
				result.Add(new CollectionItem
				{
					id = editorGridSquare.lineId,
					position = editorGridSquare.gridPosition
				});
			}

			return result;
		}
	}

    /// <summary>
    /// Attaches an EditorGridSquare to every cell, row by row, and gives each one its (x, y)
    /// position; Grid.Get takes x first.
    /// </summary>
    public void InitialiseGrid()
	{
		for (var i = 0; i < Grid.GridSize.y; i++)
		{
			for (var j = 0; j < Grid.GridSize.x; j++)
			{
				var go = Grid.Get(j, i).gameObject;
				var info = go.AddComponent<EditorGridSquare>();
				info.Init(new IntVector2(j, i), this);
			}
		}
	}

    /// <summary>
    /// Claims the first id that the AvailableIds enumeration yields, makes it current, registers an
    /// empty LineInfo and tints the background; First throws once all ten ids are in use.
    /// </summary>
    public void AddLine()
	{
		var model = new LineInfo();

		var id = AvailableIds.First().Value;

		globalIndex = id;
		model.lineId = globalIndex;

		UsedIds.Add(id, id);

		AvailableIds.Remove(id);
		Lines.Add(id, model);

        UpdateBackground();
	}

	public void AddStartPoint(EditorGridSquare info)
	{
		// Moving the start invalidates the drawn path, so the path is cleared and the old start
		// square reset before the new start is placed.
		if (Lines[globalIndex].startPoint != null)
		{
			ClearSolutionPath();
			Lines[globalIndex].startPoint.ResetSquare();
			Lines[globalIndex].startPoint = null;
		}

		info.isStart = true;
		info.lineId = globalIndex;
		Lines[globalIndex].startPoint = info;
        Lines[globalIndex].startPoint.lineId = globalIndex;
        Lines[globalIndex].startPoint.isStart = true;
		info.sprite.sprite = startSprite;
        Lines[globalIndex].startPoint.sprite.color = colors[globalIndex];
    }

    public void AddEndPoint(EditorGridSquare info)
	{
        // As with the start, replacing the endpoint clears the path and resets the old end square.
        if (Lines[globalIndex].endpoint != null)
        {
            ClearSolutionPath();
            Lines[globalIndex].endpoint.ResetSquare();
            Lines[globalIndex].endpoint = null;
        }

        info.isEnd = true;
		info.lineId = globalIndex;
        Lines[globalIndex].endpoint = info;
        Lines[globalIndex].endpoint.lineId = globalIndex;
        Lines[globalIndex].endpoint.isEnd = true;
		info.sprite.sprite = endSprite;
        Lines[globalIndex].endpoint.sprite.color = colors[globalIndex];
    }

    /// <summary>
    /// Appends info to the current line's path when it is in possibleSquares or oRide is true;
    /// BuildExistingGrid passes true so saved paths replay without adjacency checks.
    /// </summary>
    public void AddSolutionPath(EditorGridSquare info, bool oRide)
	{
		bool canAdd = oRide;

		foreach(IntVector2 point in possibleSquares)
		{
			if (info.gridPosition == point)
			{
				canAdd = true;
			}
		}

		if(canAdd)
		{
			info.lineId = globalIndex;
            Lines[globalIndex].solutionPath.Add(info);
            Lines[globalIndex].lineId = globalIndex;
            // Bridge squares keep their white tint so they stay recognisable when a path crosses
            // them.
            if (!info.isBridge)
            {
                info.sprite.color = colors[globalIndex];
            }

            // Recomputes the candidates from the new head, so the next click must be adjacent to
            // it.
            PossibleSquares();
        }
    }

    public void AddCollectionPoint(EditorGridSquare info)
	{
		info.sprite.sprite = collectionSprite;
		info.sprite.color = colors[globalIndex];
		Lines[globalIndex].collectionPoints.Add(info);
	}

    public void AddBridgPoint(EditorGridSquare info)
    {
        info.sprite.sprite = bridgeSprite;
        info.sprite.color = Color.white;
        info.isBridge = true;
    }

    /// <summary>
    /// Truncates a numeric field, so "3.7" becomes 3. An empty field falls back to globalIndex, and
    /// other non-numeric text makes float.Parse throw.
    /// </summary>
    private int GetIntValue(string field)
	{
		if (field == string.Empty)
		{
			return globalIndex;
		}

		float value = float.Parse(field);
		return (int) value;
	}

	/// <summary>
	/// Undoes the current line's path from the tail and resets each non-bridge square. If another
	/// line's path also holds a square, that line's colour is put back after the reset. Collection
	/// points are dropped too.
	/// </summary>
	public void ClearSolutionPath()
	{
		if (Lines[globalIndex].solutionPath.Count <= 0)
		{
			return;
		}

		var pathStart = Lines[globalIndex].solutionPath[0];

		// The loop stops above index 0, so the first path square is left for the reset after the
		// loop; if that same square appears again later in the path, the loop ends early.
		for (var i = Lines[globalIndex].solutionPath.Count - 1; i > 0; i--)
		{
			var info = Lines[globalIndex].solutionPath[i];

			// Returns the id of another line whose path holds this square, or -99 if there is
			// none.
			var previousId = CheckOtherMatch(info);
			if (info != pathStart)
			{
                if (!info.isBridge)
                {
                    info.ResetSquare();
                }

                Lines[globalIndex].solutionPath.RemoveAt(i);
				if (previousId != -99)
				{
					info.sprite.color = colors[previousId];
				}

            }
			else
			{
				break;
			}
		}

		// The loop never removes index 0, so this holds, and the first square is reset before the
		// list is replaced.
		if (pathStart == Lines[globalIndex].solutionPath[0])
		{
			pathStart.ResetSquare();
			Lines[globalIndex].solutionPath = new List<EditorGridSquare>();
		}

		Lines[globalIndex].collectionPoints = new List<EditorGridSquare>();
	}

	/// <summary>
	/// Returns the id of the first other line whose path contains info, or -99; lines are compared
	/// by their stored lineId, not by their key.
	/// </summary>
	public int CheckOtherMatch(EditorGridSquare info)
	{
		foreach (int key in Lines.Keys)
		{
			if (Lines[key].lineId != globalIndex)
			{
				for (var i = 0; i < Lines[key].solutionPath.Count; i++)
				{
					if (Lines[key].solutionPath[i] == info)
					{
						return Lines[key].lineId;
					}
				}
			}
		}

		return -99;
	}

	/// <summary>
	/// ClearSolutionPath works on globalIndex, and both shown callers pass globalIndex as id, so
	/// the cleared path belongs to this line. If another line ends on the same square, the endpoint
	/// is redrawn in that line's colour with the end sprite after the reset. The id then returns to
	/// AvailableIds.
	/// </summary>
	public void DeleteLine(int id)
	{
		var localLine = Lines[id];

        if (localLine.solutionPath.Count > 0)
        {
            ClearSolutionPath();
        }

        int previousId = CheckMultiEndBacktrack(localLine.endpoint, id);

        if (localLine.startPoint)
        {
            localLine.startPoint.ResetSquare();
        }

        if (localLine.endpoint)
        {
            localLine.endpoint.ResetSquare();
        }

        if (previousId != -99)
        {
            if (localLine.endpoint)
            {
                localLine.endpoint.sprite.color = colors[previousId];
            }

            if (localLine.endpoint)
            {
                localLine.endpoint.sprite.sprite = endSprite;
            }
        }

		AvailableIds.Add(id, id);
		UsedIds.Remove(id);
        Lines.Remove(id);
	}

    /// <summary>
    /// Returns the id of the first line other than lineId whose endpoint is hitSquare, or -99 if
    /// there is none.
    /// </summary>
    public int CheckMultiEndBacktrack(EditorGridSquare hitSquare, int lineId)
    {
        foreach (int key in Lines.Keys)
        {
            var localLine = Lines[key];
            if (localLine.endpoint == hitSquare && localLine.lineId != lineId)
            {
                return localLine.lineId;
            }
        }

        return -99;
    }

    /// <summary>
    /// Tints the editor backing image with the current line's colour so the user can see which line
    /// is active.
    /// </summary>
    public void UpdateBackground()
    {
        editorControl.ChangeBackgroundColour(colors[globalIndex]);
    }

	/// <summary>
	/// True if square is the start or end of any line.
	/// </summary>
	public bool CheckCriticalPoint(EditorGridSquare square)
	{
		foreach (int key in Lines.Keys)
		{
			var localLine = Lines[key];

			if (localLine.startPoint == square || localLine.endpoint == square)
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// True when another line shares the current line's endpoint; if the current line has no
    /// endpoint yet, any other line without one also counts as a match.
    /// </summary>
    public bool CheckIfMultiEnd()
	{
		var hitSquare = Lines[globalIndex].endpoint;

		foreach (int key in Lines.Keys)
		{
			var localLine = Lines[key];

			if (localLine.endpoint == hitSquare && localLine.lineId != globalIndex)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the id of the first line whose path, start or end holds square, or -99 when the
	/// square is free.
	/// </summary>
	public int CheckOccupiedSpot(EditorGridSquare square)
	{
		foreach (int key in Lines.Keys)
		{
			var localLine = Lines[key];
			for (var i = 0; i < Lines[key].solutionPath.Count; i++)
			{
				if (localLine.solutionPath[i] == square)
				{
					return Lines[key].lineId;
				}
			}

			if (localLine.startPoint == square || localLine.endpoint == square)
			{
				return Lines[key].lineId;
			}
		}

		return -99;
	}

	/// <summary>
	/// Checks path squares only, so an endpoint may go on another line's start or end; this is how
	/// lines come to share an endpoint.
	/// </summary>
	public int CheckOccupiedPath(EditorGridSquare square)
	{
		foreach (int key in Lines.Keys)
		{
			var localLine = Lines[key];
			for (var i = 0; i < Lines[key].solutionPath.Count; i++)
			{
				if (localLine.solutionPath[i] == square)
				{
					return Lines[key].lineId;
				}
			}
		}

		return -99;
	}

	/// <summary>
	/// The inner loop also visits the outer line itself, so every line's path squares get the blank
	/// sprite and every line's collection points are emptied.
	/// </summary>
	public void CleanEndPoints()
	{
		foreach (int key in Lines.Keys)
		{
			var endpoint = Lines[key].endpoint;

			foreach (int key1 in Lines.Keys)
			{
				if (endpoint == Lines[key1].endpoint)
				{
					foreach (EditorGridSquare editorGridSquare in Lines[key1].solutionPath)
					{
						editorGridSquare.sprite.sprite = blankSprite;
					}

					Lines[key1].collectionPoints = new List<EditorGridSquare>();
				}
			}
		}
	}

	/// <summary>
	/// Removes the current line if nothing was placed on it, which returns its id to the pool.
	/// </summary>
	public void ConfirmChangesMade()
	{
		if (Lines[globalIndex].startPoint == null && Lines[globalIndex].endpoint == null &&
			Lines[globalIndex].solutionPath.Count == 0)
		{
			DeleteLine(globalIndex);
		}
	}


    /// <summary>
    /// Takes as head and previous square either the last two path squares, the single path square
    /// and the start, or the start alone when the path is empty. The candidates are the head's four
    /// orthogonal neighbours that lie inside the grid and are not the previous square. For example,
    /// head (0,2) with previous (1,2) leaves (0,1) and (0,3).
    /// </summary>
    public void PossibleSquares()
    {
        EditorGridSquare currentSquare;
        EditorGridSquare previousSquare;

        if (Lines[globalIndex].solutionPath.Count >= 2)
        {
            currentSquare = Lines[globalIndex].solutionPath[Lines[globalIndex].solutionPath.Count - 1];
            previousSquare = Lines[globalIndex].solutionPath[Lines[globalIndex].solutionPath.Count - 2];
        }
        else if (Lines[globalIndex].solutionPath.Count == 1)
        {
            currentSquare = Lines[globalIndex].solutionPath[0];
            previousSquare = Lines[globalIndex].startPoint;
        }
        else
        {
            currentSquare = Lines[globalIndex].startPoint;
            previousSquare = null;
        }

        //new nodes
        possibleSquares = new List<IntVector2>();

        // With no previous square, meaning the path is empty, every in-bounds neighbour of the
        // start is offered.
        if(previousSquare)
        {
            var neighbour = new IntVector2(currentSquare.gridPosition.x - 1, currentSquare.gridPosition.y);
            if (neighbour.x >= 0 && neighbour != previousSquare.gridPosition)
            {
                possibleSquares.Add(neighbour);
            }

            neighbour = new IntVector2(currentSquare.gridPosition.x + 1, currentSquare.gridPosition.y);
            if (neighbour.x <= Grid.GridSize.x - 1 && neighbour != previousSquare.gridPosition)
            {
                possibleSquares.Add(neighbour);
            }

            neighbour = new IntVector2(currentSquare.gridPosition.x, currentSquare.gridPosition.y - 1);
            if (neighbour.y >= 0 && neighbour != previousSquare.gridPosition)
            {
                possibleSquares.Add(neighbour);
            }

            neighbour = new IntVector2(currentSquare.gridPosition.x, currentSquare.gridPosition.y + 1);
            if (neighbour.y <= Grid.GridSize.y - 1 && neighbour != previousSquare.gridPosition)
            {
                possibleSquares.Add(neighbour);
            }
        }
		else
		{
			var neighbour = new IntVector2(currentSquare.gridPosition.x - 1, currentSquare.gridPosition.y);
			if (neighbour.x >= 0 )
			{
				possibleSquares.Add(neighbour);
			}

			neighbour = new IntVector2(currentSquare.gridPosition.x + 1, currentSquare.gridPosition.y);
			if (neighbour.x <= Grid.GridSize.x - 1 )
			{
				possibleSquares.Add(neighbour);
			}

			neighbour = new IntVector2(currentSquare.gridPosition.x, currentSquare.gridPosition.y - 1);
			if (neighbour.y >= 0 )
			{
				possibleSquares.Add(neighbour);
			}

			neighbour = new IntVector2(currentSquare.gridPosition.x, currentSquare.gridPosition.y + 1);
			if (neighbour.y <= Grid.GridSize.y - 1 )
			{
				possibleSquares.Add(neighbour);
			}			
		}


        SetSolutionHelpers(true);
    }

    /// <summary>
    /// Each helper is first whitened and moved to (0,-10,2). When set is true, helper i is then
    /// moved onto candidate i in the current line's colour, so solutionHelpers needs at least four
    /// entries.
    /// </summary>
    public void SetSolutionHelpers(bool set)
    {

        //set the helpers empty
        foreach (var helper in solutionHelpers)
        {
            helper.color = Color.white;
            helper.transform.position = new Vector3(0, -10, 2);
        }

        //then populate if neccessary
        if (set)
        {
            for (int i = 0; i < possibleSquares.Count; i++)
            {
                solutionHelpers[i].transform.position = Grid.Get(possibleSquares[i]).transform.position;
                solutionHelpers[i].color = colors[globalIndex];
            }
        }
    }

	/// <summary>
	/// Writes only lines that have both ends, as a PuzzleData file under persistentDataPath named
	/// from the current time. moves is the number of complete lines plus two, so three lines give
	/// 5, and time is fixed at 15.
	/// </summary>
	public void ExportLevel()
	{
		// Construct the new level class with raw data
		var levelData = new PuzzleData
		{
			gridSize = Grid.GridSize,
			moves = Lines.Values.Count(line => line.startPoint != null && line.endpoint != null) + 2,
			time = 15,
			spriteIds = FetchSpriteIdValues()
		};

		var collectionItems = new List<CollectionItem>();
		var lines = new List<List<IntVector2>>();

		foreach (int key in Lines.Keys)
		{
			if (Lines[key].startPoint == null || Lines[key].endpoint == null)
			{
				continue;
			}

			lines.Add(Lines[key].ConstructLine());
            foreach (var item in Lines[key].GetCollectionPoints())
			{
				collectionItems.Add(new CollectionItem { id = lines.Count - 1, position = item.position });
			}
		}

		levelData.lineData = lines;
		levelData.collectionItems = collectionItems;
		levelData.isTutorial = editorControl.GetTutorialStatus();
        Debug.Log(levelData.isTutorial);
        // The format "d_h_mm_s" gives the day of the month, the 12-hour hour, the minutes and the
        // seconds.
        var time = System.DateTime.Now.ToString("d_h_mm_s");
		var serializedData = FileIO.Serialize(levelData, true);
        var path = Application.persistentDataPath;
        Debug.Log("Android Save : " + path) ;
        FileIO.WriteToDisk(serializedData, "level_" + time + ".bytes", path + "/");
    }

    /// <summary>
    /// Shows the sprite-id input row for each existing line id and hides the rest; spriteIdObjects
    /// is indexed by line id.
    /// </summary>
    public void ToggleActiveLines()
    {
        foreach (var obj in spriteIdObjects)
        {
            obj.transform.parent.gameObject.SetActive(false);
        }

        foreach (int key in Lines.Keys)
        {
            spriteIdObjects[key].transform.parent.gameObject.SetActive(true);
        }
    }

    public List<int> FetchSpriteIdValues()
    {
        var idList = new List<int>();
        foreach (int key in Lines.Keys)
        {
            if (Lines[key].startPoint == null || Lines[key].endpoint == null)
            {
                continue;
            }

            if (CheckMultiEndBacktrack(Lines[key].endpoint, Lines[key].lineId) != -99)
            {
                if (CheckMultiEndBacktrack(Lines[key].endpoint, Lines[key].lineId) > Lines[key].lineId)
                {
                    idList.Add(GetIntValue(spriteIdObjects[key].text));
                }
                else
                {
                    idList.Add(GetIntValue(spriteIdObjects[CheckMultiEndBacktrack(Lines[key].endpoint, Lines[key].lineId)].text));
                }
                continue;
            }

            idList.Add(GetIntValue(spriteIdObjects[key].text));
        }

        return idList;
    }

    #region Level Inspector
    /// <summary>
    /// Replays each saved line through AddLine, AddStartPoint, AddSolutionPath with oRide true, and
    /// AddEndPoint, so the cells must already carry EditorGridSquare components. Each collection
    /// item's stored id then becomes the current line directly, which selects both the Lines entry
    /// and the colour.
    /// </summary>
    public void BuildExistingGrid(PuzzleData data)
	{
		var collectionItems = data.collectionItems;

		foreach (List<IntVector2> line in data.lineData)
		{
			AddLine();

			var rootPoint = Grid.Get(line[0]).GetComponent<EditorGridSquare>();
			AddStartPoint(rootPoint);

			for(int i = 1; i < line.Count - 1; i++)
			{
				var square = Grid.Get(line[i]).GetComponent<EditorGridSquare>();
				AddSolutionPath(square, true);
			}

			var endPoint = Grid.Get(line[line.Count - 1]).GetComponent<EditorGridSquare>();
			AddEndPoint(endPoint);
		}

		if (collectionItems != null)
		{
			foreach (var item in collectionItems)
			{
				globalIndex = item.id;
				var collectionPoint = Grid.Get(item.position).GetComponent<EditorGridSquare>();
				AddCollectionPoint(collectionPoint);
			}
		}

        // AddSolutionPath shows helpers as a side effect, so they are hidden once loading is done.
        SetSolutionHelpers(false);
		// Reset the id to 0;
		globalIndex = 0;
	}
	#endregion
}
