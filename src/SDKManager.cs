/*
 * Acts as the game's single entry point to the platform. Construction restores the saved user id,
 * switches off Unity logging, creates the Android bridge and the reply handler, and turns on crash
 * reporting. Ad, share, payment, WeChat and video-ad calls go straight to that bridge, while the
 * event methods send analytics through Umeng. The user id is kept in memory and in PlayerPrefs and
 * is attached to every purchase.
 */
using UnityEngine;

public class SDKManager : Singleton<SDKManager>
{

    private ISDK sdk;

    private string userid;

    /// <summary>
    /// Always true, so the analytics and crash-reporting branches always run.
    /// </summary>
    private readonly bool SdkEnabled = true;

    public SDKManager()
    {
        userid = PlayerPrefs.GetString("SDK.UserId", null);
        // From here on, Debug.Log output is dropped, including the logs in this class and in the
        // bridges.
        Debug.unityLogger.logEnabled = false;

        // Every platform call below goes through this one bridge object.
        sdk = new AndroidSDK();
        // The receiver of the platform's replies (the GameObject "SDKHandler").
        SDKHandler.CreateInstance();

        if (SdkEnabled)
        {
            BuglyAgent.EnableExceptionHandler();
        }
    }

    public void ShowAdsScene(string name)
    {
        sdk.ShowAdsScene(name);
    }

    public void ShowAdsWithScene(string name, int x, int y, int width, int height)
    {
        sdk.showAdsWithScene(name, x, y, width, height);
    }

    public int GetAdsConfig()
    {
        return sdk.GetAdsConfig();
    }

    public bool IsShowAds(string name)
    {
        return sdk.IsShowAds(name);
    }

    public void hideWithScene(string name)
    {
        sdk.hideWithScene(name);
    }

    public bool hasNotchInScreen()
    {
        return sdk.hasNotchInScreen();
    }

    public void JumpGameRecommend()
    {
        sdk.JumpGameRecommend();
    }

    public void EventID(int id)
    {
        if (!SdkEnabled)
            return;

        // The number is sent as text, so 12 becomes event "12".
        Umeng.Analytics.Event(id.ToString());
    }

    public void Event(string evt)
    {
        if (!SdkEnabled)
            return;

        Umeng.Analytics.Event(evt);
    }

    public void EventResult(string Level, string Rank)
    {
        if (!SdkEnabled)
            return;

        // Level "3" with Rank "A" sends event "Level_3" with "A" as the second argument.
        Umeng.Analytics.Event("Level_" + Level, Rank);
    }

    public void RankResult(string Rank)
    {
        if (!SdkEnabled)
            return;
        // Rank "A" sends event "rank_A".
        Umeng.Analytics.Event("rank_" + Rank);
    }

    public void Vibrate(int ms)
    {
        sdk.vibrate(ms);
    }

    public void Pay(string productID, string goods, string price, string order)
    {
        Debug.Log(" Unity === Pay =====" + productID + "goods = " + goods + " price=" + price);
        // userid is null until a value has been saved earlier or set through UserId.
        sdk.pay(userid, productID, goods, price, order);
    }

    public void ResetPay(string order)
    {
        sdk.resetPay(order);
    }

    public string GetChannelName()
    {
        // Read from the platform meta-data key ALNODEX_CHANNEL.
        return sdk.GetMetaValue("ALNODEX_CHANNEL");
    }


    public void ShareImage(string image)
    {
        sdk.ShareImge(image);
    }

    public void ShareContext(string title, string context, string url, string icon = "app_icon")
    {
        sdk.ShareContext(title, context, url, icon);
    }

    public void ShareChannel(string title, string context, string url = "", string icon = "app_icon", string image = "share_picture")
    {
        // The image moves to the first argument to match the bridge's order. With the defaults,
        // url is empty, icon is "app_icon" and image is "share_picture".
        sdk.ShareChannel(image, title, context, url, icon);
    }

    public void GetUserId()
    {
        sdk.GetUserId();
    }

    public string UserId
    {
        set
        {
            userid = value;
            // Saved so that the next construction restores it.
            PlayerPrefs.SetString("SDK.UserId", value);
        }
        get
        {
            return userid;
        }
    }

    public bool HasUserId
    {
        get
        {
            // False for both null and empty.
            return !string.IsNullOrEmpty(userid);
        }
    }

    public bool CanShowWechatAds()
    {
        return sdk.CanShowWechatAds();
    }

    public void GoWechatApp(string appid, string username)
    {
        sdk.GoWechatApp(appid, username);
    }

    public bool IsShowNorneNex()
    {
        bool bl = sdk.IsShowNorneNex();
        // Appears only if Unity logging is switched back on, since the constructor disables it.
        Debug.Log("IsShowNorneNex " + bl);
        return bl;
    }

    public void GoAdsGame(string url)
    {
        sdk.GoAdsGame(url);
    }

    public string GetNorneNexInfo()
    {
        string json = sdk.GetNorneNexInfo();
        Debug.Log("Get NorneNex Info " + json);
        return json;
    }

    public void NorneNexShowReport(string id)
    {
        sdk.NorneNexShowReport(id);
    }

    public string GetDeviceID()
    {
        return sdk.GetDeviceID();
    }

    public void WeChatLogin()
    {
        sdk.WeChatLogin();
    }
}
