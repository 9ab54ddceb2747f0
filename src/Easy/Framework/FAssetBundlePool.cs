/*
 * Keeps a reference-counted cache of loaded asset bundles, keyed by lowercased name, on top of
 * FAssetBundleLoader. It loads each bundle's dependencies as listed by the platform manifest. Each
 * request, synchronous or asynchronous, adds one reference, and RemoveAssetBundleRefer takes one
 * away. At zero the entry is removed and disposed, which releases one reference on each of its
 * dependencies in turn. Pending asynchronous loads are tracked so later requests for the same name
 * join them. The manifest bundle is loaded lazily and held in mainfestInfo, outside the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Easy.Framework
{
    public class FAssetBundlePool
    {
        /// <summary>
        /// Loaded bundles by lowercased name; refer_num counts outstanding requests plus references
        /// held by dependents.
        /// </summary>
        private static Dictionary<string, AssetBundleInfo> bundleDict = new Dictionary<string, AssetBundleInfo>();
        /// <summary>
        /// Async loads in flight; the load's first completion handler removes its entry.
        /// </summary>
        private static Dictionary<string, AssetBundleRequestAsync> abRequestDict = new Dictionary<string, AssetBundleRequestAsync>();
        #region mainfest
        private const float TIME_INTERVAL = 5f;
        private static float abClearTime = 0f;
        private static AssetBundleManifest _mainfest = null;
        private static AssetBundleInfo mainfestInfo = new AssetBundleInfo();
        /// <summary>
        /// Loaded lazily on first access. A failed load leaves it null, so each later access
        /// retries LoadManifest, and the dependency methods do nothing while it is null.
        /// </summary>
        private static AssetBundleManifest mainfest
        {
            get
            {
                if (_mainfest == null)
                {
                    _mainfest = LoadManifest();
                }
                return _mainfest;
            }
        }
        #endregion
        public static void OnUpdate()
        {
        }

        public static AssetBundle RequestAssetBundleImmediate(string bundleName)
        {
            // Lowercasing makes 'UI/Main' and 'ui/main' share one entry; a null name throws here.
            bundleName = bundleName.ToLower();
            AssetBundleInfo info = RequsetPool(bundleName);
            if (info != null)
            {
                info.refer_num++;
                return info.assetBundle;
            }
            // On a cache hit dependencies are not counted again. A new load adds one reference to
            // each dependency, released with the bundle's entry; a bundle that fails to load adds
            // none.
            AssetBundleRequest abRequest = new AssetBundleRequest(bundleName);
            AssetBundle ab = abRequest.LoadAssetBundle();
            if (ab != null)
            {
                AssetBundleInfo abInfo = new AssetBundleInfo();
                abInfo.fileName = bundleName;
                abInfo.assetBundle = ab;
                abInfo.refer_num++;
                bundleDict.Add(bundleName, abInfo);
                abRequest.LoadDependencies();
            }
            return ab;
        }

        /// <summary>
        /// Concurrent requests for one name share a single load. Each caller adds one reference, as
        /// in RequestAssetBundleImmediate, and a new load requests the bundle's dependencies.
        /// </summary>
        public static void RequestAssetBundleAsync(string bundleName, Action<AssetBundle> callback)
        {
            bundleName = bundleName.ToLower();
            AssetBundleInfo info = RequsetPool(bundleName);
            if (info != null)
            {
                // Cache hit: the callback runs synchronously, before this method returns.
                info.refer_num++;
                if (callback != null)
                {
                    callback(info.assetBundle);
                }
            }
            else
            {
                // Joins the pending load. The handlers are added after the bookkeeping handler, so
                // the bundle is already pooled when this caller's reference is counted.
                if (abRequestDict.ContainsKey(bundleName))
                {
                    var abRequest = abRequestDict[bundleName];
                    abRequest.onComplete += (ab) =>
                    {
                        AssetBundleInfo joined = RequsetPool(bundleName);
                        if (ab != null && joined != null)
                        {
                            joined.refer_num++;
                        }
                    };
                    abRequest.onComplete += callback;
                }
                else
                {
                    //同一个对象异步一次只能进行一次
                    //AsyncOperation.priority优先级不能控制回调的顺序
                    //如果异步调用时刷新只能加将对象存起来，加载完成后再调用
                    AssetBundleRequestAsync abRequest = new AssetBundleRequestAsync(bundleName);
                    abRequestDict.Add(bundleName, abRequest);
                    // Bookkeeping runs before the first caller's callback, so the bundle and its
                    // dependencies are pooled when the callback runs.
                    abRequest.onComplete += (ab) =>
                    {
                        // The entry is removed before any callback runs, so a callback that
                        // requests the same name again goes through the pool instead of joining
                        // this finished request.
                        if (abRequestDict.ContainsKey(abRequest.bundleName))
                        {
                            abRequestDict.Remove(abRequest.bundleName);
                        }
                        // A bundle loaded synchronously while this load was pending is already
                        // pooled with its dependencies; this caller's reference is counted there.
                        AssetBundleInfo pooled = RequsetPool(bundleName);
                        if (ab != null && pooled != null)
                        {
                            pooled.refer_num++;
                        }
                        else if (ab != null)
                        {
                            AssetBundleInfo abInfo = new AssetBundleInfo();
                            abInfo.fileName = bundleName;
                            abInfo.assetBundle = ab;
                            abInfo.refer_num++;
                            bundleDict.Add(bundleName, abInfo);
                            abInfo.LoadDep();
                        }
                    };
                    abRequest.onComplete += callback;
                    // The load starts only after all handlers are attached. Even when the loader
                    // answers at once, as with its immediate null for a missing file, the
                    // bookkeeping and the callback still run.
                    abRequest.LoadAssetBundleAsync();
                }
            }
        }

        /// <summary>
        /// Drops the entry whatever its count and unloads the bundle while keeping its loaded
        /// assets. The name is not lowercased here, so it must match the stored key.
        /// </summary>
        public static void RemoveAssetBundle(string bundleName)
        {
            if(bundleDict.ContainsKey(bundleName))
            {
                AssetBundleInfo info = bundleDict[bundleName];
                bundleDict.Remove(bundleName);
                // The entry leaves the dictionary before Dispose, because Dispose releases
                // dependency references that can remove further entries.
                info.Dispose(false);
            }
        }

        /// <summary>
        /// Unloads the bundle but leaves the entry and its count, so later requests for this name
        /// still hit the cache.
        /// </summary>
        public static void CachingAssetBundle(string bundleName)
        {
            if (bundleDict.ContainsKey(bundleName))
            {
                AssetBundleInfo info = bundleDict[bundleName];
                info.Caching();
            }
        }

        public static void RemoveAssetBundleRefer(string bundleName)
        {
            if (bundleDict.ContainsKey(bundleName))
            {
                AssetBundleInfo info = bundleDict[bundleName];
                // A bundle requested twice has refer_num 2. The first release leaves 1; the second
                // reaches 0 and removes the entry. The <= test also covers counts pushed below
                // zero.
                info.refer_num--;
                if(info.refer_num <= 0)
                {
                    RemoveAssetBundle(bundleName);
                }
            }
        }

        public static void LoadDependencies(string bundleName)
        {
            //加载依赖关系
            if (mainfest != null)
            {
                // GetAllDependencies lists indirect dependencies too. Suppose A needs B and C, and
                // B needs C. Loading A loads B, which loads C (count 1), and then A requests C
                // again (count 2). Releasing A disposes B, taking C to 1, and then releases C
                // directly, reaching 0. This balances because RemoveDependencies walks the same
                // list.
                var deps = mainfest.GetAllDependencies(bundleName);
                foreach (var dep in deps)
                {
                    RequestAssetBundleImmediate(dep);
                }
            }
        }

        public static void RemoveDependencies(string bundleName)
        {
            if (mainfest != null)
            {
                var deps = mainfest.GetAllDependencies(bundleName);
                foreach (var dep in deps)
                {
                    RemoveAssetBundleRefer(dep);
                }
            }
        }

        public static void UnloadAllAB(bool unload)
        {
            // The values are copied first because each Dispose releases dependency references,
            // which can remove entries from bundleDict while it is being read.
            List<AssetBundleInfo> dateList = new List<AssetBundleInfo>();
            foreach (var info in bundleDict.Values)
            {
                dateList.Add(info);
            }
            foreach (var info in dateList)
            {
                info.Dispose(unload);
            }
            bundleDict.Clear();
            dateList = null;
        }

        public static void Dispose()
        {
            UnloadAllAB(false);
            abRequestDict.Clear();
            if(mainfestInfo != null)
            {
                mainfestInfo.Dispose(true);
            }
            // Clearing the cached manifest makes the next dependency call load it again.
            _mainfest = null;
            AssetBundle.UnloadAllAssetBundles(false);
            Resources.UnloadUnusedAssets();
        }

        private static AssetBundleInfo RequsetPool(string bundleName)
        {
            if (bundleDict.ContainsKey(bundleName))
            {
                return bundleDict[bundleName];
            }
            return null;
        }

        #region method mainfest
        private static AssetBundleManifest LoadManifest()
        {
            if (mainfestInfo != null)
            {
                mainfestInfo.Dispose(true);
            }
            // Loaded straight through the loader, so bundleDict and its counting never see it.
            AssetBundle ab = FAssetBundleLoader.RequestAssetBundleImmediate(PlatformHelper.PlatformName);
            mainfestInfo.fileName = PlatformHelper.PlatformName;
            mainfestInfo.assetBundle = ab;
            mainfestInfo.refer_num = 1;
            if (ab != null)
            {
                // "AssetBundleManifest" is the asset name Unity gives the manifest inside the
                // platform bundle.
                return ab.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }

            return null;
        }
        #endregion
    }
}
