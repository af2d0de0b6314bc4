using UnityEngine;

/// <summary>
/// Lerps canvas groups to a new alpha
/// </summary>
public class LerpCanvasGroup : LerpBehaviour 
{
    private const float _DISABLE_THRESHOLD = 0.99f;

    /// <summary>
    /// The canvas group to lerp on
    /// </summary>
    [SerializeField]
    private CanvasGroup _applyTo;

    [SerializeField]
    private bool _neverInteract;

    [SerializeField]
    private bool _alwaysInteract;

    /// <summary>
    /// Whether to lerp from 0->1 or from 1->0
    /// </summary>
    private bool _show;

    /// <summary>
    /// Used to prevent problems from initial start
    /// </summary>
    private bool _preset;

    private void Start()
    {
        if (_applyTo == null)
        {
            _applyTo = GetComponent<CanvasGroup>();
        }

        if (_applyTo == null)
        {
            return;
        }

        if (_preset)
        {
            return;
        }

        // Consider preset
        _show = (_applyTo.alpha > _DISABLE_THRESHOLD);
        _preset = true;
    }

    /// <summary>
	/// Callback to perform conversion on lerp
	/// </summary>
	/// <param name="progress">Progress of lerp</param>
	protected override void LerpUpdate(float progress) 
    {
		base.LerpUpdate(progress);
		SetAlpha(_show ? progress : (1.0f - progress));
	}

	/// <summary>
	/// Called to set alpha
	/// </summary>
	/// <param name="amount">The alpha amount (0-1)</param>
	private void SetAlpha(float amount) 
    {
        if (_applyTo == null)
        {
            _applyTo = GetComponent<CanvasGroup>();
        }

        if (_applyTo == null)
        {
            return;
        }

		_applyTo.alpha = amount;
		_applyTo.blocksRaycasts = (amount > _DISABLE_THRESHOLD);
		_applyTo.interactable = (amount > _DISABLE_THRESHOLD);

        if (_neverInteract)
        {
            _applyTo.blocksRaycasts = false;
            _applyTo.interactable = false;
        }

        if (_alwaysInteract)
        {
            _applyTo.blocksRaycasts = true;
            _applyTo.interactable = true;
        }
	}

    public bool GetVisible()
    {
        return _show;
    }

	/// <summary>
	/// Sets whether this canvas should be visible or not
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void SetVisible(bool show) 
    {
        // Fix for duplicate sets
        if (_show == show && _preset)
        {
            return;
        }
        _preset = true;

		_show = show;
		LerpStart();
	}

    /// <summary>
    /// Sets the visibility of this canvas instantly (not through the animation curve)
    /// </summary>
    /// <param name="show"></param>
    public void SetVisibleInstant(bool show)
    {
        _preset = true;

        _show = show;
        SetAlpha(_show ? 1.0f : 0.0f);
    }
}
