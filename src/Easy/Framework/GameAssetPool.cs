/*
 * Tracks GameObjects instantiated from asset bundles so that they can be reused and their bundles
 * released. CreateObj either takes an inactive object from a cache queue keyed by the lowercased
 * bundle name or instantiates the same-named prefab from the bundle, and then records the object
 * as in use. DestroyGameObject removes it from use and either destroys it or parks it,
 * deactivated, in the scene-bound first-level cache or in the second-level cache under this
 * object. Every ten seconds Update sweeps out destroyed entries and empty keys. It then unloads,
 * through FAssetBundlePool, any recorded bundle name that no cache or in-use list still refers to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Easy.Framework
{
    public class GameAssetPool : MonoSingleton<GameAssetPool>
    {
        /// <summary>
        /// Root for first-level cached objects, created lazily as a new top-level object; once it
        /// is destroyed, Unity's null check reports it as null.
        /// </summary>
        private Transform _oneLevelParent;

        //清理频率10秒
        private const float TIME_INTERVAL = 10.0f;
        /// <summary>
        /// Starts at zero, so the first sweep runs on the first frame after Time.time passes zero
        /// and then at most once every ten seconds.
        /// </summary>
        private float abClearTime;

        public int oneLevelCount;
        public int twoLevelCount;
        public int objUsingCount;

        /// <summary>
        /// Maps a bundle name to a queue of objects parked under the first-level parent; a queue
        /// can hold entries whose objects were destroyed until a sweep or a request skips them.
        /// </summary>
        private Dictionary<string, Queue<GameObjectPoolInfo>> oneLevelCachePoolDict = new Dictionary<string, Queue<GameObjectPoolInfo>>();
        private Dictionary<string, Queue<GameObjectPoolInfo>> twoLevelCachePoolDict = new Dictionary<string, Queue<GameObjectPoolInfo>>();
        /// <summary>
        /// Maps a bundle name to the objects currently handed out; a key exists only while its list
        /// is non-empty, and that key is what keeps the bundle from being released.
        /// </summary>
        private Dictionary<string, List<GameObject>> objUsingDict = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Reverse lookup from a handed-out object to its bundle name, filled by CreateObj and
        /// consumed by DestroyGameObject.
        /// </summary>
        private Dictionary<GameObject, string> bundleNameDict = new Dictionary<GameObject, string>();
        /// <summary>
        /// Every bundle name CreateObj has loaded from that has not been released yet; the sweep
        /// checks only these names.
        /// </summary>
        [SerializeField]
        private List<string> bundleNameList = new List<string>();

        public Transform oneLevelParent
        {
            get
            {
                // The getter recreates a destroyed parent on demand; queues left over from the old
                // parent then hold only destroyed objects, which later requests and sweeps skip.
                if (_oneLevelParent == null)
                {
                    _oneLevelParent = new GameObject("OneLevelCacheParent").transform;
                }
                return _oneLevelParent;
            }
        }

        public Transform twoLevelParent
        {
            get
            {
                return this.transform;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
            if (Time.time > abClearTime)
            {
                abClearTime = Time.time + TIME_INTERVAL;
                ClearNullRefer();
                ClearAssetBundleRefer();
            }
            // FAssetBundlePool.OnUpdate is called every frame, independent of the ten-second
            // sweep.
            FAssetBundlePool.OnUpdate();
        }

        void ClearNullRefer()
        {
            List<string> keyList = new List<string>();
            //清理引用一
            if (_oneLevelParent == null)
            {
                // A destroyed first-level parent took its cached children with it, so the whole
                // first-level table is dropped at once.
                oneLevelCachePoolDict.Clear();
            }
            else
            {
                foreach (var item in oneLevelCachePoolDict.Keys)
                {
                    Queue<GameObjectPoolInfo> goQueue = oneLevelCachePoolDict[item];
                    // Only destroyed entries at the front of each queue are removed; one behind a
                    // live object stays until a request dequeues it. Example: the queue [dead,
                    // live, dead] becomes [live, dead].
                    while (goQueue.Count > 0)
                    {
                        GameObjectPoolInfo info = goQueue.Peek();
                        if (info == null || info.gameObject == null)
                        {
                            goQueue.Dequeue();
                        }
                        else //说明是有效值 跳出
                        {
                            break;
                        }
                    }
                    //将不存在对象池直接清除掉 否则会越来越多
                    if (goQueue.Count == 0)
                    {
                        // Empty queues are removed so that the key no longer counts as a reference
                        // to the bundle in ClearAssetBundleRefer.
                        keyList.Add(item);
                    }
                }
                foreach (var item in keyList)
                {
                    oneLevelCachePoolDict.Remove(item);
                }
            }

            //清理引用二
            keyList.Clear();
            // Applies the same front-only pruning to the second-level cache, which does not depend
            // on the first-level parent existing.
            foreach (var item in twoLevelCachePoolDict.Keys)
            {
                Queue<GameObjectPoolInfo> goQueue = twoLevelCachePoolDict[item];
                while (goQueue.Count > 0)
                {
                    GameObjectPoolInfo info = goQueue.Peek();
                    if (info == null || info.gameObject == null)
                    {
                        goQueue.Dequeue();
                    }
                    else //说明是有效值 跳出
                    {
                        break;
                    }
                }
                //将不存在对象池直接清除掉 否则会越来越多
                if (goQueue.Count == 0)
                {
                    keyList.Add(item);
                }
            }
            foreach (var item in keyList)
            {
                twoLevelCachePoolDict.Remove(item);
            }

            //清理引用三
            keyList.Clear();
            foreach (var item in objUsingDict.Keys)
            {
                List<GameObject> goList = objUsingDict[item];
                // Unlike the queues, the in-use lists are scanned in full; i is decremented after
                // RemoveAt so the element shifted into slot i is not skipped.
                for (int i = 0; i < goList.Count; i++)
                {
                    GameObject go = goList[i];
                    if (go == null)
                    {
                        // Destroyed without DestroyGameObject, so its bundle entry goes too.
                        bundleNameDict.Remove(go);
                        goList.RemoveAt(i);
                        i--;
                    }
                }
                //将不存在对象池直接清除掉 否则会越来越多
                if (goList.Count == 0)
                {
                    keyList.Add(item);
                }
            }
            foreach (var item in keyList)
            {
                objUsingDict.Remove(item);
            }
        }

        void ClearAssetBundleRefer()
        {
            for (int i = 0; i < bundleNameList.Count; i++)
            {
                string key = bundleNameList[i];

                // A name is released only when it has no key in any of the three tables, and
                // first-level keys count only while the parent exists. Releasing removes the name
                // from the list, steps i back, and asks FAssetBundlePool to drop the bundle.
                bool isClear = true;
                //一级缓存池存在引用
                if (_oneLevelParent != null)
                {
                    if (oneLevelCachePoolDict.ContainsKey(key))
                    {
                        isClear = false;
                    }
                }
                //二级缓存池存在引用
                if (twoLevelCachePoolDict.ContainsKey(key))
                {
                    isClear = false;
                }
                //直接使用中
                if (objUsingDict.ContainsKey(key))
                {
                    isClear = false;
                }
                //清理ASSET CACHE
                if (isClear)
                {
                    Debug.LogWarning("------------  ClearAssetBundleRefer: " + key);
                    bundleNameList.RemoveAt(i);
                    i--;
                    FAssetBundlePool.RemoveAssetBundle(key);
                }
            }
        }

        public GameObject CreateObj(string bundleName)
        {
            // Names are lowercased, so "Hero" and "hero" share one cache, one bundle and one entry
            // in the name list.
            bundleName = bundleName.ToLower();

            GameObject go = RequestObjCachePool(bundleName);
            if (go == null)
            {
                // On a cache miss the bundle is loaded synchronously and the asset with the
                // bundle's own name is instantiated; for example, "hero" loads asset "hero" from
                // bundle "hero".
                AssetBundle bundle = FAssetBundlePool.RequestAssetBundleImmediate(bundleName);
                if (bundle != null)
                {
                    GameObject prefab = bundle.LoadAsset<GameObject>(bundleName);
                    go = GameObject.Instantiate(prefab);
                }
                else
                {
                    // If the bundle fails to load, a warning is logged and null is returned with
                    // nothing recorded.
                    Debug.LogWarning("加载AssetBundle资源失败！");
                }
            }

            // Reused and fresh objects are recorded the same way; a reused object was removed from
            // bundleNameDict when it was parked, so this Add does not meet a duplicate key.
            if (go != null)
            {
                AddObjToPool(bundleName, go);
                bundleNameDict.Add(go, bundleName);
                if (!bundleNameList.Contains(bundleName))
                {
                    bundleNameList.Add(bundleName);
                }
            }

            return go;
        }

        public void DestroyGameObject(GameObject go, AssetCacheEnum cacheType)
        {
            // Objects that were not created by CreateObj, or were already returned, are destroyed
            // and an error is logged.
            if (!bundleNameDict.ContainsKey(go))
            {
                GameObject.Destroy(go);
                Debug.LogError("Get bundleName from bundleNameDict Error!");
                return;
            }
            string bundleName = bundleNameDict[go];
            bundleNameDict.Remove(go);
            // Removing the object from the in-use list first means that a bundle with no other
            // users becomes releasable once its cache queue empties.
            RemoveObjFromPool(bundleName, go);
            // None destroys the object. CurrentScene parks it under the first-level parent, a
            // top-level scene object. DontDestroy parks it under this object's transform.
            switch (cacheType)
            {
                case AssetCacheEnum.None:
                    GameObject.Destroy(go);
                    break;
                case AssetCacheEnum.CurrentScene:
                case AssetCacheEnum.DontDestroy:
                    AddObjToCachePool(bundleName, go, cacheType);
                    break;
            }
        }

        GameObject RequestObjCachePool(string bundleName)
        {
            // First-level objects are handed out before second-level ones.
            if (oneLevelCachePoolDict.ContainsKey(bundleName))
            {
                Queue<GameObjectPoolInfo> goQueue = oneLevelCachePoolDict[bundleName];
                //这里一直GetGameObject 直到拿到一个不是null的对象 这样就只需要判断一次
                while (goQueue.Count > 0)
                {
                    // Destroyed entries are dequeued and discarded during the search; a queue
                    // emptied here keeps its key until the next sweep.
                    GameObjectPoolInfo info = goQueue.Dequeue();
                    if (info.gameObject == null)
                    {
                        info = null;
                    }
                    else //说明是有效值 跳出
                    {
                        // Reused objects are reactivated and unparented to the scene root. They
                        // are reset to the origin with identity rotation and unit scale, since
                        // parking left them under a cache parent.
                        info.gameObject.SetActive(true);
                        info.gameObject.transform.SetParent(null);
                        info.gameObject.transform.position = Vector3.zero;
                        info.gameObject.transform.localScale = Vector3.one;
                        info.gameObject.transform.rotation = Quaternion.identity;
                        return info.gameObject;
                    }
                }
            }
            if (twoLevelCachePoolDict.ContainsKey(bundleName))
            {
                Queue<GameObjectPoolInfo> goQueue = twoLevelCachePoolDict[bundleName];
                //这里一直GetGameObject 直到拿到一个不是null的对象 这样就只需要判断一次
                while (goQueue.Count > 0)
                {
                    GameObjectPoolInfo info = goQueue.Dequeue();
                    if (info.gameObject == null)
                    {
                        info = null;
                    }
                    else //说明是有效值 跳出
                    {
                        info.gameObject.SetActive(true);
                        info.gameObject.transform.SetParent(null);
                        info.gameObject.transform.position = Vector3.zero;
                        info.gameObject.transform.localScale = Vector3.one;
                        info.gameObject.transform.rotation = Quaternion.identity;
                        return info.gameObject;
                    }
                }
            }
            // Null means neither cache had a live object, so CreateObj falls back to loading from
            // the bundle.
            return null;
        }

        void AddObjToCachePool(string bundleName, GameObject go, AssetCacheEnum cacheType)
        {
            // The object is deactivated before it is reparented, and the time it was parked is
            // stored with its entry.
            go.SetActive(false);
            switch (cacheType)
            {
                case AssetCacheEnum.CurrentScene:
                    go.transform.SetParent(oneLevelParent);
                    if (oneLevelCachePoolDict.ContainsKey(bundleName))
                    {
                        Queue<GameObjectPoolInfo> goQueue = oneLevelCachePoolDict[bundleName];
                        GameObjectPoolInfo info = new GameObjectPoolInfo();
                        info.gameObject = go;
                        info.poolTime = Time.time;
                        goQueue.Enqueue(info);
                    }
                    else
                    {
                        Queue<GameObjectPoolInfo> goQueue = new Queue<GameObjectPoolInfo>();
                        GameObjectPoolInfo info = new GameObjectPoolInfo();
                        info.gameObject = go;
                        info.poolTime = Time.time;
                        goQueue.Enqueue(info);
                        oneLevelCachePoolDict.Add(bundleName, goQueue);
                    }
                    break;
                case AssetCacheEnum.DontDestroy:
                    go.transform.SetParent(twoLevelParent);
                    if (twoLevelCachePoolDict.ContainsKey(bundleName))
                    {
                        Queue<GameObjectPoolInfo> goQueue = twoLevelCachePoolDict[bundleName];
                        GameObjectPoolInfo info = new GameObjectPoolInfo();
                        info.gameObject = go;
                        info.poolTime = Time.time;
                        goQueue.Enqueue(info);
                    }
                    else
                    {
                        Queue<GameObjectPoolInfo> goQueue = new Queue<GameObjectPoolInfo>();
                        GameObjectPoolInfo info = new GameObjectPoolInfo();
                        info.gameObject = go;
                        info.poolTime = Time.time;
                        goQueue.Enqueue(info);
                        twoLevelCachePoolDict.Add(bundleName, goQueue);
                    }
                    break;
            }
        }

        void AddObjToPool(string bundleName, GameObject go)
        {
            // Keys are created lazily here and removed by RemoveObjFromPool when their list
            // empties.
            if (objUsingDict.ContainsKey(bundleName))
            {
                List<GameObject> goList = objUsingDict[bundleName];
                goList.Add(go);
            }
            else
            {
                List<GameObject> goList = new List<GameObject>();
                goList.Add(go);
                objUsingDict.Add(bundleName, goList);
            }
        }

        void RemoveObjFromPool(string bundleName, GameObject go)
        {
            if (objUsingDict.ContainsKey(bundleName))
            {
                List<GameObject> goList = objUsingDict[bundleName];
                goList.Remove(go);
                if (goList.Count == 0)
                {
                    objUsingDict.Remove(bundleName);
                }
            }
        }
    }
}

/// <summary>
/// A cache queue entry: a parked object and the Time.time at which it was parked.
/// </summary>
public class GameObjectPoolInfo
{
    public GameObject gameObject;
    public float poolTime;
}
