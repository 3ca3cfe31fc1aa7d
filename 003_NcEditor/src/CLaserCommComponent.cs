/*
 * Manages a single static native laser communication object. Configure creates it over "Ethernet"
 * or "COM1", passing the laser type as text. Initialize publishes state nodes for the transport,
 * whether the object exists, the laser type, and readable and writable Emission and AimingBeam
 * values. Those values are read and written by name through GetLaserValue and SetLaserValue.
 * Dispose closes the board, turns off the aiming beam and emission if they are on, closes the
 * laser, destroys the object and nulls the pointer. The pointer is static, so all instances share
 * it, and each constructor resets it to null.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using RS232;

namespace NcEditor
{
    public partial class CLaserCommComponent : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Shared by every instance. It is null until Configure runs, and Dispose sets it back to
        /// null.
        /// </summary>
        public static unsafe CRS232* ms_pLaserComm;

        /// <summary>
        /// Set to -1 by the constructor. Configure passes it to CreateRS232 as text, and the close
        /// calls in Dispose also receive it.
        /// </summary>
        protected int m_nLaserType;

        protected int m_nCommunicationType;// =0,使用串口通讯； =1,使用以太网通讯

        /// <summary>
        /// Picks the transport name in Configure: "Ethernet" when true, "COM1" otherwise.
        /// </summary>
        protected bool m_bCommTypeEthernet;

        private static string ms_strIpAddr = "";

        private static string ms_strIPPort = "";

        //自控制LogLevel为Info
        static private bool ms_bLogLevelInformation = false;

        public unsafe  CLaserCommComponent()
        {
            bool bConstructorSucceed = (false);
            try
            {
                ms_pLaserComm = null;
                m_nLaserType = -1;
                m_nCommunicationType = (0);
                m_bCommTypeEthernet = false;
                ms_bLogLevelInformation = false;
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

        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            if (true == bDisposing_)
            {
                try
                {
                    // The aiming-beam and emission getters read through ms_pLaserComm, so they
                    // must run before DestroyLaserCommObject. Only a beam or emission that reads
                    // as on is switched off before the laser is closed.
                    if (ms_pLaserComm != null)
                    {
                        Module1.boardClose(m_nLaserType, 0);
                        if (GetAimingBeam())
                        {
                            SetAimingBeam(false);
                        }

                        if (GetEmission())
                        {
                            SetEmission(false);
                        }
                        Module1.laserClose((m_nLaserType), (false));
                        Module1.DestroyLaserCommObject(ms_pLaserComm);
                        ms_pLaserComm = null;
                    };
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
                    // Same shutdown sequence as the disposing branch, so the finalizer path also
                    // switches off the beam and emission before destroying the object.
                    if (ms_pLaserComm != null)
                    {
                        Module1.boardClose(m_nLaserType, 0);
                        if (GetAimingBeam())
                        {
                            SetAimingBeam(false);
                        }

                        if (GetEmission())
                        {
                            SetEmission(false);
                        }
                        Module1.laserClose(m_nLaserType, false);
                        Module1.DestroyLaserCommObject(ms_pLaserComm);
                        ms_pLaserComm = null;
                    };
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // These nodes go into the State tree, not the Parameter tree. IsEnable and
            // GetLaserType are registered with a getter only.
            ParameterCategoryNode cate = MCRuntime.Instance.DataManager.State.Create(Name);
            cate.CreateParamterNode<bool>("IsEthernet", IsEthernet);
            cate.CreateParamterNode<bool>("Enable", IsEnable);
            cate.CreateParamterNode<int>("LaserType", GetLaserType);
            cate.CreateParamterNode<bool>("Emission", GetEmission, SetEmission);
            cate.CreateParamterNode<bool>("AimingBeam", GetAimingBeam, SetAimingBeam);
        }

        public static bool IsLogLevelInfo()
        {
            return ms_bLogLevelInformation;
        }

        /// <summary>
        /// 打开激光器通讯
        /// </summary>
        public override unsafe void Configure()
        {
            // The pointer returned here replaces whatever ms_pLaserComm held, for every instance.
            ms_pLaserComm = Module1.CreateRS232(m_bCommTypeEthernet ? "Ethernet" : "COM1", m_nLaserType.ToString());
        }

        protected unsafe bool IsEnable()
        {
            // True only after Configure has produced a non-null object.
            return ms_pLaserComm != null;
        }

        protected unsafe bool GetEmission()
        {
            // Any nonzero value the library reports for "Emission" reads as true.
            return Module1.GetLaserValue(ms_pLaserComm, "Emission") != 0;
        }

        protected unsafe void SetEmission(bool bEmission_)
        {
            Module1.SetLaserValue(ms_pLaserComm, "Emission", bEmission_ ? 1 : 0);
        }

        protected unsafe bool GetAimingBeam()
        {
            return Module1.GetLaserValue(ms_pLaserComm, "AimingBeam") != 0;
        }

        protected unsafe void SetAimingBeam(bool bAimingBeam_)
        {
            // true is written as 1 and false as 0.
            Module1.SetLaserValue(ms_pLaserComm, "AimingBeam", bAimingBeam_ ? 1 : 0);
        }

        protected bool IsEthernet()
        {
            return m_bCommTypeEthernet;
        }

        protected int GetLaserType()
        {
            return m_nLaserType;
        }
    };
}
