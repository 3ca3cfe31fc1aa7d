namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 向设备申请的资源类型（FnapResourceAlloc）。数值传给设备，不可改动。
    /// </summary>
    public enum ResourceType : int
    {
        /// <summary>
        /// 通道
        /// </summary>
        Channel = 0,
        /// <summary>
        /// 轴
        /// </summary>
        Axis = 1,
        /// <summary>
        /// 轴反馈（编码器计数）
        /// </summary>
        AxisFeedback = 2,
        /// <summary>
        /// 模拟量端口
        /// </summary>
        AnalogPort = 3,
        /// <summary>
        /// 共享计数器
        /// </summary>
        ShareCounter = 4,
        /// <summary>
        /// 串口
        /// </summary>
        Uart = 5,
    }

    /// <summary>
    /// 轴编码器类型（FnapConfigureAxisFeedback）。数值传给设备。
    /// </summary>
    public enum AxisEncoderType : int
    {
        /// <summary>
        /// 反馈编码器
        /// </summary>
        Feedback = 0,
    }

    /// <summary>
    /// 模拟量端口类型，由配置的 AnalogPortType 属性给出。数值传给设备。
    /// </summary>
    public enum AnalogPortType : int
    {
        /// <summary>
        /// 输出（默认，主轴转速等）
        /// </summary>
        Output = 0,
        /// <summary>
        /// 输入
        /// </summary>
        Input = 1,
    }

    /// <summary>
    /// 模拟量端口的数据长度，决定使用哪几个地址。数值传给设备。
    /// </summary>
    public enum AnalogPortLength : int
    {
        /// <summary>
        /// 位：Address1 为地址，Offset 为位偏移
        /// </summary>
        Bit = 0,
        /// <summary>
        /// 字节：Address1
        /// </summary>
        Byte = 1,
        /// <summary>
        /// 字：Address1、Address2
        /// </summary>
        Word = 2,
        /// <summary>
        /// 双字：Address1～Address4
        /// </summary>
        Dword = 3,
        /// <summary>
        /// 共享计数：Address1 为输出地址，Address2 为输入地址
        /// </summary>
        ShareCount = 4,
    }

    /// <summary>
    /// 设备错误码类型。数值 n 对应设备消息 ID 0x00ff0000 + n，顺序与 DeviceErrorCode 的表一致。
    /// </summary>
    internal enum DeviceErrorCodeType : int
    {
        /// <summary>
        /// 设备名称为空
        /// </summary>
        DeviceNameNull = 0,
        /// <summary>
        /// 设备名称过长
        /// </summary>
        DeviceNameTooLong = 1,
        /// <summary>
        /// 设备GUID为空
        /// </summary>
        DeviceGuidNull = 2,
        /// <summary>
        /// 仿真设备为空
        /// </summary>
        DeviceSimuNull = 3,
        /// <summary>
        /// 打开设备失败
        /// </summary>
        DeviceOpenFaile = 4,
        /// <summary>
        /// 驱动程序版本校验失败
        /// </summary>
        DriveCheckVersionFaile = 5,
        /// <summary>
        /// 获取驱动程序版本失败
        /// </summary>
        DriveGetVersionFaile = 6,
        /// <summary>
        /// 获取驱动程序OEM版本失败
        /// </summary>
        DriveGetOemVersionFaile = 7,
        /// <summary>
        /// 检测到调试器
        /// </summary>
        SystemAntiDebug = 8,
        /// <summary>
        /// 找不到系统CTS文件
        /// </summary>
        SystemCtsNotFound = 9,
        /// <summary>
        /// 系统CTS文件已被修改
        /// </summary>
        SystemCtsFileChange = 10,
        /// <summary>
        /// 系统签名文件已被修改
        /// </summary>
        SystemSignatureFileChange = 11,
        /// <summary>
        /// 找不到板卡
        /// </summary>
        BoardNotFound = 12,
        /// <summary>
        /// 板卡类型错误
        /// </summary>
        BoardNotClassError = 13,
        /// <summary>
        /// 板卡已过期
        /// </summary>
        BoardExpired = 14,
        /// <summary>
        /// 板卡OEM授权已过期
        /// </summary>
        BoardOemExired = 15,
        /// <summary>
        /// 板卡运行时间已到期
        /// </summary>
        BoardRunExired = 16,
        /// <summary>
        /// 找不到加密锁
        /// </summary>
        SentineHaspNull = 17,
        /// <summary>
        /// 板卡EEPROM错误
        /// </summary>
        EepromError = 18,
        /// <summary>
        /// 板卡MASE错误
        /// </summary>
        MaseError = 19,
    }
}
