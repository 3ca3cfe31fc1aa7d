/*
 * Saves and loads the whole parameter set as an indented XML file with a Manager root, Category
 * elements, and Parameter elements that may hold a Property and a Verify child. Save walks the
 * category dictionary and writes each node's value as text: string nodes give their raw cached
 * text, buffers become Base64, and other types use ToString. Each value is tagged with its type
 * name so Load can rebuild the right node. Load reads the stream forward, creates category and
 * parameter nodes through ParameterXmlSupport, and attaches each Property or Verify to the
 * parameter read just before it.
 */
using System;

namespace Bravevia.Utility
{
    using Bravevia.Utility.Properties;

    using System.IO;
    using System.Xml;
    using System.Diagnostics;

    /// <summary>
    /// The file name goes to the base class, and FileName is the path that both Save and Load open.
    /// </summary>
    public class ParameterXmlFile : AbstractParameterFile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName"></param>
        public ParameterXmlFile(String fileName)
            : base(fileName)
        {

        }

        /// <summary>
        /// xml 保存  类别节点集合。
        /// </summary>
        /// <param name="pcd"></param>
        public override void Save(ParameterCategoryDictionary pcd)
        {
            XmlWriterSettings xmlTextWriteSetting = new XmlWriterSettings();
            xmlTextWriteSetting.Indent = true;
            
            // XmlWriter.Create on a path creates or overwrites the file, so a save replaces
            // earlier content entirely; the using block closes the file even when writing throws.
            using (XmlWriter xmlTextWrite = XmlWriter.Create(FileName,xmlTextWriteSetting))
            {
                xmlTextWrite.WriteStartDocument();
                xmlTextWrite.WriteStartElement("Manager");

                foreach (var  pc in pcd)
                {
                    xmlTextWrite.WriteStartElement("Category");
                    xmlTextWrite.WriteAttributeString("Name",pc.Key);
                    var pnd = pc.Value.ParameterNodes;

                    foreach (var pn in pnd)
                    {
                        var pargm  = pn.Value;
                        var p      = pargm.ParameterProperty;
                        var pverify= pargm.ParameterVerify;
                          
                        xmlTextWrite.WriteStartElement("Parameter");
                        // Key is the dictionary key, and Load uses it both as the node's Name and
                        // as its key in the category.
                        xmlTextWrite.WriteAttributeString("Key", pn.Key);
                        var optype = SupportType.None;
                        // The Type attribute comes from the value's runtime type: a string node
                        // always records String and a double value records Double. A type missing
                        // from ConvertTypes records None, which ReadParameterNode rejects on load.
                        if (pargm is ParameterStringNode)
                        {
                            var pn1    = (pargm as ParameterStringNode);
                            xmlTextWrite.WriteAttributeString("Value", pn1.ValueCache);
                            optype = ParameterXmlSupport.GetSupportType(pn1.ValueCache.GetType());
                        }
                        else if(pargm is ParameterBufferNode)
                        {
                            //  此参数为数组。以 Base64 格式保存。
                            var pn1 = pargm as ParameterBufferNode;
                            var arr = pn1.Value as byte[];
                            // Base64 keeps binary bytes valid inside an attribute;
                            // ReadParameterNode decodes them back with FromBase64String.
                            xmlTextWrite.WriteAttributeString("Value", Convert.ToBase64String(arr));
                            optype = ParameterXmlSupport.GetSupportType(pn1.Value.GetType());
                        }
                        else
                        {
                            // Plain values are written with ToString, and Load parses them back
                            // with Convert.ChangeType.
                            xmlTextWrite.WriteAttributeString("Value", pargm.Value.ToString());
                            optype = ParameterXmlSupport.GetSupportType(pargm.Value.GetType());
                        }
                        xmlTextWrite.WriteAttributeString("Unit", pargm.Unit.ToString());
                        xmlTextWrite.WriteAttributeString("Type", optype.ToString());

                        // Property and Verify are written as children of Parameter, before its end
                        // tag, which is what lets Load tie them to this parameter.
                        WriteProperty(xmlTextWrite,p);
                        WriteVerify(xmlTextWrite,pverify);
                        xmlTextWrite.WriteEndElement();
                    }
                    xmlTextWrite.WriteEndElement();   
                }
               
                xmlTextWrite.WriteEndElement();         // end xml
                xmlTextWrite.WriteEndDocument();
                xmlTextWrite.Flush();
            }
        }

