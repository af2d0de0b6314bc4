/*
 * Each frame, shows the scroll bar only while the scroll rect is at least as wide as its
 * container; equal widths still show it.
 */
using UnityEngine;

public class BestiaryScrollVisibility : MonoBehaviour
{
    [SerializeField]
    private RectTransform _scrollContainer;
    [SerializeField]
    private RectTransform _scrollRect;
    [SerializeField]
    private GameObject _scrollBar;

    private void Update()
    {
        bool showScroll = _scrollRect.rect.size.x >= _scrollContainer.rect.size.x;
        _scrollBar.SetActive(showScroll);
    }
}
