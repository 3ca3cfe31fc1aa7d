/*
 * Exposes a laser as state and parameter nodes of the runtime data manager; the laser is reached
 * through a native RS232 or Ethernet communication object. Initialize registers the nodes with
 * delegates to the getters and setters below. Each laser getter or setter passes the static
 * m_pRS232 handle and a value name to Module1.GetLaserValue or SetLaserValue. Configure must run
 * before those calls have a handle: it promotes the pending laser type and the communication type
 * into the active fields and creates the handle. Both Dispose paths free the handle through
 * ReleaseNativeResources.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public unsafe partial class CRS232LaserComponent : MCAbstractComponent<MCKernel>
    {
        #region ====构造析构函数====
        public CRS232LaserComponent()
        {
            // bConstructed stays false if any assignment throws, so the finally block disposes the
            // base part of a half-built object; every constructor in these components uses the
            // same pattern.
            bool bConstructed = false;
            try
            {
                // m_pRS232 is static, so each new instance resets the handle that every instance
                // reads.
                m_pRS232 = null;
                m_pRS232Port = null;
                m_nLaserType = 0;
                m_nCommunicationType = 0;
                m_bEthernetEnabled = false;
                m_bLogLevelInformation = false;
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region ====类型定义====
        #endregion

        #region ====成员变量====
        /// <summary>
        /// Static native handle shared by all instances. It is null until Configure creates it and
        /// null again after ReleaseNativeResources, and IsEnable reports exactly this.
        /// </summary>
        public static RS232.CRS232* m_pRS232;
        protected RS232.CRS232Port* m_pRS232Port;
        protected int m_nLaserType;
        /// <summary>
        /// Pending laser type written through the NewLaserType parameter node; it becomes
        /// m_nLaserType only when Configure runs.
        /// </summary>
        protected int m_nNewLaserType;
        protected int m_nCommunicationType;
        protected bool m_bEthernetEnabled;
        private bool m_bLogLevelInformation;
        #endregion

        #region ====公共方法====
        #region MCAbstractComponent成员

        public override void Initialize()
        {
            base.Initialize();

            // 状态属性
            ParameterCategoryNode stateCategory = MCRuntime.Instance.DataManager.State.Create(this.Name);
            // Enable, IsEthernet, LaserType, ErrorCode and DeviceStatus are registered with a
            // getter only. The other state nodes read and write the laser through the paired
            // methods, which all go through m_pRS232.
            stateCategory.CreateParamterNode<bool>("Enable", IsEnable);
            stateCategory.CreateParamterNode<bool>("IsEthernet", IsEthernetEnable);
            stateCategory.CreateParamterNode<int>("LaserType", GetLaserType);
            stateCategory.CreateParamterNode<bool>("Emission", GetEmission, SetEmission);
            stateCategory.CreateParamterNode<bool>("AimingBeam", GetAimingBeam, SetAimingBeam);
            stateCategory.CreateParamterNode<int>("CurrentSetpoint", GetCurrentSetpoint, SetCurrentSetpoint);
            stateCategory.CreateParamterNode<double>("PulseWidth", GetPulseWidth, SetPulseWidth);
            stateCategory.CreateParamterNode<int>("PulseRepetitionRate", GetPulseRepetitionRate, SetPulseRepetitionRate);
            stateCategory.CreateParamterNode<int>("DutyCycle", GetDutyCycle, SetDutyCycle);
            stateCategory.CreateParamterNode<int>("OutputPowerPer", GetOutputPowerPer, SetOutputPowerPer);
            stateCategory.CreateParamterNode<int>("ErrorCode", GetErrorCode);
            stateCategory.CreateParamterNode<int>("DeviceStatus", GetDeviceStatus);
            ParameterCategoryNode paraCategory = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // Parameter nodes also carry a property callback (name, description, restart effect,
            // manufacturer level) and a range verifier. NewLaserType writes m_nNewLaserType, not
            // the active type.
            paraCategory.CreateParamterNode<int>("NewLaserType", default(ParameterUnit), GetNewLaserType, SetNewLaserType, GetLaserTypeProperty, GetLaserTypeVerify);
            paraCategory.CreateParamterNode<int>("CommunicationType", GetCommunicationType, SetCommunicationType, GetCommunicationTypeProperty, GetCommunicationTypeVerify);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsEthernetEnable()
        {
            return m_bEthernetEnabled;
        }

        protected int GetLaserType()
        {
            return m_nLaserType;
        }

        protected int GetCommunicationType()
        {
            return m_nCommunicationType;
        }

        protected void SetCommunicationType(int nCommunicationType_)
        {
            m_nCommunicationType = nCommunicationType_;
        }

        protected IParameterVerify GetCommunicationTypeVerify()
        {
            // The verifier accepts 0 to 10, but Configure treats only 1 as Ethernet; every other
            // accepted value opens the serial channel.
            return ParameterVerifyFactory.Create("[0,10]");
        }

        /// <summary>
        /// 按设定的激光器类型和通讯方式（0 串口，1 以太网）打开激光器
        /// </summary>
        public override void Configure()
        {
            // Order matters here. The active type must be updated before it is formatted as the
            // decimal string passed to CreateRS232; for example, pending type 3 is sent as "3".
            m_nLaserType = m_nNewLaserType;
            m_bEthernetEnabled = m_nCommunicationType == 1;
            // Communication type 1 selects the channel name "Ethernet" and any other value selects
            // "COM1".
            m_pRS232 = Module1.CreateRS232(m_bEthernetEnabled ? "Ethernet" : "COM1", m_nLaserType.ToString());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsEnable()
        {
            return m_pRS232 != null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool GetEmission()
        {
            // Boolean values are read as numbers, and any non-zero result counts as on; the
            // matching setters send 1 or 0.
            return Module1.GetLaserValue(m_pRS232, "Emission") != 0;
        }

        protected void SetEmission([MarshalAs(UnmanagedType.U1)] bool bEmission_)
        {
            Module1.SetLaserValue(m_pRS232, "Emission", bEmission_ ? 1 : 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool GetAimingBeam()
        {
            return Module1.GetLaserValue(m_pRS232, "AimingBeam") != 0;
        }

        protected void SetAimingBeam([MarshalAs(UnmanagedType.U1)] bool bAimingBeam_)
        {
            Module1.SetLaserValue(m_pRS232, "AimingBeam", bAimingBeam_ ? 1 : 0);
        }

        protected int GetCurrentSetpoint()
        {
            // The cast to int drops any fraction, so 49.9 becomes 49; among the getters, only
            // PulseWidth returns the value without this cast.
            return (int)Module1.GetLaserValue(m_pRS232, "CurrentSetpoint");
        }

        protected void SetCurrentSetpoint(int nCurrentSetpoint_)
        {
            Module1.SetLaserValue(m_pRS232, "CurrentSetpoint", nCurrentSetpoint_);
        }

        protected double GetPulseWidth()
        {
            return Module1.GetLaserValue(m_pRS232, "PulseWidth");
        }

        protected void SetPulseWidth(double nPulseWidth_)
        {
            Module1.SetLaserValue(m_pRS232, "PulseWidth", nPulseWidth_);
        }

        protected int GetPulseRepetitionRate()
        {
            return (int)Module1.GetLaserValue(m_pRS232, "PulseRepetitionRate");
        }

        protected void SetPulseRepetitionRate(int nPulseRepetitionRate_)
        {
            Module1.SetLaserValue(m_pRS232, "PulseRepetitionRate", nPulseRepetitionRate_);
        }

        protected int GetDutyCycle()
        {
            return (int)Module1.GetLaserValue(m_pRS232, "DutyCycle");
        }

        protected void SetDutyCycle(int nDutyCycle_)
        {
            Module1.SetLaserValue(m_pRS232, "DutyCycle", nDutyCycle_);
        }

        protected int GetOutputPowerPer()
        {
            return (int)Module1.GetLaserValue(m_pRS232, "OutputPowerPer");
        }

        protected void SetOutputPowerPer(int nOutputPowerPer_)
        {
            Module1.SetLaserValue(m_pRS232, "OutputPowerPer", nOutputPowerPer_);
        }

        protected int GetErrorCode()
        {
            return (int)Module1.GetLaserValue(m_pRS232, "ErrorCode");
        }

        protected int GetDeviceStatus()
        {
            return (int)Module1.GetLaserValue(m_pRS232, "DeviceStatus");
        }

        protected int GetNewLaserType()
        {
            return m_nNewLaserType;
        }

        /// <summary>
        /// 新的激光器类型在下次启动（Configure）时生效
        /// </summary>
        protected void SetNewLaserType(int nNewLaserType_)
        {
            m_nNewLaserType = nNewLaserType_;
        }

        protected ParameterProperty GetLaserTypeProperty()
        {
            // The restart effect time matches Configure being the only place where m_nNewLaserType
            // is applied.
            return new ParameterProperty { Name = "激光器类型", Desc = "激光器类型，重启后生效", EffectTime = ParameterEffectTime.Restart, Level = ParameterLevel.Manufacturer };
        }

        protected ParameterProperty GetCommunicationTypeProperty()
        {
            return new ParameterProperty { Name = "激光器通讯方式", Desc = "0 串口，1 以太网，重启后生效", EffectTime = ParameterEffectTime.Restart, Level = ParameterLevel.Manufacturer };
        }

        protected void ReleaseResources()
        {
            ReleaseNativeResources();
        }

        protected void ReleaseNativeResources()
        {
            // The null check and the reset make a second release, from either Dispose path, do
            // nothing.
            if (m_pRS232 != null)
            {
                Module1.DestroyLaserCommObject(m_pRS232);
                m_pRS232 = null;
            }
        }

        protected IParameterVerify GetLaserTypeVerify()
        {
            return ParameterVerifyFactory.Create("[0,9]");
        }
       
        /// <summary>
        /// 释放非托管资源及AutomationComponent中的托管对象
        /// </summary>
        /// <param name="e"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            // On both paths the base Dispose runs in finally, so base cleanup still happens if
            // releasing the native handle throws. The managed path differs only in calling
            // ReleaseResources, which forwards to the same native release.
            if (e)
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                try
                {
                    this.ReleaseNativeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
        }
        #endregion
        #endregion
    }
}
