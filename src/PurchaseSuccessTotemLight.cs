/*
 * Animates a light that moves vertically and changes colour in repeating cycles. Each cycle picks
 * a random speed and duration, offsets the anchored y from the first recorded position, lerps from
 * the start colour to the end colour, then restarts. The first cycle begins at a random point, so
 * several lights are out of step.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseSuccessTotemLight : MonoBehaviour
{
    [SerializeField]
    private RectTransform _transform;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private float _yPerMin;

    [SerializeField]
    private float _yPerMax;

    [SerializeField]
    private float _timeMin;

    [SerializeField]
    private float _timeMax;

    [SerializeField]
    private Color _startColor;

    [SerializeField]
    private Color _endColor;

    float _ticker;
    Vector2 _startPos;
    float _endTime;
    float _yPer;

    void Start()
    {
        if (_transform == null)
        {
            _transform = this.transform as RectTransform;
        }
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        Restart(true);
    }

    void Restart(bool isNew = false)
    {
        if (isNew)
        {
            // Only the first call records the start position, so every later cycle measures from
            // the same spot.
            _startPos = _transform.anchoredPosition;
        }
        _yPer = Random.Range(_yPerMin, _yPerMax);
        _endTime = Random.Range(_timeMin, _timeMax);
        // Example: with an _endTime of 2, a new light starts anywhere from 0 to 2 seconds into its
        // first cycle, and later cycles start at 0.
        _ticker = isNew ? Random.Range(0, _endTime) : 0;
    }

    void Update()
    {
        // Example: with a _yPer of 10, after 0.5 seconds the light sits 5 units from its start y,
        // and its colour is a quarter of the way to _endColor when _endTime is 2.
        float yPos = (_yPer * _ticker + _startPos.y);
        _transform.anchoredPosition = new Vector2(_transform.anchoredPosition.x, yPos);
        float col = _ticker / _endTime;
        _image.color = Color.Lerp(_startColor, _endColor, col);
        _ticker += Time.deltaTime;

        if (_ticker >= _endTime)
        {
            Restart();
        }
    }
}
