using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 运动方向。数值即方向符号（-1、0、1），参与计算并存入参数。
    /// </summary>
    public enum Direction : int
    {
        /// <summary>
        /// 负向
        /// </summary>
        Negative = -1,
        /// <summary>
        /// 无方向：停止；作为限位查询条件时表示正负两个方向
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// 正向
        /// </summary>
        Positive = 1,
    }

    /// <summary>
    /// 工件坐标系。数值 0～5 是偏移表的列号，也是工件坐标系指令中的编号。
    /// </summary>
    public enum WorkcoorType : int
    {
        /// <summary>
        /// G54
        /// </summary>
        G54 = 0,
        /// <summary>
        /// G55
        /// </summary>
        G55 = 1,
        /// <summary>
        /// G56
        /// </summary>
        G56 = 2,
        /// <summary>
        /// G57
        /// </summary>
        G57 = 3,
        /// <summary>
        /// G58
        /// </summary>
        G58 = 4,
        /// <summary>
        /// G59
        /// </summary>
        G59 = 5,
    }

    /// <summary>
    /// 下行（下发给设备的）FIFO 类型。数值用作数组下标，并传给设备。
    /// </summary>
    public enum ShareDownFifoType : int
    {
        /// <summary>
        /// 普通运动
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 暂停时的抬落（PauseMotion）
        /// </summary>
        Pause = 1,
        /// <summary>
        /// 增量点动（JiggleMotion）
        /// </summary>
        Jiggle = 2,
    }

    /// <summary>
    /// 上行（设备返回的）FIFO 类型。
    /// </summary>
    public enum ShareUpFifoType : int
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 0,
    }

    /// <summary>
    /// 运动帧标志，写入运动指令的一个字节，可由配置的数值整体替换。
    /// </summary>
    [Flags]
    public enum MotionType : byte
    {
        /// <summary>
        /// 非 G00 运动
        /// </summary>
        Gxx = 0x01,
        /// <summary>
        /// 首帧
        /// </summary>
        First = 0x02,
        /// <summary>
        /// 进给倍率固定为 100%
        /// </summary>
        FrpIs100 = 0x04,
        /// <summary>
        /// 直线插补
        /// </summary>
        G01 = 0x08,
        /// <summary>
        /// 一段运动的开始
        /// </summary>
        LoopBegin = 0x10,
    }

    /// <summary>
    /// 结束指令的类型。
    /// </summary>
    public enum EndType : int
    {
        /// <summary>
        /// 正常结束
        /// </summary>
        NormalEnd = 0,
        /// <summary>
        /// 程序出错结束
        /// </summary>
        ErrorEnd = 1,
    }

    /// <summary>
    /// 暂停动作状态指令的类型。
    /// </summary>
    public enum PauseStateType : int
    {
        /// <summary>
        /// 停止暂停动作，轴落回
        /// </summary>
        Stop = 0,
        /// <summary>
        /// 暂停时轴抬起
        /// </summary>
        Up = 1,
    }

    /// <summary>
    /// 暂停时轴的抬起方式，存入参数。
    /// </summary>
    public enum PauseMotionOption : int
    {
        /// <summary>
        /// 不抬起
        /// </summary>
        None = 0,
        /// <summary>
        /// 按偏移距离抬起
        /// </summary>
        Offset = 1,
        /// <summary>
        /// 抬起到机械坐标
        /// </summary>
        MachCoor = 2,
        /// <summary>
        /// 抬起到工件坐标
        /// </summary>
        Workcoor = 3,
    }

    /// <summary>
    /// 轴误差补偿模式，存入参数（可选 0、1、2）。
    /// </summary>
    public enum AxisErrorCompensationMode : int
    {
        /// <summary>
        /// 闭环，不做软件补偿
        /// </summary>
        ClosedLoop = 0,
        /// <summary>
        /// 反向间隙补偿
        /// </summary>
        Backlash = 1,
        /// <summary>
        /// 螺距误差补偿（误差文件）
        /// </summary>
        AxisError = 2,
    }
}
