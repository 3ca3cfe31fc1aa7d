/*
 * Records statistics of task runs for the owning SimpleTaskManager and keeps them in a binary
 * file. Build may override the file name and record cap, Initialize resolves the path and loads
 * saved records, and the owner then reports file load and unload, motion entry and motion exit. On
 * exit, a subclass's Statistic adds or updates records, and CurrentRecord is recomputed as the
 * first normal record of the loaded file. CreateStatistic fires for each newly generated record.
 */
using System;
using System.Collections.Generic;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.IO;
using System.Xml;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示任务动作统计的抽象
    /// </summary>
    public abstract class TaskStatisticAbstract : MCAbstractComponent<SimpleTaskManager>
    {
        /// <summary>
        /// Set by OwnerTaskFileLoaded and cleared on unload; records match it by Name,
        /// LastWriteTime and Length, so an edited file under the same name counts as a different
        /// task.
        /// </summary>
        protected FileInfo currentFileInfo;
        protected List<TaskStatisticRecord> records = new List<TaskStatisticRecord>();
        /// <summary>
        /// Cap on stored records, 20 by default; both subclasses remove one old record before
        /// adding once the cap is reached. The setter accepts any value.
        /// </summary>
        private int recordCount = 20;
        /// <summary>
        /// The constructor always replaces this initial value, and Build may replace it again from
        /// the FileName attribute.
        /// </summary>
        protected string recordFileName = "TaskMotionStatisticHistroy.histroy";
        /// <summary>
        /// 使用指定的记录文件名初始化
        /// </summary>
        public TaskStatisticAbstract(string fileName)
        {
            this.recordFileName = fileName;
        }
        /// <summary>
        /// 获取所有历史记录
        /// </summary>
        public List<TaskStatisticRecord> Records
        {
            get { return records; }
        }
        /// <summary>
        /// 获取或设置要记录的历史记录条数
        /// </summary>
        public int RecordCount
        {
            get { return recordCount; }
            set
            {
                recordCount = value;
            }
        }
        /// <summary>
        /// 获取当前对应记录
        /// </summary>
        public TaskStatisticRecord CurrentRecord { get; protected set; }
        /// <summary>
        /// 生成任务动作统计历史
        /// </summary>
        /// <param name="addInType"></param>
        /// <param name="buildError"></param>
        /// <returns></returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            // GetAttribute returns empty text for a missing attribute, so an absent FileName or
            // RecordCount keeps the current value. A non-numeric RecordCount throws
            // FormatException and Build returns false, after FileName may already have been
            // applied.
            try
            {
                XmlElement element = addInType.Element;
                string fileName = element.GetAttribute("FileName");
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    this.recordFileName = fileName;
                }
                string countStr = element.GetAttribute("RecordCount");
                if (!string.IsNullOrWhiteSpace(countStr))
                {
                    recordCount = int.Parse(countStr);
                }

                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 确定记录文件路径并加载历史记录
        /// </summary>
        public override void Initialize()
        {
            // Rooted paths are kept; a relative name is placed under the startup user directory.
            if (!Path.IsPathRooted(recordFileName))
            {
                recordFileName = Path.Combine(MCRuntime.Instance.StartupSetting.UserDirectory, recordFileName);
            }
            Load();
        }
        /// <summary>
        /// 无操作
        /// </summary>
        public override void Configure()
        {
            IsConfigured = true;
        }
        protected virtual void Load()
        {
            try
            {
                if (!File.Exists(recordFileName))
                {
                    return;
                }
                // Records are read one after another until PeekChar reports the end of the stream,
                // and they are appended to the list. On any failure the error is logged and
                // records read before it stay.
                using (FileStream stream = new FileStream(recordFileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    if (stream.Length > 0)
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        while (reader.PeekChar() != -1)
                        {
                            records.Add(TaskStatisticRecord.Read(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ShowEvent("o.Load.TSA", LogLevel.Error, "加载程序失败" + ex.Message);
            }
        }
        protected virtual void Save()
        {
            try
            {
                // FileMode.Create truncates the file, so the whole list is rewritten in list
                // order, which is the order Load reads it back in.
                using (FileStream stream = new FileStream(recordFileName, FileMode.Create, FileAccess.Write))
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    int length = this.records.Count;
                    for (int i = 0; i < length; i++)
                    {
                        records[i].WirteRecord(writer);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ShowEvent("o.Save.TSA", LogLevel.Error, "保存程序失败" + ex.Message);
            }
        }
        protected virtual void UpdateCurrentStatisicHistroy()
        {
            try
            {
                // Picks the first record for the loaded file that ended normally; the result is
                // null when no file is loaded or no such record exists.
                CurrentRecord = records.Find(d => d != null && currentFileInfo != null && d.FileName == currentFileInfo.Name && d.LastWriteTime==currentFileInfo.LastWriteTime && d.Normal&&d.FileLength==currentFileInfo.Length);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing when no file is loaded. A normal run sets DonePercent to 1, and Workcount
        /// starts at 0 for a new record and grows by one per update, e.g. 3 becomes 4. Failures are
        /// logged and can leave the record partly filled.
        /// </summary>
        protected void ModifyStatisticHistroys(TaskStatisticRecord record, bool normal, bool isReal, bool newRecord)
        {
            if (this.currentFileInfo == null)
            {
                return;
            }
            try
            {
                record.FileName = currentFileInfo.Name;
                record.FullFileName = currentFileInfo.FullName;
                record.LastWriteTime = currentFileInfo.LastWriteTime;
                record.FileLength = currentFileInfo.Length;
                record.StartTime = Owner.StartTime;
                record.EndTime = DateTime.Now;
                record.IsReal = isReal;
                record.Normal = normal;
                record.DonePercent = normal ? 1 : Owner.DonePercent;
                record.TotalTime = Owner.CurrentTotalTime;
                record.RemaindTime = Owner.RemaindTime;
                record.Distance = Owner.CurrentTaskDistance;
                record.Workcount = newRecord ? 0 : record.Workcount + 1;
                int length = Owner.Owner.Axes.Length;
                record.Rangs = new double[length];
                for (int i = 0; i < length; i++)
                {
                    // Each axis range is maximum minus minimum, e.g. 120 and -30 give 150.
                    record.Rangs[i] = Owner.Owner.GetMax(i) - Owner.Owner.GetMin(i);
                }
            }
            catch (Exception ex)
            {
                Log.ShowEvent("o.TaskStaticsicAbstract.ModifyStatisticHistroys",LogLevel.Error,"创建统计信息失败,原因:"+ex.Message);
            }
        }

        /// <summary>
        /// 生成统计信息，并引发创建事件
        /// </summary>
        /// <param name="normal"></param>
        /// <param name="isReal"></param>
        /// <returns></returns>
        protected TaskStatisticRecord GenerateStatisticHistroys(bool normal,bool isReal)
        {
            TaskStatisticRecord record = new TaskStatisticRecord();
            ModifyStatisticHistroys(record, normal, isReal, true);
            // The event fires before the record is returned, so handlers see it before the
            // subclass adds it to the list.
            OnRaiseCreateStatisticHistroys(record);
            return record;
        }

        /// <summary>
        /// 对象被通知任务文件已经被卸载了
        /// </summary>
        public virtual void OwnerTaskFileUnloaded()
        {
            currentFileInfo = null;
            CurrentRecord = null;
        }

        /// <summary>
        /// 对象被通知任务文件已经被加载了
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void OwnerTaskFileLoaded(string fileName)
        {
            currentFileInfo = new FileInfo(fileName);
            UpdateCurrentStatisicHistroy();

        }
        /// <summary>
        /// 当进入任务动作时
        /// </summary>
        public virtual void taskMotionEntered()
        {
            // The current record is refreshed first because ResumeMotion runs only when one
            // exists.
            UpdateCurrentStatisicHistroy();
            ResumeMotion();
        }
        /// <summary>
        /// 恢复重启之前的程序
        /// </summary>
        private void ResumeMotion()
        {
            // Resuming applies only while the owner is resuming and its current motion is a
            // selection motion starting at the owner's FilePosition.
            if (CurrentRecord == null||Owner==null||!Owner.IsResume||Owner.CurrentMotion==null)
            {
                return;
            }
            // The cast yields null for a motion of another type, and such a motion is not
            // resumed.
            AbstractTaskMotionWithSelection motion = Owner.CurrentMotion as AbstractTaskMotionWithSelection;
            if (motion == null || motion.LineNoFrom != Owner.FilePosition)
            {
                return;
            }
            // FindLast picks the most recent real run of the same file that did not end normally.
            TaskStatisticRecord findRecord = records.FindLast(d=>
                d.FileName==currentFileInfo.Name&&d.LastWriteTime==currentFileInfo.LastWriteTime&&
                !d.Normal&&d.IsReal&&d.FileLength==currentFileInfo.Length);
            if(findRecord==null)
            {
                return;
            }
            // A clone is changed so the record stored in the list keeps its own TotalTime; e.g. a
            // RemaindTime of 5000000 gives a TotalTime of 7000000.
            TaskStatisticRecord record=CurrentRecord.Clone() as TaskStatisticRecord;
            record.TotalTime = findRecord.RemaindTime + 2000000;
            CurrentRecord = record;

        }
        /// <summary>
        /// 当离开任务动作时
        /// </summary>
        public virtual void TaskMotionLeft(bool normal,bool isReal)
        {
            // Statistic runs first so that the refreshed CurrentRecord can reflect the record it
            // just added or updated.
            Statistic(normal,isReal);
            UpdateCurrentStatisicHistroy();
        }

        protected abstract void Statistic(bool normal,bool isReal);

        /// <summary>
        /// 当生成统计信息时
        /// </summary>
        public event EventHandler<EventAgrs<TaskStatisticRecord>> CreateStatistic;
        internal void OnRaiseCreateStatisticHistroys(TaskStatisticRecord histroy)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var handler = CreateStatistic;
            if (handler != null)
            {
                handler(this, new EventAgrs<TaskStatisticRecord>(histroy));
            }

        }
    }
}
