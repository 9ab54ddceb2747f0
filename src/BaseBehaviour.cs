using UnityEngine;
/// <summary>
/// 继承 MonoBehaviour 的基类
/// (非场景的实例对象继承此类)
/// </summary>
public class BaseBehaviour : MonoBehaviour, IEasyTimer
{
    /// <summary>
    /// Unity's overloaded == makes this false once the object has been destroyed, so timer
    /// callbacks stop firing for dead objects.
    /// </summary>
    public bool isTimerCallback
    {
        get
        {
            return this != null;
        }
    }
}
