/*
 * Builds a playable puzzle grid from serialized level data. Each Load method finds a TextAsset,
 * turns its bytes into PuzzleData through Deserialise, and passes the result to Loadlevel.
 * Loadlevel works in a set order. It distorts the puzzle, sets up sprites and audio, and builds
 * the grid. Next it places each line's start, collection and end cells through
 * GridNodeInitialiser. It then marks shared ends, bridges and unused cells. Last it links hints,
 * background and tutorial state. The grid field is shared by Loadlevel and its helpers, so those
 * helpers are only valid after Grid.Init has filled it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridLoader : MonoBehaviour {

    /// <summary>
    /// Flat array of grid cells from gridCreator.Init, indexed through TranslateIndex; replaced on
    /// every Loadlevel call.
    /// </summary>
    private GridElement[] grid;
    public Grid gridCreator;

	/// <summary>
	/// static int that knows current level loaded in State. Default needs to be 0, so it doesnt get set incorrectly in 
	/// GameState Class. Feel free to write a better system that works for this.
	/// </summary>
	public static int levelLoaded = 0;

	public bool LoadFromIndex(int map, int quest, int index) {
		// Packs the three indices into one number, e.g. map 1, quest 2, index 3 gives 25 + 10 + 3
		// = 38. It is written before the asset lookup, so it changes even when the load fails.
		levelLoaded = map*25 + quest*5 + index;
		TextAsset asset = Resources.Load (string.Format ("Levels/level_{0}_{1}_{2}", map, quest, index)) as TextAsset;

		// in case the specified level was not found
		if (asset == null) return false;

		byte[] data = asset.bytes;

		Loadlevel(Deserialise(data));

        return true;
	}

    public bool LoadRoadblock(int map, int index)
    {
        // Roadblock levels use an "R" in place of the quest number in the resource path.
        TextAsset asset = Resources.Load(string.Format("Levels/level_{0}_R_{1}", map, index)) as TextAsset;

        // in case the specified level was not found
        if (asset == null) return false;

        byte[] data = asset.bytes;

        // Passing a time limit other than -1 turns on the time-limit branch in Loadlevel, which
        // then replaces the 20 with a value based on the number of lines.
        Loadlevel(Deserialise(data), 20);

        return true;
    }

	/// <summary>
	/// Loads a tutorial level over the default mechanism ;_; sorry, I don't know of a better way to do this :|
	/// </summary>
	public bool LoadTutorial(int index) {
		// Tutorial levels are loaded from their own resource folder but go through the same
		// Deserialise and Loadlevel path.
		TextAsset asset = Resources.Load(string.Format("Tutorial/Levels/tutorial_{0}", index)) as TextAsset;

		// in case the specified level was not found
		if (asset == null) return false;

		byte[] data = asset.bytes;
		Loadlevel(Deserialise(data));

		return true;
	}

	/// <summary>
	/// Takes an already loaded asset, so only the null check and deserialisation remain.
	/// </summary>
	public bool LoadManual(TextAsset asset) {

		// in case the specified level was not found
		if (asset == null) return false;

		byte[] data = asset.bytes;
		Loadlevel(Deserialise(data));
		
		return true;
	}

	public bool LoadResource(string resource) {
		// The caller supplies the full Resources path, with no level naming scheme applied.
		TextAsset asset = Resources.Load(resource) as TextAsset;
		
		// in case the specified level was not found
		if (asset == null) return false;
		
		byte[] data = asset.bytes;
		Loadlevel(Deserialise(data));
		
		return true;
	}

    public PuzzleData Deserialise(byte[] levelBytes) {
        // Null bytes are logged and give a null result instead of reaching FileIO.
        if (levelBytes == null) {
            Debug.LogError("Puzzle not found");
            return null;
        }

		PuzzleData data = FileIO.Deserialize<PuzzleData>(levelBytes, true);
		Debug.Log("Puzzle: " + data);

        return data;
    }

    /// <summary>
    /// Constructs a viable grid based of json puzzlebyte data.
    /// </summary>
	public void Loadlevel(PuzzleData puzzle, int timeLimit = -1) {

		// Done at the top so random does not get affected, code downwards needs to be the same
		DistortPuzzle.Distort(ref puzzle);

		// Used as the total cell count passed to Puzzle.InitPuzzle, e.g. a 5 by 6 grid gives 30.
		int tileCount = puzzle.gridSize.x*puzzle.gridSize.y;

        GridSprites.Instance.InitialiseSprites(puzzle.spriteIds);
		AudioPool.Instance.CreateEffectList(puzzle.spriteIds);

		grid = gridCreator.Init(puzzle.gridSize);

		int highestId = 0;
		int highestSpriteLineId = 0;
		for (int i = 0; i < puzzle.spriteIds.Count; i++){
			if (puzzle.spriteIds[i] > highestId) {
				highestId = puzzle.spriteIds[i];
				highestSpriteLineId = i;
			}
		}
		Puzzle.Instance.HighestSpriteLineId = highestSpriteLineId;
		Puzzle.Instance.HighestSpriteId = highestId;

		// Only a caller-supplied limit is rescaled: 7 per line when there are several lines (4
		// lines give 28), and 10 for a single line. With no lines, the given value is kept.
		if (timeLimit != -1) {
			if (puzzle.lineData.Count > 1) {
				timeLimit = puzzle.lineData.Count*7;
			} else if (puzzle.lineData.Count == 1) {
				timeLimit = puzzle.lineData.Count*10;
			}
		}

        // Any non-empty isTutorial string counts as a tutorial here, including "hint_pop".
        bool isTutorial = !string.IsNullOrEmpty(puzzle.isTutorial);
		Puzzle.Instance.InitPuzzle(puzzle, puzzle.lineData.Count, puzzle.moves, tileCount, isTutorial, timeLimit); // lines, moves, size
        
        // Line i's sprite id is spriteIds[i]. The first coordinate of each line becomes its start
        // cell and the last coordinate becomes its end cell.
        for (int i = 0; i < puzzle.lineData.Count; i++) {
            int spriteId = puzzle.spriteIds[i];

            // STARTING POSITION
			GridNodeInitialiser.Instance.AddPoint(i, grid[TranslateIndex(puzzle.lineData[i][0], puzzle.gridSize.y)], new GridStartElement(), spriteId);

            // COLLECT POSITION
            List<GridElement> requiredCompletedPoints = new List<GridElement>();
            // Collection items are matched to a line by their id. Their cells are also collected
            // as the points the end element needs to have completed.
            if (puzzle.collectionItems != null) {
                for (int j = 0; j < puzzle.collectionItems.Count; j++) {
                    if (puzzle.collectionItems[j].id == i) {
                        GridNodeInitialiser.Instance.AddCollectionPoint(i, Grid.Get(puzzle.collectionItems[j].position),
						                                                new GridCollectionElement(), puzzle.spriteIds[i]);
                        requiredCompletedPoints.Add(Grid.Get(puzzle.collectionItems[j].position));
                    }
                }
            }

            // END POSITION
			GridNodeInitialiser.Instance.AddEndElement(i, grid[TranslateIndex(puzzle.lineData[i][puzzle.lineData[i].Count - 1], puzzle.gridSize.y)], 
			                                           new GridEndElement(), requiredCompletedPoints, spriteId);
			// Records the end cell against the line id in Puzzle's end point list, which
			// SetMultiEndPoints may add to further.
			AddToEndPointList(i, grid[TranslateIndex(puzzle.lineData[i][puzzle.lineData[i].Count - 1], puzzle.gridSize.y)]);
        }

        // These helpers run after every start and end cell is placed. Shared end cells are then
        // overwritten with multi-end elements, and only cells that no line visits become blocked.
        SetMultiEndPoints(puzzle);
        SetBridgeElements(puzzle);
        SetEmptyPoints(puzzle);

        // Now we are done initalising start + end points and what-not, let's make sure the hintVendor system is refreshed to this puzzle
        HintVendor.LinkVenderToPuzzle (puzzle, grid);

		// Pickups is optional in the scene, so its absence is checked before use.
		if (Pickups.Instance) {
			Pickups.Instance.SetPickupPosition();
		}

        BackgroundBuilder.Instance.BuildBackgroundGrid(grid);

		GameState state = UserInterface.System.StateMachine.State as GameState;

        // "hint_pop" is treated as a tutorial when InitPuzzle is called, but it does not start the
        // tutorial sequencer or hide the hint button.
        if (!string.IsNullOrEmpty(puzzle.isTutorial) && puzzle.isTutorial != "hint_pop")
        {
			TutorialSequencer.IsActive = true;
			TutorialSequencer.NewPointer();
            TutorialSequencer.Interpret(puzzle.isTutorial);

			if(state != null)
				state.HideHintButton(true);
        }

        // Roadblock states recentre the camera and background on x and y, keep their z, and scale
        // the background object found by name.
        if (state != null && state.IsRoadblock())
        {
            Puzzle.Instance.GetStartPoints();

            Camera.main.transform.localPosition = new Vector3(0, 0, Camera.main.transform.localPosition.z);
            GameObject bg = GameObject.Find("BG_Loader");
            bg.transform.localPosition = new Vector3(0, 0, bg.transform.localPosition.z);

            bg.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
    }

    private void SetCollectionPoints(PuzzleData puzzle)
    {
    }

    private void SetEmptyPoints(PuzzleData puzzle)
    {
        // Marks with 1 every cell that any line passes through, using the same index scheme as the
        // grid array.
        int[] onLine = new int[puzzle.gridSize.x * puzzle.gridSize.y];

        for (int i = 0; i < puzzle.lineData.Count; i++)
        {
            for (int j = 0; j < puzzle.lineData[i].Count; j++)
            {
                onLine[TranslateIndex(puzzle.lineData[i][j], puzzle.gridSize.y)] = 1;
            }
        }

        for (int i = 0; i < onLine.Length; i++)
        {
            // Cells with no line on them become blocked elements.
            if (onLine[i] == 0)
            {
                GridNodeInitialiser.Instance.AddBlankPoint(grid[i]);
            }
        }
    }

    private void SetMultiEndPoints(PuzzleData puzzle)
    {
        // Maps each end coordinate to the first line that ends there.
        Dictionary<IntVector2, int> end = new Dictionary<IntVector2, int>();
        for (int z = 0; z < puzzle.lineData.Count; z++)
        {
            IntVector2 endPosition = puzzle.lineData[z][puzzle.lineData[z].Count - 1];
            if (!end.ContainsKey(endPosition))
            {
                end.Add(endPosition, z);
            }
            else
            {
                // A later line ending on the same cell turns it into a multi-end element that
                // holds both line ids and takes the later line's sprite. Both lines are then added
                // to the end point list for that cell.
                GridNodeInitialiser.Instance.AddMultiEndPoint(grid[TranslateIndex(endPosition, puzzle.gridSize.y)], end[endPosition], z, puzzle.spriteIds[z]);
                AddToEndPointList(z, grid[TranslateIndex(endPosition, puzzle.gridSize.y)]);
                AddToEndPointList(end[endPosition], grid[TranslateIndex(endPosition, puzzle.gridSize.y)]);
            }
        }
    }

    private void SetBridgeElements(PuzzleData puzzle)
    {
        Dictionary<IntVector2, int> bridges = new Dictionary<IntVector2, int>();
        int numBridges = 0;

        for (int i = 0; i < puzzle.lineData.Count; i++)
        {
            for (int v = 0; v < puzzle.lineData[i].Count; v++)
            {
                // Only the interior cells of a line are considered, so start and end cells never
                // become bridges.
                if (v > 0 && v < puzzle.lineData[i].Count-1)
                {
                    if (!bridges.ContainsKey(puzzle.lineData[i][v]))
                    {
                        bridges.Add(puzzle.lineData[i][v], 1);
                    }
                    else
                    {
                        // The first time an interior cell is seen it is only recorded. Each
                        // further time it is seen, the bridge count goes up and AddBridgePoint
                        // runs again for that cell.
                        numBridges++;
                        GridNodeInitialiser.Instance.AddBridgePoint(grid[TranslateIndex(puzzle.lineData[i][v], puzzle.gridSize.y)]);
                    }
                }
            }
        }

        Puzzle.Instance.Bridges = numBridges;
    }

    private int TranslateIndex(IntVector2 coord, int gridHeight) {
        // Row-major index with gridHeight as the row stride, e.g. coord (2, 3) with height 5 gives
        // 3 * 5 + 2 = 17.
        return (coord.y * gridHeight) + coord.x;
    }

    /// <summary>
    /// Creates one Puzzle.EndPoint pairing a line id with a grid cell and adds it to the shared end
    /// point list.
    /// </summary>
    private void AddToEndPointList(int id, GridElement element)
    {
        Puzzle.EndPoint end;
        end = new Puzzle.EndPoint();
        end.id = id;
        end.element = element;
        Puzzle.Instance.endPointsList.Add(end);
    }
}
