/*
 * Feeds a speedometer with the path speed of each motion frame, taken both from commands read by
 * this component and from commands parsed during simulation. Configure hooks the ParserCommand
 * event of the SimulationMotion task to a static handler. That handler reaches the component
 * through the static ms_instance, which the constructor sets and Dispose clears. Both paths meet
 * in _AddendToSpeedometer, which keeps the previous X and Y positions between calls.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Runtime.ExceptionServices;
namespace NcEditor
{
    public unsafe partial class CSpeedometerComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        #region ====构造析构函数====
        public CSpeedometerComponent()
        {
            bool bConstructed = false;
            try
            {
                CSpeedometerComponent.ms_instance = this;
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region ====类型定义====
        #endregion

        #region ====静态变量====
        public static CSpeedometerComponent ms_instance;
        public TaskParserCommand m_AdditionalParserCommand;
        #endregion

        #region ====公共方法====
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
            this._AddendToSpeedometer(commandPtr_);
            return true;
        }

        /// <summary>
        /// 仿真的指令经 _ParserSimulationCommand 加入速度计
        /// </summary>
        public override void Configure()
        {
            AbstractTaskMotion pSimulation = RefComponentManager.GetComponent<AbstractTaskMotion>("SimulationMotion");
            if (pSimulation != null)
            {
                pSimulation.Entering += _EnterSimulation;
                pSimulation.ParserCommand += _ParserSimulationCommand;
                pSimulation.Left += _LeftSimulation;
            }
        }

        /// <summary>
        /// 运动帧的合成速度加入速度计：解释器的帧带各轴位移，设备上发的帧只有帧头，取通道各轴位置的变化
        /// </summary>
        protected void _AddendToSpeedometer(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            // Frames that are not Down commands, or whose Time is zero, are skipped; the zero
            // check also keeps the speed formula from dividing by zero.
            if (pHeader->CommandType != CommandType.Down || ((CommandMotion*)pHeader)->Time == 0)
            {
                return;
            }
            double nX = Owner.Axes[0].Position, nY = Owner.Axes[1].Position;
            // A frame larger than the bare CommandMotion header carries two doubles right after
            // it, and these are added to the last position. Otherwise the current positions of
            // axes 0 and 1 are used.
            if (pHeader->Size > sizeof(CommandMotion))
            {
                double* pDisplacement = (double*)((byte*)pHeader + sizeof(CommandMotion));
                nX = m_nLastX + pDisplacement[0];
                nY = m_nLastY + pDisplacement[1];
            }
            Machining.SpeedometerNode node = new Machining.SpeedometerNode { m_nTime = ((CommandMotion*)pHeader)->Time };
            // Planar distance times 1e6 divided by Time. For example, a displacement of (3, 4)
            // with Time 1000 gives 5 * 1e6 / 1000 = 5000.
            node.m_nSpeed = Math.Sqrt((nX - m_nLastX) * (nX - m_nLastX) + (nY - m_nLastY) * (nY - m_nLastY)) * 1e6 / node.m_nTime;
            m_nLastX = nX;
            m_nLastY = nY;
            Module1.EnqueueSpeedometerNode(null, &node);
        }

        /// <summary>
        /// Both start at 0, so the first frame's distance is measured from the origin.
        /// </summary>
        private double m_nLastX, m_nLastY;

        #region MCAbstractComponent成员
        private void ClearInstance()
        {
            CSpeedometerComponent.ms_instance = null;
        }

        protected static void _EnterSimulation(object sender_, EventArgs e_)
        {
        }

        protected static void _ParserSimulationCommand(object sender_, TaskParserCommandEventAgrs e_)
        {           
            // The handler is static, so simulation commands are dropped while no instance is set.
            if (ms_instance != null)
            {
                IntPtr command = e_.Command;
                ms_instance._AddendToSpeedometer(command);
            }
        }

        protected static void _LeftSimulation(object sender_, MotionLeaveEventAgrs e_)
        {
        }

        /// <summary>
        /// 释放组件资源，void 型
        /// </summary>
        /// <param name="e"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            if (e)
                try
                {
                    // Both Dispose paths clear the static instance before base cleanup, so the
                    // simulation handler no longer forwards to this component.
                    this.ClearInstance();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                try
                {
                    this.ClearInstance();
                }
                finally
                {
                    base.Dispose(false);
                }
        }
        #endregion
        #endregion
    }
}
