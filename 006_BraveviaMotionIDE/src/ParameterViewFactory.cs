/*
 * Builds ParameterView instances over parameter data sources. GetView builds every PMDataSource
 * add-in once into a static cache shared by all factories, picks a source by Name, and keeps the
 * resulting view on this factory instance. GetCategory instead creates a fresh single-category
 * collection in Category mode on every call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;


namespace Bravevia.Motion.IDE
{
    using System.Windows;

    /// <summary>
    /// 参数视图工厂
    /// </summary>
    public class ParameterViewFactory
    {
        /// <summary>
        /// 已组装的数据源缓存
        /// </summary>
        private static List<AbstractParameterCollection> cacheList = new List<AbstractParameterCollection>();

        /// <summary>
        /// 参数编辑视图
        /// </summary>
        private ParameterView view;

        /// <summary>
        /// 事件：获取数据源视图
        /// </summary>
        /// <param name="dataSourceName">数据源名称</param>
        /// <returns>视图</returns>
        public ParameterView GetView(string dataSourceName)
        {
            if (MCRuntime.IsDesignerMode)
            {
                return null;
            }
            // Once a view exists, every later call on this instance returns it, whatever name is
            // passed.
            if (this.view != null)
            {
                return this.view;
            }

            // The cache is filled only while it is empty, so a registry with no data sources is
            // queried again on every call.
            if (cacheList.Count == 0)
            {
                List<IAddInType> types = MCRuntime.Instance.AddIns.GetAddInTypes(@"/NcStudio/Runtime/IDE/PMDataSource", false);
                AbstractParameterCollection abstractPSource;
                foreach (IAddInType type in types)
                {
                    abstractPSource = MCRuntime.Instance.AddIns.BuildAddIn(type) as AbstractParameterCollection;
                    cacheList.Add(abstractPSource);
                }
            }

            // The first cached source with a matching Name wins. With no match the method returns
            // null and leaves the view unset, so a later call can try another name.
            AbstractParameterCollection sourceData = cacheList.Find(d => d.Name == dataSourceName);
            if (sourceData == null)
            {
                return null;
            }

            this.view = new ParameterView(sourceData);
            return this.view;
        }

        public ParameterView GetCategory(string category)
        {
            if (MCRuntime.IsDesignerMode || MCRuntime.Instance.DataManager == null
                || string.IsNullOrWhiteSpace(category))
            {
                return null;
            }

            // Category mode loads only when there is exactly one category, hence the Clear before
            // the Add. Initialize is not called here.
            ParameterPlacementCollection collection = new ParameterPlacementCollection();
            collection.PlacementMode = ParameterPlacementMode.Category;
            collection.Categorys.Clear();
            collection.Categorys.Add(category);
            return new ParameterView(collection);
        }
    }
}
