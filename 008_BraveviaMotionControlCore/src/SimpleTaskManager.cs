/*
 * Tracks one channel's machining runs and repeats them. When a task motion enters, the start time,
 * the summed axis distance and the channel's TotalTime are recorded as baselines. Elapsed time,
 * remaining time, distance and work count are derived from these, and leaves reset them. When the
 * real motion finishes, RepeatEnter lowers Count and, after a normal end, runs NextStart on a
 * background delegate, which waits Internal seconds and enters the motion again. Statistic add-ins
 * configured with this manager's Name receive the same events through ForEach.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Bravevia.Utility;

    /// <remarks
    /// 最简化加工管理器
    /// 预留层
    /// 当成为System.Object的时候就相当于copy原来的object了
    /// 部分协议：
    /// 1。设置重复加工的次数
    /// 2。设置加工完成后的停顿时间
    /// 3。设置抽象数据层：已经完成的时间、已经完成的路径
    /// 4。拥有一个公共的方法用于根据某个条件判断加工是否已经完成
    /// 5。拥有一个属性用来描述当前加工是否已经完成
    /// 6。当要需要什么信息的时候用NotifyEvent出去 leftEvent 。。while
    /// 7。输出路径上的临时数据
    /// 8。支持外部附加扩展监视起来的接口
    /// 9。记录加工开始的时间
    /// 10。在执行重复加工的时候启动延长次数。
    /// 11。 可以附加加工监视实现
    /// 通过Owner的循环计算绝对值距离实现，非运动类操作，（使用taskmotion的id）
    /// 通道机床本身的轨迹坐标来时实现
    /// 通过Owner的循环计算绝对值距离
    /// </remarks
    public class SimpleTaskManager : MCAbstractComponentCollection<SimpleTaskManager, Channel>
    {
        #region 字段

        /// <remarks
        /// 重复加工的次数
        /// </remarks
        private int count;
        /// <summary>
        /// Baselines for distance and channel TotalTime, read and written only through Interlocked
        /// in the properties below.
        /// </summary>
        private double beginAbsoluteDistance;
        private long beginTotalTime;

        /// <summary>
        /// Set to NextStart in Configure and started with BeginInvoke by RepeatEnter for each
        /// repeat.
        /// </summary>
        protected Action onAction;

        /// <remarks
        /// 实加工运动
        /// </remarks
        protected AbstractTaskMotion taskMotion;

        /// <remarks
        /// 仿真运动
        /// </remarks
        protected AbstractTaskMotion simulationMotion;
        #endregion
        #region 构造

        /// <remarks
        /// 构造函数
        /// </remarks
        public SimpleTaskManager()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Pause between repeated runs, in seconds, default 10. NextStart sleeps Internal * 1000
        /// ms, so 10 gives 10000 ms.
        /// </summary>
        private double interval = 10;

        public SimpleTaskManager(string name)
        {

        }

        #endregion

        #region 属性

        /// <remarks
        /// 重复加工次数
        /// </remarks
        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                // An unchanged value returns before the range check. Any other value outside
                // 0..99999 throws ParameterRangeOutOfArgumentException. RepeatEnter lowers it by
                // one per finished run.
                if (count == value)
                {
                    return;
                }

                if (value < 0 || value > 99999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 99999);
                }

                count = value;
            }
        }

        /// <remarks
        /// 两次进入加工的时间间隔，单位秒
        /// </remarks

        public double Internal
        {
            get
            {
                return interval;
            }

            set
            {
                // The accepted range is 0.001 to 1000 seconds, and an unchanged value returns
                // before the check.
                if (interval == value)
                {
                    return;
                }

                if (value < 0.001 || value > 1000)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, 1000);
                }

                interval = value;
            }            
        }

        /// <remarks
        /// 判定重复功能是否被激活
        /// </remarks
        public bool IsSimpleTMEntered
        {
            get;
            set;
        }

        #region 数据计算逻辑

        /// <summary>
        /// Sum of Owner.GetAbsoluteDistance over all axes. CurrentTaskDistance subtracts the
        /// baseline taken when a task motion entered.
        /// </summary>
        private double GetCurrentChannelAbsoluteDistance()
        {
            double distance = 0.0;
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                distance += Owner.GetAbsoluteDistance(i);
            }
            
            return distance;
        }

        /// <remarks
        /// 可以通过这个属性与CurrentDistance一起计算当前任务消耗的路径
        /// </remarks
        public double BeginAbsoluteDistance
        {
            get
            {
                // CompareExchange with 0 as both value and comparand returns the field without
                // changing it, giving an atomic read of the double.
                return Interlocked.CompareExchange(ref beginAbsoluteDistance, 0, 0);
            }

            set
            {
                Interlocked.Exchange(ref beginAbsoluteDistance, value);
            }
        }

        /// <remarks
        /// 当前消耗的加工路径，是绝对路径
        /// </remarks
        public virtual double CurrentTaskDistance
        {
            get
            {
                // After an abnormal leave the baseline is 0, so this then returns the full summed
                // distance.
                return GetCurrentChannelAbsoluteDistance() - BeginAbsoluteDistance;
            }
        }

        /// <remarks
        /// 加工开始时间
        /// </remarks
        public DateTime StartTime
        {
            get;
            set;
        }

        /// <remarks
        /// 当前过程开始的钻机床的总时间
        /// </remarks
        public long BeginTotalTime
        {
            get
            {
                return Interlocked.CompareExchange(ref beginTotalTime, 0, 0);
            }

            set
            {
                Interlocked.Exchange(ref beginTotalTime, value);
            }
        }

        /// <remarks
        /// 加工运行时间
        /// 开始时间为0
        /// </remarks
        public virtual long CurrentTotalTime
        {
            get
            {
                // Channel TotalTime minus the baseline. The baseline is reset on entry, on every
                // leave, and when the channel switches to the real task motion.
                return Owner.TotalTime - BeginTotalTime;
            }
        }

        /// <remarks
        /// 剩余时间
        /// </remarks
        public virtual long RemaindTime
        {
            get
            {
                // Zero unless a task motion is current and a statistic record exists. Otherwise it
                // is the record's TotalTime minus elapsed time, clamped at 0.
                TaskStatisticRecord record = CurrentRecord;
                if (!IsCurrentMotion() || record == null)
                {
                    return 0;
                }

                long remaindTime = record.TotalTime - CurrentTotalTime;
                return remaindTime > 0 ? remaindTime : 0;
            }
        }

        /// <remarks
        /// 当前加工消耗的时间
        /// </remarks
        public TimeSpan TotalRuntimeTime
        {
            get
            {
                if (!IsCurrentMotion())
                {
                    return new TimeSpan();
                }

                // The elapsed TotalTime difference is divided by 1000 and used as milliseconds,
                // e.g. 2500000 gives 2500 ms. Negative results become 0.
                long ms = CurrentTotalTime / 1000;
                return TimeSpan.FromMilliseconds(ms < 0 ? 0 : ms);
            }
        }

        /// <remarks
        /// 剩余加工所需要时间
        /// </remarks
        public TimeSpan RemaindTotalTime
        {
            get
            {
                TaskStatisticRecord record = CurrentRecord;

                if (!IsCurrentMotion() || record == null)
                {
                    return TimeSpan.Zero;
                }

                // Uses the same scaling as TotalRuntimeTime, applied to the record's TotalTime
                // minus elapsed time.
                long ms = (record.TotalTime - CurrentTotalTime) / 1000;
                return TimeSpan.FromMilliseconds(ms < 0 ? 0 : ms);
            }
        }

        /// <remarks
        /// 获取第一个统计组件的当前记录
        /// </remarks
        public TaskStatisticRecord CurrentRecord
        {
            get
            {
                TaskStatisticRecord current = null;
                // The null-coalescing keeps the first non-null record in component order; later
                // components cannot replace it.
                ForEach(d => current = current ?? d.CurrentRecord);
                return current;
            }
        }

        private bool IsCurrentMotion()
        {
            // True while the channel's current motion is either the real or the simulation task
            // motion. The runtime and remaining-time figures return zero otherwise.
            if (Owner.CurrentMotion == taskMotion || Owner.CurrentMotion == simulationMotion)
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <remarks
        /// 当前运行的任务
        /// </remarks
        public AbstractMotion CurrentMotion
        {
            get;
            protected set;
        }

        /// <remarks
        /// 工件计数开始计时
        /// </remarks
        public int BeginWorkcount
        {
            get;
            set;
        }

        /// <remarks
        /// 加工数目
        /// </remarks
        public int CurrentWorkcount
        {
            get
            {
                // Work count since the baseline taken at the last file load or unload. It is 0
                // when no real task motion or Task is configured.
                if (taskMotion== null || taskMotion.OwnerTask == null)
                {
                    return 0;
                }

                return taskMotion.OwnerTask.WorkCount - BeginWorkcount;
            }
        }

        /// <remarks
        /// 当前加工进度
        /// </remarks
        public virtual double DonePercent
        {
            get
            {
                // Progress as a fraction, CodePosition / TaskEndPostion, e.g. 500 / 2000 = 0.25.
                // It is 0 unless a task motion is current, a file is loaded and the end position
                // is positive, which also rules out division by zero.
                if (taskMotion == null || taskMotion.OwnerTask == null || !IsCurrentMotion()
                    || taskMotion.OwnerTask.CodeFileInformation == null || !taskMotion.OwnerTask.CodeFileInformation.IsLoad
                    || taskMotion.OwnerTask.CodeFileInformation.TaskEndPostion <= 0)
                {
                    return 0;
                }

                return (1.0 * taskMotion.OwnerTask.CodePosition) / taskMotion.OwnerTask.CodeFileInformation.TaskEndPostion;
            }
        }

        /// <remarks
        /// 当前加工任务运行到的G代码的行数
        /// </remarks
        public double FilePosition
        {
            get;
            protected set;
        }

        /// <remarks
        /// 是否是选段任务
        /// </remarks
        public bool IsSelection
        {
            get;
            protected set;
        }

        /// <remarks
        /// 是否是恢复加工任务
        /// </remarks
        public bool IsResume
        {
            get;
            set;
        }

        /// <remarks
        /// 是否是仿真加工任务
        /// </remarks
        public bool IsSimulation
        {
            get;
            set;
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // State nodes expose the derived figures under this manager's Name. Count gets two
            // setters: one through the range-checked property and one writing the field directly.
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.State.Create(Name);
            node.CreateParamterNode<TimeSpan>("TotalRuntimeTime", () => TotalRuntimeTime);
            node.CreateParamterNode<TimeSpan>("RemaindTotalTime", () => RemaindTotalTime);
            node.CreateParamterNode<int>("CurrentWorkcount", () => CurrentWorkcount);
            node.CreateParamterNode<double>("DonePercent", () => DonePercent);
            node.CreateParamterNode<DateTime>("StartTime", () => StartTime);
            node.CreateParamterNode<double>("CurrentTaskDistance", () => CurrentTaskDistance);
            node.CreateParamterNode<bool>("IsSimpleTMEntered", () => IsSimpleTMEntered);
             node.CreateParamterNode<int>("Count",
                ParameterUnit.None,
                () => Count,
                d => Count = d,
                d => count = d,

                () => new ParameterProperty
                {
                    Name = Properties.Resources.Parameter_TaskRepeatCount_Name,
                    Desc = Properties.Resources.Parameter_TaskRepeatCount_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manager
                },
                null);

             // Internal is registered under the Parameter tree rather than State, with the same
             // pair of checked and direct setters.
             ParameterCategoryNode param = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            param.CreateParamterNode<double>("Internal",
                ParameterUnit.Time,
                () => Internal,
                d => Internal = d,
                d => interval = d,

                () => new ParameterProperty
                {
                    Name = Properties.Resources.Parameter_TaskRepeatInterval_Name,
                    Desc = Properties.Resources.Parameter_TaskRepeatInterval_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manager
                },
                null);

            // Only add-ins whose OwnerName attribute equals this manager's Name are built and
            // added. Every internal component is then initialized.
            List<IAddInType> types = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/Kernel/Channel/SimpleTaskManager", false);//获得全部加载项
            foreach (IAddInType type in types)
            {
                if (type.Element.Attributes["OwnerName"].Value != Name)
                {
                    continue;
                }

                MCAbstractComponent<SimpleTaskManager> annb = MCRuntime.Instance.AddIns.BuildAddIn(type) as MCAbstractComponent<SimpleTaskManager>;
                AddComponent(annb);
            }

            foreach (MCAbstractComponent<SimpleTaskManager> button in InternalComponents)
            {
                button.Initialize();
            }
        }

        /// <remarks
        /// 对SimpleTaskManagerConnect的内部元素进行初始化
        /// 1。ChannelMotionChanged事件中如果吐过前面的运动类的ID目前已经挣钱变的话则需要重置BeginTotalTime成下面的一个类操作
        /// 例如：原来的运动是一个加工运动现在的运动是一个回参运动，这时候要考虑的问题是：如果当前的加工任务没有结束则回参结束后会继续逆推的顺序读入剩余的加工
        /// 指令过程，那么要基于前推的时间点继续平推会贯，因此BeginTotalTime不进行刷新。相反如果把模式：自动中用功能：JOG中的正方向移动到预选的条件编程选定的
        /// 坐标进行了定位之后又把模式：自动中的功能：自动中的功能：选段加工运行了，那么这时候当前的点位置就不是调用选段加工任务的当前位置的，而是定位到的
        /// 前选次数：根据填入的值，超限后将停止加工
        /// 2。对taskMotion的Entering\Left事件进行监视
        /// 3。绑定taskMotion的Entering\Left\NextReady\OwnerTask.FileLoaded\OwnerTask.FileUnloaded事件进行监控,监控运动状态数据和运动支持层的状态
        /// 4。配置内部组件
        /// </remarks
        public override void Configure()
        {
            // Baselines are fed by channel motion changes, entry to and leaving of both task
            // motions, and file load and unload on the real motion's Task.
            Owner.ChannelMotionChanged += OnOwnerChannelMotionChanged;

            taskMotion = RefComponentManager.GetComponent<AbstractTaskMotion>("TaskMotion", false);
            simulationMotion = RefComponentManager.GetComponent<AbstractTaskMotion>("SimulationMotion", false);

            // If either motion is not configured, its events are simply not hooked.
            if (simulationMotion != null)
            {
                simulationMotion.Entering += taskMotionEntering;
                simulationMotion.Left += taskMotionLeft;
            }

            if (taskMotion != null)
            {
                taskMotion.Entering += taskMotionEntering;
                taskMotion.Left += taskMotionLeft;
                // NextReady is hooked only on the real motion, so simulation runs never repeat.
                taskMotion.NextReady += OnOwerTaskMotionNextReady;

                taskMotion.OwnerTask.FileLoaded += OwnerTaskFileLoaded;
                taskMotion.OwnerTask.FileUnloaded += OwnerTaskFileUnloaded;
            }

            onAction = NextStart;

            foreach (MCAbstractComponent<SimpleTaskManager> component in InternalComponents)
            {
                component.Configure();
            }
        }
        
        private void OnOwerTaskMotionNextReady(object sender, MotionNextReadyEventArgs e)
        {
            RepeatEnter(e.Normal);
        }

        private void OnOwnerChannelMotionChanged(object sender, ChannelMotionChangedEventAgrs e)
        {
            // Switching the channel to the real task motion resets the time baseline. Switches to
            // other motions keep it, so an interrupted run keeps counting from its earlier start.
            if (e.NewMotion == taskMotion)//只有手动自动且正常加工程序是在此进入
            {
                BeginTotalTime = Owner.TotalTime;
            }            
        }

        private void OwnerTaskFileUnloaded(object sender, EventArgs e)
        {
            // Load and unload both reset the work-count baseline to the Task's current WorkCount,
            // so CurrentWorkcount starts from 0.
            BeginWorkcount = taskMotion.OwnerTask.WorkCount;
            ForEach(new Action<TaskStatisticAbstract>(d => d.OwnerTaskFileUnloaded()));
        }

        private void OwnerTaskFileLoaded(object sender, FileLoadEventAgrs e)
        {
            BeginWorkcount = taskMotion.OwnerTask.WorkCount;
            ForEach(new Action<TaskStatisticAbstract>(d => d.OwnerTaskFileLoaded(e.FileName)));
        }

        private void taskMotionLeft(object sender, MotionLeaveEventAgrs e)
        {
            // Statistic components learn whether the leave was normal and whether the sender was
            // the real motion. Every leave resets the time baseline; only an abnormal leave also
            // zeroes the distance baseline.
            ForEach(new Action<TaskStatisticAbstract>(d => d.TaskMotionLeft(e.Normal, sender == taskMotion)));
            if (e.Normal)
            {
                BeginTotalTime = Owner.TotalTime;
            }
            else
            {
                BeginAbsoluteDistance = 0;
                BeginTotalTime = Owner.TotalTime;
                
            }

            IsResume = false;
            IsSelection = false;
            IsSimulation = false;
            // FilePosition is taken from the leaving motion's LineNoFrom when that motion supports
            // selections.
            AbstractTaskMotionWithSelection tm = sender as AbstractTaskMotionWithSelection;
            if (tm != null)
            {
                FilePosition = tm.LineNoFrom;
            }
        }

        private void taskMotionEntering(object sender, EventArgs e)
        {
            // Baselines are taken at entry. IsSimpleTMEntered is set only for the real motion, not
            // for simulation.
            StartTime = DateTime.Now;
            BeginAbsoluteDistance = GetCurrentChannelAbsoluteDistance();
            BeginTotalTime = Owner.TotalTime;

            IsSimulation = sender == simulationMotion;
            CurrentMotion = sender as AbstractTaskMotion;
            if (!IsSimulation)
            {
                IsSimpleTMEntered = true;
            }

            AbstractTaskMotionWithSelection tmws = sender as AbstractTaskMotionWithSelection;
            // IsSelection and IsResume copy flags that StartSelection and TaskReal.Resume set
            // before calling Enter.
            IsSelection = tmws != null && tmws.IsSelection;
            
            TaskReal tr = sender as TaskReal;
            IsResume = tr != null && tr.IsResuming;

            ForEach(new Action<TaskStatisticAbstract>(d => d.taskMotionEntered()));
        }

        /// <remarks
        /// 枚举InternalComponents中的成员
        /// </remarks
        private void ForEach(Action<TaskStatisticAbstract> action)
        {
            // Only components deriving from TaskStatisticAbstract receive the action; the others
            // are skipped.
            foreach (MCAbstractComponent<SimpleTaskManager> component in InternalComponents)
            {
                if (component is TaskStatisticAbstract)
                {
                    TaskStatisticAbstract record = (TaskStatisticAbstract)component;
                    action(record);
                }
            }
        }

        /// <remarks
        /// 1。把剩余的重复加工次数减一
        /// 2。计数情况处理：当正常离开并且重复加工的计数和大于0那么action入队列进行再次加工，如果不是正常离开则计数清零
        /// </remarks
        private void RepeatEnter(bool normal)
        {
            // After a normal end, Count 3 becomes 2 and NextStart is queued, while Count 1 becomes
            // 0 and repetition stops. If the file is no longer loaded or the end was abnormal,
            // Count is set to 0 and IsSimpleTMEntered is cleared.
            if (Count > 0)
            {
                Count -= 1;
            }

            if (Count <= 0 || !taskMotion.OwnerTask.CodeFileInformation.IsLoad)
            {
                Count = 0;
                IsSimpleTMEntered = false;
                return;
            }

            if (normal)
            {
                // NextStart runs on a thread-pool thread, so the NextReady handler returns without
                // waiting for the pause.
                onAction.BeginInvoke(null, null);
                return;
            }

            Count = 0;//强制退出则清零
            IsSimpleTMEntered = false;
        }

        private void NextStart()
        {
            try
            {
                // Count is checked again after the pause, since its parameter node can change it
                // meanwhile.
                System.Threading.Thread.Sleep((int)(Internal * 1000));
                if (Count <= 0)
                {
                    Count = 0;
                    IsSimpleTMEntered = false;
                    Log.LogEvent("s.task.Manager", LogLevel.Information, "当前循环计数不大于0，不需要再次进入加工！ ");
                    return;
                }

                // A channel that is not Idle is polled every 100 ms, up to 50 times (about 5 s).
                // Once it is Idle, NextEnter is tried, and polling continues if that fails. If the
                // channel is still not Idle, the run is abandoned with a shown message.
                if (Owner.ChannelState != ChannelState.Idle)
                {
                    int tickCount = 0;
                    while (tickCount != 50)
                    {
                        System.Threading.Thread.Sleep(100);
                        tickCount++;
                        if (Owner.ChannelState == ChannelState.Idle)
                        {
                            if (!NextEnter(taskMotion))
                            {
                                continue;
                            }

                            return;
                        }
                    }
                    if (Owner.ChannelState != ChannelState.Idle)
                    {
                        Log.ShowEvent("s.task.Manager", LogLevel.Information, "当前通道不空闲，停止进入加工!");
                        IsSimpleTMEntered = false;
                        return;
                    }
                }

                int count = 0;
                bool entered;

                // Enter is retried every 10 ms. The loop stops when Count drops to 0 or after
                // 10001 failures (about 100 s), and both cases clear IsSimpleTMEntered.
                while (!(entered = taskMotion.Enter()))
                {
                    count++;
                    System.Threading.Thread.Sleep(10);
                    if (Count <= 0)
                    {
                        Log.LogEvent("s.task.Manager", LogLevel.Information, "当前循环计数不大于0，不需要再进入加工！");
                        IsSimpleTMEntered = false;
                        break;
                    }

                    if (count > 10000)
                    {
                        Log.ShowEvent("s.task.Manager", LogLevel.Information, "当前通道不空闲，停止进入加工!");
                        IsSimpleTMEntered = false;
                        break;
                    }

                }

                if (entered)
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                Log.LogEvent("s.task.Manager", LogLevel.Information, exception.Message);
                IsSimpleTMEntered = false;
            }
            // Reached when the entry loop ended without success or an exception was logged.
            // NextEnter then makes one last attempt, which it refuses if Count is 0.
            NextEnter(taskMotion);
        }

        /// <summary>
        /// Enters the motion only while Count is positive. Otherwise it zeroes Count, clears
        /// IsSimpleTMEntered, logs and returns false.
        /// </summary>
        private bool NextEnter(AbstractTaskMotion motion)
        {
            if (Count <= 0)//措施：在下一次加工的时候。 此时Count是有变化的所以必须再次检查
            {
                Count = 0;
                IsSimpleTMEntered = false;
                Log.LogEvent("s.task.Manager", LogLevel.Information, "当前循环计数不大于0，不需要再次加工！");
                return false;
            }

            return motion.Enter();
        }
    }
}
