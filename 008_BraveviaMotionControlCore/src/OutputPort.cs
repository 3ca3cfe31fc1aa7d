/*
 * Configures a bank of digital outputs from XML and connects it to the device's shared memory.
 * Build reads the blocks and bit ports and the reset mode. Configure asks the device for the
 * shared-memory address, pushes attributes with UpdateAttribute and applies the reset values
 * through UnInitialize. Writes go through SetValue, which stores the requested value in oldMap and
 * combines it with the test mask and test map before touching shared memory. SetTestMask and
 * SetTestMap re-apply the stored oldMap value whenever test state changes.
 */
using System;
using Bravevia.MotionControl.Core.Properties;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public unsafe class OutputPort : AbstractPort
    {
        public OutputPort()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Point into device-shared memory set up in Configure; the mask bitset sits directly after
        /// the port bitset, and both stay null before Configure.
        /// </summary>
        protected unsafe Bitset* m_pShareMemory = null;
        protected unsafe Bitset* m_pShareMemoryMask = null;

        /// <summary>
        /// Decides the values UnInitialize writes; an unknown ResetMode name in the configuration
        /// makes Build fail.
        /// </summary>
        private ResetMode resetMode = ResetMode.ResetToFalse;

        public OutputPort(string name)
        {
            this.Name = name;
            // Public bit port indexes are the configured Index plus 10001, while InnerIndex keeps
            // the raw value.
            this.BaseIndex = 10001;
        }

        #region 属性及方法实现

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                //调用基类的方法完成名称配置
                bool result = base.Build(addInType, ref buildError);

                XmlElement element = addInType.Element;

                //开始查找关心的子元素
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    // Non-element children such as comments are skipped instead of failing the
                    // cast.
                    XmlElement tempElement = element.ChildNodes[i] as XmlElement;
                    // Only OutputBitPort elements are read; other children are skipped.
                    if (tempElement != null && tempElement.Name == "OutputBitPort")
                    {
                        if ((element.NodeType == XmlNodeType.Element))
                        {
                            ReadOutputPort(tempElement);
                        }
                    }
                }

                //设置DefaultPort
                DefaultBitPort = GetBitPort(DefaultBitPortIndex) as IBitPort;

                //重置OP模式
                string rm = element.GetAttribute("ResetMode");
                if (!string.IsNullOrWhiteSpace(rm))
                {
                    resetMode = (ResetMode)Enum.Parse(typeof(ResetMode), rm);
                }

                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReadOutputPort(XmlElement element)
        {
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                XmlNode tempNode = element.ChildNodes[i];
                if (tempNode.Name != "Block")
                {
                    continue;
                }
                if ((tempNode.NodeType == XmlNodeType.Element))
                {
                    //读取Block节点的Index和Address特性
                    int index = int.Parse(tempNode.Attributes["Index"].Value);
                    // Address is parsed as hexadecimal; a missing Index or Address attribute
                    // throws, and Build then returns false.
                    uint address = Convert.ToUInt32(tempNode.Attributes["Address"].Value, 16);

                    //将接口块地址设置到对应的端口里
                    SetPortAddress(index, address);

                    for (int j = 0; j < tempNode.ChildNodes.Count; j++)
                    {
                        XmlElement tempElement = tempNode.ChildNodes[j] as XmlElement;
                        if (tempElement == null || tempElement.Name != "BitPort")
                        {
                            continue;
                        }
                        if ((tempNode.NodeType == XmlNodeType.Element))
                        {
                            // Only BitPort element children of a Block become ports.
                            ReadOutputBitPort((XmlElement)tempNode.ChildNodes[j]);
                        }
                    }
                }
            }
        }
        private void ReadOutputBitPort(XmlElement element)
        {
            //获取KeyName 为空时，设为Name ,
            string keyName = element.GetAttribute("KeyName");

            string index = element.GetAttribute("Index");
            string portName = element.GetAttribute("Name");
            string pinName = element.GetAttribute("Pin");
            string polarity = element.GetAttribute("Polarity");
            string accessibility = element.GetAttribute("Accessibility");
            string description = element.GetAttribute("Description");

            string pin = pinName;
            string name = portName;
            int innerIndex = int.Parse(index);
            // For example, a port named OutputPort with an empty KeyName and Name "Lamp" gets the
            // key "OBP.Lamp"; a port with another name uses that name as the prefix.
            string prefixPort = Name == "OutputPort" ? "OBP" : Name;
            string key = prefixPort + "." + (string.IsNullOrWhiteSpace(keyName) ? portName : keyName);
            // Polarity and Accessibility default to true when the attribute is missing or blank;
            // any other text must parse as a bool.
            bool posVal = string.IsNullOrWhiteSpace(polarity) ? true : bool.Parse(polarity);
            bool accessibilityVal = string.IsNullOrWhiteSpace(accessibility) ? true : bool.Parse(accessibility);

            string desc = StringParser.Parse(description);

            OutBitPort temp = new OutBitPort(this, innerIndex + this.BaseIndex);
            
            //设置平台配置文件中对应的属性
            temp.KeyName = key;
            temp.Name = name;
            temp.Pin = pin;
            temp.Polarity = posVal;
            temp.Accessibility=accessibilityVal;
            temp.Description = desc;

            //修改IO的起始编号
            temp.Index = innerIndex + this.BaseIndex;
            temp.InnerIndex = innerIndex;
            // The slot is chosen by InnerIndex, so a duplicate index replaces the earlier port.
            this.bitPorts[innerIndex] = temp;
        }

        public override void SetTestMask(int index, bool value)
        {
            VerifyIndex(index);

            if (GetTestMask(index) == value)
            {
                return;
            }

            // The port index is converted to a bit offset for each bitmap update.
            int offset = this.ConvertIndexToOffset(index);

            this.testMask.SetIndexBit(offset, value);
            if (value == false)
            {
                // Leaving test mode copies the current output into the test map.
                this.testMap.SetIndexBit(offset, this.GetValue(index));
            }
            else//value == true 设置为测试
            {
                // Entering test mode clears the test map and re-applies the value stored in
                // oldMap.
                this.testMap.SetIndexBit(offset, false);
                this.SetValue(index, this.oldMap.GetIndexBit(offset));
            }
        }

        public override void SetTestMap(int index, bool value)
        {
            VerifyIndex(index);

            bool data = value;

            // While the test mask is set, the test map bit is forced to false.
            if (this.GetTestMask(index))
            {
                data = false;
            }

            if (this.GetTestMap(index) == data)
            {
                return;
            }

            int offset = this.ConvertIndexToOffset(index);
            this.testMap.SetIndexBit(offset, data);

            if (!this.GetTestMask(index))
            {
                // The stored value is re-applied so the new test map bit reaches shared memory.
                this.SetValue(index, this.oldMap.GetIndexBit(offset));
            }
        }

        protected override bool GetShareIndexBit(int index)
        {
            //获取共享内存相应对象
            bool portValue = m_pShareMemory->GetIndexBit(index);
            bool maskValue = m_pShareMemoryMask->GetIndexBit(index);

            // A bit reads as set when either the port bit or its mask bit is set.
            return portValue || maskValue;
        }

        public override void SetValue(int index, bool value)
        {
            this.VerifyIndex(index);
            int offset = ConvertIndexToOffset(index);
            this.oldMap.SetIndexBit(offset, value);
            // For example, a request of true with mask false and map false writes false; with map
            // true the bit is written true whatever was requested.
            value = value && GetTestMask(index);
            value = value || GetTestMap(index);
            //配置端口值
            if (GetValue(index) == value)
            {
                return;
            }
            // Shared memory is written only when the combined value differs from GetValue, so
            // repeated writes of the same value do nothing.
            m_pShareMemory->SetIndexBit(offset, value);
        }

        public override void Configure()
        {
            FnapConfigureOutPort fnapConfigureOutPort = new FnapConfigureOutPort();
            FnapHeader.Initialize(out fnapConfigureOutPort.FnapHeader, sizeof(FnapConfigureOutPort), sizeof(FnapConfigureOutPort), this.Name, "FnapConfigureOutputPort");

            fnapConfigureOutPort.pOutputPortAddress = null;

            // The device fills pOutputPortAddress; if it is still null afterwards, configuration
            // fails with an exception.
            this.Owner.Owner.Device.DeviceIOControl((FnapHeader*)&fnapConfigureOutPort);

            if (fnapConfigureOutPort.pOutputPortAddress == null)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectConfigError, "OutputPort"));
            }

            this.m_pShareMemory = fnapConfigureOutPort.pOutputPortAddress;
            // The mask is cleared and oldMap is taken from the current shared memory contents
            // before the reset values are applied.
            this.m_pShareMemoryMask = m_pShareMemory + 1;
            this.m_pShareMemoryMask->Reset();
            this.oldMap = *this.m_pShareMemory;

            this.IsConfigured = this.m_pShareMemory != null;
            UpdateAttribute();
            // UnInitialize drives every output to its reset value as the final configuration step.
            this.UnInitialize();
        }

        protected override void UpdateAttribute()
        {
            if (!this.IsConfigured)
            {
                return;
            }

            // Sends polarity, accessibility and all 32 block addresses to the device; nothing is
            // sent before Configure.
            FnapSetOutputPort fnapSetOutputPort = new FnapSetOutputPort();
            FnapHeader.Initialize(out fnapSetOutputPort.FnapHeader, sizeof(FnapSetOutputPort), 0, this.Name, "FnapSetOutputPort");

            fnapSetOutputPort.Polarity = this.portPolarity;
            fnapSetOutputPort.Accessibility = this.accessibility;

            for (int i = 0; i < 32; i++)
            {
                fnapSetOutputPort.Address[i] = this.portAddress[i];
            }

            this.Owner.Owner.Device.DeviceIOControl(&fnapSetOutputPort.FnapHeader);
        }

        /// <summary>
        /// 输出端口的反初始化，将端口值设置为默认值。
        /// </summary>
        public override void UnInitialize()
        {
            // Clears every mask bit first, then for each bit port ends test mode and sets its
            // value by resetMode; NotReset leaves both the test state and the value unchanged.
            this.m_pShareMemoryMask->Reset();

            IBitPortPreparationSet tempBitPort;

            foreach (IBitPort item in this.bitPorts)
            {
                if (item == null || !(item is IBitPortPreparationSet))
                {
                    continue;
                }

                tempBitPort = (IBitPortPreparationSet)item;

                if (resetMode == ResetMode.ResetToFalse)
                {
                    item.IsTested = false;
                    tempBitPort.ActualValue = false;
                }

                if (resetMode == ResetMode.ResetAgainstPolarity)
                {
                    item.IsTested = false;
                    // The value is set to the opposite of each port's Polarity.
                    tempBitPort.ActualValue = !item.Polarity;
                }
            }
        }

        #endregion //属性及方法实现
        enum ResetMode
        {
            NotReset = 0,
            ResetToFalse = 1,
            ResetAgainstPolarity = 2
        }
    }
}
