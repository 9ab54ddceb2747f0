/*
 * Loads asset bundles from files resolved by ResPathHelper.URL, with no pooling or reference
 * counting. Both paths reject an empty name or one containing a CRLF pair, and both check that the
 * file exists. The synchronous path returns null on either failure. The asynchronous path passes
 * null to its callback at once, before returning, and otherwise passes the bundle when the load
 * completes.
 */
using System;
using UnityEngine;
namespace Easy.Framework
{
    public class FAssetBundleLoader
    {
        public static AssetBundle RequestAssetBundleImmediate(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName) || bundleName.Contains("\r\n"))
            {
                Debug.LogWarning("FAssetBundleLoader can not load res , beacuse the parameter is error! bundleName: " + bundleName);
                return null;
            }

            string url = ResPathHelper.URL(bundleName);
            // A missing file returns null without the warning that the async path logs.
            if(!System.IO.File.Exists(url))
            {
                return null;
            }
            return AssetBundle.LoadFromFile(url);
        }

        public static void RequestAssetBundleAsync(string bundleName, Action<AssetBundle> callback)
        {
            if (string.IsNullOrEmpty(bundleName) || bundleName.Contains("\r\n"))
            {
                Debug.LogWarning("FAssetBundleLoader can not load res , beacuse the parameter is error");
                if(callback != null)
                {
                    callback(null);
                }
                return;
            }
            string url = ResPathHelper.URL(bundleName);
            if (!System.IO.File.Exists(url))
            {
                Debug.LogWarning("RequestAssetBundleAsync can not find url! url: " + url);
                if (callback != null)
                {
                    callback(null);
                }
                return;
            }
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(url);
            // request.assetBundle is null when Unity fails to load the file, so the callback must
            // handle null.
            request.completed += (result) =>
            {
                if (callback != null)
                {
                    callback(request.assetBundle);
                }
            };
        }
    }
}
