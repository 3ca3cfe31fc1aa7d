/*
 * Unloads the task's file while the task and channel are idle and a file is loaded.
 */
using System;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>卸载文件</summary>
    public class TaskUnLoadFileCommand : TaskCommandAbstract
    {
        /// <summary>初始化</summary>
        protected override void Initialize()
        {
            base.Initialize();
            // The load and unload events both re-query CanExecute, so the enabled state is
            // refreshed whenever IsLoad may have changed.
            this.AbstrackTask.FileLoaded += new EventHandler<FileLoadEventAgrs>((sender, e) =>
              {
                  this.OnRaiseCanExecuteChanged();
              });
            this.AbstrackTask.FileUnloaded += new EventHandler<EventArgs>((sender, e) =>
                {
                    this.OnRaiseCanExecuteChanged();
                });
        }

        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            // Both the task and its owner channel must be idle, and the loaded check keeps the
            // command off when there is nothing to unload.
            return base.CanExecute(parameter) && this.AbstrackTask.IsIdle
                 && this.AbstrackTask.Owner != null && ChannelStateHelper.IsIdle(this.AbstrackTask.Owner.ChannelState)
                 && this.AbstrackTask.CodeFileInformation.IsLoad;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            this.AbstrackTask.UnloadFile();
        }
    }
}
