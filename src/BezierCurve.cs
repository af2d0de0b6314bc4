/*
 * Stores four control points in local space and returns points and tangents of one cubic curve in
 * world space through Bezier and this object's transform.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
  public Vector3[] points;

  public Vector3 GetPoint(float t)
  {
    return transform.TransformPoint(Bezier.GetPoint(points[0], points[1], points[2], points[3], t));
  }

  public Vector3 GetVelocity(float t)
  {
    // Subtracting the transformed origin drops the translation, so only rotation and scale act on
    // the derivative.
    return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
  }

  public Vector3 GetDirection(float t)
  {
    return GetVelocity(t).normalized;
  }

  /// <summary>
  /// Unity calls Reset in the editor; it gives a straight default curve along local x.
  /// </summary>
  public void Reset()
  {
    points = new Vector3[]
    {
      new Vector3(1f, 0f, 0f),
      new Vector3(2f, 0f, 0f),
      new Vector3(3f, 0f, 0f),
      new Vector3(4f, 0f, 0f)
    };
  }
}
