using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CFPMappingComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected Bravevia.Motion.Task.Task m_Task;

        protected Spindle m_Spindle;

        protected double m_nMaxSpeed;

        protected int m_nMaxPower;

        protected int m_nCurrentEntityID;

        protected int m_nType;

        protected bool m_bEnable;

        protected IntPtr m_pCmd;

        protected int m_nPower;

        protected bool m_bPowerDirty;

        protected bool m_bPowerCommandChanged;

        protected int m_nCurLI;

        protected IntPtr m_pSpeedometerXY;

        protected IntPtr m_nFPMap;

        protected static int c_nMaxCommandSize = 65536;

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            m_Task = RefComponentManager.GetComponent<Bravevia.Motion.Task.Task>("Task");
            m_Spindle = RefComponentManager.GetComponent<Spindle>("Spindle");
            base.Initialize();
        }

        public override void Configure()
        {
        }

        /// <summary>
        /// Maps a speed to a 0 to 100 percentage index into a 101-entry int table. A non-positive
        /// maximum speed, or any speed at or above the maximum, uses entry 100. Negative results
        /// use entry 0.
        /// </summary>
        protected int MapFP(double nSpeed_)
        {
            int nIndex = 100;
            if (!(m_nMaxSpeed <= 0d))
            {
                // Example: speed 0.064 scales to 500. With a maximum of 1000 that gives 50.
                int nPercent = (int)(nSpeed_ * 1e+06 * 0.0078125 / m_nMaxSpeed * 100d + 0.5);
                if (nPercent < 100)
                {
                    nIndex = nPercent < 0 ? 0 : nPercent;
                }
            }

            // The table entry is a percentage of maximum power, rounded half up. Example: entry 40
            // with maximum 2000 gives (80000 + 50) / 100 = 800. The result is clamped to 0 through
            // maximum.
            int nPower = (Marshal.ReadInt32(m_nFPMap, nIndex * 4) * m_nMaxPower + 50) / 100;
            return Math.Max(0, Math.Min(nPower, m_nMaxPower));
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {
                    OnDisposing();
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
                    OnFinalizing();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
