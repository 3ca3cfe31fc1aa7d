/*
 * Starts the task's motion or continues its paused run, for simulated and real motions alike.
 * CanExecute accepts three cases. Execute continues the channel when it is paused on this motion
 * and otherwise enters the motion. CanPauseContinue, false unless a Build attribute sets it,
 * enables the first case.
 */
using System;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    ///<summary>启动或继续(TaskSimulation和TaskReal均可用)</summary>
    public class TaskStartOrContineCommand : TaskCommandAbstract
    {
        ///<summary>是否可以暂停继续</summary>
        public Boolean CanPauseContinue { get; set; }

        ///<summary>构造函数</summary>
        public TaskStartOrContineCommand()
        {
            this.CanPauseContinue = false;
        }

        ///<summary>解析控件属性保存到路由器中</summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                System.Xml.XmlElement element = addInType.Element;
                String canPauseContinue = element.GetAttribute("CanPauseContinue");
                if (!String.IsNullOrWhiteSpace(canPauseContinue))
                {
                    this.CanPauseContinue = (Boolean)Convert.ChangeType(canPauseContinue, typeof(Boolean));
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
            // The command is enabled when any of these holds: the channel is Pausing and
            // CanPauseContinue is set; a file is loaded, the reference rule passes, the motion is
            // real and the channel is Idle; or the channel is Pausing on this motion while the
            // motion is not leaving. The third case does not require a loaded file.
            return base.CanExecute(parameter)
                   && this.AbstractTaskMotion != null
                   && this.AbstrackTask.Owner != null &&
                ((this.AbstrackTask.Owner.ChannelState == ChannelState.Pausing && this.CanPauseContinue) ||//ContinueCycle
                  (this.AbstrackTask.CodeFileInformation.IsLoad
                   && ((this.AbstrackTask.Owner.IsRefered || !this.IsRefered)
                       && (this.AbstractTaskMotion != null && this.AbstractTaskMotion is ITaskReal
                       && this.AbstrackTask.Owner.ChannelState == ChannelState.Idle))//ContinueMachine
                       || ((this.AbstrackTask.Owner.ChannelState == ChannelState.Pausing
                               && this.AbstrackTask.Owner.CurrentMotion == this.AbstractTaskMotion
                               && this.AbstractTaskMotion.IsLeaving == false))));//Resume
        }

        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            // If the command was enabled only through the CanPauseContinue case while another
            // motion is paused, this test fails and Enter is called on this motion.
            if (this.AbstractTaskMotion.Owner.ChannelState == ChannelState.Pausing &&
                  this.AbstractTaskMotion.Owner.CurrentMotion == this.AbstractTaskMotion &&
                  this.AbstractTaskMotion.IsLeaving == false)
            {
                this.AbstractTaskMotion.Owner.Continue();
                return;
            }
            this.AbstractTaskMotion.Enter();

        }
    }
}
