using UnityEngine;

/// <summary>
/// Triggers an animation over and over
/// </summary>
public class RepeatAnimationTrigger : MonoBehaviour 
{
	/// <summary>
	/// The animator to trigger
	/// </summary>
	[SerializeField][Header("Animation Data")]
	private Animator _animator;

	/// <summary>
	/// The trigger string
	/// </summary>
	[SerializeField]
	private string _triggerString;

	/// <summary>
	/// The time before triggering
	/// </summary>
	[SerializeField][Header("Timing Data")]
	private float _triggerTime;

	/// <summary>
	/// Add in this much randomness to the trigger time
	/// </summary>
	[SerializeField]
	private float _randomVariation;

	/// <summary>
	/// Internal ticker
	/// </summary>
	private float _ticker;
	/// <summary>
	/// When triggered, a timer is set to retrigger (plus random variance)
	/// </summary>
	private float _nextTime;

    private void Start()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
        Reset();
    }

    /// <summary>
    /// Called to setup
    /// </summary>
    private void Reset()
    {
		_ticker = 0;
		_nextTime = _triggerTime + Random.Range(-_randomVariation, _randomVariation);
    }

    /// <summary>
    /// Called when triggering the animation
    /// </summary>
    private void Trigger()
    {
        if (_animator == null)
        {
            return;
        }

        _animator.SetTrigger(_triggerString);
    }

    /// <summary>
    /// Unity Update.
    /// </summary>
    private void Update()
    {
        _ticker += Time.deltaTime;
        if (_ticker >= _nextTime)
        {
            Trigger();
			Reset();
        }
    }
}
