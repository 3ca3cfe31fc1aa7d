/*
 * Provides commands that act on the single bit port named by a string command parameter. The base
 * class stores a predicate and an action. CanExecute resolves the port through BitPortManager and
 * asks the predicate. Execute resolves the port again and runs the action. Set and reset only
 * accept IInBitPort ports and write Value. Test on, test off, cancel test and polarity toggle
 * accept IBitPort ports and change test or polarity state.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 开关量单一命令抽象
    /// </summary>
    public class AbstractSingleBitPortCommand : AbstractBitPortCommand
    {
        Func<IMCBitPort, object, bool> CanExecuteAction;

        Action<IMCBitPort, object> executeAction;

        public AbstractSingleBitPortCommand(Func<IMCBitPort, object, bool> canExecuteAction, Action<IMCBitPort, object> executeAction)
        {
            this.CanExecuteAction = canExecuteAction;
            this.executeAction = executeAction;
        }

        public override bool CanExecute(object parameter)
        {
            var bitPort=null as IMCBitPort;
            // The parameter must be a string, and it must resolve to a port. The assignment inside
            // the condition keeps the resolved port for the predicate.
            if (base.CanExecute(parameter) && parameter != null && parameter is string 
                && (bitPort = BitPortManager.GetBitPort((string)parameter)) != null)
            {
                // A null predicate means any resolved port allows execution.
                return CanExecuteAction == null || (CanExecuteAction != null && CanExecuteAction(bitPort, parameter));
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // This does not recheck anything. It assumes the parameter is a string naming a port,
            // as CanExecute required. A non-string parameter throws on the cast.
            var bitPort = BitPortManager.GetBitPort((string)parameter);
            if (executeAction != null)
                executeAction(bitPort,parameter);
        }
    }

    /// <summary>
    /// 置位
    /// </summary>
    public class SetBitPortCommand : AbstractSingleBitPortCommand
    {

        /// <summary>
        /// This is enabled only for IInBitPort ports. The action forces Value to true.
        /// </summary>
        public SetBitPortCommand()
            : base((p, o) => p is IInBitPort, (p, o) => { p.Value = true; })
        {

        }
    }

    /// <summary>
    /// 复位
    /// </summary>
    public class ResetBitPortCommand : AbstractSingleBitPortCommand
    {
        public ResetBitPortCommand()
            : base((p, o) => p is IInBitPort, (p, o) => { p.Value = false; })
        {

        }
    }

    /// <summary>
    /// 测试为开
    /// </summary>
    public class TestOnBitPortCommand : AbstractSingleBitPortCommand
    {
        /// <summary>
        /// IsTested is turned on before TestValue is set, so the port is in test mode when the
        /// forced value arrives.
        /// </summary>
        public TestOnBitPortCommand()
            : base((p, o) => p is IBitPort, (p, o) => {
                ((IBitPort)p).IsTested = true;
                ((IBitPort)p).TestValue = true;
            })
        {

        }
    }

    /// <summary>
    /// 测试为关
    /// </summary>
    public class TestOffBitPortCommand : AbstractSingleBitPortCommand
    {
        public TestOffBitPortCommand()
            : base((p, o) => p is IBitPort, (p, o) =>
            {
                ((IBitPort)p).IsTested = true;
                ((IBitPort)p).TestValue = false;
            })
        {

        }
    }

    /// <summary>
    /// 取消测试
    /// </summary>
    public class TestCanceBitPortCommand : AbstractSingleBitPortCommand
    {
        /// <summary>
        /// Only IsTested is cleared. TestValue keeps its last value.
        /// </summary>
        public TestCanceBitPortCommand()
            : base((p, o) => p is IBitPort, (p, o) =>
            {
                ((IBitPort)p).IsTested = false;
            })
        {

        }
    }

    /// <summary>
    /// 改变极性
    /// </summary>
    public class ModifyPolarityBitPortCommand : AbstractSingleBitPortCommand
    {
        /// <summary>
        /// Each execution inverts the current polarity, so two runs restore the original.
        /// </summary>
        public ModifyPolarityBitPortCommand()
            : base((p, o) => p is IBitPort, (p, o) =>
            {
                ((IBitPort)p).Polarity = !((IBitPort)p).Polarity;
            })
        {

        }
    }
}
