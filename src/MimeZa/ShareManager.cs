/*
 * Keeps the callback of the latest share request and invokes it when ShareResult reports the
 * outcome. Each new share replaces the callback, and a null callback means the result is ignored.
 */
using System;
using UnityEngine;

namespace MimeZa
{
    public class ShareManager : Singleton<ShareManager>
    {
        Action<bool> shareCallBack;

        public void ShareImage(string image, Action<bool> callback = null)
        {
            shareCallBack = callback;
            SDKManager.Instance.ShareImage(image);
        }

        public void ShareContext(string title, string context, string url, string icon = "app_icon", Action<bool> callback = null)
        {
            shareCallBack = callback;
            Debug.Log("share " + title);
            SDKManager.Instance.ShareContext(title, context, url, icon);
        }

        public void ShareResult(bool result)
        {
            if(shareCallBack != null)
            {
                shareCallBack(result);
            }
        }
    }
}
