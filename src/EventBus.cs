using System;
using System.Collections.Generic;

/// <summary>
/// Named events with no argument or one typed argument. A broadcast reaches the handlers added for
/// that name with the same argument type, in the order they were added.
/// </summary>
public class EventBus : Singleton<EventBus>
{
    private readonly Dictionary<string, List<Delegate>> m_Handlers = new Dictionary<string, List<Delegate>>();

    public void AddEventHandler(string name, Action handler)
    {
        Add(name, handler);
    }

    public void AddEventHandler<T>(string name, Action<T> handler)
    {
        Add(name, handler);
    }

    public void RemoveEventHandler(string name, Action handler)
    {
        Remove(name, handler);
    }

    public void RemoveEventHandler<T>(string name, Action<T> handler)
    {
        Remove(name, handler);
    }

    public void BroadCastEvent(string name)
    {
        foreach (var handler in Snapshot(name))
        {
            (handler as Action)?.Invoke();
        }
    }

    public void BroadCastEvent<T>(string name, T arg)
    {
        foreach (var handler in Snapshot(name))
        {
            (handler as Action<T>)?.Invoke(arg);
        }
    }

    private void Add(string name, Delegate handler)
    {
        if (!m_Handlers.TryGetValue(name, out var list))
        {
            list = new List<Delegate>();
            m_Handlers.Add(name, list);
        }
        list.Add(handler);
    }

    private void Remove(string name, Delegate handler)
    {
        if (m_Handlers.TryGetValue(name, out var list))
        {
            list.Remove(handler);
        }
    }

    // Copied so a handler may add or remove handlers while the event is being sent.
    private Delegate[] Snapshot(string name)
    {
        return m_Handlers.TryGetValue(name, out var list) ? list.ToArray() : new Delegate[0];
    }
}
