/*
 * Builds WPF parameter views for the IDE from parameter nodes. ParameterViewFactoryEx chooses a
 * data source name that can depend on the ZFollow0_Version parameter, then creates the view once
 * and caches it. NewItems builds its own cached view of "ZfsParameters" and turns its node list
 * into nested StackPanels: each category label is followed by a panel of ParameterItem rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Bravevia.Utility;
using ZFollowSystem;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using ZFollowSystemUI.ZfsIde.IdeControls;

namespace ZFollowSystemUI.ZfsIde
{
    public class ParameterViewFactoryEx
    {
        /// <summary>
        /// Static, so all ParameterViewFactoryEx instances share one cached view.
        /// </summary>
        private static ParameterView _paraView = null;
        /// <summary>
        /// Only the first call uses SourceName. Once a view is cached, later calls return it
        /// whatever name they pass.
        /// </summary>
        public ParameterView CreateView(string SourceName)
        {
            if (_paraView == null)
            {
                ParameterViewFactory Factory = new ParameterViewFactory();
                _paraView = Factory.GetView(SourceName);
            }

            return _paraView;
        }

        /// <summary>
        /// dataSourceName is either a plain name or a comma-separated map such as "V1=ParamsA,
        /// V2=ParamsB". With version 2, verStr is "V2". The second entry splits into " V2" and "
        /// ParamsB", its key trims and uppercases to "V2", and the view is created from "ParamsB".
        /// If no key matches, the whole string is passed on unchanged.
        /// </summary>
        public ParameterView GetViewEx(string dataSourceName)
        {
            //获取版本
            IParameterNode parameterNode = null;
            try
            {
                // A lookup that throws and one that returns null both fall back to using
                // dataSourceName as it stands.
                parameterNode = MCRuntime.Instance.DataManager.GetParaemterNode("ZFollow0_Version");
            }
            catch
            {
                //获取参数名发生异常，没有这个参数，创建默认界面并返回
                return CreateView(dataSourceName);
            }

            if (parameterNode == null)
            {
                return CreateView(dataSourceName);
            }

            //解析文件名并映射
            string[] sourceNames = dataSourceName.Split(',');
            string verStr = "V" + parameterNode.Value.ToString();
            string newFileName = dataSourceName;
            // Entries without exactly one '=' are skipped. The first matching entry wins.
            foreach (string str in sourceNames)
            {
                string[] sourceStrs = str.Split('=');
                if (sourceStrs.Length == 2)
                {
                    if (sourceStrs[0].Trim().ToUpper() == verStr)
                    {
                        newFileName = sourceStrs[1].Trim();
                        break;
                    }
                }
            }

            //创建 ParameterView
            return CreateView(newFileName);
        }
    }

    public class NewItems
    {
        private static ParameterView _paraView = null;

        /// <summary>
        /// Static and cleared on each GetItems call, so every caller holds the same list instance.
        /// </summary>
        public static List<UIElement> Items = new List<UIElement>();

        public static ParameterView ParaView
        {
            get
            {
                if (_paraView == null)
                {
                    ParameterViewFactory Factory = new ParameterViewFactory();
                    _paraView = Factory.GetView("ZfsParameters");
                }
                return _paraView;
            }
        }

        /// <summary>
        /// Rebuilds on every call. For example, nodes [CatA, p1, p2, CatB, p3] give two items: a
        /// panel holding a CatA label and a panel of p1 and p2, then a panel holding a CatB label
        /// and a panel of p3.
        /// </summary>
        public static List<UIElement> GetItems()
        {
            ParameterView paraView = ParaView;

            ObservableCollection<ParameterNodeViewCollection> itemList = paraView.OCPNVC;

            Items.Clear();

            StackPanel categoryStack = new StackPanel() { Margin = new Thickness(5, 5, 0, 0) };  //最外层的存储category的栈
            StackPanel subCategoryStack = new StackPanel();  //存储某个category下的subCategory的栈

            ParameterNodeViewCollection item = new ParameterNodeViewCollection();

            // A category node flushes the pending sub-panel into the current category panel, then
            // the category panel into Items, before starting a new one with its label. Nodes that
            // come before the first category end up in a panel with no label.
            for (int i = 0; i < itemList.Count; i++)
            {
                item = itemList[i];
                if (item.IsCategory)
                {
                    if (subCategoryStack.Children.Count != 0)
                    {
                        categoryStack.Children.Add(subCategoryStack);
                        subCategoryStack = new StackPanel();
                    }

                    if (categoryStack.Children.Count != 0)
                    {
                        Items.Add(categoryStack);
                        categoryStack = new StackPanel() { Margin = new Thickness(5, 5, 0, 0) };
                    }

                    Label item_Category = new Label();
                    item_Category.Content = item.Name;
                    categoryStack.Children.Add(item_Category);
                }
                else
                {
                    ZfsIde.IdeControls.ParameterItem item_Sub = new ZfsIde.IdeControls.ParameterItem();
                    item_Sub.ParameterPath = item.Name;
                    subCategoryStack.Children.Add(item_Sub);
                }
            }

            // Flushes the last group, which no later category node triggered.
            if (subCategoryStack.Children.Count != 0)
            {
                categoryStack.Children.Add(subCategoryStack);
            }
            if (categoryStack.Children.Count != 0)
            {
                Items.Add(categoryStack);
            }

            return Items;
        }
    }
}
