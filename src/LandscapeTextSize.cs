/*
 * Sets the text's maximum best-fit size from the screen orientation. It applies once at Start with
 * the current resolution, then on each ResolutionChanged event until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class LandscapeTextSize : MonoBehaviour
{
    [SerializeField]
    private Text _applyTo;

    [SerializeField]
    private int _portraitSize = 1;

    [SerializeField]
    private int _landscapeSize = 2;

    private void Start()
    {
        ResolutionChange(ResolutionDetector.Instance.CurrentResolution, ResolutionDetector.IsPortrait());
        ResolutionDetector.ResolutionChanged += ResolutionChange;
    }

    protected void OnDestroy()
    {
        ResolutionDetector.ResolutionChanged -= ResolutionChange;
    }

    private void ResolutionChange(IntVector2 currentResolution, bool isPortrait)
    {
        // A missing reference falls back to a Text on the same object; if there is none, the
        // change is ignored.
        if (_applyTo == null)
        {
            _applyTo = GetComponent<Text>();
        }
        if (_applyTo == null)
        {
            return;
        }
        int val = isPortrait ? _portraitSize : _landscapeSize;
        // Only the best-fit maximum changes, so this has an effect only while the Text resizes for
        // best fit.
        _applyTo.resizeTextMaxSize = val;
    }
}
