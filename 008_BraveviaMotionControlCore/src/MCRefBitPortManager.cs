using System;
using System.Collections.Generic;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 引用位口管理类型
    /// </summary>
    public class MCRefBitPortManager : AbstractRefDataManager
    {
        /// <summary>
        /// 位口管理器
        /// </summary>
        private AbstractBitPortManager bitPortManager;

        /// <summary>
        /// 位口管理器
        /// </summary>
        protected virtual AbstractBitPortManager BitPortManager
        {
            get
            {
                if (bitPortManager == null)
                {
                    // The manager is resolved on first use and cached. If it is resolved before
                    // Build sets VirtualDirectory, the default directory sticks.
                    bitPortManager = MCRuntime.Instance.GetComponent<AbstractBitPortManager>(VirtualDirectory);
                }
                return bitPortManager;
            }
        }

        /// <summary>
        /// 位口管理器的虚拟目录
        /// </summary>
        public string VirtualDirectory
        {
            get
            {
                return virtualDirectory;
            }
            set
            {
                virtualDirectory = value;
            }
        }

        /// <summary>
        /// 是否注册到状态数据
        /// </summary>
        public bool IsRegister
        {
            get
            {
                return isRegister;
            }
            set
            {
                isRegister = value;
            }
        }

        /// <summary>
        /// 位口管理器的虚拟目录
        /// </summary>
        private string virtualDirectory = "/Kernel0/BitPortManager0";

        /// <summary>
        /// 是否注册到状态数据
        /// </summary>
        private bool isRegister = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MCRefBitPortManager()
            : base("RefBitPorts/RefBitPort", "BitPort")
        {
        }

        /// <summary>
        /// 构建引用位口映射表
        /// </summary>
        /// <param name="root">配置根节点</param>
        public override void Build(XmlElement root)
        {
            XmlNodeList list = root.SelectNodes("RefBitPorts");
            if (list.Count > 0)
            {
                XmlElement elem = list[0] as XmlElement;
                string dir = elem.GetAttribute("VirtualDirectory");
                if (!string.IsNullOrWhiteSpace(dir))
                {
                    // The directory is read from the first RefBitPorts node, before the base class
                    // maps the entries.
                    VirtualDirectory = dir;
                }
            }

            base.Build(root);
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        /// <param name="name">状态数据分类名字</param>
        public virtual void Initialize(string name)
        {
            Dictionary<string, string> dict = RefDataDictionary;
            // This does nothing when nothing was mapped or when registration is off.
            if (dict == null || !IsRegister)
            {
                return;
            }

            if (dict.Count > 0)
            {
                ParameterCategoryNode pg = MCRuntime.Instance.DataManager.State.Create(name);
                foreach (KeyValuePair<string, string> item in RefDataDictionary)
                {
                    CreateBitProperty(pg, item.Key);
                }
            }
        }

        /// <summary>
        /// 建立位口属性
        /// </summary>
        /// <param name="pcn">参数分类节点</param>
        /// <param name="name">引用位口名字</param>
        protected void CreateBitProperty(ParameterCategoryNode pcn, string name)
        {
            IMCBitPort port = GetBitPort(name);
            if (!IsRegister || port == null)
            {
                return;
            }

            // The getter looks the port up on every read, so the index follows the current
            // mapping. A port that is missing later throws on read.
            pcn.CreateParamterNode<int>(name, ParameterUnit.None, () => { return GetBitPort(name).Index; });
        }

        /// <summary>
        /// 根据引用名字获取位口
        /// </summary>
        /// <param name="name">引用位口名字</param>
        /// <returns>位口接口</returns>
        public IMCBitPort GetBitPort(string name)
        {
            if (this.BitPortManager == null)
            {
                return null;
            }

            // An unmapped name gives null, which the callers take as "no port".
            string portName;
            if (RefDataDictionary == null || !RefDataDictionary.TryGetValue(name, out portName))
            {
                return null;
            }
            return this.BitPortManager.GetBitPort(portName);
        }
    }
}
