/*
 * Holds the logic side of a UI window as a plain object bound to a scene GameObject, apart from
 * the MonoBehaviour that drives it. Register must run first: it stores the GameObject, Transform
 * and RectTransform, then lets subclasses bind UI fields. The public open, refresh, update, close
 * and destroy calls each forward to a protected virtual hook, and IsOpen also decides whether
 * timer callbacks fire.
 */
using UnityEngine;
using UnityEngine.UI;
using Easy.Framework;

public class BaseWindow : IBaseWindow, IEasyTimer
{
    /// <summary>
    /// timer 是否回调
    /// </summary>
    public bool isTimerCallback => IsOpen;

    /// <summary>
    /// 窗口是否为打开状态
    /// </summary>
    public bool IsOpen { get; private set; }
    public GameObject gameObject { get; private set; }
    public Transform transform { get; private set; }
    public RectTransform rectTransform { get; private set; }
    public string Name { get; private set; }

    public void Register(string name, GameObject go)
    {
        Name = name;
        gameObject = go;
        transform = go.transform;
        // The as cast yields null when the GameObject carries a plain Transform rather than a
        // RectTransform.
        rectTransform = transform as RectTransform;

        // Runs after the fields above are set, so overrides that bind UI can already use
        // gameObject.
        OnAutoSetUIProperty();
    }

    public void OpenWindow(object[] paramArray)
    {
        // IsOpen flips before OnOpen so timer callbacks and the override already see the window as
        // open.
        IsOpen = true;
        OnOpen(paramArray);
    }

    public void RefreshWindow()
    {
        OnRefresh();
    }

    public void AddListeners()
    {
        OnAddListeners();
    }

    public void RemoveListeners()
    {
        OnRemoveListeners();
    }

    public void UpdateWindow()
    {
        OnUpdate();
    }

    public void CloseWindow()
    {
        IsOpen = false;
        OnClose();
    }

    public void DestroyWindow()
    {
        OnDestroy();
    }

    private void EnableMask()
    {
        this.gameObject.AddComponentEx<Image>().color = new Color(0, 0, 0, 0.5f);
    }

    #region Override Methods

    protected virtual void OnAutoSetUIProperty() { }
    protected virtual void OnOpen(params object[] paramArray) { }
    protected virtual void OnRefresh() { }
    protected virtual void OnUpdate() { }
    protected virtual void OnClose() { }
    protected virtual void OnAddListeners() { }
    protected virtual void OnRemoveListeners() { }
    protected virtual void OnDestroy() { }

    #endregion

    protected void AutoSetUIProperty<T>(T view)
    {
        // Does nothing before Register has set gameObject or when no view object is given.
        if (gameObject != null && view != null)
        {
            ToolHelper.AutoSetUIProperty(view, gameObject);
        }
    }


}
