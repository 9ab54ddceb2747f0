// Stand-in for the Unity engine's assets: Resources (plain JSON prefabs under folders named
// Resources), AssetBundle files (a JSON object of named assets), textures, sprites, atlases,
// shaders, materials, meshes, renderers and audio. Plain data doing the work the project relies on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine.U2D;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Searches every folder named Resources under Application.dataPath: "name.prefab" is a
        /// prefab, "name.asset" a JSON asset, and the file "name" itself a TextAsset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Directory.Exists(Application.dataPath)) return null;
            foreach (var dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
            {
                foreach (var candidate in new[] { path + ".prefab", path + ".asset", path })
                {
                    var file = Path.Combine(dir, candidate);
                    if (!File.Exists(file)) continue;
                    if (!cache.TryGetValue(file, out var asset))
                    {
                        if (candidate == path) asset = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
                        else asset = AssetParser.Parse(JsonNode.Parse(File.ReadAllText(file)), Path.GetFileName(path));
                        cache[file] = asset;
                    }
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing in this stub; Unity's UnloadUnusedAssets frees assets that nothing
        /// references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Reads the stand-in's plain asset format: a prefab {"name","active","components","children"}
    /// or {"type": "AudioClip"|"Texture2D"|"Shader"|"SpriteAtlas"|"AssetBundleManifest"|"TextAsset", ...}.</summary>
    internal static class AssetParser
    {
        internal static Object Parse(JsonNode node, string name)
        {
            var o = node as JsonObject;
            if (o == null) return null;
            string type = (string)o["type"] ?? "GameObject";
            switch (type)
            {
                case "GameObject": return Prefab(o, null);
                case "AudioClip": return new AudioClip { name = name, length = (float)(double)(o["length"] ?? 1.0) };
                case "Texture2D": return new Texture2D((int)(o["width"] ?? 2), (int)(o["height"] ?? 2)) { name = name };
                case "Shader": return new Shader { name = (string)o["name"] ?? name };
                case "TextAsset": return new TextAsset { name = name, bytes = System.Text.Encoding.UTF8.GetBytes((string)o["text"] ?? string.Empty) };
                case "SpriteAtlas":
                    var atlas = new SpriteAtlas { name = name };
                    foreach (var s in o["sprites"]?.AsArray() ?? new JsonArray())
                        atlas.sprites.Add(new Sprite { name = (string)s, texture = new Texture2D(2, 2), textureRect = new Rect(0, 0, 2, 2) });
                    return atlas;
                case "AssetBundleManifest":
                    var m = new AssetBundleManifest { name = name };
                    if (o["dependencies"] is JsonObject deps)
                        foreach (var kv in deps) m.deps[kv.Key] = kv.Value.AsArray().Select(d => (string)d).ToArray();
                    return m;
            }
            return null;
        }

        internal static GameObject Prefab(JsonObject o, GameObject parent)
        {
            var comps = (o["components"]?.AsArray() ?? new JsonArray()).Select(c => (string)c).ToList();
            var go = new GameObject((string)o["name"] ?? "GameObject", true, comps.Contains("RectTransform"));
            go.m_Active = (bool?)o["active"] ?? true;
            if (o["layer"] != null) go.layer = (int)o["layer"];
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (var c in comps)
            {
                if (c == "RectTransform" || c == "Transform") continue;
                var t = FindType(c);
                if (t == null) { Debug.LogWarning("Unknown component " + c + " on " + go.name); continue; }
                go.Attach(t);
            }
            foreach (var child in o["children"]?.AsArray() ?? new JsonArray())
                Prefab((JsonObject)child, go);
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch { continue; }
                t = all.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            JsonObject o;
            try { o = JsonNode.Parse(File.ReadAllText(path)) as JsonObject; } catch { o = null; }
            if (o == null) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
            var ab = new AssetBundle { name = Path.GetFileName(path) };
            foreach (var kv in o) ab.assets[kv.Key] = AssetParser.Parse(kv.Value, kv.Key);
            loaded.Add(ab);
            return ab;
        }

        /// <summary>Completes on a later frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            int frame = Time.frameCount;
            req.m_IsDone = () => Time.frameCount > frame;
            req.completed += r => req.assetBundle = LoadFromFile(path);
            UnityHost.operations.Add(req);
            return req;
        }

        /// <summary>An unloaded bundle gives no assets.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (m_Destroyed) { Debug.LogError("AssetBundle " + this.name + " has been unloaded."); return null; }
            return assets.TryGetValue(name ?? string.Empty, out var a) ? a as T : null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (m_Destroyed) { Debug.LogError("AssetBundle " + name + " has been unloaded."); return new T[0]; }
            return assets.Values.OfType<T>().ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var a in assets.Values) if (a != null) a.m_Destroyed = true;
            m_Destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var ab in loaded.ToArray()) ab.Unload(unloadAllObjects);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Direct and indirect dependencies.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var todo = new Queue<string>(new[] { assetBundleName });
            while (todo.Count > 0)
                if (deps.TryGetValue(todo.Dequeue(), out var d))
                    foreach (var x in d) if (!result.Contains(x) && x != assetBundleName) { result.Add(x); todo.Enqueue(x); }
            return result.ToArray();
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> builtIn = new Dictionary<string, Shader>();

        /// <summary>Any name finds a built-in shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Unity's Shader.Find gives null for a name it cannot find; this stub makes and caches
            // a new Shader instead, so a missing shader never shows up as null here.
            if (!builtIn.TryGetValue(name, out var s)) builtIn[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            // format and mipChain are ignored, and every texture holds Color pixels that start
            // white; Unity keeps the format and builds a mip chain when mipChain is true.
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w; height = h;
            pixels = Enumerable.Repeat(Color.white, Math.Max(0, w * h)).ToArray();
        }

        static int Pow2(int n) { int p = 1; while (p < n) p *= 2; return p; }

        static Texture2D white;
        /// <summary>A 4x4 white texture.</summary>
        public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D(4, 4)); } }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }

        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }

        /// <summary>Reads from the screen, which the stand-in renders as black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height && destY + j < height; j++)
                for (int i = 0; i < (int)source.width && destX + i < width; i++)
                    pixels[(destY + j) * width + destX + i] = Color.black;
        }

        /// <summary>
        /// Empty here, because the pixel array is the only copy; Unity uploads the pixel changes to
        /// the GPU in Apply.
        /// </summary>
        public void Apply() { }

        /// <summary>Packs the textures in rows into this texture, resized to the powers of two that
        /// fit them, and returns each one's rect in UV units.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            int area = textures.Sum(t => (t.width + padding) * (t.height + padding));
            int atlasW = Pow2(Math.Max((int)Math.Ceiling(Math.Sqrt(area)), textures.Length == 0 ? 1 : textures.Max(t => t.width)));
            var places = new List<int[]>();
            int x = 0, y = 0, rowH = 0;
            foreach (var t in textures)
            {
                if (x + t.width > atlasW) { x = 0; y += rowH + padding; rowH = 0; }
                places.Add(new[] { x, y });
                x += t.width + padding;
                rowH = Math.Max(rowH, t.height);
            }
            int atlasH = Pow2(Math.Max(1, y + rowH));
            Resize(atlasW, atlasH);
            var rects = new Rect[textures.Length];
            for (int k = 0; k < textures.Length; k++)
            {
                var t = textures[k];
                for (int j = 0; j < t.height; j++)
                    for (int i = 0; i < t.width; i++)
                        pixels[(places[k][1] + j) * atlasW + places[k][0] + i] = t.GetPixel(i, j);
                rects[k] = new Rect((float)places[k][0] / atlasW, (float)places[k][1] / atlasH, (float)t.width / atlasW, (float)t.height / atlasH);
            }
            return rects;
        }
    }

    public class RenderTexture : Texture
    {
        bool created;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public bool IsCreated() { return created; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public void DiscardContents() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect textureRect { get; set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // pivot is ignored in this stub, while Unity's sprite keeps it as its pivot.
            return new Sprite { texture = texture, textureRect = rect, name = texture.name };
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        internal List<int[]> submeshes = new List<int[]>();

        public int subMeshCount { get { return submeshes.Count; } set { while (submeshes.Count < value) submeshes.Add(new int[0]); } }

        public void SetTriangles(int[] triangles, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            submeshes[submesh] = triangles;
        }

        public int[] GetTriangles(int submesh) { return (int[])submeshes[submesh].Clone(); }

        public void GetTriangles(List<int> triangles, int submesh)
        {
            triangles.Clear();
            triangles.AddRange(submeshes[submesh]);
        }

        /// <summary>Concatenates the vertex data; each instance keeps the triangles of its submesh,
        /// all in one submesh or one submesh per instance.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = verts.Count;
                verts.AddRange(ci.mesh.vertices.Length > 0 ? ci.mesh.vertices : new Vector3[ci.mesh.uv.Length]);
                uvs.AddRange(ci.mesh.uv);
                // useMatrices is ignored, and CombineInstance has no transform, so vertices are
                // copied unchanged; Unity moves each instance's vertices by its transform matrix
                // when useMatrices is true.
                var tris = ci.subMeshIndex < ci.mesh.subMeshCount ? ci.mesh.submeshes[ci.subMeshIndex].Select(i => i + offset).ToArray() : new int[0];
                if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
            }
            vertices = verts.ToArray();
            uv = uvs.ToArray();
            submeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }

        /// <summary>Reading it gives this renderer its own copies of its materials.</summary>
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { Instance(); return m_Materials; } set { m_Materials = value; instanced = true; } }

        void Instance()
        {
            if (instanced) return;
            instanced = true;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, whereas in Unity a system that does not loop stops
        /// playing once its duration and particles have run out.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioListener : Behaviour { }

    /// <summary>isPlaying stays true for clip.length seconds of frame time unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;

        public bool isPlaying
        {
            // pitch is not taken into account, so a clip counts as playing for exactly its length;
            // in Unity a higher pitch plays it faster and ends it sooner.
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
    }
}
