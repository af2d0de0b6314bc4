/*
 * Scrolls a scroll view so that a target element's center lines up with the center of a reference
 * rect, either at once or over time. CenterOnItem converts both centers into the scroll rect's
 * local space, takes their offset, and zeroes any axis the view can't scroll. It then divides by
 * the scrollable size to get a normalized shift. With snapping it sets the position directly;
 * otherwise it stores the start and target and starts the lerp, and LerpUpdate interpolates
 * between them.
 */
using UnityEngine;
using UnityEngine.UI;

// This script is attached to the SCROLLABLE object as it requires specific links to other parts of the Scroll View

[RequireComponent(typeof (ScrollRect))]
public class ScrollRectEnsureVisible : LerpBehaviour
{
  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Variables

  [SerializeField, Header("Scroll Data")] private bool _snap = false;

  [SerializeField] private RectTransform _containerRect = null;
  private ScrollRect _scrollRect = null;

  private RectTransform _scrollTransform = null;
  private RectTransform _content = null;

  private Vector2 _startPos = Vector2.zero;
  private Vector2 _targetPos = Vector2.zero;

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Mono Methods

  private void Awake()
  {
    _scrollRect = GetComponent<ScrollRect>();
    _scrollTransform = _scrollRect.transform as RectTransform;
    _content = _scrollRect.content;

    if (_containerRect == null)
    {
      // With no container assigned, the scroll view's own rect is used, so items are centered in
      // the view itself.
      _containerRect = GetComponent<RectTransform>();
    }
  }

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Methods

  /// <summary>
  /// Centers our rectangle positioning on the given object.
  /// </summary>
  /// <param name="target"></param>
  public void CenterOnItem(RectTransform target)
  {
    // Item is here
    var itemCenterPositionInScroll = GetWorldPointInWidget(_scrollTransform, GetWidgetWorldPoint(target));

    // But must be here
    var targetPositionInScroll = GetWorldPointInWidget(_scrollTransform, GetWidgetWorldPoint(_containerRect));
    // Offset from the item's center to the reference center, in scroll-local units.
    var centerPoint = targetPositionInScroll - itemCenterPositionInScroll;

    // So it has to move this distance
    var difference = centerPoint;
    difference.z = 0.0f;

    if (!_scrollRect.horizontal)
    {
      difference.x = 0.0f;
    }
    if (!_scrollRect.vertical)
    {
      difference.y = 0.0f;
    }

    // Dividing by content size minus view size turns local units into normalized units. For
    // example, content 1000 wide in a 400 view turns a 150 offset into 0.25. When the two sizes
    // match within epsilon, that axis can't scroll, so it gets 0 and the division by zero is
    // avoided.
    var normalizedDifference = new Vector2(
                                           Mathf.Abs(_content.rect.size.x - _scrollTransform.rect.size.x) >
                                           Mathf.Epsilon
                                             ? difference.x / (_content.rect.size.x - _scrollTransform.rect.size.x)
                                             : 0f,
                                           Mathf.Abs(_content.rect.size.y - _scrollTransform.rect.size.y) >
                                           Mathf.Epsilon
                                             ? difference.y / (_content.rect.size.y - _scrollTransform.rect.size.y)
                                             : 0f);

    // Subtracted because moving the content toward higher coordinates corresponds to a lower
    // normalized position.
    var newNormalizedPosition = _scrollRect.normalizedPosition - normalizedDifference;
    if (_scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
    {
      // Unless movement is unrestricted, the position is clamped to 0..1, so items near the ends
      // of the content stop short of being centered.
      newNormalizedPosition.x = Mathf.Clamp01(newNormalizedPosition.x);
      newNormalizedPosition.y = Mathf.Clamp01(newNormalizedPosition.y);
    }

    if (_snap)
    {
      _scrollRect.normalizedPosition = newNormalizedPosition;
    }
    else
    {
      _startPos = _scrollRect.normalizedPosition;
      _targetPos = newNormalizedPosition;
      LerpStart(0);
    }
  }

  private Vector3 GetWidgetWorldPoint(RectTransform target)
  {
    // Pivot position + item size has to be included
    var pivotOffset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x,
                                  (0.5f - target.pivot.y) * target.rect.size.y,
                                  0.0f);

    var localPosition = target.localPosition + pivotOffset;

    return target.parent.TransformPoint(localPosition);
  }

  private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
  {
    return target.InverseTransformPoint(worldPoint);
  }

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Lerping

  protected override void LerpUpdate(float progress)
  {
    base.LerpUpdate(progress);

    // Interpolates between the stored start and target by the progress the base lerp supplies.
    _scrollRect.normalizedPosition = Vector2.Lerp(_startPos, _targetPos, progress);
  }

  #endregion
}
