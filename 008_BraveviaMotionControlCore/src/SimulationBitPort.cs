/*
 * Provides up to 256 simulated bit ports, described in the add-in XML, to a bit port manager.
 * Build reads a base index and each BitPorts/SimuPort entry into a fixed slot array indexed by the
 * entry's Index. Initialize publishes the Index and Value of every filled slot in the state data.
 * The lookup methods translate between external indices, which start at BaseIndex, and slot
 * positions.
 */
using System;
using Bravevia.Utility;
using System.Collections.Generic;
using System.Xml;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 位口仿真
    /// </summary>
    public class SimulationBitPort:MCAbstractComponent<AbstractBitPortManager> ,IBitPortComponent
    {
        /// <summary>
        /// 提供的位口个数
        /// </summary>
        public const int NumOfBitPorts = 256;

        /// <summary>
        /// 构建仿真位口添加入口类
        /// </summary>
        public SimulationBitPort()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 虚拟位口列表
        /// </summary>
        private MCSimuBitPort[] simuPorts = new MCSimuBitPort[NumOfBitPorts];
        /// <summary>
        /// 构建仿真位口添加入口类
        /// </summary>
        /// <param name="name">位口名字</param>
        public SimulationBitPort(string name)
        {
            Name = name;
            BaseIndex = 20000;
        }

        /// <summary>
        /// 构建位口仿真器
        /// </summary>
        /// <param name="addInType">添加的类型</param>
        /// <param name="buildError">构建错误的信息</param>
        /// <returns>是否构建成功</returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                bool ret = base.Build(addInType, ref buildError);

                XmlElement elem = addInType.Element;
                string strBaseIndex = elem.GetAttribute("BaseIndex");
                if (!string.IsNullOrWhiteSpace(strBaseIndex))
                {
                    // int.Parse throws on a non-numeric value, and the catch turns that into a
                    // false result.
                    BaseIndex = int.Parse(strBaseIndex);
                }

                XmlNodeList list = elem.SelectNodes("BitPorts/SimuPort");
                for (int i = 0; i < list.Count; i++)
                {
                    XmlElement e = (XmlElement)list[i];
                    string strName = e.GetAttribute("Name");
                    string strIndex = e.GetAttribute("Index");

                    int Index = int.Parse(strIndex);
                    MCSimuBitPort port = new MCSimuBitPort();

                    // Example with component name "SimulationPort", BaseIndex 20000 and an entry
                    // with Name "In1" and Index "5": the port gets KeyName "SBP.In1", Index 20005
                    // and InnerIndex 5, and is stored in slot 5.
                    string componentName = (Name == "SimulationPort") ? "SBP" : Name;
                    port.KeyName = componentName + "." + strName;
                    port.Name = strName;
                    port.Index = Index + this.BaseIndex;
                    port.InnerIndex = Index;

                    // Index must lie in 0..255, or the array access throws and Build returns
                    // false; a repeated Index replaces the earlier entry in that slot.
                    simuPorts[Index] = port;
                }


                return ret;
            }
            catch (Exception)
            {
                // Failures return false without filling buildError, and slots stored before the
                // failure stay in place.
                return false;
            }
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        public override void Initialize()
        {
            foreach (MCSimuBitPort item in simuPorts)
            {
                // Each iteration gets its own port variable for the closures below.
                MCSimuBitPort port = item;

                if (port != null)
                {
                    ParameterCategoryNode pg = MCRuntime.Instance.DataManager.State.Create(port.KeyName);

                    // Writing the Index node changes only the port's reported Index;
                    // GetBitPort(int) still finds the port by its slot position relative to
                    // BaseIndex.
                    pg.CreateParamterNode<int>("Index",()=> { return port.Index; },(int value)=> { port.Index = value; });

                    pg.CreateParamterNode<bool>("Value", () => { return port.Value; }, (bool value) => { port.Value = value; });
                }
            }
            base.Initialize();
        }
        /// <summary>
        /// 位口的基本索引
        /// </summary>
        public int BaseIndex { get; protected set; }

        /// <summary>
        /// 将管理器中的位口索引转换为对应Axd设备中的个数
        /// </summary>
        /// <param name="index">管理器中的索引</param>
        /// <returns>Axd设备中的索引</returns>
        protected int ConvertIndex(int index)
        {
            return index - BaseIndex;
        }

        /// <summary>
        /// 是否有有效位口
        /// </summary>
        /// <param name="index">位口索引</param>
        /// <returns>是否有效</returns>
        public bool IsValidPort(int index)
        {
            // With BaseIndex 20000 the valid range is 20000 to 20255 inclusive.
            return index >= BaseIndex && index < BaseIndex + NumOfBitPorts;
        }
       
        /// <summary>
        /// 执行配置相关的代码
        /// </summary>
        public override void Configure()
        {
            this.IsConfigured = true;
        }
        #region IList<IMCBitPort> 成员
        /// <summary>
        /// 获取枚举器
        /// </summary>
        /// <returns>枚举的集合</returns>
        public IEnumerator<IMCBitPort> GetEnumerator()
        {
            // Empty slots are skipped, so ports come out in ascending slot order.
            foreach (MCSimuBitPort item in this.simuPorts)
            {
                if (item != null)
                {
                    yield return item;
                }
            }

            yield break;
        }
        /// <summary>
        /// 根据端口名字获取位口
        /// </summary>
        /// <param name="portName">位口名字</param>
        /// <returns>位口接口</returns>
        public IMCBitPort GetBitPort(string portName)
        {
            foreach (IMCBitPort bitPort in this)
            {
                // Matches on KeyName, which includes the component prefix, not on the bare Name;
                // the first match in slot order wins.
                if (bitPort.KeyName == portName)
                {
                    return bitPort;
                }
            }

            return null;
        }


        /// <summary>
        /// 根据索引值获取位口类
        /// </summary>
        /// <param name="index">位口索引</param>
        /// <returns>位口类</returns>
        public IMCBitPort GetBitPort(int index)
        {
            if (!IsValidPort(index))
            {
                return null;
            }

            int ai = ConvertIndex(index);
            // A valid index whose slot was never configured returns null.
            return simuPorts[ai];
        }

       

        #endregion
    }
}
