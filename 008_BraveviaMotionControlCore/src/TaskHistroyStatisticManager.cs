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
                    // Once full, the oldest entry at index 0 is removed before the new one
                    // is added.
                    records.RemoveAt(0);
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
