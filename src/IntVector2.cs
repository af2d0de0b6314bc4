/*
 * A grid cell position or a size in whole cells. Two plain public int fields so it goes through
 * the level files' serializer, compared by value so it can key a dictionary.
 */
using System;

[Serializable]
public struct IntVector2
{
  public int x;
  public int y;

  public IntVector2(int x, int y)
  {
    this.x = x;
    this.y = y;
  }

  public static bool operator ==(IntVector2 a, IntVector2 b)
  {
    return a.x == b.x && a.y == b.y;
  }

  public static bool operator !=(IntVector2 a, IntVector2 b)
  {
    return !(a == b);
  }

  public override bool Equals(object obj)
  {
    return obj is IntVector2 && this == (IntVector2)obj;
  }

  public override int GetHashCode()
  {
    return (x * 397) ^ y;
  }

  public override string ToString()
  {
    return string.Format("({0}, {1})", x, y);
  }
}
