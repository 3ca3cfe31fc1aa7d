/*
 * Manages up to 256 bit ports and 32 byte-port addresses for one port component. Per-bit
 * attributes (accessibility, polarity, test mask, test map) are kept in Bitsets indexed by offset.
 * Callers pass external indexes that start at BaseIndex, and the bit accessors convert them with
 * ConvertIndexToOffset and check the range before touching a Bitset. Build reads BaseIndex and
 * DefaultIndex from the add-in XML, and Initialize initializes each present bit port and forwards
 * its ValueChanged events through BitPortValueChanged. Subclasses read and write the actual bits
 * and push attribute changes through UpdateAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Bravevia.MotionControl.Core.Native;
using Bravevia.MotionControl.Core.Properties;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    [AddInTypeClass(typeof(AbstractBitPortManager))]
    public abstract class AbstractPort : MCAbstractComponent<AbstractBitPortManager>, IBitPortComponent
    {
        public IBitPort DefaultBitPort { get; set; }
        public int DefaultBitPortIndex { get; set; }

        #region Constructor & Initialize & Configure
        protected AbstractPort()
        {
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // Missing attributes come back as empty strings and leave the values at 0; a
                // non-numeric value makes int.Parse throw, and Build then returns false without
                // setting buildError.
                XmlElement element = addInType.Element;
                string baseIndexStr = element.GetAttribute("BaseIndex");
                string defualtIndex = element.GetAttribute("DefaultIndex");


                if (!string.IsNullOrWhiteSpace(baseIndexStr))
                {
                    BaseIndex = int.Parse(baseIndexStr);
                }
                if (!string.IsNullOrWhiteSpace(defualtIndex))
                {
                    DefaultBitPortIndex = int.Parse(defualtIndex);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Initialize()
        {
            // Null slots are skipped; each filled slot is initialized and then subscribed so its
            // changes reach BitPortValueChanged.
            foreach (var item in bitPorts)
            {
                if (item != null)
                {
                    item.Initialize();
                    item.ValueChanged += BitValueChanged;
                }
            }

            base.Initialize();
        }
        #endregion
        #region 成员变量
        /// <summary>
        /// Indexed directly from 0 to 31, unlike bit ports, which are offset by BaseIndex.
        /// </summary>
        protected uint[] portAddress = new uint[NumOfBytePorts];

        #endregion
        public uint GetPortAddress(int index)
        {
            VerifyAddress(index);
            return portAddress[index];
        }

        public void SetPortAddress(int index, uint value)
        {
            // Going through GetPortAddress validates the index before the array is written.
            if (GetPortAddress(index) == value)
            {
                return;
            }

            portAddress[index] = value;
        }

        #region IMCBitPortMCAbstractComponent

        #region BitPort管理类型
        protected IBitPort[] bitPorts = new IBitPort[NumOfBitPorts];
        /// <summary>
        /// Each Bitset is addressed by offset (index minus BaseIndex), never by the external index.
        /// </summary>
        protected Bitset accessibility = new Bitset();
        protected Bitset portPolarity = new Bitset();
        /// <summary>
        /// Four all-ones longs set 256 bits, one per bit port, so every test mask bit starts true.
        /// </summary>
        protected Bitset testMask = new Bitset(new long[] { -1, -1, -1, -1 });
        protected Bitset testMap = new Bitset();
        protected Bitset oldMap = new Bitset();

        /// <summary>
        /// 获取端口状态位，
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetValue(int index)
        {
            VerifyIndex(index);
            // The index is checked first, so an out-of-range index still throws; an unconfigured
            // port then reads as false without calling into the subclass.
            if (!IsConfigured)
            {
                return false;
            }

            return GetShareIndexBit(ConvertIndexToOffset(index));
        }
        /// <summary>
        /// 设置端口状态位
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public abstract void SetValue(int index, bool value);
        protected abstract bool GetShareIndexBit(int index);

        /// <summary>
        /// 获取端口的访问状态，即使否可以向该端口写。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetAccessibility(int index)
        {
            VerifyIndex(index);
            return accessibility.GetIndexBit(ConvertIndexToOffset(index));
        }

        /// <summary>
        /// 设置端口的访问状态，即使否可以向该端口写。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetAccessibility(int index, bool value)
        {
            // The getter validates the index; UpdateAttribute runs only when the bit actually
            // changes.
            if (GetAccessibility(index) == value)
            {
                return;
            }

            accessibility.SetIndexBit(ConvertIndexToOffset(index), value);
            UpdateAttribute();
        }

        /// <summary>
        /// 获取端口极性。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetPortPolarity(int index)
        {
            VerifyIndex(index);
            return portPolarity.GetIndexBit(ConvertIndexToOffset(index));
        }

        /// <summary>
        /// 设置端口的极性。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetPortPolarity(int index, bool value)
        {
            VerifyIndex(index);
            if (GetPortPolarity(index) == value)
            {
                return;
            }

            portPolarity.SetIndexBit(ConvertIndexToOffset(index), value);
            UpdateAttribute();
        }

        public bool GetTestMask(int index)
        {
            VerifyIndex(index);
            return testMask.GetIndexBit(ConvertIndexToOffset(index));
        }

        /// <summary>
        /// 设置端口的测试屏蔽字。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public abstract void SetTestMask(int index, bool value);

        /// <summary>
        /// 获取端口的测试映像。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetTestMap(int index)
        {
            VerifyIndex(index);
            return testMap.GetIndexBit(ConvertIndexToOffset(index));
        }

        /// <summary>
        /// 设置端口的测试映像。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public abstract void SetTestMap(int index, bool value);

        protected abstract void UpdateAttribute();
        #endregion

        #endregion
        #region Auxiliary Method
        /// <summary>
        /// Checks the external index against BaseIndex; with BaseIndex 100, indexes 100 to 355
        /// pass, and 99 or 356 throw.
        /// </summary>
        protected void VerifyIndex(int index)
        {
            int offset = ConvertIndexToOffset(index);
            if (offset < 0 || offset >= NumOfBitPorts)
            {
                throw new ArgumentOutOfRangeException(Resources.Exception_IndexOutOfRange);
            }
        }
        /// <summary>
        /// 将端口索引，转换为偏移值，可以解决索引从n开始时的问题。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal int ConvertIndexToOffset(int index)
        {
            // With BaseIndex 16, index 16 maps to offset 0 and index 20 to offset 4.
            return index - BaseIndex;
        }

        public void VerifyAddress(int index)
        {
            // Byte-port addresses ignore BaseIndex, so the valid range is 0 to 31 whatever
            // BaseIndex is.
            if (index < 0 || index >= NumOfBytePorts)
            {
                throw new ArgumentOutOfRangeException("index out of range");
            }
        }

        #region BitPort管理类型
        /// <summary>
        /// 端口总数。
        /// </summary>
        public const int NumOfBitPorts = 256;     //最大BitPort数。
        public const int NumOfBytePorts = 32;     //最大BytePort个数。
        public int BaseIndex { get; internal set; }      //BitPort基索引编址。
        #endregion

        #region MCIteratorCollection
        public event EventHandler<BitStateChangedEventAgrs> BitPortValueChanged;

        protected void OnBitPortValueChangedNotify(BitStateChangedEventAgrs e)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var handler = BitPortValueChanged;
            if (null != handler)
            {
                handler(this, e);
            }
        }


        #region Iterator
        public IEnumerator<IMCBitPort> GetEnumerator()
        {
            // Yields only filled slots, in offset order.
            foreach (var item in bitPorts)
            {
                if (null != item)
                {
                    yield return item;
                }
            }
        }
        #endregion

        public bool IsValidPort(int index)
        {
            int portFirst = BaseIndex;
            // Same range as VerifyIndex, but it returns false instead of throwing, so
            // GetBitPort(int) can return null.
            return index >= portFirst && (index < portFirst + NumOfBitPorts);
        }

        public IMCBitPort GetBitPort(int index)
        {
            if (!IsValidPort(index))
            {
                return null;
            }

            int offset = ConvertIndexToOffset(index);
            return bitPorts[offset];
        }

        public IMCBitPort GetBitPort(string portName)
        {
            // Linear search over the filled slots; the first port whose KeyName matches exactly
            // wins, and null means no match.
            foreach (var item in this)
            {
                if (item.KeyName == portName)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Re-raises each bit port's change as this component's event, with the component as sender
        /// and the original event args.
        /// </summary>
        protected void BitValueChanged(object sender, BitStateChangedEventAgrs e)
        {
            OnBitPortValueChangedNotify(e);
        }

        #endregion
    }

}
