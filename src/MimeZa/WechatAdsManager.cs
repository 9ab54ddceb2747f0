/*
 * Decides which WeChat mini-program ad to offer and rewards the player after the jump. SetInitData
 * stores the ad list and downloads each icon in a coroutine. GetAdsTexture then picks a downloaded
 * icon whose app has not been jumped to today and remembers its app_id. GoWechatApp uses that
 * remembered id to record today's date, drop the icon and jump through SDKManager. When the app
 * resumes from the pause that the jump causes, OnApplicationPause runs the reward callback once.
 * GetAdsTexture must run before GoWechatApp, because only GetAdsTexture sets the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace MimeZa
{
    public class WechatAdsManager : MonoSingleton<WechatAdsManager>
    {
        const string WechatStateKey = "WechatAdsManager.WechatStateKey";

        /// <summary>
        /// Keyed by app_id. Only icons that downloaded appear here, so an app whose icon failed is
        /// never offered.
        /// </summary>
        Dictionary<string, Texture2D> imageDict = new Dictionary<string, Texture2D>();

        WechatInitData initData;

        string currentShowKey;
        Action rewardAction;

        bool isGoWechatApp = false;

        protected override void Init()
        {
            base.Init();
        }

        public void SetInitData(WechatInitData data)
        {
            initData = data;

            if(data.data != null && data.data.Count > 0)
            {
                for(int i = 0; i < data.data.Count; i++)
                {
                    WechatDataList dataList = data.data[i];

                    // Downloads run side by side, and an icon can be offered only after its
                    // coroutine finishes.
                    StartCoroutine(this.GetAdsImage(dataList));
                }
            }
        }

        IEnumerator GetAdsImage(WechatDataList data)
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(data.icon);
            yield return www.SendWebRequest();
            if (www.isDone && !www.isNetworkError && !www.isHttpError)
            {
                Texture2D image = ((DownloadHandlerTexture)www.downloadHandler).texture;

                // If two entries share an app_id, the icon that finishes last replaces the earlier
                // one.
                imageDict[data.app_id] = image;
            }
            www.Dispose();
        }

        WechatDataList GetDataList(string key)
        {
            for(int i = 0; i < initData.data.Count; i++)
            {
                if(key == initData.data[i].app_id)
                {
                    return initData.data[i];
                }
            }
            return null;
        }

        bool TodayIsShowed(string appId)
        {
            // The last jump date is stored under the bare app_id. With no entry, DateTime.MinValue
            // is used, which never equals today. The date is written and parsed in the invariant
            // culture, so a change of device language or region reads the same day; a date that
            // does not parse counts as no entry.
            string time = PlayerPrefs.GetString(appId, DateTime.MinValue.ToString("d", CultureInfo.InvariantCulture));
            DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime);
            DateTime date = dateTime.Date;
            if (date.Equals(DateTime.Now.Date))
            {
                return true;
            }
            return false;
        }

        public Texture2D GetAdsTexture()
        {
            // Cleared first so that a null return also leaves GoWechatApp with nothing to act on.
            currentShowKey = null;

            if(initData == null || !SDKManager.Instance.CanShowWechatAds())
            {
                return null;
            }

            if (imageDict.Count == 0)
            {
                return null;
            }

            foreach(var key in imageDict.Keys)
            {
                // Returns the first icon in iteration order whose app has no jump recorded for
                // today.
                if(!TodayIsShowed(key))
                {
                    currentShowKey = key;
                    return imageDict[key];
                }
            }

            return null;
        }

        public void GoWechatApp(Action rewardCallback = null)
        {
            WechatDataList dataList =  GetDataList(currentShowKey);
            // Cleared before the check so that a failed lookup cannot leave an older reward
            // pending.
            rewardAction = null;
            if (dataList != null)
            {
                isGoWechatApp = true;

                rewardAction = rewardCallback;

                UnityEngine.PlayerPrefs.SetString(currentShowKey, DateTime.Now.ToString("d", CultureInfo.InvariantCulture));

                // Removed so the same icon is not offered again in this session, even after
                // midnight when the stored date no longer matches.
                imageDict.Remove(currentShowKey);

                SDKManager.Instance.GoWechatApp(dataList.app_id, dataList.user_name);
            }
        }

        //获取从微信小程序回来
        void OnApplicationPause(bool pause)
        {
            // pause is false when the app returns to the foreground. The flag makes the reward
            // fire only for a return that follows a jump, and only once.
            if(pause == false && isGoWechatApp == true)
            {
                isGoWechatApp = false;

                if (rewardAction != null)
                {
                    rewardAction();
                }
            }
        }
    }
}
