/*
 * Static helpers that look an asset up by name in an asset bundle first and fall back to
 * Resources. Each typed Load method forwards to LoadAB<T>, where isATM prefixes "atm_" to the
 * bundle name while the asset inside keeps the plain name. CreateObj loads a prefab this way and
 * instantiates it after passing the prefab to ResHelper.ResetShader. Objects made here are not
 * recorded by GameAssetPool, so its DestroyGameObject treats them as unknown.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;

namespace Easy.Framework
{
    public class Res
    {
        #region GameObject
        public static GameObject CreateObj(string ab_name)
        {
            GameObject go = LoadObj(ab_name);
            if (go != null)
            {
                // ResetShader runs on the loaded prefab rather than on the clone, so the clone
                // copies whatever it changed.
                ResHelper.ResetShader(go);
                return GameObject.Instantiate(go);
            }
            return null;
        }

        public static GameObject CreateObj(string ab_name, Transform parent)
        {
            GameObject go = LoadObj(ab_name);
            if (go != null)
            {
                ResHelper.ResetShader(go);
                return GameObject.Instantiate(go, parent);
            }
            return null;
        }
        #endregion

        #region Asset
        public static UnityEngine.Object Load(string ab_name)
        {
            return LoadAB<UnityEngine.Object>(ab_name, false);
        }

        public static UnityEngine.Object Load(string ab_name, bool isATM)
        {
            return LoadAB<UnityEngine.Object>(ab_name, isATM);
        }

        public static GameObject LoadObj(string ab_name)
        {
            return LoadAB<GameObject>(ab_name, false);
        }

        public static GameObject LoadObj(string ab_name, bool isATM)
        {
            return LoadAB<GameObject>(ab_name, isATM);
        }

        public static AudioClip LoadAudioClip(string ab_name)
        {
            return LoadAB<AudioClip>(ab_name, false);
        }

        public static AudioClip LoadAudioClip(string ab_name, bool isATM)
        {
            return LoadAB<AudioClip>(ab_name, isATM);
        }

        public static Texture2D LoadTexture2D(string ab_name)
        {
            return LoadAB<Texture2D>(ab_name, false);
        }

        public static Texture2D LoadTexture2D(string ab_name, bool isATM)
        {
            return LoadAB<Texture2D>(ab_name, isATM);
        }

        public static SpriteAtlas LoadSpriteAtlas(string ab_name)
        {
            return LoadAB<UnityEngine.U2D.SpriteAtlas>(ab_name, false);
        }

        public static SpriteAtlas LoadSpriteAtlas(string ab_name, bool isATM)
        {
            return LoadAB<UnityEngine.U2D.SpriteAtlas>(ab_name, isATM);
        }

        /// <summary>
        /// Example: LoadAB&lt;Texture2D&gt;("icon", true) requests bundle "atm_icon" and loads
        /// asset "icon" from it; if that bundle is unavailable,
        /// Resources.Load&lt;Texture2D&gt;("icon") is used instead.
        /// </summary>
        public static T LoadAB<T>(string ab_name, bool isATM) where T : UnityEngine.Object
        {
            // Null or empty names are logged and return null before any lookup.
            if (string.IsNullOrEmpty(ab_name))
            {
                Debug.Log("Load asset error! path: " + ab_name);
                return null;
            }
            AssetBundle bundle = FAssetBundlePool.RequestAssetBundleImmediate(isATM ? "atm_" + ab_name : ab_name);
            if (bundle != null)
            {
                return bundle.LoadAsset<T>(ab_name);
            }
            else
            {
                return Resources.Load<T>(ab_name);
            }
        }
        #endregion

        #region AB
        /// <summary>
        /// Returns only the bundle, with no Resources fallback and no "atm_" prefix.
        /// </summary>
        public static AssetBundle LoadAB(string ab_name)
        {
            if (string.IsNullOrEmpty(ab_name))
            {
                Debug.Log("Load asset error! ab_name: " + ab_name);
                return null;
            }
            return FAssetBundlePool.RequestAssetBundleImmediate(ab_name);
        }
        #endregion

        #region Bytes

        /// <summary>
        /// 获取二进制数据
        /// </summary>
        /// <param name="path">名称带后缀</param>
        /// <returns>null when there is no such resource</returns>
        public static byte[] LoadBytes(string path)
        {
            TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            return asset != null ? asset.bytes : null;
        }

        #endregion
    }
}
