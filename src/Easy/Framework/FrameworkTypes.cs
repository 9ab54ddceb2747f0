/*
 * Holds shared framework types: how long a loaded asset stays cached, socket connection states,
 * and a parameterless timer callback that returns bool.
 */
namespace Easy.Framework
{
    /// <summary>
    /// 资源缓存方式
    /// </summary>
    public enum AssetCacheEnum
    {
        None = 0,
        CurrentScene = 1,
        DontDestroy = 2,
    }

    /// <summary>
    /// Socket连接状态
    /// </summary>
    public enum ESocketStateType
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        ConnectedError = 3,
        SendHandlerError = 4,
        /// <summary>
        /// Dispose jumps to 9, leaving 5 through 8 unused.
        /// </summary>
        Dispose = 9,
    }

    /// <summary>
    /// 定时器回调
    /// </summary>
    public delegate bool TimerDelegate();
}
