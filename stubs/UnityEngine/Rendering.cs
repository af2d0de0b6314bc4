// Stand-in for the Unity engine: rendering and art (textures, sprites, materials, renderers, canvas, immediate GUI). Nothing is drawn; values are kept.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int _width, _height;

        internal Texture() { }

        public virtual int width => _width;
        public virtual int height => _height;
    }

    /// Keeps its pixels (allocated on first SetPixel) and raw data; nothing is decoded.
    public class Texture2D : Texture
    {
        Color[] _pixels;
        internal byte[] rawData;
        internal TextureFormat format = TextureFormat.RGBA32;

        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height)
        {
            _width = Math.Max(1, width);
            _height = Math.Max(1, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
            this.format = format;
        }

        int Index(int x, int y) => Mathf.Clamp(y, 0, _height - 1) * _width + Mathf.Clamp(x, 0, _width - 1);

        public Color GetPixel(int x, int y) => _pixels == null ? default : _pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (_pixels == null) _pixels = new Color[_width * _height];
            _pixels[Index(x, y)] = color;
        }

        public void Apply() { }

        /// As Unity: the data must hold every pixel of the texture's size and format.
        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < _width * _height * (format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4))
                throw new Exception("LoadRawTextureData: not enough data provided (will result in overread).");
            rawData = data;
        }

        /// Not decoded: keeps the PNG or JPG bytes; false for empty data.
        public bool LoadImage(byte[] data)
        {
            rawData = data;
            return data.Length > 0;
        }
    }

    public class Cubemap : Texture
    {
        internal Cubemap() { }
    }

    public class Sprite : Object
    {
        Texture2D _texture;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { _texture = texture, name = texture != null ? texture.name : "" };

        /// A blank sprite still has a (blank, 1x1) texture, as every sprite has one in the engine.
        public Texture2D texture => _texture ??= new Texture2D(1, 1) { name = name };
        public Vector4 border => new Vector4(0f, 0f, 0f, 0f);
    }

    public class Material : Object
    {
        internal Material() { }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public void SetTexture(string propertyName, Texture texture)
        {
            if (propertyName == "_MainTex") mainTexture = texture;
        }

        public void SetFloat(string propertyName, float value) { }
    }

    public class Mesh : Object
    {
        internal Mesh() { }
    }

    public class Font : Object
    {
        internal Font() { }
    }

    /// One material slot: material and sharedMaterial are the same (no per-renderer copy is made);
    /// reading material when none is set gives a blank one. Always counted as visible.
    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;
        public bool isVisible => true;

        public Material material
        {
            get => _material ??= new Material { name = name };
            set => _material = value;
        }

        public Material sharedMaterial { get => _material; set => _material = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// Immediate-mode debug GUI: draws nothing, no button is ever pressed.
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
