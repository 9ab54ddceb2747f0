/*
 * Concrete holder that forwards each lifecycle hook to a BaseWindow fetched from WindowContainer
 * by the registered name and bound to this holder's GameObject. The forwarding hooks skip silently
 * when baseWindow is null.
 */
using UnityEngine;
using UnityEngine.UI;
using Easy.Framework;
using static BaseEnumExtension;

public class UGUIHolder : UGUIBaseHolder
{
    protected BaseWindow baseWindow;

    protected override void OnRegister(string name)
    {
        baseWindow = WindowContainer.GetWindow(name);
        baseWindow.Register(name, gameObject);
    }

    protected override void OnOpenWindow(object[] paramArray)
    {
        if (baseWindow != null)
        {
            baseWindow.OpenWindow(paramArray);
        }
    }

    protected override void OnRefreshWindow()
    {
        if (baseWindow != null)
        {
            baseWindow.RefreshWindow();
        }
    }

    protected override void OnAddListeners()
    {
        if (baseWindow != null)
        {
            baseWindow.AddListeners();
        }
    }

    protected override void OnRemoveListeners()
    {
        if (baseWindow != null)
        {
            baseWindow.RemoveListeners();
        }
    }

    protected override void OnUpdateWindow()
    {
        // Unity's Update reaches here every frame, so the IsOpen check keeps a closed window's
        // OnUpdate from running.
        if (null != baseWindow && IsOpen)
        {
            baseWindow.UpdateWindow();
        }
    }

    protected override void OnCloseWindow()
    {
        if (baseWindow != null)
        {
            baseWindow.CloseWindow();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (baseWindow != null)
        {
            // Lets the plain window object react when Unity destroys the holder's GameObject.
            baseWindow.DestroyWindow();
        }
    }
}
