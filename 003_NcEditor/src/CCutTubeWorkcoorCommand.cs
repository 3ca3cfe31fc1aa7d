/*
 * Hands the tube cut to the "TubeComponent" reference by calling its CutWorkcoor, and allows this
 * only while channel 0 of the current kernel is idle.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    /// <summary>
    /// 用于管材编程封装与管材各种切割动作相关命令。
    /// 管材得切割动作比较复杂，又与工件坐标系有关联，本命令作用就是根据‘切割方式’调用管材对象
    /// 切割操作。
    /// </summary>
    public class CCutTubeWorkcoorCommand : CommandBase
    {
        #region override
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override bool CanExecute(Object parameter_)
        {
            // nIsFinish is 1 when channel 0 is idle and 0 otherwise, so the result is just the
            // idle test.
            int nIsFinish;
            if (MCRuntime.Instance.CurrentKernel.Channels[0].ChannelState == ChannelState.Idle)
            {
                nIsFinish = 1;
            }
            else
            {
                nIsFinish = 0;
            }
            return (nIsFinish != 0);
        }

        public override void Execute(Object parameter_)
        {
            // The component is looked up on every Execute, not kept from Build.
            CTubeComponent pTubeObj = MCRefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            pTubeObj.CutWorkcoor();
        }

        #endregion
    }
}
