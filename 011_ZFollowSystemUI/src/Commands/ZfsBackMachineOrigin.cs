/*
 * Homes machine axes to their origin when a command runs, choosing a prepared task chain from a
 * string tag. Tags X, Y, Z and XY each enter their own single chain. Any other tag enters the full
 * chain, which links a Z step to an XY step, but only after two configured parameters are read and
 * checked. Build fills the parameter paths from the add-in element's attributes and must run
 * before Execute. The command can run only while every follow channel is idle.
 */
using System;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Override.ZfsLog;
using ZFollowSystemUI.Properties;
using static ZFollowSystemUI.ZfsComponents;

namespace ZFollowSystemUI.Commands
{
    public class ZfsBackMachineOrigin : CommandBase
    {
        private string _hasDetect2YErrorParameterPath;
        private string _enableSingleYParameterPath;
        readonly TaskChain _backXTask0;
        readonly TaskChain _backYTask0;
        readonly TaskChain _backXyTask0;
        readonly TaskChain _backZTask1;
        readonly TaskChain _backAll;

        public ZfsBackMachineOrigin()
        {
            // The full chain starts with the Z task and is linked through Next to the XY task, so
            // Z comes first.
            var task2 = new TaskChain("BackMachineOrgin1", "BackMachineOrgin1", "Z", 1);
            var task3 = new TaskChain("BackMachineOrgin0", "BackMachineOrgin0", "XY");
            task2.Next = task3; _backAll = task2;
            _backXTask0 = new TaskChain("BackMachineOrgin0", "BackMachineOrgin0", "X");
            _backYTask0 = new TaskChain("BackMachineOrgin0", "BackMachineOrgin0", "Y");
            _backXyTask0 = new TaskChain("BackMachineOrgin0", "BackMachineOrgin0", "XY");
            _backZTask1 = new TaskChain("BackMachineOrgin1", "BackMachineOrgin1", "Z", 1);

            // Null means no single-Y parameter is configured, so Execute skips reading it unless
            // Build finds the attribute.
            _enableSingleYParameterPath = null;
        }
        public override bool Build(Bravevia.Utility.IAddInType addInType, ref string buildError)
        {
            // A missing attribute leaves its path unchanged; the base Build runs last in either
            // case.
            var node = addInType.Element.GetAttributeNode("HasDetect2YErrorParameterPath");
            if (node!=null)
            {
                _hasDetect2YErrorParameterPath = node.Value;
            }
            node = addInType.Element.GetAttributeNode("IsSingleYConfigParameterPath");
            if(node!=null)
            {
                _enableSingleYParameterPath = node.Value;
            }
            return base.Build(addInType, ref buildError);
        }
        public override bool CanExecute(object parameter)
        {
            return ZFollowComponent.IsAllChannelIdle;
        }
        public override void Execute(object parameter)
        {
            var tag = (string)parameter;
            //执行命令
            if (tag=="X")
            {
                _backXTask0.Enter();
            }
            else if(tag=="Y")
            {
                _backYTask0.Enter();
            }
            else if(tag=="Z")
            {
                _backZTask1.Enter();
            }
            else if(tag=="XY")
            {
                _backXyTask0.Enter();
            }
            else
            {
                // These defaults block full homing: 0 and false lead to the warning unless the
                // reads below change them.
                var enableIssuspend = 0;
                var enableSingle = false;
                try
                {
                    var temp = MCRuntime.Instance.DataManager.GetParameterValue(_hasDetect2YErrorParameterPath);
                    // Unboxing throws if the stored value is not an int, which sends control to
                    // the catch.
                    enableIssuspend = (int)temp;
                    if(_enableSingleYParameterPath!=null)
                    {
                        temp = MCRuntime.Instance.DataManager.GetParameterValue(_enableSingleYParameterPath);
                        enableSingle = (bool)temp;
                    }
                    
                }
                catch (Exception)
                {
                    // If either read or cast fails, full homing still runs instead of being
                    // blocked.
                    _backAll.Enter();
                    return;
                }
                // Example: a detect value of 0 with single-Y false logs the 2Y warning and moves
                // nothing; a detect value of 1, or single-Y true, enters the Z-then-XY chain.
                if(enableSingle || enableIssuspend == 1)
                    _backAll.Enter();
                else
                {
                    ZfsLog.ShowEvent("m.kernel", LogLevel.Warning, Resources.Log_Warning_2YDetectAlarm);
                }
            }
        }
    }
}
