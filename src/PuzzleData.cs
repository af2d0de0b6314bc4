/*
 * Serializable level record written by the editor. Each lineData entry lists one line's positions
 * from start to end, spriteIds runs parallel to lineData, and each CollectionItem's id is an index
 * into lineData.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PuzzleData
{
	public List<List<IntVector2>> lineData;
	public int moves;
	public int time;
	public IntVector2 gridSize;
	public List<int> spriteIds;
	public List<CollectionItem> collectionItems;
	public string isTutorial;

	public override string ToString()
	{
		return string.Format("Puzzle " + " [line data: {0} \nmoves: {1} \ntime: {2} \nspriteIds: {3} \ncollection Items: {4} \nisTutorial: {5}] \n", lineData.ContentsToString(), moves, time, spriteIds.ContentsToString(), collectionItems.ContentsToString(), isTutorial);
	}
}

public struct CollectionItem
{
    public int id;
    public IntVector2 position;

    public override string ToString()
    {
        return string.Format("(id: {0}, position: {1})", id, position);
    }
}
