/// <summary>
/// 继承类的基类
/// (必须继承此基础类才能用所有属性)
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T _Instance = null;

    /// <summary>
    /// Created on first access through CreateInstance, which also runs OnCreate.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (Singleton<T>._Instance == null)
            {
                CreateInstance();
            }
            return Singleton<T>._Instance;
        }
    }

    public static void CreateInstance()
    {
        if (Singleton<T>._Instance == null)
        {
            // OnCreate then runs through a cast to Singleton<T>, which requires T to derive from
            // Singleton<T>.
            Singleton<T>._Instance = new T();
            (Singleton<T>._Instance as Singleton<T>).OnCreate();
        }
    }

    public static void DestroyInstance()
    {
        if (Singleton<T>._Instance != null)
        {
            (Singleton<T>._Instance as Singleton<T>).OnDispose();
            // Cleared after OnDispose, so OnDispose can still reach Instance; the next access
            // builds a new one.
            Singleton<T>._Instance = null;
        }
    }

    public static bool HasInstance()
    {
        return Singleton<T>._Instance != null;
    }

    protected virtual void OnCreate()
    {

    }

    protected virtual void OnDispose()
    {

    }
}
