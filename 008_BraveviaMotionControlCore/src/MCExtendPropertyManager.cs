/*
 * Reads extension entries from the ExtendProperties children of an XML element into one shared
 * list, and later registers each entry as a parameter node in the runtime data manager. Build
 * reads State, Dynamic and Property nodes in that order. State and Dynamic nodes become plain
 * key/value objects whose value is converted to the type named in their Type attribute. Property
 * nodes also carry name, description, unit, level and verification text. Initialize then creates
 * one category per kind under the given name and adds a node per entry, so Build must run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 扩展属性管理类
    /// </summary>
    public class MCExtendPropertyManager
    {
        /// <summary>
        /// 获取扩展参数
        /// </summary>
        public List<MCExtendObject> ExtendProperties { get; private set; }

        /// <summary>
        /// 构建工程参数
        /// </summary>
        /// <param name="root">节点参数</param>
        public void Build(XmlElement root)
        {
            //状态参数
            ReadState(root);

            //动态参数
            ReadDynamic(root);

            //只读参数
            ReadProperty(root);
        }

        /// <summary>
        /// Each Dynamic node is read on its own; if the Type name cannot be resolved or the Value
        /// cannot be converted, the empty catch drops that node and the loop goes on with the next
        /// one.
        /// </summary>
        private void ReadDynamic(XmlElement root)
        {
            XmlNodeList nodes = root.SelectNodes("ExtendProperties/Dynamic");

            // Returning here leaves ExtendProperties as it was, so it stays null unless another
            // reader creates it.
            if (nodes.Count == 0)
            {
                return;
            }

            // The list is created lazily and shared by all three readers, so entries accumulate
            // across them; calling Build again appends every entry a second time.
            if (ExtendProperties == null)
            {
                ExtendProperties = new List<MCExtendObject>();
            }

            foreach (var item in nodes)
            {
                try
                {
                    XmlElement xmlElement = (XmlElement)item;
                    MCExtendObject extendProperty = ReadDynamicNode(xmlElement);
                    // The tag set here is what Initialize later uses to pick the Dynamic category.
                    extendProperty.MCExtendObjectType = MCExtendObjectType.Dynamic;
                    ExtendProperties.Add(extendProperty);
                }
                catch (Exception)
                { }
            }
        }

        private void ReadState(XmlElement root)
        {
            XmlNodeList nodes = root.SelectNodes("ExtendProperties/State");

            if (nodes.Count == 0)
            {
                return;
            }

            if (ExtendProperties == null)
            {
                ExtendProperties = new List<MCExtendObject>();
            }

            foreach (var item in nodes)
            {
                try
                {
                    XmlElement xmlElement = (XmlElement)item;
                    // State nodes use the same key/type/value reader as Dynamic nodes; only the
                    // tag differs.
                    MCExtendObject extendProperty = ReadDynamicNode(xmlElement);
                    extendProperty.MCExtendObjectType = MCExtendObjectType.State;
                    ExtendProperties.Add(extendProperty);
                }
                catch (Exception)
                { }
            }
        }

        private void ReadProperty(XmlElement root)
        {
            XmlNodeList nodes = root.SelectNodes("ExtendProperties/Property");

            if (nodes.Count == 0)
            {
                return;
            }

            if (ExtendProperties == null)
            {
                ExtendProperties = new List<MCExtendObject>();
            }

            foreach (var item in nodes)
            {
                try
                {
                    XmlElement xmlElement = (XmlElement)item;
                    // Property nodes go through ReadParameterNode, which returns the richer
                    // MCExtendProperty holding the display and verification attributes.
                    MCExtendProperty extendProperty = ReadParameterNode(xmlElement);
                    extendProperty.MCExtendObjectType = MCExtendObjectType.Property;
                    ExtendProperties.Add(extendProperty);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name">名称</param>
        public virtual void Initialize(string name)
        {
            // With no entries read, or if Build was never called, there is nothing to register.
            if (ExtendProperties == null)
            {
                return;
            }

            if (ExtendProperties.Count > 0)
            {
                // Each category is created lazily, at most once per call and only for kinds that
                // have entries. For example, entries [State, State, Property] create the State
                // category once and the Parameter category once, and no Dynamic category.
                ParameterCategoryNode eProperties = null;
                ParameterCategoryNode eDynamic = null;
                ParameterCategoryNode eState = null;
                ParameterCategoryNode currentNode = null;

                foreach (var item in ExtendProperties)
                {
                    switch (item.MCExtendObjectType)
                    {
                        case MCExtendObjectType.Property:
                            if (eProperties == null)
                            {
                                eProperties = MCRuntime.Instance.DataManager.Parameter.Create(name);
                            }
                            currentNode = eProperties;
                            break;
                        case MCExtendObjectType.Dynamic:
                            if (eDynamic == null)
                            {
                                eDynamic = MCRuntime.Instance.DataManager.Dynamic.Create(name);
                            }
                            currentNode = eDynamic;
                            break;
                        case MCExtendObjectType.State:
                            if (eState == null)
                            {
                                eState = MCRuntime.Instance.DataManager.State.Create(name);
                            }
                            currentNode = eState;
                            break;
                    }

                    // Entries are registered in list order: all State entries, then Dynamic, then
                    // Property, as Build appended them.
                    AddExtendPropertyToParameterManager(currentNode, item);

                }
            }
        }

        /// <summary>
        /// The Type attribute must be a name Type.GetType can resolve, such as "System.Double".
        /// Value "1.5" with that type gives a boxed double 1.5, whose runtime type later picks the
        /// node kind. An unknown type name makes this throw, and the callers catch it.
        /// </summary>
        internal static MCExtendObject ReadDynamicNode(XmlElement xmlElement)
        {
            string key = xmlElement.GetAttribute("Key");
            string valueType = xmlElement.GetAttribute("Type");
            string value = xmlElement.GetAttribute("Value");
            return new MCExtendObject
            {
                Key = key,
                Value = Convert.ChangeType(value, Type.GetType(valueType))
            };
        }

        /// <summary>
        /// Name and Description pass through StringParser.Parse before being handed, together with
        /// the raw remaining attributes, to MCExtendProperty.Parse.
        /// </summary>
        internal static MCExtendProperty ReadParameterNode(XmlElement xmlElement)
        {
            string name = xmlElement.GetAttribute("Name");
            StringParser.Parse(name);
            string description = xmlElement.GetAttribute("Description");
            StringParser.Parse(description);
            return MCExtendProperty.Parse(xmlElement.GetAttribute("Key"), xmlElement.GetAttribute("Type"), xmlElement.GetAttribute("Value"), StringParser.Parse(xmlElement.GetAttribute("Name")), StringParser.Parse(xmlElement.GetAttribute("Description")), xmlElement.GetAttribute("Unit"), xmlElement.GetAttribute("EffectTime"), xmlElement.GetAttribute("Level"), xmlElement.GetAttribute("OperateWay"), xmlElement.GetAttribute("VerifyExpression"));
        }

        /// <summary>
        /// Dispatches on the runtime type of Value. Supported types are double, int, bool, long,
        /// string, uint, short, ushort, byte, sbyte and ulong; an entry of any other type, such as
        /// float or decimal, gets no node.
        /// </summary>
        private static void AddExtendPropertyToParameterManager(ParameterCategoryNode pcn, MCExtendObject extendObject)
        {
            Type valueType = extendObject.Value.GetType();

            if (valueType == typeof(double))
            {
                CreateProperty<double>(pcn, extendObject);
            }
            else if (valueType == typeof(int))
            {
                CreateProperty<int>(pcn, extendObject);
            }
            else if (valueType == typeof(bool))
            {
                CreateProperty<bool>(pcn, extendObject);
            }
            else if (valueType == typeof(long))
            {
                CreateProperty<long>(pcn, extendObject);
            }
            else if (valueType == typeof(string))
            {
                // Strings take the reference-type path because CreateProperty requires a value
                // type.
                CreateRefProperty<string>(pcn, extendObject);
            }
            else if (valueType == typeof(uint))
            {
                CreateProperty<uint>(pcn, extendObject);
            }
            else if (valueType == typeof(short))
            {
                CreateProperty<short>(pcn, extendObject);
            }
            else if (valueType == typeof(ushort))
            {
                CreateProperty<ushort>(pcn, extendObject);
            }
            else if (valueType == typeof(byte))
            {
                CreateProperty<byte>(pcn, extendObject);
            }
            else if (valueType == typeof(sbyte))
            {
                CreateProperty<sbyte>(pcn, extendObject);
            }
            else if (valueType == typeof(ulong))
            {
                CreateProperty<ulong>(pcn, extendObject);
            }
        }

        /// <summary>
        /// The branch is chosen by the type tag. Property-tagged entries come from ReadProperty, so
        /// they are MCExtendProperty and also get a metadata factory; other entries get only key,
        /// getter and setter.
        /// </summary>
        private static void CreateRefProperty<U>(ParameterCategoryNode pcn, MCExtendObject extendProperty) where U : class, ICloneable
        {
            if (extendProperty.MCExtendObjectType == MCExtendObjectType.Property)
            {
                MCExtendProperty ep = extendProperty as MCExtendProperty;
                // The closures capture the entry itself, so reads and writes through the node go
                // straight to the entry's Value.
                var ppn = pcn.CreateRefParamterNode(
                                ep.Key,
                                () => { return (string)(ep.Value); },
                    (d) => { ep.Value = d; },
                                () => { return new ParameterProperty { Name = ep.Name, Desc = ep.Desc, EffectTime = ep.EffectTime, Level = ep.Level, ShowType = ep.OperateWay }; }
                                );
            }
            else
            {
                MCExtendObject eo = (MCExtendObject)extendProperty;
                var ppn = pcn.CreateRefParamterNode<string>(
                                eo.Key,
                                () => { return (string)eo.Value; },
                    (d) => { eo.Value = d; }
                                );
            }
        }

        /// <summary>
        /// Unlike CreateRefProperty, this chooses the branch by the object's runtime type, not by
        /// its tag.
        /// </summary>
        private static void CreateProperty<U>(ParameterCategoryNode pcn, MCExtendObject extendProperty) where U : struct
        {
            ParameterNode<U> ppn;
            if (extendProperty is MCExtendProperty)
            {
                MCExtendProperty ep = extendProperty as MCExtendProperty;
                // The getter unboxes Value as U. This works because
                // AddExtendPropertyToParameterManager chose U from Value's runtime type, and the
                // setter can only store a U.
                ppn = pcn.CreateParamterNode<U>(
                                    ep.Key,
                                    ep.Unit,
                                    () => { return (U)(ep.Value); },
                        (d) => { ep.Value = d; },
                        () => { return new ParameterProperty { Name = ep.Name, Desc = ep.Desc, EffectTime = ep.EffectTime, Level = ep.Level, ShowType = ep.OperateWay }; }
                                    );
                // A validator is attached only when VerifyExpression has non-blank text.
                if (!string.IsNullOrWhiteSpace(ep.VerifyExpression))
                {
                    ppn.ParameterVerify = ParameterVerifyFactory.Create(ep.VerifyExpression);
                }
            }
            else
            {
                MCExtendObject eo = extendProperty;
                // Plain State and Dynamic entries are registered with no unit or metadata.
                pcn.CreateParamterNode<U>(
                                eo.Key,
                                () => { return (U)eo.Value; },
                    (d) => { eo.Value = d; }
                                );
            }
        }
    }
}
