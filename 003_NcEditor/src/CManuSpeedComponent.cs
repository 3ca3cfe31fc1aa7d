/*
 * Keeps the manual low, high and maximum speeds and exposes them together with the live jog and
 * incremental motion speeds. Initialize resolves the JogMotion and IncMotion components. It then
 * registers three Parameter nodes, each with a getter, a checked setter, an unchecked initializer
 * and a property, plus Dynamic nodes for the turbo flag and the current jog and incremental
 * speeds. The low and high setters keep low at or below high by moving the other value when
 * needed. Those setters, and the turbo and speed getters, rely on Initialize having found the
 * motion components.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CManuSpeedComponent : MCAbstractComponent<MCKernel>
    {
        public JogMotion m_JogMotion;
        public IIncreaseMotion m_IncMotion;

        /// <summary>
        /// Constructor defaults: a low of 20, a high of 30 and a max of 50.
        /// </summary>
        public double m_nManuSpeedLow;
        public double m_nManuSpeedHigh;
        public double m_nManuSpeedMax;

        public CManuSpeedComponent()
        {
            bool bConstructorSucceed = (false);
            try
            {
                m_nManuSpeedLow = 20;
                m_nManuSpeedHigh = 30;
                m_nManuSpeedMax = 50;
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

        public double GetManuSpeedMax()
        {
            return m_nManuSpeedMax;
        }

        public double GetManuSpeedLow()
        {
            return (m_nManuSpeedLow);
        }

        public double GetManuSpeedHigh()
        {
            return (m_nManuSpeedHigh);
        }

        public bool GetIsTurboOn()
        {
            // Reads through m_JogMotion, so this fails until Initialize has resolved JogMotion.
            return m_JogMotion.IsTurboOn;
        }

        public void SetIsTurboOn(bool bValue_)
        {
            m_JogMotion.IsTurboOn = bValue_;
        }

        /// <summary>
        /// 当前的点动速度：超快开关打开时为快速点动速度
        /// </summary>
        public double GetManuJogSpeed()
        {
            // Returns VelocityQuick while turbo is on and Velocity otherwise.
            return m_JogMotion.IsTurboOn ? m_JogMotion.VelocityQuick : m_JogMotion.Velocity;
        }

        public double GetManuIncSpeed()
        {
            return m_IncMotion.Velocity;
        }

        public ParameterProperty GetManuSpeedMaxProperty()
        {
            return new ParameterProperty { Name = "手动最高速度", Desc = "手动速度的上限", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetManuSpeedLowProperty()
        {
            return new ParameterProperty { Name = "手动低速", Desc = "手动低速档的速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetManuSpeedHighProperty()
        {
            return new ParameterProperty { Name = "手动高速", Desc = "手动高速档的速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public void SetManuSpeedMax(double nValue_)
        {
            // Inclusive bounds of 1/60 and 5000/60, about 0.0167 and 83.33. This check does not
            // compare the value against the low or high speed.
            if (nValue_ <= (5000.0 / 60) && nValue_>=(1.0/60))
            {
                m_nManuSpeedMax = nValue_;
            }
            else
                throw new ParameterRangeOutOfArgumentException(nValue_, 1.0 / 60, 5000.0 / 60);
        }

        /// <summary>
        /// Registered as the initializer for ManuSpeedMax, this assigns the value without the range
        /// check that SetManuSpeedMax applies.
        /// </summary>
        public void InitializeManuSpeedMax(double nValue_)
        {
            m_nManuSpeedMax = nValue_;
        }

        public void SetManuSpeedLow(double nVelocity_)
        {
            // Before JogMotion is resolved, the value is dropped silently instead of throwing.
            if (null == m_JogMotion)
            {
                return;
            }

            // The upper bound is the MaxVelocity of the jog motion's owner, not m_nManuSpeedMax.
            if ((nVelocity_ <= m_JogMotion.Owner.MaxVelocity && nVelocity_ >= 1.0 / 60))
            {
                // Example: with high at 30, setting low to 40 sets both to 40, so low never
                // exceeds high.
                if (nVelocity_ > m_nManuSpeedHigh)
                {
                    m_nManuSpeedHigh = nVelocity_;
                    m_nManuSpeedLow = nVelocity_;
                }
                else
                {
                    m_nManuSpeedLow = nVelocity_;
                }
                return;
            }

            throw new ParameterRangeOutOfArgumentException(nVelocity_, 1.0 / 60, m_JogMotion.Owner.MaxVelocity);
        }

        public void InitializelManuSpeedLow(double nVelocity_)
        {
            m_nManuSpeedLow = nVelocity_;
        }

        public void SetManuSpeedHigh(double nVelocity_)
        {
            if (null == m_JogMotion)
            {
                return;
            }

            if ((nVelocity_ <= m_JogMotion.Owner.MaxVelocity && nVelocity_ >= 1.0 / 60))
            {
                // Example: with low at 20, setting high to 10 sets both to 10.
                if (nVelocity_ < m_nManuSpeedLow)
                {
                    m_nManuSpeedLow = nVelocity_;
                    m_nManuSpeedHigh = nVelocity_;
                }
                else
                {
                    m_nManuSpeedHigh = nVelocity_;
                }
                return;
            }

            throw new ParameterRangeOutOfArgumentException(nVelocity_, 1.0 / 60, m_JogMotion.Owner.MaxVelocity);
        }

        public void InitializeManuSpeedHigh(double nVelocity_)
        {
            m_nManuSpeedHigh = nVelocity_;
        }

        public override void Initialize()
        {
            base.Initialize();
            m_JogMotion = RefComponentManager.GetComponent<JogMotion>("JogMotion");
            m_IncMotion = RefComponentManager.GetComponent<IIncreaseMotion>("IncMotion");

            ParameterCategoryNode cate = MCRuntime.Instance.DataManager.Parameter.Create(Name);

            // The null verifier cast selects the overload that takes an initializer and a property
            // but no verifier.
            cate.CreateParamterNode<double>("ManuSpeedMax", ParameterUnit.VelocitySecond, GetManuSpeedMax, SetManuSpeedMax, InitializeManuSpeedMax, GetManuSpeedMaxProperty, (Func<IParameterVerify>)null);
            cate.CreateParamterNode<double>("ManuSpeedLow", ParameterUnit.VelocitySecond, GetManuSpeedLow, SetManuSpeedLow, InitializelManuSpeedLow, GetManuSpeedLowProperty, (Func<IParameterVerify>)null);
            cate.CreateParamterNode<double>("ManuSpeedHigh", ParameterUnit.VelocitySecond, GetManuSpeedHigh, SetManuSpeedHigh, InitializeManuSpeedHigh, GetManuSpeedHighProperty, (Func<IParameterVerify>)null);

            // The variable is reused for the Dynamic tree, so the nodes below are grouped apart
            // from the stored parameters.
            cate = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            cate.CreateParamterNode<bool>("IsTurboOn", ParameterUnit.None, GetIsTurboOn, SetIsTurboOn);

            // Read-only nodes: each reflects the current motion state every time it is read.
            cate.CreateParamterNode<double>("ManuJogSpeed", ParameterUnit.VelocitySecond, GetManuJogSpeed);
            cate.CreateParamterNode<double>("ManuIncSpeed", ParameterUnit.VelocitySecond, GetManuIncSpeed);
        }

        public override void Configure()
        {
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
    };
}
