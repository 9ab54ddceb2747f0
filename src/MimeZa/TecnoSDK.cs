/*
 * Another Android bridge to the same Java class, with its own method names. Ads, the notch query,
 * vibration, meta-data, exit, event tracking, version name, login and device id go through JNI.
 * Payment, sharing, user id, video ads and WeChat jumps are empty, and their queries return fixed
 * values. Like the other bridges, it reads the current Unity activity once in the static
 * constructor and passes it to the Java calls that need a context.
 */
using UnityEngine;

namespace MimeZa
{
    public class TecnoSDK : ISDK
    {
        public static AndroidJavaObject sJavaObject;

        public static AndroidJavaClass sJavaClass;

        private AndroidJavaClass mMimeZaClass;

        static TecnoSDK()
        {
            sJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            sJavaObject = sJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        public TecnoSDK()
        {
            mMimeZaClass = new AndroidJavaClass("com.alnodex.MimeZa");
        }

        public void Init(string userId)
        {
            // Only logs; nothing is sent to Java.
            Debug.Log("init Tceno sdk");
        }

        public bool CanShowAds(string name)
        {
            return mMimeZaClass.CallStatic<bool>("isAdsReady", name);
        }

        public int GetAdsConfig()
        {
            return mMimeZaClass.CallStatic<int>("getAdsServerConfig");
        }

        public bool HasNotchInScreen()
        {
            return mMimeZaClass.CallStatic<bool>("hasNotchInScreen");
        }

        public void HideAds(string name)
        {
            mMimeZaClass.CallStatic("hideWithScene", name);
        }

        public void ShowAds(string name, string type)
        {
            // The type argument is not forwarded, so Java gets only the scene name.
            mMimeZaClass.CallStatic("showAdsWithScene", name);
        }

        public void Vibrate(int time)
        {
            // The Java method receives the duration as text, so 30 becomes "30".
            mMimeZaClass.CallStatic("vibrate", time.ToString());
        }

        public string GetMetaValue(string name)
        {
            return mMimeZaClass.CallStatic<string>("getMetaData", sJavaObject, name);
        }

        public void ShareImage(string image)
        {
        }

        public void ShareContext(string title, string context, string url, string icon)
        {
        }

        public bool ExitGame()
        {
            // Returns the bool that the Java exit method gives for the current activity.
            return mMimeZaClass.CallStatic<bool>("exit", sJavaObject);
        }

        public void Pay(string userId, string productID, string goods, string price, string order)
        {
        }

        public void ResetPay(string order)
        {
        }

        public void GetUserId()
        {
        }

        public bool IsShowNorneNex()
        {
            return false;
        }

        public void GoAdsGame(string id)
        {

        }

        public string GetNorneNexInfo()
        {
            // An empty JSON object "{}", so no video-ad entries are available.
            return "{}";
        }

        public void NorneNexShowReport(string id)
        {

        }

        public string GetUserMAC()
        {
            // A fixed text, not read from the device.
            return "Tceno test mac";
        }

        public void UmengEvent(string evt)
        {
            // The event name goes first, with an empty string as the second argument.
            mMimeZaClass.CallStatic("appflyerTrackEvent", evt, string.Empty);
        }

        public bool CanShowWechatAds()
        {
            return false;
        }

        public void GoWechatApp(string appid, string username)
        {

        }

        public string GetVersionName()
        {
            return mMimeZaClass.CallStatic<string>("getVersionName", sJavaObject);
        }


        public void WeChatLogin()
        {
            mMimeZaClass.CallStatic("wxLogin", sJavaObject);
        }

        public string GetDeviceID()
        {
            return mMimeZaClass.CallStatic<string>("getDeviceId", sJavaObject); ;
        }

        public void showAdsWithScene(string sceneName, int x, int y, int width, int height)
        {
            mMimeZaClass.CallStatic("showAdsWithScene", sceneName, x, y, width, height);
        }
    }
}
