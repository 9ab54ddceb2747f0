/*
 * Checks that WindowManager opens, caches and closes windows, and tests the error, tips and
 * version windows, the click and scale animations, and the Log switches. Every engine log message
 * is captured as "Type:condition" in logs, so lifecycle order and error output are checked as
 * text. The handler is added in the constructor and removed in Dispose. Time-based checks step
 * frames of a set length through UnityHost.
 */
using System.Collections.Generic;
using System.Linq;
using Easy.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WindowTests : World
{
    readonly List<string> logs = new List<string>();

    public WindowTests()
    {
        Application.logMessageReceivedThreaded += OnLog;
    }

    /// <summary>
    /// For example, Log.Error("e") arrives as "Error:[Error] e   ".
    /// </summary>
    void OnLog(string condition, string stackTrace, LogType type) { logs.Add(type + ":" + condition); }

    public override void Dispose()
    {
        // Removed before the base cleanup so that later logging does not add to this instance's
        // list.
        Application.logMessageReceivedThreaded -= OnLog;
        base.Dispose();
    }

    [Fact]
    public void OpenWindow_LoadsUnderItsLayer_BindsControls_AndAClickClosesIt()
    {
        // A PopupLayer window is placed under the "PopupWindow" node with a UGUIHolder. Its
        // controls are bound to same-named children.
        var holder = WindowManager.Instance.OpenWindow(WindowName.HelloworldWindow, EWindowLayerType.PopupLayer);
        Assert.IsType<UGUIHolder>(holder);
        Assert.Equal("PopupWindow", holder.transform.parent.name);
        Assert.Same(holder, WindowManager.Instance.GetWindowHolder(WindowName.HelloworldWindow));
        var window = HelloworldWindow.Instance;
        Assert.Same(holder.transform.Find("Btn_Close").GetComponent<Button>(), window._Btn_Close);
        Assert.Same(holder.transform.Find("Btn_Test1").GetComponent<Button>(), window._Btn_Test1);
        Assert.Same(holder.transform.Find("Img_Test").GetComponent<Image>(), window._Img_Test);
        // The lifecycle calls log in the order OnOpen, OnRefresh, OnAddListeners.
        var order = logs.Where(l => l.Contains("HelloworldWindow On")).ToList();
        Assert.Equal(new[] { "OnOpen!", "OnRefresh!", "OnAddListeners!" }, order.Select(l => l.Split(' ').Last()));

        // Advancing one second of game time sets the image's red channel to sin(1).
        UnityHost.Frame(1f);
        Assert.Equal(Mathf.Sin(1f), window._Img_Test.color.r, 3);

        // The close button removes the window from the open list at once; the holder object is
        // gone after the next frame.
        window._Btn_Close.onClick.Invoke();
        Assert.False(WindowManager.Instance.IsOpenWindow(WindowName.HelloworldWindow));
        Assert.Null(WindowManager.Instance.GetWindowHolder(WindowName.HelloworldWindow));
        UnityHost.Frame();
        Assert.True(holder == null);
    }

    [Fact]
    public void CloseWithCache_HidesAndReopensInPlace_AndClosingRefreshesTheOthers()
    {
        var wm = WindowManager.Instance;
        var tips = wm.OpenWindow(WindowName.TWindow, EWindowLayerType.HigherPopupLayer);
        var hello = wm.OpenWindow(WindowName.HelloworldWindow);
        logs.Clear();
        // Closing with cache only deactivates the holder, and the other open window gets
        // OnRefresh.
        wm.CloseWindow(WindowName.TWindow, true);
        Assert.False(tips.gameObject.activeSelf);
        Assert.False(wm.IsOpenWindow(WindowName.TWindow));
        Assert.Contains(logs, l => l.EndsWith("HelloworldWindow OnRefresh!"));

        // Reopening returns the same holder and activates it.
        Assert.Same(tips, wm.OpenWindow(WindowName.TWindow, EWindowLayerType.HigherPopupLayer));
        Assert.True(tips.gameObject.activeSelf);
        Assert.True(wm.IsOpenWindow(WindowName.TWindow));
        // Layers share canvases: Helloworld's default layer shares with NoticeLayer, and
        // HigherPopupLayer shares with LoadingLayer. HUDLayer draws with UICameraNormal and
        // HigherLayer with UICameraHigher.
        Assert.Same(hello.transform.parent.parent.GetComponent<Canvas>(), wm.GetUICanvas(EWindowLayerType.NoticeLayer));
        Assert.Same(tips.transform.parent.parent.GetComponent<Canvas>(), wm.GetUICanvas(EWindowLayerType.LoadingLayer));
        Assert.Equal("UICameraNormal", wm.GetUICamera(EWindowLayerType.HUDLayer).name);
        Assert.Equal("UICameraHigher", wm.GetUICamera(EWindowLayerType.HigherLayer).name);
        wm.SetCanvasScale(1280, 720);
        Assert.Equal(new Vector2(1280, 720), hello.transform.parent.parent.GetComponent<CanvasScaler>().referenceResolution);

        // ClearWindow destroys every holder, including cached ones.
        wm.ClearWindow();
        UnityHost.Frame();
        Assert.True(tips == null && hello == null);
        Assert.False(wm.IsOpenWindow(WindowName.HelloworldWindow));
    }

    [Fact]
    public void UnknownWindow_LogsAndReturnsNull()
    {
        Assert.Null(WindowManager.Instance.OpenWindow("NoSuchWindow"));
        Assert.Contains(logs, l => l.Contains("load ui error! name:NoSuchWindow"));
    }

    [Fact]
    public void ErrorWindow_ShowsLoggedErrors_HidesOnClose_AndIsReopenedAfterDestroy()
    {
        // Adding GameErrorComponent opens the error window with its mask hidden. A logged error
        // then shows the mask, with type, condition and stack trace text.
        new GameObject("Launcher").AddComponent<GameErrorComponent>();
        var window = ErrorWindow.Instance;
        Assert.False(window._Mask.gameObject.activeSelf);
        Debug.LogError("boom");
        Assert.True(window._Mask.gameObject.activeSelf);
        Assert.Contains("LogType:Error", window._ErrorText.text);
        Assert.Contains("condition:\nboom", window._ErrorText.text);
        Assert.Contains("stackTrace:", window._ErrorText.text);
        // The content is placed at minus half its height.
        Assert.Equal(-window._Content.sizeDelta.y / 2, window._Content.anchoredPosition.y);
        window._Btn_Close.onClick.Invoke();
        Assert.False(window._Mask.gameObject.activeSelf);

        var first = WindowManager.Instance.GetWindowHolder(WindowName.ErrorWindow);
        // Once the holder is destroyed the window no longer counts as open. The next
        // MainThreadManager.Update opens a new holder.
        Object.Destroy(first.gameObject);
        UnityHost.Frame();
        Assert.False(WindowManager.Instance.IsOpenWindow(WindowName.ErrorWindow));
        MainThreadManager.Instance.Update();
        var second = WindowManager.Instance.GetWindowHolder(WindowName.ErrorWindow);
        Assert.True(second != null && second != first && second.IsOpen);
    }

    [Fact]
    public void ShowTips_OpensTheTipAndClosesItWhenTimeIsUp_ASecondTipRestartsTheCountdown()
    {
        // Each tip lasts 1 s, and the second tip at 0.6 s restarts the countdown. The window is
        // therefore still open at 1.3 s, past where the first tip would end, and closed by 1.8 s.
        TipsManager.Instance.ShowTips("first", 1);
        Assert.Equal("first", TWindow.Instance._TipsText.text);
        UnityHost.RunUntil(() => Time.time >= 0.6f, 100, 0.1f);
        TipsManager.Instance.ShowTips("second", 1);
        Assert.Equal("second", TWindow.Instance._TipsText.text);
        UnityHost.RunUntil(() => Time.time >= 1.3f, 100, 0.1f);
        Assert.True(WindowManager.Instance.IsOpenWindow(WindowName.TWindow));
        UnityHost.RunUntil(() => Time.time >= 1.8f, 100, 0.1f);
        Assert.False(WindowManager.Instance.IsOpenWindow(WindowName.TWindow));
    }

    [Fact]
    public void VersionWindow_ShowsTheThreeVersionEvents()
    {
        // Each event updates one control: the version text, the description text and the progress
        // slider.
        WindowManager.Instance.OpenWindow(WindowName.VersionWindow, EWindowLayerType.LoadingLayer);
        EventBus.Instance.BroadCastEvent(EventID.OnVersionRefresh, "v1");
        EventBus.Instance.BroadCastEvent(EventID.OnVersionDesRefresh, "checking");
        EventBus.Instance.BroadCastEvent(EventID.OnVersionProgressRefresh, 0.25f);
        Assert.Equal("v1", VersionWindow.Instance._VersionText.text);
        Assert.Equal("checking", VersionWindow.Instance._DesText.text);
        Assert.Equal(0.25f, VersionWindow.Instance._ProgressSlider.value);
    }

    [Fact]
    public void FadeClick_SqueezesAndRestoresTheScale_ThenRunsItsAction()
    {
        var t = new GameObject("button").transform;
        bool done = false;
        // After 0.05 s the scale is squeezed to 0.9508. The action runs on the frame after 0.2 s,
        // with the scale back at 1.
        FWindowAnimation.FadeClick(t, () => done = true);
        UnityHost.Frame(0.05f);
        Assert.Equal(0.9508f, t.localScale.x, 3);
        UnityHost.RunUntil(() => Time.time >= 0.19f, 100, 0.05f);
        Assert.False(done);
        UnityHost.Frame(0.05f);
        Assert.True(done);
        Assert.Equal(Vector3.one, t.localScale);
        // easeOutBack ends exactly at the end value and overshoots it at the halfway point.
        Assert.Equal(1f, TweenHelper.easeOutBack(0f, 1f, 1f), 4);
        Assert.True(TweenHelper.easeOutBack(0f, 1f, 0.5f) > 1f);
    }

    [Fact]
    public void UIAutoScale_CoversTheRootCanvas_NeverShrinks_AndRetriesOnTheDefaultSize()
    {
        var canvasRect = new GameObject("Canvas").AddComponent<RectTransform>();
        var canvas = canvasRect.gameObject.AddComponent<Canvas>();
        var panel = Panel(canvas.transform, 1600, 960);
        var large = Panel(canvas.transform, 2000, 1200);
        // At the canvas's default size the panel keeps scale 1. After resizing to 1920x1080 the
        // larger ratio is used, max(1920/1600, 1080/960) = 1.2, so the panel covers the canvas.
        // The 2000x1200 panel would need 0.96 and is kept at 1.
        UnityHost.Frame();
        Assert.Equal(1f, panel.localScale.x, 3);
        canvasRect.sizeDelta = new Vector2(1920, 1080);
        UnityHost.Frame();
        Assert.Equal(1.2f, panel.localScale.x, 3);
        Assert.Equal(1f, large.localScale.x, 3);
        // bForUpdateTest reads false once the rescale has been applied.
        Assert.False(panel.GetComponent<UIAutoScaleComponent>().bForUpdateTest);
    }

    static RectTransform Panel(Transform parent, float w, float h)
    {
        var go = new GameObject("Panel");
        // The RectTransform is sized before UIAutoScaleComponent is added, so the component sees
        // the panel's size.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        go.transform.SetParent(parent);
        go.AddComponent<UIAutoScaleComponent>();
        return (RectTransform)go.transform;
    }

    [Fact]
    public void LogFlags_SilenceEachLevel_IsLogAllSwitchesTheEngineLogger_AndReporterSurvivesSceneLoads()
    {
        // With warning and info off, only Error and Print reach the engine log. Error adds
        // "[Error]" and trailing spaces, and Print wraps the text in a colour tag.
        Log.IsLogWarning = false;
        Log.IsLogInfo = false;
        Log.Warning("w");
        Log.Info("i");
        Log.Error("e");
        Log.Print("p");
        Assert.Equal(new[] { "Error:[Error] e   ", "Log:<color=#00FFFF>[Print] p   </color>" }, logs);
        // The reporter object outlives a scene load that destroys the other scene objects.
        Log.OpenReporter();
        var other = new GameObject("SceneObject");
        SceneManager.LoadScene("Next");
        UnityHost.Frame();
        Assert.True(other == null);
        Assert.NotNull(GameObject.Find("Reporter(Clone)"));
        // With IsLogAll false, even errors no longer reach the engine log.
        Log.IsLogAll = false;
        Log.Error("hidden");
        Assert.Equal(2, logs.Count);
    }
}
