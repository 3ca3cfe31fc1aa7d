/*
 * Converts axis displacements between physical and nominal positions with a per-direction error
 * table, correcting pitch error and backlash. Enable subscribes OnWritingFifo and OnReadingFifo to
 * the axis FIFO events. The writing side accumulates physical position, converts the total and
 * hands back the nominal delta, and the reading side does the reverse, so the deltas always sum to
 * the converted total. LoadAxisError snapshots Compensation into a sorted array and aligns both
 * sides with the axis position, and UpdateDownFifo realigns them at motion start. Conversion and
 * realignment run under one lock.
 */
using System;
using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 单轴误差补偿（螺距误差、反向间隙）。
    /// <para>Compensation 中每个检查点给出名义位置（下发脉冲所对应的位置）和正向、负向到达该处时的物理位置；
    /// 检查点之间按直线插值，表外沿用最近端点的误差，表为空时不补偿。</para>
    /// <para>启用后挂接轴的 WritingFifo2/ReadingFifo2：下发时把物理位移换算为名义位移，回读时把名义位移换算回物理位移；
    /// 两侧各自累计位置，事件只带增量。运动方向取位移的符号，位移为 0 时保持原方向。</para>
    /// </summary>
    public class AxisErrorCompensationHelper
    {
        private readonly object sync = new object();
        private readonly AbstractAxis axis;
        private readonly List<AxisErrorCheckPoint> compensation = new List<AxisErrorCheckPoint>();

        /// <summary>
        /// LoadAxisError 时取下的补偿表，按名义位置排序；换算只用它，所以改动 Compensation 不影响正在进行的补偿。
        /// </summary>
        private AxisErrorCheckPoint[] points = new AxisErrorCheckPoint[0];
        private bool enable;
        /// <summary>
        /// Selects the table column on the writing side; every nonzero written displacement updates
        /// it, and it is exposed through FifoDirection for persistence.
        /// </summary>
        private Direction fifoDirection = Direction.Positive;
        /// <summary>
        /// Selects the table column on the reading side, taken from the sign of the nominal
        /// displacements read back.
        /// </summary>
        private Direction upDirection = Direction.Positive;
        /// <summary>
        /// The down pair holds the running physical and nominal totals of the writing side, and the
        /// up pair those of the reading side; SyncDownWithAxis sets both pairs to the same values.
        /// </summary>
        private double downPhysical;
        private double downNominal;
        private double upPhysical;
        private double upNominal;

        /// <summary>
        /// 为指定的轴建立误差补偿（初始为禁用）
        /// </summary>
        public AxisErrorCompensationHelper(AbstractAxis axis)
        {
            this.axis = axis;
        }

        /// <summary>
        /// 补偿的轴
        /// </summary>
        public AbstractAxis Axis
        {
            get { return axis; }
        }

        /// <summary>
        /// 补偿检查点；修改后调用 LoadAxisError 生效
        /// </summary>
        public List<AxisErrorCheckPoint> Compensation
        {
            get { return compensation; }
        }

        /// <summary>
        /// 是否启用补偿；启用时挂接轴的 FIFO 事件，禁用时解除，位移原样通过
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set
            {
                // Returning early when the value is unchanged means the handlers are never
                // attached twice, so each FIFO event is converted only once.
                lock (sync)
                {
                    if (value == enable)
                    {
                        return;
                    }
                    enable = value;
                    if (value)
                    {
                        axis.WritingFifo2 += OnWritingFifo;
                        axis.ReadingFifo2 += OnReadingFifo;
                    }
                    else
                    {
                        axis.WritingFifo2 -= OnWritingFifo;
                        axis.ReadingFifo2 -= OnReadingFifo;
                    }
                }
            }
        }

        /// <summary>
        /// 最后下发的运动方向，存入动态数据，重启后据此接着补偿；只有正向、负向，其它值按正向
        /// </summary>
        public Direction FifoDirection
        {
            get { return fifoDirection; }
            set { fifoDirection = value == Direction.Negative ? Direction.Negative : Direction.Positive; }
        }

        /// <summary>
        /// 清空补偿检查点
        /// </summary>
        public void Clear()
        {
            compensation.Clear();
        }

        /// <summary>
        /// 使 Compensation 生效，并以轴的当前位置和 FifoDirection 作为上下两侧的起点
        /// </summary>
        public void LoadAxisError()
        {
            // The copy is sorted outside the lock; handlers keep using the old array until the
            // swap below, and later edits to Compensation do not reach them.
            var table = compensation.ToArray();
            Array.Sort(table, (a, b) => a.Nominal.CompareTo(b.Nominal));
            lock (sync)
            {
                points = table;
                // The reading side resumes in the persisted write direction, and SyncDownWithAxis
                // then copies that direction back into fifoDirection.
                upDirection = fifoDirection;
                SyncDownWithAxis();
            }
        }

        /// <summary>
        /// 运动开始时调用：以轴的当前位置重新对齐上下两侧（轴位置可能被外部改写，如仿真结束恢复位置）
        /// </summary>
        public void UpdateDownFifo()
        {
            lock (sync)
            {
                // A disabled helper has no handlers attached, so there is nothing to realign;
                // LoadAxisError realigns whether or not it is enabled.
                if (!enable)
                {
                    return;
                }
                SyncDownWithAxis();
            }
        }

        private void SyncDownWithAxis()
        {
            // Axis.Position is taken as physical; its nominal value is derived using upDirection,
            // and both sides start from the same pair so that their later deltas agree.
            upPhysical = axis.Position;
            upNominal = ToNominal(upPhysical, upDirection);
            downPhysical = upPhysical;
            downNominal = upNominal;
            fifoDirection = upDirection;
        }

        private void OnWritingFifo(object sender, DisplacementEventAgrs e)
        {
            lock (sync)
            {
                double displacement = e.PhysicalDisplacement;
                // A zero displacement keeps the old direction, so a standstill frame does not
                // switch the table column.
                if (displacement > 0)
                {
                    fifoDirection = Direction.Positive;
                }
                else if (displacement < 0)
                {
                    fifoDirection = Direction.Negative;
                }

                downPhysical += displacement;
                double nominal = ToNominal(downPhysical, fifoDirection);
                // This is the delta of converted totals. With the example table, moving +100 from
                // 0 gives nominal 100*100/100.012 ≈ 99.988; a following -1 switches to the
                // negative column, ToNominal(99) ≈ 98.992, so about -0.996 is sent.
                e.NominalDisplacement = nominal - downNominal;
                downNominal = nominal;
            }
        }

        private void OnReadingFifo(object sender, DisplacementEventAgrs e)
        {
            lock (sync)
            {
                double displacement = e.NominalDisplacement;
                if (displacement > 0)
                {
                    upDirection = Direction.Positive;
                }
                else if (displacement < 0)
                {
                    upDirection = Direction.Negative;
                }

                upNominal += displacement;
                // Mirrors the writing side: the nominal total is converted back, and only the
                // physical change since the last read is reported.
                double physical = ToPhysical(upNominal, upDirection);
                e.PhysicalDisplacement = physical - upPhysical;
                upPhysical = physical;
            }
        }

        /// <summary>
        /// 名义位置换算为物理位置
        /// </summary>
        private double ToPhysical(double nominal, Direction direction)
        {
            var table = points;
            int n = table.Length;
            if (n == 0)
            {
                return nominal;
            }
            // Outside the table the nearest end point's error is applied unchanged: with the
            // example table, nominal 250 going positive gives 250 + 0.018 = 250.018.
            if (nominal <= table[0].Nominal)
            {
                return nominal + table[0].GetPhysical(direction) - table[0].Nominal;
            }
            if (nominal >= table[n - 1].Nominal)
            {
                return nominal + table[n - 1].GetPhysical(direction) - table[n - 1].Nominal;
            }

            // 找到 table[low].Nominal <= nominal < table[low + 1].Nominal
            int low = 0;
            int high = n - 1;
            // The loop keeps table[low].Nominal <= nominal < table[high].Nominal; both ends were
            // handled above, so a bracketing pair always exists.
            while (high - low > 1)
            {
                int middle = (low + high) / 2;
                if (table[middle].Nominal <= nominal)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            double error0 = table[low].GetPhysical(direction) - table[low].Nominal;
            double error1 = table[high].GetPhysical(direction) - table[high].Nominal;
            double ratio = (nominal - table[low].Nominal) / (table[high].Nominal - table[low].Nominal);
            // The error is interpolated linearly: nominal 50 going positive has errors 0 at 0 and
            // 0.012 at 100 and a ratio of 0.5, giving 50.006.
            return nominal + error0 + (error1 - error0) * ratio;
        }

        /// <summary>
        /// 物理位置换算为名义位置（ToPhysical 的逆，要求各方向的物理位置随名义位置递增）
        /// </summary>
        private double ToNominal(double physical, Direction direction)
        {
            var table = points;
            int n = table.Length;
            if (n == 0)
            {
                return physical;
            }
            double first = table[0].GetPhysical(direction);
            // The ends compare against the physical values of the chosen direction and apply the
            // same end error as ToPhysical, so the two conversions invert each other there.
            if (physical <= first)
            {
                return physical - (first - table[0].Nominal);
            }
            double last = table[n - 1].GetPhysical(direction);
            if (physical >= last)
            {
                return physical - (last - table[n - 1].Nominal);
            }

            int low = 0;
            int high = n - 1;
            while (high - low > 1)
            {
                int middle = (low + high) / 2;
                if (table[middle].GetPhysical(direction) <= physical)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            double physical0 = table[low].GetPhysical(direction);
            double span = table[high].GetPhysical(direction) - physical0;
            // Equal physical values, which a directly edited Compensation can contain, would
            // divide by zero, so the lower point's nominal is returned instead.
            if (span <= 0)
            {
                return table[low].Nominal;
            }
            // Inverse of the interpolation: physical 50.006 going positive gives
            // 50.006*100/100.012 ≈ 50.000, undoing the ToPhysical example.
            return table[low].Nominal + (physical - physical0) * (table[high].Nominal - table[low].Nominal) / span;
        }
    }
}
