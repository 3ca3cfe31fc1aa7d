/*
 * Lists the parameter backup files as bindable rows and tracks the row the user has selected. The
 * constructor loads immediately: GetFiles turns each path from the data manager into a FileInfo,
 * and LoadData adds one ParameterRevertView per file. A list control's SelectionChanged event sets
 * Current, which raises a change notice for bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.IO;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数日志集合
    /// </summary>
    public class ParameterRevertViewCollection : ObservableCollection<ParameterRevertView>
    {
        /// <summary>
        /// 界面当前的选中项
        /// </summary>
        private ParameterRevertView current;

        public ParameterRevertViewCollection()
        {
            this.LoadData();
        }

        /// <summary>
        /// 装载数据
        /// </summary>
        public void LoadData()
        {
            // In designer mode the list stays empty, and the data manager is not touched.
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }
            // GetFiles is an iterator, so the data manager is only read once the foreach below
            // starts enumerating.
            IEnumerable<FileInfo> infos = this.GetFiles();
            ParameterRevertView preView;
            foreach (FileInfo info in infos)
            {
                preView = new ParameterRevertView();
                preView.FileName = info.Name;
                // Formatted with the current culture: the short date, a space, then the long time.
                preView.CreateTime = info.CreationTime.ToShortDateString() + " " + info.CreationTime.ToLongTimeString();
                this.Add(preView);
            }
        }

        /// <summary>
        /// 获取所有的配置文件
        /// </summary>
        /// <returns>参数备份的配置文件的列表</returns>
        public IEnumerable<FileInfo> GetFiles()
        {
            string[] files = MCRuntime.Instance.DataManager.GetBackupFileInfos();
            foreach (string file in files)
            {
                yield return new FileInfo(file);
            }
        }

        /// <summary>
        /// 事件：界面选中项切换
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">参数</param>
        public void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that only deselect leave Current unchanged. When several items are added,
            // only the first counts, and an item of another type sets Current to null.
            if (e.AddedItems == null || e.AddedItems.Count == 0)
            {
                return;
            }
            this.Current = e.AddedItems[0] as ParameterRevertView;
        }

        /// <summary>
        /// 属性：当前的选中项
        /// </summary>
        public ParameterRevertView Current
        {
            get { return this.current; }
            set
            {
                this.current = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Current"));
            }
        }
    }
}
