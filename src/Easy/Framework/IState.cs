namespace Easy.Framework
{
    /// <summary>
    /// 状态接口
    /// </summary>
    public interface IState
    {
        //拥有当前状态的对象
        object Owner { get; }

        //状态名称
        string Name { get; }

        /// <summary>
        /// 状态注册运算
        /// </summary>
        /// <param name="go">当前状态注册的对象</param>
        void OnStateRegister(object go);

        /// <summary>
        /// 状态进入执行
        /// </summary>
        /// <param name="param">状态进入的参数</param>
        void OnStateEnter(object param = null);

        /// <summary>
        /// 每帧更新
        /// </summary>
        /// <param name="deltaTime">距离上一帧运算的时间间隔</param>
        void OnStateUpdate(float deltaTime);

        /// <summary>
        /// 状态离开执行
        /// </summary>
        void OnStateExit();

        /// <summary>
        /// 状态托管
        /// </summary>
        void OnStateResume();

        /// <summary>
        /// 状态挂起
        /// </summary>
        void OnStatePause();
    }

    /// <summary>
    /// 状态机类型
    /// </summary>
    public enum StateMachineEnum
    {
        /// <summary>
        /// Values are explicit, so reordering these members keeps each one's integer value
        /// unchanged.
        /// </summary>
        MonoStateMachine = 0,
        StateMachine = 1,
    }
}
