/*
 * Shows an error window for error, assert and exception log messages and keeps that window open.
 * Awake opens the window in the higher layer and subscribes to Unity's threaded log callback and
 * to the "OnErrorWindowClose" event. OnDestroy undoes both subscriptions. When the window reports
 * closing, the reopen is posted through MainThreadManager.
 */
using System;
using UnityEngine;

namespace Easy.Framework
{
    public class GameErrorComponent : MonoBehaviour
    {
        protected void Awake()
        {
            Singleton<WindowManager>.Instance.OpenWindow("ErrorWindow", EWindowLayerType.HigherLayer);
            Application.logMessageReceivedThreaded += Application_logMessageReceivedThreaded;
            Singleton<EventBus>.Instance.AddEventHandler("OnErrorWindowClose", OnErrorWindowClose);
        }

        /// <summary>
        /// logMessageReceivedThreaded may call from any thread; warnings and plain logs fall
        /// through the switch and are ignored.
        /// </summary>
        private void Application_logMessageReceivedThreaded(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    ErrorWindow.Instance.ShowError(condition, stackTrace, type);
                    break;
            }
        }

        private void OnErrorWindowClose()
        {
            Singleton<MainThreadManager>.Instance.Post(() =>
            {
                Singleton<WindowManager>.Instance.OpenWindow("ErrorWindow", EWindowLayerType.HigherLayer);
            });
        }

        protected void OnDestroy()
        {
            Singleton<EventBus>.Instance.RemoveEventHandler("OnErrorWindowClose", OnErrorWindowClose);
            Application.logMessageReceivedThreaded -= Application_logMessageReceivedThreaded;
        }
    }
}
