/*
 * Holds data only: a jagged int array, a list of tutorial LevelData entries and a map from
 * LevelData to an int.
 */
using UnityEngine;
using System.Collections.Generic;

public class  Breakdown
{
  public int[][] breakdown;
  public List<LevelData> tutorials;
  public Dictionary<LevelData, int> gridSizes;
}
