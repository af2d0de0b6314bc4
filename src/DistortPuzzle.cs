/*
 * Scrambles a PuzzleData in place. First it renames its sprite ids: each distinct id is swapped
 * for another distinct id from the same set. Then it may apply one of eleven rotations or flips to
 * every line point and collection item position. A transform is built as a permuted index matrix
 * from MatrixManipulation. That matrix is turned into a coordinate-to-coordinate dictionary, and
 * the dictionary rewrites each coordinate.
 */
using System.Collections.Generic;
using UnityEngine;
using MatrixManipulation;

public class DistortPuzzle : MonoBehaviour {

    public static void Distort(ref PuzzleData puzzle) {
        RandomiseSpriteIds(ref puzzle);
        RandomiseLayout(ref puzzle);
    }

    static void RandomiseLayout(ref PuzzleData puzzle) {

        // The int overload of Random.Range excludes its upper bound, so the index is 0 to 11; 0
        // leaves the layout as it is.
        int distortionIndex = Random.Range(0, 12);
        Debug.Log("Distorting puzzle to configuration : " + distortionIndex);
        if (distortionIndex == 0) return;

        // Entry i of the blank matrix holds i. After a transform, entry i names the source cell
        // that lands at cell i.
        int[] blankMatrix = Matrix.BlankMatrix(puzzle.gridSize.x);
        switch(distortionIndex) {
            case 1: ApplyDistortion(ref puzzle, Matrix.Rotate90(blankMatrix)); break;
            case 2: ApplyDistortion(ref puzzle, Matrix.Rotate180(blankMatrix)); break;
            case 3: ApplyDistortion(ref puzzle, Matrix.Rotate270(blankMatrix)); break;
            case 4: ApplyDistortion(ref puzzle, Matrix.FlipHorizontally(blankMatrix)); break;
            case 5: ApplyDistortion(ref puzzle, Matrix.FlipVertically(blankMatrix)); break;
            case 6: ApplyDistortion(ref puzzle, Matrix.FlipHorizontally(Matrix.Rotate90(blankMatrix))); break;
            case 7: ApplyDistortion(ref puzzle, Matrix.FlipHorizontally(Matrix.Rotate180(blankMatrix))); break;
            case 8: ApplyDistortion(ref puzzle, Matrix.FlipHorizontally(Matrix.Rotate270(blankMatrix))); break;
            case 9: ApplyDistortion(ref puzzle, Matrix.FlipVertically(Matrix.Rotate90(blankMatrix))); break;
            case 10:ApplyDistortion(ref puzzle, Matrix.FlipVertically(Matrix.Rotate180(blankMatrix))); break;
            case 11:ApplyDistortion(ref puzzle, Matrix.FlipVertically(Matrix.Rotate270(blankMatrix))); break;
        }
    }

    private static void ApplyDistortion(ref PuzzleData puzzle, int[] distortionMap) {
        
        Dictionary<IntVector2, IntVector2> conversionTable = CreateConversionTable(distortionMap);
        
        for (int i = 0; i < puzzle.lineData.Count; i++) {
            for (int j = 0; j < puzzle.lineData[i].Count; j++) {
                // Every coordinate must lie on the gridSize.x square grid, or the dictionary
                // lookup throws KeyNotFoundException.
                puzzle.lineData[i][j] = conversionTable[puzzle.lineData[i][j]];
            }
        }

        if (puzzle.collectionItems == null || puzzle.collectionItems.Count == 0)
            return;
        
        for (int i = 0; i < puzzle.collectionItems.Count; i++) {
            CollectionItem item = puzzle.collectionItems[i];
            // The converted item is stored back into the list at the same index.
            item.position = conversionTable[item.position];
            puzzle.collectionItems[i] = item;
        }

    }

    private static Dictionary<IntVector2, IntVector2> CreateConversionTable(int[] distortionMap) {
        // The grid side comes back from the array length, for example 25 entries give size 5.
        int size = Mathf.RoundToInt(Mathf.Sqrt(distortionMap.Length));
        Dictionary<IntVector2, IntVector2> conversionTable = new Dictionary<IntVector2, IntVector2>();
        for(int i = 0; i < distortionMap.Length; i++) {
            // Cell i is mapped to the cell whose index the transform placed there. For a 3x3
            // Rotate90, index 0 holds 6, so (0,0) maps to (0,2).
            IntVector2 indexOne = CoordFromIndex(i, size);
            IntVector2 indexTwo = CoordFromIndex(distortionMap[i], size);

            conversionTable.Add(indexOne, indexTwo);
        }
        return conversionTable;
    }

    private static IntVector2 CoordFromIndex(int index, int size) {
        // Row-major decoding: index 7 with size 5 gives (2,1).
        return new IntVector2(index % size, index / size); 
    }

    static void RandomiseSpriteIds(ref PuzzleData puzzle) {
        // The renaming keeps which positions share an id. For [4,4,7], position 0 might draw 7,
        // which also fills position 1, and then position 2 gets the remaining 4.
        List<int> original = puzzle.spriteIds.Clone();
        List<int> uniqueSprites = FindUnique(original);
        List<int> newList = new List<int>();
        
        for (int i = 0; i < original.Count; i++) {
            newList.Add(-1);
        }


        for (int i = 0; i < original.Count; i++) {
            // Skips positions already filled because they matched an earlier id.
            if (newList[i] >= 0) continue;
            int index = Random.Range(0, uniqueSprites.Count);
            int spriteId = uniqueSprites[index];
            // Drawing without replacement keeps two different original ids from getting the same
            // new id. There is one draw per distinct id, so the pool never runs out.
            uniqueSprites.RemoveAt(index);

            newList[i] = spriteId;
            for (int j = i + 1; j < original.Count; j++) {
                if (original[i] == original[j]) {
                    newList[j] = spriteId;
                }
            }
        }

        puzzle.spriteIds = newList;
    }

    /// <summary>
    /// Keeps the ids in order of first appearance, using a linear Contains check for each one.
    /// </summary>
    private static List<int> FindUnique(List<int> sprites) {
        List<int> list = new List<int>();
        for(int i = 0; i < sprites.Count; i++) {
            if (!list.Contains(sprites[i])) {
                list.Add(sprites[i]);
            }
        }
        return list;
    }

}
