/*
 * Drives Lua-scripted windows and the Lua environment against resources written to a temporary
 * Assets folder. The constructor copies the UI root prefab into Resources and writes there a
 * window prefab, its script and a script that does not parse. It then points Application.dataPath
 * at that folder and starts collecting error and exception log messages, which Dispose stops. The
 * tests check the order of a window script's lifecycle hooks, the controls placed in its table,
 * failures of missing or broken scripts, timers dropped with the environment, and C# types called
 * from Lua through CS.
 */
using System.Collections.Generic;
using System.IO;
using Easy.Framework;
using Easy.Lua;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Xunit;

public class LuaTests : World
{
    /// <summary>
    /// One child per control prefix, each carrying the component that the test later reads from the
    /// script table under the same name.
    /// </summary>
    const string Prefab = @"{""name"": ""LuaTestWindow"", ""components"": [""RectTransform""], ""children"": [
        {""name"": ""Tr_Node""}, {""name"": ""RectTr_Panel"", ""components"": [""RectTransform""]},
        {""name"": ""Btn_Ok"", ""components"": [""Button""]}, {""name"": ""Img_Icon"", ""components"": [""Image""]},
        {""name"": ""Raw_Video"", ""components"": [""RawImage""]}, {""name"": ""Lab_Title"", ""components"": [""Text""]},
        {""name"": ""Input_Name"", ""components"": [""InputField""]}, {""name"": ""Slider_Vol"", ""components"": [""Slider""]},
        {""name"": ""Dropdown_Opt"", ""components"": [""Dropdown""]}]}";

    /// <summary>
    /// Each lifecycle hook appends to a global order string, so one string shows which hooks ran
    /// and in what sequence. OnDestroy saves self globally because the holder's own table reference
    /// is cleared by the time the test looks.
    /// </summary>
    const string Script = @"
