/*
 * Connects this build to the same Java class as the Android bridge. Ads, the notch query,
 * vibration and purchase go through JNI with identical Java names and arguments. Restoring
 * purchases, sharing, user id and WeChat actions do nothing, and meta-data comes back empty.
 * WeChat and video ads report as unavailable, and the device id is a fixed string. The static
 * constructor reads the current Unity activity once for all instances.
 */
using UnityEngine;

public class GoogleSDK : ISDK
{
    public static AndroidJavaObject sJavaObject;

    public static AndroidJavaClass sJavaClass;

    private AndroidJavaClass mMimeZaClass;

    static GoogleSDK()
    {
        sJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Read once and shared by every instance.
        sJavaObject = sJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public GoogleSDK()
    {
        mMimeZaClass = new AndroidJavaClass("com.alnodex.MimeZa");
    }

    public void ShowAdsScene(string name)
    {
        // This uses the same Java name as showAdsWithScene, and the one-string argument list
        // selects that Java overload.
        mMimeZaClass.CallStatic("showAdsWithScene", name);
    }

    public void showAdsWithScene(string sceneName, int x, int y, int width, int height)
    {
        mMimeZaClass.CallStatic("showAdsWithScene", sceneName, x, y, width, height);
    }

    public int GetAdsConfig()
    {
        return mMimeZaClass.CallStatic<int>("getAdsServerConfig");
    }

    public bool IsShowAds(string name)
    {
        return mMimeZaClass.CallStatic<bool>("isAdsReady", name);
    }

    public void hideWithScene(string name)
    {
        mMimeZaClass.CallStatic("hideWithScene", name);
    }

    public bool hasNotchInScreen()
    {
        Debug.Log("android has not in screen");
        return mMimeZaClass.CallStatic<bool>("hasNotchInScreen");
    }

    public void vibrate(int time)
    {
        Debug.Log("vibrate " + time);
        // The Java method receives the duration as text, so 30 becomes "30".
        mMimeZaClass.CallStatic("vibrate", time.ToString());
    }

    public void pay(string userId, string productID, string goods, string price, string order)
    {
        mMimeZaClass.CallStatic("pay", userId, productID, goods, price, order);
    }

    public void resetPay(string order)
    {
    }

    public string GetMetaValue(string name)
    {
        // Every key, the channel key included, gives an empty string.
        return string.Empty;
    }


    public void ShareImge(string image)
    {
        
    }

    public void ShareContext(string title, string context, string url, string icon)
    {
        
    }
    public void ShareChannel(string image, string title, string context, string url, string icon)
    {
        
    }

    public void GetUserId()
    {
        
    }


    public bool CanShowWechatAds()
    {
        return false;
    }

    public void GoWechatApp(string appid, string username)
    {

    }

    public bool IsShowNorneNex()
    {
        // Always false, so no video ad is offered on this path.
        return false;
    }

    public void GoAdsGame(string id)
    {
        Debug.Log("go game " + id);
    }

    public void NorneNexShowReport(string id)
    {
        Debug.Log("report show ads " + id);
    }

    public string GetNorneNexInfo()
    {
        // The video-ad list comes back as an empty JSON array "[]".
        return "[]";
    }

    public void JumpGameRecommend()
    {
        Debug.Log("JumpGameRecommend ==== ");
    }


    public void WeChatLogin()
    {
        Log.Error("微信绑定！！！！！！！");
    }

    public string GetDeviceID()
    {
        return "pc-xxxxxx";
    }
}
