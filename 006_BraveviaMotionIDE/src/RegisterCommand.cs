/*
 * Command that registers the current kernel's device with the code passed as the command
 * parameter; it is disabled in designer mode.
 */
using System;
using System.Windows;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 注册命令
    /// </summary>
    public class RegisterCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            if (MCRuntime.IsDesignerMode) return false;
            return true;
        }

        public object Content
        {
            get;
            set;
        }

        public override void Execute(object parameter)
        {
            try
            {
                AbstractDevice device = MCRuntime.Instance.CurrentKernel.Device;
                // A parameter that is not a string makes the cast throw, and that error is shown
                // in a message box just like a failing Register.
                device.Register((string)parameter);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
