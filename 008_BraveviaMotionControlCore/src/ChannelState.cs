namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道状态。数值与设备（状态指令、FnapSetState）一致，不可改动。
    /// </summary>
    public enum ChannelState : int
    {
        /// <summary>
        /// 无效
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// 空闲
        /// </summary>
        Idle = 1,
        /// <summary>
        /// 暂停
        /// </summary>
        Pausing = 2,
        /// <summary>
        /// 锁定
        /// </summary>
        Lock = 3,
        /// <summary>
        /// 急停
        /// </summary>
        Estop = 4,
        /// <summary>
        /// 减速
        /// </summary>
        Braking = 5,
        /// <summary>
        /// 启动
        /// </summary>
        Cranking = 6,
        /// <summary>
        /// 运行
        /// </summary>
        Running = 7,
        /// <summary>
        /// 上升
        /// </summary>
        Rising = 8,
        /// <summary>
        /// 下降
        /// </summary>
        Falling = 9,
    }
}
