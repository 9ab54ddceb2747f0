/*
 * Exercises helper classes and extension methods on engine objects the tests build: raycasts
 * against box colliders, and skinned mesh combining with texture packing. It also covers sprite
 * and string conversion, transform extensions, file, MD5, zip and platform helpers, coroutine
 * stopping and the import config. Most checks are direct calls with worked expected values; the
 * async unzip and the coroutine test step frames through UnityHost.
 */
using System.Collections.Generic;
using System.IO;
using Easy.Framework;
using UnityEngine;
using Xunit;

public class ToolTests : World
{
    /// <summary>
    /// Unit box centred at z on the given layer, so a ray from the origin along +z meets its near
    /// face at z - 0.5.
    /// </summary>
    static BoxCollider Box(string name, float z, int layer)
    {
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = new Vector3(0, 0, z);
        box.gameObject.layer = layer;
        return box;
    }

    [Fact]
    public void Raycasts_HitTheNearestEnabledColliderOnTheMaskedLayers()
    {
        // Near sits on layer 8 at z 5 and Far on layer 0 at z 10; the inactive box at z 3 is
        // skipped by raycasts.
        var near = Box("Near", 5, 8);
        Box("Far", 10, 0);
        Box("Hidden", 3, 0).gameObject.SetActive(false);
        var ray = new Ray(Vector3.zero, Vector3.forward);
        // The default mask includes layer 8, so Hit returns Near at 5 - 0.5 = 4.5.
        Assert.True(RaycastHelper.Hit(ray, out var hit, 100));
        Assert.Equal("Near", hit.transform.name);
        Assert.Equal(4.5f, hit.distance, 3);
        // Mask 1<<0 leaves only Far. A range of 4 stops short of 4.5, and the returned hit then
        // has no transform.
        Assert.Equal("Far", RaycastHelper.GetRaycastHit(ray, 100, 1 << 0).transform.name);
        Assert.Null(RaycastHelper.GetRaycastHit(ray, 4).transform);

        var camera = new GameObject("Main").AddComponent<Camera>();
        camera.tag = "MainCamera";
        // The camera sits at the origin facing +z, so the screen-centre ray meets Near at
        // (0,0,4.5). The bottom-left corner misses and gives zero.
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Assert.Equal(new Vector3(0, 0, 4.5f), RaycastHelper.HitPoint(camera, center, 100, ~0));
        Assert.False(RaycastHelper.HitPoint(camera, new Vector3(0, 0, 0), out var missed, 100, ~0));
        Assert.Equal(Vector3.zero, missed);
        // The mouse helpers cast from the camera tagged MainCamera through Input.mousePosition.
        Input.mousePosition = center;
        Assert.Same(near.transform, RaycastHelper.HitTargetByMousePoint(100));
        // With Near's collider disabled, the ray reaches Far's face at 9.5.
        near.enabled = false;
        Assert.Equal("Far", RaycastHelper.HitTarget(camera, center, 100).name);
        Assert.Equal(new Vector3(0, 0, 9.5f), RaycastHelper.HitPointByMousePoint(1 << 0, 100));
    }

