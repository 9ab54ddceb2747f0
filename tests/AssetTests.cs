/*
 * Tests resource loading, the reference-counted bundle pool, the game object pool, atlases,
 * shaders, audio, effects, scene loading and screenshots. The constructor writes small JSON files
 * under ResPathHelper.DLCPath, and the tests load these through Res and the managers as bundles.
 * Pooled reads FAssetBundlePool's private static dictionary by reflection so the tests can check
 * each bundle's refer_num and whether it is still pooled. Several tests also drive frames and the
 * game clock through UnityHost to check timed behaviour.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Easy.Framework;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

/// <summary>
/// Assets, audio, effects, scenes and screenshots, on bundle files the tests lay out in DLC.
/// </summary>
public class AssetTests : World
{
    public AssetTests()
    {
        // The directory must exist first, since File.WriteAllText throws
        // DirectoryNotFoundException when the folder is missing.
        Directory.CreateDirectory(ResPathHelper.DLCPath);
        Bundle("hero", "{\"hero\": {\"name\": \"hero\", \"components\": [\"MeshRenderer\"]}}");
        Bundle("click", "{\"click\": {\"type\": \"AudioClip\", \"length\": 1}}");
        Bundle("bgm", "{\"bgm\": {\"type\": \"AudioClip\", \"length\": 10}}");
        Bundle("fx", "{\"fx\": {\"name\": \"fx\", \"components\": [\"ParticleSystem\"], \"children\": [{\"name\": \"sparks\", \"components\": [\"ParticleSystem\"]}]}}");
    }

    /// <summary>
    /// Overwrites any file of the same name, so a test can redefine a bundle such as "tex" with its
    /// own content.
    /// </summary>
    static void Bundle(string name, string json) { File.WriteAllText(ResPathHelper.URL(name), json); }

    /// <summary>
    /// Returns null when the name is not pooled. If the private field is renamed or changes type,
    /// GetField returns null or the cast throws, and every test that uses this helper fails.
    /// </summary>
    static AssetBundleInfo Pooled(string name)
    {
        var dict = (Dictionary<string, AssetBundleInfo>)typeof(FAssetBundlePool).GetField("bundleDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return dict.TryGetValue(name, out var info) ? info : null;
    }

    [Fact]
    public void Res_LoadsFromBundles_WithAtmPrefix_AndFallsBackToResources()
    {
        Bundle("tex", "{\"tex\": {\"type\": \"Texture2D\", \"width\": 8, \"height\": 4}}");
        Bundle("atm_ui", "{\"ui\": {\"type\": \"SpriteAtlas\", \"sprites\": [\"a\"]}}");
        Assert.Equal(8, Res.LoadTexture2D("tex").width);
        Assert.Equal(1f, Res.LoadAudioClip("click").length);
        // Only the "atm_ui" file exists, so the atlas loads when the prefix flag is true and is
        // null without it.
        Assert.NotNull(Res.LoadSpriteAtlas("ui", true).GetSprite("a"));
        Assert.Null(Res.LoadSpriteAtlas("ui"));
        Assert.IsType<GameObject>(Res.Load("hero"));
        // No DLC file is named "HelloworldWindow", so this object comes from the Resources
        // fallback.
        Assert.Equal("HelloworldWindow", Res.LoadObj("HelloworldWindow").name);
        Assert.Null(Res.LoadAB(""));
        Assert.Null(Res.LoadBytes("missing.lua"));
        var go = Res.CreateObj("hero", new GameObject("parent").transform);
        Assert.Equal("parent", go.transform.parent.name);
        Assert.NotNull(go.GetComponent<MeshRenderer>());
        // "HERO" and "hero" give the same bundle, so lookup ignores case.
        Assert.Equal(Res.LoadAB("hero"), Res.LoadAB("HERO"));
    }

    [Fact]
    public void BundlePool_CountsReferencesAndManifestDependencies()
    {
        Bundle("mat", "{}");
        Bundle("tex", "{}");
        // The manifest lives in the "Android" bundle and sets up a chain: hero needs mat, and mat
        // needs tex.
        Bundle("Android", "{\"AssetBundleManifest\": {\"type\": \"AssetBundleManifest\", \"dependencies\": {\"hero\": [\"mat\"], \"mat\": [\"tex\"]}}}");
        var hero = FAssetBundlePool.RequestAssetBundleImmediate("Hero");
        Assert.Same(hero, FAssetBundlePool.RequestAssetBundleImmediate("hero"));
        // Two requests give hero a count of 2, but mat stays at 1 and tex at 2. So the second
        // request of a loaded bundle counts only the bundle itself, not its dependencies again.
        Assert.Equal(2, Pooled("hero").refer_num);
        Assert.Equal(1, Pooled("mat").refer_num);
        Assert.Equal(2, Pooled("tex").refer_num);
        FAssetBundlePool.RemoveAssetBundleRefer("hero");
        Assert.True(hero != null);
        FAssetBundlePool.RemoveAssetBundleRefer("hero");
        // Unity's overloaded == reports an unloaded bundle as null, even though the reference is
        // still held.
        Assert.True(hero == null);
        Assert.Null(Pooled("hero"));
        Assert.Null(Pooled("mat"));
        Assert.Null(Pooled("tex"));
        FAssetBundlePool.RequestAssetBundleImmediate("mat");
        // UnloadAllAB empties the pool, including tex, which was loaded only as a dependency of
        // mat.
        FAssetBundlePool.UnloadAllAB(false);
        Assert.Null(Pooled("mat"));
        Assert.Null(Pooled("tex"));
    }

    [Fact]
    public void AsyncRequests_ShareOneLoad_CountingEachCallerAndTheDependencies()
    {
        Bundle("steel", "{}");
        Bundle("palette", "{}");
        Bundle("sword", "{}");
        Bundle("Android", "{\"AssetBundleManifest\": {\"type\": \"AssetBundleManifest\", \"dependencies\": {\"hero\": [\"steel\"], \"steel\": [\"palette\"], \"sword\": [\"steel\"]}}}");
        var got = new List<AssetBundle>();
        bool depsPooled = false;
        // The first callback records whether "palette", two levels down, is already pooled when
        // hero is delivered.
        FAssetBundlePool.RequestAssetBundleAsync("hero", ab => { depsPooled = Pooled("palette") != null; got.Add(ab); });
        FAssetBundlePool.RequestAssetBundleAsync("hero", got.Add);
        // No callback runs before a frame, so both requests are waiting on one load.
        Assert.Empty(got);
        UnityHost.Frame();
        Assert.True(depsPooled);
        Assert.Equal(2, got.Count);
        Assert.Same(got[0], got[1]);
        FAssetBundlePool.RequestAssetBundleAsync("hero", got.Add);
        // hero is already loaded, so this request is answered at once, and the count reaches 3
        // without a frame.
        Assert.Equal(3, got.Count);
        Assert.Equal(3, Pooled("hero").refer_num);
        var sword = FAssetBundlePool.RequestAssetBundleImmediate("sword");
        for (int i = 0; i < 3; i++)
        {
            Assert.True(got[0] != null);
            FAssetBundlePool.RemoveAssetBundleRefer("hero");
        }
        Assert.True(got[0] == null);
        // After hero is gone, steel keeps the one reference from sword, and palette keeps 2.
        Assert.Equal(1, Pooled("steel").refer_num);
        Assert.Equal(2, Pooled("palette").refer_num);
        var late = new List<AssetBundle>();
        FAssetBundlePool.RequestAssetBundleAsync("hero", late.Add);
        FAssetBundlePool.RequestAssetBundleAsync("hero", late.Add);
        // An immediate request made while two async requests are pending still returns a bundle.
        // After the frame the count is 3, one for each of the three callers.
        Assert.NotNull(FAssetBundlePool.RequestAssetBundleImmediate("hero"));
        UnityHost.Frame();
        Assert.Equal(2, late.Count);
        Assert.Equal(3, Pooled("hero").refer_num);
        Assert.Equal(2, Pooled("steel").refer_num);
        // CachingAssetBundle unloads the AssetBundle object but keeps its pool entry, which
        // Dispose then removes.
        FAssetBundlePool.CachingAssetBundle("sword");
        Assert.True(sword == null);
        Assert.NotNull(Pooled("sword"));
        FAssetBundlePool.Dispose();
        Assert.Null(Pooled("sword"));
    }

    [Fact]
    public void BundleLoader_AnswersNullForBadNamesAndMissingFiles()
    {
        Assert.Null(FAssetBundleLoader.RequestAssetBundleImmediate(""));
        Assert.Null(FAssetBundleLoader.RequestAssetBundleImmediate("a\r\nb"));
        Assert.Null(FAssetBundleLoader.RequestAssetBundleImmediate("missing"));
        // The seed element shows that both callbacks ran in order, with null, without any frame
        // passing.
        var got = new List<AssetBundle> { new AssetBundle() };
        FAssetBundleLoader.RequestAssetBundleAsync("missing", ab => got.Add(ab));
        FAssetBundleLoader.RequestAssetBundleAsync(null, ab => got.Add(ab));
        Assert.Equal(new AssetBundle[] { got[0], null, null }, got);
    }

    [Fact]
    public void GameAssetPool_ReusesCachedObjects_AndTheSweepReleasesUnusedBundles()
    {
        var pool = GameAssetPool.Instance;
        var a = pool.CreateObj("Hero");
        a.transform.position = new Vector3(3, 3, 3);
        // CurrentScene parks the object inactive under oneLevelParent.
        pool.DestroyGameObject(a, AssetCacheEnum.CurrentScene);
        Assert.False(a.activeSelf);
        Assert.Same(pool.oneLevelParent, a.transform.parent);
        Assert.Same(a, pool.CreateObj("hero"));
        // The reused object comes back active, unparented and reset to the origin, whatever state
        // it was parked in.
        Assert.True(a.activeSelf && a.transform.parent == null && a.transform.position == Vector3.zero);
        pool.DestroyGameObject(a, AssetCacheEnum.DontDestroy);
        Assert.Same(pool.twoLevelParent, a.transform.parent);
        Assert.Same(a, pool.CreateObj("hero"));
        pool.DestroyGameObject(a, AssetCacheEnum.None);
        var stranger = new GameObject("stranger");
        // The pool never created this object, yet DontDestroy still leads to it being destroyed
        // after the next frame.
        pool.DestroyGameObject(stranger, AssetCacheEnum.DontDestroy);
        var kept = pool.CreateObj("hero");
        UnityHost.Frame();
        Assert.True(a == null && stranger == null);
        var bundle = Pooled("hero").assetBundle;
        pool.DestroyGameObject(kept, AssetCacheEnum.None);
        // With no objects left from hero, its bundle survives until the clock passes 9.5 and is
        // released before 10.5.
        UnityHost.RunUntil(() => Time.time > 9.5f, 1000, 0.1f);
        Assert.True(bundle != null);
        UnityHost.RunUntil(() => Time.time > 10.5f, 1000, 0.1f);
        Assert.True(bundle == null);
        Assert.Null(Pooled("hero"));
    }

    [Fact]
    public void Atlases_AreLoadedCachedAndAnswerRequests_ShadersComeFromTheShaderBundle()
    {
        Bundle("ui", "{\"ui\": {\"type\": \"SpriteAtlas\", \"sprites\": [\"a\", \"b\"]}}");
        // Asking for a sprite by atlas name gives null until that atlas has been loaded.
        Assert.Null(AtlasManager.Instance.LoadSprite("ui", "a"));
        Assert.Same(AtlasManager.Instance.LoadSpriteAtlas("ui"), AtlasManager.Instance.LoadSpriteAtlas("ui"));
        // With no atlas name, the sprite is found among the atlases already loaded.
        Assert.Equal("b", AtlasManager.Instance.LoadSprite("b").name);
        Assert.Equal("a", AtlasManager.Instance.LoadSprite("ui", "a").name);
        Assert.Null(AtlasManager.Instance.LoadSpriteAtlas("none"));
        SpriteAtlas answered = null;
        // Unity's late-binding atlas request is answered with the same cached atlas.
        SpriteAtlasManager.RequestAtlas("ui", atlas => answered = atlas);
        Assert.Same(AtlasManager.Instance.LoadSpriteAtlas("ui"), answered);

        Bundle("shader", "{\"Hero\": {\"type\": \"Shader\", \"name\": \"Custom/Hero\"}}");
        var material = new Material(Shader.Find("Custom/Hero"));
        Res.LoadObj("hero").GetComponent<MeshRenderer>().sharedMaterial = material;
        var hero = Res.CreateObj("hero");
        // Creating the object swaps the material's shader for the one in the "shader" bundle,
        // while keeping the same material.
        Assert.NotSame(Shader.Find("Custom/Hero"), material.shader);
        Assert.Same(material.shader, ShaderManager.Instance.GetShader("Custom/Hero"));
        Assert.Same(material, hero.GetComponent<MeshRenderer>().sharedMaterial);
        // A name that the shader bundle does not contain falls back to Shader.Find.
        Assert.Same(Shader.Find("Other"), ShaderManager.Instance.GetShader("Other"));
        Assert.True(Pooled("shader").assetBundle == null);
    }

    /// <summary>
    /// Implements both interfaces only to reach PlayAudioEx and PlayEffectEx.
    /// </summary>
    class Speaker : IEasyAudio, IEasyEffect { }

    [Fact]
    public void Audio_PlaysFromPooledSources_WithStatesVolumesFadesAnd3D()
    {
        var click = new Speaker().PlayAudioEx("click");
        // Sound effects keep volume 1; the later music volume of 0.5 applies only to music.
        Assert.Equal(1f, click.Volume);
        FEasyAudio.SetMusicVolume(0.5f);
        Assert.False(click.IsReady || click.IsLoop || click.Mute);
        var source = click.audioSource;
        FEasyAudio.SetAudioState(false);
        Assert.True(click.Mute);
        var music = FEasyAudio.PlayMusic("bgm");
        Assert.True(music.IsLoop);
        Assert.Equal(0.5f, music.Volume);
        UnityHost.RunUntil(() => Time.time >= 1.1f, 100, 0.1f);
        // The clip's length is 1, so the handle is ready once the clock passes 1.1.
        Assert.True(click.IsReady);
        var second = FEasyAudio.PlayAudio("click");
        Assert.True(click.IsDispose);
        // The new sound reuses the finished AudioSource and disposes the old handle. It starts
        // muted because the audio state is still off.
        Assert.Same(source, second.audioSource);
        Assert.True(second.Mute);

        FEasyAudio.SetMusicState(false);
        UnityHost.RunUntil(() => Time.time >= 2.2f, 100, 0.1f);
        Assert.Equal(0f, music.Volume, 3);
        Assert.False(music.IsReady);
        FEasyAudio.SetMusicVolume(0.3f);
        // While music is off, a new volume is not applied.
        Assert.Equal(0f, music.Volume, 3);
        FEasyAudio.SetMusicState(true);
        UnityHost.Frame(0.5f);
        // The fade back is linear toward 0.3 over about one second: after 0.5 seconds the volume
        // is 0.3 × 0.5 = 0.15.
        Assert.Equal(0.15f, music.Volume, 2);
        UnityHost.Frame(0.6f);
        Assert.Equal(0.3f, music.Volume, 2);

        var spot = FEasyAudio.PlayAudio3D("click", new Vector3(1, 2, 3), 2, 20);
        Assert.Equal(new Vector3(1, 2, 3), spot.audioSource.transform.position);
        Assert.Equal(1f, spot.audioSource.spatialBlend);
        Assert.Equal(20f, spot.audioSource.maxDistance);
        var holder = spot.audioSource.gameObject;
        spot.Stop();
        // A missing clip returns null and leaves no object named "nothing" behind.
        Assert.Null(FEasyAudio.PlayAudio3D("nothing", new Vector3(), 1, 2));
        FEasyAudio.StopAllAudio();
        UnityHost.Frame();
        Assert.True(holder == null && music.IsDispose && second.IsDispose);
        Assert.Null(GameObject.Find("nothing"));
    }

    [Fact]
    public void Effects_ArePlacedLayeredPlayed_AndDestroyedAfterTheirTime()
    {
        var parent = new GameObject("Parent").transform;
        parent.position = new Vector3(4, 0, 0);
        parent.localScale = Vector3.one * 2;
        var fx = new Speaker().PlayEffectEx("fx", parent, 0.5f, 5);
        Assert.Same(parent, fx.transform.parent);
        Assert.Equal(new Vector3(4, 0, 0), fx.transform.position);
        // The effect inherits the parent's scale of 2, and layer 5 also reaches the child
        // "sparks".
        Assert.Equal(Vector3.one * 2, fx.transform.lossyScale);
        Assert.Equal(5, fx.transform.Find("sparks").gameObject.layer);
        Assert.All(fx.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
        // With a time of 0 the effect is never removed, which the last assertion confirms.
        var lasting = FEasyEffect.PlayEffect("fx", new Vector3(0, 1, 0), 0);
        Assert.Null(FEasyEffect.PlayEffect("nothing", Vector3.zero, 1));
        UnityHost.RunUntil(() => Time.time >= 0.35f, 100, 0.1f);
        Assert.True(fx != null);
        UnityHost.Frame(0.1f);
        // The 0.5-second effect is still alive near 0.35 and gone one 0.1-second step later.
        Assert.True(fx == null);
        Assert.True(lasting != null);
    }

    [Fact]
    public void SceneLoader_LoadsScenesAndBundleScenes_CompletingOnlyTheAwaitedOne()
    {
        Bundle("level2", "{}");
        var loader = SceneLoader.Instance;
        var done = new List<string>();
        var sceneObject = new GameObject("SceneObject");
        loader.LoadScene("Level1", () => done.Add("Level1"));
        UnityHost.Frame();
        Assert.Equal(new[] { "Level1" }, done);
        // Loading a scene destroys objects from the previous one.
        Assert.True(sceneObject == null);
        loader.LoadABScene("missing", () => done.Add("missing"));
        // A missing bundle scene completes at once, with no frame in between.
        Assert.Equal("missing", done[1]);
        var progress = new List<float>();
        loader.LoadABSceneAsync("level2", progress.Add, () => done.Add("level2"));
        loader.LoadSceneAsync("Level3", progress.Add, () => done.Add("Level3"));
        UnityHost.RunUntil(() => done.Count == 3, 20);
        // Of the two overlapping async loads, only the later Level3 reports completion.
        Assert.Equal("Level3", done[2]);
        Assert.Equal(1f, progress[progress.Count - 1]);
        Assert.True(progress[0] < 1f);
        loader.LoadABScene("level2", () => done.Add("level2 again"));
        UnityHost.Frame();
        // The same bundle scene can be loaded again and completes after a frame.
        Assert.Equal("level2 again", done[3]);
    }

    [Fact]
    public void CaptureTexture_StoresATextureOfTheRectAtTheEndOfTheFrame()
    {
        ScreenShotManager.Instance.CaptureTexture("shot", new Rect(0, 0, 64, 32));
        ScreenShotManager.Instance.CaptureTexture("full");
        // Capture happens at the end of the frame, so nothing is stored before a frame runs.
        Assert.Null(ScreenShotManager.Instance.LoadCaptureTexture("shot"));
        UnityHost.Frame();
        Assert.Equal(32, ScreenShotManager.Instance.LoadCaptureTexture("shot").height);
        // Without a rect, the capture covers the full screen width.
        Assert.Equal(Screen.width, ScreenShotManager.Instance.LoadCaptureTexture("full").width);
    }
}
