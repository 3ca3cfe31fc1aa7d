/*
 * Maps .NET value types to the SupportType tags written in the XML file and rebuilds parameter
 * nodes from XML attributes. ReadParameterNode reads a Parameter element's Key, Value, Type and
 * Unit attributes and uses the Type tag to create an empty node through the factory. It then fills
 * the value in a way that depends on the node kind. NativeMethods declares Windows API imports for
 * loading libraries, multimedia timers, device I/O and device enumeration, with constants and
 * structures that match those calls.
 */
using System;


namespace Bravevia.Utility
{
    using Bravevia.Utility.Properties;

    using System.Xml;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// 参数保存到xml文件，必须支持的系列类型为 SupporType。
    /// 基本类型转换类。
    /// 此类的方法主要为对 类型 和枚举类型 之间的转换。
    /// </summary>
    public class ParameterXmlSupport
    {
        /// <summary>
        /// Array position must equal the SupportType's integer value, because GetTypeBySupportType
        /// indexes this array directly; inserting or reordering entries breaks that lookup, while
        /// GetSupportType, which searches, would still work.
        /// </summary>
        internal static readonly Tuple<SupportType, Type>[] ConvertTypes = new Tuple<SupportType, Type>[]
        {

            //  支持的所有类型是按照以下顺序进行数据存放，并且可一一对准数组的下表。
            Tuple.Create(SupportType.Boolen,typeof(bool)),
            Tuple.Create(SupportType.Char,typeof(char)),
            Tuple.Create(SupportType.SByte,typeof(sbyte)),
            Tuple.Create(SupportType.Byte,typeof(byte)),
            Tuple.Create(SupportType.Short,typeof(short)),
            Tuple.Create(SupportType.UShort,typeof(ushort)),
            Tuple.Create(SupportType.Int32,typeof(int)),
            Tuple.Create(SupportType.Uint32,typeof(uint)),
            Tuple.Create(SupportType.Long,typeof(long)),
            Tuple.Create(SupportType.ULong,typeof(ulong)),
            Tuple.Create(SupportType.Float,typeof(float)),
            Tuple.Create(SupportType.Double,typeof(double)),
            Tuple.Create(SupportType.Decimal,typeof(decimal)),
            Tuple.Create(SupportType.DateTime,typeof(DateTime)),
            Tuple.Create(SupportType.String,typeof(string)),
            Tuple.Create(SupportType.Buffer,typeof(byte[]))
        };
        /// <summary>
        /// 以类型选项得到类型。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static SupportType GetSupportType(Type type)
        {
            // A linear search with exact Type equality: typeof(int) gives Int32, but typeof(int?)
            // or a derived type matches nothing and gives None.
            foreach (var conType in ConvertTypes)
            {
                if (conType.Item2 == type)
                {
                    return conType.Item1;
                }
            }
           return SupportType.None;
        }

        /// <summary>
        /// 用支持类型选项得到类型。
        /// </summary>
        /// <param name="supportType"></param>
        /// <returns></returns>
        public static Type  GetTypeBySupportType(SupportType supportType)
        {
            // None has no array slot and is rejected; any other value is used directly as an
            // index, so a value past the end of the array throws IndexOutOfRangeException.
            if (supportType == SupportType.None)
                throw new ArgumentException("supportType");
            else
                return ConvertTypes[(int)supportType].Item2;
        }