    /// <summary>
    /// Adds a child holding a 4-vertex quad with one or two submeshes. Each child gets its own bone
    /// and one "Skin" material per texture.
    /// </summary>
    static SkinnedMeshRenderer Part(Transform root, string name, int subMeshes, params Texture2D[] textures)
    {
        var go = new GameObject(name);
        go.transform.SetParent(root);
        var bone = new GameObject("Bone_" + name).transform;
        bone.SetParent(root);
        var smr = go.AddComponent<SkinnedMeshRenderer>();
        var mesh = new Mesh { uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } };
        if (subMeshes == 1) mesh.SetTriangles(new[] { 0, 1, 2, 2, 1, 3 }, 0);
        else { mesh.SetTriangles(new[] { 0, 1, 2 }, 0); mesh.SetTriangles(new[] { 1, 2, 3 }, 1); }
        smr.sharedMesh = mesh;
        smr.bones = new[] { bone };
        var shader = Shader.Find("Skin");
        smr.sharedMaterials = System.Array.ConvertAll(textures, t => new Material(shader) { mainTexture = t });
        return smr;
    }

    [Fact]
    public void CombineSkinnedMesh_MergesTheChildrenIntoTwoSubmeshesWithPackedTexturesAndRemappedUVs()
    {
        var root = new GameObject("Avatar").transform;
        var body = Part(root, "Body", 1, new Texture2D(64, 64));
        Part(root, "Head", 2, new Texture2D(32, 32), new Texture2D(16, 16));
        // Body and Head hold three source submeshes in all. The result has 12 vertices, 4 per
        // source submesh, and one bone entry per source submesh.
        MeshTool.CombineSkinnedMesh(root);
        var combined = root.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(2, combined.sharedMesh.subMeshCount);
        Assert.Equal(combined.sharedMesh.vertices.Length, combined.sharedMesh.uv.Length);
        Assert.Equal(12, combined.sharedMesh.uv.Length);
        // Body's 64 px texture fills the left half of the 128 px atlas, so its (1,1) becomes
        // (0.5,1). Head's first 32 px texture starts at u 0.5, so its (1,1) becomes (0.75,0.5).
        Assert.Equal(new Vector2(0.5f, 1f), combined.sharedMesh.uv[3]);
        Assert.Equal(new Vector2(0.5f, 0f), combined.sharedMesh.uv[4]);
        Assert.Equal(new Vector2(0.75f, 0.5f), combined.sharedMesh.uv[7]);
        // The last source submesh keeps its 0–1 UVs and uses the second material, named
        // "Skin_skin".
        Assert.Equal(new Vector2(0f, 0f), combined.sharedMesh.uv[8]);
        Assert.Equal(new Vector2(1f, 1f), combined.sharedMesh.uv[11]);
        Assert.Equal(2, combined.materials.Length);
        Assert.Equal(128, combined.materials[0].mainTexture.width);
        Assert.Equal("Skin_skin", combined.materials[1].name);
        Assert.Equal(new[] { "Bone_Body", "Bone_Head", "Bone_Head" }, System.Array.ConvertAll(combined.bones, b => b.name));
        Assert.Same(root, combined.rootBone);
        // The source renderers are destroyed, which shows once a frame has passed.
        UnityHost.Frame();
        Assert.True(body == null);
        var plain = new GameObject("Plain").transform;
        // A part with no texture gets a white texture in the result.
        Part(plain, "Cape", 2, (Texture2D)null);
        MeshTool.CombineSkinnedMesh(plain);
        var cape = plain.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(new Vector2(1f, 1f), cape.sharedMesh.uv[7]);
        Assert.Equal(Color.white, ((Texture2D)cape.materials[1].mainTexture).GetPixel(0, 0));
        // Get2Pow rounds up to a power of two between 2 and 1024: 0 gives 2, 300 gives 512, 512
        // stays 512, and 5000 is capped at 1024.
        Assert.Equal(new[] { 2, 512, 1024, 1024 }, new[] { MeshTool.Get2Pow(0), MeshTool.Get2Pow(300), MeshTool.Get2Pow(512), MeshTool.Get2Pow(5000) });
    }

    [Fact]
    public void ConvertToTexture2D_CopiesTheSpritesArea()
    {
        var texture = new Texture2D(4, 4);
        texture.SetPixel(2, 1, Color.black);
        // The sprite covers pixels (1,1) to (2,2). The black pixel at (2,1) becomes local (1,0),
        // the second entry of GetPixels, while the rest of the new texture reads white.
        var sprite = Sprite.Create(texture, new Rect(1, 1, 2, 2), Vector2.zero);
        var copy = sprite.ConvertToTexture2D();
        Assert.Equal(2, copy.width);
        Assert.Equal(new[] { Color.white, Color.black, Color.white, Color.white }, copy.GetPixels());
        Assert.Null(((Sprite)null).ConvertToTexture2D());
    }

    [Fact]
    public void BezierStringAndTransformHelpers()
    {
        // Quadratic at t=0.5: 0.25*0 + 0.5*10 + 0.25*20 = 10. Two points interpolate linearly to
        // (5,10), and three points with zero ends give half the middle, (2,4,6).
        Assert.Equal(10f, BezierHelper.GetBezierValue(new[] { 0f, 10f, 20f }, 0.5f), 4);
        Assert.Equal(new Vector2(5, 10), BezierHelper.GetBezierVector2(new[] { Vector2.zero, new Vector2(10, 20) }, 0.5f));
        Assert.Equal(new Vector3(2, 4, 6), BezierHelper.GetBezierVector3(new[] { Vector3.zero, new Vector3(4, 8, 12), Vector3.zero }, 0.5f));

        // Only the last extension is removed; a name whose only dot comes first is left unchanged.
        Assert.Equal("a.b", "a.b.png".FiltrateSuffix());
        Assert.Equal(".meta", ".meta".FiltrateSuffix());
        Assert.Equal("c", "a/b/c".GetPathName());
        // Parts are separated by semicolons and colour parts are divided by 255. A wrong part
        // count gives zero for vectors and white for colours.
        Assert.Equal(new Vector3(1, 2, 3), "1;2;3".ConvertToVector3());
        Assert.Equal(Vector3.zero, "1;2".ConvertToVector3());
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), "255;128;0;255".ConvertToColor());
        Assert.Equal(Color.white, "1;2".ConvertToColor());

        var parent = new GameObject("P").transform;
        parent.position = new Vector3(1, 2, 3);
        parent.localScale = Vector3.one * 2;
        var child = new GameObject("C").transform;
        child.SetParent(parent);
        // Zeroing the local position puts the child at the parent's position. Zeroing the world
        // position then gives local -(1,2,3)/2, because the parent's scale is 2.
        child.ResetTransformForLocalEx();
        Assert.Equal(new Vector3(1, 2, 3), child.position);
        child.ResetTransformEx();
        Assert.Equal(Vector3.zero, child.position);
        Assert.Equal(new Vector3(-0.5f, -1, -1.5f), child.localPosition);
        // SetScaleEx sets a uniform local scale, and SetTransformFormTargetEx moves the child to
        // the target's world position.
        child.SetScaleEx(3);
        Assert.Equal(Vector3.one * 3, child.localScale);
        var target = new GameObject("T").transform;
        target.position = new Vector3(5, 0, 0);
        child.SetTransformFormTargetEx(target);
        Assert.Equal(new Vector3(5, 0, 0), child.position);
        var deep = new GameObject("Deep").AddComponent<BoxCollider>();
        deep.transform.SetParent(child);
        deep.gameObject.SetActive(false);
        // FindChildEx searches below the direct children and finds inactive objects.
        Assert.Same(deep.transform, parent.FindChildEx("Deep"));
        // Disables the collider component itself; SetAllChildActive then deactivates the direct
        // children.
        deep.transform.SetColliderActive<BoxCollider>(false);
        Assert.False(deep.enabled);
        parent.SetAllChildActive(false);
        Assert.False(child.gameObject.activeSelf);
    }

    [Fact]
    public void FileMd5NetworkAndPlatformHelpers()
    {
        string dir = Path.Combine(Persistent, "files");
        FileHelper.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
        File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "b");
        var all = new List<string>();
        // Files in subfolders are listed before the folder's own files.
        FileHelper.GetAllFiles(dir, all);
        Assert.Equal(new[] { "b.txt", "a.txt" }, all.ConvertAll(FileHelper.GetFileName));
        Assert.Equal(3, FileHelper.GetFileSize(Path.Combine(dir, "a.txt")));
        // Combine joins the parts without doubling the slash, and GetFileName also splits on
        // backslashes.
        Assert.Equal("a/b", FileHelper.Combine("a/", "/b"));
        Assert.Equal("b.txt", FileHelper.GetFileName("C:\\a\\b.txt"));
        var progress = new List<float>();
        // The progress callback runs once per copied file, here twice.
        FileHelper.CopyDirectory(dir, Path.Combine(Persistent, "copy"), (string f, float p) => progress.Add(p));
        Assert.True(File.Exists(Path.Combine(Persistent, "copy", "sub", "b.txt")));
        Assert.Equal(2, progress.Count);
        // ClearDirectory empties the folder but keeps it; CreateDirectory with true recreates it
        // empty.
        FileHelper.ClearDirectory(Path.Combine(Persistent, "copy"));
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Persistent, "copy")));
        FileHelper.CreateDirectory(dir, true);
        Assert.Empty(Directory.GetFileSystemEntries(dir));
        FileHelper.DeleteDirectory(dir);
        Assert.False(Directory.Exists(dir));

        File.WriteAllText(Path.Combine(Persistent, "m.txt"), "hello");
        // Lowercase hex MD5 of "hello". UrlToMD5 hashes the string itself, and a missing file
        // gives null.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", MD5Helper.FileToMD5(Path.Combine(Persistent, "m.txt")));
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", MD5Helper.UrlToMD5("hello"));
        Assert.Null(MD5Helper.FileToMD5(Path.Combine(Persistent, "missing")));

        var ep = NetworkHelper.ToIPEndPoint("127.0.0.1:8080");
        Assert.Equal("127.0.0.1", ep.Address.ToString());
        Assert.Equal(8080, ep.Port);
        // This run reports Android. iPhone maps to "IOS", and a platform with no name maps to an
        // empty string.
        Assert.Equal("Android", PlatformHelper.PlatformName);
        Assert.Equal("IOS", PlatformHelper.GetPlatformName(RuntimePlatform.IPhonePlayer));
        Assert.Equal(string.Empty, PlatformHelper.GetPlatformName(RuntimePlatform.LinuxEditor));
    }

    [Fact]
    public void ZipHelper_PacksAndUnpacksFilesAndFolders()
    {
        string src = Path.Combine(Persistent, "src");
        Directory.CreateDirectory(Path.Combine(src, "ui"));
        File.WriteAllText(Path.Combine(src, "keep.ab"), "k");
        File.WriteAllText(Path.Combine(src, "ui", "panel.ab"), "p");
        File.WriteAllText(Path.Combine(src, "ui", "panel.ab.meta"), "m");
        File.WriteAllText(Path.Combine(src, "skip.ab"), "s");
        string zips = Path.Combine(Persistent, "zips");
        Directory.CreateDirectory(Path.Combine(zips, "more"));
        var packed = new List<string>();
        // Only listed files are packed, and .meta files are left out even when listed; the
        // callback receives each packed name. Entries lose their folder, so panel.ab unpacks at
        // the top of outDir.
        ZipHelper.CreateZipFile(Path.Combine(zips, "all.zip"), src, new List<string> { "keep.ab", "panel.ab", "panel.ab.meta" }, packed.Add);
        Assert.Equal(new[] { "keep.ab", "panel.ab" }, packed);
        ZipHelper.CompressFile(Path.Combine(src, "skip.ab"), Path.Combine(zips, "more", "one.zip"));

        string outDir = Path.Combine(Persistent, "out");
        Directory.CreateDirectory(outDir);
        // Each zip under zips is unpacked into outDir at the same relative folder, so more/one.zip
        // puts skip.ab into out/more.
        ZipHelper.UnZipFolder(zips, outDir);
        Assert.Equal("p", File.ReadAllText(Path.Combine(outDir, "panel.ab")));
        Assert.Equal("k", File.ReadAllText(Path.Combine(outDir, "keep.ab")));
        Assert.Equal("s", File.ReadAllText(Path.Combine(outDir, "more", "skip.ab")));
        Assert.False(File.Exists(Path.Combine(outDir, "skip.ab")));

        string asyncDir = Path.Combine(Persistent, "async");
        Directory.CreateDirectory(asyncDir);
        var progress = new List<float>();
        bool done = false;
        // UnzipTo finishes over later frames, and its last progress value is 1.
        ZipHelper.UnzipTo(Path.Combine(zips, "all.zip"), asyncDir, 1, progress.Add, () => done = true);
        Assert.False(done);
        Assert.True(UnityHost.RunUntil(() => done));
        Assert.Equal(1f, progress[progress.Count - 1]);
        Assert.Equal("k", File.ReadAllText(Path.Combine(asyncDir, "keep.ab")));
    }

    [Fact]
    public void StopCoroutineEx_StopsARunningRoutine()
    {
        int steps = 0;
        IEnumerator<object> Count() { while (true) { steps++; yield return null; } }
        // Starting runs the first step at once and one frame adds the second. After stopping, the
        // count stays at 2 through five more frames.
        int id = CoroutineManager.Instance.StartCoroutineEx(Count());
        UnityHost.Frame();
        CoroutineManager.Instance.StopCoroutineEx(id);
        UnityHost.RunUntil(() => false, 5);
        Assert.Equal(2, steps);
    }

    [Fact]
    public void ImportConfig_CreateConfigWritesAndLoadConfigReadsTheJsonAtItsPath()
    {
        string path = Path.Combine(Persistent, "Config", "Editor", "ImportConfig.json");
        // Points the config at a test path and clears the cache, so the first load finds no file
        // and returns null.
        SetStatic(typeof(ImportConfig), "configPath", path);
        SetStatic(typeof(ImportConfig), "_importConfigInfo", null);
        Assert.Null(ImportConfig.LoadConfig());
        ImportConfig.CreateConfig();
        Assert.True(File.Exists(path));
        File.WriteAllText(path, "{\"excel\": [{\"formPath\": \"in\", \"toPath\": \"out\"}]}");
        // isDeleteOld comes out true even though the JSON leaves it out, and the loaded info is
        // cached as importConfigInfo.
        var info = ImportConfig.LoadConfig();
        Assert.Equal("out", info.excel[0].toPath);
        Assert.True(info.excel[0].isDeleteOld);
        Assert.Same(info, ImportConfig.importConfigInfo);
    }
}
