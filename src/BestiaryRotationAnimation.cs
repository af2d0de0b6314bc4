/*
 * Mirrors screen orientation into an animator bool named by _animatorBool. The bool is set once at
 * Start and again on each ResolutionDetector change event.
 */
using UnityEngine;

public class BestiaryRotationAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private string _animatorBool = "Portrait";

    private void Start()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();

        // Applying the current orientation before subscribing sets the correct state without
        // waiting for a change.
        ResolutionChange(UserInterface.System.ResolutionDetector.Instance.CurrentResolution, UserInterface.System.ResolutionDetector.IsPortrait());
        UserInterface.System.ResolutionDetector.ResolutionChanged += ResolutionChange;
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into this object after it is
        // destroyed.
        UserInterface.System.ResolutionDetector.ResolutionChanged -= ResolutionChange;
    }

    private void ResolutionChange(IntVector2 newRes, bool isPortrait)
    {
        if (_animator == null)
            return;

        _animator.SetBool(_animatorBool, isPortrait);
    }
}