        /// <summary>
        /// 根据支持类型生成一个空的实例，作为工厂方法。
        /// </summary>
        /// <param name="supportType"></param>
        /// <returns></returns>
        public static IParameterNode CreateParameterNodeFactory(SupportType supportType)
        {
            // Every type in ConvertTypes has a branch. Strings get ParameterStringNode and byte
            // arrays get ParameterBufferNode, and ReadParameterNode loads their values through
            // separate paths; the other types get a generic ParameterNode of the matching type.
            // Only None or another unlisted value returns null.
            if (supportType == SupportType.Double)
            {
                return new ParameterNode<double>();
            }
            else if (supportType == SupportType.Int32)
            {
                return new ParameterNode<Int32>();
            }
            else if (supportType == SupportType.Boolen)
            {
                return new ParameterNode<bool>();
            }
            else if (supportType == SupportType.Uint32)
            {
                return new ParameterNode<uint>();
            }
            else if (supportType == SupportType.Short)
            {
                return new ParameterNode<short>();
            }
            else if (supportType == SupportType.UShort)
            {
                return new ParameterNode<UInt16>();
            }
            else if (supportType == SupportType.Long)
            {
                return new ParameterNode<long>();
            }
            else if (supportType == SupportType.String)
            {
                return new ParameterStringNode();
            }
            else if (supportType == SupportType.DateTime)
            {
                return new ParameterNode<DateTime>();
            }
            else if (supportType == SupportType.Byte)
            {
                return new ParameterNode<byte>();
            }
            else if (supportType == SupportType.SByte)
            {
                return new ParameterNode<sbyte>();
            }
            else if (supportType == SupportType.ULong)
            {
                return new ParameterNode<ulong>();
            }
            else if (supportType == SupportType.Decimal)
            {
                return new ParameterNode<decimal>();
            }
            else if (supportType == SupportType.Float)
            {
                return new ParameterNode<float>();
            }
            else if (supportType == SupportType.Char)
            {
                return new ParameterNode<char>();
            }
            else if(supportType == SupportType.Buffer)
            {
                return new ParameterBufferNode();
            }
            return null;
        }

        /// <summary>
        ///  参数验证属性 。
        /// </summary>
        /// <param name="xmlReader"></param>
        internal static IParameterVerify ReadParameterVerify(XmlReader xmlReader)
        {
            // The verify object is built only from the Expression attribute that WriteVerify
            // writes.
            var pf = ParameterVerifyFactory.Create(xmlReader.GetAttribute("Expression"));
            return pf;
        }

        /// <summary>
        /// 读取属性节点信息 
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        internal static ParameterProperty ReadParameterProperty(XmlReader xmlReader)
        {
            // This variant assigns Name and Desc directly from the attributes, while
            // ParameterXmlFile's version fills the cache fields and calls ParseCache; here too any
            // parse failure gives null.
            try
            {
                var pp = new ParameterProperty
                {
                    Id        = int.Parse(xmlReader.GetAttribute("Id")),
                    Name      = xmlReader.GetAttribute("Name"),
                    Desc      = xmlReader.GetAttribute("Description"),
                    EffectTime= (ParameterEffectTime)Enum.Parse(typeof(ParameterEffectTime), xmlReader.GetAttribute("EffectTime")),
                    Level     = (ParameterLevel)Enum.Parse(typeof(ParameterLevel), xmlReader.GetAttribute("Level")),
                    ShowType  = (ParameterOperateWay)Enum.Parse(typeof(ParameterOperateWay), xmlReader.GetAttribute("Operate"))
                };
                return pp;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
            return null;
        }

        /// <summary>
        /// 读取参数节点信息
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        internal static IParameterNode ReadParameterNode(XmlReader xmlReader)
        {
            IParameterNode pp = null;
            // Attributes are read by name, so their order in the element does not matter; a
            // missing Unit or Type makes Enum.Parse throw, and that is not caught here.
            String key  = xmlReader.GetAttribute("Key");
            String value= xmlReader.GetAttribute("Value");
            String type = xmlReader.GetAttribute("Type");
            String unit = xmlReader.GetAttribute("Unit");
            // Unit and Type are parsed ignoring case, so "double" and "Double" both give
            // SupportType.Double.
            var pu      = (ParameterUnit)Enum.Parse(typeof(ParameterUnit), unit, true);
            var pt      = (SupportType)Enum.Parse(typeof(SupportType),type, true);
            pp          = CreateParameterNodeFactory(pt);
            if (pp == null)
            {
                // A tag with no factory branch, which in practice is None, ends in
                // NotSupportedException carrying the tag name.
                throw new NotSupportedException(Resources.Exception_NotSupported + pt.ToString());
            }
            pp.Unit = pu;
            var pptype = GetTypeBySupportType(pt);
            pp.Name    = key;
            // String nodes receive the raw text through the ValueCache setter, so text the program
            // cannot parse is kept for the next save.
            if (pp is ParameterStringNode)
                (pp as ParameterStringNode).ValueCache = value;
            else if (pp is ParameterBufferNode)
            {
                var pp1 = pp as ParameterBufferNode;
                // Buffer values are Base64 text; malformed input throws FormatException.
                pp1.Value = System.Convert.FromBase64String(value);
            }
            else            
                pp.Value   = Convert.ChangeType(value, pptype);
            return pp;
        }

        /// <summary>
        /// Only the name is read here; Load adds the Parameter elements that follow to this node.
        /// </summary>
        internal static ParameterCategoryNode ReadParameterCategoryNode(XmlReader xmlReader)
        {
            return new ParameterCategoryNode(xmlReader.GetAttribute("Name"));
        }

    }

