/*
 * Shared numeric constants: wide double bounds, a small zero tolerance, a millimetre scale of 100,
 * 65536 and 0.001.
 */
namespace ZFollowSystem
{
    public class ZfsConst
    {
        public const double DoubleMaxValue = 1e+17;
        public const double DoubleMinValue = -1e+17;
        public const double DoubleZeroValue = 1e-08;
    }

    public class DeviceConstants
    {
        public const int MmScale = 100;

        //2的16次方
        public const int Constant65536 = 2<<15;

        public const double Constant0P001 = 0.001;
    }
}
