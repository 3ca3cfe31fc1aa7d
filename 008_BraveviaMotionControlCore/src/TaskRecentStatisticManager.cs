/*
 * Adds a record only for a task file not yet listed, matched by name, last write time and length;
 * otherwise it may update the listed one. The list is saved after each run.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示最近任务构造器
    /// </summary>
    public class TaskRecentStatisticManager : TaskStatisticAbstract
    {
        public TaskRecentStatisticManager()
            : base("TaskMotionStatisticHistroy.recent")
        {
        }

        protected override void Statistic(bool normal, bool isReal)
        {
            try
            {
                TaskStatisticRecord record=Records.Find(d=>d.FileName==currentFileInfo.Name&&d.LastWriteTime==currentFileInfo.LastWriteTime&&d.FileLength==currentFileInfo.Length);
                if (record == null)
                {
                    TaskStatisticRecord statisRecord = GenerateStatisticHistroys(normal,isReal);
                    // Sorting by StartTime puts the earliest run at index 0, so that is the record
                    // removed once the cap is reached.
                    records.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
                    if (records.Count >= RecordCount)
                    {
                        // Removes the oldest entry (index 0 after the sort) to make room
                        // before the new one is added.
                        records.RemoveAt(0);
                    }
                    records.Add(statisRecord);
                }
                else if (!record.Normal || normal && !record.IsReal)
                {
                    // Reached when the stored run was not normal, or when this run is normal and
                    // the stored one was not real; e.g. a stored record with Normal true and
                    // IsReal false is updated by a normal run but kept after an abnormal one.
                    ModifyStatisticHistroys(record, normal, isReal, false);
                }
                Save();
            }
            catch (Exception)
            {
            }
        }
    }
}
