/*
 * Wraps a native device object behind a static pointer. The component creates that object in Build
 * from the ConfigFile attribute and destroys it on Dispose, and the command classes and parameter
 * wrappers read the pointer directly. Initialize publishes device values as runtime parameter
 * nodes, with live values under the State category and settings under the Parameter category, each
 * node bound to a wrapper that reads and writes one numeric device ID. Four derived nodes decode
 * packed calibration words into small state and result codes. Build must run before Initialize,
 * because each wrapper copies the pointer when it is constructed.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using Bravevia.Utility;
using Bravevia.MotionControl.Core;

using Au3tech;

namespace NcEditor
{
    /// <summary>
    /// Parameter property subtype whose UnitConversion flag tells CAu3techParamterConversion to
    /// pass a node's unit and value through unchanged. The flag defaults to false here, and the
    /// wrappers below set it to true.
    /// </summary>
    public unsafe class CAu3techParamterProperty : ParameterProperty
    {
        public bool UnitConversion;

        public CAu3techParamterProperty()
        {
            UnitConversion = false;
        }
    }

    public unsafe partial class CAu3techComponent
               : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Shared by every instance and by the command classes; it is null until Build runs and
        /// null again after ReleaseSystem.
        /// </summary>
        public static CAu3tech* m_pAu3tech = null;

        /// <summary>
        /// ANSI copy of the config file path in unmanaged memory, passed to CreateObject and kept
        /// until ReleaseSystem frees it with FreeHGlobal.
        /// </summary>
        public static sbyte* m_pszConfigfileName = null;

        /// <summary>
        /// Destroys the device and frees the path, nulling each pointer so that a repeated call
        /// does nothing.
        /// </summary>
        void ReleaseSystem()
        {
            if (m_pAu3tech != null)
            {
                CAu3tech.DestroyObject(m_pAu3tech);
                m_pAu3tech = null;
            }

            if (m_pszConfigfileName != null)
            {
                Marshal.FreeHGlobal((IntPtr)m_pszConfigfileName);
                m_pszConfigfileName = null;
            }
        }

        /// <summary>
        /// The disposing path and the finalizing path both release the unmanaged device and path,
        /// because neither is a managed object, and then pass the same flag on to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseSystem();

                base.Dispose(true);
            }
            else
            {
                ReleaseSystem();

                base.Dispose(false);
            }
        }

        public void SetConnected(bool _bValue)
        {
        }

        /// <summary>
        /// 构建时创建设备（配置文件由 ConfigFile 属性给出），参数的包装在 Initialize 中取用它
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // StringToHGlobalAnsi allocates unmanaged memory that m_pszConfigfileName keeps
            // owning; the device is created from it before base.Build runs.
            m_pszConfigfileName = (sbyte*)Marshal.StringToHGlobalAnsi(addInType_.Element.GetAttribute("ConfigFile"));
            m_pAu3tech = CAu3tech.CreateObject(m_pszConfigfileName);
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 界面按本构件的参数属性换算调高器的数值
        /// </summary>
        public override void Configure()
        {
            // Replaces the UI-wide conversion object, so it affects every parameter the UI shows,
            // not only this component's. Only nodes carrying a CAu3techParamterProperty with
            // UnitConversion true take the pass-through path.
            Bravevia.Motion.IDE.Ui.Conversion = new CAu3techParamterConversion();
        }

        /// <summary>
        /// The pointer is checked first, so the result is false and the native call is skipped when
        /// no device was created.
        /// </summary>
        public bool IsConnected()
        {
            return m_pAu3tech != null && CAu3tech.IsConnected(m_pAu3tech);
        }

        public ParameterProperty GetConnectProperty()
        {
            return new ParameterProperty { Name = "调高器已连接", Desc = "调高器是否已连接", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        /// <summary>
        /// Decodes bits 8-15 of the packed CaliMob value: 0xFF gives 0, 0xAA gives 1, 0x88 gives 2
        /// and 0x00 gives 3. Any other byte, or a value that is not Int32, gives -1. For example,
        /// 0xAA66 shifts to 0xAA and returns 1.
        /// </summary>
        public int GetCaliMobState()
        {
            int nState;
            int nStateValue;
            Object objValue = MCRuntime.Instance.DataManager.GetParameterValue(Name + "_CaliMob");
            if (objValue.GetType().FullName != "System.Int32")
                return -1;
            nStateValue = (int)objValue;
            nState = (nStateValue >> 8) & 0xFF;
            switch (nState)
            {
                case 0xFF:
                    return 0;
                case 0xAA:
                    return 1;
                case 0x88:
                    return 2;
                case 0x00:
                    return 3;
            }

            return -1;
        }

        /// <summary>
        /// Reads the same packed value as GetCaliMobState but reports a result only while bits 8-15
        /// are zero, that is, while that state is 3; otherwise it returns 0. The low byte then maps
        /// 0x66 to 1, 0x88 to 2 and 0xAA to 3, and anything else to -1. For example, 0x0066 gives 1
        /// and 0x8866 gives 0.
        /// </summary>
        public int GetCailMobResult()
        {
            int nResult;
            int nValue;
            int nRealRuslt;

            Object objValue = MCRuntime.Instance.DataManager.GetParameterValue(Name + "_CaliMob");
            if (objValue.GetType().FullName != "System.Int32")
                return -1;

            nValue = (int)objValue;
            if ((nValue & 0xFF00) != 0)
                return 0;

            nResult = nValue & 0xFF;
            switch (nResult)
            {
                case 0x66:
                    nRealRuslt = 1;
                    break;
                case 0x88:
                    nRealRuslt = 2;
                    break;
                case 0xAA:
                    nRealRuslt = 3;
                    break;
                default:
                    nRealRuslt = -1;
                    break;
            }

            return nRealRuslt;
        }
        /// <summary>
        /// Same decoding as GetCaliMobState, applied to the value named with this component's name
        /// plus _CaliServo.
        /// </summary>
        public int GetServoMobState()
        {
            int nState;
            int nStateValue;
            Object objValue = MCRuntime.Instance.DataManager.GetParameterValue(Name + "_CaliServo");
            if (objValue.GetType().FullName != "System.Int32")
                return -1;
            nStateValue = (int)objValue;
            nState = (nStateValue >> 8) & 0xFF;
            switch (nState)
            {
                case 0xFF:
                    return 0;
                case 0xAA:
                    return 1;
                case 0x88:
                    return 2;
                case 0x00:
                    return 3;
            }


            return -1;
        }
        /// <summary>
        /// Unlike GetCailMobResult, bits 8-15 are not checked: a low byte of 0x88 yields 2 and
        /// every other low byte yields -1. For example, 0xAA88 gives 2 and 0x0066 gives -1.
        /// </summary>
        public int GetCailServoResult()
        {
            int nResult;
            int nStateValue;
            int nRealRuslt;
            Object objValue = MCRuntime.Instance.DataManager.GetParameterValue(Name + "_CaliServo");
            if (objValue.GetType().FullName != "System.Int32")
                return -1;
            nStateValue = (int)objValue;
            nResult = nStateValue & 0xFF;
            if (nResult == 0x88)
                nRealRuslt = 2;
            else
                nRealRuslt = -1;
            return nRealRuslt;
        }


        static CAu3techComponent()
        {

        }

        /// <summary>
        /// Must run after Build, because each wrapper copies CAu3techComponent.m_pAu3tech in its
        /// constructor. A wrapper made before the device exists keeps a null pointer and reads 0.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode pcn;
            // pcnConfig collects configurable device settings in the Parameter category, while pcn
            // holds live values in the State category.
            ParameterCategoryNode pcnConfig = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            pcn = MCRuntime.Instance.DataManager.State.Create(Name);

            // The connection node uses a plain ParameterProperty, so the conversion installed by
            // Configure hands it to the base behaviour.
            pcn.CreateParamterNode<bool>("IsConnected", ParameterUnit.None, IsConnected, SetConnected, GetConnectProperty);


            // Each wrapper binds one device parameter ID to one node, and the integer or double
            // wrapper is chosen to match the node's type.
            Au3techIntParameter aT11 = new Au3techIntParameter(103);
            pcn.CreateParamterNode<int>("RunState", aT11.GetUnit(), aT11.GetValue, aT11.SetValue, aT11.GetProperty, aT11.GetVerify);

            Au3techIntParameter aT2 = new Au3techIntParameter(104);
            pcn.CreateParamterNode<int>("SignalIntensity", aT2.GetUnit(), aT2.GetValue, aT2.SetValue, aT2.GetProperty, aT2.GetVerify);

            Au3techDoubleParameter aT91 = new Au3techDoubleParameter(106);
            pcn.CreateParamterNode<double>("AxisZCoor", aT91.GetUnit(), aT91.GetValue, aT91.SetValue, aT91.GetProperty, aT91.GetVerify);

            Au3techIntParameter aT20 = new Au3techIntParameter(110);
            pcn.CreateParamterNode<int>("AlarmState", aT20.GetUnit(), aT20.GetValue, aT20.SetValue, aT20.GetProperty, aT20.GetVerify);

            Au3techIntParameter aT21 = new Au3techIntParameter(111);
            pcn.CreateParamterNode<int>("InputState", aT21.GetUnit(), aT21.GetValue, aT21.SetValue, aT21.GetProperty, aT21.GetVerify);

            Au3techIntParameter aT22 = new Au3techIntParameter(112);
            pcn.CreateParamterNode<int>("OutputState", aT22.GetUnit(), aT22.GetValue, aT22.SetValue, aT22.GetProperty, aT22.GetVerify);

            Au3techIntParameter aT23 = new Au3techIntParameter(113);
            pcn.CreateParamterNode<int>("BackZState", aT23.GetUnit(), aT23.GetValue, aT23.SetValue, aT23.GetProperty, aT23.GetVerify);

            Au3techIntParameter aT24 = new Au3techIntParameter(114);
            pcn.CreateParamterNode<int>("CaliMob", aT24.GetUnit(), aT24.GetValue, aT24.SetValue, aT24.GetProperty, aT24.GetVerify);

            Au3techIntParameter aT25 = new Au3techIntParameter(115);
            pcn.CreateParamterNode<int>("CaliServo", aT25.GetUnit(), aT25.GetValue, aT25.SetValue, aT25.GetProperty, aT25.GetVerify);


            Au3techIntParameter aAT10 = new Au3techIntParameter(510);
            pcnConfig.CreateParamterNode<int>("MaxSpeed", aAT10.GetUnit(), aAT10.GetValue, aAT10.SetValue, aAT10.GetProperty, aAT10.GetVerify);
            Au3techIntParameter aAT11 = new Au3techIntParameter(511);
            pcnConfig.CreateParamterNode<int>("SensitiveLevel", aAT11.GetUnit(), aAT11.GetValue, aAT11.SetValue, aAT11.GetProperty, aAT11.GetVerify);
            Au3techIntParameter aAT14 = new Au3techIntParameter(514);
            pcnConfig.CreateParamterNode<int>("SingleMoveSpeed", aAT14.GetUnit(), aAT14.GetValue, aAT14.SetValue, aAT14.GetProperty, aAT14.GetVerify);

            Au3techDoubleParameter aAT24 = new Au3techDoubleParameter(525);
            pcnConfig.CreateParamterNode<double>("FollowHeight", aAT24.GetUnit(), aAT24.GetValue, aAT24.SetValue, aAT24.GetProperty, aAT24.GetVerify);


            Au3techDoubleParameter aAT26 = new Au3techDoubleParameter(527);
            pcnConfig.CreateParamterNode<double>("AbsStopCoor", aAT26.GetUnit(), aAT26.GetValue, aAT26.SetValue, aAT26.GetProperty, aAT26.GetVerify);


            Au3techDoubleParameter aAT29 = new Au3techDoubleParameter(529);
            pcnConfig.CreateParamterNode<double>("AxisZUpCoor", aAT29.GetUnit(), aAT29.GetValue, aAT29.SetValue, aAT29.GetProperty, aAT29.GetVerify);

            Au3techIntParameter aAT30 = new Au3techIntParameter(530);
            pcnConfig.CreateParamterNode<int>("PieceType", aAT30.GetUnit(), aAT30.GetValue, aAT30.SetValue, aAT30.GetProperty, aAT30.GetVerify);
            Au3techDoubleParameter aAT31 = new Au3techDoubleParameter(531);
            pcnConfig.CreateParamterNode<double>("PieceHeight", aAT31.GetUnit(), aAT31.GetValue, aAT31.SetValue, aAT31.GetProperty, aAT31.GetVerify);
            Au3techDoubleParameter aAT32 = new Au3techDoubleParameter(532);
            pcnConfig.CreateParamterNode<double>("PieceSpeed", aAT32.GetUnit(), aAT32.GetValue, aAT32.SetValue, aAT32.GetProperty, aAT32.GetVerify);


            // These getter-only nodes read the values named with this component's name plus
            // _CaliMob or _CaliServo and decode them into state and result codes.
            pcn.CreateParamterNode<int>("CaliMobState", ParameterUnit.None, GetCaliMobState);
            pcn.CreateParamterNode<int>("CaliMobResult", ParameterUnit.None, GetCailMobResult);

            pcn.CreateParamterNode<int>("CaliServoState", ParameterUnit.None, GetServoMobState);
            pcn.CreateParamterNode<int>("CaliServoResult", ParameterUnit.None, GetCailServoResult);

        }
    }

    public unsafe partial class Au3techIntParameter
    {
        /// <summary>
        /// Copied from the shared static both here and in the constructor, so a later change to
        /// CAu3techComponent.m_pAu3tech, such as ReleaseSystem nulling it, is not seen by a wrapper
        /// that already exists.
        /// </summary>
        protected CAu3tech* m_pAu3tech = CAu3techComponent.m_pAu3tech;
        /// <summary>
        /// Device parameter ID used for every get and set; it is also appended to the property name
        /// and description.
        /// </summary>
        protected int m_nID;
        protected ParameterUnit m_nUnit;
        protected CAu3techParamterProperty m_Property;
        protected IParameterVerify m_Verify;

        public Au3techIntParameter(int nID_)
        {
            m_pAu3tech = CAu3techComponent.m_pAu3tech;
            m_nID = nID_;
            m_nUnit = ParameterUnit.None;
            m_Property = null;
            m_Verify = null;
        }

        public ParameterUnit GetUnit()
        {
            return m_nUnit;
        }

        /// <summary>
        /// 设备中按 ID 保存的数值，设备不在时为 0
        /// </summary>
        public int GetValue()
        {
            // Returns 0 without calling the device when the copied pointer is null; otherwise the
            // device value is cast to int.
            return m_pAu3tech == null ? 0 : (int)CAu3tech.GetValue(m_pAu3tech, m_nID);
        }

        public void SetValue(int nValue_)
        {
            // When no device pointer was copied, the write is dropped without any error.
            if (m_pAu3tech != null)
            {
                CAu3tech.SetValue(m_pAu3tech, m_nID, nValue_);
            }
        }

        /// <summary>
        /// Creates the property on the first call and returns that same instance afterwards.
        /// UnitConversion is true, so the UI conversion passes this node's unit and value through
        /// unchanged.
        /// </summary>
        public ParameterProperty GetProperty()
        {
            if (m_Property == null)
            {
                m_Property = new CAu3techParamterProperty { Name = "调高器参数" + m_nID, Desc = "调高器参数" + m_nID, EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager, UnitConversion = true };
            }
            return m_Property;
        }

        /// <summary>
        /// Returns m_Verify, which the constructor sets to null.
        /// </summary>
        public IParameterVerify GetVerify()
        {
            return m_Verify;
        }
    }

    public unsafe partial class Au3techDoubleParameter
    {
        /// <summary>
        /// Mirrors Au3techIntParameter for double values, with the same copied pointer and the same
        /// null handling.
        /// </summary>
        protected CAu3tech* m_pAu3tech = CAu3techComponent.m_pAu3tech;
        protected int m_nID;
        protected ParameterUnit m_nUnit;
        protected CAu3techParamterProperty m_Property;
        protected IParameterVerify m_Verify;

        public Au3techDoubleParameter(int nID_)
        {
            m_pAu3tech = CAu3techComponent.m_pAu3tech;
            m_nID = nID_;
            m_nUnit = ParameterUnit.None;
            m_Property = null;
            m_Verify = null;
        }

        public ParameterUnit GetUnit()
        {
            return m_nUnit;
        }

        /// <summary>
        /// 设备中按 ID 保存的数值，设备不在时为 0
        /// </summary>
        public double GetValue()
        {
            // Passes the device value through without a cast, and returns 0 when no device pointer
            // was copied.
            return m_pAu3tech == null ? 0 : CAu3tech.GetValue(m_pAu3tech, m_nID);
        }

        public void SetValue(double nValue_)
        {
            if (m_pAu3tech != null)
            {
                CAu3tech.SetValue(m_pAu3tech, m_nID, nValue_);
            }
        }

        public ParameterProperty GetProperty()
        {
            if (m_Property == null)
            {
                m_Property = new CAu3techParamterProperty { Name = "调高器参数" + m_nID, Desc = "调高器参数" + m_nID, EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager, UnitConversion = true };
            }
            return m_Property;
        }

        public IParameterVerify GetVerify()
        {
            return m_Verify;
        }
    }


    /// <summary>
    /// Nodes whose property is exactly CAu3techParamterProperty with UnitConversion set use their
    /// own unit and raw value; every other node falls back to the base conversion.
    /// </summary>
    public class CAu3techParamterConversion : Bravevia.Motion.IDE.UiParameterConversion
    {
        public CAu3techParamterConversion()
            : base()
        {

        }

        public override ParameterUnit GetUnit(IParameterNode ipn)
        {
            if (ipn != null && ipn.ParameterProperty != null)
            {
                CAu3techParamterProperty param = null;
                // The full-name comparison matches only this exact type, so a subclass of
                // CAu3techParamterProperty falls through to the base conversion.
                if (ipn.ParameterProperty.GetType().FullName == "NcEditor.CAu3techParamterProperty")
                {
                    param = (CAu3techParamterProperty)ipn.ParameterProperty;
                }
                if (param != null && param.UnitConversion == true)
                {
                    return ipn.Unit;
                }
            }

            return base.GetUnit(ipn);
        }

        public override object GetValue(IParameterNode ipn)
        {
            if (ipn != null && ipn.ParameterProperty != null)
            {
                CAu3techParamterProperty param = null;
                if (ipn.ParameterProperty.GetType().FullName == "NcEditor.CAu3techParamterProperty")
                {
                    param = (CAu3techParamterProperty)ipn.ParameterProperty;
                }
                if (param != null && param.UnitConversion == true)
                {
                    return ipn.Value;
                }
            }

            return base.GetValue(ipn);
        }

        /// <summary>
        /// For pass-through parameters, writes the value straight to the node and returns, so the
        /// base conversion does not also write it.
        /// </summary>
        public override void SetValue(IParameterNode ipn, object value)
        {
            if (ipn != null && ipn.ParameterProperty != null)
            {
                CAu3techParamterProperty param = null;
                if (ipn.ParameterProperty.GetType().FullName == "NcEditor.CAu3techParamterProperty")
                {
                    param = (CAu3techParamterProperty)ipn.ParameterProperty;
                }
                if (param != null && param.UnitConversion == true)
                {
                    ipn.Value = value;
                    return;
                }
            }

            base.SetValue(ipn, value);
        }
    }
}
