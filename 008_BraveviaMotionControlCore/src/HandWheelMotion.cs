/*
 * Moves one axis from a hand wheel encoder, in steps of one multimedia timer tick. On each tick
 * OnMmTimerElapsed reads the selected axis and multiplier from the hand wheel, updates the
 * overtravel flags and calls OnStep. SendAxisMotion then writes one displacement per axis, taken
 * from GetDisplacementOnNextStep. That method turns the encoder's incremental count into distance
 * and adds it to the active axis interpolator's LeftDisplacement, where it is capped and blocked
 * toward a recorded overtravel direction. Parameter setters go through UpdateSettings, which only
 * acts after Configure has built the interpolators and counter statistics.
 */
using Bravevia.MotionControl.Core.Properties;
using System;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class HandWheelMotion : AbstractManualMotion, IHandWheelMotion
    {
        /// <summary>
        /// Defaults used by the stopping-distance cap in GetDisplacementOnNextStep: with acc 200
        /// and maxVelocity 20 the cap is 20 * (20 / 200) = 2.
        /// </summary>
        private double acc = 200;   //加速度
        private double maxVelocity = 20;    //最大速度
        private Direction encoderDirion = Direction.Positive;   //手轮的方向
        /// <summary>
        /// Ascending step ratios selected by multipleIndex; each raw encoder unit moves the active
        /// axis by the chosen ratio.
        /// </summary>
        private double[] multiple = new double[] { 0.001, 0.01, 0.1 };

        /// <summary>
        /// UpdateHandwheel overwrites this and multipleIndex from the hand wheel on every timer
        /// tick and at the end of UpdateSettings, so a value set through the setters lasts only
        /// until then.
        /// </summary>
        private int axisIndex;   //手轮的轴编号
        private int multipleIndex;//倍率编号
        /// <summary>
        /// When true, displacement beyond the stopping distance is kept and reported as overspeed
        /// instead of being clipped.
        /// </summary>
        private bool isStrictCount;
        /// <summary>
        /// True from OnLeaving until OnLeft, so GetDeltaRaw returns zero while the motion is
        /// leaving.
        /// </summary>
        private bool forbiddenCounter;
        /// <summary>
        /// Counts consecutive idle ticks in ResetLimitSign before a recorded limit flag is cleared.
        /// </summary>
        private int enterMulTimes;

        #region 构造函数相关

        public HandWheelMotion()
            : this(string.Empty)
        { }

        public HandWheelMotion(string name)
        {
            this.Name = name;

            // Delay in ms, turned into interpolator cycles in UpdateVelocity; Build may replace it
            // from the configuration attribute.
            this.DealyMilliseconds = 300;
        } 

        #endregion

        #region 公共属性

        /// <summary>
        /// 手轮状态
        /// </summary>
        public override string Description
        {
            get 
            { 
                return Resources.TaskState_HandWheel; 
            }
        }

        /// <summary>
        /// 内部手轮对象,不允许外部直接访问
        /// </summary>
        public DefaultHandWheel HandWheel { get; private set; }

        /// <summary>
        /// 手轮是否有增量计数
        /// </summary>
        public bool IsIncrementalCount
        {
            get { return this.CounterStatistics.IsIncrementalCount; }
        }

        /// <summary>
        /// 延时的毫秒数
        /// </summary>
        public double DealyMilliseconds { get; set; }

        #endregion

        #region 手轮参数部分
        /// <summary>
        /// 手轮的加速度
        /// </summary>
        public double Acc
        {
            get { return acc; }
            set
            {
                // Out-of-range values throw before the field changes, so acc keeps its last valid
                // value.
                if (value < 0 || value > 9999999d)
                {
                    throw new Utility.ParameterRangeOutOfArgumentException(value, 0, 9999999d);
                }
                acc = value;

                // UpdateSettings returns without effect until configured, so a value set before
                // Configure is only stored and applied on a later settings update.
                UpdateSettings();
            }
        }

        /// <summary>
        /// 左右手轮转动的对应轴编号
        /// </summary>
        public int AxisIndex
        {
            get { return axisIndex; }
            set
            {
                axisIndex = value;
                UpdateSettings();
            }
        }

        /// <summary>
        /// 手轮的方向
        /// </summary>
        public Direction EncoderDirection
        {
            get { return encoderDirion; }
            set
            {
                // Rejects integer casts with no matching member, such as values arriving through
                // the EncoderDirection parameter node.
                if (!Enum.IsDefined(typeof(Direction), value))
                {
                    throw new ParameterOptionalOutOfArgumentException(value, new string[] { "-1", "0", "1" });
                }

                encoderDirion = value;

                UpdateSettings();
            }
        }

        /// <summary>
        /// 是否严格计数
        /// </summary>
        public bool IsStrictCount
        {
            get { return isStrictCount; }
            set
            {
                isStrictCount = value;
                UpdateSettings();
            }
        }

        /// <summary>
        /// 手轮的最大速度
        /// </summary>
        public double MaxVelocity
        {
            get { return maxVelocity; }
            set
            {
                // The upper bound is the owner channel's MaxVelocity at the moment of assignment;
                // the verifier registered in Initialize checks the same range again.
                if (value < 0 || value > Owner.MaxVelocity)
                {
                    throw new Utility.ParameterRangeOutOfArgumentException(value, 0, Owner.MaxVelocity);
                }

                maxVelocity = value;

                UpdateSettings();

            }
        }

        /// <summary>
        /// 倍率器的倍率
        /// </summary>
        public double[] Multiple
        {
            get { return multiple; }
            set
            {
                // isSame ends true when any compared element differs, so the setter returns early
                // only when every element matches.
                bool isSame = false;
                for (int i = 0; i < value.Length; i++)
                {
                    if (multiple[i] != value[i])
                    {
                        isSame = true;
                    }
                }
                if (!isSame)
                {
                    return;//完全相同无需设置
                }
                if (multiple == value)
                {
                    return;//完全相同无需设置
                }
                // Accepts only strictly ascending ratios within [0.001, 10]; for example {0.001,
                // 0.01, 0.1} is stored, while {0.01, 0.01, 0.1} is dropped without an exception.
                if (
                    0.001 <= value[0]
                    && value[0] < value[1]
                    && value[1] < value[2]
                    && value[2] <= 10d)
                {
                    multiple = value;
                    UpdateSettings();
                }
            }
        }

        /// <summary>
        /// 倍率编号
        /// </summary>
        public int MultipleIndex
        {
            get { return multipleIndex; }
            set
            {
                multipleIndex = value;
                UpdateSettings();
            }
        } 

        #endregion

        #region 通用插补器操作接口

        /// <summary>
        /// Reads the optional DealyMilliseconds attribute and then runs the base build; any
        /// exception, including a number that cannot be parsed, makes Build return false.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                //获取配置文件中除了父类关注的参数外，和本积累关系的信息
                XmlElement element = addInType.Element;
                string delayText = element.GetAttribute("DealyMilliseconds");
                if (!string.IsNullOrWhiteSpace(delayText))
                {
                    this.DealyMilliseconds = double.Parse(delayText);
                }

                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Initialize()
        {
            // Creates the parameter category under this motion's name, then registers a verifier
            // that rejects a MaxVelocity outside [0, channel maximum].
            ParameterCategoryNode parameterCategory = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            MCRuntime.Instance.DataManager.Parameter.Create(this.Name,
                () =>
                {
                    return this.MaxVelocity >= 0 && this.MaxVelocity <= Owner.MaxVelocity;
                }, Resources.Verify_HandwheelMotion);


            parameterCategory.CreateParamterNode<bool>("IsStrictCount",
                () => { return this.IsStrictCount; },
                (bool v) => { this.IsStrictCount = v; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_IsStrictCount_Name,
                        Desc = Resources.Parameter_IsStrictCount_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manufacturer
                    };
                });

            parameterCategory.CreateParamterNode<int>("EncoderDirection",
                () => { return (int)this.EncoderDirection; },
                (int v) => { this.EncoderDirection = (Direction)v; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_EncoderDirection_Name,
                        Desc = Resources.Parameter_EncoderDirection1_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manufacturer
                    };
                });

            parameterCategory.CreateParamterNode<double>("HandWheelMotionMaxVelocity",
                ParameterUnit.VelocityMinute,
                () => { return this.MaxVelocity; },
                (double v) => { this.MaxVelocity = v; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_HandWheelMotionMaxVelocity_Name,
                        Desc = Resources.Parameter_HandWheelMotionMaxVelocity_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manufacturer
                    };
                });

            parameterCategory.CreateParamterNode<double>("HandWheelMotionAcc",
                ParameterUnit.Accelerator,
                () => { return this.Acc; },
                (double v) => { this.Acc = v; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_HandWheelMotionAcc_Name,
                        Desc = Resources.Parameter_HandWheelMotionAcc_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manufacturer
                    };
                });

            //可改 倍率 参数
            for (int i = 0; i < Multiple.Length; i++)
            {
                // Each lambda below captures its own copy of the index; capturing i directly would
                // leave every node pointing at the final loop value.
                int temp = i;
                parameterCategory.CreateParamterNode<double>("HandWheelMotionMultiple" + temp,
                    ParameterUnit.None,
                    () => { return this.Multiple[temp]; },
                    (double v) =>
                    {
                        // Each ratio must stay between its neighbours, with 0.001 and 10 as the
                        // outer bounds; for example, with {0.001, 0.01, 0.1}, index 1 accepts
                        // 0.001 to 0.1 and index 2 accepts 0.01 to 10.
                        double left = 0.001;
                        double right = 10d;
                        if (temp == 0)
                        {
                            right = Multiple[temp + 1];
                        }
                        else if (temp == Multiple.Length - 1)
                        {
                            left = Multiple[temp - 1];
                        }
                        else
                        {
                            left = Multiple[temp - 1];
                            right = Multiple[temp + 1];
                        }
                        if (v >= left && v <= right)
                        {
                            // Writes the array element in place, so the Multiple setter and
                            // UpdateSettings do not run for this change.
                            this.Multiple[temp] = v;
                        }
                        else
                        {
                            throw new ParameterRangeOutOfArgumentException(v, left, right);
                        }
                    },
                    (double v) => 
                    {
                        // This second delegate stores the value directly into the field with no
                        // bound check.
                        this.multiple[temp] = v;
                    }, 
                    () =>
                    {
                        return new ParameterProperty()
                        {
                            Name = "X" + Convert.ToInt32(Math.Pow(10, temp)),
                            Desc = Resources.Parameter_HandWheelMotionMultiple_Desc + "X" + Convert.ToInt32(Math.Pow(10, temp)),
                            EffectTime = ParameterEffectTime.Now,
                            Level = ParameterLevel.Manager
                        };
                    },
                    null);
            }

            // State nodes only expose getters and report the axis and multiplier that were last
            // read from the hand wheel.
            ParameterCategoryNode stateCategory = MCRuntime.Instance.DataManager.State.Create(this.Name);
            stateCategory.CreateParamterNode<int>("AxisIndex", () => { return this.AxisIndex; });
            stateCategory.CreateParamterNode<int>("MultipleIndex", () => { return this.MultipleIndex; });

            base.Initialize();
        }

        public override void Configure()
        {
            // A hand wheel of another type makes this cast throw; null passes, and the early
            // return then leaves interpolators, CounterStatistics and the limit array unset, with
            // base.Configure not called.
            HandWheel = (DefaultHandWheel)Owner.Owner.HandWheel;

            if (HandWheel == null)
            {
                return;
            }

            // One interpolator per owner axis, indexed the same way as Owner.Axes; only the one at
            // axisIndex receives hand wheel pulses.
            interpolators = new HandWheelMotionInterpolator[this.Owner.Axes.Length];
            for (int i = 0; i < interpolators.Length; i++)
            {
                interpolators[i] = new HandWheelMotionInterpolator();
            }

            this.CounterStatistics = new CounterStatistics(HandWheel.Counter, 1);

            // One overtravel flag per axis, using the Direction values; all are cleared here and
            // again on each entry.
            LimitAxisIndexs = new int[Owner.Axes.Length]; //记录各轴是否超限
            ResetLimitAxises();
            base.Configure();
        }

        protected override void UpdateSettings()
        {
            // These checks make UpdateSettings a no-op before Configure and while the hand wheel
            // reports an axis or multiplier outside the arrays.
            if (!IsConfigured || axisIndex < 0 || axisIndex >= Owner.Axes.Length
                || multipleIndex < 0 || multipleIndex >= multiple.Length)
            {
                return;
            }

            if (Owner.ChannelState == ChannelState.Estop)
            {
                //Estop状态 写速度无效
                return;
            }
            if (multipleIndex < 0 || multipleIndex >= multiple.Length)
            {
                throw new ArgumentException(Resources.Exception_SiteIndexError);
            }
            if (axisIndex < 0 || axisIndex >= Owner.Axes.Length)
            {
                throw new ArgumentException(Resources.Exception_MultiplierIndexError);
            }
            // Velocity goes first because UpdateAcceleration caps each interpolator's Delta with
            // the MaxVelocity written here.
            UpdateVelocity();
            UpdateAcceleration();
            UpdateHandwheel();
        }

        private void UpdateAcceleration()
        {
            // GetNormalAcceleration converts Acc into a per-cycle step; a step larger than the
            // per-cycle velocity limit is reduced to that limit.
            double acceleration = GetNormalAcceleration(Acc);
            HandWheelMotionInterpolator interpolator;
            foreach (IManualInterpolator item in interpolators)
            {
                interpolator = (HandWheelMotionInterpolator)item;
                //步长不超过每周期的最大速度
                if (acceleration > interpolator.MaxVelocity)
                {
                    interpolator.Delta = interpolator.MaxVelocity;
                }
                else
                {
                    interpolator.Delta = acceleration;
                }
            }
        }

        private void UpdateVelocity()
        {
            for (int i = 0; i < interpolators.Length; i++)
            {
                double velocity = GetNormalVelocity(Owner.Axes[i], MaxVelocity);
                HandWheelMotionInterpolator interpolator = (HandWheelMotionInterpolator)interpolators[i];
                interpolator.MaxVelocity = velocity;
                //延时换算为周期数
                interpolator.DealyCycleCount = (int)(DealyMilliseconds / (Owner.Owner.Device.T * 1000d));
            }
        }

        /// <summary>
        /// 从手轮读取当前的轴编号和倍率编号
        /// </summary>
        public void UpdateHandwheel()
        {
            axisIndex = HandWheel.CurrentSite;
            multipleIndex = HandWheel.CurrentMultiplier;
        }
        #endregion

        #region 手轮轨迹规划

        protected override bool IsInterpBusy
        {
            get
            {
                // Also reports busy while the motion is entered and the counter still has unread
                // pulses, so pending hand wheel movement counts as activity.
                return base.IsInterpBusy || this.CounterStatistics.IsIncrementalCount && IsEntered;
                //基类中为true，子类就必须为true，但子类中为true但父类中未必为true，这有点不对称阿！
            }
        }

        /// <summary>
        /// 计数器统计
        /// </summary>
        protected CounterStatistics CounterStatistics { get; set; }

        /// <summary>
        /// 指示是否处于 正常地标记了限位标志 并反方向进给了脉冲的 状态
        /// 计数有 5 个可能值 -1 0 1 2 -2，
        /// -1 和 1 表示负向和正向处于 碰到了行程极限 并 继续运动的危险数值
        /// 2 和 -2 表示 虽然碰到了行程极限但是已经做了修正处理 并不表示该轴处于正超程或负超程状态  只是在这种状态下可以响应正向或相反的移动 这种行为和上面两个数值的行为正好相反
        /// 0 表示没有出现超程的危险运动
        /// </summary>
        private int[] LimitAxisIndexs;

        /// <summary>
        /// 是否超速标志
        /// </summary>
        private bool isOverspeed;

        /// <summary>
        /// Volatile because ProcessChannelStateChanged polls it from another thread while waiting
        /// for the tick to finish.
        /// </summary>
        protected volatile bool IsMmTimerElapsing;


        protected virtual void OnOwnerChannelMotionChanged(object sender, ChannelMotionChangedEventAgrs e)
        {
            // Forces a leave only when the channel switches away from this motion, not on changes
            // between other motions.
            if (e.OldMotion == this && e.NewMotion != this)
            {
                this.Leave(true);
                //强制离开时此标志为true，此时需要对“离开中”这个标志进行一些内部的调整，详见基类的OnLeaveImplementation
            }
        }
        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            //记录处于运动状态的bit
            if (!IsEntered)
            {
                return;
            }
            // e.NewExtinfo is used as the axis index of the interpolator that hit the limit.
            if (e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit)
            {
                // The sign of the displacement still pending gives the direction of the
                // overtravel; zero leaves it Undefined.
                Direction Direction = Direction.Undefined;
                HandWheelMotionInterpolator interpolator = (HandWheelMotionInterpolator)interpolators[e.NewExtinfo];
                if (interpolator.LeftDisplacement > 0)
                {
                    Direction = Direction.Positive;
                }
                else if (interpolator.LeftDisplacement < 0)
                {
                    Direction = Direction.Negative;
                }

                OnInterpolatorReset();

                // Waits until planning, stepping and the timer tick have stopped, so the counter
                // clear and buffer clear below are not overwritten by a tick that is still
                // running.
                while (IsInterpBusy || IsOnSteping || IsMmTimerElapsing)
                {
                    System.Threading.Thread.Sleep(10);
                    //等待规划线程停住
                }

                this.CounterStatistics.Update();//手轮正反计数统一清0
                ClearChannelBuffer();

                // Stores the direction so that GetDisplacementOnNextStep zeroes any further
                // displacement that way on this axis.
                LimitAxisIndexs[e.NewExtinfo] = (int)Direction;//注意方向记录
                // Waits three timer intervals before setting the channel to Idle.
                System.Threading.Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);

                Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop, 0);
            }
            else if (ChannelStateHelper.IsEstop(e.NewState) || ChannelStateHelper.IsEstop(e.OldState) ||
                ChannelStateHelper.IsLock(e.NewState) || ChannelStateHelper.IsLock(e.OldState))
            {
                //格式化插补缓冲区
                OnInterpolatorReset();
                this.CounterStatistics.Update();//手轮正反计数统一清0
                ClearChannelBuffer();
            }
        }

        protected override void OnMmTimerElapsed(object sender, EventArgs e)
        {
            // Outside the entered state, or while in Estop or Lock, each tick discards pending
            // displacement and counts, so pulses from that time are never replayed.
            if (!IsEntered || Owner.ChannelState == ChannelState.Estop ||
                Owner.ChannelState == ChannelState.Lock)
            {
                OnInterpolatorReset();
                this.CounterStatistics.Update();//手轮正反计数统一清0
                return;
            }

            try
            {
                IsMmTimerElapsing = true;

                UpdateHandwheel();
                ResetLimitSign();

                // These are evaluated after UpdateHandwheel, so they reflect the axis and
                // multiplier the hand wheel reports on this tick.
                bool isValidAxisIndex = axisIndex >= 0 && axisIndex < Owner.Axes.Length;
                bool isValidMulIndex = multipleIndex >= 0 && multipleIndex < multiple.Length;
                //有一轴为正常速度
                bool isValidMaxVelocity = isValidAxisIndex
                    ? ((HandWheelMotionInterpolator)interpolators[axisIndex]).MaxVelocity != 0
                    : true;
                // True only when the base planner still has motion; pending counts alone are not
                // included here.
                bool needCount = base.IsInterpBusy;

                //如果倍率或者轴号发生了不对则 清 0 ,
                if (!isValidAxisIndex || !isValidMulIndex)
                {
                    this.CounterStatistics.Update();//手轮正反计数统一清0
                }

                MultimediaTimer t = (MultimediaTimer)sender;

                //防止修改参数后手轮脉冲全部溢出，导致错乱（2016.05.04）
                if (!isValidMulIndex || ((!isValidAxisIndex || !isValidMaxVelocity) && needCount == false)
                    || (IsIncrementalCount == false && needCount == false) || !isValidMaxVelocity)
                {
                    // Reached for a bad multiplier, a zero-velocity axis, a bad axis while idle,
                    // or no pending counts while idle; settings are re-applied and counts dropped,
                    // and a step only runs to finish motion already in progress.
                    UpdateSettings();//重设手轮的参数（2016.04.29）
                    this.CounterStatistics.Update();//手轮正反计数统一清0
                    if (needCount)
                    {
                        OnStep(MotionType.Gxx | MotionType.First | MotionType.FrpIs100 | MotionType.G01,
                            t.Interval, GetMaxMotionBufferLength(t.Interval));
                    }
                    return;
                }
              
                // Normal path: the step below ends in SendAxisMotion, which consumes the counts
                // through GetDisplacementOnNextStep.
                OnStep(MotionType.Gxx | MotionType.First | MotionType.FrpIs100 | MotionType.G01,
                    t.Interval, GetMaxMotionBufferLength(t.Interval));
            }
            finally
            {
                IsMmTimerElapsing = false;
            }
        }

        private double GetDisplacementOnNextStep(HandWheelMotionInterpolator interpolator)
        {
            if (axisIndex < 0 || axisIndex >= Owner.Axes.Length
                || multipleIndex < 0 || multipleIndex >= multiple.Length || interpolators[axisIndex] != interpolator)
            {
                // Inactive axes, or any axis when the indexes are invalid, only advance their
                // remaining interpolation without new input.
                return interpolator.Next();//手轮参数不正确，或该插补器非运动轴的插补器
            }

            // The raw delta is read before the counter is cleared, so each pulse is used once.
            double rawDelta = GetDeltaRaw();
            this.CounterStatistics.Update();

            // A delta above 999999 in magnitude is dropped instead of being applied as a single
            // jump.
            if (Math.Abs(rawDelta) > 999999)
            {
                rawDelta = 0;
            }

            double perPulse = Owner.Owner.Axes[axisIndex].PerPulse;

            // For example, 40 counts, direction value 1 and ratio 0.01 give 40 * 1 / 4 * 0.01 =
            // 0.1 added to LeftDisplacement.
            double deltaUm = rawDelta * multiple[multipleIndex];

            //速度反向了,那么LeftDisplacement中与当前移动距离方向一致的分量要清0,不过这样做有风险???因为下下步的规划是否从0开始呢
            if (!IsLeaving && interpolator.LeftDisplacement * deltaUm >= 0)
            {
                // Pulses opposite to the pending displacement are dropped until it reaches zero,
                // and pulses are ignored entirely while leaving.
                interpolator.LeftDisplacement += deltaUm;
            }

            // The cap is maxVelocity squared divided by acc; with 20 and 200 it is 2, so
            // non-strict mode clamps the pending displacement to ±2.
            double cellTime = maxVelocity / acc;
            double cyDistance = maxVelocity * cellTime;
            if (Math.Abs(interpolator.LeftDisplacement) > cyDistance)
            {
                if (!isStrictCount)
                {
                    interpolator.LeftDisplacement = Math.Sign(interpolator.LeftDisplacement) * cyDistance;
                }
                else
                {
                    if (!isOverspeed)
                    {
                        // The event is logged only on the first overrun; the flag stays set until
                        // SendAxisMotion sees the channel Idle.
                        Log.ShowEvent("o.handwheel.overdrive", LogLevel.Error, Resources.Exception_HandWheelOverdrive);
                    }
                    isOverspeed = true;
                }
            }

            // Movement toward the recorded overtravel direction is cancelled, and zero
            // displacement is cancelled too; only the opposite direction passes.
            if ((LimitAxisIndexs[AxisIndex] == (int)Direction.Positive && interpolator.LeftDisplacement >= 0) ||
                (LimitAxisIndexs[AxisIndex] == (int)Direction.Negative && interpolator.LeftDisplacement <= 0))
            {
                interpolator.LeftDisplacement = 0;
            }

            return interpolator.Next();
        }

        protected virtual double GetDeltaRaw()
        {
            // The count is scaled by the encoder direction value and divided by 4;
            // Direction.Undefined gives zero, and a negative direction value reverses the motion.
            double delta = (double)this.CounterStatistics.IncrementalCount * (int)encoderDirion / 4d;

            if (forbiddenCounter)
            {
                return 0.0d;
            }

            return delta;
        }

        protected void UpdateDeltaRaw()
        {
            this.CounterStatistics.Update();
        }

        /// <summary>
        /// 把输入的速度限制为轴的最大速度和通道的最大速度中
        /// </summary>
        /// <param name="axis">轴对象</param>
        /// <param name="velocity">速度值</param>
        /// <returns>输出速度</returns>
        protected override double GetNormalVelocity(AbstractAxis axis, double velocity)
        {
            // Because limitedVelocity starts as velocity, the channel-limit check never changes it;
            // only the axis limit and the pulses-per-cycle cap apply.
            double limitedVelocity = velocity;
            // The result is a per-cycle distance, not a velocity: the limited speed is multiplied
            // by T and capped at MaxPpc pulses times PerPulse.
            AbstractDevice device = axis.Owner.Device;
            double t = device.T;
            IKinetic kinetic = (IKinetic)axis;
            double maxVelocity = kinetic.MaxVelocity;
            double pluse = axis.PerPulse;

            //轴最大速度限制
            if (limitedVelocity > maxVelocity)
            {
                limitedVelocity = maxVelocity;
            }
            //通道最大速度限制
            if (limitedVelocity > velocity)
            {
                limitedVelocity = velocity;
            }
            //周期内速度限制
            limitedVelocity *= t;
            // For example, speed 20, T 0.001 and MaxPpc * PerPulse of 0.01 give min(0.02, 0.01) =
            // 0.01 per cycle.
            double maxPerCycle = device.MaxPpc * pluse;
            if (limitedVelocity > maxPerCycle)
            {
                limitedVelocity = maxPerCycle;
            }

            return limitedVelocity;
        }

        private void ResetLimitSign()
        {
            // An axis or multiplier outside the arrays resets every flag and the idle counter, so
            // a later valid selection starts with no overtravel state.
            bool isValidAxisIndex = axisIndex >= 0 && axisIndex < Owner.Axes.Length;
            bool isValidMulIndex = multipleIndex >= 0 && multipleIndex < multiple.Length;
            //如果手轮轴号 或者倍率事先修改，都会，使limitAxisIndex 恢复为0
            if (!isValidAxisIndex || !isValidMulIndex)
            {
                enterMulTimes = 0;
                ResetLimitAxises();//必须重新计算
                return;
            }

            //当发生负向移动的时候，由于是用户手动允许 朝“报警有可能继续加重的方向，即反向”运动的
            //当发生正向运动时，则机床的位置朝精确的方向运动了
            //需要放弃处理状态的条件有三个
            //1.移动超前量（从进行了修改状态操作到状态清除延时的时间）到达报警区外
            //2.脉冲的方向和进给的方向不一致（用户实施了反向微动），修改状态下，都是反向进给，一旦发现反向进给，则清除状态
            //3.倍率或轴号变化
            //清除前置条件为：
            //只有当前非负向 "继续"移动，和初始状态下才会导致清空修改限位状态

            if (LimitAxisIndexs[AxisIndex] != 0 &&//该轴已经行程限位
                this.CounterStatistics.IncrementalCount == 0 &&
                !IsInterpBusy)//计数为0且无运动
            {
                // Requires 21 consecutive idle ticks with zero counts; any other case below resets
                // the counter.
                enterMulTimes++;
                if (enterMulTimes > 20)//计数为0且无运动持续1秒才去处理状态
                {
                    enterMulTimes = 0;
                    LimitAxisIndexs[AxisIndex] = 0; //清除标志 
                }
            }
            else
            {
                //反向脉冲时直接消标志   --》非法，实际上，需要清除已经越位的那个轴的状态
                if ((LimitAxisIndexs[AxisIndex] == (int)Direction.Positive && this.CounterStatistics.IncrementalCount < 0)
                    || (LimitAxisIndexs[AxisIndex] == (int)Direction.Negative && this.CounterStatistics.IncrementalCount > 0))
                {
                    // A pulse away from the recorded limit direction clears the flag at once,
                    // allowing motion back out of the limit.
                    enterMulTimes = 0;
                    //清除标志
                    LimitAxisIndexs[AxisIndex] = 0;
                }
                else
                {
                    enterMulTimes = 0;
                }
            }
        }

        /// <summary>
        /// Sets every per-axis overtravel flag to 0, meaning no recorded limit.
        /// </summary>
        private void ResetLimitAxises()
        {
            for (int i = 0; i < LimitAxisIndexs.Length; i++)
            {
                LimitAxisIndexs[i] = 0;
            }
        }

        #region IMCTaskStatus 成员

        /// <summary>
        /// 回调方式处理命令
        /// </summary>
        /// <param name="commandPtr"></param>
        /// <returns></returns>
        public override unsafe bool Process(IntPtr commandPtr)
        {
            // Only an End command changes state, setting the channel Idle; every command returns
            // true.
            CommandHeader* commandHeader = (CommandHeader*)commandPtr.ToPointer();

            if (commandHeader->CommandType == CommandType.End)
            {
                Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop, 0);
            }
            return true;
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            // Entering on a simulated device throws before any state is reset or any handler is
            // subscribed.
            if (Owner.Owner.Device.IsSimulation)
            {
                throw new ArgumentException(Resources.Exception_SimulateDontSuppertHW);
            }
            UpdateHandwheel();
            // Clears counts taken before entry so earlier wheel turns do not move the axis.
            this.CounterStatistics.Update();
            enterMulTimes = 0;
            ResetLimitAxises();//真正临界点控制
            forbiddenCounter = false;

            // Unsubscribing first keeps a repeated entry from adding the handler twice.
            Owner.ChannelMotionChanged -= new EventHandler<ChannelMotionChangedEventAgrs>(OnOwnerChannelMotionChanged);
            Owner.ChannelMotionChanged += new EventHandler<ChannelMotionChangedEventAgrs>(OnOwnerChannelMotionChanged);
            base.OnEntered(sender, e);
        }

        protected override bool OnLeaveImplement(bool normal)
        {
            //线程无脉冲缓存
            if (!normal)
            {
                // An abnormal leave clears IsLeaving and returns false without calling the base; a
                // normal leave calls the base with false.
                IsLeaving = false;
                return false;
            }
            return base.OnLeaveImplement(false);
        }

        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // Blocks new pulses while leaving, so only displacement already pending is finished.
            forbiddenCounter = true;
            base.OnLeaving(sender, e);
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            base.OnLeft(sender, e);
            // The counter is cleared after the base OnLeft has run, dropping pulses from the
            // leaving period before counting is enabled again.
            this.CounterStatistics.Update();//手轮正反计数统一清0
            forbiddenCounter = false;

            Owner.ChannelMotionChanged -= new EventHandler<ChannelMotionChangedEventAgrs>(OnOwnerChannelMotionChanged);
        }

        protected override void SendAxisMotion()
        {
            // The overspeed flag is kept only while the channel is not Idle, so the next overrun
            // after Idle logs again.
            isOverspeed = isOverspeed && Owner.ChannelState != ChannelState.Idle;
            for (int j = 0; j < Owner.Axes.Length; j++)
            {
                // Writes one value per axis each cycle, including zero for axes that are not
                // moving, in axis order.
                Owner.WriteMotion(j, GetDisplacementOnNextStep((HandWheelMotionInterpolator)interpolators[j]), ShareDownFifoType.Normal);
            }
        }

        #endregion
        #endregion
    }
}
