/*
 * Command that switches the active configuration to the string passed as its parameter; it can
 * always execute.
 */
using System;

using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class ConfigurationCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // A non-string parameter throws InvalidCastException, and the true/false result is
            // ignored.
            ConfigManager.GetInstance().SetActivateConfig((String)parameter);
        }
    }
}
