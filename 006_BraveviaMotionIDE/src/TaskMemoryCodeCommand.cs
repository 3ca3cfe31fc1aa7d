/*
 * Runs a block of code text held in memory through the task's motion, for motions that take either
 * one code string or several. CanExecute allows a fresh run on an idle channel. When CanContinue
 * is set, it also allows resuming a paused run of the same motion and code. Execute continues a
 * paused channel; otherwise it hands the parameter text to the motion and enters it. CanContinue
 * defaults to true and can be overridden by a CanContinue attribute in Build.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    ///<summary>执行代码块(TaskSimulation和TaskReal均可用)</summary>
    public class TaskMemoryCodeCommand : TaskCommandAbstract
    {
        ///<summary>构造函数</summary>
        public TaskMemoryCodeCommand()
        {
            this.CanContinue = true;
        }

        ///<summary>运行是否允许继续?默认为true</summary>
        public Boolean CanContinue { get; set; }
        /// <summary>是否按钮被引用 通过InternalVariable判断</summary>
        public override bool IsRefered
        {
            get
            {
                // With no internal reference variable, the button counts as unreferenced.
                if (this.IsInteralRefered == null)
                {
                    return false;
                }
                else
                {
                    return (bool)this.IsInteralRefered.Value;
                }
            }
        }

        /// <summary>解析控件属性保存到路由器中</summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                System.Xml.XmlElement element = addInType.Element;
                String canContinueStr = element.GetAttribute("CanContinue");
                if (!String.IsNullOrWhiteSpace(canContinueStr))
                {
                    // Convert.ChangeType accepts "true" or "false" in any case; any other text
                    // throws, which skips base.Build and makes Build return false.
                    this.CanContinue = (Boolean)Convert.ChangeType(canContinueStr, typeof(Boolean));
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {

            }
            return false;
        }

        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            AbstractTask task = this.AbstrackTask;
            AbstractTaskMotion motion = this.AbstractTaskMotion;
            ITaskMemoryCode memoryCodeMotion = motion as ITaskMemoryCode;
            ITaskMultipleMemoryCode mumemoryCodeMotion = motion as ITaskMultipleMemoryCode;
            string code = parameter as string;
            string commandInput = parameter != null ? (string)parameter : string.Empty;

            // A single-code motion needs a non-blank string parameter, while a multiple-code
            // motion accepts any parameter. On a paused channel the parameter must equal the
            // running code: when paused on "G01 X10", the parameter "G01 X10" enables the command
            // and any other text disables it.
            if (base.CanExecute(parameter)
                && task.Owner != null
                && motion != null
                && ((memoryCodeMotion != null && code != null && !String.IsNullOrWhiteSpace(code)) || mumemoryCodeMotion != null) &&
                (ChannelStateHelper.IsIdle(task.Owner.ChannelState)
                || (this.CanContinue && ChannelStateHelper.IsPause(motion.Owner.ChannelState)
                    && motion.Owner.CurrentMotion == motion//相等表示只有一个控件在控制代码块的执行,否则控件之间可能会相互干扰。
                    && ((memoryCodeMotion != null && memoryCodeMotion.MemoryCode == code)
                    || (mumemoryCodeMotion != null && mumemoryCodeMotion.CurrentCode == commandInput)))))
            {
                // If this command is referenced, it is enabled only while the channel owner is
                // referenced as well.
                return this.AbstrackTask.Owner.IsRefered || !this.IsRefered;
            }

            return false;
        }





        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            // A paused channel is continued whatever the parameter is, matching the paused case in
            // CanExecute.
            if (base.AbstractTaskMotion.Owner.ChannelState == ChannelState.Pausing)
            {
                base.AbstractTaskMotion.Owner.Continue();
            }
            else
            {
                // A motion that implements both interfaces takes the multiple-code path.
                if (this.AbstractTaskMotion is ITaskMultipleMemoryCode)
                {
                    ITaskMultipleMemoryCode mumemoryCodeMotion = this.AbstractTaskMotion as ITaskMultipleMemoryCode;
                    //有参数
                    if (parameter != null && mumemoryCodeMotion != null)
                    {
                        mumemoryCodeMotion.Run((string)parameter);
                    }
                    else
                    {
                        this.AbstractTaskMotion.Enter();
                    }
                }
                else
                {
                    ITaskMemoryCode memoryCodeMotion = this.AbstractTaskMotion as ITaskMemoryCode;
                    // For a single-code motion, a null parameter does nothing.
                    if (parameter != null && memoryCodeMotion != null)
                    {
                        memoryCodeMotion.MemoryCode = parameter.ToString();
                        this.AbstractTaskMotion.Enter();
                    }
                }
            }
        }
    }
}
