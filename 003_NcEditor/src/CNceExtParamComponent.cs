/*
 * Keeps extra machine parameters and registers them with the runtime under this component's name:
 * a laser power on a 0 to 10 scale, stored as the spindle's programmed RPM, and three lengths for
 * the ACE check. The spindle is fetched in Initialize, so the laser power accessors need
 * Initialize to have run. The lengths constrain each other: twice the minimum ACE distance must
 * stay below both load-shaft ranges, and each setter throws ParameterRangeOutOfArgumentException
 * rather than store a value that breaks this.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public class CNceExtParamComponent : Bravevia.MotionControl.Core.MCAbstractComponent<Bravevia.MotionControl.Core.MCKernel>
    {
        public Spindle m_Spindle;

        // 针对ACE的防撞饰条判断
        private double m_nMinDistanceAcePosition; // ACE与主轴的间距（mm）
        private double m_nXMovDistanceOfLoadShaft; // XYZ轴装夹轴移动范围(mm)
        private double m_nYMovDistanceOfLoadShaft;

        public CNceExtParamComponent()
        {
            try
            {
                m_Spindle = null;

                // The defaults meet the cross-check, since 2 × 2 = 4 is below both 100 mm ranges.
                m_nMinDistanceAcePosition = 2;
                m_nXMovDistanceOfLoadShaft = 100;
                m_nYMovDistanceOfLoadShaft = 100;
            }
            catch
            {
                Dispose(true);
            }
        }

        //////////////////////////////////////////////
        // 激 光 功 率
        //////////////////////////////////////////////
        public double GetLaserPower()
        {
            double nLaserPower;

            // e.g. ProgramRpm 10000 with MaxRpm 20000 gives 10000 × 10 / 20000 = 5.
            double nRpm = m_Spindle.ProgramRpm * 10.0;

            nLaserPower = nRpm / m_Spindle.MaxRpm;

            return nLaserPower;
        }

        public void SetLaserPower(double nValue_)
        {
            double nProgramLaserPower;

            // Out-of-range input is clamped, not rejected: below 0 becomes 0, above 10 becomes 10.
            if (nValue_ < 0 || nValue_ > 10)
            {
                if (nValue_ < 0)
                {
                    nProgramLaserPower = 0;
                }
                else
                {
                    nProgramLaserPower = 10;
                }
            }
            else
            {
                nProgramLaserPower = nValue_;
            }

            // The cast to uint drops the fraction, so a read-back can come out slightly lower;
            // e.g. MaxRpm 999 and power 5 store 499, which reads back as about 4.995.
            m_Spindle.ProgramRpm = (uint)(m_Spindle.MaxRpm * nProgramLaserPower / 10.0);
        }

        public Bravevia.Utility.IParameterVerify GetLaserPowerVerify()
        {
            return Bravevia.Utility.ParameterVerifyFactory.Create(@"[0,10]");
        }

        //////////////////////////////////////////////
        // 针对ACE的防撞饰条判断
        //////////////////////////////////////////////

        public double GetMinDistanceAcePosition()
        {
            return m_nMinDistanceAcePosition;
        }

        public void SetMinDistanceAcePosition(double nMinDistanceAcePosition_)
        {
            double d2MinDistanceAcePosition = nMinDistanceAcePosition_ * 2;

            // Both ranges must exceed twice the new distance; on failure the reported upper bound
            // is half the smaller range, e.g. X 100, Y 80 and distance 45 give 90, not below 80,
            // so the exception names 0 to 40.
            if (d2MinDistanceAcePosition < m_nXMovDistanceOfLoadShaft && d2MinDistanceAcePosition < m_nYMovDistanceOfLoadShaft)
            {
                m_nMinDistanceAcePosition = nMinDistanceAcePosition_;
            }
            else
            {
                if (m_nXMovDistanceOfLoadShaft > m_nYMovDistanceOfLoadShaft)
                {
                    throw new Bravevia.Utility.ParameterRangeOutOfArgumentException(nMinDistanceAcePosition_, 0, m_nYMovDistanceOfLoadShaft / 2);
                }
                else
                {
                    throw new Bravevia.Utility.ParameterRangeOutOfArgumentException(nMinDistanceAcePosition_, 0, m_nXMovDistanceOfLoadShaft / 2);
                }
            }
        }

        public Bravevia.Utility.IParameterVerify GetMinDistanceAcePositionVerify()
        {
            // The setter adds the cross-check against the travel ranges on top of this interval.
            return Bravevia.Utility.ParameterVerifyFactory.Create(@"(0,10]");
        }

        public double GetXMovDistanceOfLoadShaft()
        {
            return m_nXMovDistanceOfLoadShaft;
        }

        public void SetXMovDistanceOfLoadShaft(double nXMovDistanceOfLoadShaft_)
        {
            double d2MinDistanceAcePosition = m_nMinDistanceAcePosition * 2;

            // A range at or below twice the current minimum distance is refused; with the default
            // distance 2, any value up to 4 throws and the exception reports 4 to 200.
            if (nXMovDistanceOfLoadShaft_ <= d2MinDistanceAcePosition)
            {
                throw new Bravevia.Utility.ParameterRangeOutOfArgumentException(nXMovDistanceOfLoadShaft_, d2MinDistanceAcePosition, 200);
            }

            m_nXMovDistanceOfLoadShaft = nXMovDistanceOfLoadShaft_;
        }

        public Bravevia.Utility.IParameterVerify GetXMovDistanceOfLoadShaftVerify()
        {
            return Bravevia.Utility.ParameterVerifyFactory.Create(@"(0,200]");
        }

        public double GetYMovDistanceOfLoadShaft()
        {
            return m_nYMovDistanceOfLoadShaft;
        }

        public void SetYMovDistanceOfLoadShaft(double nYMovDistanceOfLoadShaft_)
        {
            double d2MinDistanceAcePosition = m_nMinDistanceAcePosition * 2;

            // Same rule as the X range, checked against the current minimum ACE distance.
            if (nYMovDistanceOfLoadShaft_ <= d2MinDistanceAcePosition)
            {
                throw new Bravevia.Utility.ParameterRangeOutOfArgumentException(nYMovDistanceOfLoadShaft_, d2MinDistanceAcePosition, 200);
            }

            m_nYMovDistanceOfLoadShaft = nYMovDistanceOfLoadShaft_;
        }

        public Bravevia.Utility.IParameterVerify GetYMovDistanceOfLoadShaftVerify()
        {
            return Bravevia.Utility.ParameterVerifyFactory.Create(@"(0,200]");
        }

        //////////////////////////////////////////////

        public override void Initialize()
        {
            base.Initialize();
            m_Spindle = RefComponentManager.GetComponent<Spindle>("Spindle");

            Bravevia.Utility.ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // No property is given; each node gets a getter, setter and verifier.
            nodeParameter.CreateParamterNode<double>("LaserPower", Bravevia.Utility.ParameterUnit.None, GetLaserPower, SetLaserPower, null, GetLaserPowerVerify);
            nodeParameter.CreateParamterNode<double>("MinDistanceAcePosition", Bravevia.Utility.ParameterUnit.Length, GetMinDistanceAcePosition, SetMinDistanceAcePosition, null, GetMinDistanceAcePositionVerify);
            nodeParameter.CreateParamterNode<double>("XMovDistanceOfLoadShaft", Bravevia.Utility.ParameterUnit.Length, GetXMovDistanceOfLoadShaft, SetXMovDistanceOfLoadShaft, null, GetXMovDistanceOfLoadShaftVerify);
            nodeParameter.CreateParamterNode<double>("YMovDistanceOfLoadShaft", Bravevia.Utility.ParameterUnit.Length, GetYMovDistanceOfLoadShaft, SetYMovDistanceOfLoadShaft, null, GetYMovDistanceOfLoadShaftVerify);
        }

        public override void Configure()
        {
        }
    }
}
