using UnityEngine.UI;

/// <summary>
/// Tips window opened by TipsManager; shows the text broadcast as OnShowTips.
/// </summary>
public class TWindow : SingletonBaseWindow<TWindow>
{
    public Text _TipsText { get; set; }

    protected override void OnAddListeners()
    {
        base.OnAddListeners();
        Singleton<EventBus>.Instance.AddEventHandler<string>(EventID.OnShowTips, OnShowTips);
    }

    protected override void OnRemoveListeners()
    {
        base.OnRemoveListeners();
        Singleton<EventBus>.Instance.RemoveEventHandler<string>(EventID.OnShowTips, OnShowTips);
    }

    private void OnShowTips(string content)
    {
        _TipsText.text = content;
    }
}
