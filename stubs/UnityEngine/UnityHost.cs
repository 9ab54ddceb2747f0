// Stand-in for the Unity engine's player loop. This class is stand-in only API: a host (the example
// or a test) resets the world and runs frames through it, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityHost
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        /// <summary>Per-frame work of other stand-ins (tweens, audio, video), run after Update.</summary>
        internal static event Action frameHooks;
        internal static Action pendingSceneLoad;
        static int tick;
        static bool inEndOfFrame;

        /// <summary>Destroys every object (OnDestroy runs) and starts a new world at time 0.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            operations.Clear();
            pendingSceneLoad = null;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Resources.cache.Clear();
            AssetBundle.UnloadAllAssetBundles(false);
            frameHooks?.Invoke();
        }

        /// <summary>Runs one frame of the given frame time.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            // This loop, with AwakeComponent, DestroyComponent, Pause and SendMessage, calls only
            // Awake, Start, Update, OnDestroy, OnApplicationPause and sent messages on behaviours;
            // Unity's player loop also calls FixedUpdate, LateUpdate, OnEnable and OnDisable,
            // which nothing here calls.
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            tick++;
            var load = pendingSceneLoad;
            pendingSceneLoad = null;
            load?.Invoke();
            foreach (var op in operations.ToArray())
            {
                if (op.isDone)
                {
                    operations.Remove(op);
                    if (!op.m_CompletedRaised) op.RaiseCompleted();
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (!b.m_Started && Alive(b) && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours.ToArray())
                if (b.m_Started && Alive(b) && b.isActiveAndEnabled) Call(b, "Update");
            tick++;
            foreach (var c in coroutines.ToArray())
            {
                // A yielded value other than null, WaitForEndOfFrame, an unfinished AsyncOperation
                // or an unfinished Coroutine passes none of these checks, so the coroutine resumes
                // at the next coroutine pass that reaches it; an object such as WaitForSeconds
                // adds no delay here, as it does in Unity.
                if (c.done || c.waitFor is WaitForEndOfFrame) continue;
                if (c.waitFor is AsyncOperation op && !op.isDone) continue;
                if (c.waitFor is Coroutine inner && !inner.done) continue;
                if (c.waitFor == null && c.yieldFrame >= Time.frameCount) continue;
                Step(c);
            }
            frameHooks?.Invoke();
            tick++;
            inEndOfFrame = true;
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.waitFor is WaitForEndOfFrame && c.yieldTick < tick) Step(c);
            inEndOfFrame = false;
            foreach (var d in pendingDestroys.ToArray())
            {
                if (d.Value <= Time.time + 1e-5f)
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs frames until the condition holds; false if it never did within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
            }
            return condition();
        }

        /// <summary>Runs frames of real wall-clock pacing until the condition holds or the time is up (for I/O).</summary>
        public static bool RunUntilReal(Func<bool> condition, double seconds = 10, float deltaTime = 1f / 60f)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (condition()) return true;
                Frame(deltaTime);
                System.Threading.Thread.Sleep(2);
            }
            return condition();
        }

        /// <summary>The host pauses or resumes the application (OnApplicationPause on every behaviour).</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (Alive(b)) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>The platform sends a one-string message to the named object (as the Java side's
        /// UnitySendMessage): each of its behaviours' method of that name gets the string.</summary>
        public static void SendMessage(string objectName, string method, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b && Alive(b)) Call(b, method, message);
        }

        static bool Alive(MonoBehaviour b) { return !b.m_Destroyed && b.gameObject != null; }

        internal static void Step(Coroutine c)
        {
            try
            {
                while (!c.done)
                {
                    // A coroutine ends here only when its owner is null or destroyed; Unity also
                    // stops a behaviour's coroutines when its GameObject is deactivated, and this
                    // check does not see that.
                    if (c.owner == null || c.owner.m_Destroyed) { c.done = true; break; }
                    if (c.stack.Count == 0) { c.done = true; break; }
                    var top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    var cur = top.Current;
                    if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitFor = cur;
                    c.yieldFrame = Time.frameCount;
                    c.yieldTick = inEndOfFrame ? tick : tick - 1;
                    break;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
            if (c.done && c.owner != null) c.owner.m_Coroutines.Remove(c);
        }

        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static void Call(MonoBehaviour b, string method, params object[] args)
        {
            var key = b.GetType().FullName + "." + method;
            if (!methodCache.TryGetValue(key, out var mi))
            {
                for (var t = b.GetType(); t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                    mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                methodCache[key] = mi;
            }
            if (mi == null) return;
            try
            {
                mi.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void AwakeComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.m_Awoken)
            {
                b.m_Awoken = true;
                behaviours.Add(b);
                Call(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) AwakeComponent(c);
            foreach (var child in go.transform.m_Children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
                go.m_Destroyed = true;
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                sceneObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else { DestroyComponent(c); c.gameObject.m_Components.Remove(c); }
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.m_Awoken) Call(b, "OnDestroy");
                foreach (var co in b.m_Coroutines) co.done = true;
                behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        /// <summary>Deep copy of a hierarchy: transforms with their local values, and each component
        /// with its value, string and asset fields (not references to other scene objects).</summary>
        internal static GameObject Clone(GameObject src, Transform parent)
        {
            var go = new GameObject(src.name, false, src.transform is RectTransform);
            go.m_Active = src.m_Active;
            go.layer = src.layer;
            go.tag = src.tag;
            src.transform.CopyTo(go.transform);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = go.Attach(c.GetType());
                CopyFields(c, copy);
            }
            foreach (var child in src.transform.m_Children)
                Clone(child.gameObject, go.transform);
            return go;
        }

        static void CopyFields(object from, object to)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every field that passes the checks below is copied, private ones included,
                    // while lists, other reference types and Component or GameObject fields keep
                    // what the new component already holds; Unity's Instantiate copies only
                    // serialized fields, lists among them, and points references inside the cloned
                    // hierarchy at the copies.
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var ft = f.FieldType;
                    bool asset = typeof(Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject);
                    if (ft.IsValueType || ft == typeof(string) || asset || ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && !typeof(Component).IsAssignableFrom(ft.GetElementType()))
                        f.SetValue(to, f.GetValue(from));
                }
            }
        }
    }
}
