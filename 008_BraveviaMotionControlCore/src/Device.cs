/*
 * Talks to the board through NativeMethods. Build resolves the native adapter and simulator DLL
 * paths, Open loads both libraries and opens the device by name and Guid, and Close reverses that.
 * DeviceIOControl passes any command struct to NativeMethods.ExecuteCommand. The board-info and
 * remaining-time calls copy driver values into the properties AbstractDevice exposes. The
 * simulation flag starts from the persisted IsSimulationEver and is written back by the native
 * open.
 */
using System;
using System.IO;

using Bravevia.Utility;
using Bravevia.MotionControl.Core.Native;
using Bravevia.MotionControl.Core.Properties;
namespace Bravevia.MotionControl.Core
{
    [AddInTypeClass(typeof(MCKernel))]
    [AddInWriteGroupAttribute("Device")]
    [AddInWriteGroupAttribute("SwitchControl")]
    [AddInWriteGroupAttribute("Axis")]
    public class Device : AbstractDevice
    {
        public Device()
        {
        }
        public Device(string name, Guid deviceId)
            : base(name, deviceId)
        {
        }

        #region IAddInClassAddIn
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                this.nativeDll = addInType.Element.Attributes["NativeDll"].Value;
                // Relative names are joined to the directory of the add-in file, so
                // "DeviceAdapter.dll" with an add-in at plugins/motion.addin becomes
                // plugins/DeviceAdapter.dll.
                if (!Path.IsPathRooted(nativeDll))
                {
                    this.nativeDll = Path.Combine(Path.GetDirectoryName(addInType.AddInPath), nativeDll);
                }
                this.simuDll = addInType.Element.Attributes["SimuDll"].Value;
                if (!Path.IsPathRooted(simuDll))
                {
                    this.simuDll = Path.Combine(Path.GetDirectoryName(addInType.AddInPath), simuDll);
                }
            }
            catch (Exception e)
            {
                buildError = e.Message;
            }
            return base.Build(addInType, ref buildError);
        }
        #endregion

        public override void Open()
        {
            // An already open device is left as it is.
            if (Handle != IntPtr.Zero)
            {
                return;
            }

            // Library handles are kept only so Close can free them; an empty path skips the load.
            if (!string.IsNullOrWhiteSpace(nativeDll))
            {
                nativeHandle = NativeMethods.LoadLibrary(nativeDll);
            }

            if (!string.IsNullOrWhiteSpace(simuDll))
            {
                simuHandle = NativeMethods.LoadLibrary(simuDll);
            }

            deviceErrorCode = new DeviceErrorCode();

            //打开设备，获得设备句柄  
            Guid guidValue = this.DeviceId;
            // The persisted flag is the starting value; NativeMethods.Open receives it by
            // reference and may change it, and once simulation is reported the persisted flag is
            // set to true.
            this.isSimulation = this.IsSimulationEver;
           Handle = NativeMethods.Open(this.Name, ref guidValue, simuDll, ref isSimulation);
            if (IsSimulation)
            {
                IsSimulationEver = true;
            }
        }

        public override void Close()
        {
            if (Handle == IntPtr.Zero)
            {
                return;
            }
            //卸载打开的设备，并释放设备句柄
            NativeMethods.Close(Handle);
            // The handle is cleared right after the native close, so Verify rejects any further
            // command.
            Handle = IntPtr.Zero;
            // The libraries are freed only after the device handle has been closed.
            if (simuHandle != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(simuHandle);
            }
            if (nativeHandle != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(nativeHandle);
            }

        }
        public override unsafe bool DeviceIOControl(FnapHeader* pFnap)
        {
            Verify();
            // The pointer must stay valid for the whole call; callers pass addresses of stack
            // locals, which do not move.
            return NativeMethods.ExecuteCommand(Handle, new IntPtr(pFnap));
        }


        public override bool Register(string registerCode)
        {
            Verify();
            // The code is checked before registering, so a malformed code and a rejected
            // registration raise different exceptions; after success the board info is reread so
            // RegType and the expiry fields match the new registration.
            if (!NativeMethods.Reg_IsValidRegCode(registerCode))
            {
                throw new Exception(Resources.Device_Exception_InvalidRegcode);
            }

            if (!NativeMethods.Reg_Register(this.Handle, registerCode))
            {
                throw new Exception(Resources.Device_Exception_RegFaile);
            }

            UpdateBoardInfomation();
            return true;

        }

        public override void UpdateBoardInfomation()
        {
            Verify();
            Int32 pVersion = 0;
            Int32 usCycleTime = 0;
            Int32 dwPpc = 0;
            bool bIntegerVelocity = false;
            // Each buffer reserves 1024 characters for a string the native call writes.
            System.Text.StringBuilder pwcDesc = new System.Text.StringBuilder(1024); //str[1024]
            System.Text.StringBuilder pwcSelfTest = new System.Text.StringBuilder(1024);   //str[1024]
            Int32 nRegType = 0;
            Int32 nOemRegType = 0;
            Int32 nRemainTime = 0;
            Int32 nOemRemainTime = 0;

            System.Text.StringBuilder pwcSerialNumber = new System.Text.StringBuilder(1024);   //str[1024]
            System.Text.StringBuilder pwcOemSerialNumber = new System.Text.StringBuilder(1024);   //str[1024]
            Int32 pbLimited = 0;
            // The two IntPtr.Zero arguments are passed as null pointers.
            if (!NativeMethods.GetNcBoardInfo(Handle, ref pVersion, ref usCycleTime, ref dwPpc, ref bIntegerVelocity, pwcDesc, pwcSelfTest, IntPtr.Zero, IntPtr.Zero, ref nRegType, ref nOemRegType, ref nRemainTime, ref nOemRemainTime, pwcSerialNumber, pwcOemSerialNumber, ref pbLimited))
            {
                throw new Exception(Resources.Device_BoardInfo_Get);
            }
            FirmwareVersion = pVersion;
            // The cycle time is divided by 1,000,000 to give seconds, so 1500 becomes 0.0015, the
            // same scale as the default T.
            this.T = usCycleTime / 1000000.0;
            this.MaxPpc = (uint)dwPpc;
            this.IsIntegerVelocity = bIntegerVelocity;
            BoardDescription = pwcDesc.ToString();
            SelfTest = pwcSelfTest.ToString();
            RegType = nRegType;
            OemRegType = nOemRegType;
            ExpiredTimeLeft = nRemainTime;
            ExpiredTimeOemLeft = nOemRemainTime;
            SerialNumber = pwcSerialNumber.ToString();
            OemSerialNumber = pwcOemSerialNumber.ToString();

            // A remaining time of 0 marks the registration expired; the OEM one counts as expired
            // only when the limit flag is also 1.
            IsExpired = nRemainTime == 0 ? true : false;
            IsOemExpired = (nOemRemainTime == 0 && pbLimited == 1) ? true : false;
            EnableOemLimit = pbLimited == 1 ? true : false;
        }

        public override void UpdateRemainTime()
        {
            Verify();
            Int32 nRegType = 0;
            Int32 nRemainTime = 0;
            Int32 nBaseTime = 0;
            Int32 nOemRegType = 0;
            Int32 nOemRemainTime = 0;
            Int32 nOemBaseTime = 0;

            // Unlike UpdateBoardInfomation, this call also fills the base times, ExpiredTimeBase
            // and ExpiredTimeOemBase.
            if (!NativeMethods.Reg_RemainingTime(Handle, ref nRegType, ref nRemainTime, ref nBaseTime, ref nOemRegType, ref nOemRemainTime, ref nOemBaseTime))
            {
                throw new Exception(Resources.Device_RemainingTime);
            }
            RegType = nRegType;
            OemRegType = nOemRegType;
            ExpiredTimeBase = nBaseTime;
            ExpiredTimeLeft = nRemainTime;
            ExpiredTimeOemLeft = nOemRemainTime;
            ExpiredTimeOemBase = nOemBaseTime;
        }

        private bool isSimulation;
        private DeviceErrorCode deviceErrorCode;

        public override bool IsSimulation
        {
            get { return isSimulation; }
            protected set
            {
                this.isSimulation = value;
            }
        }

        private string simuDll = "Gen6ASimu.dll";
        private IntPtr simuHandle = IntPtr.Zero;
        private string nativeDll = "DeviceAdapter.dll";
        private IntPtr nativeHandle = IntPtr.Zero;
    }
}
