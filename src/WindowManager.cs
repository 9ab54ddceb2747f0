/*
 * Owns the UI root prefab and the windows opened under it. Creating the singleton loads the root,
 * which supplies two cameras, two canvases and the eight layer containers that windows are
 * parented to. Opening a window by name either reuses a cached holder or instantiates the prefab
 * under its layer container, attaches a C# or Lua holder, registers and opens it, and caches it
 * under that name. Closing a window either destroys it and drops it from the cache or hides it and
 * keeps it, and in both cases every window still open is then refreshed.
 */
using System;
using System.Collections.Generic;
using Easy.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindowManager : Singleton<WindowManager>, IWindowManager
{
    /// <summary>
    /// Name of the root prefab to load; the loaded instance is renamed to this name in brackets.
    /// </summary>
    private const string uiRootName = "UGUIRoot";
    private Transform uguiRoot;

    private Camera normalCamera;
    private Camera higherCamera;
    private Canvas canvasNormal;
    private Canvas canvasHigher;
    private CanvasScaler normalCanvasScaler;
    private CanvasScaler higherCanvasScaler;

    //普通的Camera，图层和镜头里的上层有可能存在叠加现象，采用UI相机加镜头的方式
    private Transform HUDWindow;
    private Transform PopupWindow;
    private Transform NoticeWindow;

    //点击事件得到事件系统 使用
    public EventSystem eventSystem { get; private set; }

    //上层Canvas窗口
    private Transform HigherHUDWindow;
    private Transform HigherPopupWindow;
    private Transform HigherNoticeWindow;
    private Transform LoadingWindow;
    private Transform HigherWindow;

    //UI窗口容器
    private Dictionary<string, UGUIBaseHolder> m_HolderDict = new Dictionary<string, UGUIBaseHolder>();

    protected override void OnCreate()
    {
        base.OnCreate();
        // Loading the root here fills the camera, canvas and layer fields that every other method
        // reads.
        LoadUIRoot();
    }

    /// <summary>
    /// 打开UI窗口
    /// </summary>
    public UGUIBaseHolder OpenWindow(string name, object[] paramArray = null)
    {
        // Shorthand for the HUD layer with a C# holder.
        return OpenWindow(name, EWindowLayerType.HUDLayer, EWindowProgramType.CSharp, paramArray);
    }

    /// <summary>
    /// 打开UI窗口
    /// </summary>
    /// <param name="name">窗口名称</param>
    /// <param name="layer">窗口层级</param>
    /// <param name="paramArray">参数</param>
    /// <returns></returns>
    public UGUIBaseHolder OpenWindow(string name, EWindowLayerType layer, object[] paramArray = null)
    {
        return OpenWindow(name, layer, EWindowProgramType.CSharp, paramArray);
    }
    
    public UGUIBaseHolder OpenWindow(string name, EWindowLayerType layer, EWindowProgramType programType,
        params object[] paramArray)
    {
        GameObject root = null;
        try
        {
            // A cached entry whose holder has been destroyed compares equal to null under Unity's
            // rules; that entry is dropped and the prefab is loaded again.
            if (m_HolderDict.ContainsKey(name))
            {
                var cachedHolder = m_HolderDict[name];
                if (cachedHolder != null)
                {
                    // Moved to the last sibling so it draws above the other windows in its layer.
                    cachedHolder.transform.SetAsLastSibling();
                    cachedHolder.OpenWindow(layer, paramArray);
                    return cachedHolder;
                }
                else
                {
                    m_HolderDict.Remove(name);
                }
            }

            // The prefab with the window's name is instantiated under the container for the
            // requested layer; a null result is logged and null is returned.
            root = Easy.Framework.Res.CreateObj(name, GetLayerWindow(layer));
            if (root == null)
            {
                Log.Info("load ui error! name:" + name);
                return null;
            }

            root.transform.localPosition = Vector3.zero;
            root.transform.localScale = Vector3.one;
            root.transform.localRotation = Quaternion.identity;
            RectTransform rect = root.transform as RectTransform;
            // With a zero anchored position and a zero sizeDelta, the rect takes exactly the area
            // its anchors define inside the layer container.
            rect.anchoredPosition3D = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
            root.transform.SetAsLastSibling();
            UGUIBaseHolder holder = null;
            // The holder component decides whether the window is driven by C# code or by a Lua
            // script.
            switch (programType)
            {
                case EWindowProgramType.CSharp:
                    holder = root.AddComponent<UGUIHolder>();
                    break;
                case EWindowProgramType.Lua:
                    holder = root.AddComponent<Easy.Lua.UGUILuaHolder>();
                    break;
            }
            
            // Register runs before OpenWindow, and the holder enters the cache only after both
            // return, so an exception in either leaves no entry behind.
            holder.Register(name);
            holder.OpenWindow(layer, paramArray);
            m_HolderDict.Add(name, holder);

            return holder;
        }
        catch (Exception ex)
        {
            // Failures are logged and null is returned, the same result the caller sees when the
            // prefab fails to load.
            Log.Info("OpenWindow Error! name:", name);
            Log.Error(ex);
            // The window that failed to open is not cached, so it is not left in the scene.
            if (root != null)
            {
                GameObject.Destroy(root);
            }
        }

        return null;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="name">窗口名</param>
    /// <param name="isCache">true=缓存(SetActive(false))；false=删除(Destroy)</param>
    public void CloseWindow(string name, bool isCache = false)
    {
        // Unknown names and windows that are already closed are ignored, so closing twice does
        // nothing.
        if (m_HolderDict.ContainsKey(name))
        {
            var holder = m_HolderDict[name];
            if (!holder.IsOpen) return;
            holder.CloseWindow();
            // With isCache the holder stays in the dictionary while hidden, so the next OpenWindow
            // with this name reuses it instead of loading the prefab.
            if (!isCache)
            {
                m_HolderDict.Remove(name);
                GameObject.Destroy(holder.gameObject);
            }
            else
            {
                holder.gameObject.SetActive(false);
            }

            // Every window still open gets RefreshWindow after one closes.
            RefreshAllWindowHolder();
        }
    }

    public UGUIBaseHolder GetWindowHolder(string name)
    {
        // The result may be a hidden window kept by CloseWindow with isCache; names not in the
        // cache give null.
        if (m_HolderDict.ContainsKey(name))
        {
            return m_HolderDict[name];
        }

        return null;
    }

    /// <summary>
    /// 清除所有活动窗口
    /// </summary>
    public void ClearWindow()
    {
        try
        {
            // Each holder is closed before its GameObject is destroyed, and the dictionary is
            // cleared afterwards, so open and cached windows alike are forgotten.
            foreach (var node in m_HolderDict.Values)
            {
                if (node != null)
                {
                    node.CloseWindow();
                    if (node.gameObject != null)
                    {
                        GameObject.Destroy(node.gameObject);
                    }
                }
            }

            m_HolderDict.Clear();
        }
        catch (Exception ex)
        {
            // Any exception is logged as a warning and not rethrown.
            Log.Warning("WindowManager - ClearWindow. error: ", ex);
        }
    }

    public bool IsOpenWindow(string name)
    {
        // Names that were never opened, or were removed on close, report false.
        var holder = GetUGUIHolder(name);
        if (holder != null)
        {
            return holder.IsOpen;
        }

        return false;
    }

    public void SetCanvasScale(float width, float height)
    {
        Vector2 vector = new Vector2(width, height);
        // Both canvases share one reference resolution, so the normal and higher layers scale
        // alike.
        this.normalCanvasScaler.referenceResolution = vector;
        this.higherCanvasScaler.referenceResolution = vector;
    }

    public Camera GetUICamera(EWindowLayerType layer)
    {
        // The first three layers render through the normal camera and the other five through the
        // higher camera; any other value falls back to the normal camera.
        switch (layer)
        {
            case EWindowLayerType.HUDLayer:
            case EWindowLayerType.PopupLayer:
            case EWindowLayerType.NoticeLayer:
                return this.normalCamera;
            case EWindowLayerType.HigherHUDLayer:
            case EWindowLayerType.HigherPopupLayer:
            case EWindowLayerType.HigherNoticeLayer:
            case EWindowLayerType.LoadingLayer:
            case EWindowLayerType.HigherLayer:
                return this.higherCamera;
        }

        return normalCamera;
    }

    public Canvas GetUICanvas(EWindowLayerType layer)
    {
        // Same split as GetUICamera, returning the matching canvas instead.
        switch (layer)
        {
            case EWindowLayerType.HUDLayer:
            case EWindowLayerType.PopupLayer:
            case EWindowLayerType.NoticeLayer:
                return this.canvasNormal;
            case EWindowLayerType.HigherHUDLayer:
            case EWindowLayerType.HigherPopupLayer:
            case EWindowLayerType.HigherNoticeLayer:
            case EWindowLayerType.LoadingLayer:
            case EWindowLayerType.HigherLayer:
                return this.canvasHigher;
        }

        return canvasNormal;
    }

    private void RefreshAllWindowHolder()
    {
        foreach (var holder in m_HolderDict.Values)
        {
            if (holder.IsOpen)
            {
                holder.RefreshWindow();
            }
        }
    }

    private UGUIBaseHolder GetPopWindowHolder(EWindowLayerType layer)
    {
        // Returns the holder on the last child of a layer container, which is the window drawn on
        // top there, or null if the container is empty. The higher HUD, popup and notice layers
        // have no case and give null.
        switch (layer)
        {
            case EWindowLayerType.HUDLayer:
                return HUDWindow.childCount > 0
                    ? HUDWindow.GetChild(HUDWindow.childCount - 1).GetComponent<UGUIBaseHolder>()
                    : null;
            case EWindowLayerType.PopupLayer:
                return PopupWindow.childCount > 0
                    ? PopupWindow.GetChild(PopupWindow.childCount - 1).GetComponent<UGUIBaseHolder>()
                    : null;
            case EWindowLayerType.NoticeLayer:
                return NoticeWindow.childCount > 0
                    ? NoticeWindow.GetChild(NoticeWindow.childCount - 1).GetComponent<UGUIBaseHolder>()
                    : null;
            case EWindowLayerType.LoadingLayer:
                return LoadingWindow.childCount > 0
                    ? LoadingWindow.GetChild(LoadingWindow.childCount - 1).GetComponent<UGUIBaseHolder>()
                    : null;
            case EWindowLayerType.HigherLayer:
                return HigherWindow.childCount > 0
                    ? HigherWindow.GetChild(HigherWindow.childCount - 1).GetComponent<UGUIBaseHolder>()
                    : null;
        }

        return null;
    }

    /// <summary>
    /// 获取UI窗口脚本
    /// </summary>
    private UGUIBaseHolder GetUGUIHolder(string name)
    {
        if (m_HolderDict.ContainsKey(name))
        {
            return m_HolderDict[name];
        }

        return null;
    }

    private Transform GetLayerWindow(EWindowLayerType layer)
    {
        // Maps each layer to its container; values with no case fall back to the HUD container.
        switch (layer)
        {
            case EWindowLayerType.HUDLayer:
                return this.HUDWindow;
            case EWindowLayerType.PopupLayer:
                return this.PopupWindow;
            case EWindowLayerType.NoticeLayer:
                return this.NoticeWindow;
            case EWindowLayerType.HigherHUDLayer:
                return this.HigherHUDWindow;
            case EWindowLayerType.HigherPopupLayer:
                return this.HigherPopupWindow;
            case EWindowLayerType.HigherNoticeLayer:
                return this.HigherNoticeWindow;
            case EWindowLayerType.LoadingLayer:
                return this.LoadingWindow;
            case EWindowLayerType.HigherLayer:
                return this.HigherWindow;
        }

        return HUDWindow;
    }

    /// <summary>
    /// 加载UI根节点
    /// </summary>
    private void LoadUIRoot()
    {
        // A leftover root from an earlier session, renamed as below, is replaced so that only one
        // UI root exists.
        var oldRoot = GameObject.Find("[" + uiRootName + "]");
        if (oldRoot != null)
        {
            GameObject.Destroy(oldRoot);
        }

        var rootGo = Easy.Framework.Res.CreateObj(uiRootName);
        if (rootGo == null)
        {
            Debug.LogError("Load ui root error! Name:UGUIRoot");
            return;
        }

        uguiRoot = rootGo.transform;
        // The instance is renamed, so later GameObject.Find calls for "UGUIRoot" no longer match
        // it; the next LoadUIRoot looks for this name.
        uguiRoot.name = "[UGUIRoot]";
        // Because the root survives scene loads, a later LoadUIRoot finds it under its bracketed
        // name and destroys it before loading a new one.
        MonoBehaviour.DontDestroyOnLoad(uguiRoot.gameObject);
        uguiRoot.position = new Vector3(0, 100, 0);
        // The event system is taken from the root's children and exposed through eventSystem.
        eventSystem = uguiRoot.GetComponentInChildren<EventSystem>();
        // These child names must exist in the root prefab: two cameras, the two canvases, three
        // layer containers under CanvasNormal and five under CanvasHigher.
        normalCamera = uguiRoot.Find("UICameraNormal").GetComponent<Camera>();
        higherCamera = uguiRoot.Find("UICameraHigher").GetComponent<Camera>();
        Transform cavasNormalTr = uguiRoot.Find("CanvasNormal");
        Transform cavasHigherTr = uguiRoot.Find("CanvasHigher");
        canvasNormal = cavasNormalTr.GetComponent<Canvas>();
        canvasHigher = cavasHigherTr.GetComponent<Canvas>();
        normalCanvasScaler = cavasNormalTr.GetComponent<CanvasScaler>();
        higherCanvasScaler = cavasHigherTr.GetComponent<CanvasScaler>();
        this.HUDWindow = cavasNormalTr.Find("HUDWindow");
        this.PopupWindow = cavasNormalTr.Find("PopupWindow");
        this.NoticeWindow = cavasNormalTr.Find("NoticeWindow");
        this.HigherHUDWindow = cavasHigherTr.Find("HigherHUDWindow");
        this.HigherPopupWindow = cavasHigherTr.Find("HigherPopupWindow");
        this.HigherNoticeWindow = cavasHigherTr.Find("HigherNoticeWindow");
        this.LoadingWindow = cavasHigherTr.Find("LoadingWindow");
        this.HigherWindow = cavasHigherTr.Find("HigherWindow");
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        // Every cached window is destroyed and the cache emptied before the root itself is
        // destroyed.
        foreach (var holder in m_HolderDict.Values)
        {
            if (holder != null)
            {
                GameObject.Destroy(holder.gameObject);
            }
        }

        m_HolderDict.Clear();
        if (uguiRoot != null)
        {
            GameObject.Destroy(uguiRoot.gameObject);
        }
    }
}
