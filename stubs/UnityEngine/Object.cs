// Stand-in for the Unity engine: UnityEngine.Object (identity, destroy, instantiate, find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        internal bool destroyQueued;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other == null ? IsNull(this) : ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>Destroys the object at the end of the frame (at once for assets).</summary>
        public static void Destroy(Object obj) => Life.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => Life.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // A target that is neither a GameObject nor a Component is ignored in this stub, while
            // Unity also keeps other objects, such as assets, across scene loads.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go)) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, (position, rotation));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Life.LiveComponents(type)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Component c in Life.LiveComponents(typeof(T))) list.Add((T)(Object)c);
            return list.ToArray();
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }
}
