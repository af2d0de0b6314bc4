/*
 * Moves this object along the assigned spline once every two seconds, looping, from its end back
 * to its start.
 */
using UnityEngine;

public class BezierDebug : MonoBehaviour
{
  public BezierSpline spline;
  private float _ticker;

  void Update()
  {
    // _ticker grows by half of deltaTime and wraps at 1, so one loop takes 2 seconds.
    _ticker = (_ticker + Time.deltaTime * 0.5f) % 1f;
    transform.position = spline.GetPoint(1f - _ticker);
  }

}
