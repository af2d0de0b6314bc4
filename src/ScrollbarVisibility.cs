/*
 * Each frame, shows the scroll bar only when the watched rect is at least as large as the
 * container along the chosen axis, and hides it otherwise. The axis is width by default, or height
 * when _vertical is set.
 */
using UnityEngine;

public class ScrollbarVisibility : MonoBehaviour
{
  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Variables

  [SerializeField] private RectTransform _scrollContainer;

  [SerializeField] private RectTransform _scrollRect;

  [SerializeField] private GameObject _scrollBar;

  [SerializeField] private bool _vertical = false;

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Methods

  //~~~~~~~~~~~~~~~~~~~~
  #region Unity

  private void Update()
  {
    bool active;

    if (!_vertical)
    {
      // Equal sizes count as needing the bar.
      active = _scrollRect.rect.size.x >= _scrollContainer.rect.size.x;
    }
    else
    {
      active = _scrollRect.rect.size.y >= _scrollContainer.rect.size.y;
    }

    _scrollBar.SetActive(active);
  }

  #endregion
  #endregion
}
