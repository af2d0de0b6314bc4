using UnityEngine;

/// <summary>
/// Defines basic behaviors for a lerpable object
/// </summary>
public abstract class LerpBehaviour : MonoBehaviour 
{
	/// <summary>
	/// The curve to use for lerping
	/// </summary>
	[Header("Lerp Data")][SerializeField]
	private AnimationCurve	_lerpCurve;

	/// <summary>
	/// Whether to use the update cycle
	/// </summary>
	private bool			_active;

	/// <summary>
	/// The total lerp time in seconds
	/// </summary>
	[SerializeField]
	private float 			_lerpTime = 0.3f;
	/// <summary>
	/// The progress of lerping, from 0f to 1f
	/// </summary>
	private float 			_lerpProgress;

	/// <summary>
	/// Unity initialize
	/// </summary>
	private void Awake() {
		LerpReset();
	}

	/// <summary>
	/// Unity Update
	/// </summary>
	private void Update() {
		if (!_active) {
			return;
		}

		_lerpProgress += Time.deltaTime / _lerpTime;
		if (_lerpProgress >= 1.0f) {
			_lerpProgress = 1.0f;
			_active = false;
		}

		LerpUpdate(_lerpCurve.Evaluate(_lerpProgress));
	}

	/// <summary>
	/// Sends an update to the child lerper
	/// </summary>
	/// <param name="progress">Progress through the lerp</param>
	protected virtual void LerpUpdate(float progress) {
	}

	/// <summary>
	/// Resets to beginning
	/// </summary>
	protected virtual void LerpReset() {
		_active = false;
		_lerpProgress = 0f;
	}

	/// <summary>
	/// Starts the lerp with some data
	/// </summary>
	/// <param name="initialProgress">Set the lerp through x of the total
	/// use this if there is an initial value we need to skip</param>
	protected void LerpStart(float initialProgress = 0.0f) {
		_active = true;
		_lerpProgress = initialProgress;
	}

	public void SetLerpTime(float time)
	{
		_lerpTime = time;
	}
}
