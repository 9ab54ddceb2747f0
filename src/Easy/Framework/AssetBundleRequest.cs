/*
 * Wraps one bundle name for the pool's synchronous path. LoadAssetBundle reads the file through
 * FAssetBundleLoader, and LoadDependencies has the pool load each manifest dependency.
 */
using UnityEngine;
namespace Easy.Framework
{
    public class AssetBundleRequest
    {
        public AssetBundleRequest(string bundleName)
        {
            this.bundleName = bundleName;
        }

        public string bundleName { get; private set; }

        public AssetBundle LoadAssetBundle()
        {
            return FAssetBundleLoader.RequestAssetBundleImmediate(this.bundleName);
        }

        public void LoadDependencies()
        {
            FAssetBundlePool.LoadDependencies(this.bundleName);
        }
    }
}
