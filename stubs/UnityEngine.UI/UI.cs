// Stand-in for the Unity engine: UI components (UnityEngine.UI). Nothing is drawn or laid out; values are kept.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public virtual void SetNativeSize() { }

        /// Builds the graphic's geometry; this stand-in makes none.
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get; set => field = Mathf.Clamp01(value); } = 1f;
        public int fillOrigin { get; set; }
    }

    public class RawImage : Graphic
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text { get; set => field = value ?? ""; } = "";
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Selectable : UIBehaviour
    {
        Image _image;

        public bool interactable { get; set; } = true;

        /// The Image it tints: the one on its own object (added if there is none, as the editor makes buttons).
        public Image image
        {
            get
            {
                if (_image == null && gameObject != null) _image = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                return _image;
            }
            set => _image = value;
        }

        public virtual bool IsInteractable() => interactable;
    }

    /// A click calls what onClick is wired to, while the button is active and interactable.
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    /// A click turns it over; each change of isOn is sent to what onValueChanged is wired to.
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// value is kept within minValue (0) and maxValue (1 unless set); each change is sent to what onValueChanged is wired to.
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        const float MinValue = 0f;
        float _max = 1f, _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float maxValue { get => _max; set { _max = value; this.value = _value; } }

        public float value
        {
            get => _value;
            set
            {
                float was = _value;
                _value = Mathf.Clamp(value, MinValue, _max);
                if (_value != was) onValueChanged.Invoke(_value);
            }
        }
    }

    /// An end of editing is sent to what onEndEdit is wired to, with the text.
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set => field = value ?? ""; } = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [SerializeField] RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 normalizedPosition { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    /// Not abstract here, so an inspector field of this type can hold a blank one.
    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    public abstract class BaseVertexEffect : UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
    }

    public class Shadow : BaseVertexEffect
    {
        protected Shadow() { }

        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive()) return;
            ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
        }

        /// Turns verts[start..end) into their shadow (moved by x, y and coloured, keeping the vertex alpha),
        /// and appends untouched copies of them, so the originals come after (over) the shadow.
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex v = verts[i];
                verts.Add(v);
                Color32 c = color;
                c.a = (byte)(c.a * v.color.a / 255);
                v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
                v.color = c;
                verts[i] = v;
            }
        }
    }
}
