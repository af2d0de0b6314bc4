// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local/world math, layout values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;

        internal virtual Vector3 LocalPos { get => _localPosition; set => _localPosition = value; }

        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Vector3 localEulerAngles { get => lrot.eulerAngles; set => lrot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? LocalPos : parentT.TransformPoint(LocalPos);
            set => LocalPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lrot : parentT.rotation * lrot;
            set => lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// forward is read-only in this stub; Unity's forward can also be set, which rotates the
        /// transform to face that direction.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;
        /// <summary>
        /// lossyScale is internal in this stub, while Unity exposes it publicly.
        /// </summary>
        internal Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = LocalPos + lrot * Vector3.Scale(lscale, point);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentT == null ? point : parentT.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(lrot) * (p - LocalPos), lscale);
        }

        public void Rotate(Vector3 eulerAngles) => lrot = lrot * Quaternion.Euler(eulerAngles);

        /// <summary>
        /// root is internal in this stub, while Unity exposes it publicly.
        /// </summary>
        internal Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves under <paramref name="parent"/> as its last child; keeps the world pose if <paramref name="worldPositionStays"/>.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentT || go == null) return;
            // A parent that is this transform or one of its descendants makes this stub return
            // silently with nothing changed, whereas Unity logs an error and refuses the move.
            for (Transform t = parent; t != null; t = t.parentT) if (t == this) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = Object.IsNull(parent) ? null : parent;
            parentT?.children.Add(this);
            if (worldPositionStays)
            {
                lrot = parentT == null ? rot : Quaternion.Inverse(parentT.rotation) * rot;
                lscale = parentT == null ? scale : Divide(scale, parentT.lossyScale);
                position = pos;
            }
            Life.ActiveChanged(go, wasActive);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>The child with that name, or a path of names ("a/b").</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// A transform with no parent always gives 0 in this stub, while Unity gives its index
        /// among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Root transforms are left where they are in this stub, unlike Unity, which reorders
            // them among the scene's root objects.
            if (parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    /// <summary>
    /// Stores the layout values as Unity does: anchoredPosition is the pivot's offset from the anchor reference point in the
    /// parent's rect; localPosition is derived from it. rect size = sizeDelta + anchor span * parent size; a root object with
    /// a Canvas spans the screen.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 _anchored;
        float _z;
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get => _anchored; set => _anchored = value; }

        internal override Vector3 LocalPos
        {
            get { Vector2 a = AnchorReference(); return new Vector3(a.x + _anchored.x, a.y + _anchored.y, _z); }
            set { Vector2 a = AnchorReference(); _anchored = new Vector2(value.x - a.x, value.y - a.y); _z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => new Vector2(_anchored.x - sizeDelta.x * pivot.x, _anchored.y - sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                _anchored += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(_anchored.x + sizeDelta.x * (1f - pivot.x), _anchored.y + sizeDelta.y * (1f - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                _anchored += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        Vector2 Size
        {
            get
            {
                if (parentT is RectTransform p)
                {
                    Vector2 ps = p.Size;
                    return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
                }
                if (parentT == null && go != null && IsCanvas(go)) return new Vector2(Screen.width, Screen.height);
                return sizeDelta;
            }
        }

        Vector2 AnchorReference()
        {
            if (!(parentT is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                               r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }

        static bool IsCanvas(GameObject go)
        {
            foreach (Component c in go.components) if (c.GetType().Name == "Canvas") return true;
            return false;
        }

        internal void CopyLayout(RectTransform from)
        {
            anchorMin = from.anchorMin; anchorMax = from.anchorMax; pivot = from.pivot; sizeDelta = from.sizeDelta;
            _anchored = from._anchored; _z = from._z;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>True if the screen point falls in the rect, seen through <paramref name="cam"/> (null: world units are pixels).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (Object.IsNull(rect)) return false;
            Rect r = rect.rect;
            Vector3 a = rect.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            Vector3 b = rect.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            if (!Object.IsNull(cam)) { a = cam.WorldToScreen(a); b = cam.WorldToScreen(b); }
            return screenPoint.x >= Math.Min(a.x, b.x) && screenPoint.x <= Math.Max(a.x, b.x)
                && screenPoint.y >= Math.Min(a.y, b.y) && screenPoint.y <= Math.Max(a.y, b.y);
        }
    }
}
