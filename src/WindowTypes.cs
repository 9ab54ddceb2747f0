/// <summary>
/// Layer nodes of the UI root a window can open under; WindowManager maps each to its node.
/// </summary>
public enum EWindowLayerType
{
    HUDLayer,
    PopupLayer,
    NoticeLayer,
    HigherHUDLayer,
    HigherPopupLayer,
    HigherNoticeLayer,
    LoadingLayer,
    HigherLayer,
}

/// <summary>
/// Where a window's logic lives: a BaseWindow class, or a Lua script.
/// </summary>
public enum EWindowProgramType
{
    CSharp,
    Lua,
}

public interface IUGUIBaseHolder
{
    string Name { get; }
    EWindowLayerType Layer { get; }
    bool IsOpen { get; }
    void Register(string name);
    void OpenWindow(EWindowLayerType windowLayer, object[] paramArray);
    void RefreshWindow();
    void CloseWindow();
}

public interface IBaseWindow
{
    bool IsOpen { get; }
    string Name { get; }
    UnityEngine.GameObject gameObject { get; }
    UnityEngine.Transform transform { get; }
    UnityEngine.RectTransform rectTransform { get; }
    void Register(string name, UnityEngine.GameObject go);
    void OpenWindow(object[] paramArray);
    void RefreshWindow();
    void AddListeners();
    void RemoveListeners();
    void UpdateWindow();
    void CloseWindow();
    void DestroyWindow();
}

public interface IWindowManager
{
    UnityEngine.EventSystems.EventSystem eventSystem { get; }
    UGUIBaseHolder OpenWindow(string name, object[] paramArray = null);
    UGUIBaseHolder OpenWindow(string name, EWindowLayerType layer, object[] paramArray = null);
    UGUIBaseHolder OpenWindow(string name, EWindowLayerType layer, EWindowProgramType programType, params object[] paramArray);
    void CloseWindow(string name, bool isCache = false);
    UGUIBaseHolder GetWindowHolder(string name);
    void ClearWindow();
    bool IsOpenWindow(string name);
    void SetCanvasScale(float width, float height);
    UnityEngine.Camera GetUICamera(EWindowLayerType layer);
    UnityEngine.Canvas GetUICanvas(EWindowLayerType layer);
}

/// <summary>
/// Imported statically by UGUIHolder; it holds no members yet.
/// </summary>
public static class BaseEnumExtension
{
}
