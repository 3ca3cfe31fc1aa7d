/*
 * Drives scan cutting through a native CScanCuttingDoer. The component queues post-processing
 * commands into the doer, chooses the synchronisation port address and mask, and toggles scan mode
 * from ${ext:OpenScanCutting=...} message commands. The constructor allocates the doer and a
 * two-slot cache of port addresses and masks. Build fills the cache from add-in attributes, and
 * SetSynPortByVersion copies one slot into m_nPortAddr and m_nPortMask. Configure and SetVersion
 * pass the chosen port, the GXXPort index and the version to InitScanCuttingDoer. The static
 * ms_instance is read by the selection queries.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.ExceptionServices;
namespace NcEditor
{
    public partial class CScanCuttingComponent : MCAbstractComponent<Channel>,IPostprocessing,IMCReadInstruction
    {
        #region ====构造析构函数====
        public unsafe CScanCuttingComponent()
        {
            bool bConstructed = false;
            try
            {
                this.m_bSynPort = true;
                this.m_bLaserPort = false;
                this.m_nVersion = 0;
                this.m_nOpenPortPolarity = 1;
                this.m_bEnableScanMode = false;
                this.m_nBufferCount = 0;
                // m_nPortAddr and m_nPortMask keep these defaults only until SetSynPortByVersion
                // copies a cache slot over them.
                this.m_nPortAddr = 624u;
                this.m_nPortMask = 1u;
                // 两组同步端口（版本 1 用第 0 组，其它版本用第 1 组），未配置时为默认值
                this.m_pnPortAddrCache = (uint*)Module1.@new(8u);
                // Each 8-byte buffer holds two uint entries: slot 0 and slot 1.
                this.m_pnPortMaskCache = (uint*)Module1.@new(8u);
                this.m_pnPortAddrCache[0] = this.m_pnPortAddrCache[1] = this.m_nPortAddr;
                this.m_pnPortMaskCache[0] = this.m_pnPortMaskCache[1] = this.m_nPortMask;
                // The doer memory comes from native new, sized to the struct, and is handed to
                // ConstructDoer; ReleaseNativeResources destroys it and frees both caches.
                this.m_pDoer = Module1.ConstructDoer((CScanCuttingDoer*)Module1.@new((uint)sizeof(CScanCuttingDoer)));
                this.m_pTaskWithSelect = null;
                // Each construction replaces the static instance, so IsSelectTask and
                // GetLineFromSelectTask report on the latest component.
                CScanCuttingComponent.ms_instance = this;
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
        /// Version 0 is the default. Build and the verifier admit only 1 or 2.
        /// </summary>
        protected int m_nVersion;
        protected int m_nOpenPortPolarity;
        protected bool m_bEnableScanMode;
        protected unsafe bool* m_pbEnable;
        protected int m_nBufferCount;
        protected uint m_nPortAddr;
        protected uint m_nPortMask;
        protected unsafe uint* m_pnPortAddrCache;
        protected unsafe uint* m_pnPortMaskCache;
        protected AbstractTaskMotionWithSelection m_pTaskWithSelect;
        /// <summary>
        /// Native doer owned by this component; its bytes at offsets 120 and 124 back the pre-open
        /// and post-close time parameters.
        /// </summary>
        protected unsafe CScanCuttingDoer* m_pDoer;
        /// <summary>
        /// 是否打开出光口脉冲
        /// </summary>
        public bool m_bSynPort;
        /// <summary>
        /// 出光口脉冲次数 
        /// </summary>
        public int m_nSynPortValue;
        public bool m_bLaserPort;
        protected bool m_bEnableDoer;
        #endregion

        #region ====公共方法====
        #region MCAbstractComponent成员

        /// <summary>
        /// 释放非托管资源及AutomationComponent中的托管对象
        /// </summary>
        /// <param name="e"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            // The base Dispose sits in finally on both paths, so it runs even if freeing the doer
            // or the caches throws.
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

        public override void Initialize()
        {
            base.Initialize();

            // 状态属性
            ParameterCategoryNode stateCategory = MCRuntime.Instance.DataManager.State.Create(this.Name);
            // The Enable node has a setter, so writing it goes through Enable; that also sets the
            // PWM flag and pushes scan mode into the doer.
            stateCategory.CreateParamterNode<bool>("Enable", IsEnable,Enable);
            stateCategory.CreateParamterNode<bool>("IsCtrlPwmEnable", GetIsCtrlPwmEnable, SetIsCtrlPwmEnable);
            ParameterCategoryNode paraCategory = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // PreOpenPortTime and PostClosePortTime read and write doer memory directly, not
            // fields of this class.
            paraCategory.CreateParamterNode<int>("BufferCount", GetBufferCount, SetBufferCount, GetBufferCountProperty, GetBufferCountVerify);
            paraCategory.CreateParamterNode<int>("PreOpenPortTime", GetPreOpenPortTime, SetPreOpenPortTime, GetPreOpenPortTimeProperty, GetPreOpenPortTimeVerify);
            paraCategory.CreateParamterNode<int>("PostClosePortTime", GetPostClosePortTime, SetPostClosePortTime, GetPostClosePortTimeProperty, GetPostClosePortTimeVerify);
            paraCategory.CreateParamterNode<int>("SCVersion", GetVersion, SetVersion, GetVersionProperty, GetVersionVerify);
            paraCategory.CreateParamterNode<int>("SCPolarity", GetOpenPortPolarity, SetOpenPortPolarity, GetPolarityProperty, GetPolarityVerify);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool Build(IAddInType addInType_, ref string buildError_)
        {
            // Only Version 1 or 2 is taken from the attribute; any other number keeps the current
            // value. A non-numeric text makes Convert.ToInt32 throw.
            string sVersion = addInType_.Element.GetAttribute("Version");
            if (!string.IsNullOrEmpty(sVersion))
            {
                int nVersion = Convert.ToInt32(sVersion);
                if (nVersion == 1 || nVersion == 2)
                {
                    this.m_nVersion = nVersion;
                }
            }
            // Only values from 1 to 127 are taken from the attribute; "200" or "0" keeps the
            // current count, even though the parameter verifier admits 0.
            string sBufferCount = addInType_.Element.GetAttribute("BufferCount");
            if (!string.IsNullOrEmpty(sBufferCount))
            {
                int numBuff = Convert.ToInt32(sBufferCount);
                if (numBuff <= 127 && 1 <= numBuff)
                {
                    this.m_nBufferCount = numBuff;
                }
            }
            // PortAddr and PortMask fill slot 0, and PortAddr1 and PortMask1 fill slot 1. A
            // lowercase "0x" prefix longer than two characters selects base 16, so "0x10" and "16"
            // both give 16; any other text is parsed as decimal.
            string sPortAddr = addInType_.Element.GetAttribute("PortAddr");
            if (!string.IsNullOrEmpty(sPortAddr))
            {
                if (sPortAddr.Length > 2 && sPortAddr.Substring(0, 2) == "0x")
                {
                    *this.m_pnPortAddrCache = Convert.ToUInt32(sPortAddr, 16);
                }
                else
                {
                    *this.m_pnPortAddrCache = Convert.ToUInt32(sPortAddr);
                }
            }
            string sPortMask = addInType_.Element.GetAttribute("PortMask");
            if (!string.IsNullOrEmpty(sPortMask))
            {
                if (sPortMask.Length > 2 && sPortMask.Substring(0, 2) == "0x")
                {
                    *this.m_pnPortMaskCache = Convert.ToUInt32(sPortMask, 16);
                }
                else
                {
                    *this.m_pnPortMaskCache = Convert.ToUInt32(sPortMask);
                }
            }
            string sPortAddr2 = addInType_.Element.GetAttribute("PortAddr1");
            if (!string.IsNullOrEmpty(sPortAddr2))
            {
                if (sPortAddr2.Length > 2 && sPortAddr2.Substring(0, 2) == "0x")
                {
                    this.m_pnPortAddrCache[1] = Convert.ToUInt32(sPortAddr2, 16);
                }
                else
                {
                    this.m_pnPortAddrCache[1] = Convert.ToUInt32(sPortAddr2);
                }
            }
            string sPortMask2 = addInType_.Element.GetAttribute("PortMask1");
            if (!string.IsNullOrEmpty(sPortMask2))
            {
                if (sPortMask2.Length > 2 && sPortMask2.Substring(0, 2) == "0x")
                {
                    this.m_pnPortMaskCache[1] = Convert.ToUInt32(sPortMask2, 16);
                }
                else
                {
                    this.m_pnPortMaskCache[1] = Convert.ToUInt32(sPortMask2);
                }
            }
            // The slot is chosen after all attributes are parsed so the new cache values take
            // effect; the doer itself is only initialised later, by Configure.
            this.SetSynPortByVersion();
            return base.Build(addInType_, ref buildError_);
        }

        public unsafe void SetSynPortByVersion()
        {
            if (this.m_nVersion == 1)
            {
                this.m_nPortAddr = *this.m_pnPortAddrCache;
                this.m_nPortMask = *this.m_pnPortMaskCache;
            }
            else
            {
                this.m_nPortAddr = this.m_pnPortAddrCache[1];
                this.m_nPortMask = this.m_pnPortMaskCache[1];
            }
        }

        public IParameterVerify GetVersionVerify()
        {
            return ParameterVerifyFactory.Create("[1,2]");
        }

        public int GetVersion()
        {
            return this.m_nVersion;
        }

        public void SetVersion(int nVersion_)
        {
            // Equal values return early, so writing the same version again neither reconfigures
            // the doer nor re-selects the port.
            if (this.m_nVersion != nVersion_)
            {
                this.m_nVersion = nVersion_;
                this._UpdateConfigureByVersion();
                this.SetSynPortByVersion();
            }
        }

        public IParameterVerify GetPolarityVerify()
        {
            return ParameterVerifyFactory.Create("[0,1]");
        }

        public int GetOpenPortPolarity()
        {
            return this.m_nOpenPortPolarity;
        }

        public void SetOpenPortPolarity(int nOpenPortPolarity_)
        {
            this.m_nOpenPortPolarity = nOpenPortPolarity_;
        }

        public int GetBufferCount()
        {
            return this.m_nBufferCount;
        }

        /// <summary>
        /// The value is stored without clamping; range checking happens only in the [0,127]
        /// verifier registered with the node.
        /// </summary>
        public void SetBufferCount(int nBufferCount_)
        {
            this.m_nBufferCount = nBufferCount_;
        }

        public IParameterVerify GetBufferCountVerify()
        {
            return ParameterVerifyFactory.Create("[0,127]");
        }


        public unsafe int GetPreOpenPortTime()
        {
            // Reads the int stored 120 bytes into the native doer. This depends on the memory
            // layout of CScanCuttingDoer, and the setter writes the same location.
            return *(int*)((byte*)this.m_pDoer + 120);
        }

        public unsafe void SetPreOpenPortTime(int nPreOpenPortTime_)
        {
            *(int*)((byte*)this.m_pDoer + 120) = nPreOpenPortTime_;
        }

        public IParameterVerify GetPreOpenPortTimeVerify()
        {
            return ParameterVerifyFactory.Create("[0,10]");
        }


        public unsafe int GetPostClosePortTime()
        {
            // Same direct access at 124 bytes, which is the int right after the pre-open time.
            return *(int*)((byte*)this.m_pDoer + 124);
        }

        public unsafe void SetPostClosePortTime(int nPostOpenPortTime_)
        {
            *(int*)((byte*)this.m_pDoer + 124) = nPostOpenPortTime_;
        }

        public IParameterVerify GetPostClosePortTimeVerify()
        {
            return ParameterVerifyFactory.Create("[0,10]");
        }


        public override void Configure()
        {
            // Reselects the port and reinitialises the doer with the current version, cache
            // contents and GXXPort index.
            this._UpdateConfigureByVersion();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEnable()
        {
            return this.m_bEnableScanMode;
        }

        public void Enable([MarshalAs(UnmanagedType.U1)] bool bEnable_)
        {
            // m_bEnableScanMode must be set before UpdateScanMode, which copies it into the doer;
            // the PWM flag takes the same value.
            SetIsCtrlPwmEnable(bEnable_);
            this.m_bEnableScanMode = bEnable_;
            this.UpdateScanMode();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsCtrlPwmEnable()
        {
            return this.m_bCtrlPwmEnable;
        }

        public void SetIsCtrlPwmEnable([MarshalAs(UnmanagedType.U1)] bool bEnable_)
        {
            this.m_bCtrlPwmEnable = bEnable_;
        }


        public void CloseScanCutting()
        {
            // Only version 2 acts. It also needs all three bit ports to exist, scan mode on,
            // m_bLaserPort false and GXXPort currently high; only then are the three outputs
            // driven low before the 5-unit Sleep.
            if (m_nVersion == 2)
            {
                IMCBitPort gxxport = RefBitPortManager.GetBitPort("GXXPort");
                IMCBitPort laserport = RefBitPortManager.GetBitPort("LaserPort");
                IMCBitPort pwmPort = RefBitPortManager.GetBitPort("PwmEnable");
                if (gxxport != null && laserport != null && pwmPort != null && m_bEnableScanMode && !m_bLaserPort && gxxport.Value)
                {
                    gxxport.Value = false;
                    laserport.Value = false;
                    pwmPort.Value = false;
                    Module1.Sleep(5);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSelectTask()
        {
            // Reads through the static instance, not this. It is false whenever there is no
            // instance, no task or no active selection.
            return (ms_instance != null && ms_instance.m_pTaskWithSelect != null && ms_instance.m_pTaskWithSelect.IsSelection) ? true : false;
        }

        public long GetLineFromSelectTask()
        {
            if (ms_instance != null
                && ms_instance.m_pTaskWithSelect != null
                && ms_instance.m_pTaskWithSelect.IsSelection)
            {
                return ms_instance.m_pTaskWithSelect.LineNoFrom;
            }
            // Returns -1 when any of the three conditions fails.
            return -1;
        }
        #endregion

        #region IPostprocessing成员
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Put(void* pCommandHeader_)
        {
            // Put, Get and Clear forward the caller's command header pointer to the native doer.
            return Module1.PutCommand(this.m_pDoer, pCommandHeader_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(this.m_pDoer, pCommandHeader_);
        }

        public unsafe void Clear()
        {
            Module1.ClearDoer(this.m_pDoer);
        }
        #endregion

        /// <summary>
        /// 扩展指令 ${ext:OpenScanCutting=1/0} 打开或关闭扫描切割
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            // Only Message commands are inspected, and all other commands are left untouched. The
            // method returns true whether or not the text switched scan mode.
            if (pHeader->CommandType == CommandType.Message)
            {
                string strText = ((CommandMessage*)pHeader)->GetMessageAnsi();
                if (this._IsExtM801(strText))
                {
                    this._TrySCMode(strText);
                }
            }
            return true;
        }

        /// <summary>
        /// 把扫描模式交给执行器
        /// </summary>
        public unsafe void UpdateScanMode()
        {
            // The doer keeps the flag as a byte: 1 for on, 0 for off.
            this.m_pDoer->m_bScanMode = (byte)(this.m_bEnableScanMode ? 1 : 0);
        }

        public ParameterProperty GetBufferCountProperty()
        {
            // These property callbacks mark each parameter as taking effect on load, at
            // manufacturer level.
            return new ParameterProperty { Name = "扫描缓冲条数", Desc = "扫描切割缓冲的指令条数", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetPreOpenPortTimeProperty()
        {
            return new ParameterProperty { Name = "提前开光时间", Desc = "扫描切割提前打开出光口的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetPostClosePortTimeProperty()
        {
            return new ParameterProperty { Name = "延后关光时间", Desc = "扫描切割延后关闭出光口的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetVersionProperty()
        {
            return new ParameterProperty { Name = "扫描切割版本", Desc = "扫描切割版本", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetPolarityProperty()
        {
            return new ParameterProperty { Name = "出光口极性", Desc = "扫描切割出光口的有效电平", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        #region ====保护方法====
        /// <summary>
        /// 按版本选择同步端口并配置执行器（执行器运行中不接受）
        /// </summary>
        protected unsafe void _UpdateConfigureByVersion()
        {
            // GXXPort may be missing, in which case -1 is passed as its index.
            IMCBitPort gxxPort = RefBitPortManager.GetBitPort("GXXPort");
            this.SetSynPortByVersion();
            Module1.InitScanCuttingDoer(this.m_pDoer, this.m_nPortAddr, this.m_nPortMask, gxxPort != null ? gxxPort.Index : -1, this.m_nVersion);
        }

        protected unsafe void ReleaseResources()
        {
            this.ReleaseNativeResources();
        }

        protected unsafe void ReleaseNativeResources()
        {
            // Each pointer is set to null after it is freed, so the fields no longer hold released
            // addresses.
            Module1.DestructDoer(this.m_pDoer);
            this.m_pDoer = null;
            Module1.delete(this.m_pnPortAddrCache);
            this.m_pnPortAddrCache = null;
            Module1.delete(this.m_pnPortMaskCache);
            this.m_pnPortMaskCache = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool _IsExtM801(string strText_)
        {
            // The text needs at least 7 characters: the six-character "${ext:" prefix plus a
            // closing brace, so "${ext:}" is the shortest match. The text between them is not
            // checked here.
            return strText_.Length >= 7 && strText_.Substring(0, 6) == "${ext:" && strText_.Substring(strText_.Length - 1, 1) == "}";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool _TrySCMode(string strText_)
        {
            // This is a plain substring search, checked in this order. "OpenScanCutting=1" wins
            // when both texts appear, and it also matches "OpenScanCutting=10".
            if (strText_.IndexOf("OpenScanCutting=1") >= 0)
            {
                this.Enable(true);
                // Both branches clear m_bSynPort and the port pulse count; m_bInSCMode follows the
                // new mode.
                this.m_bSynPort = false;
                this.m_bInSCMode = true;
                this.m_nSynPortValue = 0;
                return true;
            }
            else
            {
                if (strText_.IndexOf("OpenScanCutting=0") >= 0)
                {
                    this.Enable(false);
                    this.m_bSynPort = false;
                    this.m_bInSCMode = false;
                    this.m_nSynPortValue = 0;
                    return true;
                }
            }
            // Returns false when neither text appears, which leaves scan mode as it was; Process
            // ignores this result.
            return false;
        }
        #endregion
        #endregion

        #region ====静态变量====
        /// <summary>
        /// 每条命令不能超过64KB
        /// </summary>
        protected static int c_nMaxCommandSize = 65536;
        public static CScanCuttingComponent ms_instance;
        #endregion
        protected unsafe void* m_pCmd;
        protected bool m_bInSCMode;
        protected bool m_bCtrlPwmEnable;
    }
}
