/*
 * Holds log entries and drives the WPF default collection view over them, filtering by a set of
 * enabled display levels and sorting newest first. InitView must run before AddLevel, RemoveLevel
 * or Refresh, since the view field is null until then. Level acts as the argument for AddLevel and
 * RemoveLevel, so set it first; each of those refreshes the view so the filter runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Windows.Data;
using System.Windows.Controls;
using Bravevia.Utility;
using System.Windows;
namespace Bravevia.Motion.IDE
{
    public class LogViewCollection : ObservableCollection<LogItem>
    {
        private ICollectionView view;
        /// <summary>
        /// Starts with Information, Warning and Error enabled; without System or OutDated, all
        /// three levels show, but only entries from the current log start onward.
        /// </summary>
        private List<DisplayLevel> levels = new List<DisplayLevel> { DisplayLevel.Information, DisplayLevel.Warning, DisplayLevel.Error};
        public LogViewCollection(IEnumerable<LogItem> collection)
            : base(collection)
        {
          
        }

        public void InitView()
        {
            view = CollectionViewSource.GetDefaultView(this);
            this.SetFilter();
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));
            
        }
        public DisplayLevel Level
        {
            get;
            set;
        }
        private void SetFilter()
        {
            // Information, Warning and Error are OR-ed: with {Warning, Error} enabled, an
            // Information entry gives false. System then keeps only sources starting with "s", and
            // unless OutDated is enabled, entries older than Log.LogStartTime are dropped.
            view.Filter = (o) =>
            {
                bool filter = false;
                LogItem log = o as LogItem;
                if (levels.Contains(DisplayLevel.Information))
                {
                    filter |= log.Level == LogLevel.Information;
                }
                if (levels.Contains(DisplayLevel.Warning))
                {
                    filter |= log.Level == LogLevel.Warning;
                }
                if (levels.Contains(DisplayLevel.Error))
                {
                    filter |= log.Level == LogLevel.Error;
                }
                if (levels.Contains(DisplayLevel.System))
                {
                    filter &= (log.Source.Substring(0, 1) == "s"); 
                }
                if (!levels.Contains(DisplayLevel.OutDated))
                {
                    filter &= (log.Time >= Log.LogStartTime);
                }
                return filter;
            };

        }
        public void AddLevel()
        {
            if (!levels.Contains(Level))
            {
                levels.Add(Level);
            }
            view.Refresh();
        }


        public void RemoveLevel()
        {
            levels.Remove(Level);
            view.Refresh();
        }

        public void Refresh()
        {
            view.Refresh();
        }
        public void Clean()
        {
            // Only on OK are the stored log deleted and the in-memory list cleared; Cancel leaves
            // both.
            if (MCMessageBox.Show(MCApplicationHelper.GetActiveWindow(Application.Current), Properties.Resources.MC_ClearLog, Properties.Resources.MC_Clear, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
            {
                Log.Delete();
                this.Clear();
            }
        }
        private void AddLogItem(object sender, LogItemEventArgs e)
        {
            base.Add(e.LogItem);
            view.Refresh();
        }

        public bool IsContained(DisplayLevel level)
        {
            return levels.Contains(level);
        }

    }
}
