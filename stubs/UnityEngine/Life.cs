// Stand-in for the Unity engine: the object registry and life-cycle messages (Awake, OnEnable, Start, Update, OnDestroy...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Live scene objects, and the messages Unity sends by method name (never Reset).</summary>
    internal static class Life
    {
        internal static int building;          // > 0: a scene/prefab/clone is being built, Awake is deferred
        internal static int buildingTemplate;  // > 0: the objects made are prefab templates
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static GameObject mouseTarget;

        internal static void Register(GameObject go) { if (!go.template) live.Add(go); }
        internal static GameObject[] LiveObjects() => live.ToArray();

        internal static IEnumerable<Component> LiveComponents(Type type)
        {
            foreach (GameObject go in live.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        /// <summary>Creates the component and adds it to the object (no messages).</summary>
        internal static Component Attach(GameObject go, Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Can't add component of type " + type.Name); return null; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.template) behaviours.Add(mb);
            return c;
        }

        /// <summary>A component added at run time: Awake/OnEnable now if its object is active (deferred while building).</summary>
        internal static void Added(MonoBehaviour mb)
        {
            if (building == 0 && !mb.go.template && mb.go.activeInHierarchy) WakeComponent(mb);
        }

        /// <summary>Replaces the object's Transform by a RectTransform, keeping hierarchy and pose.</summary>
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform existing) return existing;
            var rt = new RectTransform { go = go };
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children) { child.parentT = rt; rt.children.Add(child); }
            old.children.Clear();
            rt.lrot = old.lrot;
            rt.lscale = old.lscale;
            rt.LocalPos = old.LocalPos;
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
            return rt;
        }

        #region Activation

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building > 0 || go.template || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Wake(go);
            else if (!now && wasActive) Sleep(go);
        }

        /// <summary>Awake (first time) and OnEnable for the object's behaviours, then its active children.</summary>
        internal static void Wake(GameObject go)
        {
            if (go.template || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) WakeComponent(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.gameObject.activeSelf) Wake(child.gameObject);
            }
        }

        static void WakeComponent(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                pendingStart.Add(mb);
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.enableCalled && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        /// <summary>OnDisable for the object's behaviours and its children's; their coroutines stop.</summary>
        internal static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Sleep(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || building > 0 || mb.go == null || mb.go.template || mb.destroyed) return;
            if (mb.enabled && !mb.enableCalled && mb.go.activeInHierarchy) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Sleep(go);
                    CallOnDestroy(go);
                    if (go.destroyed) return;
                    go.transform.parentT?.children.Remove(go.transform);
                    MarkDestroyed(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                        if (mb.awoken) Call(mb, "OnDestroy");
                        Forget(mb);
                    }
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            live.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Forget(mb);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
            behaviours.Remove(mb);
            pendingStart.Remove(mb);
        }

        #endregion

        #region Frame phases

        /// <summary>Start for each awoken, enabled, active behaviour that has not started.</summary>
        internal static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in pendingStart.ToArray())
                {
                    if (mb.destroyed) { pendingStart.Remove(mb); continue; }
                    if (!mb.enabled || !mb.go.activeInHierarchy) continue;
                    pendingStart.Remove(mb);
                    mb.started = true;
                    any = true;
                    Call(mb, "Start");
                }
                if (!any) return;
            }
        }

        /// <summary>Update or LateUpdate on every started, enabled, active behaviour.</summary>
        internal static void RunUpdates(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, 0);
                if (m != null) Call(mb, m, null);
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, 1);
                if (m != null) Call(mb, m, new[] { arg });
            }
        }

        /// <summary>OnMouseDown to the collider under the pointer when the button goes down; OnMouseUp to it when released.</summary>
        internal static void MouseEvents()
        {
            // Only OnMouseDown and OnMouseUp are sent here, for the primary button. Unity also
            // sends OnMouseDrag, OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton,
            // which this stub never calls.
            if (Input.downThisFrame)
            {
                Camera cam = Camera.main;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                {
                    mouseTarget = hit.collider.gameObject;
                    SendMouse(mouseTarget, "OnMouseDown");
                }
            }
            if (Input.upThisFrame && mouseTarget != null)
            {
                GameObject target = mouseTarget;
                mouseTarget = null;
                SendMouse(target, "OnMouseUp");
            }
        }

        internal static void SendMouse(GameObject go, string message)
        {
            if (Object.IsNull(go)) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled) Call(mb, message);
        }

        #endregion

        #region Calls by name

        /// <summary>The instance method of that name and parameter count, declared on the type or a base below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == parameters) { found = m; break; }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m != null) Call(mb, m, null);
        }

        /// <summary>Calls a message; an IEnumerator result runs as a coroutine; exceptions are logged and counted, as Unity does.</summary>
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                // Any message that returns an IEnumerator runs as a coroutine here, including
                // Awake and Update. Unity allows this for Start and some other messages, but not
                // for Awake or Update.
                if (m.Invoke(mb, args) is IEnumerator routine) Coroutines.Start(mb, routine, null);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
        }

        internal static bool SendMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null) { Call(mb, m, new[] { value }); return true; }
            m = FindMethod(mb.GetType(), name, 0);
            if (m != null) { Call(mb, m, null); return true; }
            return false;
        }

        internal static void Report(Exception e)
        {
            // Besides logging the exception as Unity does, this stub keeps it in
            // EngineLoop.Errors, which Unity has no counterpart for.
            EngineLoop.Errors.Add(e);
            Debug.LogException(e);
        }

        #endregion
    }
}
