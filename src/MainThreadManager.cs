using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainThreadManager : Singleton<MainThreadManager>
{
    readonly Queue<System.Action> queue = new Queue<System.Action>();

    public void Update()
    {
        // Drains the whole queue, including actions that callbacks post during this call.
        // Callbacks run on whichever thread calls Update.
        while (queue.Count > 0)
        {
            var action = queue.Dequeue();
            if (action != null)
            {
                action();
            }
        }
    }

    /// <summary>
    /// 在主线程同步运行回调函数
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="state"></param>
    public void Post(System.Action<object> callback, object state)
    {
        // A null callback is accepted and simply skipped when the action runs.
        queue.Enqueue(() =>
        {
            if (callback != null)
            {
                callback(state);
            }
        });
    }

    /// <summary>
    /// 在主线程同步运行回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void Post(System.Action callback)
    {
        queue.Enqueue(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }
}
