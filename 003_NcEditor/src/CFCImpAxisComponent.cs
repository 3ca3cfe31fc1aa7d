/*
 * Implements focus control on a physical axis: actual focus is the AxisImp position plus a
 * configurable offset, and a target focus position is stored for comparison. A move is requested
 * by setting the MovingToFocusPort bit, and the same bit is read back as positioning. Focus counts
 * as ready only when the bit is clear and actual focus lies within 0.001 of the target. Configure
 * must run before any focus call, since it resolves both the axis and the port.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CFCImpAxisComponent
        : MCAbstractComponent<MCKernel>, IFocusControl
    {
        /// <summary>
        /// 补偿量
        /// </summary>
        private double m_nOffset;

        /// <summary>
        /// 轴组件
        /// </summary>
        private PhysicalAxis m_pAxisImp;

        /// <summary>
        /// Target is set through SetTargetFocusPosition and is 0 until then.
        /// </summary>
        private double m_nTargetFocusPosition;

        private IMCBitPort m_pMovingToFocusPort;

        public CFCImpAxisComponent()
        {
            bool bReturn = false;

            try
            {
                m_nOffset = 0;
                m_pAxisImp = null;
                m_pMovingToFocusPort = null;

                bReturn = true;
            }
            finally
            {
                if (!bReturn)
                {
                    Dispose(true);
                }
            }
        }

        #region 外部接口

        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // Offset is the only parameter here, limited by the [-100.0,100.0] verify range.
            nodeParameter.CreateParamterNode<double>("Offset", GetOffset, SetOffset, GetOffsetProperty, GetOffsetVerify);
            
        }

        public double GetOffset()
        {
            return m_nOffset;
        }
        public void SetOffset(double nOffset_)
        {
            m_nOffset = nOffset_;
        }

        public ParameterProperty GetOffsetProperty()
        {
            return new ParameterProperty { Name = "焦点偏移", Desc = "焦点位置相对调焦轴位置的偏移", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public IParameterVerify GetOffsetVerify()
        {
            return ParameterVerifyFactory.Create("[-100.0,100.0]");
        }

        public override void Configure()
        {
            // Only a missing port makes Configure fail; the focus position methods read AxisImp
            // directly.
            m_pAxisImp = RefComponentManager.GetComponent<PhysicalAxis>("AxisImp");

            IMCBitPort pBitPort = RefBitPortManager.GetBitPort("MovingToFocusPort");
            m_pMovingToFocusPort = pBitPort;
            if (pBitPort == null)
            {
                ThrowConifgureFaile();
            }
        }

        public virtual double GetActualFocusPosition()
        {
            return m_pAxisImp.Position + m_nOffset;
        }

        public virtual double GetTargetFocusPosition()
        {
            return m_nTargetFocusPosition;
        }
        public virtual void SetTargetFocusPosition(double nPosition_)
        {
            m_nTargetFocusPosition = nPosition_;
        }

        /// <summary>
        /// Raises the port only when focus is not ready, so an already-ready focus leaves the port
        /// untouched. Nothing in this class clears the bit.
        /// </summary>
        public virtual void MoveToTargetPositionRunning()
        {
            if (!IsFocusReady())
            {
                m_pMovingToFocusPort.Value = true;
            }
        }
        public virtual void MoveToTargetPositionIdele()
        {

        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsFocusReady()
        {
            if (!m_pMovingToFocusPort.Value)
            {
                double nPos0 = m_nTargetFocusPosition;
                // Example: axis 2.5 with offset −0.3 gives actual 2.2; a target of 2.2005 differs
                // by 0.0005 ≤ 0.001, so focus is ready. While the port is set, the result is false
                // regardless of position.
                if (Math.Abs(nPos0 - (m_pAxisImp.Position + m_nOffset)) <= 1.0E-3)
                {
                    return true;
                }
            }

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPositioning()
        {
            return m_pMovingToFocusPort.Value;
        }

        #endregion

        #region IMCDisposable 成员

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {

                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {

                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
    }
}
