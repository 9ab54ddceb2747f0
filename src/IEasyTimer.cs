/// <summary>
/// Owner of timers added through EasyTimerEx; callbacks run only while isTimerCallback is true.
/// </summary>
public interface IEasyTimer
{
    bool isTimerCallback { get; }
}
