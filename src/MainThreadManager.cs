using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainThreadManager : Singleton<MainThreadManager>
{
    readonly Queue<System.Action> queue = new Queue<System.Action>();

    public void Update()
    {
        // Drains the whole queue, including actions that callbacks post during this call.
        // Callbacks run on whichever thread calls Update. The queue is locked because other
        // threads post to it while this runs.
        while (true)
        {
            System.Action action;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    break;
                }
                action = queue.Dequeue();
            }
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
        Enqueue(() =>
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
        Enqueue(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    private void Enqueue(System.Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }
}