    #region SerialIOControl
    /// <summary>
    /// P/Invoke declarations for Windows APIs; the unsafe ones take raw pointers, so callers must
    /// pin or stack-allocate buffers for the duration of each call.
    /// </summary>
    internal class NativeMethods
    {
        #region kernel32 library
        /// <summary>
        /// ANSI marshalling with ThrowOnUnmappableChar makes a path that contains characters with
        /// no ANSI equivalent throw instead of being silently replaced.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string libFileName);

        /// <summary>
        /// GetProcAddress exists only as an ANSI export, which is why it is declared with
        /// ExactSpelling and an ANSI name.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool FreeLibrary(IntPtr hModule);
        #endregion

        #region	winmm
        /// <summary>time申请时的api标志------单次发生 </summary>
        internal static UInt32 TIME_CALLBACK_FUNCTION = 0;
        /// <summary>time申请时的api标志------周期发生 </summary>
        internal static UInt32 TIME_PERIODIC = 1;
        /// <summary>time申请时的api标志------无错误 </summary>
        internal static int TIMERR_NOERROR = 0;

        /// <summary>
        /// cbtc is the size in bytes of TIMECAPS, which holds two 32-bit fields, so 8.
        /// </summary>
        [DllImport("Winmm.dll")]
        internal static extern int timeGetDevCaps(out TIMECAPS ptc, Int32 cbtc);
        /// <summary>
        /// Each timeBeginPeriod call needs a matching timeEndPeriod with the same resolution to
        /// restore the system timer rate.
        /// </summary>
        [DllImport("Winmm.dll")]
        internal static extern int timeBeginPeriod(UInt32 timerRes);
        /// <summary>
        /// timeSetEvent returns the timer id, or 0 on failure. The TimeProc delegate passed in must
        /// stay referenced until timeKillEvent, or the garbage collector may free it while Windows
        /// still calls it.
        /// </summary>
        [DllImport("Winmm.dll")]
        internal static extern int timeSetEvent(UInt32 delay, UInt32 resolution, TimeProc timeProc, Int32 user, UInt32 fuEvent);
        [DllImport("Winmm.dll")]
        internal static extern int timeEndPeriod(UInt32 timerRes);
        [DllImport("Winmm.dll")]
        internal static extern int timeKillEvent(int timeId);
        #endregion

        #region kernel32
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern unsafe bool DeviceIoControl(IntPtr deviceHandle, uint ioControlCode, void* inputBuffer, uint inputBufferSize, void* outputBuffer, uint outputBufferSize, uint* bytesReturned, void* overlapped);

        /// <summary>
        /// lpFileName points to a null-terminated ANSI byte string; a failed open returns
        /// INVALID_HANDLE_VALUE, and because SetLastError is set the details are in the last error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern unsafe IntPtr CreateFile(byte* lpFileName, uint dwDesiredAccess,
            uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition,
            uint dwFlagsAndAttributes, IntPtr hTemplateFile);


