/*
 * Four UI commands: two open modal windows (the log list and the follow settings), one runs a pair
 * of task chains described by add-in attributes, and one adds a decimal offset to a numeric
 * parameter. The task-chain command needs Build before Execute and runs only while all follow
 * channels are idle. The adjust command gets its data manager in Initialize, and only outside
 * design mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using ZFollowSystemUI.UI.EditorUI;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace ZFollowSystemUI.Commands
{
    public class LogListCommand:CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var log = new LogList();
            // The log dialog is given the same owner window handle as the main window, read
            // through the interop helpers.
            var Owner = new WindowInteropHelper(log);
            var main = new WindowInteropHelper(Application.Current.MainWindow);
            Owner.Owner = main.Owner;
            log.ShowDialog();
        }
    }

    public class FollowSettingCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var setting = new FollowSetting();
            setting.ShowDialog();
        }
    }

    public class TwoTaskChainCommand:CommandBase
    {
        TaskChain _MainChain;
        public TwoTaskChainCommand()
        {                       
        }

        /// <summary>
        /// Reads the index, component and command for two chains from attributes and links the
        /// second as Next of the first. The index starts at 1 and the variable is reused, so a
        /// missing TaskChain1Index takes chain 0's value: TaskChain0Index="3" with no
        /// TaskChain1Index gives both chains index 3. Component and command are reset to null
        /// between the two reads. A non-numeric index makes Convert.ToInt32 throw.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            var index = 1;
            var node = addInType.Element.GetAttributeNode("TaskChain0Index");
            if (node != null)
            {
                index = Convert.ToInt32(node.Value);
            }
            string component = null;
            node = addInType.Element.GetAttributeNode("TaskChain0Component");
            if(node!=null)
            {
                component = node.Value;
            }
            string cmd = null;
            node = addInType.Element.GetAttributeNode("TaskChain0Cmd");
            if (node != null)
            {
                cmd = node.Value;
            }
            var taskchain = new TaskChain(component, cmd, null, index);

            node = addInType.Element.GetAttributeNode("TaskChain1Index");
            if (node != null)
            {
                index = Convert.ToInt32(node.Value);
            }
            component = null;
            node = addInType.Element.GetAttributeNode("TaskChain1Component");
            if (node != null)
            {
                component = node.Value;
            }
            cmd = null;
            node = addInType.Element.GetAttributeNode("TaskChain1Cmd");
            if (node != null)
            {
                cmd = node.Value;
            }
            var taskchain1 = new TaskChain(component, cmd, null, index);
            taskchain.Next = taskchain1;
            _MainChain = taskchain;
            
            return base.Build(addInType, ref buildError);
        }
        public override bool CanExecute(object parameter)
        {
            return ZfsComponents.ZFollowComponent.IsAllChannelIdle;
        }
        public override void Execute(object parameter)
        {
            // Relies on Build having created the chain.
            _MainChain.Enter();
        }
    }

   public class AdjustParameterCommand:CommandBase
   {
       private MCDataManager _mCDataManager;
       protected override void Initialize()
       {
           // In design mode the data manager is never fetched, so _mCDataManager stays null.
           if (ZFollowSystem.AppMode.IsInDesignMode) return;
           _mCDataManager = Bravevia.MotionControl.Core.MCRuntime.Instance.DataManager;            
           base.Initialize();
       }

       public override bool CanExecute(object parameter)
       {
           return true;
       }
       public override void Execute(object parameter)
       {
           string parameterPath;
           string adjustValue;
           // The parameter text must have the form "path~delta"; text that does not split into
           // exactly two parts makes the command do nothing.
           if (!AnalyzeParameter((string) parameter, out parameterPath, out adjustValue)) return;

           var node = _mCDataManager.GetParaemterNode(parameterPath);
           var oldValue = node.Value;//获取的是object
           var valueType = oldValue.GetType();
           // The sum is computed in decimal and converted back to the parameter's original type.
           // Example: an Int32 value of 10 with delta "-2.5" gives 7.5m, which Convert turns into
           // 8 because it rounds halves to even.
           oldValue = Convert.ChangeType(oldValue, typeof (decimal));
           // The invariant culture makes the delta use a dot as its decimal separator.
           var changeValue = Convert.ChangeType(adjustValue, typeof(decimal), CultureInfo.InvariantCulture);
           var newValue=(decimal)oldValue + (decimal) changeValue;
           var newObject =Convert.ChangeType(newValue, valueType);
           // Any exception raised by the assignment is swallowed, so the command ends without a
           // message.
           try
           {
               node.Value = newObject;
           }
           catch (Exception)
           {               
           }          
       }

       bool AnalyzeParameter(string parameter, out string parameterPath, out string adjustValue)
       {
           parameterPath = adjustValue = string.Empty;
           var strs = parameter.Split(new char[] {'~'});
           if (strs==null) return false;
           if (strs.Length != 2) return false;
           parameterPath = strs[0];
           adjustValue = strs[1];
           return true;
       }
   }
}
