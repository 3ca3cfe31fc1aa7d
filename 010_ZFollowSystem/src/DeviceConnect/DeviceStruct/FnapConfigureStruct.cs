/*
 * Byte-exact image of a configuration write packet: a FnapHeader at offset 0, then, 64 bytes in,
 * bus and controller addressing bytes followed by a run of configuration values. Explicit offsets
 * with Pack = 1 pin every field, so multi-byte values sit at odd offsets and the layout does not
 * depend on alignment. InitializeV1 or InitializeV2 fills the header and addressing bytes, and the
 * configuration values are left for the caller to set.
 */
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect.DeviceStruct
{
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public unsafe struct FnapConfigureStruct
    {
        [FieldOffset(0x00)]
        public FnapHeader Header;

        [FieldOffset(64 + 0x00)]
        private byte nBusIndex;

        [FieldOffset(64 + 0x01)]
        private byte nControllerIndex;

        //note: byte=>short will introduce high and low byte order issue
        [FieldOffset(64 + 0x02)]
        private byte nNA0;

        [FieldOffset(64 + 0x03)]
        private byte nNA1;

        [FieldOffset(64 + 0x04)]
        private byte nHeader;

        [FieldOffset(64 + 0x05)]
        private byte nNA2;

        [FieldOffset(64 + 0x06)]
        private byte nDataLength;

        /// <summary>
        /// pData shares offset 64+0x07 with HeaderType and gives a byte-level view of the same
        /// memory.
        /// </summary>
        [FieldOffset(64 + 0x07)]
        private fixed byte pData[0x01];

        /// <summary>
        /// From here each value directly follows the previous one, with 2 bytes per short/ushort
        /// and 4 per int. For example, CollideValue at 0x1D is followed by PulsePerMm at 0x21.
        /// </summary>
        [FieldOffset(64 + 0x07)]
        public ushort HeaderType;

        [FieldOffset(64 + 0x09)]
        public ushort CnfgKp;

        [FieldOffset(64 + 0x0B)]
        public ushort CnfgKi;

        [FieldOffset(64 + 0x0D)]
        public ushort CnfgKd;

        [FieldOffset(64 + 0x0F)]
        public ushort CnfgFilteringValue;

        [FieldOffset(64 + 0x11)]
        public short ServantDirection;

        [FieldOffset(64 + 0x13)]
        public ushort InPlaceValue;

        [FieldOffset(64 + 0x15)]
        public ushort OutPlaceValue;

        [FieldOffset(64 + 0x17)]
        public ushort FollowSpeed;

        [FieldOffset(64 + 0x19)]
        public ushort FollowAcc;

        [FieldOffset(64 + 0x1B)]
        public ushort StopStatus;

        [FieldOffset(64 + 0x1D)]
        public int CollideValue;

        [FieldOffset(64 + 0x21)]
        public ushort PulsePerMm;

        [FieldOffset(64 + 0x23)]
        public int LimitZNinFB;

        [FieldOffset(64 + 0x27)]
        public short SerZeroCom;

        [FieldOffset(64 + 0x29)]
        public ushort DepressRation;

        [FieldOffset(64 + 0x2B)]
        public ushort FeedForRation;

        [FieldOffset(64 + 0x2D)]
        public short CapacitanceCom;

        [FieldOffset(64 + 0x2F)]
        public short RPMPerVoltage;

        [FieldOffset(64 + 0x31)]
        public short PGRatio;

        [FieldOffset(64 + 0x33)]
        public int PulsePerRound;

        /// <summary>
        /// 初始化，版本一
        /// </summary>
        public void InitializeV1()
        {
            var d = 99;
            // V1 gives the header a fixed 99, while V2 passes the struct's full size. The
            // addressing bytes come from DeviceControl's statics, so BusNo and ControllerOrder
            // must be set before this call.
            FnapHeader.Initialize(out Header, d, 0, "Device0", "FnapWritePackage");

            nBusIndex = DeviceControl.BusNo;
            nControllerIndex = DeviceControl.ControllerOrder;
            nNA0 = 0;
            nNA1 = 0;
            nHeader = 0x06;
            nNA2 = 0;
            // V1 and V2 differ only in this length byte and in the header size argument.
            nDataLength = 0x1C;

            HeaderType = 0x01;
        }

        /// <summary>
        /// 初始化，版本二
        /// </summary>
        public void InitializeV2()
        {
            // sizeof on this unsafe struct covers the header and every value field up to
            // PulsePerRound.
            var d = sizeof (FnapConfigureStruct);
            FnapHeader.Initialize(out Header, d, 0, "Device0", "FnapWritePackage");

            nBusIndex = DeviceControl.BusNo;
            nControllerIndex = DeviceControl.ControllerOrder;
            nNA0 = 0;
            nNA1 = 0;
            nHeader = 0x06;
            nNA2 = 0;
            nDataLength = 0x30;

            HeaderType = 0x01;
        }
    }
}
