/*
 * Keeps a software copy of encoder counts for up to five kernel axes, plus the X and Y ratios used
 * to turn counts into positions. Configure takes X and Y as the first two axes of the channel with
 * the most axes and hooks their reference-point events. It also gathers the kernel's AxisFeedback
 * components whose Index is 0 to 4. Each multimedia timer tick copies every gathered feedback's
 * CountInSW into its slot; other components read these slots, such as the double-Y check through
 * GetCountInSWAxis1. When X or Y reaches its reference point, a count base is derived that maps
 * the reference position back onto the current count.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public unsafe partial class CFeedbackComponent
        : MCAbstractComponent<MCKernel>
    {
        protected CFeedbackFifo* m_pFeedbackFifo;

        /// <summary>
        /// Five slots indexed by axis Index; Configure filters feedbacks to this length so the
        /// timer writes stay in range.
        /// </summary>
        protected int[] m_arrayCountInSWAxis;

        /// <summary>
        /// Per-axis count offset: the current count minus the count that the axis position
        /// corresponds to, set on reference.
        /// </summary>
        protected Double[] m_arrayCountBaseAxis;

        /// <summary>
        /// -------------------------
        /// 以下供用户设置行定时器频率与X，Y反馈钢的对应
        /// -------------------------
        /// </summary>
        protected AbstractAxis m_pAxisX;

        protected AbstractAxis m_pAxisY;

        /// <summary>
        /// 系统行定时器1us一次，X轴转一圈10000脉冲，设每小于X轴转10000脉冲X编码器反馈钢转1脉冲，该值描述相应关系设为10000
        /// </summary>
        protected double m_nFrequencyDividingRatioX;

        /// <summary>
        /// The Y ratio is also multiplied into the Y1 and Y2 positions of the double-Y check; its
        /// default is 1 and its verify range is [-10000,10000].
        /// </summary>
        protected double m_nFrequencyDividingRatioY;

        /// <summary>
        /// 保留
        /// </summary>
        protected uint m_nReserved;

        protected byte m_nFnapReserved0;

        protected byte m_nFnapReserved1;

        public unsafe CFeedbackComponent()
        {
            bool bReturn = false;
            try
            {
                m_pFeedbackFifo = null;
                m_arrayCountInSWAxis = new int[5];
                m_arrayCountBaseAxis = new double[5];

                m_pAxisX = null;
                m_pAxisY = null;

                m_nFrequencyDividingRatioX = 1;
                m_nFrequencyDividingRatioY = 1;
                m_nReserved = 0;
                m_nFnapReserved0 = 0;
                m_nFnapReserved1 = 0;

                bReturn = true;
            }
            finally
            {
                if (bReturn == false)
                {
                    Dispose(true);
                }
            }
        }

        #region 外部接口

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // Both spare bytes accept a decimal value or "0x" followed by hex digits: "0x1F" and
            // "31" both give 31. The byte cast keeps only the low eight bits in the default
            // unchecked context, so "0x1FF" gives 255. An empty or missing attribute keeps 0.
            string strFnapReserved0 = addInType_.Element.GetAttribute("FnapReserved0");
            if (!string.IsNullOrEmpty(strFnapReserved0))
            {
                if (strFnapReserved0.Length > 2 && strFnapReserved0.Substring(0, 2) == "0x")
                {
                    m_nFnapReserved0 = (byte)Convert.ToUInt32(strFnapReserved0, 16);
                }
                else
                {
                    m_nFnapReserved0 = (byte)Convert.ToUInt32(strFnapReserved0);
                }
            }
            string strFnapReserved1 = addInType_.Element.GetAttribute("FnapReserved1");
            if (!string.IsNullOrEmpty(strFnapReserved1))
            {
                if (strFnapReserved1.Length > 2 && strFnapReserved1.Substring(0, 2) == "0x")
                {
                    m_nFnapReserved1 = (byte)Convert.ToUInt32(strFnapReserved1, 16);
                }
                else
                {
                    m_nFnapReserved1 = (byte)Convert.ToUInt32(strFnapReserved1);
                }
            }
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // The count parameters have setters, but the next timer tick overwrites any value
            // written for an axis that has a gathered feedback.
            nodeParameter.CreateParamterNode<int>("CountInSWAxis0", GetCountInSWAxis0, SetCountInSWAxis0);
            nodeParameter.CreateParamterNode<int>("CountInSWAxis1", GetCountInSWAxis1, SetCountInSWAxis1);
            nodeParameter.CreateParamterNode<int>("CountInSWAxis2", GetCountInSWAxis2, SetCountInSWAxis2);
            nodeParameter.CreateParamterNode<int>("CountInSWAxis3", GetCountInSWAxis3, SetCountInSWAxis3);
            nodeParameter.CreateParamterNode<int>("CountInSWAxis4", GetCountInSWAxis4, SetCountInSWAxis4);
            nodeParameter.CreateParamterNode<double>("FrequencyDividingRatioX", GetFDRX, SetFDRX, GetFDRXProperty, GetFDRXVerify);
            nodeParameter.CreateParamterNode<double>("FrequencyDividingRatioY", GetFDRY, SetFDRY, GetFDRYProperty, GetFDRYVerify);

        }

        public int GetCountInSWAxis0()
        {
            return m_arrayCountInSWAxis[0];
        }
        public int GetCountInSWAxis1()
        {
            return m_arrayCountInSWAxis[1];
        }
        public int GetCountInSWAxis2()
        {
            return m_arrayCountInSWAxis[2];
        }
        public int GetCountInSWAxis3()
        {
            return m_arrayCountInSWAxis[3];
        }
        public int GetCountInSWAxis4()
        {
            return m_arrayCountInSWAxis[4];
        }

        public void SetCountInSWAxis0(int nValue_)
        {
            m_arrayCountInSWAxis[0] = nValue_;
        }
        public void SetCountInSWAxis1(int nValue_)
        {
            m_arrayCountInSWAxis[1] = nValue_;
        }
        public void SetCountInSWAxis2(int nValue_)
        {
            m_arrayCountInSWAxis[2] = nValue_;
        }
        public void SetCountInSWAxis3(int nValue_)
        {
            m_arrayCountInSWAxis[3] = nValue_;
        }
        public void SetCountInSWAxis4(int nValue_)
        {
            m_arrayCountInSWAxis[4] = nValue_;
        }
        public double GetFDRX()
        {
            return m_nFrequencyDividingRatioX;
        }

        public double GetFDRY()
        {
            return m_nFrequencyDividingRatioY;
        }

        public void SetFDRX(double nValue_)
        {
            m_nFrequencyDividingRatioX = nValue_;
        }

        public void SetFDRY(double nValue_)
        {
            m_nFrequencyDividingRatioY = nValue_;
        }

        public ParameterProperty GetFDRXProperty()
        {
            return new ParameterProperty { Name = "X反馈分频比率", Desc = "X轴编码器反馈的分频比率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetFDRYProperty()
        {
            return new ParameterProperty { Name = "Y反馈分频比率", Desc = "Y轴编码器反馈的分频比率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        /// <summary>
        /// 取最多轴的通道的X、Y轴，回参考点时记下计数基准；计数每个定时周期从内核的编码器反馈（AxisFeedback）读入
        /// </summary>
        public override void Configure()
        {
            ConfigAxisPtr();
            IReferencePoint pReferenceX = m_pAxisX as IReferencePoint;
            if (pReferenceX != null)
            {
                pReferenceX.ReferencePointChanged += ReferencePointChangedX;
            }
            IReferencePoint pReferenceY = m_pAxisY as IReferencePoint;
            if (pReferenceY != null)
            {
                pReferenceY.ReferencePointChanged += ReferencePointChangedY;
            }
            // Only AxisFeedback components with Index 0 to 4 are kept, matching the five count
            // slots. The timer subscription that follows is removed again in UnInitialize.
            m_arrayFeedbacks = System.Array.FindAll(Owner.Components, d => d is AxisFeedback && ((AxisFeedback)d).Index >= 0 && ((AxisFeedback)d).Index < m_arrayCountInSWAxis.Length);
            Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Overwrites the slots on each tick; a slot without a matching feedback keeps its last
            // value, initially 0.
            foreach (AxisFeedback pFeedback in m_arrayFeedbacks)
            {
                m_arrayCountInSWAxis[pFeedback.Index] = pFeedback.CountInSW;
            }
        }

        /// <summary>
        /// 内核中轴序号小于 5 的编码器反馈
        /// </summary>
        private IMCName[] m_arrayFeedbacks = new IMCName[0];

        public IParameterVerify GetFDRXVerify()
        {
            return ParameterVerifyFactory.Create("[-10000,10000]");
        }

        public IParameterVerify GetFDRYVerify()
        {
            return ParameterVerifyFactory.Create("[-10000,10000]");
        }

        public override void UnInitialize()
        {
            Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            base.UnInitialize();
        }

        public void ReferencePointChangedX(object sender_, ReferencePointChangedEventAgrs e_)
        {
            if (e_.NewIsRefered)
            {
                // Only a change to referenced sets a base, using the axis position at that moment.
                SetFeedbackBaseX(m_pAxisX.Position);
            }
        }

        public void ReferencePointChangedY(object sender_, ReferencePointChangedEventAgrs e_)
        {
            if (e_.NewIsRefered)
            {
                SetFeedbackBaseY(m_pAxisY.Position);
            }
        }

        #endregion

        #region 内部实现

        protected void ConfigAxisPtr()
        {
            // Starts with channel 0 and replaces it only when another channel has strictly more
            // axes, so ties keep the earlier channel. Needs at least one channel, and at least two
            // axes on the chosen one.
            Channel channel = Owner.Channels[0];
            for (int i = 1; i < Owner.Channels.Length; ++i)
            {
                Channel item = Owner.Channels[i];
                if (item.Axes.Length > channel.Axes.Length)
                {
                    channel = item;
                }
            }
            m_pAxisX = channel.Axes[0];
            m_pAxisY = channel.Axes[1];
        }

        protected void SetFeedbackBaseX(double nPos_)
        {
            // Base = current count − position / (PerPulse × ratio). Example: position 10, PerPulse
            // 0.001 and ratio 1 give 10000 counts; with a current count of 12000 the base is 2000.
            // The axis Index is the slot, so it must be below 5, and the count is whatever the
            // last tick copied.
            int nCountInSWAxis = m_arrayCountInSWAxis[m_pAxisX.Index];
            double dCountBaseAxis = nPos_ / (m_pAxisX.PerPulse * m_nFrequencyDividingRatioX);
            m_arrayCountBaseAxis[m_pAxisX.Index] = nCountInSWAxis - dCountBaseAxis;
        }
        protected void SetFeedbackBaseY(double nPos_)
        {
            // Same derivation for Y, using the Y ratio.
            int nCountInSWAxis = m_arrayCountInSWAxis[m_pAxisY.Index];
            double dCountBaseAxis = nPos_ / (m_pAxisY.PerPulse * m_nFrequencyDividingRatioY);
            m_arrayCountBaseAxis[m_pAxisY.Index] = nCountInSWAxis - dCountBaseAxis;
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
