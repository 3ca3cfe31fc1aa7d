/*
 * Drives a motion-control board through a native handle. Each driver command is a struct that
 * starts with an FnapHeader and is passed by pointer to the abstract DeviceIOControl. Build reads
 * the device Guid from the add-in XML, and Initialize publishes state and parameter nodes under
 * the component name and restores IsSimulationEver from the loaded parameter file. Configure opens
 * the device if needed, asks the driver for its interrupt counter, then refreshes board and
 * registration data. Subclasses supply Open, Close, DeviceIOControl and the board-info updates
 * that fill the protected-set properties, and Dispose closes an open handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Native;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    public unsafe abstract class AbstractDevice : MCAbstractComponent<MCKernel>
    {
        #region Constructor & Build().
        /// <summary>
        /// Name and DeviceId are only stored here; Build later replaces DeviceId with the value
        /// read from the add-in element.
        /// </summary>
        public unsafe AbstractDevice(string name, Guid deviceId)
        {
            this.Name = name;
            this.DeviceId = deviceId;
        }
        public AbstractDevice()
            : this(string.Empty, System.Guid.Empty)
        {
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;

                // If the element has no Guid attribute the indexer yields null and the resulting
                // exception is caught below, as is a malformed value rejected by the Guid
                // constructor; either way the message is appended to buildError and Build returns
                // false.
                this.DeviceId = new Guid(addInType.Element.Attributes["Guid"].Value);

                return base.Build(addInType, ref buildError);
            }
            catch (Exception e)
            {
                buildError += e.Message;
            }
            return false;
        }
        #endregion

        #region Initialize & Configure
        public override void Initialize()
        {

            // State nodes take only getters, so each read calls back into the property at that
            // moment; T and MaxPpc are read through getters that run VerifyConfigure first.
            var node = MCRuntime.Instance.DataManager.State.Create(Name);
            node.CreateParamterNode<bool>("IsSimulation", () => IsSimulation);
            node.CreateParamterNode<Guid>("DeviceId", () => DeviceId);
            node.CreateParamterNode<IntPtr>("Handle", () => Handle);
            node.CreateParamterNode<double>("T", () => (double)T);
            node.CreateParamterNode<double>("MaxPpc", () => (double)MaxPpc);
            node.CreateParamterNode<bool>("IsIntegerVelocity", () => IsIntegerVelocity);
            node.CreateRefParamterNode<string>("SerialNumber", () => SerialNumber);     //SetBoardInformation().自动更新。
            node.CreateRefParamterNode<string>("BoardDescription", () => BoardDescription);    //SetBoardInformation().自动更新。
            node.CreateRefParamterNode<string>("SelfTest", () => SelfTest);     //SetBoardInformation().自动更新。

            // IsSimulationEver is the only node here with a setter, so it can be loaded and saved
            // as a parameter; Device.Open copies it into the simulation flag before opening the
            // native device.
            node = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            node.CreateParamterNode<bool>("IsSimulationEver", () => IsSimulationEver, d => IsSimulationEver = d);  //参数文件加载
            // The value is also read straight from the dictionary parsed from the parameter file,
            // so it is in place before Configure calls Open; a missing dictionary, category or
            // entry leaves the current value, and the cast requires the stored value to be a boxed
            // bool.
            var tempDictionary = MCRuntime.Instance.DataManager.Parameter.SourceFromFileDictionary;
            ParameterCategoryNode tempNode = null;
            if (tempDictionary != null && tempDictionary.TryGetValue(Name, out tempNode))
            {
                IParameterNode tempParameter = null;
                if (tempNode.ParameterNodes.TryGetValue("IsSimulationEver", out tempParameter))
                {
                    IsSimulationEver = (bool)tempParameter.Value;
                }
            }
            base.Initialize();
        }

        public override void Configure()
        {
            // Once configured, later calls return at once, so the driver is asked for the counter
            // only once.
            if (IsConfigured)
            {
                return;
            }

            // Configure can run on an unopened device; Open is called first because commands need
            // a handle.
            if (Handle == IntPtr.Zero)
            {
                Open();
            }

            FnapConfigureDevice pFnapConfigureDevice;
            // The pointer is cleared before the call so that if the driver does not fill it, the
            // check below sees null and reports a configure failure.
            pFnapConfigureDevice.pInterruptCounterInSW = (uint*)0;

            // The header carries the header size, the full struct size, the device name and the
            // command name; the driver writes the counter address back into the same struct.
            FnapHeader.Initialize(out pFnapConfigureDevice.Header,
                                    sizeof(FnapHeader),
                                    sizeof(FnapConfigureDevice),
                                    this.Name,
                                    "FnapConfigureDevice");
            DeviceIOControl(&pFnapConfigureDevice.Header);
            if (pFnapConfigureDevice.pInterruptCounterInSW == (uint*)0)
            {
                ThrowConifgureFaile();
            }
            // The counter lives in driver memory; InterruptCounter dereferences this pointer on
            // every read.
            m_pInterruptCounter = (uint*)pFnapConfigureDevice.pInterruptCounterInSW;

            //状态寄存器只读数据
            UpdateBoardInfomation();
            // The board-info call just before sets T, MaxPpc and IsIntegerVelocity from the
            // driver; this call then fills the remaining and base time fields.
            UpdateRemainTime();
            // The pointer is non-null by this point because a null one already threw above, so the
            // flag ends up true.
            this.IsConfigured = (m_pInterruptCounter == (uint*)0) ? false : true;
        }
        #endregion

        #region Operator
        /// <summary>
        /// Defaults in force until UpdateBoardInfomation overwrites them; 15.0 / 10000 is 0.0015 s.
        /// </summary>
        private double m_T = 15.0 / 10000;//unit s
        private uint m_MaxPpc = 239;
        private bool m_IsIntegerVelocity = true;
        /// <summary>
        /// Null until Configure receives the driver's counter address.
        /// </summary>
        private unsafe uint* m_pInterruptCounter = null;
        /// <summary>
        /// 没有实际意义的中断
        /// </summary>
        public unsafe uint InterruptCounter
        {
            get
            {
                // Returns 0 before Configure instead of dereferencing a null pointer.
                return (m_pInterruptCounter == (uint*)0) ? 0 : *m_pInterruptCounter;
            }
        }

        public virtual double T
        {
            get
            {
                // Reads go through VerifyConfigure, but the protected setter does not, so a
                // subclass can fill the value while Configure is still running.
                VerifyConfigure();
                return m_T;
            }
            protected set { m_T = value; }
        }

        public virtual uint MaxPpc
        {
            get
            {
                VerifyConfigure();
                return m_MaxPpc;
            }
            protected set { m_MaxPpc = value; }
        }

        public bool IsIntegerVelocity
        {
            get
            {
                VerifyConfigure();
                return m_IsIntegerVelocity;
            }
            protected set { m_IsIntegerVelocity = value; }
        }
        /// <summary>
        /// 获取设备错误代码
        /// </summary>
        /// <returns></returns>
        public unsafe uint GetErrorInfo()
        {
            // TestCode is zeroed so 0 is returned if the driver leaves it untouched; the result of
            // DeviceIOControl is not checked here.
            FnapErrorInfo err;
            err.TestCode = 0;

            FnapHeader.Initialize(out err.Header,
                                    sizeof(FnapHeader),
                                    sizeof(FnapErrorInfo),
                                    this.Name,
                                    "FnapGetErrorInfo");

            this.DeviceIOControl((FnapHeader*)&err);

            return err.TestCode;
        }

        /// <summary>
        /// 检验动态链接库有正常载入，且主机适配器已允许。
        /// </summary>
        protected void Verify()
        {
            // A zero handle means Open has not run yet or Close has already reset it.
            if (Handle == IntPtr.Zero)
            {
                ThrowConifgureFaile();
            }
        }
        /// <summary>
        /// 执行初始化设备
        /// </summary>
        public unsafe void Initiate()
        {
            Verify();

            FnapHeader pFnap;
            FnapHeader.Initialize(out pFnap,
                                    sizeof(FnapHeader),
                                    0,
                                    this.Name,
                                    "FnapInitiateDevice");

            // Success returns at once; on failure only the device-check error number is turned
            // into an exception, with details fetched through GetErrorInfo.
            bool nResult = DeviceIOControl(&pFnap);

            if (nResult == true)
            {
                return;
            }

            int errNum = NativeMethods.GetLastError();
            if (DriverStatusCodes.DeviceCheckError == errNum)
            {
                int errCode = (int)(this.GetErrorInfo());
                // The code packs the test number in the low 16 bits, the channel in bits 16-23 and
                // the board in bits 24-31; for 0x41420010 that gives board 0x41 shown as 'A',
                // channel 0x42 shown as 'B', and test number "10" in hex.
                int wTestNumber = errCode & 0xffff;
                int wChannel = (errCode >> 16) & 0xff;
                int wBoard = (errCode >> 24) & 0xff;

                throw new Exception(string.Format(Resources.DeviceBoardheckError, (char)wBoard, (char)wChannel, wTestNumber.ToString("X")));

            }
        }
        /// <summary>
        /// 执行异常停止
        /// </summary>
        public unsafe void Halt()
        {
            Verify();
            FnapHeader pFnap;
            FnapHeader.Initialize(out pFnap,
                                    sizeof(FnapHeader),
                                    0,
                                    this.Name,
                                    "FnapHaltDevice");
            DeviceIOControl(&pFnap);
        }
        /// <summary>
        /// 执行资源分配
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="componentName"></param>
        /// <param name="index"></param>
        public unsafe void AllocResource(ResourceType resource, string componentName, int index = 0)
        {
            // The struct is zeroed first so fields not set below reach the driver as 0.
            FnapResourceAlloc resAlloc = default(FnapResourceAlloc);
            FnapHeader.Initialize(out resAlloc.Header,
                                    sizeof(FnapResourceAlloc),
                                    0,
                                    this.Name,
                                    "FnapResourceAlloc");
            // The cast keeps only the low byte in an unchecked context, so an index of 257 becomes
            // 1.
            resAlloc.Index = (byte)index;
            resAlloc.Resource = resource;
            // The component name is copied into the struct's ComponentName buffer with a limit of
            // 16.
            Helper.StringToAsciiz(componentName, resAlloc.ComponentName, 16);

            DeviceIOControl((FnapHeader*)&resAlloc);
        }
        #endregion
        
        #region 设备通讯类型
        /// <summary>
        /// Zero until Open stores the native handle; Verify and Dispose decide on this value.
        /// </summary>
        public IntPtr Handle { get; protected set; }

        public int FirmwareVersion
        {
            get;
            protected set;
        }

        public int RegType
        {
            get;
            protected set;
        }

        public int OemRegType
        {
            get;
            protected set;
        }

        public bool IsExpired
        {
            get;
            protected set;
        }

        public bool IsOemExpired
        {
            get;
            protected set;
        }

        public int ExpiredTimeLeft
        {
            get;
            protected set;
        }

        public int ExpiredTimeOemLeft
        {
            get;
            protected set;
        }

        public int ExpiredTimeBase
        {
            get;
            protected set;
        }

        public int ExpiredTimeOemBase
        {
            get;
            protected set;
        }
        public bool EnableOemLimit
        {
            get;
            protected set;
        }

        public string BoardDescription
        {
            get;
            protected set;
        }

        public string SelfTest
        {
            get;
            protected set;
        }

        public string SerialNumber
        {
            get;
            protected set;
        }

        public string OemSerialNumber
        {
            get;
            protected set;
        }

        /// <summary>
        /// Every command struct begins with an FnapHeader, so this one pointer type carries any
        /// command; the result reports whether the driver accepted it.
        /// </summary>
        public abstract unsafe bool DeviceIOControl(FnapHeader* pFnap);
        #endregion

        #region 设备驱动管理类型
        public abstract bool IsSimulation
        {
            get;
            protected set;
        }

        /// <summary>
        /// Once the device has opened in simulation, Device.Open sets this true, and Open passes it
        /// to the native open as the starting simulation flag.
        /// </summary>
        protected bool IsSimulationEver { get; set; }

        public System.Guid DeviceId { get; set; }

        public abstract void UpdateBoardInfomation();
        public abstract void UpdateRemainTime();
        public abstract bool Register(string registerCode);

        public abstract void Open();
        public abstract void Close();
        #endregion
        #region IDisposable Members
        /// <summary>
        /// 描构函数中必须调用的设备卸载函数
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Close runs only for an open handle, and the handle is then cleared so a second
            // Dispose does not close it again.
            if (disposing)
            {
                if (Handle != IntPtr.Zero)
                {
                    Close();
                }
                Handle = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