        [DllImport("Kernel32.Dll", SetLastError = true)]
        public static extern void CloseHandle(IntPtr handle);
        #endregion

        #region setupapi
        /// <summary>
        /// flags combine the DIGCF constants below; for example, present devices exposing an
        /// interface is 0x2 | 0x10 = 0x12. The returned list must be released with
        /// SetupDiDestroyDeviceInfoList.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern unsafe IntPtr SetupDiGetClassDevs(Guid* classGuid, byte* enumerator, IntPtr hwndParent, uint flags);


        /// <summary>
        /// Callers count memberIndex up from 0 until this returns false, and must set
        /// deviceInterfaceData.Size before the first call.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern unsafe bool SetupDiEnumDeviceInterfaces(IntPtr DevInfo, void* deviceInfoData, Guid* interfaceClassGuid, Int32 memberIndex, SP_DEVICE_INTERFACE_DATA* deviceInterfaceData);


        [DllImport("setupapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr lpInfoSet);

        /// <summary>
        /// Usually called first with a null detail buffer to learn RequiredSize, then again with a
        /// buffer of that size.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern unsafe bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, SP_DEVICE_INTERFACE_DATA* DeviceInterfaceData, SP_DEVICE_INTERFACE_DETAIL_DATA* DeviceInterfaceDetailData, int DeviceInterfaceDetailDataSize, Int32* RequiredSize, int* DeviceInfoData);
        #endregion


        /// <summary>
        /// Flag values for SetupDiGetClassDevs and CreateFile, named after their Windows
        /// counterparts; GenericRead | GenericWrite gives 0xC0000000 for read-write access.
        /// </summary>
        private static uint DIGGF_PRESENT = 2;
        private static uint DIGGF_DEVICEINTERFACE = 0x00000010;
        private static uint FileShareRead = 0x00000001;
        private static uint FileShareWrite = 0x00000002;
        private static uint GenericRead = 0x80000000;
        private static uint GenericWrite = 0x40000000;
        private static uint OpenExisting = 3;
        private static uint FileAttributeNormal = 0x80;



        /// <summary>timeGetDevCaps函数返回字节的系统最低的和最高的计时器分辨率 </summary>
        internal struct TIMECAPS
        {
            /// <summary>系统最低的计时器分辨率 </summary>
            public UInt32 wPeriodMin;
            /// <summary>系统最高的计时器分辨率 </summary>
            public UInt32 wPeriodMax;
        }
        /// <summary>timeSetEvent函数的前一个参数timeProc的取函数指针类的委托声明</summary>
        /// <param name="id">定时器的ID号</param>
        /// <param name="msg">保留</param>
        /// <param name="user">保存的是timeSetEvent函数的参数user</param>
        /// <param name="dw1">保留</param>
        /// <param name="dw2">保留</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void TimeProc(UInt32 id, UInt32 msg, Int32 user, Int32 dw1, Int32 dw2);


        //
        // 摘要:
        //     Contains information about a device interface.
        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            /// <summary>Size of the structure, in bytes.</summary>
            public int Size;
            /// <summary>
            /// Instance ID of the device interface class.
            /// </summary>
            public Guid InterfaceClassGuid;
            /// <summary>
            /// Flags that describe the device interface.
            /// </summary>
            public int Flags;
            /// <summary>
            /// Reserved. Do not use.
            /// </summary>
            public UIntPtr RESERVED;
        }

        /// <summary>
        /// Pack = 1 and a one-byte DevicePath make this a header over a variable-length buffer.
        /// Callers allocate RequiredSize bytes, set Size to the fixed header size that setupapi
        /// expects, and read the path starting at DevicePath.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal unsafe struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            public int Size;
            public fixed byte DevicePath[1];
        }
    }
    #endregion
}
