using System;

namespace Bravevia.Utility
{
    #region 定义的枚举

    #region 参数级别

    /// <summary>
    /// Members take implicit values Manager 0, Manufacturer 1, Develop 2, so Manager has no bits
    /// set and Develop is a single value, not Manufacturer combined with anything.
    /// </summary>
    [Flags]
    public enum ParameterLevel : byte
    {
        /// <summary>
        /// 管理员
        /// </summary>
        Manager = 0,
        /// <summary>
        /// 厂商
        /// </summary>
        Manufacturer,
        /// <summary>
        /// 保留
        /// </summary>
        Develop,
    }
    #endregion

    #region 参数单位

    /// <summary>
    /// Stored as a byte with implicit numbering, so each unit's number comes from its position:
    /// None 0, Rpm 1, Length 3, Degree 8, LengthPerPulse 15.
    /// </summary>
    public enum ParameterUnit : byte
    {
        None=0,

        /// <summary>
        /// A trailing comment may list several units; the member only names the category.
        /// </summary>
        Rpm,//转/分      r/min
            ///转/秒      r/s
        BitPort,//端口选择
        Length,//长度      mm
               ///长度      0.0001mm
        VelocitySecond,//脉冲速度    pps
                       ///脉冲速度    0.1pps
                       ///电机转速    r/s
        VelocityMinute,//脉冲速度    kpps
                       ///伺服转速    r/min
                       ///电机转速    r/min
        Accelerator,//加速度      Hz/s
                    ///电机转速    r/s2
                    ///伺服转速    rpm/s
        AccAccelerator,//加速度      0.1Hz/s
        Degree,//角度        0.1°
        Time,//时间        s
        Millisecond,//毫秒        ms
        Percent,//百分比       %
        Byte,//字节
        AcceleratorDegree,//加速度       0.001s
        DegreePerPulse,//脉冲当量     0.0001°/pulse  
        LengthPerPulse,//脉冲当量     nm/pulse
        /// <summary>
        /// Reserved slots 16 to 20; a new unit should take one of these, since inserting above
        /// shifts every later number.
        /// </summary>
        NotUsed1,//保留
        NotUsed2,
        NotUsed3,
        NotUsed4,
        NotUsed5,
        VoltFactor,//电压系数    pf
        Freq,//频率        Hz
        Micrometer,//长度      um
        Radian,//弧度        rad
        RadianPerSecond,//角速度      rad/s
        ArcSecond,//角度        ″
    }

    #endregion

    #region 操作方式

    /// <summary>
    /// Show is 0, so a zeroed value means visible.
    /// </summary>
    public enum ParameterOperateWay : byte {
        Show = 0,//显示
        Hidden,//隐藏
        NotUsed1,//保留
        NotUsed2,//保留
        NotUsed3,//保留
        NotUsed4,//保留
        NotUsed5,//保留
    }
    #endregion

    #region 参数生效时间

    /// <summary>
    /// Values follow position (Load 0, Restart 1, Now 2), so reordering changes what stored bytes
    /// mean.
    /// </summary>
    public enum ParameterEffectTime : byte
    {
        /// <summary>
        /// 立即
        /// </summary>
        Load = 0,
        /// <summary>
        /// 换料
        /// </summary>
        Restart,
        /// <summary>
        /// 运行中
        /// </summary>
        Now,
        /// <summary>
        /// 保留
        /// </summary>
        Reserved1,
        /// <summary>
        /// 保留
        /// </summary>
        Reserved2,
        /// <summary>
        /// 保留
        /// </summary>
        Reserved3,
    }
    #endregion
    #endregion
}
