/*
 * Holds the statistics of one task run and converts them to and from a binary stream in a fixed
 * field order, so Read consumes exactly what WirteRecord produces. Each string carries a presence
 * flag so that null survives the round trip. The Rangs array carries a length prefix in which -1
 * marks null, which keeps null distinct from an empty array. Clone copies the record and gives the
 * copy its own Rangs array.
 */
using System;
using System.IO;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 一次任务运行的统计记录。
    /// <para>记录文件（二进制，BinaryWriter 格式）中各条记录首尾相接，每条依次为：
    /// FileName、FullFileName（各为 Boolean 是否有值，有值再接 String）、FileLength（Int64）、
    /// LastWriteTime、StartTime、EndTime（各为 DateTime.ToBinary 的 Int64）、TotalTime、RemaindTime（Int64）、
    /// Distance、DonePercent（Double）、Workcount（Int32）、IsReal、Normal（Boolean）、
    /// Rangs 的个数（Int32，-1 表示空）及其各值（Double）。</para>
    /// </summary>
    public class TaskStatisticRecord : ICloneable
    {
        /// <summary>
        /// 加工文件名（不含路径）
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 加工文件全路径
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// 加工文件长度（字节）
        /// </summary>
        public long FileLength { get; set; }

        /// <summary>
        /// 加工文件的最后修改时间
        /// </summary>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// 加工开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 加工结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 加工用时（与通道 TotalTime 同单位，除以 1000 为毫秒）
        /// </summary>
        public long TotalTime { get; set; }

        /// <summary>
        /// 结束时的剩余时间（单位同 TotalTime）
        /// </summary>
        public long RemaindTime { get; set; }

        /// <summary>
        /// 加工路程（毫米）
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// 完成比例，0～1
        /// </summary>
        public double DonePercent { get; set; }

        /// <summary>
        /// 同一文件再次运行的次数（新记录为 0）
        /// </summary>
        public int Workcount { get; set; }

        /// <summary>
        /// 是否实际加工（否则为仿真）
        /// </summary>
        public bool IsReal { get; set; }

        /// <summary>
        /// 是否正常结束
        /// </summary>
        public bool Normal { get; set; }

        /// <summary>
        /// 各轴的运动范围（最大值减最小值，毫米），按通道轴的顺序
        /// </summary>
        public double[] Rangs { get; set; }

        /// <summary>
        /// 复制记录（Rangs 也复制）
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone is shallow and copies the Rangs reference, so without the step below
            // the clone and the original would share one array.
            TaskStatisticRecord record = (TaskStatisticRecord)MemberwiseClone();
            if (Rangs != null)
            {
                record.Rangs = (double[])Rangs.Clone();
            }
            return record;
        }

        /// <summary>
        /// 从记录文件读取一条记录
        /// </summary>
        public static TaskStatisticRecord Read(BinaryReader reader)
        {
            // The field order must mirror WirteRecord exactly. Records sit end to end in the file,
            // so one misread field shifts every field and record that follows.
            TaskStatisticRecord record = new TaskStatisticRecord();
            record.FileName = ReadString(reader);
            record.FullFileName = ReadString(reader);
            record.FileLength = reader.ReadInt64();
            // FromBinary restores both the ticks and the DateTimeKind that ToBinary packed into
            // the Int64.
            record.LastWriteTime = DateTime.FromBinary(reader.ReadInt64());
            record.StartTime = DateTime.FromBinary(reader.ReadInt64());
            record.EndTime = DateTime.FromBinary(reader.ReadInt64());
            record.TotalTime = reader.ReadInt64();
            record.RemaindTime = reader.ReadInt64();
            record.Distance = reader.ReadDouble();
            record.DonePercent = reader.ReadDouble();
            record.Workcount = reader.ReadInt32();
            record.IsReal = reader.ReadBoolean();
            record.Normal = reader.ReadBoolean();
            // A count of -1 leaves Rangs null, and a count of 0 gives an empty array. Any other
            // negative count also leaves Rangs null.
            int count = reader.ReadInt32();
            if (count >= 0)
            {
                record.Rangs = new double[count];
                for (int i = 0; i < count; i++)
                {
                    record.Rangs[i] = reader.ReadDouble();
                }
            }
            return record;
        }

        /// <summary>
        /// 把本记录写入记录文件
        /// </summary>
        public void WirteRecord(BinaryWriter writer)
        {
            WriteString(writer, FileName);
            WriteString(writer, FullFileName);
            writer.Write(FileLength);
            writer.Write(LastWriteTime.ToBinary());
            writer.Write(StartTime.ToBinary());
            writer.Write(EndTime.ToBinary());
            writer.Write(TotalTime);
            writer.Write(RemaindTime);
            writer.Write(Distance);
            writer.Write(DonePercent);
            writer.Write(Workcount);
            writer.Write(IsReal);
            writer.Write(Normal);
            // Writing -1 lets Read tell a null Rangs from an empty one. For three axes this writes
            // the Int32 3 and then 24 bytes of doubles.
            if (Rangs == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(Rangs.Length);
                for (int i = 0; i < Rangs.Length; i++)
                {
                    writer.Write(Rangs[i]);
                }
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            // The leading Boolean is false for null, and no string follows it. True means a
            // length-prefixed string follows.
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            // For example, null becomes the single byte false, while "abc" becomes true followed
            // by BinaryWriter's length-prefixed string.
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }
    }
}