order = ''
function OnOpen() order = order .. 'open,' end
function OnRefresh() order = order .. 'refresh,' end
function OnAddListeners() order = order .. 'listeners,' end
function OnUpdate() updates = (updates or 0) + 1 end
function OnButtonClick(btn) clickedOk = (btn == Btn_Ok); Lab_Title.text = 'clicked' end
function OnClose() order = order .. 'close,' end
function OnDestroy() _G.lastWindow = self end";

    /// <summary>
    /// Collects error and exception messages from the threaded log event. Tests compare it with an
    /// exact count or an empty list, so any unexpected error fails them.
    /// </summary>
    readonly List<string> errors = new List<string>();

    public LuaTests()
    {
        string data = Path.Combine(Persistent, "Assets");
        string resources = Path.Combine(data, "Resources");
        Directory.CreateDirectory(resources);
        File.Copy(Path.Combine(Root, "src", "Resources", "UGUIRoot.prefab"), Path.Combine(resources, "UGUIRoot.prefab"));
        File.WriteAllText(Path.Combine(resources, "LuaTestWindow.prefab"), Prefab);
        File.WriteAllText(Path.Combine(resources, "LuaTestWindow.lua"), Script);
        File.WriteAllText(Path.Combine(resources, "Broken.lua"), "this is not lua");
        // From here on, resource lookups resolve under the temporary Assets folder.
        Application.dataPath = data;
        Application.logMessageReceivedThreaded += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) { if (type == LogType.Error || type == LogType.Exception) errors.Add(condition); }

    public override void Dispose()
    {
        // The log event is static, so without unsubscribing, this instance would keep collecting
        // messages during later tests.
        Application.logMessageReceivedThreaded -= OnLog;
        base.Dispose();
    }

    /// <summary>
    /// Wraps LuaTable.Get's out parameter so that assertions can read a typed value inline.
    /// </summary>
    static T Get<T>(LuaTable table, string key) { table.Get(key, out T value); return value; }

    [Fact]
    public void LuaWindow_RunsItsScriptAtEachHolderStep_WithItsControlsInItsTable()
    {
        // Opening the window runs OnOpen, OnRefresh and OnAddListeners in that order, as the next
        // assert shows.
        var holder = (UGUILuaHolder)WindowManager.Instance.OpenWindow("LuaTestWindow", EWindowLayerType.HUDLayer, EWindowProgramType.Lua);
        var env = holder.luaScript;
        Assert.Equal("open,refresh,listeners,", Get<string>(env, "order"));
        Assert.Same(holder.transform, Get<Transform>(env, "transform"));
        Assert.Same(holder.gameObject, Get<GameObject>(env, "gameObject"));
        Assert.Same(holder, Get<UGUILuaHolder>(env, "luaBehaviour"));
        // self is a separate table whose own luaBehaviour field also points back at the holder.
        Assert.Same(holder, Get<LuaTable>(env, "self").Get<UGUILuaHolder>("luaBehaviour"));
        Assert.Same(holder.transform.Find("Tr_Node"), Get<Transform>(env, "Tr_Node"));
        Assert.IsType<RectTransform>(Get<RectTransform>(env, "RectTr_Panel"));
        Assert.NotNull(Get<Image>(env, "Img_Icon"));
        Assert.NotNull(Get<RawImage>(env, "Raw_Video"));
        Assert.NotNull(Get<InputField>(env, "Input_Name"));
        Assert.NotNull(Get<Slider>(env, "Slider_Vol"));
        Assert.NotNull(Get<Dropdown>(env, "Dropdown_Opt"));
        Assert.False(Get<bool>(env, "isDispose"));

        UnityHost.Frame();
        UnityHost.Frame();
        // Two frames call OnUpdate twice. Lua numbers come back as double, so 2.0 is compared.
        Assert.Equal(2.0, Get<double>(env, "updates"));
        var ok = Get<Button>(env, "Btn_Ok");
        Assert.Same(holder.transform.Find("Btn_Ok").GetComponent<Button>(), ok);
        // Invoking the click passes the button to OnButtonClick, which compares it with Btn_Ok and
        // writes the Text through Lab_Title.
        ok.onClick.Invoke();
        Assert.True(Get<bool>(env, "clickedOk"));
        Assert.Equal("clicked", holder.transform.Find("Lab_Title").GetComponent<Text>().text);

        WindowManager.Instance.CloseWindow("LuaTestWindow");
        // CloseWindow calls OnClose at once; OnDestroy has not run yet.
        Assert.Equal("open,refresh,listeners,close,", Get<string>(env, "order"));
        // One frame later the holder is destroyed. Its table reference is cleared, and the window
        // table captured by OnDestroy reports isDispose as true.
        UnityHost.Frame();
        Assert.Null(holder.luaScript);
        var last = Get<LuaTable>(LuaEnvManager.Instance.LuaEnv.Global, "lastWindow");
        Assert.True(Get<bool>(last, "isDispose"));
    }

    [Fact]
    public void MissingOrFailingScript_GivesNull_AndLogsAnError()
    {
        // Both calls return null, and the test expects one logged error per script, two in all.
        Assert.Null(LuaEnvManager.Instance.RunLuaScriptOnNewTable("Missing"));
        Assert.Null(LuaEnvManager.Instance.RunLuaScriptOnNewTable("Broken"));
        Assert.Equal(2, errors.Count);
    }

    [Fact]
    public void DisposingTheEnv_DropsTheTimers()
    {
        bool fired = false;
        FTimer.AddTimer(0.1f, () => fired = true);
        LuaEnvManager.Instance.RunLuaScriptOnNewTable("LuaTestWindow");
        // A timer added from C# before the environment is destroyed is expected never to fire,
        // even after more than ten times its 0.1 s delay.
        LuaEnvManager.DestroyInstance();
        UnityHost.RunUntil(() => Time.time > 1f);
        Assert.False(fired);
    }

    [Fact]
    public void WrappedTypes_AndTheirSingletons_AreReachedThroughCS_WithTheirMethodsPropertiesAndErrors()
    {
        Directory.CreateDirectory(ResPathHelper.DLCPath);
        // JSON resource descriptors under the DLC path: an audio clip named click of length 2, and
        // a Hero shader named Custom/Hero. The Lua code below requests both.
        File.WriteAllText(ResPathHelper.URL("click"), "{\"click\": {\"type\": \"AudioClip\", \"length\": 2}}");
        File.WriteAllText(ResPathHelper.URL("shader"), "{\"Hero\": {\"type\": \"Shader\", \"name\": \"Custom/Hero\"}}");
        var box = new GameObject("Target").AddComponent<BoxCollider>();
        // A default box collider is one unit wide, so centred at z 5 its near face sits at 4.5.
        // The ray along +z therefore hits it within 100 units and misses it within 2.
        box.transform.position = new Vector3(0, 0, 5);
        var env = LuaEnvManager.Instance.LuaEnv;
        env.Global.Set("ray", new Ray(Vector3.zero, Vector3.forward));
        env.DoString(@"
            audio = CS.Easy.Framework.AudioManager.Instance
            loader = CS.Easy.Framework.SceneLoader.Instance
            audio.AudioVolume = 0.5
            audio.MusicState = false
            volume, musicState = audio.AudioVolume, audio.MusicState
            playing = not audio:PlayAudio('click').IsReady
            audio:StopAllAudio()
            local RH = CS.Easy.Framework.RaycastHelper
            hitOk, hitName = RH.Hit(ray, 100)
            hitName = hitName.transform.name
            missed = RH.Hit(ray, 2)
            bundleShader = CS.Easy.Framework.ShaderManager.Instance:GetShader('Custom/Hero')
            loader:LoadScene('S0', function() s1 = true end)
            loader:LoadABScene('nobundle', function() ab = true end)
            loader:LoadABSceneAsync('nobundle', function(p) end)
            local _, e1 = pcall(function() audio:PlayAudio(1, 2, 3) end)
            local _, e2 = pcall(function() return CS.Easy.Framework.TransformEx() end)
            local _, e3 = pcall(function() return CS.DG.Tweening.Core.ABSSequentiable() end)
            local _, e4 = pcall(function() loader:LoadScene() end)
            errors = e1 .. '|' .. e2 .. '|' .. e3 .. '|' .. e4");
        var g = env.Global;
        Assert.Equal(0.5, Get<double>(g, "volume"));
        Assert.False(Get<bool>(g, "musicState"));
        Assert.False(AudioManager.Instance.MusicState);
        Assert.True(Get<bool>(g, "playing"));
        Assert.True(Get<bool>(g, "hitOk"));
        Assert.Equal("Target", Get<string>(g, "hitName"));
        Assert.False(Get<bool>(g, "missed"));
        Assert.Same(ShaderManager.Instance.GetShader("Custom/Hero"), Get<Shader>(g, "bundleShader"));
        // The shader from GetShader is expected to be a different object from the one Shader.Find
        // returns, namely the one described in the shader file.
        Assert.NotSame(Shader.Find("Custom/Hero"), Get<Shader>(g, "bundleShader"));
        Assert.True(Get<bool>(g, "ab"));
        // Each pcall in the script caught one error, and the four messages were joined with | for
        // these Contains checks.
        string errs = Get<string>(g, "errors");
        Assert.Contains("invalid arguments to Easy.Framework.AudioManager.PlayAudio!", errs);
        Assert.Contains("Easy.Framework.TransformEx does not have a constructor!", errs);
        Assert.Contains("DG.Tweening.Core.ABSSequentiable does not have a constructor!", errs);
        Assert.Contains("invalid arguments to Easy.Framework.SceneLoader.LoadScene!", errs);

        UnityHost.Frame();
        // One frame after the calls, the S0 load has not set s1, while the S1 load below sets it
        // after a single frame.
        Assert.False(Get<bool>(g, "s1"));
        env.DoString("loader:LoadScene('S1', function() s1 = true end)");
        UnityHost.Frame();
        Assert.True(Get<bool>(g, "s1"));
        env.DoString("loader:LoadSceneAsync('S2', function(p) progress = p end, function() s2 = true end)");
        // The async load reports progress through its first callback, ending at 1.0, and
        // completion through its second, within ten frames.
        UnityHost.RunUntil(() => Get<bool>(g, "s2"), 10);
        // No error or exception was logged during any of the calls in this test.
        Assert.Equal(new string[0], errors);
        Assert.True(Get<bool>(g, "s2"));
        Assert.Equal(1.0, Get<double>(g, "progress"));
    }
}
