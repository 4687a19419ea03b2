// Stand-in for the Unity engine (UnityEngine): the engine core — object registry, life-cycle calls, destroying, messages, finding by path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Behaviour
    {
        internal bool m_awoken, m_started, m_live;   // Awake called, Start called, OnEnable called (and not yet OnDisable)
    }

    internal static class Engine
    {
        static List<GameObject> s_objects = new List<GameObject>();
        static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Register(GameObject go) { s_objects.Add(go); }

        /// Live objects in creation order (a snapshot, safe to change the scene while walking it).
        internal static GameObject[] Objects()
        {
            s_objects.RemoveAll(g => g.m_destroyed);
            return s_objects.ToArray();
        }

        internal static void Reset()
        {
            // OnDestroy handlers may make new objects: a few rounds
            for (int round = 0; round < 5 && Objects().Length > 0; round++)
                foreach (GameObject go in Objects()) if (go.m_transform.m_parent == null) DestroyNow(go);
            s_objects.Clear();
            s_destroyQueue.Clear();
            Coroutines.running.Clear();
            Invoker.Clear();
        }

        // ---- reflection calls ----
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (argCount < 0 || m.GetParameters().Length == argCount)) { found = m; break; }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        /// Calls a method by name (no argument, or one) on a component; a returned IEnumerator runs as a coroutine.
        internal static bool Call(Component target, string method, object arg, bool withArg)
        {
            Type type = target.GetType();
            MethodInfo m = !withArg ? FindMethod(type, method, 0)
                : arg == null ? FindMethod(type, method, 0) ?? FindMethod(type, method, 1)
                : FindMethod(type, method, 1) ?? FindMethod(type, method, 0);
            if (m == null) return false;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                object v = arg;
                if (v != null && !pt.IsInstanceOfType(v))
                {
                    try { v = pt.IsEnum ? Enum.ToObject(pt, v) : Convert.ChangeType(v, pt); } catch (Exception) { }
                }
                else if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
                args = new object[] { v };
            }
            try
            {
                object r = m.Invoke(target, args);
                // Any called method that returns an IEnumerator is started as a coroutine here,
                // including Awake, OnEnable and Update. Unity runs Start this way, but it reports
                // a script error for Awake, OnEnable or Update written as coroutines and does not
                // run them.
                if (r is IEnumerator && target is MonoBehaviour && target.gameObject.activeInHierarchy)
                    ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        internal static bool SendToObject(GameObject go, string method, object value)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) any |= Call(c, method, value, true);
            return any;
        }

        // ---- life cycle ----
        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.m_transform.m_children) Subtree(t.m_gameObject, into);
        }

        /// Brings every behaviour of the subtree in line with its object's state: Awake/OnEnable when running, OnDisable when not.
        internal static void Refresh(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Subtree(root, list);
            foreach (GameObject go in list)
            {
                if (go.m_destroyed) continue;
                bool running = go.inScene && go.activeInHierarchy;
                if (!running) Coroutines.StopAllOf(go);
                foreach (Component c in go.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || b.m_destroyed) continue;
                    RefreshOne(b, running && go.inScene && go.activeInHierarchy);
                }
            }
        }

        static void RefreshOne(Behaviour b, bool running)
        {
            if (running)
            {
                if (!b.m_awoken) { b.m_awoken = true; if (b is MonoBehaviour) Call(b, "Awake", null, false); }
                if (b.m_enabled && !b.m_live && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
                {
                    b.m_live = true;
                    if (b is MonoBehaviour) Call(b, "OnEnable", null, false);
                }
            }
            else if (b.m_live)
            {
                b.m_live = false;
                if (b is MonoBehaviour) Call(b, "OnDisable", null, false);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) RefreshOne(b, c.m_gameObject.inScene && c.m_gameObject.activeInHierarchy);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_gameObject == null) return;
            GameObject go = b.m_gameObject;
            bool running = go.inScene && go.activeInHierarchy;
            if (!running) return;
            if (b.m_enabled) RefreshOne(b, true);
            else if (b.m_live) { b.m_live = false; if (b is MonoBehaviour) Call(b, "OnDisable", null, false); }
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive) { Refresh(go); }
        internal static void OnReparented(GameObject go, bool wasActive, bool wasInScene) { Refresh(go); }

        /// One frame's Start, Update and LateUpdate passes.
        internal static void RunPass(string method)
        {
            foreach (GameObject go in Objects())
            {
                if (go.m_destroyed || !go.activeInHierarchy || !go.inScene) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || !b.m_live || b.m_destroyed || !go.activeInHierarchy) continue;
                    if (method == "Start")
                    {
                        if (b.m_started) continue;
                        b.m_started = true;
                        Call(b, "Start", null, false);
                    }
                    else if (b.m_started) Call(b, method, null, false);
                }
            }
        }

        /// Sends a message (OnApplicationQuit, OnApplicationPause...) to every running behaviour.
        internal static void Broadcast(string method, object arg, bool withArg)
        {
            foreach (GameObject go in Objects())
            {
                if (!go.inScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour && !c.m_destroyed) Call(c, method, arg, withArg);
            }
        }

        // ---- destroying ----
        internal static void QueueDestroy(Object obj, float time) { s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void ProcessDestroyQueue()
        {
            List<KeyValuePair<Object, float>> due = s_destroyQueue.FindAll(p => p.Value <= Time.time + 0.0001f);
            s_destroyQueue.RemoveAll(p => p.Value <= Time.time + 0.0001f);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> list = new List<GameObject>();
                Subtree(go, list);
                foreach (GameObject g in list)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.m_live) { b.m_live = false; if (b is MonoBehaviour) Call(b, "OnDisable", null, false); }
                    }
                foreach (GameObject g in list)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.m_awoken && b is MonoBehaviour) Call(b, "OnDestroy", null, false);
                    }
                if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
                go.m_transform.m_parent = null;
                foreach (GameObject g in list)
                {
                    Coroutines.StopAllOf(g);
                    foreach (Component c in g.m_components) { c.m_destroyed = true; if (c is MonoBehaviour) Invoker.Cancel((MonoBehaviour)c, null); }
                    g.m_destroyed = true;
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                Behaviour b = comp as Behaviour;
                if (b != null && b.m_live) { b.m_live = false; if (b is MonoBehaviour) Call(b, "OnDisable", null, false); }
                if (b != null && b.m_awoken && b is MonoBehaviour) Call(b, "OnDestroy", null, false);
                if (comp is MonoBehaviour)
                {
                    Coroutines.Stop((MonoBehaviour)comp, c => true);
                    Invoker.Cancel((MonoBehaviour)comp, null);
                }
                comp.m_gameObject.m_components.Remove(comp);
                comp.m_destroyed = true;
                return;
            }
            obj.m_destroyed = true;
        }

        // ---- finding ----
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in Objects())
            {
                if (!go.inScene || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// With `numbered` (the console's paths), a name ending in `#N` is the Nth active object of that name.
        internal static GameObject FindActive(string name, bool numbered = false)
        {
            if (name == null) return null;
            foreach (GameObject go in Objects())
                if (go.m_name == name && go.inScene && go.activeInHierarchy) return go;
            Transform t = FindPath(null, name, false, numbered);
            return t == null ? null : t.m_gameObject;
        }

        /// Finds a path of names below `start` (or anywhere in the scene when start is null).
        /// A name may itself contain '/', so every split of the path is tried, longest name first.
        internal static Transform FindPath(Transform start, string path, bool includeInactive, bool numbered = false)
        {
            if (path == null) return null;
            string[] segs = path.Trim('/').Split('/');
            List<Transform> candidates = new List<Transform>();
            if (start != null) candidates.AddRange(start.m_children);
            else foreach (GameObject go in Objects()) if (go.inScene) candidates.Add(go.m_transform);
            return Resolve(candidates, segs, 0, includeInactive, numbered);
        }

        static Transform Resolve(List<Transform> candidates, string[] segs, int i, bool includeInactive, bool numbered)
        {
            for (int j = segs.Length; j > i; j--)
            {
                string n = string.Join("/", segs, i, j - i);
                int nth = 0, seen = 0, hash = numbered ? n.LastIndexOf('#') : -1;
                if (hash > 0 && int.TryParse(n.Substring(hash + 1), out nth)) n = n.Substring(0, hash);
                foreach (Transform c in candidates)
                {
                    if (c.m_gameObject.m_destroyed || c.m_gameObject.m_name != n) continue;
                    if (!includeInactive && !c.m_gameObject.activeInHierarchy) continue;
                    if (nth > 0 && ++seen != nth) continue;
                    if (j == segs.Length) return c;
                    Transform r = Resolve(c.m_children, segs, j, includeInactive, numbered);
                    if (r != null) return r;
                }
            }
            return null;
        }
    }
}
