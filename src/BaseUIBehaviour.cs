using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 继承 MonoBehaviour 的 UI 基类
/// (继承 RectTransform / UGUI 的实例对象)
/// </summary>
public class BaseUIBehaviour : MonoBehaviour, IEasyTimer
{
    private RectTransform _rectTransform = null;
    /// <summary>
    /// 缓存 BaseUIBehaviour 的 RectTransform 
    /// </summary>
    public RectTransform rectTransform
    {
        get
        {
            // Cached with a lazy fallback so the property also works before Awake runs. Without a
            // RectTransform it stays null and is looked up again each time.
            if(_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }
            return _rectTransform;
        }
    }

    public bool isTimerCallback
    {
        get
        {
            // False after destruction through Unity's null check, which lets timers skip callbacks
            // to destroyed UI.
            return this != null;
        }
    }

    protected virtual void Awake()
    {
        _rectTransform = transform as RectTransform;
    }
}
