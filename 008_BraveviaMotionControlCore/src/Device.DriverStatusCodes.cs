/*
 * Builds 32-bit driver status codes whose top nibble gives the severity (Success 2, Info 6,
 * Warnning A, Error E). Error codes are formed from a facility number and an error number. For
 * example, MakeError(4, 1) gives 0xE0000000 + (4 << 16) + 1 = 0xE0040001, which is the value of
 * ChannelTooManyAxes.
 */
namespace Bravevia.MotionControl.Core
{
    static class DriverStatusCodes
    {
        public static readonly int Success = 0x20000000;


        public static readonly int Info = unchecked((int)0x60000000);


        public static readonly int Warnning = unchecked((int)0xA0000000);


        public static readonly int Error = unchecked((int)0xE0000000);

        /// <summary>
        /// The facility goes into bits 16 and up and the error number into the low bits. This stays
        /// unambiguous only while error is below 0x10000.
        /// </summary>
        public static int MakeError(int facility, int error)
        {

            return Error + ((facility << 16) + error);

        }

        public static readonly int OsError = MakeError(0x00000000, 0);

        public static readonly int ChannelInvalidSate = MakeError(0x00000004, 0);

        public static readonly int ChannelTooManyAxes = MakeError(0x00000004, 1);

        public static readonly int DeviceExpired = MakeError(0x00000001, 0);

        public static readonly int DeviceOemExpired = MakeError(0x00000001, 1);
        public static readonly int DeviceRegisterError = MakeError(0x00000001, 2);
        public static readonly int DeviceCheckError = MakeError(0x00000001, 3);

        public static readonly int HandwheelNameError = MakeError(0x00000005, 0); //!< 手轮通道名称错误

        public static readonly int AxisNameError = MakeError(0x00000003, 0); //!< 轴通道名称错误
    }
}
