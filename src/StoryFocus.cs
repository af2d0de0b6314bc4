using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

// adjusts the horizontal pivot of a rect transform based on the screen orientation
public class StoryFocus : MonoBehaviour
{
    [SerializeField] private RectTransform _pivotMod;
    [SerializeField] private float _landscapeFocus = 0.5f;
    public float focus;

    void Update()
    {
        if (_pivotMod == null)
        {
            return;
        }
        float xPivot = ResolutionDetector.IsPortrait() ? focus : _landscapeFocus;
        _pivotMod.pivot = new Vector2(xPivot, _pivotMod.pivot.y);
    }
}
