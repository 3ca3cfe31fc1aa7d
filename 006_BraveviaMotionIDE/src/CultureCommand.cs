/*
 * Two commands switch the application's active culture through CultureManager. CultureCommand
 * takes the culture name as its parameter and applies it directly. CultureCommandEx reads the name
 * from a menu item's Tag and is disabled while the machine is running. It asks the user to confirm
 * and keeps one item checked among its siblings, then shuts down and relaunches the application.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Bravevia.Motion.IDE.Properties;
namespace Bravevia.Motion.IDE
{
    public class CultureCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Does nothing for a null parameter, the culture already active, or a name not in the
            // culture list.
            if (parameter == null)
            { return; }
            string currCulture = CultureManager.GetInstance().GetActivateCulture();
            if (currCulture.Equals(parameter.ToString()))
            { return; }
            List<string> cultures = CultureManager.GetInstance().GetCultureList();
            if (!cultures.Contains(parameter.ToString()))
            { return; }
            CultureManager.GetInstance().SetActivateCulture((string)parameter);
        }
    }

    /// <summary>
    /// 切换语言命令
    /// </summary>
    public class CultureCommandEx : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            if (MCRuntime.Instance.Machine.IsRunning)
            {
                return false;
            }
            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter == null)
            { return; }
            MenuItem item = parameter as MenuItem;
            string currCulture = CultureManager.GetInstance().GetActivateCulture();
            // Choosing the already active culture only refreshes the check marks.
            if (currCulture.Equals(item.Tag.ToString()))
            { CheckItem(item); return; }
            List<string> cultures = CultureManager.GetInstance().GetCultureList();
            if (!cultures.Contains(item.Tag.ToString()))
            { return; }
            MessageBoxResult boxResult = MessageBox.Show(Resources.Msg_ChangeCulture, "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No);
            // Anything but Yes (No is the default button) unchecks the clicked item and leaves the
            // culture unchanged.
            if (boxResult != MessageBoxResult.Yes) { item.IsChecked = false; return; }
            CheckItem(item);
            CultureManager.GetInstance().SetActivateCulture(item.Tag.ToString());
            // After the new culture is stored, shutdown is requested and a new process of the
            // entry assembly is started.
            Application.Current.Shutdown();
            Process.Start(Assembly.GetEntryAssembly().Location);
        }

        public void CheckItem(MenuItem item)
        {
            // Keeps the item's parent menu radio-like: every other checked sibling is unchecked,
            // then the item is checked.
            MenuItem parent = item.Parent as MenuItem;
            var children = parent.Items;
            foreach (MenuItem subitem in children)
            {
                if (subitem.IsChecked)
                {
                    if (subitem != item)
                    {
                        subitem.IsChecked = false;
                    }
                }
            }
            item.IsChecked = true;
        }

    }
}
