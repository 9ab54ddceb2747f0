/*
 * Declares what a platform SDK bridge provides: setup with a user id, showing, hiding and checking
 * ads, screen and device queries, vibration, sharing, exiting, payment and its reset, event
 * reporting, and WeChat login and app jumps. The interface holds no state and sets no order of
 * calls; those are left to each implementation.
 */
namespace MimeZa
{
    /// <summary>
    /// 平台SDK接口
    /// </summary>
    public interface ISDK
    {
        void Init(string userId);
        void ShowAds(string name, string type);
        void HideAds(string name);
        bool CanShowAds(string name);
        int GetAdsConfig();
        bool HasNotchInScreen();
        void Vibrate(int time);
        string GetMetaValue(string name);
        void ShareImage(string image);
        void ShareContext(string title, string context, string url, string icon);
        bool ExitGame();
        /// <summary>
        /// Every payment argument, including the price, is passed as a string.
        /// </summary>
        void Pay(string userId, string productID, string goods, string price, string order);
        void ResetPay(string order);
        void GetUserId();
        bool IsShowNorneNex();
        string GetNorneNexInfo();
        void GoAdsGame(string id);
        void NorneNexShowReport(string id);
        string GetUserMAC();
        void UmengEvent(string evt);
        bool CanShowWechatAds();
        void GoWechatApp(string appid, string username);
        string GetVersionName();
        string GetDeviceID();
        void WeChatLogin();
        void showAdsWithScene(string sceneName, int x, int y, int width, int height);
    }
}
