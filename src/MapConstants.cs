/*
 * Lazily loads the level layout from the Levels/QuestBreakdown resource: puzzle counts per map and
 * quest, a tutorial list, and grid sizes per level. The first read of any of these properties
 * triggers SetPuzzleBreakdown. The counting helpers turn map, quest and puzzle indices into totals
 * and global numbers. The const counts are fixed values that are not checked against the loaded
 * data.
 */
using UnityEngine;

public static class MapConstants
{
    public const int QUESTS_TO_A_MAP = 10;
    public const int PUZZLES_TO_A_QUEST = 5;
    public const int ROADBLOCK_PUZZLES = 3;
    public const int PUZZLES_TO_A_MAP = 50;
    public const int MAPS = 14;

    /// <summary>
    /// QuestBreakdown[map][quest] is the number of puzzles in that quest.
    /// </summary>
    private static int[][] _questBreakdown;
    private static int[][] QuestBreakdown
    {
        get
        {
            if (_questBreakdown == null) SetPuzzleBreakdown();
            return _questBreakdown;
        }
    }

    private static System.Collections.Generic.List<LevelData> _tutorials;
    private static System.Collections.Generic.List<LevelData> Tutorials
    {
        get
        {
            if (_tutorials == null) SetPuzzleBreakdown();
            return _tutorials;
        }
    }

    private static LevelData _maximumLevel;
    public static LevelData MaximumLevel
    {
        get
        {
            // A map of 0 is taken to mean the value has not been computed yet. The result uses the
            // last map, the last quest and that quest's puzzle count.
            if (_maximumLevel.map == 0)
            {
                var map = MapAmount() - 1;
                var quest = QuestAmount(map) - 1;
                var puzzle = PuzzleAmount(map, quest);
                _maximumLevel = new LevelData(map, quest, puzzle, string.Empty);
            }
            return _maximumLevel;
        }
    }

    private static System.Collections.Generic.Dictionary<LevelData, int> _gridSizes;
    private static System.Collections.Generic.Dictionary<LevelData, int> GridSizes
    {
        get
        {
            if (_gridSizes == null) SetPuzzleBreakdown();
            return _gridSizes;
        }
    }

    public static void SetPuzzleBreakdown()
    {
        var breakdownText = Resources.Load<TextAsset>("Levels/QuestBreakdown");
        var serializedVersion = breakdownText.bytes;
        var data = FileIO.Deserialize<Breakdown>(serializedVersion, true);

        _questBreakdown = data.breakdown;
        _tutorials = data.tutorials;
        _gridSizes = data.gridSizes;

		// Logging MaximumLevel and Tutorials here does not reload the data, since the fields were
		// just set.
		Debug.Log("Map Amount: " + MapAmount());
		Debug.Log("Quest Amount: " + QuestAmount(0));
		Debug.Log("Puzzle Amount: " + PuzzleAmount(0, 0));
		Debug.Log("Maximum Level: " + MaximumLevel);
		Debug.Log("Tutorials: " + Tutorials.Count);
	}

    public static int MapAmount()
    {
        return QuestBreakdown.Length;
    }

    public static int QuestAmount(int map)
    {
        // Indices at or past the end give 0 rather than throwing.
        if (map >= MapAmount()) return 0;
        return QuestBreakdown[map].Length;
    }

    public static int PuzzleAmount(int map, int quest)
    {
        if (map >= MapAmount() || quest >= QuestAmount(map)) return 0;
        return QuestBreakdown[map][quest];
    }

    public static int GridSize(LevelData puzzle)
    {
        // challenge size is relative to main puzzle
        if (puzzle.IsChallenge) puzzle = new LevelData(puzzle.map, puzzle.quest, puzzle.level, string.Empty);

        // A key not in the table leaves gridSize at 0, which is then returned.
        int gridSize;
        GridSizes.TryGetValue(puzzle, out gridSize);
        return gridSize;
    }

    // quest last compleated = map, quest starting
    public static int GlobalQuestNumber(int map, int quest)
    {
        // Adds the quest counts of every earlier map. For example, with 10 quests per map, map 2
        // quest 3 gives 23.
        while (map > 0)
        {
            --map;
            quest += QuestAmount(map);
        }

        return quest;
    }

    public static int GlobalPuzzleNumber(int map, int quest, int puzzle)
    {
        // The result is 1-based. With two maps of two 5-puzzle quests, (1, 1, 2) gives 3, plus 5
        // for quest 0 of map 1, plus 10 for map 0, for a total of 18.
        ++puzzle;

        while (quest > 0)
        {
            puzzle += PuzzleAmount(map, quest - 1);
            --quest;
        }

        --map;
        // Starting quest at QuestAmount(map) reads one past the end, which PuzzleAmount returns as
        // 0.
        if (map >= 0) quest = QuestAmount(map);
        while (map >= 0)
        {
            while (quest >= 0)
            {
                puzzle += PuzzleAmount(map, quest);
                --quest;
            }
            --map;
            if (map >= 0) quest = QuestAmount(map);
        }

        return puzzle;
    }

    public static bool IsPuzzleTutorial(LevelData data)
    {
        return Tutorials.Contains(data);
    }

    public static bool IsQuestTutorial(LevelData data)
    {
        for (var i = 0; i < Tutorials.Count; i++)
        {
            if (Tutorials[i].map != data.map) continue;
            if (Tutorials[i].quest != data.quest) continue;

            return true;
        }
        return false;
    }
}
