/*
 * Provides a single shared entry point for named bit ports. It resolves the kernel's bit port
 * manager on first use, looks ports up by name and sets their values, optionally marking them as
 * tested. Lookups return null, and the name-based setters return false, when the manager or the
 * port cannot be found.
 */
using System;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Override.ZfsBitPort
{
    /// <summary>
    /// IO管理器
    /// </summary>
    public class BitPortMgr
    {
        /// <summary>
        /// IO管理器
        /// </summary>
        private AbstractBitPortManager _bitPortManager;

        private static readonly BitPortMgr SingletonInstance = new BitPortMgr();

        public static BitPortMgr Instance
        {
            get { return SingletonInstance; }
        }

        private BitPortMgr()
        {

        }

        protected AbstractBitPortManager BitPortManager
        {
            get
            {
                // If the manager is not found, the field stays null and the lookup is repeated on
                // each later access.
                if (_bitPortManager == null)
                {
                    _bitPortManager = MCRuntime.Instance.GetComponent<AbstractBitPortManager>(
                        "/Kernel0/BitPortManager0");
                }
                return _bitPortManager;
            }
        }

        public IMCBitPort GetIBitPort(string bitPortName)
        {
            if (BitPortManager == null)
            {
                return null;
            }
            var bitPort = BitPortManager.GetBitPort(bitPortName);
            return bitPort;
        }

        /// <summary>
        /// Behaves the same as GetIBitPort.
        /// </summary>
        public IMCBitPort GetImCBitPort(string bitPortName)
        {
            if (BitPortManager == null)
            {
                return null;
            }
            var bitPort = BitPortManager.GetBitPort(bitPortName);
            return bitPort;
        }

        /// <summary>
        /// 设置端口测试信号值
        /// </summary>
        /// <param name="bitPortName"></param>
        /// <param name="value"></param>
        public bool SetBitPortTestValue(String bitPortName, bool value)
        {
            var bitPort = GetIBitPort(bitPortName);
            if (bitPort == null)
                return false;
            // For ports that support testing, IsTested and TestValue are both set to the given
            // value, so false also clears the test mark; the port value is written for every port
            // that is found.
            if (bitPort is IBitPortTest)
            {
                (bitPort as IBitPortTest).IsTested = value;
                (bitPort as IBitPortTest).TestValue = value;
            }
            bitPort.Value = value;
            return true;
        }

        /// <summary>
        /// 设置输出端口值
        /// </summary>
        /// <param name="bitPortName"></param>
        /// <param name="value"></param>
        public bool SetOutBitPortValue(String bitPortName, bool value)
        {
            var bitPort = GetIBitPort(bitPortName);
            if (bitPort == null)
                return false;
            // Writes the value only; any test state on the port is left unchanged.
            bitPort.Value = value;
            return true;
        }

        /// <summary>
        /// 设置端口测试信号值
        /// </summary>
        /// <param name="bitPort"></param>
        /// <param name="value"></param>
        public void SetBitPortTestValue(IMCBitPort bitPort, bool value)
        {
            // Ports without test support are left untouched, and unlike the name-based overload
            // this never writes Value.
            if (!(bitPort is IBitPortTest))
            {
                return;
            }
            (bitPort as IBitPortTest).IsTested = value;
            (bitPort as IBitPortTest).TestValue = value;
        }

        /// <summary>
        /// 设置输出端口信号值
        /// </summary>
        /// <param name="bitPort"></param>
        /// <param name="value"></param>
        public void SetOutBitPortValue(IMCBitPort bitPort, bool value)
        {
            // No lookup or null check here; the caller passes a resolved port.
            bitPort.Value = value;

        }
    }
}
