/*
 * Places the panel at one of two anchored Y values based on screen aspect ratio, both at Start and
 * on each resolution change. OnDestroy removes the handler from the static event.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;

[RequireComponent(typeof(RectTransform))]
public class MapLeftPanelLayout : MonoBehaviour
{
    [SerializeField]
    private RectTransform _rectTransform;

    [SerializeField]
    private float _overY;

    [SerializeField]
    private float _underY = -109f;

    [SerializeField]
    private float _overAspect = 0.975f;

    private void Start()
    {
        SetPos(ResolutionDetector.Instance.CurrentResolution, ResolutionDetector.IsPortrait());
        ResolutionDetector.ResolutionChanged += SetPos;
    }

    private void OnDestroy()
    {
        ResolutionDetector.ResolutionChanged -= SetPos;
    }

    private void SetPos(IntVector2 newRes, bool isPortrait)
    {
        // The cast keeps the fraction. For example, 1920x1080 gives 1.78, which is above 0.975, so
        // _overY is used; 768x1024 gives 0.75, so _underY is used.
        float aspect = (float) newRes.x/newRes.y;
        _rectTransform.anchoredPosition = new Vector2(
            _rectTransform.anchoredPosition.x, 
            aspect > _overAspect ? _overY : _underY
        );
    }
}
