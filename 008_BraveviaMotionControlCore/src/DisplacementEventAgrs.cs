using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 轴读写 FIFO 时的位移事件参数。处理程序可以修改位移，轴随后使用修改后的值。
    /// </summary>
    public class DisplacementEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取或设置名义位移（指令位移），单位毫米。
        /// </summary>
        public double NominalDisplacement { get; set; }

        /// <summary>
        /// 获取或设置物理位移（实际位移），单位毫米。
        /// </summary>
        public double PhysicalDisplacement { get; set; }
    }

    /// <summary>
    /// 轴写下行 FIFO 时的位移事件参数。
    /// </summary>
    public class WriteDisplacementEventAgrs : DisplacementEventAgrs
    {
        /// <summary>
        /// 获取或设置写入的下行 FIFO 类型。
        /// </summary>
        public ShareDownFifoType ShareDownFifoType { get; set; }
    }

    /// <summary>
    /// 轴读上行 FIFO 时的位移事件参数。
    /// </summary>
    public class ReadDisplacementEventAgrs : DisplacementEventAgrs
    {
        /// <summary>
        /// 获取或设置读取的上行 FIFO 类型。
        /// </summary>
        public ShareUpFifoType ShareUpFifoType { get; set; }
    }
}
