/*
 * Builds a table of parameter views from XML. Each Table/Row element becomes a
 * ParameterNodeViewCollection: either a category row padded with empty cells, or a data row whose
 * child elements name parameters looked up in the runtime data manager. The same parser runs from
 * the add-in Build and from XAML content through ParameterTableXmlSerializer.ReadXml. Parsing is
 * skipped in designer mode, and any exception while parsing clears the whole collection rather
 * than leaving a partial table.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    [ContentProperty("XmlSerializer")]
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    public class ParameterTableCollection : AbstractParameterCollection
    {
        private IXmlSerializable xmlSerializer;

        /// <summary>
        /// Created on first access and bound to this collection, so ReadXml adds rows directly to
        /// it.
        /// </summary>
        public IXmlSerializable XmlSerializer
        {
            get
            {
                if (xmlSerializer == null)
                {
                    xmlSerializer = new ParameterTableXmlSerializer(this);
                }
                return xmlSerializer;
            }
        }


        public override void Initialize()
        {
        }
        /// <summary>
        /// Loads the whole reader into an XmlDocument and parses its root element. An unreadable
        /// document clears the collection.
        /// </summary>
        internal void ResolveXml(XmlReader reader)
        {
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                ResolveXmlDoc(doc.DocumentElement);
            }
            catch (Exception)
            {
                this.Clear();
                return;
            }
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // Rows are added before the base Build runs. Parse failures are handled inside
                // ResolveXmlDoc, so buildError is set only by exceptions raised here or in the
                // base call.
                ResolveXmlDoc(addInType.Element as XmlElement);
                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                buildError = ex.Message;
                return false;
            }
        }

        internal void ResolveXmlDoc(XmlElement xmlElement)
        {
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }
            try
            {
                // Rows are processed in document order, so each category row becomes the target
                // for the data rows that follow it.
                XmlNodeList table = xmlElement.SelectNodes("Table/Row");
                int rowCount = table.Count;
                ParameterNodeViewCollection categoryCollection = null;
                // Every category row gets this many empty cells, so it spans the widest data row.
                int itemsCount = GetItemsCount(table);
                for (int i = 0; i < rowCount; i++)
                {
                    XmlElement category = table[i] as XmlElement;
                    string header = StringParser.Parse(category.GetAttribute("Header"));
                    string isCategory = category.GetAttribute("IsCategory");
                    string categoryLevel = category.GetAttribute("CategoryLevel");
                    // A missing attribute means "not a category" and level 0. A malformed value
                    // throws, which clears the table.
                    bool isCategorys = !string.IsNullOrWhiteSpace(isCategory) && bool.Parse(isCategory);
                    int categoryLevels = string.IsNullOrWhiteSpace(categoryLevel) ? 0 : int.Parse(categoryLevel);

                    ParameterNodeViewCollection collection = new ParameterNodeViewCollection()
                    {
                        Name = header,
                        IsCategory = isCategorys,
                    };
                    if (isCategorys)
                    {
                        collection.CategoryLevel = categoryLevels;
                        // Remembered so that later data rows can lower its Level.
                        categoryCollection = collection;
                        for (int c = 0; c < itemsCount; c++)
                        {
                            collection.Items.Add(ParameterNodeView.Empty);
                        }
                        this.Add(collection);

                        continue;
                    }

                    XmlNodeList childNodes = category.ChildNodes;
                    int childrenCount = childNodes.Count;
                    // Each child is expected to be an element; any other node type leaves node
                    // null, and the resulting exception clears the table.
                    for (int j = 0; j < childrenCount; j++)
                    {
                        XmlElement node = childNodes[j] as XmlElement;

                        string columHeader = StringParser.Parse(node.GetAttribute("Header"));
                        string indent = node.GetAttribute("Indent");
                        string num = node.GetAttribute("Num");

                        int level = string.IsNullOrWhiteSpace(indent) ? 0 : int.Parse(indent);

                        // The element's text is the binding name used to find the parameter node.
                        string bindingName = node.InnerText;

                        var pm = MCRuntime.Instance.DataManager.GetParaemterNode(bindingName);
                        ParameterNodeView viewModel = new ParameterNodeView(pm, level);

                        // The most recent category's Level drops to the smallest indent among the
                        // data rows after it, whenever that indent is below its current Level.
                        if (categoryCollection != null && viewModel.Level < categoryCollection.Level)
                        {
                            categoryCollection.Level = viewModel.Level;
                        }
                        viewModel.Num = string.IsNullOrEmpty(num) ? string.Empty : num;
                        viewModel.IndentName = columHeader;
                        collection.Items.Add(viewModel);
                    }
                    this.Add(collection);
                }
            }
            catch (Exception)
            {
                this.Clear();
                return;
            }
        }

        /// <summary>
        /// Returns the largest child count among the rows, and at least 1. For example, rows with
        /// 3, 5 and 2 children give 5. If the list holds a non-element node, the cast throws and
        /// the largest count found so far is returned.
        /// </summary>
        private int GetItemsCount(XmlNodeList nodeList)
        {
            int rowCount = 1;
            try
            {
                foreach (XmlElement item in nodeList)
                {
                    if (item.ChildNodes.Count > rowCount)
                    {
                        rowCount = item.ChildNodes.Count;
                    }
                }
            }
            catch (Exception)
            {
            }

            return rowCount;
        }
    }


    /// <summary>
    /// Bridges IXmlSerializable to the host collection. Reading parses into the host; writing emits
    /// nothing, and no schema is supplied.
    /// </summary>
    public class ParameterTableXmlSerializer : IXmlSerializable
    {
        private ParameterTableCollection host;

        internal ParameterTableXmlSerializer(ParameterTableCollection ptc)
        {
            host = ptc;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (host != null)
            {
                host.ResolveXml(reader);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
        }
    }
}
