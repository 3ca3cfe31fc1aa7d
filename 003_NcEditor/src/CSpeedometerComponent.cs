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
        /// <summary>
        /// The constructed instance becomes the static target for the simulation handlers.
        /// </summary>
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
        /// <summary>
        /// Always reports success after feeding the command to the speedometer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
            this._AddendToSpeedometer(commandPtr_);
            return true;
        }

        #region MCAbstractComponent成员
        /// <summary>
        /// This is cleared on both dispose paths, so _ParserSimulationCommand stops forwarding once
        /// the component is gone.
        /// </summary>
        private void ClearInstance()
        {
            CSpeedometerComponent.ms_instance = null;
        }

        protected static void _EnterSimulation(object sender_, EventArgs e_)
        {
        }

        /// <summary>
        /// Commands are forwarded only while an instance exists; otherwise they are dropped.
        /// </summary>
        protected static void _ParserSimulationCommand(object sender_, TaskParserCommandEventAgrs e_)
        {           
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
