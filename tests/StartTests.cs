/*
 * Each test writes AppConfig.json, Version.json and Res.zip into a StreamingAssets folder and
 * registers collectors for version description and tip events, then adds GameLauncher. The
 * launcher reads the config and unzips the built-in resources. When open_version_update is true,
 * it also fetches the version file from the loopback server. Tests step the engine in real time
 * until HelloworldWindow opens or a tip or description appears, and count server hits. SetStatic
 * clears cached configs so they are read again from disk.
 */
using System.Collections.Generic;
using System.IO;
using Easy.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the version check, run through GameLauncher on StreamingAssets files the test lays
/// out, against a loopback version server.
/// </summary>
public class StartTests : World
{
    /// <summary>
    /// Each test fills server.Files before launching.
    /// </summary>
    readonly LoopbackHttp server = new LoopbackHttp();
    /// <summary>
    /// Receives every OnVersionDesRefresh string in order.
    /// </summary>
    readonly List<string> descriptions = new List<string>();
    readonly List<string> tips = new List<string>();
    /// <summary>
    /// Launch writes its files here and points Application.streamingAssetsPath at it.
    /// </summary>
    string Streaming { get { return Path.Combine(Persistent, "StreamingAssets"); } }
    /// <summary>
    /// The "game" part of server_url, followed by the platform name and Version.json.
    /// </summary>
    string VersionPath { get { return "/game/Android/Version.json"; } }

    /// <summary>
    /// GameLauncher is added last so the files and event handlers are in place when it starts. For
    /// example, Launch(false, ", \"open_log_warning\": 0") writes {"open_version_update": false,
    /// "server_url": "&lt;url&gt;game", "open_log_warning": 0}. Local versions are app 1 and res 0.
    /// </summary>
    void Launch(bool update, string extraConfig = "", string buildResVersion = "1")
    {
        Directory.CreateDirectory(Streaming);
        Application.streamingAssetsPath = Streaming;
        File.WriteAllText(Path.Combine(Streaming, "AppConfig.json"),
            "{\"open_version_update\": " + update.ToString().ToLower() + ", \"server_url\": \"" + server.Url + "game\"" + extraConfig + "}");
        File.WriteAllText(Path.Combine(Streaming, "Version.json"),
            "{\"app_version\": 1, \"code_version\": 0, \"res_version\": 0, \"build_res_version\": " + buildResVersion + "}");
        File.WriteAllBytes(Path.Combine(Streaming, "Res.zip"), LoopbackHttp.Zip(("base.txt", "built in")));
        Singleton<EventBus>.Instance.AddEventHandler<string>(EventID.OnVersionDesRefresh, descriptions.Add);
        Singleton<EventBus>.Instance.AddEventHandler<string>(EventID.OnShowTips, tips.Add);
        new GameObject("GameLauncher").AddComponent<GameLauncher>();
    }

    /// <summary>
    /// Without packName the version JSON has no resVersionInfos. With one, a single entry carries
    /// the name and md5, checked against the bytes at /game/Android/Res/&lt;name&gt;.zip.
    /// </summary>
    void ServeVersion(int appVersion, int resVersion, string packName = null, string md5 = null)
    {
        string list = packName == null ? "" : ", \"resVersionInfos\": [{\"name\": \"" + packName + "\", \"md5\": \"" + md5 + "\"}]";
        server.Files[VersionPath] = System.Text.Encoding.UTF8.GetBytes(
            "{\"app_version\": " + appVersion + ", \"code_version\": 0, \"res_version\": " + resVersion + list + "}");
    }

    static bool HelloworldOpen()
    {
        return WindowManager.HasInstance() && WindowManager.Instance.IsOpenWindow(WindowName.HelloworldWindow);
    }

    [Fact]
    public void Launcher_AppliesConfig_UnzipsResOnFirstRun_AndOpensHelloworld()
    {
        // With update off the server is never asked, as the final hit count of 0 confirms.
        Launch(false, ", \"open_log_warning\": 0, \"open_log_info\": 0");
        string zip = Path.Combine(Streaming, "Res.zip");
        // Hiding Res.zip holds the launcher before Helloworld. Once the file is back the start
        // goes on, so the launcher waits rather than giving up.
        File.Move(zip, zip + ".away");
        UnityHost.RunUntilReal(() => false, 0.3);
        Assert.False(HelloworldOpen());
        File.Move(zip + ".away", zip);
        Assert.True(UnityHost.RunUntilReal(HelloworldOpen));
        // open_log_warning and open_log_info at 0 turn those levels off, while errors stay on.
        Assert.False(Log.IsLogWarning);
        Assert.False(Log.IsLogInfo);
        Assert.True(Log.IsLogError);
        Assert.NotNull(Object.FindObjectsOfType<GameErrorComponent>()[0]);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(150, QualitySettings.shadowDistance);
        Assert.True(Application.runInBackground);
        // The built-in zip is unpacked into DLCPath and its copy is removed.
        Assert.Equal("built in", File.ReadAllText(Path.Combine(ResPathHelper.DLCPath, "base.txt")));
        Assert.False(File.Exists(ResPathHelper.ResZipCopyPath));
        Assert.True(VersionConfig.IsUnzipBuildRes());
        Assert.False(WindowManager.Instance.IsOpenWindow(WindowName.VersionWindow));
        Assert.Equal(0, server.HitsOf(VersionPath));
    }

