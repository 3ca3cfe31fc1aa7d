/*
 * Loads a part program file into the task while the task and channel are idle. A path given as the
 * command parameter is loaded directly. Otherwise an open-file dialog uses the Filter attribute
 * read in Build, or a resource filter when none is set. LoadFile runs the load synchronously
 * unless tooltips are enabled and an active window exists; in that case the load runs on a worker
 * and the window stays disabled until it returns.
 */
using System;
using System.Windows;
using Microsoft.Win32;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    ///<summary>装载文件</summary>
    public class TaskLoadFileCommand : TaskCommandAbstract
    {
        ///<summary>文件过滤器</summary>
        public string Filter { get; set; }
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && this.AbstrackTask.IsIdle
                && this.AbstrackTask.Owner != null
                && ChannelStateHelper.IsIdle(this.AbstrackTask.Owner.ChannelState);
        }
        ///<summary>解析控件属性保存到路由器中</summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            System.Xml.XmlElement element = addInType.Element;

            // Filter is read before base.Build and only when the attribute exists, so an absent
            // attribute keeps any value already set.
            if (element.HasAttribute("Filter"))
            {
                this.Filter = element.GetAttribute("Filter");
            }

            return base.Build(addInType, ref buildError);
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            //执行给出的初始文件
            if (parameter != null)
            {
                LoadFile(parameter.ToString());
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (string.IsNullOrWhiteSpace(this.Filter))
            {
                openFileDialog.Filter = Properties.Resources.PropOpenFile_Filter;
            }
            else
            {
                openFileDialog.Filter = this.Filter;
            }
            // FilterIndex is 1-based, so the first filter pair is preselected.
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = Properties.Resources.IDE_Title;
            openFileDialog.Multiselect = false;
            Nullable<Boolean> result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable Boolean; only true loads a file, and false or null
            // does not.
            if (result == true)
            {
                LoadFile(openFileDialog.FileName);
            }
        }

        /// <summary>装载文件 </summary>
        protected virtual void LoadFile(string fileName)
        {
            Action<string> action = f =>
                {
                    this.AbstrackTask.LoadFile(f);
                };
            if (!this.EnableToolTip)
            {
                action(fileName);
                return;
            }

            Window win = MCApplicationHelper.GetActiveWindow(Application.Current);

            if (win != null)
            {
                AsyncCallback callback = delegate(IAsyncResult ar)
                {
                    Action method = new Action(() =>
                    {
                        win.IsEnabled = true;
                    });
                    MCRuntime.Instance.Application.BeginCall(method);
                };
                win.IsEnabled = false;
                // BeginInvoke runs the load on a thread-pool thread and the callback runs there
                // too, so re-enabling the window is passed through BeginCall instead of setting
                // IsEnabled directly.
                action.BeginInvoke(fileName, callback, null);
                return;
            }

            action(fileName);
        }
    }
}
