/*
 * Moves this object along a spline over a set number of seconds, forward or in reverse, once Begin
 * has been called; at the end it runs the optional callback and destroys its own GameObject.
 */
using UnityEngine;

public class RunSpline : MonoBehaviour
{
  private Transform _pos;
  private BezierSpline _spline;
  private bool _started;
  private float _ticker;
  private float _tickerTarget;
  
  private System.Action _callback;
	private bool _reverse;

	public void Begin(BezierSpline spline, float time, System.Action callback = null, bool reverse = false)
  {
    _pos = transform;
    _spline = spline;
    _started = true;
		_reverse = reverse;
		// In reverse the ticker starts at the full time and counts down to 0.
		_ticker = reverse ? time : 0f;
		_tickerTarget = time;
    _callback = callback;
    Debug.Log("<color=yellow> I'm alive </color>");
  }

	void Update()
  {
    if(!_started)
    {
      return;
    }
    if(_pos == null || _spline == null)
    {
      Destroy(gameObject);
      return;
    }

		if (_reverse)
		{
			// The position is set before the ticker moves, so each frame shows the sample from the
			// end of the previous frame.
			_pos.position = _spline.GetPoint(_ticker / _tickerTarget);
			_ticker -= Time.deltaTime;
			if (_ticker < 0f)
			{
				if(_callback != null)
				{
					_callback();
				}
				Destroy(gameObject);
			}

		}
		else
		{
			// With time 2, one second in, GetPoint gets 0.5, the middle of the spline.
			_pos.position = _spline.GetPoint(_ticker/_tickerTarget);
			_ticker += Time.deltaTime;
			if(_ticker > _tickerTarget)
			{
				if(_callback != null)
        {
          _callback();
        }
        Destroy(gameObject);
			}
		}
  }
}
