/*
 * Byte-exact package layout: a 64-byte header, then bus and controller indices, header bytes, a
 * data length, a package number, a step value, a count and a uint list that extends past its
 * single declared element. InitializeParameters fills routing and length fields; GetSize sizes a
 * package for a list length.
 */
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect.DeviceStruct
{
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public unsafe struct FnapLambdaPackage
    {
        [FieldOffset(0)] public FnapHeader Header;
        [FieldOffset(64)] private byte nBusIndex;
        [FieldOffset(65)] private byte nControllerIndex;
        [FieldOffset(66)] private fixed byte nNA0[2];
        [FieldOffset(68)] private byte nHeader;
        [FieldOffset(69)] private byte nNA2;
        [FieldOffset(70)] private byte nDataLength;
        [FieldOffset(71)] private fixed byte pData[1];
        [FieldOffset(71)] private ushort HeaderType;
        [FieldOffset(73)] public int nPackageNo;
        [FieldOffset(77)] public ushort nDistStepValue;
        [FieldOffset(79)] public byte nCount;

        [FieldOffset(80)] public fixed uint UshortDataList[1];


        public void InitializeParameters(int packageLength)
        {
            nBusIndex = DeviceControl.BusNo;
            nControllerIndex = DeviceControl.ControllerOrder;
            nHeader = 6;
            HeaderType = 2;
            // Counts bytes from offset 71, where HeaderType starts, to the end; e.g. 3 list
            // entries give 84 + 8 = 92 bytes and a length of 21.
            nDataLength = (byte) (GetSize(packageLength) - 71);
        }

        public static unsafe int GetSize(int packageLength)
        {
            return sizeof (FnapLambdaPackage) + (packageLength - 1)*4;
        }
    }
}
