/*
 * Generic MonoBehaviour singleton. On first access, Instance creates a GameObject named after T
 * and adds T. Awake stores the component as the instance, may keep it across scene loads, then
 * runs AddListeners and Init. OnDestroy removes the listeners.
 */
using UnityEngine;

/// <summary>
/// 继承Mono的单例基类
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : Component
{
    private static T _Instance = null;

    public static T Instance
    {
        get
        {
            if (MonoSingleton<T>._Instance == null)
            {
                CreateInstance();
            }
            return MonoSingleton<T>._Instance;
        }
    }

    public static void CreateInstance()
    {
        if (MonoSingleton<T>._Instance == null)
        {
            GameObject go = new GameObject(typeof(T).Name);
            // AddComponent runs Awake immediately on this active object, so _Instance is already
            // set when this assignment repeats it.
            MonoSingleton<T>._Instance = go.AddComponent<T>();
        }
    }

    public static void DestroyInstance()
    {
        if (MonoSingleton<T>._Instance != null)
        {
            Destroy(MonoSingleton<T>._Instance.gameObject);
        }
        // Cleared right away because Destroy only takes effect at the end of the frame.
        MonoSingleton<T>._Instance = null;
    }

    public static bool HasInstance()
    {
        return MonoSingleton<T>._Instance != null;
    }

    protected virtual void Awake()
    {
        MonoSingleton<T>._Instance = this as T;
        // Calls the overridable instance method of this name; a subclass returns false to stay
        // with its scene.
        if (this.DontDestroyOnLoad())
        {
            DontDestroyOnLoad(this.gameObject);
        }
        AddListeners();
        Init();
    }

    protected virtual void Init()
    {

    }

    protected virtual void OnDestroy()
    {
        RemoveListeners();
        // Clears the instance only when the destroyed object is the current one.
        if (MonoSingleton<T>._Instance == this as T)
        {
            MonoSingleton<T>._Instance = null;
        }
    }

    protected virtual void AddListeners()
    {

    }

    protected virtual void RemoveListeners()
    {

    }

    protected virtual bool DontDestroyOnLoad()
    {
        return true;
    }
}
