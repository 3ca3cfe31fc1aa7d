using System.Windows;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 扩展的替换值集合
    /// </summary>
    public class IdeOperandCollection : FreezableCollection<IdeOperand>
    {
    }
}
