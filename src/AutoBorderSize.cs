/*
 * Keeps a rect's left, right, bottom and top offsets equal to its image sprite's border sizes, so
 * the rect reaches outward past its anchors by the border amount, in edit mode as well. The layout
 * system calls the horizontal and vertical setters, and each returns early when no sprite is
 * assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class AutoBorderSize : UIBehaviour, ILayoutSelfController
{
  private Image _image;
  private RectTransform _rect;

  private Image MainImage
  {
    get
    {
      if (_image == null)
      {
        _image = GetComponent<Image>();
      }
      return _image;
    }
  }

  private RectTransform MainRect
  {
    get
    {
      if (_rect == null)
      {
        _rect = GetComponent<RectTransform>();
      }
      return _rect;
    }
  }

  public void SetLayoutHorizontal()
  {
    if (MainImage == null || MainRect == null || MainImage.sprite == null)
    {
      return;
    }

    // Sprite border components are left, bottom, right, top (x, y, z, w). For example, a left
    // border of 10 and a right border of 12 give offsetMin.x of -10 and offsetMax.x of 12,
    // widening the rect by 22.
    MainRect.offsetMax = new Vector2(MainImage.sprite.border.z, MainRect.offsetMax.y);
    MainRect.offsetMin = new Vector2(-MainImage.sprite.border.x, MainRect.offsetMin.y);
  }

  public void SetLayoutVertical()
  {
    if (MainImage == null || MainRect == null || MainImage.sprite == null)
    {
      return;
    }

    MainRect.offsetMax = new Vector2(MainRect.offsetMax.x, MainImage.sprite.border.w);
    MainRect.offsetMin = new Vector2(MainRect.offsetMin.x, -MainImage.sprite.border.y);
  }
}
