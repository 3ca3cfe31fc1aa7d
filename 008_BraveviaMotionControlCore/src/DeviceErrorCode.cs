/*
 * Turns native device log messages into log entries, message boxes or exceptions. The constructor
 * hooks LogMessage into the native layer. An incoming id minus 0x00ff0000 indexes a fixed table
 * that pairs each error type with its localized description. Depending on the type, the message is
 * only logged, shown in a box, or logged and then thrown as an Exception.
 */
using System;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core.Native;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 定义设备的错误码。
    /// </summary>
    class DeviceErrorCode
    {
        /// <summary>
        /// Position in this array is the error number: id 0x00ff0000 maps to entry 0, so reordering
        /// entries changes which description a given id receives.
        /// </summary>
        private static readonly DeviceErrorItem[] logItems = new DeviceErrorItem[]{ 
            new DeviceErrorItem(DeviceErrorCodeType.DeviceNameNull, Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DeviceNameNull), 
            new DeviceErrorItem(DeviceErrorCodeType.DeviceNameTooLong, Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DeviceNameToolLong), 
            new DeviceErrorItem(DeviceErrorCodeType.DeviceGuidNull, Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DeviceGuidNull), 
            new DeviceErrorItem(DeviceErrorCodeType.DeviceSimuNull, Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DeviceSimuNULL), 
            new DeviceErrorItem(DeviceErrorCodeType.DeviceOpenFaile,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DeviceOpenFaile), 
            new DeviceErrorItem(DeviceErrorCodeType.DriveCheckVersionFaile,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DriveCheckVersionFaile), 
            new DeviceErrorItem(DeviceErrorCodeType.DriveGetVersionFaile,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DriveGetVersionFaile), 
            new DeviceErrorItem(DeviceErrorCodeType.DriveGetOemVersionFaile,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_DriveGetOemVersionFaile), 
            new DeviceErrorItem(DeviceErrorCodeType.SystemAntiDebug,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_SystemAntiDebug), 
            new DeviceErrorItem(DeviceErrorCodeType.SystemCtsNotFound,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_SystemCtsNotFound), 
            new DeviceErrorItem(DeviceErrorCodeType.SystemCtsFileChange,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_SystemCtsFileChange), 
            new DeviceErrorItem(DeviceErrorCodeType.SystemSignatureFileChange,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_SystemSignatureFileChange), 
            new DeviceErrorItem(DeviceErrorCodeType.BoardNotFound,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_BoardNotFound), 
            new DeviceErrorItem(DeviceErrorCodeType.BoardNotClassError,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_BoardClassError), 
            new DeviceErrorItem(DeviceErrorCodeType.BoardExpired,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_BoardExpired), 
            new DeviceErrorItem(DeviceErrorCodeType.BoardOemExired,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_BoardOemExpired), 
            new DeviceErrorItem(DeviceErrorCodeType.BoardRunExired,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_BoardRunExpired), 
            new DeviceErrorItem(DeviceErrorCodeType.SentineHaspNull,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_SentineHaspNull),
            new DeviceErrorItem(DeviceErrorCodeType.EepromError,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_EepromError), 
            new DeviceErrorItem(DeviceErrorCodeType.MaseError,Bravevia.MotionControl.Core.Properties.Resources.DeviceErrorCode_MaseError) 
        };
        /// <summary>
        /// Holding the delegate in a field keeps it reachable as long as this object lives, so the
        /// garbage collector does not reclaim it while native code may still call it.
        /// </summary>
        private LogMessageEvent logMessageEvent;
        public DeviceErrorCode()
        {
            this.logMessageEvent = new LogMessageEvent(LogMessage);
            NativeMethods.HookLogMessage(logMessageEvent);
        }

        /// <summary>
        /// 日志消息处理程序
        /// </summary>
        /// <param name="id">指示消息的 ID。错误码的 ID 范围从  0X00ff0000 至 0X00ff1000，对
        /// 应的错误码编号从 0 ～ 4096。1 级以下的消息可能超出此范围。</param>
        /// <param name="level">指示消息的严重级别。范围是 0 ～ 5。0 级别最高。指示需要
        /// 向用户显示的消息。</param>
        /// <param name="szBuffer">消息的具体内容，可能为null</param>
        /// <param name="type">指示消息的类型，该值可以是下列类型的合法组合：
        ///     0x0 指示消息没有类型。
        ///     0x10 指示消息需要调用 hardware UI RecordNotify() 。
        ///     0x20 指示消息需要调用 hardware UI UserNotify() 。
        ///     0x30 指示消息需要调用 hardware UI Beep() 。
        ///     0x40 指示消息需要调用 hardware UI Box() 。
        ///     与该函数无关的其他类型被忽略。
        ///     注：第三方开发包当前版本的控制卡的设备对象，在打开和加载过程中，可能会报告一些错误信息，用户可以
        ///     不必理睬这些信息。
        /// </param>
        private void LogMessage(int id, int level, IntPtr szBuffer, int type)
        {
            // Ids outside the table range have no table entry; they are only logged.
            int index = id - 0x00ff0000;
            if (index < 0 || index >= logItems.Length)
            {
                // When the native buffer is null, the numeric id is logged as text instead.
                Log.LogEvent("s.LogMessage", LogLevel.Warning, szBuffer != IntPtr.Zero ? Marshal.PtrToStringAuto(szBuffer) : id.ToString());
                return;
            }

            // Example: id 0x00ff0004 gives index 4, which is the DeviceOpenFaile entry.
            DeviceErrorItem item = logItems[index];

            // The type checks below run in order and each one returns, so a type matched by an
            // earlier check never reaches a later one.
            if (item.Type == DeviceErrorCodeType.BoardNotClassError)
            {
                Log.LogEvent("s.LogMessage", LogLevel.Warning, item.Description);
                return;
            }

            if (item.Type == DeviceErrorCodeType.BoardExpired || item.Type == DeviceErrorCodeType.BoardOemExired)
            {
                Log.LogEvent("s.LogMessage", LogLevel.Warning, item.Description);
                return;
            }

            // These types are shown to the user in a box rather than only logged, and they still
            // do not throw.
            if (item.Type == DeviceErrorCodeType.EepromError || item.Type == DeviceErrorCodeType.MaseError || item.Type == DeviceErrorCodeType.BoardRunExired || item.Type == DeviceErrorCodeType.BoardOemExired)
            {
                Log.BoxEvent("s.LogMessage", LogLevel.Warning, item.Description); 
                return;
            }

            // Every table entry not handled above is treated as fatal: the text is logged and then
            // thrown. When native text is present, it is formatted into the description through
            // string.Format.
            if (szBuffer != IntPtr.Zero)
            {
                Log.LogEvent("s.LogMessage", LogLevel.Warning, string.Format(item.Description, Marshal.PtrToStringAuto(szBuffer)));
                throw new Exception(string.Format(item.Description, Marshal.PtrToStringAuto(szBuffer)));
            }
            else
            {
                Log.LogEvent("s.LogMessage", LogLevel.Warning, item.Description);
                throw new Exception(item.Description);
            }
        }

    }
}
