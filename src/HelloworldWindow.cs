/*
 * Example C# window that logs each lifecycle step and cycles its test image's colour every frame.
 * Its close button shuts the window through the window manager, and its test button only logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelloworldWindow : SingletonBaseWindow<HelloworldWindow>
{
	//自动绑定ui框架的控件
    public Button _Btn_Close{ get;set; }
    public Button _Btn_Test1{ get;set; }
    public Image _Img_Test{ get;set; }
	//添加你的代码，如ui事件处理，动画，数据，等

    #region 重写方法

    protected override void OnOpen(params object[] paramArray)
    {
        base.OnOpen(paramArray);
        Debug.Log("------ HelloworldWindow OnOpen!");
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();
        Debug.Log("------ HelloworldWindow OnRefresh!");
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Red, green and blue each follow a sine of Time.time at rates 1, 0.1 and 0.2, so they
        // cycle at different speeds and can go negative.
        _Img_Test.color = new Color(Mathf.Sin(Time.time), Mathf.Sin(Time.time * 0.1f), Mathf.Sin(Time.time * 0.2f));
    }

    protected override void OnAddListeners()
    {
        base.OnAddListeners();
        Debug.Log("------ HelloworldWindow OnAddListeners!");
        _Btn_Close.onClick.AddListener(_Btn_Close_Click);
        _Btn_Test1.onClick.AddListener(_Btn_Test1_Click);
    }

    protected override void OnRemoveListeners()
    {
        base.OnRemoveListeners();
        Debug.Log("------ HelloworldWindow OnRemoveListensers!");
        // The listeners added in OnAddListeners are cleared here, so a reopened window does not
        // bind them twice.
        _Btn_Close.onClick.RemoveAllListeners();
        _Btn_Test1.onClick.RemoveAllListeners();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Debug.Log("------ HelloworldWindow OnClose!");
    }

    #endregion

    #region 事件处理

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private void _Btn_Close_Click()
    {
        Debug.Log("------ HelloworldWindow _Btn_Close_Click!");
        // Uses the default isCache=false, so the window is removed from the manager and its
        // GameObject destroyed rather than hidden.
        WindowManager.Instance.CloseWindow("HelloworldWindow");
    }

    private void _Btn_Test1_Click()
    {
        Debug.Log("------ HelloworldWindow _Btn_Test1_Click!");
    }

    #endregion
}
