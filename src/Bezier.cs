/*
 * Works out points and tangents of quadratic and cubic Bézier curves from their control points
 * using the Bernstein polynomial forms.
 */
using UnityEngine;

public static class Bezier
{
  public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
  {
    // t is clamped to 0..1, so values outside that range return the end points.
    t = Mathf.Clamp01(t);
    float oneMinusT = 1f - t;

    // At t = 0.5 this gives 0.25·p0 + 0.5·p1 + 0.25·p2.
    return oneMinusT * oneMinusT * p0 + 2f * oneMinusT * t * p1 + t * t * p2;
  }

  public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t)
  {
    return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
  }

  public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
  {
    t = Mathf.Clamp01(t);
    float oneMinusT = 1f - t;

    // At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
    return oneMinusT * oneMinusT * oneMinusT * p0 + 3f * oneMinusT * oneMinusT * t * p1 + 3f * oneMinusT * t * t * p2 + t * t * t * p3;
  }

  public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
  {
    // The cubic tangent clamps t the same way GetPoint does.
    t = Mathf.Clamp01(t);
    float oneMinusT = 1f - t;

    return 3f * oneMinusT * oneMinusT * (p1 - p0) + 6f * oneMinusT * t * (p2 - p1) + 3f * t * t * (p3 - p2);
  }
}
