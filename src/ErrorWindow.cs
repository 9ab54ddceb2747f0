/*
 * Shows a captured log message and its stack trace in a content panel behind a mask. The mask is
 * hidden on open and again by the close button, and ShowError reveals it and sizes the panel to
 * the text. Destroying the window broadcasts OnErrorWindowClose on the event bus.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 错误提示界面类
/// </summary>
public class ErrorWindow : SingletonBaseWindow<ErrorWindow>
{
    #region 属性

    public RectTransform _Mask { get; set; }
    public RectTransform _Content { get; set; }
    public Button _Btn_Close { get; set; }
    public Text _TitleText { get; set; }
    public Text _ErrorText { get; set; }

    #endregion

    #region 重写方法


    protected override void OnOpen(params object[] paramArray)
    {
        base.OnOpen(paramArray);

        _Mask.gameObject.SetActive(false);
    }


    protected override void OnAddListeners()
    {
        base.OnAddListeners();

        _Btn_Close.onClick.AddListener(_Btn_Close_Click);
    }


    protected override void OnRemoveListeners()
    {
        base.OnRemoveListeners();

        _Btn_Close.onClick.RemoveAllListeners();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<EventBus>.Instance.BroadCastEvent("OnErrorWindowClose");
    }

    #endregion

    #region 事件处理

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private void _Btn_Close_Click()
    {
        _Mask.gameObject.SetActive(false);
    }

    #endregion

    #region 公共方法

    /// <summary>
    /// 显示报错
    /// </summary>
    public void ShowError(string condition, string stackTrace, LogType type)
    {
        // Returns quietly if the bound controls are not set yet.
        if (_Mask == null) return;

        _Mask.gameObject.SetActive(true);
        // The text holds the log type, the message and the stack trace, each under its own label
        // and separated by blank lines.
        _ErrorText.text = string.Format("LogType:{0}\n\ncondition:\n{1}\n\nstackTrace:\n{2}", type.ToString(), condition,
            stackTrace);

        // The content height follows the text's preferred height, and its y position is set to
        // minus half of that height; for example, a text 600 units tall gives height 600 and y
        // -300.
        _Content.sizeDelta = new Vector2(_Content.sizeDelta.x, _ErrorText.preferredHeight);
        _Content.anchoredPosition = new Vector2(0, -_Content.sizeDelta.y / 2);
    }

    #endregion
}