    [Fact]
    public void HigherServerResVersion_DownloadsChecksAndUnzipsEachPack_ThenSavesTheVersion()
    {
        var pack = LoopbackHttp.Zip(("patch.txt", "patched"));
        server.Files["/game/Android/Res/p1.zip"] = pack;
        // Server res_version 2 against local 0, with a matching md5, triggers the pack download.
        ServeVersion(1, 2, "p1", MD5Helper.ByteToMD5(pack));
        Launch(true);
        Assert.True(UnityHost.RunUntilReal(HelloworldOpen));
        Assert.Equal("patched", File.ReadAllText(Path.Combine(ResPathHelper.DLCPath, "patch.txt")));
        Assert.False(File.Exists(Path.Combine(ResPathHelper.ResDownloadPath, "p1.zip")));
        // Clears the cached info so the saved version is read back from disk.
        SetStatic(typeof(VersionConfig), "_localVersionInfo", null);
        Assert.Equal(2, VersionConfig.localVersionInfo.res_version);
        Assert.True(VersionConfig.localVersionInfo.resVersionInfos[0].isUnzip);
    }

    [Fact]
    public void HigherServerResVersion_WithNothingToFetch_IsSaved()
    {
        ServeVersion(1, 3);
        Launch(true);
        Assert.True(UnityHost.RunUntilReal(HelloworldOpen));
        SetStatic(typeof(VersionConfig), "_localVersionInfo", null);
        Assert.Equal(3, VersionConfig.localVersionInfo.res_version);
    }

    [Fact]
    public void WrongMd5_WritesNothingAndChecksAgain()
    {
        server.Files["/game/Android/Res/p1.zip"] = LoopbackHttp.Zip(("patch.txt", "patched"));
        // An md5 that cannot match the pack makes the launcher discard it and request Version.json
        // again.
        ServeVersion(1, 2, "p1", "0123");
        Launch(true);
        Assert.True(UnityHost.RunUntilReal(() => server.HitsOf(VersionPath) >= 2));
        Assert.False(File.Exists(Path.Combine(ResPathHelper.ResDownloadPath, "p1.zip")));
        Assert.False(File.Exists(Path.Combine(ResPathHelper.DLCPath, "patch.txt")));
        Assert.False(HelloworldOpen());
    }

    [Fact]
    public void HigherServerAppVersion_StopsOnTheStoreMessage()
    {
        // Server app_version 2 beats local 1, so the launcher shows the store message and stops,
        // with just one request over the next 0.5 s.
        ServeVersion(2, 0);
        Launch(true);
        Assert.True(UnityHost.RunUntilReal(() => descriptions.Contains("请前往应用商店下载最新版本！")));
        UnityHost.RunUntilReal(() => false, 0.5);
        Assert.Equal(1, server.HitsOf(VersionPath));
        Assert.Equal("请前往应用商店下载最新版本！", VersionWindow.Instance._DesText.text);
        Assert.StartsWith("版本号：1.0.", VersionWindow.Instance._VersionText.text);
        Assert.False(HelloworldOpen());
    }

    [Fact]
    public void UnreachableServer_ShowsTheTipAndRetries()
    {
        // The server is closed before launch, so every request fails; two or more tips show that
        // the launcher retries.
        server.Dispose();
        Launch(true);
        Assert.True(UnityHost.RunUntilReal(() => tips.Count >= 2));
        Assert.Equal("网络无连接", tips[0]);
        Assert.Equal("网络无连接", TWindow.Instance._TipsText.text);
        Assert.False(HelloworldOpen());
    }

    [Fact]
    public void ReachabilityBackFromNotReachable_RestartsTheWaitingCheck()
    {
        ServeVersion(2, 0);
        Launch(true);
        // Steps use 0.1 s of game time; after 2.5 s the launcher is still sitting on the store
        // message.
        Assert.True(UnityHost.RunUntilReal(() => descriptions.Contains("请前往应用商店下载最新版本！"), 10, 0.1f));
        UnityHost.RunUntil(() => Time.time > 2.5f, 100, 0.1f);
        // Going not reachable shows the "网络无响应" tip but sends no request. Turning reachable again
        // makes the second request.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.True(UnityHost.RunUntilReal(() => tips.Contains("网络无响应"), 10, 0.1f));
        Assert.Equal(1, server.HitsOf(VersionPath));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(UnityHost.RunUntilReal(() => server.HitsOf(VersionPath) == 2, 10, 0.1f));
    }

    [Fact]
    public void AppConfigSaveConfig_WritesInfoForTheNextLoad()
    {
        Launch(false);
        UnityHost.RunUntilReal(() => AppConfig.Info != null);
        AppConfig.Info.open_error_window = 0;
        AppConfig.SaveConfig();
        // Clearing _info forces LoadConfig to read the saved file.
        SetStatic(typeof(AppConfig), "_info", null);
        AppConfig.LoadConfig(null, null, null);
        Assert.True(UnityHost.RunUntilReal(() => AppConfig.Info != null));
        Assert.Equal(0, AppConfig.Info.open_error_window);
        Assert.Equal(server.Url + "game", AppConfig.Info.server_url);
    }

    [Fact]
    public void SaveBuildVersionConfig_WritesTheBuildInfoForTheNextLoad()
    {
        Launch(false);
        UnityHost.RunUntilReal(() => VersionConfig.buildVersionInfo != null);
        VersionConfig.buildVersionInfo.AddResVersion(new BuildResVersionInfo { name = "p9", md5 = "abc" });
        VersionConfig.SaveBuildVersionConfig();
        SetStatic(typeof(VersionConfig), "_buildVersionInfo", null);
        VersionConfig.LoadBuildConfig(null, null, null);
        Assert.True(UnityHost.RunUntilReal(() => VersionConfig.buildVersionInfo != null));
        Assert.Equal("abc", VersionConfig.buildVersionInfo.resVersionInfos[0].md5);
        // The build_res_version written by Launch survives the save.
        Assert.Equal(1, VersionConfig.buildVersionInfo.build_res_version);
    }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }
}
