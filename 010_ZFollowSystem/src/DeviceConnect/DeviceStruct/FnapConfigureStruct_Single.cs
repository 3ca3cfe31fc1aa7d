/*
 * Defines a byte-exact parameter packet with a common header at offset 0 and a seven-byte bus
 * block from offset 64. The payload starts at 71, where HeaderType and then param overlay the data
 * area. Initialize fills every field from the given index and parameter.
 */
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect.DeviceStruct
{
    /// <summary>
    /// 参数数据包
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public unsafe struct FnapConfigureStruct_Single
    {
        [FieldOffset(0)]       
        public FnapHeader Header;//共同的头

        [FieldOffset(64)]
        byte nBusIndex;             //总线号

        [FieldOffset(65)]
        byte nControllerIndex;      //板卡号

        [FieldOffset(66)]
        byte nNA0;                  //命令集长度

        [FieldOffset(67)]
        byte nNA1;                  //回读数据长度

        [FieldOffset(68)]
        byte nHeader;               //总线头

        [FieldOffset(69)]
        byte nNA2;                  //命令集帧数

        [FieldOffset(70)]
        byte nDataLength;           //参数数据长度

        [FieldOffset(71)]
        fixed byte pData[1];        //数据区

        /// <summary>
        /// Shares offset 71 with pData, so the payload begins with this type word.
        /// </summary>
        [FieldOffset(71)]
        public ushort HeaderType;//包类型标识

        [FieldOffset(73)]
        public short param;

        public void Initialize(ushort index, short param)
        {
            // The struct's own size is passed to the header so the packet length covers the whole
            // layout.
            var structLength = sizeof(FnapConfigureStruct_Single);
            FnapHeader.Initialize(out Header, structLength, 0,
                "Device0", "FnapWritePackage");
            nBusIndex = DeviceControl.BusNo;
            nControllerIndex = DeviceControl.ControllerOrder;
            nNA0 = 0;
            nNA1 = 0;
            nHeader = 6;
            nNA2 = 0;
            // Four data bytes: the two-byte HeaderType plus the two-byte param.
            nDataLength = 4;
            // The type word is 256 plus the index; e.g. index 3 gives 259.
            HeaderType = (ushort)(256 + index);
            this.param = param;
        }
    }
}
