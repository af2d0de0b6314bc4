/*
 * Names one puzzle: its map, its quest within the map and its level within the quest. A quest of
 * -1 is the map's roadblock, and a challenger id marks a friend's challenge of that puzzle. Ordered
 * by map, quest and level; equal only when the challenger matches too (null and "" alike). The
 * field names are the ones written in the quest breakdown and in challenge messages.
 */
using System;

[Serializable]
public struct LevelData : IComparable<LevelData>
{
  public int map;
  public int quest;
  public int level;
  public string challenger;

  /// <summary>
  /// The roadblock at the end of the given map.
  /// </summary>
  public LevelData(int map) : this(map, -1, 0, string.Empty)
  {
  }

  public LevelData(int map, int quest) : this(map, quest, 0, string.Empty)
  {
  }

  public LevelData(int map, int quest, int level) : this(map, quest, level, string.Empty)
  {
  }

  public LevelData(int map, int quest, int level, string challenger)
  {
    this.map = map;
    this.quest = quest;
    this.level = level;
    this.challenger = challenger;
  }

  /// <summary>
  /// Is this puzzle played as a friend's challenge?
  /// </summary>
  public bool IsChallenge
  {
    get { return !string.IsNullOrEmpty(challenger); }
  }

  /// <summary>
  /// Is this puzzle one of a roadblock's levels?
  /// </summary>
  public bool Roadblock
  {
    get { return quest < 0; }
  }

  /// <summary>
  /// The quest's index counted over all maps.
  /// </summary>
  public int Global
  {
    get { return MapConstants.GlobalQuestNumber(map, quest); }
  }

  public int CompareTo(LevelData other)
  {
    if (map != other.map)
    {
      return map.CompareTo(other.map);
    }
    if (quest != other.quest)
    {
      return quest.CompareTo(other.quest);
    }
    return level.CompareTo(other.level);
  }

  public override bool Equals(object obj)
  {
    if (!(obj is LevelData))
    {
      return false;
    }

    LevelData other = (LevelData)obj;
    return map == other.map && quest == other.quest && level == other.level &&
           (challenger ?? string.Empty) == (other.challenger ?? string.Empty);
  }

  public override int GetHashCode()
  {
    int hash = map;
    hash = (hash * 397) ^ quest;
    hash = (hash * 397) ^ level;
    return (hash * 397) ^ (challenger ?? string.Empty).GetHashCode();
  }

  public override string ToString()
  {
    if (IsChallenge)
    {
      return string.Format("({0}, {1}, {2}, {3})", map, quest, level, challenger);
    }
    return string.Format("({0}, {1}, {2})", map, quest, level);
  }
}
