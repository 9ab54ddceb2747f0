/*
 * Pool entry for one bundle: its name, reference count and bundle handle. Caching unloads the
 * bundle but keeps the entry and its count. Dispose unloads it, zeroes the count and releases one
 * reference on each manifest dependency through FAssetBundlePool.
 */
namespace Easy.Framework
{
    public class AssetBundleInfo
    {
        public string fileName;
        public int refer_num;
        public UnityEngine.AssetBundle assetBundle;

        public AssetBundleInfo()
        {
        }

        public void LoadDep()
        {
            FAssetBundlePool.LoadDependencies(this.fileName);
        }

        public void Caching()
        {
            if (this.assetBundle != null)
            {
                this.assetBundle.Unload(false);
            }
        }

        public void Dispose(bool unload)
        {
            if (this.assetBundle != null)
            {
                this.assetBundle.Unload(unload);
                this.assetBundle = null;
                this.refer_num = 0;
                FAssetBundlePool.RemoveDependencies(this.fileName);
            }
        }
    }
}
