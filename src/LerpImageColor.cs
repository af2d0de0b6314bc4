using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lerps an image between a hidden and a shown colour, as a popup's background fade
/// </summary>
public class LerpImageColor : LerpBehaviour
{
    /// <summary>
    /// The image to colour
    /// </summary>
    [SerializeField]
    private Image _applyTo;

    /// <summary>
    /// The colour when hidden
    /// </summary>
    [SerializeField]
    private Color _hiddenColor = new Color(0f, 0f, 0f, 0f);

    /// <summary>
    /// The colour when shown
    /// </summary>
    [SerializeField]
    private Color _shownColor = new Color(0f, 0f, 0f, 0.5f);

    /// <summary>
    /// Whether to lerp from hidden to shown or from shown to hidden
    /// </summary>
    private bool _show;

    /// <summary>
    /// Sets whether the image should be shown or hidden
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void SetStatus(bool show)
    {
        _show = show;
        LerpStart();
    }

    /// <summary>
    /// Callback to apply the colour on lerp
    /// </summary>
    /// <param name="progress">Progress of lerp</param>
    protected override void LerpUpdate(float progress)
    {
        base.LerpUpdate(progress);

        if (_applyTo == null)
        {
            _applyTo = GetComponent<Image>();
        }

        if (_applyTo == null)
        {
            return;
        }

        _applyTo.color = Color.Lerp(_hiddenColor, _shownColor, _show ? progress : (1.0f - progress));
    }
}
