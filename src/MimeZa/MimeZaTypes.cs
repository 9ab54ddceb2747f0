/*
 * Serializable data shapes for a list of cross-promotion entries and a list of WeChat app entries,
 * all fields kept as strings. NorneNexManager is a singleton whose AdsClick reports one analytics
 * event per click.
 */
using System;
using System.Collections.Generic;

namespace MimeZa
{
    [Serializable]
    public class NorneNexList
    {
        public List<NorneNexItem> data;
    }

    [Serializable]
    public class NorneNexItem
    {
        public string game_name;
        public string video_url;
        public string id;
        public string weight;
    }

    [Serializable]
    public class WechatInitData
    {
        public List<WechatDataList> data;
    }

    [Serializable]
    public class WechatDataList
    {
        public string app_id;
        public string icon;
        public string user_name;
    }

    /// <summary>
    /// Cross-promotion bookkeeping: each click is reported through SDKManager's analytics.
    /// </summary>
    public class NorneNexManager : Singleton<NorneNexManager>
    {
        public void AdsClick(string id)
        {
            // An id of "7" gives the event "NorneNexClick_7"; a null id gives "NorneNexClick_",
            // since string concatenation treats null as empty.
            SDKManager.Instance.Event("NorneNexClick_" + id);
        }
    }
}
