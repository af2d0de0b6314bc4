using UnityEngine;

public class BarBubbleWobble : MonoBehaviour {

	[SerializeField]
	private RectTransform _transform;

	[SerializeField]
	private float _yPerMin, _yPerMax, _xDistMin, _xDistMax, _sinMin, _sinMax, _timeMin, _timeMax;

	private float _ticker;
	private Vector2 _startPos;

	private float _endTime, _yPer, _xDist, _sinTime;

	private void Start ()
	{
		if (_transform == null)
			_transform = transform as RectTransform;
		Restart(true);
	}

	private void Restart(bool isNew = false)
	{
		if (isNew)
			_startPos = _transform.anchoredPosition;

		_yPer = UnityEngine.Random.Range(_yPerMin, _yPerMax);
		_xDist = UnityEngine.Random.Range(_xDistMin, _xDistMax);
		_sinTime = UnityEngine.Random.Range(_sinMin, _sinMax);
		_endTime = UnityEngine.Random.Range(_timeMin, _timeMax);

		_ticker = isNew ? UnityEngine.Random.Range(0, _endTime) : 0;
	}

	// Update is called once per frame
	private void Update ()
	{
		//Each new one will have a different set of randomness, so they should all move in a different way;
	
		float yPos = _yPer * _ticker + _startPos.y;
		float xPos = Mathf.Sin(_ticker * _sinTime) * _xDist + _startPos.x;

		_transform.anchoredPosition = new Vector2(xPos,yPos);

		_ticker += Time.deltaTime;

		if (_ticker >= _endTime)
			Restart();
	}
}
