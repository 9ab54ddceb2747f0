/*
 * Loads scenes by name, either directly or from an asset bundle, and either synchronously or
 * through a coroutine that reports progress. Each call stores the scene name and completion
 * callback, replacing any earlier pair. OnSceneLoaded runs the callback when a loaded scene's name
 * matches, and the callback stays stored after it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Easy.Framework
{
    public class SceneLoader : MonoSingleton<SceneLoader>
    {
        private string sceneName;
        private System.Action completeAction;

        protected override void Awake()
        {
            base.Awake();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public void LoadScene(string name, System.Action completeAction = null)
        {
            this.sceneName = name;
            this.completeAction = completeAction;
            SceneManager.LoadScene(name);
        }

        public void LoadSceneAsync(string name, System.Action<float> progressAction, System.Action completeAction = null)
        {
            this.sceneName = name;
            this.completeAction = completeAction;
            StartCoroutine(LoadSceneAsyncEx(name, progressAction));
        }

        public void LoadABScene(string name, System.Action completeAction = null)
        {
            this.sceneName = name;
            this.completeAction = completeAction;
            // Loading the bundle first makes its scene loadable by name; if the bundle is
            // unavailable, the callback runs at once without any scene load.
            AssetBundle assetBundle = Res.LoadAB(name);
            if (assetBundle != null)
            {
                SceneManager.LoadScene(name);
            }
            else if (completeAction != null)
            {
                completeAction();
            }
        }

        public void LoadABSceneAsync(string name, System.Action<float> progressAction, System.Action completeAction = null)
        {
            this.sceneName = name;
            this.completeAction = completeAction;
            AssetBundle assetBundle = Res.LoadAB(name);
            if (assetBundle != null)
            {
                StartCoroutine(LoadSceneAsyncEx(name, progressAction));
            }
            else if (completeAction != null)
            {
                completeAction();
            }
        }

        IEnumerator LoadSceneAsyncEx(string name, System.Action<float> progressAction)
        {
            AsyncOperation async = SceneManager.LoadSceneAsync(name);
            yield return null;//修改章节时，短暂的闪黑
            // Progress is reported every frame, including once in the frame where the operation
            // reports isDone; the completion callback comes from sceneLoaded, not from this loop.
            while (true)
            {
                if (progressAction != null)
                { progressAction(async.progress); }
                if (async.isDone)
                { break; }
                yield return null;
            }
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // A load under a different name does not run the stored callback.
            if (scene.name == sceneName && completeAction != null)
            {
                completeAction();
            }
        }

    }
}
