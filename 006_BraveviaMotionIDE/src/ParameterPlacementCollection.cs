/*
 * Turns the parameter categories named in add-in XML into grid rows, using one of four layouts
 * chosen by the PlacementMode attribute. Build reads PlacementMode and the Categorys/Category
 * texts, then lets the base Build read the edit maps. Initialize later dispatches to one loader,
 * which fetches categories from the runtime parameter manager and appends
 * ParameterNodeViewCollection rows to this collection. Each loader does nothing in designer mode,
 * when there is no data manager or no category list, or when rows already exist, so calling
 * Initialize again after loading adds no duplicates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Xml;
using System.Collections.Specialized;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数布局排序类型
    /// </summary>
    public enum ParameterPlacementMode
    {
        /// <summary>
        /// 垂直向下
        /// </summary>
        Vertical = 0,

        /// <summary>
        /// 水平向右
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// 单组列表
        /// </summary>
        Single = 2,

        /// <summary>
        /// 仅显示指定类别
        /// </summary>
        Category = 4
    }

    /// <summary>
    /// 参数数据绑定布局基类
    /// </summary>
    public class ParameterPlacementCollection : AbstractParameterCollection
    {
        #region 字段

        /// <summary>
        /// Stays null until Categorys is read. The loaders test this field, so a collection that
        /// was never given categories loads nothing.
        /// </summary>
        private StringCollection categorys;
        public StringCollection _idCollection;
        #endregion

        #region 属性
        /// <summary>
        /// 属性：布局类型
        /// </summary>
        public ParameterPlacementMode PlacementMode { get; set; }

        /// <summary>
        /// 属性：参数类别列表
        /// </summary>
        public StringCollection Categorys
        {
            get
            {
                if (this.categorys == null)
                {
                    this.categorys = new StringCollection();
                }
                return this.categorys;
            }
        }

        /// <summary>
        /// 属性：参数ID列表
        /// </summary>
        public StringCollection IDCollection
        {
            get
            {
                if (this._idCollection == null)
                {
                    // Created on first read, like Categorys.
                    this._idCollection = new StringCollection();
                }
                return this._idCollection;
            }
        }


        /// <summary>
        /// 属性：ID集合起始ID
        /// </summary>
        public string CollectionStartID 
        {
            // Decimal text. When it is set, vertical-layout row names are prefixed with a running
            // index that starts at this number.
            get ;
            set ;
        }

        #endregion

        #region 方法
        /// <summary>
        /// 实现IAddIn接口：初始化
        /// </summary>
        public override void Initialize()
        {
            // Each value is tested in turn, so a value outside these four, such as 3, which
            // Enum.Parse accepts from "3", loads nothing.
            if (this.PlacementMode == ParameterPlacementMode.Vertical)
            {
                this.LoadVerticalData();
            }
            else if (this.PlacementMode == ParameterPlacementMode.Horizontal)
            {
                this.LoadHorizontalData();
            }
            else if (this.PlacementMode == ParameterPlacementMode.Single)
            {
                this.LoadSingleData();
            }
            else if (this.PlacementMode == ParameterPlacementMode.Category)
            {
                this.LoadCategoryData();
            }
        }

        /// <summary>
        /// 虚方法：执行组装
        /// </summary>
        /// <param name="addInType">插接件数据</param>
        /// <param name="buildError">组装过程发生的异常</param>
        /// <returns>组装成功则返回 true</returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                string placementAttr = addInType.Element.GetAttribute("PlacementMode");
                // A missing attribute means Vertical. Otherwise the text must match a member name
                // (case-sensitive) or a number. An unknown name throws and is caught below.
                this.PlacementMode = string.IsNullOrWhiteSpace(placementAttr) ? ParameterPlacementMode.Vertical : (ParameterPlacementMode)Enum.Parse(typeof(ParameterPlacementMode), placementAttr);
                XmlNodeList maps = addInType.Element.SelectNodes(@"Categorys/Category");
                int length = maps.Count;
                XmlElement element;
                for (int i = 0; i < length; i++)
                {
                    element = maps[i] as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    // The raw InnerText is stored, including any ",display name" suffix that
                    // Single mode splits off later.
                    this.Categorys.Add(element.InnerText);
                }

                // The base Build reads Name and the edit maps. Categories added above stay even if
                // the base Build then returns false.
                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                // Here the message replaces the caller's error text, while the base Build appends
                // to it.
                buildError = ex.Message;
                return false;
            }
        }
        
       #endregion

        #region 辅助方法
     
        /// <summary>
        /// 装载数据：垂直向下
        /// </summary>
        protected void LoadVerticalData()
        {
            if (MCRuntime.IsDesignerMode || this.categorys == null || MCRuntime.Instance.DataManager == null
                || this.Count > 0)
            {
                return;
            }
            ParameterManager parameters = MCRuntime.Instance.DataManager.Parameter;

            int length = this.categorys.Count;
            List<KeyValuePair<string, IParameterNode>[]> list = new List<KeyValuePair<string, IParameterNode>[]>();
            int j;
            ParameterCategoryNode category;
            for (j = 0; j < length; j++)
            {
                // Categories unknown to the parameter manager are skipped, so list keeps the
                // configured order minus the missing ones.
                category = parameters.GetCategory(this.categorys[j]);
                if (category == null)
                {
                    continue;
                }
                // ToArray takes a snapshot of the (key, node) pairs in the collection's
                // enumeration order, which later decides which parameters share a row.
                list.Add(category.ParameterNodes.ToArray());
            }

            if (list.Count == 0)
            {
                return;
            }

            // Vertical layout transposes the categories: row i holds parameter i of every
            // category, and the first category sets the row count and row names. A category with
            // fewer parameters than the first gets an empty cell in the rows it lacks.
            KeyValuePair<string, IParameterNode>[] params1 = list[0];
            int paramCount = params1.Length;
            for (int i = 0; i < paramCount; i++)
            {
                ParameterNodeViewCollection groupData = new ParameterNodeViewCollection();

                // When a first-category parameter has no ParameterProperty, the whole row is
                // skipped, including the same-position parameters of the other categories. Because
                // i still advances, the [n] numbering shows a gap.
                if (params1[i].Value.ParameterProperty == null)
                {
                    continue;
                }

                string startName = string.Empty;
                if (this.CollectionStartID != null && this.CollectionStartID !="")
                { 
                   // CollectionStartID "10" with i = 2 gives the prefix "[12]  " before the
                   // property name. Non-numeric text makes Int32.Parse throw, and this method does
                   // not catch it.
                   int index = Int32.Parse(this.CollectionStartID) + i;
                   startName = "["+ index + "]  ";
                }


                groupData.Name = startName + params1[i].Value.ParameterProperty.Name;
                // length is reused here for the number of found categories. It can be smaller than
                // the configured count it held earlier.
                length = list.Count;
                for (j = 0; j < length; j++)
                {
                    // If the first category has 3 parameters and the second has 2, row 2 gets its
                    // second cell from a ParameterNodeView built with a null node.
                    IParameterNode node = i < list[j].Length ? list[j][i].Value : null;
                    ParameterNodeView view = new ParameterNodeView(node);
                    groupData.Items.Add(view);
                }
                this.Add(groupData);
            }
        }

        /// <summary>
        /// 装载数据：水平向右
        /// </summary>
        protected void LoadHorizontalData()
        {
            if (MCRuntime.IsDesignerMode || this.categorys == null || MCRuntime.Instance.DataManager == null
                || this.Count > 0)
            {
                return;
            }
            ParameterManager parameters = MCRuntime.Instance.DataManager.Parameter;
            int length = this.categorys.Count;
            int i;
            ParameterCategoryNode categoryNode;
            for (i = 0; i < length; i++)
            {
                // As in the vertical layout, a category that cannot be found is skipped.
                categoryNode = parameters.GetCategory(this.categorys[i]);
                if (categoryNode == null)
                {
                    continue;
                }
                ParameterNodeViewCollection groupData = new ParameterNodeViewCollection();
                groupData.Name = categoryNode.Name;
                // Each found category becomes one row named after the category node, not the
                // configured text. Its cells are all of its parameters in the order of the node
                // collection.
                IParameterNode[] nodes = categoryNode.ParameterNodes.Values.ToArray();
                ObservableCollection<ParameterNodeView> items = groupData.Items;
                for (int j = 0; j < nodes.Length; j++)
                {
                    ParameterNodeView view = new ParameterNodeView(nodes[j]);
                    items.Add(view);
                }
                this.Add(groupData);
            }
        }

        /// <summary>
        /// 装载数据：单组列表
        /// </summary>
        protected void LoadSingleData()
        {
            if (MCRuntime.IsDesignerMode || MCRuntime.Instance.DataManager == null || this.categorys == null || this.categorys.Count == 0
                || this.Count > 0)
            {
                return;
            }
            ParameterManager parameters = MCRuntime.Instance.DataManager.Parameter;
            ParameterCategoryNode categoryNode;
            ParameterNodeViewCollection col;
            foreach (string str in this.categorys)
            {
                // "Axis,Axis settings" looks up the category "Axis" and shows "Axis settings" as
                // the header. Text without a comma is used for both, and pieces after a second
                // comma are ignored.
                string[] strs = str.Split(new char[] { ','});
                categoryNode = parameters.GetCategory(strs[0]);
                if (categoryNode == null)
                {
                    continue;
                }
                col = new ParameterNodeViewCollection();
                // The header level starts at Develop and drops to the lowest level among its
                // parameters, so its visibility follows the most visible child.
                col.Level = ParameterLevel.Develop;
                col.Name = strs.Length > 1 ? strs[1]:strs[0];
                col.IsCategory = true;
                // The header row's only item is the ParameterNodeView.Empty placeholder, and
                // IsCategory marks it as a header.
                col.Items.Add(ParameterNodeView.Empty);
                // The header is added before its parameters, so it sits directly above one row per
                // parameter.
                this.Add(col);
                ParameterNodeViewCollection node;
                ParameterNodeView view;
                foreach (KeyValuePair<string, IParameterNode> keyValue in categoryNode.ParameterNodes)
                {
                    // Each parameter row is named after the category node's own Name, not after
                    // the display text used for the header.
                    node = new ParameterNodeViewCollection() { Name = categoryNode.Name };
                    view =new ParameterNodeView(keyValue.Value);
                    if (view.Level < col.Level)
                    {
                        col.Level = view.Level;
                    }
                    node.Items.Add(view);
                    this.Add(node);


                }
            }
        }

        /// <summary>
        /// 装载数据：仅显示指定类别
        /// </summary>
        protected void LoadCategoryData()
        {
            if (MCRuntime.IsDesignerMode || MCRuntime.Instance.DataManager == null || this.categorys == null || this.categorys.Count != 1
                || this.Count > 0)
            {
                return;
            }
            ParameterManager parameters = MCRuntime.Instance.DataManager.Parameter;
            // The count check above guarantees exactly one category; a category that cannot be
            // found leaves the list empty.
            ParameterCategoryNode categoryNode = parameters.GetCategory(this.categorys[0]);
            if (categoryNode == null)
            {
                return;
            }
            ParameterNodeViewCollection col;
            foreach (KeyValuePair<string, IParameterNode> keyValue in categoryNode.ParameterNodes)
            {
                // Each parameter gets its own single-item row, and every row carries the
                // category's name.
                col = new ParameterNodeViewCollection() { Name = categoryNode.Name };
                col.Items.Add(new ParameterNodeView(keyValue.Value));
                this.Add(col);
            }
        }

        #endregion

    }
}
