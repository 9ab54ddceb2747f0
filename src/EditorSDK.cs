/*
 * Lets the game run in the editor without a device. Queries return fixed values: ads ready, a
 * notch present, ad config 1, a fixed meta value and a fixed device id. Most actions only log or
 * do nothing. Ad requests answer at once by calling SDKHandler.Instance.AdsCallback with an
 * interstitial result, so code that waits on that callback keeps working. GetNorneNexInfo builds
 * its reply from two fixed entries so the video-ad flow has data to show.
 */
using System.Collections.Generic;
using MimeZa;
using UnityEngine;

public class EditorSDK : ISDK
{
    public int GetAdsConfig()
    {
        return 1;
    }

    public bool hasNotchInScreen()
    {
        return true;
    }

    public void hideWithScene(string name)
    {
        Debug.Log("hide ads " + name);
    }

    public bool IsShowAds(string name)
    {
        // Every scene name reports an ad as ready.
        return true;
    }

    public void ShowAdsScene(string name)
    {
        Debug.Log("show ads " + name);

        // The reply is built by joining strings. For name "win" it is
        // {"senceName":"win","adsType":"inters"}, with the key spelled senceName.
        SDKHandler.Instance.AdsCallback("{\"senceName\":\"" + name + "\",\"adsType\":\"inters\"}");
    }

    public void showAdsWithScene(string sceneName, int x, int y, int width, int height)
    {
        Debug.Log("show ads " + sceneName);

        // The position and size are ignored, and the reply has the same shape as in ShowAdsScene.
        SDKHandler.Instance.AdsCallback("{\"senceName\":\"" + sceneName + "\",\"adsType\":\"inters\"}");
    }

    public void vibrate(int time)
    {
        
    }

    public void pay(string userId, string productID, string goods, string price, string order)
    {
        Debug.Log(string.Format("pay productID:{0} -- goods:{1}", productID, goods));
    }

    public void resetPay(string order)
    {
        Debug.Log(string.Format("resetPay order:{0}", order));
    }

    public string GetMetaValue(string name)
    {
        // Every key gets the same value.
        return "alnodex";
    }

    public void ShareImge(string image)
    {
        Debug.Log("分享：" + image);
    }

    public void ShareContext(string title, string context, string url, string icon)
    {
        Debug.Log("分享：" + title + "," + context);
    }

    public void ShareChannel(string image, string title, string context, string url, string icon)
    {
        
    }

    public string GetChannelName()
    {
        return "alnodex";
    }

    public void GetUserId()
    {
        
    }

    public bool CanShowWechatAds()
    {
        return true;
    }

    public void GoWechatApp(string appid, string username)
    {
        
    }

    public bool IsShowNorneNex()
    {
        return true;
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
        NorneNexList list = new NorneNexList();
        list.data = new List<NorneNexItem>();
        list.data.Add(new NorneNexItem() { game_name = "平衡球", video_url = "http://localhost/HEFramework/Game1.mp4", id = "go test ball", weight = "20" });
        list.data.Add(new NorneNexItem() { game_name = "黑洞", video_url = "http://localhost/HEFramework/Game2.mp4", id = "go test hole", weight = "200" });

        // JsonUtility writes the NorneNexList object, so the text is an object whose data field
        // holds both entries, with the weights kept as the strings "20" and "200".
        string info = UnityEngine.JsonUtility.ToJson(list);

        Debug.Log(info);

        return info;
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
        // A fixed string, not read from the machine.
        return "pc-xxxxxx";
    }
}
