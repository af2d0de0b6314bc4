/*
 * Copies a Vector3 into plain public float fields so it can be stored by serializers that handle
 * System.Serializable types, and Convert rebuilds the Vector3 from them.
 */
using UnityEngine;

[System.Serializable]
public struct Vector3Serializable
{
  public float x;
  public float y;
  public float z;
  
  public Vector3Serializable(Vector3 input)
  {
    x = input.x;
    y = input.y;
    z = input.z;
  }
  
  public static Vector3 Convert(Vector3Serializable input)
  {
    return new Vector3(input.x, input.y, input.z);
  }
}
