/*
 * Builds, once per process, the list of parameter rows shown in the IDE from the XML definition of
 * the Z follow parameter add-in. Each Row of the first Table becomes either a section header or a
 * parameter entry whose level is read from the runtime data manager. The filled list is cached in
 * a static field and returned on later calls.
 */
using System;
using System.Collections.Generic;
using Bravevia.MotionControl.Core;
using System.Xml;
using Bravevia.Utility;

namespace ZFollowSystemUI.ZfsIde
{
    /// <summary>
    /// One display row: headers use HeaderText, while normal items use ParameterPath and ParaLevel.
    /// </summary>
    public class ParaItem
    {
        public ItemType ItemType { get; set; }

        public string HeaderText { get; set; }

        public string ParameterPath { get; set; }

        public ParameterLevel ParaLevel { get; set; }
    }

    public class ParameterList
    {
        private static List<ParaItem> paraItems = new List<ParaItem>();

        public static List<ParaItem> GetPataItems()
        {
            // Designer mode returns null rather than an empty list, so callers must handle null.
            if (MCRuntime.IsDesignerMode) return null;
            // The cache test uses Count, so if the XML yields no rows the whole lookup is repeated
            // on every call.
            if (paraItems.Count != 0) return paraItems;
            var pmdataSource = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/IDE/PMDataSource", false);
            var ZFollowPMData = pmdataSource.Find(d => d.AddInPath.Contains("ZFollowSystem.Parameter.AddIn"));
            var table = ZFollowPMData.Element.SelectNodes("Table");
            var para = table[0].SelectNodes("Row");
            foreach (XmlNode node in para)
            {
                // A row with no inner text is treated as a header, and its caption comes from its
                // first attribute.
                if (node.InnerText == "")
                {
                    var item = new ParaItem();
                    item.ItemType = ItemType.Header;
                    item.HeaderText = node.Attributes[0].Value;
                    paraItems.Add(item);
                }
                else
                {
                    var paraItem = new ParaItem();
                    paraItem.ItemType = ItemType.Normal;
                    paraItem.ParameterPath = node.InnerText;
                    var paraNode = MCRuntime.Instance.DataManager.GetParaemterNode(paraItem.ParameterPath);
                    paraItem.ParaLevel = paraNode.ParameterProperty.Level;
                    paraItems.Add(paraItem);
                }
            }
            return paraItems;
        }
    }
}
