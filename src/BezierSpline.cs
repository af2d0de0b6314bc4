/*
 * A chain of cubic curves sharing end points: points 0-3 are the first curve, 3-6 the second and
 * so on, in local space, with a control-point mode for each joint. Points and tangents come from
 * Bezier and this object's transform, t running from 0 to 1 over the whole chain.
 */
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
  /// <summary>
  /// The control points, three for each curve plus the first; by default one straight curve along
  /// local x, as BezierCurve.Reset gives.
  /// </summary>
  public Vector3[] points =
  {
    new Vector3(1f, 0f, 0f),
    new Vector3(2f, 0f, 0f),
    new Vector3(3f, 0f, 0f),
    new Vector3(4f, 0f, 0f)
  };

  /// <summary>
  /// The mode of each joint, one for each curve plus the first.
  /// </summary>
  public BezierControlPointMode[] modes =
  {
    BezierControlPointMode.Free,
    BezierControlPointMode.Free
  };

  /// <summary>
  /// Whether the last point is joined back to the first.
  /// </summary>
  public bool loop;

  private int CurveCount
  {
    get { return (points.Length - 1) / 3; }
  }

  public Vector3 GetPoint(float t)
  {
    int i = CurveStart(ref t);
    return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
  }

  public Vector3 GetVelocity(float t)
  {
    // As in BezierCurve, subtracting the transformed origin leaves only rotation and scale.
    int i = CurveStart(ref t);
    return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
  }

  /// <summary>
  /// Finds the curve that holds t over the whole spline and turns t into the position along it.
  /// </summary>
  /// <param name="t">From 0 to 1 over the spline; on return, from 0 to 1 over the curve.</param>
  /// <returns>The index of the curve's first control point.</returns>
  private int CurveStart(ref float t)
  {
    int i;
    if (t >= 1f)
    {
      t = 1f;
      i = points.Length - 4;
    }
    else
    {
      t = Mathf.Clamp01(t) * CurveCount;
      i = (int)t;
      t -= i;
      i *= 3;
    }
    return i;
  }
}
