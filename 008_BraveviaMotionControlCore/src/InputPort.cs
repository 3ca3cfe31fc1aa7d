/*
 * Input port model that reads its bit layout from XML, attaches to device shared memory and pushes
 * its attributes to the device. Build walks InputBitPort, Block and BitPort nodes, setting block
 * addresses and creating one InBitPort per BitPort element. Configure asks the device for pointers
 * to the input-state and filter-result bitsets. UpdateAttribute then sends polarity,
 * accessibility, test settings, filter enables, 32 block addresses and per-bit sample intervals,
 * and the setters in this class other than SetValue call it again after each change. Before
 * Configure, UpdateAttribute does nothing, so values set during Build are only stored and are sent
 * together by Configure.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;
using System.Xml;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 输入端口。
    /// </summary>
    /// <remarks>
    /// 存在一些诸如 inputportstate 的指定不同类型端口端口号的属性，这些属性都是以０为始的一维索引。
    /// 而其余诸如涉及到端口属性或操作的方法，都是以０为始的二维索引。
    /// </remarks>
    public class InputPort : AbstractPort
    {
        #region Fields and Properties

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.InputPort"/> 对象。
        /// </summary>
        public InputPort()
            : this(string.Empty)
        { }

        /// <summary>
        /// 获取指向输入引脚状态的共享内存的指针
        /// </summary>
        protected unsafe Bitset* m_pShareMemory = null;

        /// <summary>
        /// 获取指向输入引脚滤波结果状态的共享内存的指针
        /// </summary>
        protected unsafe Bitset* m_pShareFilterMemery = null;

        /// <summary>
        /// Indexed by the offset from ConvertIndexToOffset; holds the requested intervals, which
        /// UpdateAttribute rounds up to a power of two before sending.
        /// </summary>
        private ushort[] bitInterval = new ushort[256]; // 指定每位端口的位采样间隔。
        /// <summary>
        /// One bit per input bit, set when filtering is enabled; the whole set is sent in each
        /// UpdateAttribute request.
        /// </summary>
        private Bitset bitEnableFilter = new Bitset(); // 端口是否启用滤波。

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.InputPort"/> 对象。
        /// </summary>
        /// <param name="name">标识运动控制系统的组件名称。</param>
        public unsafe InputPort(string name)
        {
            Name = name;
            // Bit port indices are one-based: ReadInputBitPort adds BaseIndex to the configured
            // index.
            this.BaseIndex = 1;
        }
        #endregion

        #region AbstractPort

        /// <summary>
        /// 基于配置文件中的声明来创建指定节点所表示的系统。
        /// </summary>
        /// <param name="addInType">插接模块。</param>
        /// <param name="buildError">建造操作产生的错误信息。</param>
        /// <returns>创建成功则返回 true ，否则为 false。</returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                XmlElement element = addInType.Element;

                // The base configuration is read first and its result is what Build returns when
                // the child parsing below completes without an exception.
                bool result = base.Build(addInType, ref buildError);

                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    // Comment or text child nodes are skipped.
                    XmlElement node = element.ChildNodes[i] as XmlElement;

                    if (node == null)
                        continue;

                    if (node.Name == "InputBitPort" && element.NodeType == XmlNodeType.Element)
                    {
                        ReadInputPort(node);
                    }

                }

                // Resolved only after every BitPort element has been read.
                DefaultBitPort = GetBitPort(DefaultBitPortIndex) as IBitPort;

                return result;
            }
            catch (Exception)
            {
                // Any exception, such as a missing or malformed attribute, makes Build return
                // false without filling buildError.
                return false;
            }
        }

        /// <summary>
        /// 读取表示输入 I/O 模块的信息。
        /// </summary>
        /// <param name="element">与该模块相关的配置节点。</param>
        private void ReadInputPort(XmlElement element)
        {
            for (int j = 0; j < element.ChildNodes.Count; j++)
            {
                XmlNode node = element.ChildNodes[j];

                if (node.Name != "Block")
                    continue;
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                // Index and Address must be present, since a missing attribute throws and Build
                // returns false; Address is parsed as hexadecimal, so "1F" gives 31.
                int index = int.Parse(node.Attributes["Index"].Value);
                uint address = Convert.ToUInt32(node.Attributes["Address"].Value, 16);

                SetPortAddress(index, address);

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlElement subNodes = node.ChildNodes[i] as XmlElement;

                    if (subNodes == null)
                        continue;
                    if (subNodes.Name != "BitPort")
                        continue;
                    if (subNodes.NodeType != XmlNodeType.Element)
                        continue;


                    ReadInputBitPort(subNodes);
                }
            }
        }

        /// <summary>
        /// 读取表示输入端口的信息。
        /// </summary>
        /// <param name="element">与该通用位端口相关的配置节点。</param>
        private void ReadInputBitPort(XmlElement element)
        {
            string keyName = element.GetAttribute("KeyName");
            string name = element.GetAttribute("Name");
            string index = element.GetAttribute("Index");
            string pin = element.GetAttribute("Pin");
            string polarity = element.GetAttribute("Polarity");
            string accessibility = element.GetAttribute("Accessibility");
            string isFilter = element.GetAttribute("IsFilter");
            string sampleInterval = element.GetAttribute("SampleInterval");
            string description = element.GetAttribute("Description");

            string nameValue = name;
            string pinValue = pin;
            // Example: a port named "InputPort" and a BitPort with Name "X1" and no KeyName yield
            // the key "IBP.X1"; any other port name is used as the prefix as it stands.
            string keyTypeName = this.Name == "InputPort" ? "IBP" : this.Name;
            string keyNameValue = keyTypeName + '.' + (string.IsNullOrWhiteSpace(keyName) ? name : keyName);
            int indexValue = int.Parse(index);
            // Polarity, Accessibility and IsFilter default to true when blank or missing;
            // otherwise bool.Parse accepts only true or false, in any case, and throws on anything
            // else.
            bool polarityValue = String.IsNullOrWhiteSpace(polarity) || bool.Parse(polarity);
            bool accessibilityValue = String.IsNullOrWhiteSpace(accessibility) || bool.Parse(accessibility);
            bool isFilterValue = String.IsNullOrWhiteSpace(isFilter) || bool.Parse(isFilter);
            // A blank SampleInterval defaults to 4; a value above the ushort range is truncated
            // when assigned below.
            int sampleIntervalValue = string.IsNullOrWhiteSpace(sampleInterval) ? 4 : int.Parse(sampleInterval);
            string descriptionValue = StringParser.Parse(description);

            // The port is constructed with its final index, so the attribute setters below already
            // address the right bit and the later Index assignment changes nothing. SetBitInterval
            // and SetBitEnableFilter only store their values here, because UpdateAttribute returns
            // while unconfigured.
            InBitPort port = new InBitPort(this, indexValue + BaseIndex);
            {
                port.KeyName = keyNameValue;
                port.Name = nameValue;
                port.Pin = pinValue;
                port.Polarity = polarityValue;
                port.Accessibility = accessibilityValue;
                port.IsFilter = isFilterValue;
                port.SampleInterval = (ushort)sampleIntervalValue;
                port.Description = descriptionValue;
                port.Index = indexValue + BaseIndex;
                port.InnerIndex = indexValue;
            };
            // bitPorts is indexed by the zero-based configured index, while the port itself
            // carries the one-based Index; a duplicate index replaces the earlier port.
            bitPorts[indexValue] = port;
        }
        #endregion        

        /// <summary>
        /// 返回输入位端口的采样间隔。
        /// </summary>
        /// <param name="index">输入位端口的索引。</param>
        /// <returns>输入位端口的采样间隔（单位：毫秒）。</returns>
        public ushort GetBitInterval(int index)
        {
            VerifyIndex(index);
            return bitInterval[ConvertIndexToOffset(index)];
        }

        /// <summary>
        /// 设置输入位端口的采样间隔。
        /// </summary>
        /// <param name="index">输入位端口的索引。</param>
        /// <param name="value">输入位端口的采样间隔（单位：毫秒）。</param>
        public void SetBitInterval(int index, ushort value)
        {
            VerifyIndex(index);

            if (GetBitInterval(index) == value)
            {
                return; // 不重复设置
            }

            bitInterval[ConvertIndexToOffset(index)] = value;
            UpdateAttribute();
        }

        /// <summary>
        /// 返回指定位端口是否启用滤波。
        /// </summary>
        /// <param name="index">输入位端口的索引。</param>
        /// <returns>指定位端口是否启用滤波。</returns>
        public bool GetBitEnableFilter(int index)
        {
            VerifyIndex(index);

            return bitEnableFilter.GetIndexBit(ConvertIndexToOffset(index));
        }

        /// <summary>
        /// 设置指定位端口是否启用滤波。
        /// </summary>
        /// <param name="index">输入位端口的索引。</param>
        /// <param name="value">指定位端口是否启用滤波。</param>
        public void SetBitEnableFilter(int index, bool value)
        {
            VerifyIndex(index);

            if (GetBitEnableFilter(index) == value)
            {
                return; // 不重复设置
            }

            bitEnableFilter.SetIndexBit(ConvertIndexToOffset(index), value);
            UpdateAttribute();
        }

        /// <summary>
        /// 返回输入位端口的滤波结果。
        /// </summary>
        /// <param name="index">输入位端口的索引。</param>
        /// <returns>指示输入位端口的滤波结果，true 表示高电平；false 表示低电平。</returns>
        public unsafe bool GetFilterResult(int index)
        {
            VerifyIndex(index);

            // Reads the filter bitset shared with the device; the pointer is set only by
            // Configure, so Configure must have run first.
            return m_pShareFilterMemery->GetIndexBit(ConvertIndexToOffset(index));
        }

        #region Hardware Test
        /// <summary>
        /// 指定或屏蔽指定节点的端口状态的测试掩码。
        /// </summary>
        /// <param name="index">端口的二维索引。</param>
        /// <param name="value">指示是否屏蔽端口的测试图。</param>
        /// <remarks>测试图结果生效的前提是相应节点端口的该值为 false 。</remarks>
        public override void SetTestMask(int index, bool value)
        {
            VerifyIndex(index);

            if (GetTestMask(index) == value)
            {
                return; // 不重复设置
            }

            int offset = ConvertIndexToOffset(index);
            testMask.SetIndexBit(offset, value);

            // Enabling testing (mask false) seeds the test map with the current input, so the test
            // starts from the live state; masking clears the map bit.
            if (!value)
            {
                testMap.SetIndexBit(offset, GetValue(index));
            }
            else
            {
                testMap.SetIndexBit(offset, false);
            }

            UpdateAttribute();
        }

        /// <summary>
        /// 设置指定节点的端口状态的测试图。
        /// </summary>
        /// <param name="index">端口的二维索引。</param>
        /// <param name="value">设备是否允许输出。值为 false 为设备抑制输出；
        /// 值为 true 为设备允许输出。</param>
        public override void SetTestMap(int index, bool value)
        {
            VerifyIndex(index);

            // 当屏蔽时，则可输出端口总是输出高电平，可输入端口输入值总是为低电平。
            bool innerValue = value;
            if (GetTestMask(index))
            {
                innerValue = false;
            }

            if (GetTestMap(index) == innerValue)
            {
                return; // 不重复设置
            }

            testMap.SetIndexBit(ConvertIndexToOffset(index), innerValue);

            UpdateAttribute();
        }

        /// <summary>
        /// 设置指定位端口状态值。。
        /// </summary>
        /// <param name="index">通用位端口的索引。</param>
        /// <param name="value">指定位端口状态值。</param>
        public override unsafe void SetValue(int index, bool value)
        {
            VerifyIndex(index);
            if (GetValue(index) == value)
            {
                return; // 不重复设置
            }

            // Writes straight into the shared input bitset and does not call UpdateAttribute.
            m_pShareMemory->SetIndexBit(ConvertIndexToOffset(index), value);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// 当为输入引脚时，返回指定引脚的电平状态，true 表示高电平，
        /// false 表示低电平。当为输出引脚时，返回让设备输出的电平状态值，
        /// 当该值为 true 时，让输出设备输出高电平，当该值为 false 时，
        /// 让输出设备输出低电平。
        /// </summary>
        /// <param name="index">端口的一维索引值。</param>
        /// <returns>返回端口的逻辑值。</returns>
        protected override unsafe bool GetShareIndexBit(int index)
        {
            return m_pShareMemory->GetIndexBit(index);
        }
        #endregion

        #region IMCConfigure
        /// <summary>
        /// 完成对对象的配置，这包括与控制卡相应对象的关联，在 Configure 方法调用
        /// 完成之前，诸多对象属性设置及方法调用是无效的。
        /// </summary>
        public override unsafe void Configure()
        {
            FnapConfigureInputPort request = new FnapConfigureInputPort();

            FnapHeader.Initialize(out request.FnapHeader, sizeof(FnapHeader), sizeof(FnapConfigureInputPort), Name, "FnapConfigureInputPort");

            // Both pointers are cleared before the call, so a device that leaves them unset is
            // caught by the check below.
            request.pInputPortAddress = null;
            request.pFilterAddress = null;

            // 调用 DeviceIOControl 方法配置对象以返回配置产生的数据。
            Owner.Owner.Device.DeviceIOControl(&request.FnapHeader);

            if ((IntPtr)request.pInputPortAddress == IntPtr.Zero || (IntPtr)request.pFilterAddress == IntPtr.Zero)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectConfigError, "InputPort"));
            }

            m_pShareMemory = (Bitset*)request.pInputPortAddress;
            m_pShareFilterMemery = (Bitset*)request.pFilterAddress;

            // A by-value copy of the current input bits is kept in oldMap.
            this.oldMap = *m_pShareMemory;
            // IsConfigured must be true before UpdateAttribute, which returns early otherwise;
            // this call sends everything set during Build.
            IsConfigured = !((IntPtr)m_pShareMemory == IntPtr.Zero);

            // 设置对象的属性
            UpdateAttribute();
        }
        #endregion

        /// <summary>
        /// 设置必要属性，在对该组件进行配置之前首先调用该方法。
        /// </summary>
        protected override unsafe void UpdateAttribute()
        {
            if (!IsConfigured)
            {
                return;
            }
            FnapSetInputPort request = new FnapSetInputPort();
            FnapHeader.Initialize(out request.FnapHeader, sizeof(FnapSetInputPort), 0, Name, "FnapSetInputPort");

            request.Polarity = this.portPolarity;
            request.Accessibility = this.accessibility;
            request.TestMap = this.testMap;
            request.TestMask = this.testMask;
            request.BitEnableFilter = this.bitEnableFilter;

            // All 32 block addresses are sent, including those of blocks never configured.
            for (int i = 0; i < 32; i++)
            {
                request.Address[i] = this.portAddress[i];
            }

            for (int i = 0; i < NumOfBitPorts; i++)
            {
                // Example: a requested interval of 5 is sent as 8, 4 stays 4, and 0 and 1 pass
                // unchanged.
                request.BitInterval[i] = GetBitInterval(this.bitInterval[i]);
            }
            Owner.Owner.Device.DeviceIOControl(&request.FnapHeader);
        }

        private ushort GetBitInterval(ushort bitInterval)
        {
            if (bitInterval == 0 || bitInterval == 1)
            {
                return bitInterval;
            }

            // Doubling from 2 gives the smallest power of two not below the value; above 32768 the
            // result 65536 becomes 0 when cast to ushort.
            int product = 2;
            while (product < bitInterval)
            {
                product *= 2;
            }

            return (ushort)product;
        }
    }
}
