/*
 * MonoBehaviour side of a UI window that keeps the open state and layer and sequences abstract
 * hooks for subclasses. Opening activates the GameObject and runs open, refresh, then add
 * listeners; reopening an open window only refreshes; closing removes listeners before the close
 * hook.
 */
using UnityEngine;
using UnityEngine.UI;


public abstract class UGUIBaseHolder : MonoBehaviour, IUGUIBaseHolder
{
    public string Name { get { return _Name; } }
    public EWindowLayerType Layer { get; private set; }
    public bool IsOpen { get; private set; }

    [SerializeField]
    protected string _Name;

    private void Update()
    {
        // Unity calls this every frame the component is active, whether or not the window is open,
        // so OnUpdateWindow overrides must check IsOpen themselves.
        OnUpdateWindow();
    }

    public void Register(string name)
    {
        _Name = name;
        OnRegister(name);
    }

    public void OpenWindow(EWindowLayerType windowLayer, object[] paramArray)
    {
        if (IsOpen)
        {
            OnRefreshWindow();
            return;
        }
        Layer = windowLayer;
        IsOpen = true;
        this.gameObject.SetActive(true);
        OnOpenWindow(paramArray);

        OnRefreshWindow();
        OnAddListeners();
    }

    public void RefreshWindow()
    {
        OnRefreshWindow();
    }

    public void CloseWindow()
    {
        IsOpen = false;

        OnRemoveListeners();
        OnCloseWindow();
    }

    protected virtual void OnDestroy()
    {

    }

    protected abstract void OnRegister(string name);

    protected abstract void OnOpenWindow(object[] paramArray);

    protected abstract void OnRefreshWindow();

    protected abstract void OnAddListeners();

    protected abstract void OnRemoveListeners();

    protected abstract void OnUpdateWindow();

    protected abstract void OnCloseWindow();
}
