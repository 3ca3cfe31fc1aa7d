namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道提示类型，说明通道进入当前状态的原因。数值与设备（状态指令、FnapSetState）一致，不可改动。
    /// </summary>
    public enum PromptType : int
    {
        /// <summary>
        /// 无提示
        /// </summary>
        None = 0,
        /// <summary>
        /// 准备运行
        /// </summary>
        BeforeRun = 1,
        /// <summary>
        /// 正常运行
        /// </summary>
        RunNormal = 2,
        /// <summary>
        /// 继续运行
        /// </summary>
        RunContinue = 3,
        /// <summary>
        /// 仿真运行
        /// </summary>
        RunSimulation = 4,
        /// <summary>
        /// 正常停止
        /// </summary>
        StopNormal = 5,
        /// <summary>
        /// 进给停止
        /// </summary>
        StopFeedStop = 6,
        /// <summary>
        /// 中止
        /// </summary>
        StopAbort = 7,
        /// <summary>
        /// 中止并报告
        /// </summary>
        StopAbortAndReport = 8,
        /// <summary>
        /// 准备暂停
        /// </summary>
        BeforePause = 9,
        /// <summary>
        /// M00 暂停
        /// </summary>
        PauseOnM00 = 10,
        /// <summary>
        /// M01 选择暂停
        /// </summary>
        PauseOnM01 = 11,
        /// <summary>
        /// 单段暂停
        /// </summary>
        PauseOnSbl = 12,
        /// <summary>
        /// 进给保持
        /// </summary>
        PauseOnFeedHold = 13,
        /// <summary>
        /// 进给倍率为零
        /// </summary>
        PauseOnZeroFrp = 14,
        /// <summary>
        /// 超出限位
        /// </summary>
        LockOutOfLimit = 15,
        /// <summary>
        /// 跟踪锁定
        /// </summary>
        LockTrack = 16,
        /// <summary>
        /// 等待计数脉冲超时（锁定）
        /// </summary>
        LockWPTimeOut = 17,
        /// <summary>
        /// 限位报警
        /// </summary>
        EstopLimitAlm = 18,
        /// <summary>
        /// 急停报警
        /// </summary>
        EstopAlm = 19,
        /// <summary>
        /// 同步急停报警
        /// </summary>
        EstopSynEstopAlm = 20,
        /// <summary>
        /// 机床报警
        /// </summary>
        EstopMachineAlm = 21,
        /// <summary>
        /// 手轮脉冲溢出
        /// </summary>
        HandwheelPulseOverflow = 22,
        /// <summary>
        /// 脉冲溢出
        /// </summary>
        EstopPulseOverflow = 23,
        /// <summary>
        /// 周期时间过长
        /// </summary>
        EstopCycleTimeTooLarge = 24,
        /// <summary>
        /// 周期时间过短
        /// </summary>
        EstopCycleTimeTooSmall = 25,
        /// <summary>
        /// 编码器错误
        /// </summary>
        EstopEncodeError = 26,
        /// <summary>
        /// 双驱误差超限
        /// </summary>
        EstopDoubleDriverErrorOutLimit = 27,
        /// <summary>
        /// 缓冲区空
        /// </summary>
        EstopBufferEmpty = 28,
        /// <summary>
        /// 等待计数脉冲超时
        /// </summary>
        EstopWPTimeOut = 29,
        /// <summary>
        /// G09准停超时
        /// </summary>
        EstopG9TimeOut = 30,
        /// <summary>
        /// 断言失败
        /// </summary>
        AssertFailed = 31,
    }
}
