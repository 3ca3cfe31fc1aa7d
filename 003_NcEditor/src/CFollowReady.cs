/*
 * Drives a FollowReady output bit from the owner's multimedia timer. Only every third tick does
 * any work. The bit is set when three conditions hold: the analog input's magnitude is within the
 * tolerance scaled to the 0–255 input range, the Follow bit is on, and the axis feedback position
 * has not moved since the last sample. Initialize resolves the ports and feedback by name and
 * registers the tolerance and full-scale parameters. Configure subscribes the timer handler and
 * UnInitialize removes it. The sample counter, the running flag and the previous position are
 * static, so every instance shares them.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CFollowReady : MCAbstractComponent<MCKernel>
    {
        public CFollowReady()
        {
            bool bConstructorSucceed = false;
            try
            {
                // Defaults: a tolerance of 0.01 against a full scale of 10.
                m_nTolerance = 0.01;
                m_nMaxAVI = 10.0;
                m_pAIN1 = null;
                m_pFollowReady = null;
                m_pFollow = null;
                m_pFeedback = null;
                bConstructorSucceed = true;
            }
            finally
            {
                if (!bConstructorSucceed)
                {
                    base.Dispose(true);
                }
            }
        }

        public double GetTolerance()
        {
            return m_nTolerance;
        }

        public void SetTolerance(double nTolerance_)
        {
            // Both bounds are inclusive; any value outside 0..10 throws the range exception and
            // leaves the field unchanged.
            if (0 <= nTolerance_ && 10 >= nTolerance_)
            {
                m_nTolerance = nTolerance_;
            }
            else
                throw new ParameterRangeOutOfArgumentException(nTolerance_, 0, 10);
        }

        public double GetMaxAVI()
        {
            return m_nMaxAVI;
        }

        public void SetMaxAVI(double nValue_)
        {
            // Inclusive range 0..100. A value of 0 is accepted and makes the threshold in
            // OnMmTimerElapsed infinite for a positive tolerance, or NaN for a zero tolerance;
            // with NaN the analog test never passes.
            if (0 <= nValue_ && 100 >= nValue_)
            {
                m_nMaxAVI = nValue_;
            }
            else
                throw new ParameterRangeOutOfArgumentException(nValue_, 0, 100);
        }

        public ParameterProperty GetToleranceProperty()
        {
            return new ParameterProperty { Name = "跟随到位容差", Desc = "跟随误差在此范围内时跟随到位", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetMaxAVIProperty()
        {
            return new ParameterProperty { Name = "模拟量满量程", Desc = "模拟量输入255对应的跟随误差", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public override void Initialize()
        {
            // OnMmTimerElapsed dereferences all four of these without a null check, so each name
            // has to resolve.
            m_pAIN1 = RefComponentManager.GetComponent<AnalogPort>("AIN1");
            m_pFeedback = RefComponentManager.GetComponent<AxisFeedback>("Feedback");
            m_pFollowReady = RefBitPortManager.GetBitPort("FollowReady");
            m_pFollow = RefBitPortManager.GetBitPort("Follow");
            ParameterCategoryNode cate = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            cate.CreateParamterNode<double>("FollowReadyTolerance", ParameterUnit.Micrometer, GetTolerance, SetTolerance, GetToleranceProperty);
            cate.CreateParamterNode<double>("MaxAVI", ParameterUnit.Micrometer, GetMaxAVI, SetMaxAVI, GetMaxAVIProperty);
            base.Initialize();
        }

        public override void Configure()
        {
            Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        public override void UnInitialize()
        {
            Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // The counter steps 1, 2, 0, and the check only passes on the 0, so the rest of the
            // method runs on each third tick.
            ++m_nSampleCounter;
            m_nSampleCounter %= m_nSampleSchedule;
            if (0 != m_nSampleCounter)
            {
                return;
            }
            // On the first sample the previous position is seeded from the feedback so the first
            // velocity comes out as 0. If reading Position throws, the flag is cleared so the next
            // sample retries the seeding.
            if (0 == (m_dwThreadState & IS_THREAD_RUNNING))
            {
                m_dwThreadState |= IS_THREAD_RUNNING;
                bool bSucceed = false;
                try
                {
                    m_nPreviousPosition = m_pFeedback.Position;
                    bSucceed = true;
                }
                finally
                {
                    if (!bSucceed)
                    {
                        m_dwThreadState &= (~IS_THREAD_RUNNING);
                    }
                }
            }

            double nPos = m_pFeedback.Position;
            // Example: a move of 0.003 over the 3-tick window gives 0.003 / 3 * 1000 = 1 per
            // second.
            double nVelocity = ((nPos - m_nPreviousPosition) / m_nSampleSchedule) * 1000;//换算到s，1ms*3
            m_nPreviousPosition = m_pFeedback.Position;
            byte bReady;
            // Example with the defaults: 0.01 / 10 * 255 = 0.255, so only an analog value that
            // truncates to 0 counts as within tolerance.
            double nAcceptValue = m_nTolerance / m_nMaxAVI * 255;
            // A velocity with a magnitude under 1e-6 is treated as standing still.
            if ((Math.Abs((int)m_pAIN1.Value) <= nAcceptValue) && m_pFollow.Value && (Math.Abs(nVelocity)<0.000001))
            {
                bReady = 1;
            }
            else
                bReady = 0;
            m_pFollowReady.Value = (bReady != 0);
        }

        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            // The component holds no resources of its own, so both branches only hand off to the
            // base.
            if (true == bDisposing_)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
            else
            {
                try
                {
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion

        protected double m_nTolerance;
        protected double m_nMaxAVI;
        protected AnalogPort m_pAIN1;
        protected IMCBitPort m_pFollowReady;
        protected IMCBitPort m_pFollow;
        protected AxisFeedback m_pFeedback;

        /// <summary>
        /// These are static, so all instances share one sample cadence and one stored position.
        /// </summary>
        protected static int m_nSampleCounter;
        protected const int m_nSampleSchedule = 3;
        protected static uint m_dwThreadState;
        protected const uint IS_THREAD_RUNNING = 1;
        protected static double m_nPreviousPosition;
    };
}
