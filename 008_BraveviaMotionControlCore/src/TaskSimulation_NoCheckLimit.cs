using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 仿真功能此处案 和 基本的没有区别 为了可以直接配置更改成 无视限位的仿真
    /// </summary>
    public class TaskSimulation_NoCheckLimit : TaskSimulation
    {
        public TaskSimulation_NoCheckLimit()
        {

        }
    }
}
