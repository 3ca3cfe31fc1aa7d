/*
 * Base for channel motions that run a machining program through the motion support layer's Task
 * component (OwnerTask). Entering makes the motion current on both the channel and the Task.
 * Interpreter commands reach the channel through WriteFifo, which first lets ParserCommand
 * handlers veto them and then splits motion displacements across the axis FIFOs. A leave goes
 * through OnLeaveImplement: it stops the Task, waits for the channel FIFOs to drain (inline or on
 * a background delegate), then runs End, which sets the final channel state and raises Left and
 * NextReady. IsLeaving keeps a second leave from starting while one is in progress.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Threading;
    using System.Diagnostics;
    using System.Collections.Generic;
    using Bravevia.Utility;

    /// <remarks
    /// 此通道上运行机床的加工程序抽象类。
    /// 部分协议：
    /// 1。通过调用ParserCommand事件说明当前的运动支持层G指令解析协议。
    /// *现在在AbstractTask运动支持层G指令有两种方式实现：
    /// *第一：字符串的方式，通过返回指令字符串的方式来说明当前指令，例如：GOTO10，GOTO10指令就表示G93具体运动。返回的字符串是从com-head至com-tail之间的串
    /// *第二：C++指令的引用方式，通过还回一个非零的指令来说明当前G指令类型，例如：指令M00的指令定义中总有一个指令标识，
    /// * 那么如果这个指标被watch成功（注册了相应），MotionReal处理这个指令引发观察逻辑。这个指令标识0表示还回的是一个字符串，否则是
    /// * 这个标识的引用。
    /// </remarks
    public abstract class AbstractTaskMotion : AbstractMotion, ITaskMotion
    {
        #region 字段
        /// <summary>
        /// Backing field for ParserCommand. It is changed only through the compare-exchange loops
        /// in the add and remove accessors, and it is read once into a local before raising.
        /// </summary>
        private TaskParserCommand parserCommand;
        /// <remarks
        /// 解析命令的事件参数
        /// </remarks
        private TaskParserCommandEventAgrs taskParserCommandEventAgrs = new TaskParserCommandEventAgrs();
        #endregion

        #region 属性
        /// <remarks
        /// 运动支持层的Task对象
        /// </remarks
        public AbstractTask OwnerTask { get; set; }

        /// <remarks
        /// 判断当前映射通道是否处于运行状态
        /// </remarks
        public override bool IsBusy
        {
            get
            {
                // Busy if either the Task still reports work or the channel state counts as
                // running. A Task that is already idle on a running channel still counts as busy.
                return !OwnerTask.IsIdle || ChannelStateHelper.IsRunning(Owner.ChannelState);
            }
        }
        #endregion

        #region 方法
        /// <remarks
        /// 1。获取运动支持层的Task组件。
        /// </remarks
        public override void Initialize()
        {
            // The Task is looked up under the name "Task" and stored before base initialization.
            // TaskReal subscribes to OwnerTask events after calling this, so it relies on this
            // assignment.
            OwnerTask = RefComponentManager.GetComponent<AbstractTask>("Task", true);
            base.Initialize();
        }

        /// <remarks
        /// 通道状态改变事件
        /// </remarks
        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // While this motion is not entered, state changes are ignored, including the base
            // handling below.
            if (!IsEntered)
            {
                return;
            }

            // Emergency stop, or a lock from leaving the limits, forces an abnormal leave. The
            // Task is stopped first. If a leave is already under way, there is a 100 ms pause
            // before BeginLeave(false).
            if (e.NewState == ChannelState.Estop || (e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit))
            {
                TryStopTask();
                if (IsLeaving)
                {
                    Thread.Sleep(100);
                }

                BeginLeave(false);
            }

            // Base handling runs after any forced leave has been started.
            base.ProcessChannelStateChanged(sender, e);
        }

        /// <remarks
        /// 进入运动处理：设置通道和Task的当前运动。
        /// </remarks
        protected override void OnEntered(object sender, EventArgs e)
        {
            // Both the channel and the Task record this motion as current. Base OnEntered is not
            // called.
            Owner.CurrentMotion = this;
            OwnerTask.CurrentMotion = this;
        }

        /// <remarks
        /// 强行退出运动
        /// </remarks
        public override void ForceLeaving()
        {
            // The channel is locked with BeforeRun only when the Task actually stopped. The
            // buffers are cleared in both cases.
            if (TryStopTask())
            {
                Owner.SetState(ChannelState.Lock, PromptType.BeforeRun);
            }

            ClearChannelBuffer();
        }
        /// <summary>
        /// Calls Stop on the Task every 50 ms until it reports idle, and returns true at once if it
        /// is already idle. After 2001 attempts (about 100 s of sleeping) it logs an error and
        /// returns false with the Task still not idle.
        /// </summary>
        protected bool TryStopTask()
        {
            int tickCount = 0;

            while (!OwnerTask.IsIdle)
            {
                OwnerTask.Stop();
                tickCount++;
                Thread.Sleep(50);
                if(tickCount>2000)
                {
                    Log.LogEvent("o.aatmtst", LogLevel.Error, "Manual motion leave from TryStopTask timeout");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the background delegate started by OnLeaveImplement and polls CanWaitLeave
        /// roughly every 10 ms. After 10001 polls (at least about 100 s) it logs, queues
        /// ForceLeaving through Application.BeginCall and returns false. The completion callback
        /// that posts End runs whichever way it returns.
        /// </summary>
        private bool WaitLeave()
        {
            Action call = () =>
                {
                    ForceLeaving();
                };

            int count = 0;

            while (CanWaitLeave())
            {
                Thread.Sleep(10);
                count++;
                if (count > 10000)
                {
                    Log.LogEvent("o.ammNormal", LogLevel.Error, "Manual motion leave from Normal");
                    MCRuntime.Instance.Application.BeginCall(call, null);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Final step of every leave, run inline or through Application.BeginCall. It stops the
        /// Task and brings a still-running channel to Idle through Lock. If the channel can then
        /// stop, it sets the end state; otherwise it forces the leave.
        /// </summary>
        private void End(bool normal)
        {
            TryStopTask();
            
            // A running channel is locked, its buffer cleared, and it is set to Idle with
            // StopFeedStop, so the test below sees the Idle state.
            if (ChannelStateHelper.IsRunning(Owner.ChannelState))
            {
                Owner.SetState(ChannelState.Lock, PromptType.StopFeedStop);
                ClearChannelBuffer();
                Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
            }

            if (Owner.PromptType == PromptType.PauseOnZeroFrp || ChannelStateHelper.CanStop(Owner.ChannelState))
            {
                // Second stop loop with the same 50 ms period and 2001-attempt limit as
                // TryStopTask. Here a timeout only logs, and End continues.
                int tickCount = 0;
                while (!OwnerTask.IsIdle)
                {
                    OwnerTask.Stop();
                    tickCount++;
                    Thread.Sleep(50);

                    if (tickCount > 2000)
                    {
                        Log.LogEvent("o.aatmtst", LogLevel.Error, "Manual motion leave from TryStopTask timeout");
                        break;
                    }
                }

                // Buffers are cleared in both branches. Only a channel that is neither in
                // emergency stop nor locked moves to Idle: StopNormal for a normal leave,
                // StopFeedStop otherwise.
                if (ChannelStateHelper.IsEstop(Owner.ChannelState) || ChannelStateHelper.IsLock(Owner.ChannelState))
                {
                    ClearChannelBuffer();
                }
                else
                { 
                    ClearChannelBuffer();
                    if (normal)
                    {
                        Owner.SetState(ChannelState.Idle, PromptType.StopNormal);
                    }
                    else
                    { 
                        Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                    }
                }
                
                // A lock caused by leaving the limits or by LockWPTimeOut does not outlast the
                // motion; it becomes Idle with StopFeedStop.
                if (ChannelStateHelper.IsLock(Owner.ChannelState)
                && Owner.PromptType == PromptType.LockOutOfLimit)
                {
                    Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                }

                if (ChannelStateHelper.IsLock(Owner.ChannelState)
                && Owner.PromptType == PromptType.LockWPTimeOut)
                {
                    Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                }
            }
            else
            {
                // If the channel state allows no stop, End forces the leave and logs an error
                // instead of setting an end state.
                ForceLeaving();
                Log.LogEvent("o.ammEnd", LogLevel.Error, "Current Channel's State is Not Invalid");
            }

            // IsEntered is cleared before Left is raised. IsLeaving is cleared before NextReady,
            // which SimpleTaskManager uses to start a repeat run, so its handlers see the leave as
            // finished.
            IsEntered = false;
            OnRaiseLeft(normal);
            RestoreChannelFrame();
            IsLeaving = false;
            OnRaiseNextReady(normal);
        }

        /// <summary>
        /// Decides whether a leave must keep waiting. It returns false at once if the channel can
        /// stop or is paused with PauseOnZeroFrp. Otherwise it returns true while the Task is not
        /// idle or any of these still holds entries: the Normal, Jiggle or Pause down FIFO, or the
        /// Normal up FIFO.
        /// </summary>
        private bool CanWaitLeave()
        {
            if (ChannelStateHelper.CanStop(Owner.ChannelState) || Owner.PromptType == PromptType.PauseOnZeroFrp)
            {
                return false;
            }

            if (OwnerTask.IsIdle || ChannelStateHelper.IsRunning(Owner.ChannelState))
            {
                Thread.Sleep(10);
            }

            return
                !OwnerTask.IsIdle
            || Owner.GetDownChannelFifo(ShareDownFifoType.Normal).GetCount() > 0
            || Owner.GetDownChannelFifo(ShareDownFifoType.Jiggle).GetCount() > 0
            || Owner.GetDownChannelFifo(ShareDownFifoType.Pause).GetCount() > 0
            || Owner.GetUpChannelFifo(ShareUpFifoType.Normal).GetCount() > 0;
        }

        /// <summary>
        /// Gives the channel a short chance to drain: up to 21 polls with 10 ms sleeps (a little
        /// over 0.2 s), then one last check. True means the leave still has to wait.
        /// </summary>
        private bool TryWaitEnd()
        {
            int tickCount = 0;
            while (CanWaitLeave())
            {
                tickCount++;
                Thread.Sleep(10);
                if (tickCount > 20)
                {
                    break;
                }
            }

            return CanWaitLeave();
        }

        /// <remarks
        /// 通用离开运动处理
        /// 如果运动正在被执行，暂停。
        /// 如果没有运动正在被执行但运动支持层的FIFO还有数据那么不能离开。
        /// 如果没有运动正在被执行运动支持层的FIFO没有数据那么可以离开。
        /// </remarks
        protected override bool OnLeaveImplement(bool normal)
        {
            // A leave already in progress is reported as accepted, and no second leave starts.
            if (IsLeaving)
            {
                return true;
            }

            IsLeaving = true;
            OnRaiseLeaving(normal);

            // An abnormal leave pauses a running channel before stopping the Task. If the Task
            // does not reach idle, the channel is locked and the leave is refused, so a later
            // leave tries again.
            if (!normal)
            {
                if (ChannelStateHelper.IsRunning(Owner.ChannelState))
                {
                    Owner.Pause();
                }

                if (!TryStopTask())
                {
                    Owner.SetState(ChannelState.Lock, PromptType.BeforeRun);
                    Log.LogEvent("o.aatml1", LogLevel.Error, "Manual motion leave from Lock");
                    IsLeaving = false;
                    return false;
                }
            }

            // If waiting is still needed, WaitLeave runs on a thread-pool delegate and its
            // completion callback posts End(normal) through BeginCall; otherwise End runs on the
            // calling thread. True is returned either way, so the motion may still be leaving
            // afterwards.
            Action act = ()=>
                {
                    WaitLeave();

                };

            if (TryWaitEnd())//增加循环是为了避免运动正好在逻辑判断的空档中
            {
                act.BeginInvoke(ar =>
                    {
                        MCRuntime.Instance.Application.BeginCall(new Action<bool>(End), normal);
                    }, this);
            }
            else
            {
                End(normal);
            }

            return true;
        }

        /// <remarks
        /// 准备开始运行。
        /// </remarks
        protected virtual void OnPrepareStart()
        {
            // Inserts empty start and stop code. TaskReal overrides this with its StartGCode and
            // StopGCode.
            OwnerTask.InsertCodeParse(string.Empty, string.Empty);
        }

        /// <remarks
        /// 以加工方式运行一段代码（存储代码的任务动作进入时）。
        /// </remarks
        protected void StartCode(string code)
        {
            // Steps run in this order: check the Task is idle, make this motion current on channel
            // and Task, insert start and stop code, switch the Task to machining, then run the
            // given code.
            OwnerTask.VerifyIdle();
            Owner.CurrentMotion = this;
            OwnerTask.CurrentMotion = this;
            OnPrepareStart();
            OwnerTask.SetMachining();
            // A failed start throws.
            if (!OwnerTask.Start(code))
            {
                throw new NotSupportedException(Properties.Resources.Exception_NamedSonProgramHasNotRun);
            }
        }

        /// <remarks
        /// 1。触发解析指令的事件参数。
        /// </remarks
        protected virtual bool OnRaiseParserCommand(IntPtr commandPtr)
        {
            // The field is read once, so a concurrent removal cannot change the handler list
            // between the null check and the call.
            TaskParserCommand delegates = this.parserCommand;
            if (delegates != null)
            {
                // One argument object is reused for every command, and IsProcessed is reset here.
                // Handlers must leave it true or the command is rejected. With no handlers
                // attached, every command passes.
                taskParserCommandEventAgrs.IsProcessed = false;
                taskParserCommandEventAgrs.Command = commandPtr;
                delegates(this, taskParserCommandEventAgrs);

                if (!taskParserCommandEventAgrs.IsProcessed)
                {
                    return false;
                }
            }

            return true;
        }

        /// <remarks
        /// 语句命令事件
        /// </remarks
        public event TaskParserCommand ParserCommand
        {
            // The combined delegate is stored only if the field still holds the value that was
            // read; otherwise the loop rereads and retries, so concurrent add and remove calls
            // lose no update.
            add
            {
                TaskParserCommand old;
                do
                {
                    old = parserCommand;
                    var news = (TaskParserCommand)Delegate.Combine(old, value);
                }
                while (old != Interlocked.CompareExchange<TaskParserCommand>(ref parserCommand, (TaskParserCommand)Delegate.Combine(old, value), old));
            }
            // Removal uses the same compare-exchange retry loop as add.
            remove
            {
                TaskParserCommand old;
                do
                {
                    old = parserCommand;
                    var news = (TaskParserCommand)Delegate.Remove(old, value);
                }
                while (old != Interlocked.CompareExchange<TaskParserCommand>(ref parserCommand, (TaskParserCommand)Delegate.Remove(old, value), old));
            }
        }

        /// <remarks
        /// 将解释器的指令写入通道的FIFO：先引发 ParserCommand 事件；运动指令（CommandMotion 之后
        /// 为通道各轴的位移，单位毫米）的位移写入各轴FIFO，其余指令原样写入通道FIFO。
        /// FIFO已满时返回 false，调用者稍后重试同一指令。
        /// </remarks
        public virtual unsafe bool WriteFifo(IntPtr commandPtr)
        {
            // A command not marked as processed by the ParserCommand handlers is not written, and
            // false is returned just as for a full FIFO.
            if (!OnRaiseParserCommand(commandPtr))
            {
                return false;
            }
            CommandHeader* header = (CommandHeader*)commandPtr.ToPointer();
            // Only down commands larger than CommandMotion carry trailing axis displacements.
            // Everything else, including a bare CommandMotion, is written to the channel
            // unchanged.
            if (header->CommandType != CommandType.Down || header->Size <= sizeof(CommandMotion))
            {
                return Owner.Write(header);
            }

            // A copy of the motion header is made with Size cut to sizeof(CommandMotion), so
            // CanWrite and EndWriteMotion see the command without its displacement array.
            CommandMotion motion = *(CommandMotion*)header;
            motion.Header.Size = (ushort)sizeof(CommandMotion);
            // Space is checked before BeginWriteMotion, so a full FIFO returns false before any
            // axis value is written.
            if (!Owner.CanWrite(&motion.Header))
            {
                return false;
            }
            // Displacements follow the CommandMotion struct as one double per axis, and the count
            // comes from Owner.Axes.Length. With three axes they are read at
            // sizeof(CommandMotion), +8 and +16 bytes.
            double* displacements = (double*)((byte*)header + sizeof(CommandMotion));
            Owner.BeginWriteMotion();
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                Owner.WriteMotion(i, displacements[i]);
            }
            return Owner.EndWriteMotion(&motion.Header);
        }

        /// <remarks
        /// 1。解析加工程序的指令。
        /// </remarks
        public override bool Process(IntPtr commandPtr)
        {
            // base.Process runs only after the Task has accepted the command. If the Task returns
            // false, base.Process is skipped.
            return OwnerTask.Process(commandPtr) && base.Process(commandPtr);
        }
        #endregion
    }
}
