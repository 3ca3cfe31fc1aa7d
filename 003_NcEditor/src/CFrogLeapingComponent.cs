/*
 * Exposes the settings of a native worker, reached through the unmanaged pointer m_pDoer, as
 * runtime parameters, and starts that worker on Initialize. Setters clamp each value and write it
 * straight into the native structure. Max leaping time and safety factor are coupled: the getter
 * scales the stored time by the inverse factor, the setter undoes that, and changing the factor
 * re-stores the time. m_pDoer must point to a valid worker before any accessor runs, since none
 * checks it.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CFrogLeapingComponent : Bravevia.MotionControl.Core.MCAbstractComponent<Bravevia.MotionControl.Core.Channel>, IPostprocessing
    {
        protected static int c_nMaxCommandSize = 65536;

        protected unsafe CFrogLeapingDoer* m_pDoer;

        protected bool m_bFrogLeaping;

        protected unsafe void* m_pCmd;

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public unsafe override void Initialize()
        {
            base.Initialize();

            // Registers four parameters under a category named after this component, each wired to
            // the accessors below.
            ParameterCategoryNode pConfigurationParam = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            pConfigurationParam.CreateParamterNode<bool>("Enable", ParameterUnit.None, GetEnable, SetEnable, GetEnableProperty);
            pConfigurationParam.CreateParamterNode<int>("MaxLeapingTime", ParameterUnit.ms, GetMaxLeapingTime, SetMaxLeapingTime, GetMaxLeapingTimeProperty, GetMaxLeapingTimeVerify);
            pConfigurationParam.CreateParamterNode<double>("SafetyFactor", ParameterUnit.None, GetSafetyFactor, SetSafetyFactor, GetSafetyFactorProperty, GetSafetyFactorVerify);
            pConfigurationParam.CreateParamterNode<double>("MinLeapingLength", ParameterUnit.mm, GetMinLeapingLength, SetMinLeapingLength, GetMinLeapingLengthProperty, GetMinLeapingLengthVerify);

            // Port index -1 is passed when the bit port named "DPort" or "UPort" is not found.
            int nDPort = -1;
            IMCBitPort pBitPortD = RefBitPortManager.GetBitPort("DPort");
            if (pBitPortD != null)
                nDPort = pBitPortD.Index;

            int nUPort = -1;
            IMCBitPort pBitPortU = RefBitPortManager.GetBitPort("UPort");
            if (pBitPortU != null)
                nUPort = pBitPortU.Index;

            Module1.TryStartFrogLeapingDoer(m_pDoer, nDPort, nUPort);
        }


        public override void Configure()
        {
        }

        unsafe public int GetMaxLeapingTime()
        {
            int nMaxLeapingTime = m_pDoer->m_nMaxLeapingTime;

            // Reports the larger of the stored time and the stored time times the inverse factor,
            // rounded half up; e.g. stored 100 with inverse 2 gives max(100, 200) = 200, with
            // inverse 0.5 gives max(100, 50) = 100.
            int nTime = (int)(m_pDoer->m_nInverseSafetyFactor * nMaxLeapingTime + 0.5);

            int nMaxTime;

            if (nMaxLeapingTime > nTime)
            {
                nMaxTime = nMaxLeapingTime;
            }
            else
            {
                nMaxTime = nTime;
            }

            return nMaxTime;
        }

        unsafe public void SetMaxLeapingTime(int nValue_)
        {
            // Undoes the getter's scaling by keeping the smaller of the input and input divided by
            // the inverse factor; e.g. 200 with inverse 2 stores min(200, 100) = 100, which the
            // getter shows as 200.
            int nValidMaxLeapingTimeMax = (int)(nValue_ / m_pDoer->m_nInverseSafetyFactor + 0.5);

            int nMaxLeapingTime;
            if (nValue_ < nValidMaxLeapingTimeMax)
            {
                nMaxLeapingTime = nValue_;
            }
            else
            {
                nMaxLeapingTime = nValidMaxLeapingTimeMax;
            }

            int nResConvert;

            // Clamped to [10, 1000], so 5 becomes 10 and 5000 becomes 1000.
            if (nMaxLeapingTime < 1000)
            {
                if (nMaxLeapingTime < 10)
                {
                    nResConvert = 10;
                }
                else
                {
                    nResConvert = nMaxLeapingTime;
                }
            }
            else
            {
                nResConvert = 1000;
            }

            m_pDoer->m_nMaxLeapingTime = nResConvert;
        }

        public IParameterVerify GetMaxLeapingTimeVerify()
        {
            return ParameterVerifyFactory.Create("[10,1000]");
        }

        unsafe public double GetSafetyFactor()
        {
            return 1 / m_pDoer->m_nInverseSafetyFactor;
        }

        unsafe public void SetSafetyFactor(double nValue_)
        {
            // The displayed time is read before the factor changes so it can be re-stored under
            // the new one; e.g. inverse 1 and stored 100, then safety factor 0.5: inverse becomes
            // 2, stored becomes 50, and the getter still shows 100.
            int nMaxTime = GetMaxLeapingTime();

            double nSafetyFactor = 1 / nValue_;

            double nResConvert;

            // The inverse is clamped to [0.1, 10]; an input of 0 gives an infinite inverse, which
            // becomes 10.
            if (nSafetyFactor < 10)
            {
                if (nSafetyFactor < 0.1)
                {
                    nResConvert = 0.1;
                }
                else
                {
                    nResConvert = nSafetyFactor;
                }
            }
            else
            {
                nResConvert = 10;
            }

            m_pDoer->m_nInverseSafetyFactor = nResConvert;

            SetMaxLeapingTime(nMaxTime);
        }

        public IParameterVerify GetSafetyFactorVerify()
        {
            return ParameterVerifyFactory.Create("[0.1,10.0]");
        }

        unsafe public double GetMinLeapingLength()
        {
            return m_pDoer->m_nMinLeapingLength;
        }

        unsafe public void SetMinLeapingLength(double nValue_)
        {
            CFrogLeapingDoer* pDoer = m_pDoer;

            double nResConvert;

            // Below 0.01 becomes 0.01 and 100 or more becomes 100.
            if (nValue_ < 100)
            {
                if (nValue_ < 0.01)
                {
                    nResConvert = 0.01;
                }
                else
                {
                    nResConvert = nValue_;
                }
            }
            else
            {
                nResConvert = 100;
            }

            pDoer->m_nMinLeapingLength = nResConvert;
        }

        public IParameterVerify GetMinLeapingLengthVerify()
        {
            return ParameterVerifyFactory.Create("[0.01,100.0]");
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bManaged_)
        {
            // base.Dispose runs in finally with the same flag, so base cleanup still happens if
            // this level's cleanup throws.
            if (bManaged_)
            {
                try
                {
                    Dispose_mg();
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
                    Dispose_umg();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }


    }
}
