/*
 * Drives a main rotary axis together with up to three branch axes, found at Configure under the
 * names OwnerAxis0 to OwnerAxis2. Write splits each displacement between the main axis, through
 * the base class, and each branch's MainAxisWrite according to an enable mode. That mode is
 * registered as the EnableMode parameter and reset to 1 when the channel enters Idle or Estop. The
 * overridden parameter getters return the main axis value but throw when a branch differs, so all
 * axes must be set up alike.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

namespace NcEditor
{
    public class CMainRevAxisComponent : CRevAxisComponent
    {
        public CMainRevAxisComponent()
            : base()
        {
            // Starts empty, so Write and the getters loop over zero branches before Configure or
            // when none are found.
            m_arrayBranchAxis = new CBranchRevAxisComponent[0];
            // Mode 0 drives only the main axis, mode 2 only the branches, and mode 1 both; see
            // Write.
            m_nEnableMode = 1;
            // While a flag is false, a mismatch between the main value and a branch value of that
            // parameter throws; a true flag lets the main value through unchecked.
            m_bPerPulseDirty = false;
            m_bAssemblyDirectionDirty = false;
            m_bStartupVelocityDirty = false;
            m_bMaxVelocityDirty = false;
            m_bMaxAccelerationDirty = false;
            m_bMaxAccAccDirty = false;
            m_bDiameterDirty = false;
        }

        private CBranchRevAxisComponent[] m_arrayBranchAxis;
        private int m_nEnableMode;
        private bool m_bPerPulseDirty;
        private bool m_bAssemblyDirectionDirty;
        private bool m_bStartupVelocityDirty;
        private bool m_bMaxVelocityDirty;
        private bool m_bMaxAccelerationDirty;
        private bool m_bMaxAccAccDirty;
        private bool m_bDiameterDirty;

        public override void Initialize()
        {
            base.Initialize();
            // Subscribes to the first channel only, so the owner must have at least one channel at
            // Initialize.
            base.Owner.Channels[0].StateChanged += this.channel_StateChanged;
        }

        public int GetEnableMode()
        {
            return m_nEnableMode;
        }

        public void SetEnableMode(int nEnable_)
        {
            // Out-of-range values fall back to 1 rather than being rejected: SetEnableMode(5) and
            // SetEnableMode(-1) both leave mode 1.
            if (nEnable_ >= 0 && nEnable_ <= 2)
            {
                m_nEnableMode = nEnable_;
            }
            else
            {
                m_nEnableMode = 1;
            }
        }

        public override void Configure()
        {
            base.Configure();
            Int32 i = 0;
            // The lookup stops at the first missing name. With OwnerAxis0 and OwnerAxis2 present
            // but OwnerAxis1 missing, only one branch is used. The loop bound caps the count at
            // three.
            do
            {
                String sAxisName = String.Format("OwnerAxis{0}", i);

                CBranchRevAxisComponent pBranchAxis = base.RefComponentManager.GetComponent<CBranchRevAxisComponent>(sAxisName);
                if (pBranchAxis == null)
                {
                    break;
                }
                Int32 j = i + 1;
                // Grows the array by one slot for each branch found; i then becomes the new
                // length.
                Array.Resize<CBranchRevAxisComponent>(ref m_arrayBranchAxis, j);
                m_arrayBranchAxis[i] = pBranchAxis;
                i = j;
            }while(i < 3);

            // Registered after the branches are collected. Reads and writes go through
            // GetEnableMode and SetEnableMode, so the range fallback applies.
            MCRuntime.Instance.DataManager.Parameter.Create(Name).CreateParamterNode<Int32>("EnableMode", ParameterUnit.None, GetEnableMode, SetEnableMode);
        }

        public override double PerPulse
        {
            get
            {
                double nCurrent = base.PerPulse;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        double nPerPulse = m_arrayBranchAxis[i].PerPulse;

                        // Absolute tolerance of 1e-8: a main value of 0.01 and a branch value of
                        // 0.010000005 differ by 5e-9 and pass, while 0.0101 throws.
                        double nDifference = Math.Abs(nPerPulse - nCurrent);
                        if (nDifference > 0.00000001 && m_bPerPulseDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override Direction AssemblyDirection
        {
            get
            {
                Direction nCurrent = base.AssemblyDirection;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        Direction nAssemblyDirection = m_arrayBranchAxis[i].AssemblyDirection;

                        // Directions are compared exactly, with no tolerance.
                        if (nAssemblyDirection != nCurrent && m_bAssemblyDirectionDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override double StartupVelocity
        {
            get
            {
                double nCurrent = base.StartupVelocity;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        // This getter is the only one that skips null entries in the array.
                        if (m_arrayBranchAxis[i] != null)
                        {
                            double nStartupVelocity = m_arrayBranchAxis[i].StartupVelocity;

                            double nDifference = Math.Abs(nStartupVelocity - nCurrent);
                            if (nDifference > 0.00000001 && m_bStartupVelocityDirty == false)
                            {
                                throw new Exception("Child Param is different!");
                            }
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override double MaxVelocity
        {
            get
            {
                double nCurrent = base.MaxVelocity;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        double nMaxVelocity = m_arrayBranchAxis[i].MaxVelocity;

                        double nDifference = Math.Abs(nMaxVelocity - nCurrent);
                        if (nDifference > 0.00000001 && m_bMaxVelocityDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override double MaxAcceleration
        {
            get
            {
                double nCurrent = base.MaxAcceleration;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        double nMaxAcceleration = m_arrayBranchAxis[i].MaxAcceleration;

                        double nDifference = Math.Abs(nMaxAcceleration - nCurrent);
                        if (nDifference > 0.00000001 && m_bMaxAccelerationDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override double MaxAccAcc
        {
            get
            {
                double nCurrent = base.MaxAccAcc;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        double nMaxAccAcc = m_arrayBranchAxis[i].MaxAccAcc;

                        double nDifference = Math.Abs(nMaxAccAcc - nCurrent);
                        if (nDifference > 0.00000001 && m_bMaxAccAccDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        public override double Diameter
        {
            get
            {
                double nCurrent = base.Diameter;
                if (m_arrayBranchAxis != null)
                {
                    for (int i = 0; i < m_arrayBranchAxis.Length; i++)
                    {
                        double nDiameter = m_arrayBranchAxis[i].Diameter;

                        double nDifference = Math.Abs(nDiameter - nCurrent);
                        if (nDifference > 0.00000001 && m_bDiameterDirty == false)
                        {
                            throw new Exception("Child Param is different!");
                        }
                    }
                }
                return nCurrent;
            }
        }

        /// <summary>
        /// Entering Idle or Estop from another state resets the mode to 1, so a restricted mode
        /// does not carry over to the next run.
        /// </summary>
        public void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {
            // && binds tighter than ||, so each half is a separate transition test.
            if (e_.NewState == ChannelState.Idle && e_.OldState != ChannelState.Idle ||
                e_.NewState == ChannelState.Estop && e_.OldState != ChannelState.Estop)
            {
                m_nEnableMode = 1;
            }
        }

        public override bool Write(double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            double dis = 0;
            // Main axis share: the full displacement in modes 0 and 1, zero in mode 2 or any other
            // value. base.Write also feeds this share into the follow calculation of
            // CRevAxisComponent.
            switch (m_nEnableMode)
            {
                case 1:
                case 0:
                    dis = physicalDisplacement;
                    break;
                default:
                    dis = 0;
                    break;
            }
            bool allWritten = base.Write(dis, shareDownFifoType);
            dis = 0;
            // Branch share: the full displacement in modes 1 and 2, zero otherwise. Example for
            // Write(5): mode 0 gives the main axis 5 and the branches 0, mode 2 gives the main
            // axis 0 and each branch 5.
            switch (m_nEnableMode)
            {
                case 1:
                case 2:
                    dis = physicalDisplacement;
                    break;
                default:
                    dis = 0;
                    break;
            }
            for (int i = 0; i < m_arrayBranchAxis.Length; i++)
            {
                // &= does not short-circuit, so every branch is written even after a false result.
                // The return is true only if the main write and all branch writes returned true.
                allWritten &= m_arrayBranchAxis[i].MainAxisWrite(dis, shareDownFifoType);
            }
            return allWritten;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                }
                finally
                {
                    // Nothing of its own is released; both paths just forward to the base with the
                    // matching flag.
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
    }
}
