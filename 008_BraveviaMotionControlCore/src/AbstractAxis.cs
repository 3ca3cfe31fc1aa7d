/*
 * Turns requested physical displacements into fixed-point pulse counts in units of 1/128 pulse,
 * writes them into one of three outgoing FIFOs (normal, pause, jiggle), and turns pulse counts
 * read from the incoming FIFO back into displacement that is added to Position. Before each write,
 * WritingFifo2 and then WritingFifo handlers may replace the nominal displacement. After each
 * read, ReadingFifo and then ReadingFifo2 handlers may replace the physical displacement. Each
 * outgoing FIFO keeps its own remainder of the displacement smaller than 1/128 pulse, so fractions
 * carry across calls instead of being lost. Build reads Index and Description from the add-in
 * element, and Initialize registers parameter, dynamic and state nodes with the runtime data
 * manager before calling the base Initialize.
 */
using System;
using Bravevia.MotionControl.Core.Properties;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// DownFifo and UpFifo expose only the normal FIFOs; the pause and jiggle FIFOs are reached
    /// through GetDownAxisFifo or through Write with a ShareDownFifoType.
    /// </summary>
    public abstract class AbstractAxis : MCAbstractComponent<MCKernel>, IAxisFifo
    {
        /// <summary>
        /// 是否是旋转轴
        /// </summary>
        protected bool m_bIsRotary = false;

        #region 轴控制参数

        /// <summary>
        /// 轴下发方向，-1为负方向 1为正方向
        /// </summary>
        private Direction m_Direction = Direction.Positive;

        /// <summary>
        /// 每脉冲应该运动的物理位移
        /// </summary>
        protected double m_PerPulse = 1e-3;


        /// <summary>
        /// 位置，物理偏移
        /// </summary>
        private double m_Position = 0;



        /// <summary>
        /// These event-args objects are reused on every Write or Read of their kind rather than
        /// allocated per call, so a handler must not keep one after it returns: its fields are
        /// overwritten by the next call.
        /// </summary>
        private WriteDisplacementEventAgrs writeNormalDisplacementEventAgrs = new  WriteDisplacementEventAgrs();
        private WriteDisplacementEventAgrs writePauseDisplacementEventAgrs = new WriteDisplacementEventAgrs();
        private WriteDisplacementEventAgrs writeJiggleDisplacementEventAgrs = new WriteDisplacementEventAgrs();
        private ReadDisplacementEventAgrs readNormalDisplacementEventAgrs = new ReadDisplacementEventAgrs();


        #endregion
        /// <summary>
        /// Creates the shared pulse counter and the four FIFO wrappers; Dispose unbinds these same
        /// four objects.
        /// </summary>
        public AbstractAxis(string name)
        {
            Name = name;
            PulseTotalShare = new ShareInterge();

            NormalDownFifo = new AxisFifo();
            PauseDownFifo = new AxisFifo();
            JiggleDownFifo = new AxisFifo();
            NormalUpFifo = new AxisFifo();
        }

        /// <summary>
        /// 设置参考点
        /// </summary>
        public abstract void SetRefenercePoint();

        /// <summary>
        /// Index of axis
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Short description of axis
        /// </summary>
        public string Description {get;set;}

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // buildError is cleared first, so after a failure it holds only the text appended
                // in this call or by the base Build.
                buildError = string.Empty;

                var axisNode = addInType.Element;
                var indexAttr = axisNode.GetAttribute("Index");
                Description = axisNode.GetAttribute("Description");
                // A missing or blank Index gives 0; a non-numeric value such as "abc" makes
                // int.Parse throw, which the catch turns into a false return.
                Index = string.IsNullOrWhiteSpace(indexAttr) ? 0 : int.Parse(indexAttr);

                return base.Build(addInType, ref buildError);
            }
            catch (Exception exp)
            {
                // Exceptions from parsing or from the base Build end here, so Build reports
                // failure by returning false instead of throwing.
                buildError += exp.Message;
            }

            return false;
        }
        /// <summary>
        /// 轴的初始化
        /// </summary>
        public override void Initialize()
        {
            // 轴的配置参数
            var paraCategory = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // The direction is stored as an int; an int that maps to neither Positive nor Negative
            // is rejected by the AssemblyDirection setter, which throws.
            paraCategory.CreateParamterNode<int>("AssemblyDirection",
                () => (int)AssemblyDirection, d => AssemblyDirection = (Direction)d,
                () => new ParameterProperty
                    {
                        Name = Resources.Parameter_AxisDirection_Name,
                        Desc = Resources.Parameter_AxisDirection_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Develop
                    });
            // The node gets two setters: one through the PerPulse property, which checks the range
            // 0.01e-6 to 1000, and one that writes m_PerPulse directly without that check.
            paraCategory.CreateParamterNode<double>("PerPulse", ParameterUnit.LengthPerPulse,() => PerPulse, d => PerPulse = d, d => m_PerPulse = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_AxisPulse_Name,
                    Desc = string.Format(Resources.Parameter_AxisPulse_Desc, 0.01E-6, 1000),
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Develop
                });

            var dynaCategory = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            dynaCategory.CreateParamterNode<double>("Position", ParameterUnit.Length, () => Position, d =>
            {
                // Setting Position snaps it to a whole number of 1/128 pulses, truncating toward
                // zero: with PerPulse 0.001, 0.0101 gives 1292.8, cut to 1292, so Position becomes
                // 0.01009375.
                long pulse128 = (long)(d * 128 / PerPulse);
                Position = pulse128 * PerPulse / 128;
            });

            var stateCategory = MCRuntime.Instance.DataManager.State.Create(Name);
            stateCategory.CreateRefParamterNode("Description", () => Description);
            // Index is the only state node given a setter; Description, IsRotary and Velocity are
            // exposed read-only.
            stateCategory.CreateParamterNode("Index", () => Index, d => Index = d);
            stateCategory.CreateParamterNode("IsRotary", () => IsRotary);
            stateCategory.CreateParamterNode<double>("Velocity", ParameterUnit.VelocitySecond, () => Velocity);


            base.Initialize();
        }

        /// <summary>
        /// 是否是转轴
        /// </summary>
        public bool IsRotary
        {
            // m_bIsRotary starts false and is protected, so only a derived axis can make this
            // true.
            get { return m_bIsRotary; }
        }
        /// <summary>
        /// 轴精度数学取整
        /// </summary>
        protected virtual int Round { get; set; }

        /// <summary>
        /// 轴的方向
        /// </summary>
        public virtual Direction AssemblyDirection
        {
            get { return m_Direction; }
            set
            {
                // Only the two named directions are accepted; for example (Direction)0 throws, and
                // the exception lists "-1" and "1" as the allowed options.
                if (Direction.Positive == value || Direction.Negative == value)
                {
                    m_Direction = value;
                }
                else
                {
                    throw new ParameterOptionalOutOfArgumentException((int)value, new string[] { "-1", "1" });
                }
            }
        }

        /// <summary>
        /// 模拟当前的位置，防止意外导致的数据丢失，注意软件重起以后位置清零
        /// </summary>
        public double Position
        {
            // CompareExchange with 0 and 0 is an atomic 64-bit read of the double, which a plain
            // read does not guarantee in a 32-bit process; Exchange is the matching atomic write.
            get { return System.Threading.Interlocked.CompareExchange(ref m_Position, 0, 0); }
            set { System.Threading.Interlocked.Exchange(ref m_Position, value); }
        }

        /// <summary>
        /// 每脉冲的运动量
        /// </summary>
        public virtual double PerPulse
        {
            get
            {
                return m_PerPulse;
            }
            set
            {
                // Both bounds are inclusive. Zero and negative values are rejected, which keeps
                // the divisions by PerPulse finite when this setter is used.
                if (value > 1000 || value < 0.01E-6)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.01E-6, 1000);
                }
                m_PerPulse = value;
            }
        }
        // 硬件最大速度:S = 硬件最大速度有配置的当量确定的，即配置时每AxisMotion写入的脉冲数


        /// <summary>
        /// 硬件最大速度
        /// </summary>
        public double MaxHardwareVelocity
        {
            get
            {
                uint maxPpc = Owner.Device.MaxPpc; // 写下去的最大脉冲很大的时候，返回的是最大的值
                // Example: PerPulse 0.001, MaxPpc 2000 and T 0.002 give 0.001 * 2000 / 0.002 =
                // 1000.
                double v =PerPulse *maxPpc/ Owner.Device.T;
                
                return v;
            }
        }
        /// <summary>
        /// 轴的速度
        /// </summary>
        public virtual double Velocity
        {
            get
            {
                // An unconfigured axis reports 0 without reading the shared counter or the device
                // period.
                if (!IsConfigured)
                {
                    return 0;
                }
                // Evaluated left to right: Value 256000, PerPulse 0.001 and T 0.001 give 256000 *
                // 0.001 / 100 / 0.001 = 2560.
                return PulseTotalShare.Value *PerPulse/100/ Owner.Device.T;
            }
        }
        #region 轴数据FIFO

        public AxisFifo DownFifo
        {
            get { return NormalDownFifo; }
        }

        public AxisFifo UpFifo
        {
            get { return NormalUpFifo; }
        }

        /// <summary>
        /// 脉冲总量共享
        /// </summary>
        protected ShareInterge PulseTotalShare { get; set; }

        /// <summary>
        /// 上发FIFO
        /// </summary>
        protected AxisFifo NormalUpFifo { get; set; }

        /// <summary>
        /// 下发FIFO
        /// </summary>
        protected AxisFifo NormalDownFifo { get; set; }

        /// <summary>
        /// 停顿FIFO
        /// </summary>
        protected AxisFifo PauseDownFifo { get; set; }

        /// <summary>
        /// 震荡FIFO
        /// </summary>
        protected AxisFifo JiggleDownFifo { get; set; }

        /// <summary>
        /// <para>获取轴下发的FIFO</para>
        /// <para>1，在Path本来就下发到本轴的轴的FIFO的才能获取，其他轴不能获取</para>
        /// <para>2，AxisFifo的多个下发FIFO都下发，不知道下发顺序，只有特殊情况，并且多个下发FIFO才没有意义</para>
        /// </summary>
        /// <param name="shareDownFifoType"></param>
        /// <returns></returns>
        public virtual AxisFifo GetDownAxisFifo(ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Normal is the starting value, so an enum value matched by no case also returns the
            // normal FIFO.
            AxisFifo downFifo = NormalDownFifo;
            switch (shareDownFifoType)
            {
                case ShareDownFifoType.Normal:
                    downFifo = NormalDownFifo;
                    break;
                case ShareDownFifoType.Pause:
                    downFifo = PauseDownFifo;
                    break;
                case ShareDownFifoType.Jiggle:
                    downFifo = JiggleDownFifo;
                    break;
            }

            return downFifo;
        }



        /// <summary>
        /// 获取轴上发的FIFO
        /// </summary>
        /// <param name="shareUpFifoType"></param>
        /// <returns></returns>
        public virtual AxisFifo GetUpAxisFifo(ShareUpFifoType shareUpFifoType = ShareUpFifoType.Normal)
        {
            // Normal is the only case, so any ShareUpFifoType returns the normal FIFO here,
            // whereas Read returns 0 for anything other than Normal.
            AxisFifo fifo = NormalUpFifo;

            switch (shareUpFifoType)
            {
                case ShareUpFifoType.Normal:
                    fifo = NormalUpFifo;
                    break;
            }

            return fifo;
        }

        /// <summary>
        /// 写位置给下发FIFO
        /// </summary>
        /// <param name="physicalDisplacement"></param>
        /// <param name="shareDownFifoType"></param>
        /// <returns></returns>
        public virtual unsafe bool Write(double physicalDisplacement, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Runs before any handler is raised or any FIFO or remainder is touched.
            VerifyConfigure();
            switch (shareDownFifoType)
            {
                #region 正常运动
                case ShareDownFifoType.Normal:
                    {
                        
                        // The caller's value is stored unchanged in the FIFO entry as
                        // PhysicalDisplacement; only the pulse count reflects what the handlers
                        // change.
                        double prePhysicalDisplacement = physicalDisplacement;

                        double nominalDisplacement = physicalDisplacement;
                        // Reads the field rather than the virtual PerPulse property, so an
                        // override of PerPulse does not affect this conversion, while the int
                        // overload of Write converts with the property.
                        double nominalPerPulse = m_PerPulse;

                        #region 写FIFO之前的事件检验
                        {
                            //插值中间检验是否需要原脉冲周期，比如圆弧加工中起动或则停止加工，不需要考虑前一位移分量
                            //圆弧加工中
                            if (null != WritingFifo2)
                            {
                                // WritingFifo2 runs before WritingFifo and sees the raw value.
                                // Only NominalDisplacement is read back afterwards, so a handler's
                                // change to PhysicalDisplacement has no effect.
                                writeNormalDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Normal;
                                writeNormalDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writeNormalDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo2(this, writeNormalDisplacementEventAgrs);

                                    nominalDisplacement = writeNormalDisplacementEventAgrs.NominalDisplacement;
                            }

                            //加速处理
                            if (null != WritingFifo)
                            {
                                // WritingFifo receives whatever WritingFifo2 left, so the two
                                // adjustments chain in this fixed order.
                                writeNormalDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Normal;
                                writeNormalDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writeNormalDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo(this, writeNormalDisplacementEventAgrs);

                                    nominalDisplacement = writeNormalDisplacementEventAgrs.NominalDisplacement;
                            }
                        }
                        #endregion

                        // Adds the fraction left over from the previous normal write, so a run of
                        // small moves adds up to the full distance.
                        double precislyNominalDisplacement = nominalDisplacement + remainedNormal;
                        

                        AxisMotion motion;
                        // The cast truncates toward zero: with PerPulse 0.001, 0.0101 gives 1292.8
                        // and so 1292. The result must fit in int, which limits one entry to about
                        // 16.7 million whole pulses.
                        motion.Pulse128 = (int)(precislyNominalDisplacement / nominalPerPulse * 128);
                        motion.PhysicalDisplacement = prePhysicalDisplacement;
                        // Continuing the example, 0.0101 - 1292 * 0.001 / 128 = 0.00000625 is kept
                        // for the next call; the remainder always has the input's sign and is
                        // smaller than one 1/128 pulse.
                        remainedNormal = precislyNominalDisplacement - motion.Pulse128 * nominalPerPulse / 128;

                        

                        // The remainder has already been updated, so it stays consumed even if the
                        // FIFO write returns false.
                        return NormalDownFifo.Write(&motion);
                    }
                #endregion
                #region 停顿参数
                // Same steps as Normal, but with its own args object, remainder and FIFO, so
                // interleaved normal and pause writes do not disturb each other's carried
                // fractions.
                case ShareDownFifoType.Pause:
                    {
                        double prePhysicalDisplacement = physicalDisplacement;

                        double nominalDisplacement = physicalDisplacement;
                        double nominalPerPulse = m_PerPulse;

                        #region 写FIFO之前的事件检验
                        {
                            //插值中间检验是否需要原脉冲周期，比如圆弧加工中起动或则停止加工，不需要考虑前一位移分量
                            //圆弧加工中
                            if (null != WritingFifo2)
                            {
                                writePauseDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Pause;
                                writePauseDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writePauseDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo2(this, writePauseDisplacementEventAgrs);

                                    nominalDisplacement =  writePauseDisplacementEventAgrs.NominalDisplacement;
                            }

                            //加速处理
                            if (null != WritingFifo)
                            {
                                writePauseDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Pause;
                                writePauseDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writePauseDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo(this, writePauseDisplacementEventAgrs);

                                    nominalDisplacement = writePauseDisplacementEventAgrs.NominalDisplacement;
                            }
                        }
                        #endregion

                        double precislyNominalDisplacement = nominalDisplacement + remainedPause;


                        AxisMotion motion;
                        motion.Pulse128 = (int)(precislyNominalDisplacement / nominalPerPulse * 128);
                        motion.PhysicalDisplacement = prePhysicalDisplacement;
                        remainedPause = precislyNominalDisplacement - motion.Pulse128 * nominalPerPulse / 128;

                        

                        return PauseDownFifo.Write(&motion);
                    }
                #endregion
                #region 震荡参数
                // Same steps again for jiggle, with remainedJiggle and JiggleDownFifo.
                case ShareDownFifoType.Jiggle:
                    {
                        double prePhysicalDisplacement = physicalDisplacement;


                        double nominalDisplacement = physicalDisplacement;
                        double pulsePerPulse = m_PerPulse;

                        #region 写FIFO之前的事件检验
                        {
                            //插值中间检验是否需要原脉冲周期，比如圆弧加工中起动或则停止加工，不需要考虑前一位移分量
                            //圆弧加工中
                            if (null != WritingFifo2)
                            {
                                writeJiggleDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Jiggle;
                                writeJiggleDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writeJiggleDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo2(this, writeJiggleDisplacementEventAgrs);

                                    nominalDisplacement = writeJiggleDisplacementEventAgrs.NominalDisplacement;
                            }


                            //加速处理
                            if (null != WritingFifo)
                            {
                                writeJiggleDisplacementEventAgrs.ShareDownFifoType = ShareDownFifoType.Jiggle;
                                writeJiggleDisplacementEventAgrs.NominalDisplacement = nominalDisplacement;
                                writeJiggleDisplacementEventAgrs.PhysicalDisplacement = nominalDisplacement;
                                WritingFifo(this, writeJiggleDisplacementEventAgrs);

                                   nominalDisplacement = writeJiggleDisplacementEventAgrs.NominalDisplacement;
                            }
                        }
                        #endregion

                        double  precislyNominalDisplacement= nominalDisplacement + remainedJiggle;


                        AxisMotion motion;
                        motion.Pulse128 = (int)(precislyNominalDisplacement / pulsePerPulse * 128);
                        motion.PhysicalDisplacement = prePhysicalDisplacement;
                        remainedJiggle = precislyNominalDisplacement - motion.Pulse128 * pulsePerPulse / 128;


                        return JiggleDownFifo.Write(&motion);
                    }
                #endregion
            }


            // An unrecognised type writes nothing and leaves every remainder unchanged.
            return false;
        }

        /// <summary>
        /// 写位置给下同步FIFO
        /// </summary>
        /// <param name="pulse128"></param>
        /// <param name="shareDownFifoType"></param>
        /// <returns></returns>
        public virtual bool Write(int pulse128, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Converts 1/128 pulses back to displacement with the PerPulse property and goes
            // through the handlers again, so they can change the count; any floating-point
            // shortfall ends up in the remainder for the next write.
            return Write(pulse128 * PerPulse / 128, shareDownFifoType);
        }

        /// <summary>
        /// 写FIFO之前的事件
        /// </summary>
        public event EventHandler<DisplacementEventAgrs> WritingFifo;
        /// <summary>
        /// 读FIFO之后的事件
        /// </summary>
        public event EventHandler<DisplacementEventAgrs> ReadingFifo;

        /// <summary>
        /// 写FIFO前的位移插补事件
        /// </summary>
        /// <remarks>
        /// 由于插补前调用插补处理的触发器要早于施加其他后的比例系数，此触发器在普通写FIFO的触发器前面触发
        /// 注：震荡功能重用此插补接口
        /// </remarks>
        public event EventHandler<DisplacementEventAgrs> WritingFifo2;

        /// <summary>
        /// 读FIFO后的位移插补事件
        /// </summary>
        public event EventHandler<DisplacementEventAgrs> ReadingFifo2;

        /// <summary>
        /// 从FIFO获取数据
        /// </summary>
        /// <returns></returns>
        public virtual unsafe double Read(ShareUpFifoType shareUpFifoType = ShareUpFifoType.Normal)
        {
            // Runs before the type check, so the configuration is verified even for a call that
            // returns 0.
            VerifyConfigure();

            // A type other than Normal returns 0 without reading any FIFO and without changing
            // Position.
            if (ShareUpFifoType.Normal != shareUpFifoType)
            {
                return 0;
            }

            AxisMotion motion;
            // The FIFO's return value is not checked; whatever motion holds after the call is
            // converted.
            NormalUpFifo.Read(&motion);

            // Example: 1292 * 0.001 / 128 = 0.01009375 at PerPulse 0.001.
            double preDisplace = motion.Pulse128 * PerPulse / 128;
            if (null != ReadingFifo)
            {
                // Unlike the write path, here PhysicalDisplacement is what handlers may change and
                // what is read back; NominalDisplacement only informs them.
                readNormalDisplacementEventAgrs.ShareUpFifoType = ShareUpFifoType.Normal;
                readNormalDisplacementEventAgrs.NominalDisplacement = preDisplace;
                readNormalDisplacementEventAgrs.PhysicalDisplacement = preDisplace;
                ReadingFifo(this, readNormalDisplacementEventAgrs);
                preDisplace = readNormalDisplacementEventAgrs.PhysicalDisplacement;
            }

            if (null != ReadingFifo2)
            {
                // ReadingFifo2 receives the value left by ReadingFifo, so the two adjustments
                // chain in this order.
                readNormalDisplacementEventAgrs.ShareUpFifoType = ShareUpFifoType.Normal;
                readNormalDisplacementEventAgrs.NominalDisplacement = preDisplace;
                readNormalDisplacementEventAgrs.PhysicalDisplacement = preDisplace;
                ReadingFifo2(this, readNormalDisplacementEventAgrs);
                preDisplace = readNormalDisplacementEventAgrs.PhysicalDisplacement;
            }

            // Adds the adjusted value, not the raw FIFO value; the read and the write are two
            // separate atomic steps.
            Position += preDisplace;

            return preDisplace;
        }

        #endregion

        #region 插值剩余

        #region 正常工况下插值剩余
        /// <summary>
        /// Each remainder starts at zero and, being private, is changed only by its matching Write
        /// branch; its magnitude stays below one 1/128 pulse.
        /// </summary>
        private double remainedNormal = 0;
        #endregion

        #region 停顿参数插值剩余
        private double remainedPause = 0;
        #endregion

        #region 震荡参数插值剩余
        private double remainedJiggle = 0;
        #endregion

        #endregion

        #region 释放资源
        protected override void Dispose(bool dispose)
        {

            // Unbinds all four FIFOs created in the constructor before base disposal.
            if (dispose)
            {
                NormalDownFifo.Unbind();
                PauseDownFifo.Unbind();
                JiggleDownFifo.Unbind();

                NormalUpFifo.Unbind();
            }
            base.Dispose(true);
        }
        #endregion
    }
}
