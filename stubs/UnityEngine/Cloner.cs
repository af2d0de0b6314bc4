// Stand-in for the Unity engine: Instantiate (deep copy of an object tree, references inside it remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>Copies the original's object tree (or an asset); then Awake/OnEnable on the copy if it is active.</summary>
        internal static Object Instantiate(Object original, (Vector3 position, Quaternion rotation)? pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                copy.destroyQueued = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            Life.building++;
            try
            {
                root = CloneTree(source, null, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                root.name = source.name + "(Clone)";
                if (pose != null) { root.transform.position = pose.Value.position; root.transform.rotation = pose.Value.rotation; }
                else if (!(root.transform is RectTransform))
                {
                    // Placed at the original's world pose; a RectTransform keeps its layout values (anchoredPosition...).
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
            }
            finally { Life.building--; }
            if (root.activeInHierarchy) Life.Wake(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            if (st is RectTransform srt) Life.MakeRect(go).CopyLayout(srt);
            else t.LocalPos = st.LocalPos;
            t = go.transform;
            t.lrot = st.lrot;
            t.lscale = st.lscale;
            map[st] = t;
            if (parent != null) { t.parentT = parent.transform; parent.transform.children.Add(t); }
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = Life.Attach(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in st.children) CloneTree(child.gameObject, go, map);
            return go;
        }

        /// <summary>The stand-in's own components: every field. The game's: the fields Unity serializes (others keep their initial values).</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                    if (own || Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || HasSerializeField(f)) && SceneText.IsSerializableType(f.FieldType);

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (CustomAttributeData a in f.CustomAttributes)
                if (a.AttributeType.Name == "SerializeField" || a.AttributeType.Name == "SerializeFieldAttribute") return true;
            return false;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e: return e.Remapped(map);
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(type, value);
            if (SceneText.IsSerializableClass(type) && type.Assembly != typeof(Object).Assembly)
            {
                object copy = SceneText.Create(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
