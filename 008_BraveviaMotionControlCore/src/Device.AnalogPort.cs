/*
 * Binds one analog I/O port of the kernel's device to a value that can be read and written from
 * managed code. Build reads the port type, length, initial value and addresses from the add-in XML
 * into private properties. Initialize reserves the port on the device and publishes Value and
 * InitialValue as state nodes. Configure packs those settings into an FNAP request, sends it to
 * the device, and keeps the buffer pointer that comes back. After that, Value reads and writes
 * that buffer directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class AnalogPort : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Pointer into the device-side software buffer for this port; it stays null until
        /// Configure succeeds.
        /// </summary>
        unsafe uint* pValue = null;

        public unsafe AnalogPort()
        {

        }

        public unsafe AnalogPort(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Native layout sent to the device. Every address field starts at offset 12 and they
        /// overlap, so only the group that matches length carries meaning. Bit mode uses offsets 12
        /// and 14, byte mode uses 12, word mode uses 12 to 15, dword mode uses 12 to 19, and
        /// share-count mode uses 12 and 14.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 8)]
        private struct AnalogPortInfo
        {
            //端口类型
            [FieldOffset(0)]
            public AnalogPortType type;
            //端口长度
            [FieldOffset(4)]
            public AnalogPortLength length;
            //初始值
            [FieldOffset(8)]
            public uint initVal;
            //位模式参数
            [FieldOffset(12)]
            public UInt16 bitAddr;
            [FieldOffset(14)]
            public UInt16 bitOffset;
            //字节模式参数
            [FieldOffset(12)]
            public UInt16 byteAddr;
            //字(双字节)模式参数
            [FieldOffset(12)]
            public unsafe fixed UInt16 wordAddr[2];

            /// <summary>
            /// Named views of the two entries of wordAddr. Configure writes these rather than the
            /// fixed array.
            /// </summary>
            [FieldOffset(12)]
            public UInt16 wordAddr1;
            [FieldOffset(14)]
            public UInt16 wordAddr2;
            //双字（四字节）模式参数
            [FieldOffset(12)]
            public unsafe fixed UInt16 dwordAddr[4];

            /// <summary>
            /// Named views of the four entries of dwordAddr, at 2-byte steps from offset 12.
            /// </summary>
            [FieldOffset(12)]
            public UInt16 dwordAddr1;
            [FieldOffset(14)]
            public UInt16 dwordAddr2;
            [FieldOffset(16)]
            public UInt16 dwordAddr3;
            [FieldOffset(18)]
            public UInt16 dwordAddr4;
            //共享模块计数模模式参数
            [FieldOffset(12)]
            public UInt16 scOutAddr;
            [FieldOffset(14)]
            public UInt16 scInAddr;
        }

        /// <summary>
        /// Request block passed to DeviceIOControl: the header, then a pointer slot that the device
        /// fills in, then the port description.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        private struct FNAP_CONFIGURE_ANALOGPORT_PORT
        {
            public FnapHeader FnapHeader; //!< FNAP头
            public unsafe void* pAnalogOutPortInSW;   //!< 输出给用户，模拟量输出口软件缓冲区指针
            public AnalogPortInfo AnalogPortInfo;
        };

        private AnalogPortType AnalogPortType
        {
            get; set;
        }

        /// <summary>
        /// Exposes the length parsed from the XML attribute AnalogPortLength.
        /// </summary>
        public AnalogPortLength PortLength
        {
            get { return AnalogPortLength; }
            set { }
        }

        private AnalogPortLength AnalogPortLength
        {
            get; set;
        }

        private UInt32 Initvalue
        {
            get; set;
        }

        /// <summary>
        /// Address1 to Address4 and Offset hold raw XML values. Configure decides which of them
        /// reach the device, based on AnalogPortLength.
        /// </summary>
        private UInt16 Address1
        {
            get; set;
        }
        private UInt16 Offset
        {
            get; set;
        }
        private UInt16 Address2
        {
            get; set;
        }
        private UInt16 Address3
        {
            get; set;
        }
        private UInt16 Address4
        {
            get; set;
        }

        /// <summary>
        /// The getter returns 0 while the port is unconfigured, so reads before Configure are
        /// harmless.
        /// </summary>
        public unsafe UInt32 Value
        {
            get
            {
                if (pValue != (uint*)0)
                {
                    return *pValue;
                }
                return 0;
            }
            set
            {
                // Writing requires a configured port, because the store below goes straight
                // through pValue.
                VerifyConfigure();

                *pValue = value;
            }
        }


        /// <summary>
        /// Each attribute is optional, and a property keeps its current value when its attribute is
        /// blank. Enum names are matched without regard to case. Any parse error is caught, its
        /// message is appended to buildError, and the method returns false without calling
        /// base.Build.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                XmlElement xmlElement = addInType.Element;
                var s = xmlElement.GetAttribute("AnalogPortType");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    AnalogPortType = (AnalogPortType)Enum.Parse(typeof(AnalogPortType), s, true);
                }

                s = xmlElement.GetAttribute("AnalogPortLength");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    AnalogPortLength = (AnalogPortLength)Enum.Parse(typeof(AnalogPortLength), s, true);
                }

                s = xmlElement.GetAttribute("Initvalue");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    // Only a lowercase "0x" prefix followed by at least one digit selects hex. For
                    // example, "0x1F" gives 31, while "31" is parsed as decimal.
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Initvalue = Convert.ToUInt32(s.Substring(2), 16);
                    }
                    else
                    {
                        Initvalue = UInt32.Parse(s);
                    }
                }

                s = xmlElement.GetAttribute("Offset");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Offset = Convert.ToUInt16(s.Substring(2), 16);
                    }
                    else
                    {
                        Offset = UInt16.Parse(s);
                    }
                }

                s = xmlElement.GetAttribute("Address1");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Address1 = Convert.ToUInt16(s.Substring(2), 16);
                    }
                    else
                    {
                        Address1 = UInt16.Parse(s);
                    }
                }

                s = xmlElement.GetAttribute("Address2");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Address2 = Convert.ToUInt16(s.Substring(2), 16);
                    }
                    else
                    {
                        Address2 = UInt16.Parse(s);
                    }
                }

                s = xmlElement.GetAttribute("Address3");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Address3 = Convert.ToUInt16(s.Substring(2), 16);
                    }
                    else
                    {
                        Address3 = UInt16.Parse(s);
                    }
                }

                s = xmlElement.GetAttribute("Address4");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (s.Length > 2 && s.Substring(0, 2) == "0x")
                    {
                        Address4 = Convert.ToUInt16(s.Substring(2), 16);
                    }
                    else
                    {
                        Address4 = UInt16.Parse(s);
                    }
                }

                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                buildError = buildError + ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Claims the port name as an AnalogPort resource on the device, then registers a
        /// read/write Value node and a read-only InitialValue node under a state category named
        /// after the port.
        /// </summary>
        public override void Initialize()
        {
            Owner.Device.AllocResource(ResourceType.AnalogPort, Name);
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.State.Create(Name);
            node.CreateParamterNode<uint>("Value", Utility.ParameterUnit.None
                , () => Value,
                (d) => Value = d);
            // This reports the configured Initvalue.
            node.CreateParamterNode<uint>("InitialValue", Utility.ParameterUnit.None
                , () => Initvalue);
            base.Initialize();
        }

        /// <summary>
        /// Runs once; later calls return early after the first success. It must run after Build,
        /// because it only sends the values Build parsed.
        /// </summary>
        public override unsafe void Configure()
        {
            if (IsConfigured)
            {
                return;
            }

            AnalogPortInfo info = new AnalogPortInfo();
            info.type = AnalogPortType;
            info.length = AnalogPortLength;
            info.initVal = Initvalue;

            // A length that matches no case leaves every address field at zero.
            switch (AnalogPortLength)
            {
                case AnalogPortLength.Bit:
                    {
                        info.bitAddr = Address1;
                        info.bitOffset = Offset;
                        break;
                    }
                case AnalogPortLength.Byte:
                    {
                        info.byteAddr = Address1;
                        break;
                    }
                case AnalogPortLength.Word:
                    {
                        info.wordAddr1 = Address1;
                        info.wordAddr2 = Address2;
                        break;
                    }
                case AnalogPortLength.Dword:
                    {
                        info.dwordAddr1 = Address1;
                        info.dwordAddr2 = Address2;
                        info.dwordAddr3 = Address3;
                        info.dwordAddr4 = Address4;
                        break;
                    }
                // In share-count mode, Address1 is the output address and Address2 is the input
                // address.
                case AnalogPortLength.ShareCount:
                    {
                        info.scOutAddr = Address1;
                        info.scInAddr = Address2;
                        break;
                    }
            }


            FNAP_CONFIGURE_ANALOGPORT_PORT port = new FNAP_CONFIGURE_ANALOGPORT_PORT();

            // The size of the whole request block is passed twice, along with the port name and
            // the command name "FnapConfigureAnalogPort".
            FnapHeader.Initialize(out port.FnapHeader, sizeof(FNAP_CONFIGURE_ANALOGPORT_PORT), sizeof(FNAP_CONFIGURE_ANALOGPORT_PORT), Name, "FnapConfigureAnalogPort");
            port.AnalogPortInfo = info;

            // The request lives on the stack and is passed by address. The device is expected to
            // fill pAnalogOutPortInSW in place before the call returns.
            Owner.Device.DeviceIOControl((FnapHeader*)&port);
            if (port.pAnalogOutPortInSW == (void*)0)
            {
                ThrowConifgureFaile();
            }

            // From here on, Value reads and writes this device buffer directly.
            pValue = (uint*)port.pAnalogOutPortInSW;

            // IsConfigured is set only when a non-null buffer pointer was received.
            IsConfigured = (pValue != (uint*)0);
        }

    }
}
