/*
 * Builds the parameter editor's list of WPF elements from ParameterList items, grouped under their
 * labels and filtered by ShowLevel. The item list loads once. The built elements are cached and
 * rebuilt only after ShowLevel changes, which is tracked by a shared static flag. TestItems builds
 * a fixed demo layout that does not depend on any parameters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Bravevia.Utility;
using ZFollowSystem;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using ZFollowSystemUI.ZfsIde.IdeControls;
using ZFollowSystemUI.Properties;

namespace ZFollowSystemUI.ZfsIde
{
    public class UIItems
    {
        public static List<UIElement> Items = new List<UIElement>();
        /// <summary>
        /// Loaded lazily on the first GetItems call and reloaded only while it is empty.
        /// </summary>
        public static List<ParaItem> paraitems = new List<ParaItem>();

        private static ParameterLevel _showLevel = ParameterLevel.Manager;

        /// <summary>
        /// Starts true so that the first GetItems call builds the elements.
        /// </summary>
        private static bool isLevelChanged = true;
        public static ParameterLevel ShowLevel
        {
            get { return _showLevel; }
            set
            {
                // Setting the same level keeps the cache and avoids rebuilding controls.
                if (value == _showLevel)
                {
                    return;
                }

                _showLevel = value;
                isLevelChanged = true;
            }
        }

        /// <summary>
        /// Returns the same static Items list on every call; a rebuild clears and refills it in
        /// place. For example, with ShowLevel Manager, [Label A, p1 (Manager), p2 (higher level),
        /// Label B, p3] gives a panel with label A and a panel holding only p1, then a panel with
        /// label B and a panel holding p3.
        /// </summary>
        public static List<UIElement> GetItems()
        {
            if (paraitems.Count == 0)
            {
                paraitems = ParameterList.GetPataItems();
            }

            if (!isLevelChanged)
            {
                return Items;
            }

            Items.Clear();
            //第一个栈是先输出的
            StackPanel left = new StackPanel();//标签栈
            left.Margin = new Thickness(5, 5, 0, 0);//外部栈
            StackPanel right = new StackPanel();//标签下的部分
            ParaItem paraItem = new ParaItem();
            for (int i = 0; i < paraitems.Count; i++)
            {
                paraItem = paraitems[i];
                if (paraItem.ItemType == ItemType.Label)
                {
                    if (right.Children.Count != 0)
                    {
                        left.Children.Add(right);
                        right = new StackPanel();
                    }
                    if (left.Children.Count != 0)//从第二次开始添加内部栈和标签
                    {
                        Items.Add(left);
                        left = new StackPanel();
                        left.Margin = new Thickness(5, 5, 0, 0);
                    }
                    Label label = new Label();
                    label.Content = paraItem.HeaderText;
                    left.Children.Add(label);
                }
                else
                {
                    // Only parameters at or below the current ShowLevel get a row. A group whose
                    // parameters are all filtered out still keeps its label.
                    if (ShowLevel >= paraItem.ParaLevel)
                    {
                        ZfsIde.IdeControls.ParameterItem tempBar = new ZfsIde.IdeControls.ParameterItem();
                        tempBar.ParameterPath = paraItem.ParameterPath;
                        right.Children.Add(tempBar);
                    }
                }

            }
            // Needs paraitems to be non-empty, because it reads the last entry. If the last item
            // is a Label, its pending panel was already flushed, so nothing more is added here.
            if (paraitems[paraitems.Count - 1].ItemType == ItemType.Normal) //当最后一个ItemType为Normal时
            {
                left.Children.Add(right);
            }
            if (left.Children.Count != 0)
            {
                Items.Add(left);
            }

            // Cleared only after a full build, so the next call returns the cache until ShowLevel
            // changes.
            isLevelChanged = false;
            return Items;
        }

        /// <summary>
        /// Produces a flat list rather than nested panels: five labels built from indices 0, 5, 10,
        /// 15 and 20. Each label is followed by a WrapPanel of four ParameterItems whose paths are
        /// the next indices, for example "1" to "4".
        /// </summary>
        public static List<UIElement> TestItems()
        {
            List<UIElement> items = new List<UIElement>();
            WrapPanel temp = new WrapPanel();
            for (int i = 0; i < 25; i++)
            {
                // Each multiple of 5 first adds the WrapPanel built so far, then its label, then
                // starts a new panel, so panels come after their labels.
                if (i % 5 == 0)
                {
                    if (temp.Children.Count > 0)
                    {
                        items.Add(temp);
                    }
                    Label label = new Label();
                    label.Content = i + "组参数";
                    items.Add(label);

                    temp = new WrapPanel();
                }
                else
                {
                    ZfsIde.IdeControls.ParameterItem tempBar = new ZfsIde.IdeControls.ParameterItem();
                    tempBar.Margin = new Thickness(5);
                    tempBar.ParameterPath = i.ToString();
                    temp.Children.Add(tempBar);
                }
            }
            if (temp.Children.Count > 0)
            {
                items.Add(temp);
            }
            return items;
        }
    }
}
