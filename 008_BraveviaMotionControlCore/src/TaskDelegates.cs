namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 解析任务指令的处理程序。处理了指令的程序应将 <see cref="TaskParserCommandEventAgrs.IsProcessed"/> 置为 true。
    /// </summary>
    /// <param name="sender">引发事件的任务运动。</param>
    /// <param name="e">指令及其处理结果。</param>
    public delegate void TaskParserCommand(object sender, TaskParserCommandEventAgrs e);

    /// <summary>
    /// 任务当前运动改变的处理程序。
    /// </summary>
    /// <param name="sender">引发事件的任务。</param>
    /// <param name="e">改变前后的运动。</param>
    public delegate void TaskMotionChangeEventHandler(object sender, TaskMotionChangeAgrs e);
}
