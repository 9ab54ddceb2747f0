/*
 * Shows the version check's progress by copying event payloads into three widgets. Between
 * OnAddListeners and OnRemoveListeners it handles two string events, for the version and
 * description texts, and one float event, for the slider. The widget properties are assigned from
 * outside, and each handler assumes its widget is set.
 */
using UnityEngine.UI;

/// <summary>
/// Start-up window of the version check: the version text, the step description and the progress.
/// </summary>
public class VersionWindow : SingletonBaseWindow<VersionWindow>
{
    public Text _VersionText { get; set; }
    public Text _DesText { get; set; }
    public Slider _ProgressSlider { get; set; }

    protected override void OnAddListeners()
    {
        base.OnAddListeners();
        Singleton<EventBus>.Instance.AddEventHandler<string>(EventID.OnVersionRefresh, OnVersionRefresh);
        Singleton<EventBus>.Instance.AddEventHandler<string>(EventID.OnVersionDesRefresh, OnVersionDesRefresh);
        Singleton<EventBus>.Instance.AddEventHandler<float>(EventID.OnVersionProgressRefresh, OnVersionProgressRefresh);
    }

    protected override void OnRemoveListeners()
    {
        base.OnRemoveListeners();
        // Removal pairs each handler with the same event id and payload type as its registration,
        // so no handler is left on the bus after listeners are removed.
        Singleton<EventBus>.Instance.RemoveEventHandler<string>(EventID.OnVersionRefresh, OnVersionRefresh);
        Singleton<EventBus>.Instance.RemoveEventHandler<string>(EventID.OnVersionDesRefresh, OnVersionDesRefresh);
        Singleton<EventBus>.Instance.RemoveEventHandler<float>(EventID.OnVersionProgressRefresh, OnVersionProgressRefresh);
    }

    private void OnVersionRefresh(string text)
    {
        _VersionText.text = text;
    }

    private void OnVersionDesRefresh(string text)
    {
        _DesText.text = text;
    }

    private void OnVersionProgressRefresh(float progress)
    {
        // Unity's Slider clamps value to its minValue and maxValue, so the payload's range is the
        // slider's own, 0 to 1 unless configured otherwise.
        _ProgressSlider.value = progress;
    }
}
