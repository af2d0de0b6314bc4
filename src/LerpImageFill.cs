using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lerps an image's fill amount to a new target
/// </summary>
public class LerpImageFill : LerpBehaviour
{
    /// <summary>
    /// The image to fill
    /// </summary>
    [SerializeField]
    private Image _imageTarget;

    /// <summary>
    /// Maps a target (0-1) to the fill amount shown for it
    /// </summary>
    [SerializeField]
    protected AnimationCurve _fillCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    /// <summary>
    /// The fill amount the lerp starts from
    /// </summary>
    private float _from;

    /// <summary>
    /// The fill amount the lerp ends at
    /// </summary>
    private float _to;

    /// <summary>
    /// The image being filled
    /// </summary>
    protected Image ImageTarget
    {
        get
        {
            if (_imageTarget == null)
            {
                _imageTarget = GetComponent<Image>();
            }
            return _imageTarget;
        }
    }

    /// <summary>
    /// The fill amount last applied
    /// </summary>
    protected float PreviousValue { get; private set; }

    /// <summary>
    /// Starts lerping the fill from where it is to the new target
    /// </summary>
    /// <param name="newTarget">The target, from 0 to 1</param>
    /// <returns>The fill amount the target maps to</returns>
    public virtual float SetTarget(float newTarget)
    {
        _from = PreviousValue;
        _to = _fillCurve.Evaluate(Mathf.Clamp01(newTarget));
        LerpStart();
        return _to;
    }

    /// <summary>
    /// Callback to apply the fill on lerp
    /// </summary>
    /// <param name="progress">Progress of lerp</param>
    protected override void LerpUpdate(float progress)
    {
        base.LerpUpdate(progress);
        PreviousValue = Mathf.Lerp(_from, _to, progress);
        ImageTarget.fillAmount = PreviousValue;
    }
}
