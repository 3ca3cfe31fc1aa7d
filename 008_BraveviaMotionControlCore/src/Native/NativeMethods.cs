/*
 * Declares the calls into the device adapter library and kernel32, plus the stdcall callback type
 * the adapter uses to report log messages. Open returns the device handle that Close,
 * ExecuteCommand, GetNcBoardInfo, Reg_RemainingTime, Reg_Register and HookLogMessage's caller work
 * against; Reg_IsValidRegCode needs no handle. LoadLibrary, FreeLibrary and GetLastError give
 * direct access to module loading and Win32 error codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Bravevia.MotionControl.Core.Native
{
    /// <summary>
    /// 设备日志消息回调
    /// </summary>
    /// <param name="id">消息ID，错误码为 0x00ff0000 + 编号</param>
    /// <param name="level">严重级别 0～5</param>
    /// <param name="szBuffer">消息内容，可能为空</param>
    /// <param name="type">消息类型</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogMessageEvent(int id, int level, IntPtr szBuffer, int type);

    /// <summary>
    /// 运动控制卡适配库（DeviceAdapter.dll）及 kernel32 的调用声明
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Every adapter import below resolves against this one library name, which the runtime
        /// loads on the first call to any of them.
        /// </summary>
        private const string Adapter = "DeviceAdapter.dll";

        /// <summary>
        /// CharSet.Ansi binds to the ANSI entry point, and SetLastError keeps the failure code
        /// available through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string libFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr module);

        /// <summary>
        /// Reads the thread's last Win32 error directly, without the SetLastError capture used by
        /// the two imports above.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();

        /// <summary>
        /// 打开设备，返回设备句柄；isSimulation 传入是否要求仿真，返回实际是否为仿真卡
        /// </summary>
        [DllImport(Adapter, CharSet = CharSet.Ansi)]
        public static extern IntPtr Open(string name, ref Guid deviceId, string simuDll, ref bool isSimulation);

        /// <summary>
        /// Takes the handle that Open returned.
        /// </summary>
        [DllImport(Adapter)]
        public static extern void Close(IntPtr handle);

        /// <summary>
        /// 执行以 FnapHeader 开头的设备命令，输出数据写回同一缓冲区
        /// </summary>
        [DllImport(Adapter)]
        public static extern bool ExecuteCommand(IntPtr handle, IntPtr fnap);

        /// <summary>
        /// The StringBuilder arguments are marshaled as writable buffers sized by their Capacity,
        /// so callers must allocate enough room before the call.
        /// </summary>
        [DllImport(Adapter, CharSet = CharSet.Ansi)]
        public static extern bool GetNcBoardInfo(IntPtr handle, ref int version, ref int usCycleTime, ref int ppc, ref bool integerVelocity,
            StringBuilder description, StringBuilder selfTest, IntPtr reserved1, IntPtr reserved2, ref int regType, ref int oemRegType,
            ref int remainTime, ref int oemRemainTime, StringBuilder serialNumber, StringBuilder oemSerialNumber, ref int limited);

        /// <summary>
        /// Returns the registration type, remaining time and base time, first for the board and
        /// then for the OEM registration.
        /// </summary>
        [DllImport(Adapter)]
        public static extern bool Reg_RemainingTime(IntPtr handle, ref int regType, ref int remainTime, ref int baseTime,
            ref int oemRegType, ref int oemRemainTime, ref int oemBaseTime);

        /// <summary>
        /// Checks only the code string, so it can run before any device is opened.
        /// </summary>
        [DllImport(Adapter, CharSet = CharSet.Ansi)]
        public static extern bool Reg_IsValidRegCode(string registerCode);

        [DllImport(Adapter, CharSet = CharSet.Ansi)]
        public static extern bool Reg_Register(IntPtr handle, string registerCode);

        /// <summary>
        /// The native side keeps the delegate as a raw function pointer, so the managed delegate
        /// must stay referenced for as long as callbacks can arrive.
        /// </summary>
        [DllImport(Adapter)]
        public static extern void HookLogMessage(LogMessageEvent callback);
    }
}
