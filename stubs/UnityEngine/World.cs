// Stand-in for the Unity engine: cameras, canvases, UI controls and events, physics raycasts,
// scenes, sprite atlases, the video player and the Android Java bridge (a device: it records each
// call and returns default values; as a billing service it never reports a purchase as paid).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        /// <summary>An orthographic projection: the screen centre looks down the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unit = orthographicSize * 2f / Screen.height;
            var origin = transform.position + transform.right * ((pos.x - Screen.width / 2f) * unit) + transform.up * ((pos.y - Screen.height / 2f) * unit);
            return new Ray(origin, transform.forward);
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>True when no canvas sits above this one.</summary>
        public bool isRootCanvas
        {
            get { for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false; return true; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        /// <summary>Against the axis-aligned boxes of enabled box colliders on active objects of the
        /// masked layers; the nearest hit wins.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                var c = box.transform.position + box.center;
                var half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                if (!Slab(ray, c - half, c + half, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = box, distance = d, point = ray.GetPoint(d) };
            }
            return hitInfo.collider != null;
        }

        static bool Slab(Ray r, Vector3 min, Vector3 max, out float dist)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            dist = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }
    }

    /// <summary>The Java side of the device: every call is recorded in Calls and answered with the
    /// return type's default, or with what a test put in Answers ("class.method"); GetStatic of
    /// currentActivity gives a placeholder object. No purchase is ever reported as paid.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }

        T Answer<T>(string method, object[] args)
        {
            Record(method, args);
            return Answers.TryGetValue(className + "." + method, out var v) ? (T)v : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        void Record(string method, object[] args)
        {
            lock (Calls) Calls.Add(new KeyValuePair<string, object[]>(className + "." + method, args));
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;

        /// <summary>One line of fontSize plus spacing for each line of text.</summary>
        public float preferredHeight { get { return (text ?? string.Empty).Split('\n').Length * fontSize * 1.15f; } }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Slider : Behaviour
    {
        public float value { get; set; }
    }

    public class Dropdown : Behaviour
    {
        public int value { get; set; }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Any scene name loads an empty scene on the next frame: scene objects that are not
    /// DontDestroyOnLoad are destroyed and sceneLoaded is raised.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        static Scene active = new Scene { name = "Main" };

        public static void LoadScene(string sceneName)
        {
            UnityHost.pendingSceneLoad = () => Load(sceneName);
        }

        /// <summary>Progress climbs over a few frames to 0.9, then the scene loads and it is done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            int start = Time.frameCount;
            bool loaded = false;
            op.m_Progress = () => loaded ? 1f : Math.Min(0.9f, (Time.frameCount - start) * 0.3f);
            op.m_IsDone = () =>
            {
                if (!loaded && Time.frameCount - start >= 3) { loaded = true; Load(sceneName); }
                return loaded;
            };
            UnityHost.operations.Add(op);
            return op;
        }

        static void Load(string sceneName)
        {
            foreach (var go in UnityHost.sceneObjects.ToArray())
                if (go.transform.parent == null && !go.m_DontDestroy) UnityHost.DestroyNow(go);
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal readonly List<Sprite> sprites = new List<Sprite>();
        public Sprite GetSprite(string name) { return sprites.FirstOrDefault(s => s.name == name); }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        /// <summary>Host side: a sprite asks for its late-bound atlas.</summary>
        public static void RequestAtlas(string tag, Action<SpriteAtlas> action) { atlasRequested?.Invoke(tag, action); }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Plain video stand-in: Prepare raises prepareCompleted on a later frame.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Texture texture { get; private set; }
        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            var op = new AsyncOperation();
            int frame = Time.frameCount;
            op.m_IsDone = () => Time.frameCount > frame;
            op.completed += o => { texture = new Texture2D(640, 360); prepareCompleted?.Invoke(this); };
            UnityHost.operations.Add(op);
        }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
