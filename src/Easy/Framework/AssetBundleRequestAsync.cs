using System;
using UnityEngine;
namespace Easy.Framework
{
    public class AssetBundleRequestAsync
    {
        public AssetBundleRequestAsync(string bundleName)
        {
            this.bundleName = bundleName;
        }

        public string bundleName { get; private set; }

        /// <summary>
        /// Every subscriber receives the same bundle, or null on failure. Dependencies are not
        /// loaded here.
        /// </summary>
        public void LoadAssetBundleAsync()
        {
            FAssetBundleLoader.RequestAssetBundleAsync(this.bundleName, (ab) => {
                if (this.onComplete != null)
                {
                    this.onComplete(ab);
                }
            });
        }

        /// <summary>
        /// Handlers run in subscription order, so the pool's bookkeeping handler, added first,
        /// runs before the callers' callbacks.
        /// </summary>
        public event Action<AssetBundle> onComplete;
    }
}
