/*
 * Extends the rotary axis so that each written displacement also drives a synchronised axis
 * through a native follow helper. At the start of each channel motion, the helper is reset to the
 * current position, as an angle, and to the tube's configured width and height. Each Write then
 * advances the helper by the written displacement and takes its computed delta. The delta is
 * scaled by the up or down rate and capped before it is written to the SynAxis component. Read
 * also reads that axis, and Dispose frees the helper.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CRevAxisComponent : MockRotaryAxis
    {
        public unsafe CRevAxisComponent()
            : base()
        {
            // Defaults of 1.0 leave the delta unscaled until Build reads URate and DRate;
            // m_nMaxDis caps only positive deltas.
            m_nUpRate = 1.0;
            m_nDownRate = 1.0;
            m_nMaxDis = 0.1;
            m_pFollowHelper = CAxisFollowHelper.Init();
        }

        private double m_nUpRate;
        private double m_nDownRate;
        private double m_nMaxDis;
        private unsafe CAxisFollowHelper* m_pFollowHelper;

        private SynAxis m_pSysAxis;
        private CTubeComponent m_pTubeComponent;

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            bool bBuildReturn = base.Build(addInType_, ref buildError_);

            // The attributes are parsed after base.Build, whatever it returned; text that is not a
            // number makes Double.Parse throw.
            String sUpRate = addInType_.Element.GetAttribute("URate");
            if (sUpRate.Length > 0)
            {
                m_nUpRate = Double.Parse(sUpRate);
            }

            String sDownRate = addInType_.Element.GetAttribute("DRate");
            if (sDownRate.Length > 0)
            {
                m_nDownRate = Double.Parse(sDownRate);
            }
            return bBuildReturn;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
            base.Configure();

            // Write and Read call m_pSysAxis without a null check, so a component named SynAxis
            // must exist; the tube component is optional.
            m_pSysAxis = base.RefComponentManager.GetComponent<SynAxis>("SynAxis");
            m_pTubeComponent = base.RefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            base.Owner.Channels[0].CurrentMotionEnter += OnCurrentMotionEnter;
        }

        /// <summary>
        /// 通道的运动开始时，跟随助手取管材的宽高和当前角度
        /// </summary>
        protected unsafe void OnCurrentMotionEnter(object sender_, EventArgs e_)
        {
            CAxisFollowHelper.RTFParam param;
            // Without a tube component, the helper gets width and height 0.
            param.m_nWidth = m_pTubeComponent != null ? m_pTubeComponent.GetConfigWidth() : 0;
            param.m_nHeight = m_pTubeComponent != null ? m_pTubeComponent.GetConfigHeight() : 0;
            Module1.SetAxisFollowPosition(m_pFollowHelper, ArcToAngle(Position));
            Module1.SetAxisFollowParameters(m_pFollowHelper, &param);
        }

        protected void ReleaseManaged()
        {
            if (Owner != null && Owner.Channels != null)
            {
                // Unsubscribes first, then frees the helper that the handler uses.
                Owner.Channels[0].CurrentMotionEnter -= OnCurrentMotionEnter;
            }
            ReleaseUnmanaged();
        }

        protected unsafe void ReleaseUnmanaged()
        {
            Module1.delete(m_pFollowHelper);
            m_pFollowHelper = null;
        }

        public override unsafe bool Write(Double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            bool bWriteReturn = base.Write(physicalDisplacement, shareDownFifoType);

            Module1.AdvanceAxisFollowPosition(m_pFollowHelper, ArcToAngle(physicalDisplacement));
            double nValue = Module1.ComputeAxisFollowDelta(m_pFollowHelper);
            double nMoveDis;
            // Negative deltas use DRate and all others use URate. Only the upper bound is applied,
            // so with both rates at 1.0, a delta of 0.3 is written as 0.1 while -0.3 is written
            // unchanged.
            if (nValue < 0.0f)
            {
                nMoveDis = m_nDownRate;
            }
            else
            {
                nMoveDis = m_nUpRate;
            }

            nValue = nMoveDis * nValue;
            if (nValue > m_nMaxDis)
            {
                nValue = m_nMaxDis;
            }
            m_pSysAxis.Write(nValue);
            return bWriteReturn;
        }

        public override double Read(ShareUpFifoType shareUpFifoType)
        {
            double nValue = base.Read(shareUpFifoType);
            // The synchronised axis is read but its result is not used; the return is the base
            // value.
            m_pSysAxis.Read();
            return nValue;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    ReleaseManaged();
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
                    // The finalizer path frees only the native helper.
                    ReleaseUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
