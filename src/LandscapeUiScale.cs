/*
 * Scales the transform uniformly by the portrait or landscape factor. The scale is applied at
 * Start and again on each ResolutionChanged event until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class LandscapeUiScale : MonoBehaviour
{
    [SerializeField]
    private float _portraitScale = 1f;

    [SerializeField]
    private float _landscapeScale = 1.775f;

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
        float val = isPortrait ? _portraitScale : _landscapeScale;
        // Example: in landscape with the default 1.775, the scale becomes (1.775, 1.775, 1.775).
        transform.localScale = new Vector3(val, val, val);
    }
}
