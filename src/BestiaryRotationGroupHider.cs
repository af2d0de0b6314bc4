/*
 * Shows a canvas group only in the orientation chosen by _enableWhenIn. Otherwise the group gets
 * zero alpha and takes no input. The state is checked at Start and again on each
 * ResolutionDetector change.
 */
using UnityEngine;

public class BestiaryRotationGroupHider : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _group;
    [SerializeField]
    private Orientation _enableWhenIn;

    private enum Orientation { Portrait, Landscape }

    private void Start()
    {
        if (_group == null)
            _group = GetComponent<CanvasGroup>();

        UpdateOrientation(UserInterface.System.ResolutionDetector.Instance.CurrentResolution, UserInterface.System.ResolutionDetector.IsPortrait());
        UserInterface.System.ResolutionDetector.ResolutionChanged += UpdateOrientation;
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event when the object is destroyed.
        UserInterface.System.ResolutionDetector.ResolutionChanged -= UpdateOrientation;
    }

    private void UpdateOrientation(IntVector2 newRes, bool isPortrait)
    {
        if (_group == null)
            return;

        bool shouldShow;
        // For example, with _enableWhenIn set to Landscape, a portrait screen gives shouldShow
        // false, so the group turns invisible and ignores clicks.
        if (isPortrait)
            shouldShow = _enableWhenIn == Orientation.Portrait;
        else
            shouldShow = _enableWhenIn == Orientation.Landscape;

        _group.alpha = shouldShow ? 1 : 0;
        _group.blocksRaycasts = shouldShow;
        _group.interactable = shouldShow;
    }
}