        /// <summary>
        /// 写入验证属性信息到文档中
        /// </summary>
        /// <param name="xmlTextWrite"></param>
        /// <param name="ipv"></param>
        private static void WriteVerify(XmlWriter xmlTextWrite, IParameterVerify ipv)
        {
            // A null verify writes no element, so on load the parameter's verify is left as the
            // node created it.
            if (ipv != null)
            {
                if (ipv != null)
                {
                    xmlTextWrite.WriteStartElement("Verify");
                    // Only the expression text is stored; ReadParameterVerify rebuilds the verify
                    // object from it through ParameterVerifyFactory.
                    xmlTextWrite.WriteAttributeString("Expression", ipv.Expression);
                    xmlTextWrite.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// 写入属性信息到文档中
        /// </summary>
        /// <param name="xmlTextWrite"></param>
        /// <param name="pp"></param>
        private void WriteProperty(XmlWriter xmlTextWrite, ParameterProperty pp)
        {
            if (pp != null)
            {
                xmlTextWrite.WriteStartElement("Property");
                xmlTextWrite.WriteAttributeString("Id", pp.Id.ToString());
                // The converted Name and Description are cached on the property itself; once a
                // cache is set, it is written as-is and Name or Desc is not read again.
                if(pp.NameCache ==null)
                    pp.NameCache = StringCache.Instance.WriteParseProperty(pp.Name);    // 将字符串转换成解析过的字符串。
                xmlTextWrite.WriteAttributeString("Name", pp.NameCache);
                if(pp.DescCache ==null)
                    pp.DescCache = StringCache.Instance.WriteParseProperty(pp.Desc);    // 将字符串转换成解析过的字符串。
                xmlTextWrite.WriteAttributeString("Description", pp.DescCache);
                xmlTextWrite.WriteAttributeString("EffectTime", pp.EffectTime.ToString());
                xmlTextWrite.WriteAttributeString("Level", pp.Level.ToString());
                // ShowType is stored under the attribute name Operate, which ReadParameterProperty
                // reads back.
                xmlTextWrite.WriteAttributeString("Operate", pp.ShowType.ToString());
                xmlTextWrite.WriteEndElement();
            }
        }


        /// <summary>
        /// xml 加载 类别节点集合。
        /// </summary>
        /// <returns></returns>
        public override ParameterCategoryDictionary Load()
        {
            var pm = new ParameterCategoryDictionary();
            

            XmlReaderSettings xs = new XmlReaderSettings();
            xs.IgnoreWhitespace = true;
            xs.IgnoreComments   = true;
            xs.IgnoreProcessingInstructions = true;

            using (XmlReader odbcReader = XmlReader.Create(FileName,xs))
            {
                IParameterNode pp = null;
                ParameterCategoryNode pcn = null;
                while (odbcReader.Read())
                {
                    // Non-element nodes and the Manager root are skipped here, and element names
                    // not matched below are ignored as well.
                    if (odbcReader.NodeType != XmlNodeType.Element || odbcReader.Name == "Manager")
                    { 

                    }
                    else if (odbcReader.Name == "Category")
                    {
                        //  加载各种节点数据
                        pcn = ParameterXmlSupport.ReadParameterCategoryNode(odbcReader);
                        // This category receives every Parameter that follows until the next
                        // Category, so Parameter elements must come after one.
                        pm.Add(pcn.Name, pcn);
                    }
                    else if (odbcReader.Name == "Parameter")
                    {
                        // Parse errors from ReadParameterNode, such as an unknown Type or a bad
                        // Value, are not caught and end the whole load.
                        pp = ParameterXmlSupport.ReadParameterNode(odbcReader);
                        var o = pp.Value;
                        if (pp is ParameterStringNode)
                        {
                            //  对特殊的参数做特殊的处理。
                            var pp1 = pp as ParameterStringNode;
                            pcn.ParameterNodes.Add(pp1.Name,pp1);
                        }
                        else
                        {
                            pcn.ParameterNodes.Add(pp.Name, pp);
                        }
                    }
                    else if (odbcReader.Name == "Property")
                    {
                        //  对于参数的属性。读取各个属性。存储到参数中。
                        pp.ParameterProperty = ReadParameterProperty(odbcReader);
                    }
                    else if (odbcReader.Name == "Verify")
                    {
                        //  验证类.ParameterVerify
                        pp.ParameterVerify = ParameterXmlSupport.ReadParameterVerify(odbcReader);
                    }
                }
            }
            return pm;
            
        }

        /// <summary>
        /// 读取属性节点信息 
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        internal ParameterProperty ReadParameterProperty(XmlReader xmlReader)
        {
            // Unlike ParameterXmlSupport.ReadParameterProperty, this fills NameCache and DescCache
            // with the stored text and then calls ParseCache on the new property.
            try
            {
                var pp = new ParameterProperty
                {
                    Id           = int.Parse(xmlReader.GetAttribute("Id")),
                    NameCache      = xmlReader.GetAttribute("Name"),
                    DescCache = xmlReader.GetAttribute("Description"),
                    EffectTime   = (ParameterEffectTime)Enum.Parse(typeof(ParameterEffectTime), xmlReader.GetAttribute("EffectTime")),
                    Level        = (ParameterLevel)Enum.Parse(typeof(ParameterLevel), xmlReader.GetAttribute("Level")),
                    ShowType     = (ParameterOperateWay)Enum.Parse(typeof(ParameterOperateWay), xmlReader.GetAttribute("Operate"))
                };
                pp.ParseCache();
                return pp;
            }
            catch(Exception e)
            {
                // A missing or malformed attribute, such as a non-numeric Id or an unknown Level,
                // is reported to the debug output and the method returns null.
                Debug.WriteLine(e.Message);
            }
            return null;
        }

    }
}
