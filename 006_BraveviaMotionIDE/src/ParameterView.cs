/*
 * Wraps a parameter collection as a list view for a data grid and tracks the selected row and
 * cell. The constructor initializes the collection; if that throws, it shows a message and clears
 * the collection. The default filter shows a row only if its level, or its first item's level, is
 * at most Level, and changing Level refreshes the view. Grid event handlers map the grid column
 * index to an item index through the collection's ConvertEdit, then update Current and
 * CurrentCell. Editing opens a dialog instead of editing in place.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Windows;
using System.Windows.Data;

using System.Windows.Controls.Primitives;
using System.Windows.Annotations;
using System.Windows.Markup;
using System.Windows.Controls;

using System.ComponentModel;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数视图类
    /// </summary>
    public class ParameterView : ListCollectionView
    {
        /// <summary>
        /// The underlying collection; VertifyEdit and ConvertEdit are called on it to validate and
        /// map grid columns.
        /// </summary>
        private AbstractParameterCollection ocpnvc; //内部的参数集合集

        /// <summary>
        /// Starts at the enum's default value; rows whose level is above it are hidden.
        /// </summary>
        private ParameterLevel level;//参数访问级别
        private ParameterNodeViewCollection current;

        private ParameterNodeView currentCell;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parameterCollection">参数集合</param>
        [SuppressMessage("Microsoft.Design", "CA1062:在外部可见方法中验证参数“parameterCollection”", Justification = "不需要")]
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获一般异常类型", Justification = "不需要")] 
        public ParameterView(AbstractParameterCollection parameterCollection)
            : base(parameterCollection)
        {
            // The base constructor has already received the collection before this check runs.
            if (parameterCollection !=null )
            {
                try
                {
                    // Any failure is shown in a message box and Clear is called on the collection,
                    // so the exception does not leave the constructor.
                    parameterCollection.Initialize();
                }
                catch (Exception ex)
                { MCMessageBox.Show(Properties.Resources.MC_ParameterViewError + ex.Message); parameterCollection.Clear(); }
            }
            this.ocpnvc = parameterCollection;

         }

        /// <summary>
        /// 数据过滤器
        /// </summary>
        public override Predicate<object> Filter
        {
            get
            {
                // The level filter is installed the first time Filter is read; setting Filter to
                // null brings it back on the next read.
                if( base.Filter==null )
                    {
                        base.Filter = this.OnParameterLevelFilter;
                    }
                    return base.Filter;
                }
            set
            {
                base.Filter = value;

            }
        }

        /// <summary>
            /// 内部的参数集合集
            /// </summary>
            public AbstractParameterCollection OCPNVC
            {
                get { return ocpnvc; }

            }
          
    
             ///<summary>
             ///可见参数的级别
             ///<para>低级别的参数只有高级别的权限才能访问</para>

             ///</summary>
            public ParameterLevel Level
            {
                get {
                  

                return level; }
                set {
                    // Skips Refresh when the level is unchanged, so the view is not filtered again
                    // for nothing.
                    if (level == value)
                    {
                        return;
                    }
                    level = value;
                    this.Refresh();
                   
                }
            }

            /// <summary>
            /// 参数等级过滤
            /// </summary>
            /// <param name="parameterNodeViewCollection">当前对象</param>
            /// <returns>只有符合条件时才返回为可见状态</returns>
            protected bool OnParameterLevelFilter(object parameterNodeViewCollection)
            {
                // Every item in the view must be a ParameterNodeViewCollection or this cast
                // throws.
                ParameterNodeViewCollection p = (ParameterNodeViewCollection)parameterNodeViewCollection;
                // Empty rows are always shown.
                if (p.Items.Count == 0)
                {
                    return true;
                }
                  // Category rows use their own level and other rows use their first item's level;
                  // for example, a non-category row whose first item's level is at or below Level
                  // stays visible.
                  if (p.IsCategory)
                {
                    return (p.Level <= this.level);
                }
                return (p.Items[0].Level <= this.level);
                }



         #region 编辑、查找、集合切换

        /// <summary>
        /// 编辑单元格关联的事件
        /// </summary>
        /// <param name="sender">触发事件的网格</param>
        /// <param name="e">事件参数</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获一般异常类型", Justification = "不需要")]
          public void EditCell(object sender, DataGridBeginningEditEventArgs e)
          {
                // Checked first, so on a busy machine an event is logged and editing is blocked
                // before anything else runs.
                if (!MCRuntime.Instance.Machine.CanModifyParameter)
              {
                  Log.ShowEvent("p.parameter.update", LogLevel.Information, Properties.Resources.Log_SystemBusy);
                  e.Cancel = true;
                  return;
              }

              try
              {
                  // In-place editing is always cancelled; changes go only through the modal dialog
                  // below.
                  e.Cancel = true;
                  // VertifyEdit decides whether the grid column is editable; ConvertEdit then maps
                  // its display index to an index into the row's items.
                  if (this.ocpnvc == null ||  !this.ocpnvc.VertifyEdit(e.Column.DisplayIndex) )
                  {
                      return;
                  }

                  var pncvc = e.Row.Item as ParameterNodeViewCollection;

                  //获取实际的索引
                  var colindex = this.ocpnvc.ConvertEdit(e.Column.DisplayIndex);

                  if (this.Current == null)
                  {
                      return;
                  }
                  // If the mapped index is at or past the item count of Current, that row has no
                  // parameter in this column and nothing happens.
                  if (colindex >= this.Current.Items.Count)
                  {
                      //当前行没有对应的列
                      return;
                  }

                  // The item's value-change notification is raised only when the dialog returns
                  // true, so bound cells update only then.
                  if (MCMessageBox.ShowModifyParameterBox(pncvc.Items[colindex]))
                  {
                      pncvc.Items[colindex].OnValuePropertyChanged();
                  }
              }
              catch (Exception ex)
              {
                  // Any exception, including one from a row that is not a
                  // ParameterNodeViewCollection, ends in a message box instead of reaching the
                  // grid.
                  MCMessageBox.Show(Properties.Resources.MC_EditParameterError + ex.Message);
              }
          }


        /// <summary>
        /// 单元格被选择
        /// </summary>
        /// <param name="sender">触发事件的网格</param>
        /// <param name="e">事件参数</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获一般异常类型", Justification = "不需要")]
        public void SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                // With no added cell, no collection or a column that is not editable, both Current
                // and CurrentCell are cleared.
                if (e.AddedCells == null
                          || e.AddedCells.Count == 0
                          || this.ocpnvc == null
                          || !this.ocpnvc.VertifyEdit(e.AddedCells[0].Column.DisplayIndex))
                {
                    this.Current = null;
                    this.CurrentCell = null;
                    return;
                }

                var selectedCell = e.AddedCells[0];
                // Current is set before the bounds test, so a short row still becomes Current
                // while CurrentCell keeps its previous value.
                this.Current = selectedCell.Item as ParameterNodeViewCollection;
                var index = this.ocpnvc.ConvertEdit(selectedCell.Column.DisplayIndex);
                if (index < this.Current.Items.Count)
                {
                    this.CurrentCell = this.Current.Items[this.ocpnvc.ConvertEdit(selectedCell.Column.DisplayIndex)];
                }
                  }
            catch (Exception ex)
            {
                MCMessageBox.Show(Properties.Resources.MC_SelectParameterUnitError + ex.Message);
            }
        }

        /// <summary>
        /// 项目被选择事件函数
        /// </summary>
        /// <param name="sender">选择器</param>
        /// <param name="e">选择事件参数</param>
        [SuppressMessage("Microsoft.Design", "CA1031:不捕获一般异常类型", Justification = "不需要需要")]
            public void SelectionItemChanged(object sender, SelectionChangedEventArgs e)
            {
                try
                {
                    // Only a newly selected ParameterNodeViewCollection row is handled; other
                    // selection changes leave Current and CurrentCell as they were.
                    if (e.AddedItems == null || e.AddedItems.Count == 0 || !(e.AddedItems[0] is ParameterNodeViewCollection))
                    {
                        return;
                    }

                    if (this.ocpnvc == null || this.ocpnvc.EditMaps == null || this.ocpnvc.EditMaps.Count == 0)
                    {
                        return;
                    }

                    this.Current = (ParameterNodeViewCollection)e.AddedItems[0];
                    // When a row is selected, the cell defaults to the column named by the first
                    // edit-map entry, mapped through ConvertEdit to an item index.
                    this.CurrentCell = this.Current.Items[this.ocpnvc.ConvertEdit(this.ocpnvc.EditMaps[0].ColumnIndex)];
                }
                catch (Exception ex)
                {
                    MCMessageBox.Show(Properties.Resources.MC_SelectParameterError + ex.Message);
                }
            }
        #endregion

        /// <summary>
        /// 获取或设置当前被选中的行
        /// </summary>
        public ParameterNodeViewCollection Current
            {
                get { return this.current; }
                set
                {
                    // The equality test stops PropertyChanged from being raised when the same row
                    // is selected again.
                    if (this.current == value)
                    {
                        return;
                    }

                    this.current = value;
                    // Raised through the view's own property-change notifier, so bindings to
                    // Current on this view update.
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Current"));
                }
            }

        /// <summary>
        /// 获取或设置当前被选中的单元格
        /// </summary>
        public ParameterNodeView CurrentCell
        {
            get { return this.currentCell; }
            set
            {
                if (this.currentCell == value)
                {
                    return;
                }

                this.currentCell = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("CurrentCell"));
            }
        }
    }
}
