// Stand-in for the Unity engine: builds scenes and prefabs from their text files and fills inspector references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Text format (one item a line; '#' starts a comment line):
    ///   [Name] tag=MainCamera active=false   an object; "[A/B]" is child B of A. In a prefab file the lines before any
    ///                                       header belong to the root (named after the file) and headers are its children.
    ///   TypeName field=value ...            a component on the current object (simple or full type name); field=value sets a
    ///                                       field or property: a value (string, number, bool, enum, "x,y[,z]" vector, "r,g,b[,a]"
    ///                                       colour; "..." quotes spaces), a count for an array/List (or a comma list of values,
    ///                                       ';' between vectors/colours, or of references), null to keep a reference null, the
    ///                                       name/path of an object in the same file for an object/component reference, or a
    ///                                       Resources path for an asset or a prefab. For an event (a button's onClick, a
    ///                                       toggle's or slider's onValueChanged, an input field's onEndEdit) the public method
    ///                                       it is wired to, "Method" or "Method(argument)" (a property's setter "set_Name"), on
    ///                                       the nearest component from the object up, else in the file.
    /// Building adds all objects and components first (Awake deferred), then fills the inspector references, then runs
    /// Awake/OnEnable (not for prefab templates).
    /// </summary>
    internal static class SceneText
    {
        sealed class BuildSet
        {
            public readonly List<GameObject> objects = new List<GameObject>();
            public readonly List<Component> comps = new List<Component>();
            public readonly HashSet<(object, MemberInfo)> keepNull = new HashSet<(object, MemberInfo)>();
            public readonly Dictionary<(object, MemberInfo), int> counts = new Dictionary<(object, MemberInfo), int>();
            public readonly Dictionary<(object, MemberInfo), string> refs = new Dictionary<(object, MemberInfo), string>();
            public readonly List<(Component, MemberInfo, string, string)> listeners = new List<(Component, MemberInfo, string, string)>();
            public string source;

            public void Add(GameObject go)
            {
                objects.Add(go);
                foreach (Component c in go.components) if (!comps.Contains(c)) comps.Add(c);
            }
        }

        internal static List<GameObject> Build(string text, string rootName, bool template, string source)
        {
            var set = new BuildSet { source = source };
            var roots = new List<GameObject>();
            var byPath = new Dictionary<string, GameObject>();
            GameObject root = null, current = null;
            Life.building++;
            if (template) Life.buildingTemplate++;
            try
            {
                if (rootName != null)
                {
                    root = current = new GameObject(rootName);
                    roots.Add(root);
                    set.Add(root);
                }
                var autoAdded = new HashSet<Component>();
                string[] lines = text.Replace("\r", "").Split('\n');
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].Trim();
                    if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
                    string where = source + ":" + (n + 1);
                    if (line.StartsWith("["))
                    {
                        int close = line.IndexOf(']');
                        if (close < 0) throw new FormatException(where + ": missing ']'");
                        string path = line.Substring(1, close - 1).Trim().Trim('/');
                        int slash = path.LastIndexOf('/');
                        GameObject parent = root;
                        if (slash >= 0 && !byPath.TryGetValue(path.Substring(0, slash), out parent))
                            throw new FormatException(where + ": no object '" + path.Substring(0, slash) + "' above");
                        current = new GameObject(slash >= 0 ? path.Substring(slash + 1) : path);
                        if (parent != null) current.transform.SetParent(parent.transform, false);
                        else roots.Add(current);
                        byPath[path] = current;
                        set.Add(current);
                        foreach (var (key, value) in Pairs(Tokens(line.Substring(close + 1)), where))
                        {
                            if (key == "tag") current.tag = value;
                            else if (key == "active") current.SetActiveRaw(bool.Parse(value));
                            else throw new FormatException(where + ": unknown object setting '" + key + "'");
                        }
                        continue;
                    }
                    if (current == null) throw new FormatException(where + ": a component line before any [Object] line");
                    List<string> tokens = Tokens(line);
                    Type type = ComponentType(tokens[0], where);
                    Component comp = current.GetComponent(type);
                    if (comp == null || comp.GetType() != type || !(comp is Transform || autoAdded.Contains(comp)))
                    {
                        var before = new HashSet<Component>(current.components);
                        comp = current.AddComponent(type);
                        foreach (Component c in current.components) if (!before.Contains(c) && c != comp) autoAdded.Add(c);
                    }
                    else autoAdded.Remove(comp);
                    if (comp == null) throw new FormatException(where + ": can't add " + type.FullName);
                    foreach (Component c in current.components) if (!set.comps.Contains(c)) set.comps.Add(c);
                    foreach (var (key, value) in Pairs(tokens.Skip(1), where)) Assign(set, comp, key, value, where);
                }
                set.comps.RemoveAll(c => c.destroyed);
                foreach (var r in set.refs)
                {
                    Type mt = MemberType(r.Key.Item2), elem = ElementType(mt);
                    if (elem == null) { SetMember(r.Key.Item2, r.Key.Item1, Named(set, mt, r.Value)); continue; }
                    string[] names = r.Value.Split(',');
                    IList list = MakeCollection(mt, names.Length);
                    for (int i = 0; i < names.Length; i++) list[i] = Named(set, elem, names[i]);
                    SetMember(r.Key.Item2, r.Key.Item1, list);
                }
                foreach (var r in set.counts)
                {
                    Type mt = MemberType(r.Key.Item2);
                    IList list = MakeCollection(mt, r.Value);
                    GameObject holder = ((Component)r.Key.Item1).gameObject;
                    // Each element of a counted array or list is filled through NewElement, so
                    // object slots get their own placeholders where one can be made, instead of
                    // loading as null as unassigned slots do in Unity.
                    for (int i = 0; i < r.Value; i++) list[i] = NewElement(set, ElementType(mt), holder, r.Key.Item2.Name + i, 0);
                    SetMember(r.Key.Item2, r.Key.Item1, list);
                }
                foreach (var (comp, member, call, where) in set.listeners) Wire(set, comp, member, call, where);
                for (int i = 0; i < set.comps.Count; i++) FillFields(set, set.comps[i], set.comps[i].GetType(), set.comps[i].gameObject, 0);
            }
            finally
            {
                Life.building--;
                if (template) Life.buildingTemplate--;
            }
            if (!template) foreach (GameObject go in roots) if (go.activeInHierarchy) Life.Wake(go);
            return roots;
        }

        #region Parsing

        static List<string> Tokens(string text)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in text)
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) tokens.Add(sb.ToString());
                    sb.Clear();
                    any = false;
                    continue;
                }
                sb.Append(ch);
                any = true;
            }
            if (any) tokens.Add(sb.ToString());
            return tokens;
        }

        static IEnumerable<(string, string)> Pairs(IEnumerable<string> tokens, string where)
        {
            foreach (string t in tokens)
            {
                int eq = t.IndexOf('=');
                if (eq <= 0) throw new FormatException(where + ": expected field=value, got '" + t + "'");
                yield return (t.Substring(0, eq), t.Substring(eq + 1));
            }
        }

        static Dictionary<string, List<Type>> typeIndex;

        /// <summary>A Component type by simple or full name, among the assemblies of the stand-in's load context.</summary>
        internal static Type ComponentType(string name, string where)
        {
            if (typeIndex == null || !typeIndex.ContainsKey(name)) typeIndex = IndexTypes();
            if (!typeIndex.TryGetValue(name, out List<Type> found)) throw new FormatException(where + ": no component type '" + name + "'");
            if (found.Count > 1)
                throw new FormatException(where + ": '" + name + "' is ambiguous: " + string.Join(", ", found.Select(t => t.FullName)));
            return found[0];
        }

        static Dictionary<string, List<Type>> IndexTypes()
        {
            AssemblyLoadContext alc = AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly) ?? AssemblyLoadContext.Default;
            // Load what the loaded assemblies reference (e.g. the host's reference to the game), so its types are found.
            for (int pass = 0; pass < 2; pass++)
                foreach (Assembly a in alc.Assemblies.ToArray())
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        string n = r.Name ?? "";
                        if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
                        if (alc.Assemblies.Any(x => x.GetName().Name == n)) continue;
                        try { alc.LoadFromAssemblyName(r); } catch (Exception) { }
                    }
            // And the assemblies beside the program that use the stand-in (a host may name no game type in its code).
            string stubs = typeof(Object).Assembly.GetName().Name;
            foreach (string file in System.IO.Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string n = System.IO.Path.GetFileNameWithoutExtension(file);
                if (n == stubs || alc.Assemblies.Any(x => x.GetName().Name == n)) continue;
                try
                {
                    using var stream = System.IO.File.OpenRead(file);
                    using var pe = new System.Reflection.PortableExecutable.PEReader(stream);
                    if (!pe.HasMetadata) continue;
                    System.Reflection.Metadata.MetadataReader md = System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe);
                    foreach (var h in md.AssemblyReferences)
                        if (md.GetString(md.GetAssemblyReference(h).Name) == stubs) { alc.LoadFromAssemblyName(new AssemblyName(n)); break; }
                }
                catch (Exception) { }
            }
            var index = new Dictionary<string, List<Type>>();
            foreach (Assembly a in alc.Assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                foreach (Type t in types)
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                    foreach (string key in new[] { t.Name, t.FullName }.Distinct())
                    {
                        if (!index.TryGetValue(key, out List<Type> list)) index[key] = list = new List<Type>();
                        if (!list.Contains(t)) list.Add(t);
                    }
                }
            }
            return index;
        }

        static void Assign(BuildSet set, Component comp, string key, string value, string where)
        {
            MemberInfo member = FindMember(comp.GetType(), key);
            if (member == null) throw new FormatException(where + ": " + comp.GetType().Name + " has no field '" + key + "'");
            Type mt = MemberType(member);
            var slot = ((object)comp, member);
            Type elem = ElementType(mt);
            if (value == "null" && !mt.IsValueType)
            {
                set.keepNull.Add(slot);
                SetMember(member, comp, null);
            }
            else if (typeof(UnityEventBase).IsAssignableFrom(mt)) set.listeners.Add((comp, member, value, where));
            else if (elem != null)
            {
                if (!value.Contains(",") && int.TryParse(value, out int count) && count >= 0) set.counts[slot] = count;
                else if (typeof(Object).IsAssignableFrom(elem)) set.refs[slot] = value;
                else
                {
                    string[] items = value.Split(elem == typeof(Vector2) || elem == typeof(Vector3) || elem == typeof(Color) ? ';' : ',');
                    IList list = MakeCollection(mt, items.Length);
                    for (int i = 0; i < items.Length; i++) list[i] = ParseValue(elem, items[i], where);
                    SetMember(member, comp, list);
                }
            }
            else if (typeof(Object).IsAssignableFrom(mt)) set.refs[slot] = value;
            else SetMember(member, comp, ParseValue(mt, value, where));
        }

        static object ParseValue(Type t, string s, string where)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            float[] F() => s.Split(',').Select(x => float.Parse(x, inv)).ToArray();
            try
            {
                if (t == typeof(string)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(bool)) return bool.Parse(s);
                if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s, t, inv);
                if (t == typeof(Vector2)) { float[] f = F(); return new Vector2(f[0], f[1]); }
                if (t == typeof(Vector3)) { float[] f = F(); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
                if (t == typeof(Color)) { float[] f = F(); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
            }
            catch (Exception e) when (!(e is FormatException)) { throw new FormatException(where + ": bad " + t.Name + " '" + s + "'", e); }
            catch (FormatException e) { throw new FormatException(where + ": bad " + t.Name + " '" + s + "'", e); }
            throw new FormatException(where + ": can't set a " + t.Name + " from text");
        }

        #endregion

        #region Events

        /// <summary>Wires an event to the public method the text names, as the inspector's persistent listener.</summary>
        static void Wire(BuildSet set, Component comp, MemberInfo member, string call, string where)
        {
            int open = call.IndexOf('(');
            string method = open < 0 ? call : call.Substring(0, open);
            string argument = open < 0 ? null : call.Substring(open + 1).TrimEnd(')');
            var near = new List<Component>();
            for (Transform t = comp.transform; t != null; t = t.parentT) near.AddRange(t.gameObject.components);
            foreach (Component target in near.Concat(set.comps))
            {
                MethodInfo found = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == method && m.GetParameters().Length <= 1 && (argument == null || m.GetParameters().Length == 1))
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found == null || target.destroyed) continue;
                object value = argument == null ? null : ParseValue(found.GetParameters()[0].ParameterType, argument, where);
                ((UnityEventBase)(member is FieldInfo f ? f.GetValue(comp) : ((PropertyInfo)member).GetValue(comp))).AddPersistentListener(target, found, value);
                return;
            }
            throw new FormatException(where + ": no public method '" + method + "' for " + comp.GetType().Name + "." + member.Name);
        }

        #endregion

        #region Inspector references

        /// <summary>Fills the null inspector fields of <paramref name="target"/>: a reference with an object of the build or a blank
        /// placeholder, an array or list empty, a serializable class with a new one, filled in turn.</summary>
        static void FillFields(BuildSet set, object target, Type type, GameObject holder, int depth)
        {
            if (target is Component c && c.destroyed) return;
            foreach (FieldInfo f in InspectorFields(type))
            {
                var slot = (target, (MemberInfo)f);
                if (set.keepNull.Contains(slot) || set.refs.ContainsKey(slot) || set.counts.ContainsKey(slot)) continue;
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (ElementType(ft) != null)
                {
                    if (value == null) f.SetValue(target, MakeCollection(ft, 0));
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    // An unset reference field is filled through Resolve with an object of the
                    // build, a new placeholder or a blank asset, rather than staying null as an
                    // unassigned reference does when Unity loads a scene.
                    if (ReferenceEquals(value, null)) f.SetValue(target, Resolve(set, ft, holder, f.Name, false));
                }
                else if (IsSerializableClass(ft) && depth < 7)
                {
                    // A curve the inspector would hold: the blank one is a straight rise from 0 to 1.
                    if (value == null) f.SetValue(target, value = ft == typeof(AnimationCurve) ? AnimationCurve.Linear(0f, 0f, 1f, 1f) : Create(ft));
                    FillFields(set, value, ft, holder, depth + 1);
                }
            }
        }

        static object NewElement(BuildSet set, Type elem, GameObject holder, string name, int depth)
        {
            if (typeof(Object).IsAssignableFrom(elem)) return Resolve(set, elem, holder, name, true);
            if (IsSerializableClass(elem) && depth < 7)
            {
                object v = Create(elem);
                FillFields(set, v, elem, holder, depth + 1);
                return v;
            }
            return elem == typeof(string) ? "" : elem.IsValueType ? Activator.CreateInstance(elem) : null;
        }

        /// <summary>An object of that type in the same build, else a blank placeholder (a child with that component; an asset).</summary>
        static Object Resolve(BuildSet set, Type ft, GameObject holder, string name, bool fresh)
        {
            // A GameObject or Transform reference gets a new child of the holder, named after the
            // field, every time; Unity would leave such a reference null.
            if (ft == typeof(GameObject)) return Placeholder(set, holder, name, false);
            if (typeof(Transform).IsAssignableFrom(ft)) return Placeholder(set, holder, name, ft == typeof(RectTransform)).transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                bool creatable = !ft.IsAbstract && !ft.IsGenericTypeDefinition && ft != typeof(Component) && ft != typeof(Behaviour)
                    && ft != typeof(MonoBehaviour) && ft != typeof(Collider) && HasDefaultConstructor(ft);
                // A component reference with nothing named takes the first live component of its
                // type anywhere in the build, even one on an unrelated object; array elements
                // (fresh) skip this and get a placeholder child of their own when the type can be
                // created.
                if (!fresh || !creatable)
                    foreach (Component c in set.comps) if (ft.IsInstanceOfType(c) && !c.destroyed) return c;
                if (!creatable) return null;
                GameObject go = Placeholder(set, holder, name, false);
                Component added = go.AddComponent(ft);
                set.Add(go);
                return added;
            }
            return Asset(ft, name);
        }

        internal static Object Asset(Type ft, string name)
        {
            if (ft.IsAbstract || ft == typeof(Object) || !HasDefaultConstructor(ft)) return null;
            var asset = (Object)Create(ft);
            asset.name = name;
            return asset;
        }

        static GameObject Placeholder(BuildSet set, GameObject holder, string name, bool rect)
        {
            var go = new GameObject(name);
            go.transform.SetParent(holder.transform, false);
            if (rect || holder.transform is RectTransform) Life.MakeRect(go);
            set.Add(go);
            return go;
        }

        /// <summary>A reference given by name in the text: an object of the build (by name or path), or a Resources path.</summary>
        static Object Named(BuildSet set, Type ft, string name)
        {
            if (typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject))
            {
                foreach (GameObject go in set.objects)
                {
                    if (go.destroyed || !PathMatches(go, name)) continue;
                    if (ft == typeof(GameObject)) return go;
                    Component c = go.GetComponent(ft);
                    if (c != null) return c;
                }
                // Else a prefab, as an inspector names a prefab asset.
                return Resources.Load(name, ft) ?? throw new FormatException(set.source + ": no object or prefab '" + name + "' with a " + ft.Name);
            }
            return Resources.Load(name, ft) ?? throw new FormatException(set.source + ": no asset '" + name + "' of type " + ft.Name);
        }

        static bool PathMatches(GameObject go, string path)
        {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentT)
                if (t == null || t.gameObject.name != parts[i]) return false;
            return true;
        }

        #endregion

        #region Reflection helpers

        static readonly Dictionary<Type, FieldInfo[]> inspectorFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields the inspector shows: [SerializeField] or public, not static/readonly/[NonSerialized]/[HideInInspector].
        /// For the stand-in's own types only [SerializeField] ones.</summary>
        internal static FieldInfo[] InspectorFields(Type type)
        {
            if (inspectorFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
                    bool serializeField = HasAttribute(f, "SerializeField");
                    if (HasAttribute(f, "HideInInspector")) continue;
                    if (!(serializeField || (f.IsPublic && !own))) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return inspectorFields[type] = list.ToArray();
        }

        static bool HasAttribute(MemberInfo m, string name)
        {
            foreach (CustomAttributeData a in m.CustomAttributes)
                if (a.AttributeType.Name == name || a.AttributeType.Name == name + "Attribute") return true;
            return false;
        }

        /// <summary>What Unity serializes: primitives, enums, strings, engine structs, object references, [Serializable] classes
        /// and structs, and arrays/Lists of those.</summary>
        internal static bool IsSerializableType(Type t)
        {
            Type elem = ElementType(t);
            if (elem != null) return ElementType(elem) == null && IsSerializableType(elem);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return IsSerializableClass(t) || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !IsBcl(t));
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !IsBcl(t) && HasDefaultConstructor(t);

        static bool IsBcl(Type t)
        {
            string n = t.Assembly.GetName().Name ?? "";
            return n == "System.Private.CoreLib" || n.StartsWith("System") || n == "netstandard" || n == "mscorlib";
        }

        static bool HasDefaultConstructor(Type t) => t.IsValueType || DefaultConstructor(t) != null;

        /// <summary>A constructor callable with no arguments: parameterless, or all its parameters optional or params.</summary>
        static ConstructorInfo DefaultConstructor(Type t)
        {
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] ps = c.GetParameters();
                if (ps.Length == 0) return c;
                if (ps.All(p => p.HasDefaultValue || p.IsDefined(typeof(ParamArrayAttribute), false))) best = c;
            }
            return best;
        }

        /// <summary>A new instance made as the inspector would, with no arguments.</summary>
        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo c = DefaultConstructor(t);
            object[] args = c.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue
                : Array.CreateInstance(p.ParameterType.GetElementType(), 0)).ToArray();
            return c.Invoke(args);
        }

        /// <summary>The element type of an array or List&lt;T&gt;, else null.</summary>
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static IList MakeCollection(Type t, int count)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), count);
            var list = (IList)Activator.CreateInstance(t);
            Type elem = t.GetGenericArguments()[0];
            object blank = elem.IsValueType ? Activator.CreateInstance(elem) : null;
            for (int i = 0; i < count; i++) list.Add(blank);
            return list;
        }

        static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null && !f.IsInitOnly) return f;
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;

        static void SetMember(MemberInfo m, object target, object value)
        {
            if (m is FieldInfo f) f.SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value);
        }

        #endregion
    }
}
