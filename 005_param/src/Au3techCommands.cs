using System.Windows.Input;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 激光头（FTCAu3tech）的命令，按名称从 MCCommands 获取
    /// </summary>
    public static class Au3techCommands
    {
        /// <summary>
        /// 向激光头发送按键码（如 13 确认、27 取消）
        /// </summary>
        public static ICommand Au3techCommunicatBtnCmd
        {
            get { return MCCommands.GetCommand("Au3techCommunicatBtnCommand"); }
        }
    }
}
