using System;
using System.Collections.Generic;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 引用型数据管理类型
    /// </summary>
    public abstract class AbstractRefDataManager
    {
        /// <summary>
        /// 名字到引用数据类型的字典
        /// </summary>
        public Dictionary<string, string> RefDataDictionary { get; protected set; }

        /// <summary>
        /// 单节点名称
        /// </summary>
        private string selectNode = string.Empty;
        /// <summary>
        /// 域属性名
        /// </summary>
        private string refAttrValue = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="selectNode">继承类型中的单节点名称</param>
        /// <param name="refValue">域属性名字</param>
        public AbstractRefDataManager(string selectNode, string refValue)
        {
            this.selectNode = selectNode;
            this.refAttrValue = refValue;
        }

        /// <summary>
        /// 构建引用数据映射表
        /// </summary>
        /// <param name="root">配置根节点</param>
        public virtual void Build(XmlElement root)
        {
            try
            {
                // Without a node path or attribute name nothing is mapped, and RefDataDictionary
                // stays null.
                if (string.IsNullOrWhiteSpace(selectNode) || string.IsNullOrWhiteSpace(refAttrValue))
                {
                    return;
                }

                XmlNodeList list = root.SelectNodes(selectNode);

                if (list.Count == 0)
                {
                    return;
                }

                // The dictionary is created only when nodes exist. Later builds add to it rather
                // than replacing it.
                if (RefDataDictionary == null)
                {
                    RefDataDictionary = new Dictionary<string, string>();
                }

                foreach (object item in list)
                {
                    XmlElement elem = item as XmlElement;

                    // An entry missing either attribute, or a duplicate Name, throws. The catch
                    // passes the exception on to the caller.
                    string name = elem.Attributes["Name"].Value;
                    string value = elem.Attributes[refAttrValue].Value;
                    RefDataDictionary.Add(name, value);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 抛出没有找到引用数据异常
        /// </summary>
        /// <param name="thowExection">是否抛出</param>
        protected void ThrowNotFindRefData(bool thowExection)
        {
            // Callers choose between an exception and a quiet miss.
            if (thowExection)
            {
                throw new NotFindRefDataException();
            }
        }

    }
}
