/*
 * Copies a Vector2 into plain public float fields so it can be stored by serializers that handle
 * System.Serializable types, and Convert turns it back.
 */
using UnityEngine;

[System.Serializable]
public struct Vector2Serializable
{
  public float x;
  public float y;
  
  public Vector2Serializable(Vector2 input)
  {
    x = input.x;
    y = input.y;
  }
  
  public static Vector2 Convert(Vector2Serializable input)
  {
    return new Vector2(input.x, input.y);
  }
}
