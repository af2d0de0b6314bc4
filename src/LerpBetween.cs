using UnityEngine;

/// <summary>
/// Lerps an object between where it sits and a position offset from there, as a banner sliding in
/// and out
/// </summary>
public class LerpBetween : LerpBehaviour
{
    /// <summary>
    /// How far from where it sits the object moves when offset
    /// </summary>
    [SerializeField]
    private Vector3 _offset;

    /// <summary>
    /// Where the object sits when not offset
    /// </summary>
    private Vector3 _origin;

    /// <summary>
    /// Whether the origin has been taken yet
    /// </summary>
    private bool _preset;

    /// <summary>
    /// Whether to lerp towards the offset or back to the origin
    /// </summary>
    private bool _offsetOn;

    /// <summary>
    /// Moves the object to its offset position, or back where it sits
    /// </summary>
    /// <param name="offset">If set to <c>true</c> move to the offset.</param>
    public void Offset(bool offset)
    {
        if (!_preset)
        {
            _origin = transform.localPosition;
            _preset = true;
        }
        else if (_offsetOn == offset)
        {
            // Fix for duplicate sets
            return;
        }

        _offsetOn = offset;
        LerpStart();
    }

    /// <summary>
    /// Callback to apply the position on lerp
    /// </summary>
    /// <param name="progress">Progress of lerp</param>
    protected override void LerpUpdate(float progress)
    {
        base.LerpUpdate(progress);
        transform.localPosition = _origin + _offset * (_offsetOn ? progress : (1.0f - progress));
    }
}
