/*
 * Supplies the IDE's command plumbing: a model base whose add-in build step always succeeds, a
 * fallback command, and a static catalogue of named commands. Each MCCommands property passes a
 * fixed key to GetCommand. GetCommand looks the key up in the runtime's command registry on every
 * access. It falls back to one shared DefaultCommand when the designer is active, the key is
 * blank, or nothing usable is registered. ExecuteCommand wraps the CanExecute-then-Execute
 * sequence and reports whether the command ran. Because of the fallback, the catalogue properties
 * never return null.
 */
using System.Windows;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE.Properties;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 定义IDE插件如何调用MotionCore的数值或者命令
    /// </summary>
    public abstract class ModelBaseAddin:ModelBase,IAddIn
    {
        /// <summary>
        /// Builds unconditionally: the add-in description is not read, the error text is reset to
        /// empty and true is returned.
        /// </summary>
        public bool Build(IAddInType addInType, ref string buildError)
        {
            buildError = string.Empty;
            return true;
        }
    }

    /// <summary>
    /// 默认的命令
    /// </summary>
    public class DefaultCommand : CommandBase
    {
        /// <summary>
        /// Always executable, so a lookup that fell back to this command still runs and shows the
        /// invalid-command message rather than disabling the bound control.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            MCMessageBox.Show(Bravevia.Motion.IDE.Properties.Resources.MC_InvalidCommand);
        }
    }

    /// <summary>
    /// 定义一个命令工具类，用于快速获取命令
    /// </summary>
    public static class MCCommands
    {
        /// <summary>
        /// A single instance is shared by every failed lookup. It has no fields, so all fallbacks
        /// behave identically.
        /// </summary>
        private static ICommand defaultCommand = new DefaultCommand();

        /// <summary>
        /// 显示帮助
        /// </summary>
        public static ICommand ShowHelp
        {
            get
            {
                // Each getter repeats the lookup instead of caching, so a command registered after
                // startup is picked up on the next access. The key is matched exactly as written,
                // and it is usually, but not always, the property name.
                return GetCommand("ShowHelp");
            }
        }
        /// <summary>
        /// 选中主题
        /// </summary>
        public static ICommand SelectTheme
        {
            get
            {
                return GetCommand("SelectTheme");
            }
        }

        /// <summary>
        /// 选中手动
        /// </summary>
        public static ICommand SelectManualMotion
        {
            get
            {
                return GetCommand("SelectManualMotion");
            }
        }

        /// <summary>
        /// 清零工件坐标
        /// </summary>
        public static ICommand WorkcoorClearZero
        {
            get
            {
                return GetCommand("WorkcoorClearZero");
            }
        }

        /// <summary>
        /// 恢复工件坐标
        /// </summary>
        public static ICommand ParameterRevert
        {
            get
            {
                return GetCommand("ParameterRevert");
            }
        }

        /// <summary>
        /// 设置逻辑输出
        /// </summary>
        public static ICommand SetBitPort
        {
            get
            {
                return GetCommand("SetBitPort");
            }
        }

        /// <summary>
        /// 重置逻辑输出
        /// </summary>
        public static ICommand ResetBitPort
        {
            get
            {
                return GetCommand("ResetBitPort");
            }
        }

        /// <summary>
        /// 逻辑输出打开
        /// </summary>
        public static ICommand TestOnBitPortCommand
        {
            get
            {
                return GetCommand("TestOnBitPortCommand");
            }
        }

        /// <summary>
        /// 逻辑输出关闭
        /// </summary>
        public static ICommand TestOffBitPortCommand
        {
            get
            {
                return GetCommand("TestOffBitPortCommand");
            }
        }

        /// <summary>
        /// 输出I/O信号打开
        /// </summary>
        public static ICommand TestOnCommand
        {
            get
            {
                return GetCommand("TestOnCommand");
            }
        }

        /// <summary>
        /// 输出I/O信号关闭
        /// </summary>
        public static ICommand TestOffCommand
        {
            get
            {
                return GetCommand("TestOffCommand");
            }
        }

        /// <summary>
        /// 逻辑输出撤销测试
        /// </summary>
        public static ICommand CancelTestCommand
        {
            get
            {
                return GetCommand("CancelTestCommand");
            }
        }

        /// <summary>
        /// 输出撤销全部
        /// </summary>
        public static ICommand CancelAllCommand
        {
            get
            {
                return GetCommand("CancelAllCommand");
            }
        }

        /// <summary>
        /// 取反当前的极性
        /// </summary>
        public static ICommand ModifyPolarityCommand
        {
            get
            {
                return GetCommand("ModifyPolarityCommand");
            }
        }

        /// <summary>
        /// 清楚加工计数
        /// </summary>
        public static ICommand ClearWorkCountCommand
        {
            get
            {
                return GetCommand("ClearWorkCountCommand");
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public static ICommand CultureCommand
        {
            get
            {
                // The key here is "Culture", not the property name.
                return GetCommand("Culture");
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public static ICommand CultureCommandEx
        {
            get
            {
                // The key here is "CultureEx", so the two culture properties resolve to separate
                // registry entries.
                return GetCommand("CultureEx");
            }
        }

        /// <summary>
        /// 重启系统
        /// </summary>
        public static ICommand RestartSystemCommand
        {
            get
            {
                return GetCommand("RestartSystemCommand");
            }
        }

        /// <summary>
        /// 关闭系统
        /// </summary>
        public static ICommand CloseSystemCommand
        {
            get
            {
                return GetCommand("CloseSystemCommand");
            }
        }

        /// <summary>
        /// 图形路径开始选中
        /// </summary>
        public static ICommand StartSimulation
        {
            get
            {
                return GetCommand("StartSimulation");
            }
        }

        /// <summary>
        /// 停止某一图形路径选中
        /// </summary>
        public static ICommand StopSimulation
        {
            get
            {
                return GetCommand("StopSimulation");
            }
        }


        /// <summary>
        /// 选中某图形任务
        /// </summary>
        public static ICommand SelectSimulation
        {
            get
            {
                return GetCommand("SelectSimulation");
            }
        }

        /// <summary>
        /// 回到工件坐标系
        /// </summary>
        public static ICommand BackToWorkcoor
        {
            get
            {
                return GetCommand("BackToWorkcoor");
            }
        }

        /// <summary>
        /// 标定
        /// </summary>
        public static ICommand Calibration
        {
            get
            {
                return GetCommand("Calibration");
            }

        }

        /// <summary>
        /// 回到某一固定点
        /// </summary>
        public static ICommand BackToFixedPoint
        {
            get
            {
                return GetCommand("BackToFixedPoint");
            }
        }

        /// <summary>
        /// 任务开始或继续
        /// </summary>
        public static ICommand TaskStartOrContine
        {
            get
            {
                // Keys are literal strings matched against the registry. "TaskStartOrContine"
                // here, like "TaskHandwheelGrear" and "BackMachineOrgin" below, must be spelled
                // exactly this way for the lookup to find its entry.
                return GetCommand("TaskStartOrContine");
            }
        }
        /// <summary>
        /// 任务暂停
        /// </summary>
        public static ICommand TaskPause
        {
            get
            {
                return GetCommand("TaskPause");
            }
        }

        /// <summary>
        /// 任务继续
        /// </summary>
        public static ICommand TaskResume
        {
            get
            {
                return GetCommand("TaskResume");
            }
        }

        /// <summary>
        /// 任务单步
        /// </summary>
        public static ICommand TaskSingleStep
        {
            get
            {
                return GetCommand("TaskSingleStep");
            }
        }
        /// <summary>
        /// 任务手轮档位
        /// </summary>
        public static ICommand TaskHandwheelGrear
        {
            get
            {
                return GetCommand("TaskHandwheelGrear");
            }
        }

        /// <summary>
        /// 选择任务
        /// </summary>
        public static ICommand TaskSelect
        {
            get
            {
                return GetCommand("TaskSelect");
            }
        }

        /// <summary>
        /// 装载任务
        /// </summary>
        public static ICommand TaskLoadFile
        {
            get
            {
                return GetCommand("TaskLoadFile");
            }
        }

        /// <summary>
        /// 卸载任务
        /// </summary>
        public static ICommand TaskUnloadFile
        {
            get
            {
                // The key carries a "Command" suffix and a capital L that the property name lacks,
                // so renaming either side alone sends this property to the fallback.
                return GetCommand("TaskUnLoadFileCommand");
            }
        }

        /// <summary>
        /// 系统急停
        /// </summary>
        public static ICommand SystemStop
        {
            get
            {
                return GetCommand("SystemStop");
            }
        }


        /// <summary>
        /// 执行代码
        /// </summary>
        public static ICommand RunCode
        {
            get
            {
                return GetCommand("RunCode");
            }
        }

        /// <summary>
        /// 直接设定
        /// </summary>
        public static ICommand DirectSet
        {
            get
            {
                return GetCommand("DirectSet");
            }
        }
        /// <summary>
        /// 回机械零点
        /// </summary>
        public static ICommand BackMachineOrgin
        {
            get
            {
                return GetCommand("BackMachineOrgin");
            }
        }

        /// <summary>
        /// 设置手动设定的公共偏置为正
        /// </summary>
        public static ICommand SetPublicOffsetZPositive
        {
            get
            {
                return GetCommand("SetPublicOffsetZPositive");
            }
        }

        /// <summary>
        /// 设置手动设定的公共偏置为负
        /// </summary>
        public static ICommand SetPublicOffsetZNegative
        {
            get
            {
                return GetCommand("SetPublicOffsetZNegative");
            }
        }

        /// <summary>
        /// This property and SetWorkcoorType below resolve keys identical to their property names.
        /// </summary>
        public static ICommand SetWorkcoorOffset
        {
            get
            {
                return GetCommand("SetWorkcoorOffset");
            }
        }

        public static ICommand SetWorkcoorType
        {
            get
            {
                return GetCommand("SetWorkcoorType");
            }
        }


        /// <summary>
        /// A null command throws NullReferenceException at the CanExecute call. When CanExecute
        /// rejects the parameter, nothing runs and false is returned. The parameter defaults to
        /// null.
        /// </summary>
        public static bool ExecuteCommand(ICommand command, object parameter = null)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The name is resolved through GetCommand, so an unknown name never throws here. For
        /// example, ExecuteCommand("Missing") gets DefaultCommand, whose CanExecute is true; it
        /// shows the invalid-command message and returns true. A false result therefore only means
        /// a resolved command refused the parameter.
        /// </summary>
        public static bool ExecuteCommand(string commandName, object parameter = null)
        {
            var command = GetCommand(commandName);
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static ICommand GetCommand(string commandName)
        {
            // In the XAML designer the runtime is not consulted at all, so design-time bindings
            // get the fallback without touching MCRuntime.Instance.
            if (MCRuntime.IsDesignerMode)
            {
                return defaultCommand;
            }
            ICommand command = null;
            // Blank or whitespace-only names skip the lookup and fall through to the default.
            if (!string.IsNullOrWhiteSpace(commandName))
            {
                // The registry result is cast with as, so an entry that exists but is not an
                // ICommand is treated the same as a missing one.
                command = MCRuntime.Instance.DataManager.Commands.GetCommand(commandName) as ICommand;
            }
            if (command == null)
            {
                command = defaultCommand;
            }
            return command;
        }

    }
}
