// Stand-in for the Unity engine: Resources (prefab files, TextAssets, blank art placeholders) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public byte[] bytes => (byte[])data.Clone(); // a copy on each read, as in Unity
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    /// <summary>
    /// Reads AppContext.BaseDirectory/Resources/&lt;path&gt;.prefab|.bytes|.txt|.json (case-insensitive path).
    /// A .prefab is built once into a template (not in the scene, never updated) that Instantiate copies.
    /// The stand-in's art types with no file are blank placeholders named after the path; other missing paths are null.
    /// </summary>
    public static class Resources
    {
        static Dictionary<string, string> files;
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".bytes", ".txt", ".json" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject template = Prefab(path);
                if (template != null)
                    return type == typeof(Object) || type == typeof(GameObject) ? template : template.GetComponent(type);
            }
            if (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = Text(path);
                if (text != null) return text;
            }
            if (typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly && type != typeof(Object)
                && type != typeof(TextAsset) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                if (placeholders.TryGetValue((path, type), out Object blank) && !Object.IsNull(blank)) return blank;
                // When no file matches, an art type such as a texture, sprite or material gives a
                // new blank object named after the last part of the path, cached per path and
                // type, whereas Unity gives null for a path with no asset.
                return placeholders[(path, type)] = SceneText.Asset(type, path.Substring(path.LastIndexOf('/') + 1));
            }
            return null;
        }

        /// <summary>Loaded now; the request is done on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { loaded = Load(path, typeof(T)) };
            EngineLoop.CompleteNextFrame(request);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed in this stub: cached prefab templates, texts and placeholders all
            // stay, whereas Unity unloads the assets that nothing references any more.
            var op = new AsyncOperation();
            EngineLoop.CompleteNextFrame(op);
            return op;
        }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject cached) && !Object.IsNull(cached)) return cached;
            string file = Find(path, ".prefab");
            if (file == null) return null;
            List<GameObject> roots = SceneText.Build(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file), true, file);
            return prefabs[path] = roots[0];
        }

        static TextAsset Text(string path)
        {
            if (texts.TryGetValue(path, out TextAsset cached) && !Object.IsNull(cached)) return cached;
            foreach (string ext in textExtensions)
            {
                string file = Find(path, ext);
                if (file == null) continue;
                var asset = new TextAsset { data = File.ReadAllBytes(file), name = Path.GetFileNameWithoutExtension(file) };
                return texts[path] = asset;
            }
            return null;
        }

        static string Find(string path, string extension)
        {
            if (files == null)
            {
                files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                    foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                        files[Path.GetRelativePath(root, f).Replace('\\', '/')] = f;
            }
            return files.TryGetValue(path + extension, out string found) ? found : null;
        }
    }
}
