using System;
using System.Linq;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示历史任务统计管理器
    /// </summary>
    public class TaskHistroyStatisticManager : TaskStatisticAbstract
    {

        public TaskHistroyStatisticManager()
            : base("TaskMotionStatisticHistroy.histroy")
        {
        }

        protected override void Statistic(bool normal, bool isReal)
        {
            try
            {
                // Every run adds a new record, unlike the recent-list manager, which keeps one per
                // file.
                TaskStatisticRecord record = GenerateStatisticHistroys(normal, isReal);
                if (RecordCount <= records.Count)
                {
                    // Once full, the entry at index RecordCount - 1 is removed before the new one
                    // is added.
                    records.RemoveAt(RecordCount - 1);
                }
                records.Add(record);
                Save();
            }
            catch (Exception)
            {
            }

        }
    }
}
