/*
 * Connects the game's platform calls to Android through JNI: each instance method sends its
 * arguments as they are to a Java static method and returns that method's result. The static
 * constructor reads the current Unity activity once. Calls that need an Android context
 * (meta-data, sharing, game recommendation, login, device id) pass that shared activity as their
 * first Java argument.
 */
using UnityEngine;

/// <summary>
/// Forwards each call to static methods of the Java class com.alnodex.MimeZa. Method names and
/// argument lists must match the Java side.
/// </summary>
public class AndroidSDK : ISDK
{
    /// <summary>
    /// The current activity, read once in the static constructor and shared by every instance.
    /// </summary>
    public static AndroidJavaObject sJavaObject;

    public static AndroidJavaClass sJavaClass;

    private AndroidJavaClass mMimeZaClass;

    static AndroidSDK()
    {
        // Runs once, before the type is first used, so all instances share one activity reference.
        sJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        sJavaObject = sJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public AndroidSDK()
    {
        // Each instance holds its own handle to the Java class, and the class name must match the
        // Java package exactly.
        mMimeZaClass = new AndroidJavaClass("com.alnodex.MimeZa");
    }

    public void ShowAdsScene(string name)
    {
        // This has the same Java name as showAdsWithScene below. JNI picks the Java overload from
        // the argument count and types, which here is a single string.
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
        // The Java method takes the duration as a string, so 30 is sent as "30".
        mMimeZaClass.CallStatic("vibrate", time.ToString());
    }

    public void pay(string userId, string productID, string goods, string price, string order)
    {
        mMimeZaClass.CallStatic("pay", userId, productID, goods, price, order);
    }

    public void resetPay(string order)
    {
        mMimeZaClass.CallStatic("resetPay", order);
    }

    public string GetMetaValue(string name)
    {
        // The activity goes first so the Java side has a context to read the application's
        // meta-data for the given key.
        return mMimeZaClass.CallStatic<string>("getMetaData", sJavaObject, name);
    }


    public void ShareImge(string image)
    {
        // ShareImge, ShareContext and ShareChannel call the same Java name with 2, 5 and 6
        // arguments. Each one needs a Java overload with exactly that signature.
        mMimeZaClass.CallStatic("shareActionBoard", sJavaObject, image);
    }

    public void ShareContext(string title, string context, string url, string icon)
    {
        mMimeZaClass.CallStatic("shareActionBoard", sJavaObject, title, context, url, icon);
    }
    public void ShareChannel(string image, string title, string context, string url, string icon)
    {
        mMimeZaClass.CallStatic("shareActionBoard", sJavaObject, image, title, context, url, icon);
    }

    /// <summary>
    /// The id comes back as a message to SDKHandler.UserIdCallback.
    /// </summary>
    public void GetUserId()
    {
        mMimeZaClass.CallStatic("getUserId");
    }


    public bool CanShowWechatAds()
    {
        return mMimeZaClass.CallStatic<bool>("isShowWXApplet");
    }

    public void GoWechatApp(string appid, string username)
    {
        mMimeZaClass.CallStatic("jumpwxApplet", appid, username);
    }

    public bool IsShowNorneNex()
    {
        return mMimeZaClass.CallStatic<bool>("isShowPushVideo");
    }

    public void GoAdsGame(string id)
    {
        // The Java method returns a bool, and this method discards it.
        mMimeZaClass.CallStatic<bool>("click", id);
    }

    public void JumpGameRecommend()
    {
        Debug.LogError("JumpGameRecommend ==== ");
        // Logged at error level, so it shows even where plain logs are filtered out.
        mMimeZaClass.CallStatic("jumpGameRecommend", sJavaObject);
    }

    public string GetNorneNexInfo()
    {
        return mMimeZaClass.CallStatic<string>("getPushVideoADConfig");
    }

    public void NorneNexShowReport(string id)
    {
        mMimeZaClass.CallStatic("showVideoSuccessReport", id);
    }


    public void WeChatLogin()
    {
        mMimeZaClass.CallStatic("wxLogin", sJavaObject);
    }

    public string GetDeviceID()
    {
        return mMimeZaClass.CallStatic<string>("getDeviceId", sJavaObject); ;
    }
}
