/*
 * Drives the SDK wrappers and checks each bridge call they make. Calls go into
 * AndroidJavaObject.Calls, and Calls() turns them into "method(args)" text for comparison. Device
 * replies are sent as messages to the GameObject named "SDKHandler", which passes them on to the
 * PayManager, ShareManager, SDKManager and ads callbacks. Analytics events are read back from
 * Umeng.Analytics.Events. The Wechat test serves icons from a loopback HTTP server and uses app
 * pause and resume to trigger reward payment.
 */
using System.Collections.Generic;
using System.Linq;
using MimeZa;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class SdkTests : World
{
    /// <summary>
    /// Java-side class name prefix. Calls() keeps only the calls whose key starts with it and
    /// strips it off.
    /// </summary>
    const string Java = "com.alnodex.MimeZa.";

    /// <summary>
    /// Renders the recorded bridge calls in order as "method(arg,...)", with any AndroidJavaObject
    /// argument shown as "activity". For example, the key prefix+"pay" with args u1,p1,gold,6,o1
    /// becomes "pay(u1,p1,gold,6,o1)".
    /// </summary>
    static string[] Calls()
    {
        return AndroidJavaObject.Calls.Where(c => c.Key.StartsWith(Java))
            .Select(c => c.Key.Substring(Java.Length) + "(" + string.Join(",", c.Value.Select(a => a is AndroidJavaObject ? "activity" : a)) + ")").ToArray();
    }

    [Fact]
    public void SDKManager_ForwardsEachCallToTheJavaClass_AndReportsAnalytics()
    {
        // Reading SDKManager.Instance enables one crash handler, so the count is taken first and
        // the check is relative to it.
        int crashHandlers = BuglyAgent.EnableCount;
        var sdk = SDKManager.Instance;
        Assert.Equal(crashHandlers + 1, BuglyAgent.EnableCount);
        // The UserId set here becomes the first Pay argument, giving "pay(u1,p1,gold,6,o1)".
        sdk.UserId = "u1";
        sdk.ShowAdsScene("home");
        sdk.ShowAdsWithScene("banner", 1, 2, 3, 4);
        sdk.IsShowAds("home");
        sdk.hideWithScene("home");
        sdk.hasNotchInScreen();
        sdk.Vibrate(100);
        sdk.Pay("p1", "gold", "6", "o1");
        sdk.ShareImage("img");
        sdk.ShareContext("t", "c", "url");
        sdk.ShareChannel("t", "c");
        sdk.GoWechatApp("app", "user");
        sdk.IsShowNorneNex();
        sdk.GoAdsGame("game");
        sdk.NorneNexShowReport("game");
        sdk.GetDeviceID();
        sdk.GetChannelName();
        // ShareContext and ShareChannel both append "app_icon", and ShareChannel also passes
        // "share_picture" and an empty slot. IsShowAds maps to isAdsReady and IsShowNorneNex maps
        // to isShowPushVideo.
        Assert.Equal(new[]
        {
            "showAdsWithScene(home)", "showAdsWithScene(banner,1,2,3,4)", "isAdsReady(home)", "hideWithScene(home)",
            "hasNotchInScreen()", "vibrate(100)", "pay(u1,p1,gold,6,o1)", "shareActionBoard(activity,img)",
            "shareActionBoard(activity,t,c,url,app_icon)", "shareActionBoard(activity,share_picture,t,c,,app_icon)",
            "jumpwxApplet(app,user)", "isShowPushVideo()", "click(game)", "showVideoSuccessReport(game)",
            "getDeviceId(activity)", "getMetaData(activity,ALNODEX_CHANNEL)",
        }, Calls());
        // The channel key reaches the bridge as a string object.
        Assert.IsType<string>(AndroidJavaObject.Calls.Last().Value[1]);

        sdk.Event("start");
        sdk.EventResult("3", "A");
        sdk.RankResult("S");
        // Event passes its name unchanged, EventResult("3","A") is sent as "Level_3:A" and
        // RankResult("S") as "rank_S".
        Assert.Equal(new[] { "start", "Level_3:A", "rank_S" }, Umeng.Analytics.Events);

        // The user id outlives the destroyed instance. The new instance enables another crash
        // handler, hence the count of +2.
        SDKManager.DestroyInstance();
        Assert.Equal("u1", SDKManager.Instance.UserId);
        Assert.True(SDKManager.Instance.HasUserId);
        Assert.Equal(crashHandlers + 2, BuglyAgent.EnableCount);
    }

    [Fact]
    public void OtherSdks_EditorAdsCallBackThroughSDKHandler_GoogleAndTecnoUseTheBridge()
    {
        var ads = new List<string>();
        SDKHandler.AdsResultCallback = (scene, type) => ads.Add(scene + ":" + type);
        // EditorSDK answers ads calls at once through SDKHandler.AdsResultCallback with type
        // "inters", whatever scene or rect is passed.
        var editor = new EditorSDK();
        editor.ShowAdsScene("home");
        editor.showAdsWithScene("level", 0, 0, 1, 1);
        Assert.Equal(new[] { "home:inters", "level:inters" }, ads);
        // Creating the editor SDK brings up SDKHandler under exactly this name, which is the name
        // Reply sends messages to.
        Assert.Equal("SDKHandler", SDKHandler.Instance.gameObject.name);
        Assert.Equal("平衡球", JsonUtility.FromJson<NorneNexList>(editor.GetNorneNexInfo()).data[0].game_name);
        // Cleared so the static callback does not carry into later tests.
        SDKHandler.AdsResultCallback = null;

        var google = new GoogleSDK();
        google.vibrate(5);
        google.pay("u", "p", "g", "1", "o");
        var tecno = new TecnoSDK();
        tecno.UmengEvent("evt");
        tecno.Vibrate(7);
        // Answers supplies the bridge's return value for the keyed method, so here exit reports
        // true.
        AndroidJavaObject.Answers[Java + "exit"] = true;
        Assert.True(tecno.ExitGame());
        // GoogleSDK.GetMetaValue returns an empty string and, as the expected list shows, makes no
        // bridge call.
        Assert.Equal(string.Empty, google.GetMetaValue("x"));
        // TecnoSDK sends UmengEvent as appflyerTrackEvent with an empty second argument.
        Assert.Equal(new[] { "vibrate(5)", "pay(u,p,g,1,o)", "appflyerTrackEvent(evt,)", "vibrate(7)", "exit(activity)" }, Calls());
    }

    /// <summary>
    /// Simulates a device reply by sending the named method and JSON payload to the GameObject
    /// called "SDKHandler".
    /// </summary>
    static void Reply(string method, string message)
    {
        UnityHost.SendMessage("SDKHandler", method, message);
    }

    [Fact]
    public void PayShareAndAds_HandOnToSDKManager_AndTheDeviceRepliesReachTheGame()
    {
        var results = new List<string>();
        SDKHandler.AdsResultCallback = (scene, type) => results.Add("ads " + scene + " " + type);
        // No user id is set yet, so the bridge gets an empty first argument.
        PayManager.Instance.Pay("p1", "gold", "6", (ok, state) => results.Add("pay " + ok + " " + state), "o1");
        Assert.Equal(new[] { "pay(,p1,gold,6,o1)" }, Calls());
        // Ten frames without a reply show that nothing is reported before the device answers.
        UnityHost.RunUntil(() => false, 10);
        Assert.Empty(results);
        Reply("AdsCallback", "{\"senceName\":\"home\",\"adsType\":\"reward\"}");
        // A reply for another product is ignored. All three p1 replies reach the same callback:
        // the success as state 1, failResult "3" as 3, and the unparsable "x" as 0.
        Reply("PayCallback", "{\"productId\":\"other\",\"result\":true}");
        Reply("PayCallback", "{\"productId\":\"p1\",\"result\":true}");
        Reply("PayCallback", "{\"productId\":\"p1\",\"result\":false,\"failResult\":\"3\"}");
        Reply("PayCallback", "{\"productId\":\"p1\",\"result\":false,\"failResult\":\"x\"}");
        // Restore ids arrive comma separated, so "a,b" becomes a|b. A failed restore gives null
        // ids.
        PayManager.Instance.ResetPay((ok, ids) => results.Add("restore " + ok + " " + (ids == null ? "null" : string.Join("|", ids))), "o2");
        Reply("RestoreCallback", "{\"productIds\":\"a,b\",\"result\":true}");
        Reply("RestoreCallback", "{\"productIds\":\"\",\"result\":false}");
        ShareManager.Instance.ShareImage("img", ok => results.Add("share " + ok));
        Reply("ShareCallback", "{\"result\":true}");
        Reply("ShareCallback", "{\"result\":false}");
        Assert.Equal(new[] { "ads home reward", "pay True 1", "pay False 3", "pay False 0", "restore True a|b", "restore False null", "share True", "share False" }, results);
        SDKHandler.AdsResultCallback = null;

        // GetUserId only asks the bridge; UserId changes once the UserIdCallback reply arrives.
        SDKManager.Instance.GetUserId();
        Reply("UserIdCallback", "u9");
        Assert.Equal("u9", SDKManager.Instance.UserId);
        SDKManager.Instance.EventID(42);
        Assert.Equal(new[] { "42" }, Umeng.Analytics.Events);
        // Skip(1) drops the pay call that was checked earlier.
        Assert.Equal(new[] { "resetPay(o2)", "shareActionBoard(activity,img)", "getUserId()" }, Calls().Skip(1));
    }

    [Fact]
    public void WechatAds_OffersEachDownloadedProgramOnceADay_AndPaysTheRewardOnTheNextResume()
    {
        using (var http = new LoopbackHttp())
        {
            // One 7x5 PNG is served for two icons; the third icon path is not served.
            var png = LoopbackHttp.Png(7, 5);
            http.Files["/a1.png"] = png;
            http.Files["/a2.png"] = png;
            // The bridge answers true to isShowWXApplet.
            AndroidJavaObject.Answers[Java + "isShowWXApplet"] = true;
            var data = new WechatInitData { data = new List<WechatDataList>
            {
                new WechatDataList { app_id = "a1", icon = http.Url + "a1.png", user_name = "user1" },
                new WechatDataList { app_id = "a2", icon = http.Url + "a2.png", user_name = "user2" },
                new WechatDataList { app_id = "a3", icon = http.Url + "missing.png", user_name = "user3" },
            } };
            var ads = WechatAdsManager.Instance;
            ads.SetInitData(data);
            // Waits until all three icon requests are made, then another 0.3 s so the downloads
            // can finish.
            Assert.True(UnityHost.RunUntilReal(() => http.Requests.Count == 3, 5));
            UnityHost.RunUntilReal(() => false, 0.3);
            int rewards = 0;
            var offered = new List<string>();
            // Only two icons load, so the third pass gets no texture and breaks out.
            for (int i = 0; i < 3; i++)
            {
                var texture = ads.GetAdsTexture();
                if (texture == null) break;
                Assert.Equal(7, texture.width);
                // The reward is held while the app is paused and paid on the first resume. The
                // second resume pays nothing more, so each pass raises the count by exactly one.
                ads.GoWechatApp(() => rewards++);
                offered.Add(Calls().Last());
                UnityHost.Pause(true);
                Assert.Equal(i, rewards);
                UnityHost.Pause(false);
                UnityHost.Pause(false);
                Assert.Equal(i + 1, rewards);
            }
            // Compared sorted, so only which programs were offered is checked, not their order.
            Assert.Equal(new[] { "jumpwxApplet(a1,user1)", "jumpwxApplet(a2,user2)" }, offered.OrderBy(o => o));

            // A fresh manager given the same data offers no texture, because both programs were
            // already offered earlier in this test.
            WechatAdsManager.DestroyInstance();
            UnityHost.Frame();
            WechatAdsManager.Instance.SetInitData(data);
            UnityHost.RunUntilReal(() => false, 0.5);
            Assert.Null(WechatAdsManager.Instance.GetAdsTexture());
        }
    }

    [Fact]
    public void NorneNexUI_PlaysThePreparedVideo_AndAClickGoesToTheGame()
    {
        // The fields are set while the object is inactive, so they are in place when the component
        // wakes. After activation the ads panel is hidden and the play text reads "Play".
        var go = new GameObject("NorneNex");
        go.SetActive(false);
        var ui = go.AddComponent<NorneNexUI>();
        ui.videoPlayer = go.AddComponent<VideoPlayer>();
        ui.AdsObj = new GameObject("Ads");
        ui.rawImage = go.AddComponent<RawImage>();
        ui.NameText = go.AddComponent<Text>();
        ui.PlayText = new GameObject("Play").AddComponent<Text>();
        go.SetActive(true);
        Assert.False(ui.AdsObj.activeSelf);
        Assert.Equal("Play", ui.PlayText.text);

        // Show marks the UI as playing and sets the name at once. The ads panel appears only a
        // frame later, when the video player is playing and the raw image shows its 640-wide
        // target texture.
        ui.Show("http://127.0.0.1/video.mp4", "Ball", "game1");
        Assert.True(ui.IsPlaying);
        Assert.Equal("Ball", ui.NameText.text);
        Assert.False(ui.AdsObj.activeSelf);
        UnityHost.Frame();
        Assert.True(ui.videoPlayer.isPlaying && ui.AdsObj.activeSelf && ui.rawImage.enabled);
        Assert.Same(ui.videoPlayer.targetTexture, ui.rawImage.texture);
        Assert.Equal(640, ui.rawImage.texture.width);

        // A click hides the whole object, reports "NorneNexClick_" plus the game id, and sends
        // click(game1).
        ui.GoGameBtnClick();
        Assert.False(go.activeSelf);
        Assert.Equal(new[] { "NorneNexClick_game1" }, Umeng.Analytics.Events);
        Assert.Equal("click(game1)", Calls().Last());
    }
}
