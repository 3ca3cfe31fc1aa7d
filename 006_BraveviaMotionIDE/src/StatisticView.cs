/*
 * Mirrors the records of a TaskStatisticAbstract component in a bindable collection. Setting
 * VirtualDirectory resolves the component at that path, subscribes to its CreateStatistic event,
 * and reloads its existing records. New records then arrive through BeginCall and are appended,
 * with duplicates skipped and the count capped at the component's RecordCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class StatisticView : ObservableCollection<TaskStatisticRecord>
    {
        public StatisticView()
        {
            // Duplicates are ignored; when full, the oldest entries are removed before the new one is
            // appended at the end.
            action = (d) => 
                {
                    if (!this.Contains(d))
                    {
                        // With RecordCount 3 and three items, one is removed first. With a
                        // RecordCount of 0 or less, every item is removed and the new one is left
                        // on its own.
                        while (this.Count > 0 && this.Count >= statistic.RecordCount)
                        {
                            this.RemoveAt(0);
                        }
                        this.Add(d);
                    }
                };
        }
        Action<TaskStatisticRecord> action;
        string virtualDirectory;
        TaskStatisticAbstract statistic;
        public string VirtualDirectory
        {
            get
            {
                return virtualDirectory;
            }
            set
            {
                // Only a changed value reattaches, so assigning the same path again does not
                // reload.
                if (virtualDirectory != value)
                {
                    virtualDirectory = value;
                    InitializeSimpleTaskManager();
                }
            }
        }

        private void InitializeSimpleTaskManager()
        {
            if (MCRuntime.IsDesignerMode)
                return;
            // A blank path detaches from the old component but leaves the current items in the
            // collection.
            if (string.IsNullOrWhiteSpace(virtualDirectory))
            {
                if (statistic != null)
                    statistic.CreateStatistic -= OnCreateStatistic;
                statistic = null;
            }
            else
            {
                // The old handler is removed before resolving, so switching paths leaves a single
                // subscription.
                if (statistic != null)
                    statistic.CreateStatistic -= OnCreateStatistic;
                statistic = MCRuntime.Instance.GetComponent<TaskStatisticAbstract>(virtualDirectory);
            }
            if (statistic == null)
                return;
            statistic.CreateStatistic += OnCreateStatistic;
            IList<TaskStatisticRecord> records = statistic.Records;
            // Without records the existing items stay. Otherwise the collection is replaced by the
            // component's list, which bypasses the RecordCount cap.
            if (records == null)
                return;
            this.Clear();
            foreach (TaskStatisticRecord item in records)
            {
                this.Add(item);
            }
        }

        private void OnCreateStatistic(object sender, EventAgrs<TaskStatisticRecord> e)
        {
            // Queues action through the application's BeginCall with the new record as its single
            // argument; MCApplication runs it on the WPF dispatcher.
            MCRuntime.Instance.Application.BeginCall(action, new object[] { e.Value });
        }
    }
}
