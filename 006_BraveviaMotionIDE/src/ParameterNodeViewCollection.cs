/*
 * Represents one row or group of the parameter grid: a bindable node with an ID, a display name,
 * category flags, a visibility level and an observable list of parameter views. The loaders in
 * ParameterPlacementCollection create these nodes, set Name and sometimes IsCategory and Level,
 * and add ParameterNodeView items. The grid binds to Items and to the properties whose setters
 * raise change notices through ModelBase. ToolName reads the value of the last item as text.
 */
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数视图节集合类
    /// </summary>
    public class ParameterNodeViewCollection : ModelBase
    {
        #region 字段

        private string _id;
        /// <summary>
        /// 参数集合节的名称
        /// </summary>
        private string name;

        /// <summary>
        /// 当前节界面只读
        /// </summary>
        private bool isHide;

        /// <summary>
        /// 当前节的节为类别节
        /// </summary>
        private bool isCategory;

        /// <summary>
        /// 当前类别层次
        /// </summary>
        private int categoryLevel;

        /// <summary>
        /// 视图层次类型
        /// </summary>
        private ParameterLevel level = ParameterLevel.Develop;

        /// <summary>
        /// 参数集合节对应的类型
        /// </summary>
        private ObservableCollection<ParameterNodeView> items;
        #endregion

        #region 属性
        /// <summary>
        /// 属性：参数集合节的ID
        /// </summary>
        public string ID
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.OnPropertyChanged(@"Name");
            }
        }

        /// <summary>
        /// 属性：参数集合节的名称
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged(@"Name");
            }
        }

        /// <summary>
        /// 工具名称，如果没有取到此属性，则返回 string.Empty
        /// </summary>
        public string ToolName
        {
            get
            {
                string value = string.Empty;
                // This reads the field, not the Items property, so it does not create the list. If
                // the last item's Value is 5, the result is "5"; an empty list or a null last
                // Value gives string.Empty.
                if (this.items.Count >0 && this.items[this.items.Count - 1].Value != null)
                {
                    value = this.items[this.items.Count - 1].Value.ToString();
                }

                return value;
            }
        }
        
        /// <summary>
        /// 属性：当前节界面只读
        /// </summary>
        public bool IsHide
        {
            get
            {
                return this.isHide;
            }
            set
            {
                // No change notice is raised, so a bound view keeps the value it read when it
                // bound.
                this.isHide = value;
            }
        }

        /// <summary>
        /// 属性：当前节为类别节
        /// </summary>
        public bool IsCategory
        {
            get
            {
                return this.isCategory;
            }
            set
            {
                this.isCategory = value;
                this.OnPropertyChanged(@"IsCategory");
            }
        }

        /// <summary>
        /// 属性：当前类别层次
        /// </summary>
        public int CategoryLevel 
        {
            get
            {
                return this.categoryLevel;
            }
            set
            {
                // Set without a change notice, like IsHide.
                this.categoryLevel = value;
            }
        }


        /// <summary>
        /// 属性：节视图数据层次
        /// </summary>
        public ParameterLevel Level
        {
            get
            {
                return this.level;
            }
            set
            {
                // Assigning the current value returns early, so no redundant notice is sent. The
                // level starts at Develop.
                if (this.level == value)
                {
                    return;
                }
                this.level = value;
                this.OnPropertyChanged(@"Level");
            }
        }

        /// <summary>
        /// 属性：所有的视图节
        /// </summary>
        public ObservableCollection<ParameterNodeView> Items
        {
            get
            {
                // Created on first read; the loaders add to it through this property.
                if (this.items == null)
                {
                    this.items = new ObservableCollection<ParameterNodeView>();
                }
                return this.items;
            }
        }
        #endregion
    }
}
