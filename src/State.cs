/// <summary>
/// 有限状态机运用案例
/// </summary>

public enum State {
    /// <summary>
    /// 没状态
    /// </summary>
    None,
    /// <summary>
    /// 原地休息
    /// </summary>
    StandIdle,
    /// <summary>
    /// 向前跑
    /// </summary>
    RunForward,
    //攀爬左右墙壁
    SideWayClimbWall,

}
