using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 刀具库。
    /// </summary>
    public interface ITool
    {
        /// <summary>
        /// 当前刀号。
        /// </summary>
        int Index { get; }

        /// <summary>
        /// 刀具信息表。
        /// </summary>
        List<ToolInformation> Tools { get; }
    }

    /// <summary>
    /// 主轴。
    /// </summary>
    public interface ISpindle
    {
    }

    /// <summary>
    /// 主轴端口。
    /// </summary>
    public interface ISpindlePort
    {
    }
}
