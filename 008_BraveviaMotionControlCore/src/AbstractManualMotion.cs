/*
 * Generates manual motion by stepping one interpolator per axis on each multimedia-timer tick and
 * writing the resulting frames into the owner channel's down FIFO. OnEntered resets Counter and
 * subscribes the tick handler, and OnLeft unsubscribes it. While any interpolator is busy, OnStep
 * writes frames: a begin command comes before the first frame of a move, and an end command
 * follows once every interpolator goes idle. A leave first polls briefly for the channel and FIFOs
 * to drain; if they have, End runs at once, otherwise a background wait hands End back through the
 * application's BeginCall. An Estop, or a Lock with the LockOutOfLimit prompt, resets the
 * interpolators and forces a leave.
 */
using System;
using System.Linq;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public abstract class AbstractManualMotion : AbstractMotion
    {
        /// <summary>
        /// Busy while any interpolator still produces output or the channel reports running, so
        /// callers also wait for the channel to finish consuming frames.
        /// </summary>
        public override bool IsBusy
        {
            get { return IsInterpBusy || ChannelStateHelper.IsRunning(Owner.ChannelState); }
        }

        /// <summary>
        /// Stops at the first busy interpolator; an empty array yields false.
        /// </summary>
        protected virtual bool IsInterpBusy
        {
            get
            {
                bool isInterpBusy = false;
                for (int i = 0; i < this.interpolators.Length; i++)
                {
                    if (interpolators[i].IsBusy)
                    {
                        isInterpBusy = true;
                        break;
                    }
                }
                return isInterpBusy;
            }
        }

        /// <summary>
        /// Flags stamped into every motion frame by EndSendMotion; Build can replace them with the
        /// numeric MotionFlag attribute.
        /// </summary>
        MotionType motionflag = MotionType.Gxx | MotionType.First | MotionType.FrpIs100 | MotionType.G01;

        protected IManualInterpolator[] interpolators;

        /// <summary>
        /// Frames written since the last begin command; zero makes OnStep call UpdateSettings and
        /// SendMotionBegin before its next frame.
        /// </summary>
        protected uint Counter;

        /// <summary>
        /// Set only while OnStep's loop runs and cleared in its finally block; End polls it so
        /// buffers are not cleared during a write.
        /// </summary>
        protected bool IsOnSteping;

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            if (!base.Build(addInType, ref buildError))
            {
                return false;
            }
            var mflag = addInType.Element.GetAttribute("MotionFlag");
            if (!string.IsNullOrEmpty(mflag))
            {
                // byte.Parse throws on text that is not a number from 0 to 255, which escapes
                // Build.
                motionflag = (MotionType)byte.Parse(mflag);
            }
            return true;
        }

        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            if (!IsEntered)
            {
                return;
            }
            // && binds tighter than ||, so this matches any Estop, but a Lock only when its prompt
            // is LockOutOfLimit.
            if (e.NewState == ChannelState.Estop || e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit)
            {
                // Resetting first stops timer ticks from producing further frames before the leave
                // starts.
                OnInterpolatorReset();
                //fixed bug：时序原因，假如反向运行时处于IsLeaving，则应当等待或者使用循环引用
                if (this.IsLeaving)
                {
                    // A leave already under way makes OnLeaveImplement reject a new one, so this
                    // 100 ms pause gives it time to progress before BeginLeave is asked again.
                    System.Threading.Thread.Sleep(100);
                }
                BeginLeave(false);
            }
            base.ProcessChannelStateChanged(sender, e);
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            // Zero makes the first tick write a begin command; the handler stays attached only
            // until OnLeft removes it.
            Counter = 0;
            Owner.CurrentMotion = this;
            Owner.Owner.MultimediaTimer.Elapsed += this.OnMmTimerElapsed;
        }

        /// <summary>
        /// Fallback exit used when the waits time out: stops the interpolators, locks the channel
        /// with the BeforeRun prompt, then clears the buffers.
        /// </summary>
        public override void ForceLeaving()
        {
            this.OnInterpolatorReset();
            this.Owner.SetState(ChannelState.Lock, PromptType.BeforeRun);
            this.ClearChannelBuffer();
        }

        bool WaitLeave()
        {
            // Queued on the application rather than run on this background thread.
            Action action = () => { this.ForceLeaving(); };

            var index = 0;
            // Each round sleeps 10 ms here, plus up to 10 ms inside CanWaitLeave; past 10000
            // rounds (at least about 100 s) it gives up, queues ForceLeaving and returns false.
            while (CanWaitLeave())
            {
                System.Threading.Thread.Sleep(10);
                index++;
                if (index > 10000)
                {
                    Log.LogEvent("o.ammNormal", LogLevel.Information, "Manual motion leave from Normal");
                    MCRuntime.Instance.Application.BeginCall(action);
                    return false;
                }
            }

            return true;
        }

        void End(bool normal)
        {
            // Runs on the thread that started the leave, or through BeginCall after WaitLeave; it
            // always finishes by raising Left and NextReady.
            OnInterpolatorReset();
            if (ChannelStateHelper.IsRunning(Owner.ChannelState))
            {
                // A still-running channel is locked before its buffers are cleared and then set to
                // Idle, so no frames are consumed mid-clear.
                Owner.SetState(ChannelState.Lock, PromptType.StopFeedStop);
                ClearChannelBuffer();
                Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
            }
            // Stepping gets 200 rounds of 10 ms (about 2 s) to finish before ForceLeaving takes
            // over.
            if (ChannelStateHelper.CanStop(Owner.ChannelState) || Owner.PromptType == PromptType.PauseOnZeroFrp)
            {
                var index = 0;
                while (IsInterpBusy || IsOnSteping)
                {
                    index++;
                    System.Threading.Thread.Sleep(10);
                    if (index > 200)
                    {
                        this.ForceLeaving();
                        break;
                    }
                }
                // Both branches clear the buffers; only a channel that is neither estopped nor
                // locked is moved to Idle.
                if (ChannelStateHelper.IsEstop(Owner.ChannelState) || ChannelStateHelper.IsLock(Owner.ChannelState))
                {
                    ClearChannelBuffer();
                }
                else
                {
                    ClearChannelBuffer();
                    Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                }

                //连续锁定状态时重置状态
                if (ChannelStateHelper.IsLock(Owner.ChannelState) && Owner.PromptType == PromptType.LockOutOfLimit)
                {
                    Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                }
                //连续锁定状态时重置状态
                if (ChannelStateHelper.IsLock(Owner.ChannelState) && Owner.PromptType == PromptType.LockWPTimeOut)
                {
                    Owner.SetState(ChannelState.Idle, PromptType.StopFeedStop);
                }
            }
            else
            {
                //特殊问题需要先强制运动去除状态，然后清除Fifo
                this.ForceLeaving();
                // The message is logged after ForceLeaving, whatever state the channel was in.
                Log.LogEvent("o.ammEnd", LogLevel.Information, "Current Channel's State is Not Invalid");
            }

            // IsEntered is cleared before Left is raised so ProcessChannelStateChanged ignores
            // later state changes; IsLeaving is cleared before NextReady so a new leave can begin.
            IsEntered = false;
            this.OnRaiseLeft(normal);
            this.RestoreChannelFrame();//事实上IsNext=true时方可恢复与中断后的一致性
            IsLeaving = false;
            this.OnRaiseNextReady(normal);
        }

        bool CanWaitLeave()
        {
            // A stoppable channel, or one paused with PauseOnZeroFrp, needs no waiting.
            if (ChannelStateHelper.CanStop(Owner.ChannelState) || Owner.PromptType == PromptType.PauseOnZeroFrp)
            {
                return false;
            }

            // This 10 ms pause lets the channel consume frames before the FIFOs are counted.
            if (!IsInterpBusy || ChannelStateHelper.IsRunning(Owner.ChannelState))
            {
                System.Threading.Thread.Sleep(10);
            }

            // Still draining while any interpolator is busy or any of the three down FIFOs or the
            // normal up FIFO holds data.
            return IsInterpBusy ||
                   Owner.GetDownChannelFifo(ShareDownFifoType.Normal).GetCount() > 0 ||
                   Owner.GetDownChannelFifo(ShareDownFifoType.Jiggle).GetCount() > 0 ||
                   Owner.GetDownChannelFifo(ShareDownFifoType.Pause).GetCount() > 0 ||
                   Owner.GetUpChannelFifo(ShareUpFifoType.Normal).GetCount() > 0;
        }

        /// <summary>
        /// Polls up to 21 times (roughly 210 ms or more) and then checks again; true means still
        /// not drained.
        /// </summary>
        bool TryWaitEnd()
        {
            int count = 0;
            while (CanWaitLeave())
            {
                count++;
                System.Threading.Thread.Sleep(10);
                if (count > 20)
                {
                    break;
                }
            }
            return CanWaitLeave();
        }

        protected override bool OnLeaveImplement(bool normal)
        {
            // A second leave request while one is in progress returns false and changes nothing.
            if (IsLeaving)
            {
                return false;
            }

            this.IsLeaving = true;
            this.OnRaiseLeaving(normal);

            Action action = () => { this.WaitLeave(); };

            if (TryWaitEnd())
            {
                // Delegate BeginInvoke runs WaitLeave on a thread-pool thread (supported only on
                // .NET Framework); its callback posts End through BeginCall, even when WaitLeave
                // timed out.
                action.BeginInvoke(ar =>
                {
                    MCRuntime.Instance.Application.BeginCall(new Action<bool>(this.End), normal);
                }, this);
            }
            else
            {
                // Already drained, so End runs synchronously on the caller's thread.
                this.End(normal);
            }
            return true;
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            this.OnInterpolatorReset();
            Owner.Owner.MultimediaTimer.Elapsed -= this.OnMmTimerElapsed;
        }

        #region Motion

        protected virtual void OnInterpolatorReset()
        {
            foreach (var interp in this.interpolators)
            {
                interp.Reset();
            }
        }

        protected abstract void UpdateSettings();

        protected virtual double GetNormalAcceleration(double acceleration)
        {
            // Scales by Device.T squared; for example an acceleration of 1000 with T = 0.001 gives
            // 0.001.
            var t = GetT();
            return acceleration * t * t;
        }

        protected virtual double GetNormalAccAcc(double accacc)
        {
            var t = GetT();
            // Scales by Device.T cubed, in the same way as GetNormalAcceleration.
            return accacc * t * t * t;
        }

        protected virtual double GetNormalVelocity(AbstractAxis axis, double velocity)
        {
            // Applies the user override, for example 20 at 50 gives 10; the cast to IKinetic
            // throws InvalidCastException for an axis without it.
            var val = velocity * Owner.UserFrp100 / 100.0;

            AbstractDevice device = axis.Owner.Device;
            double kt = device.T;

            IKinetic ic = (IKinetic)axis;
            double max = ic.MaxVelocity;
            double perPulse = axis.PerPulse;

            if (val > max)
            {
                val = max;
            }

            // Caps at the requested velocity, so an override above 100 can never raise the speed.
            if (val > velocity)
            {
                val = velocity;
            }

            // Scales by Device.T, then caps at MaxPpc times PerPulse: 10 with T = 0.001 gives 0.01
            // unless that cap is lower.
            val = val * kt;
            double vax = device.MaxPpc * perPulse;

            if (val > vax)
            {
                val = vax;
            }
            return val;
        }

        protected virtual double GetT()
        {
            return Owner.Owner.Device.T;
        }

        protected virtual int GetMaxMotionBufferLength(uint interval)
        {
            double interv = interval;
            double t = Owner.Owner.Device.T * 1000.0;

            // Truncated; an interval of 10 with T*1000 = 1 gives (10 + 1) * 2 = 22 frames.
            double midv = (interv / t + 1) * 2;
            int val = (int)midv;

            return val;
        }
        #endregion

        #region Timer methods

        protected virtual void OnMmTimerElapsed(object sender, EventArgs e)
        {
            // Ticks keep arriving after the interpolators finish, but frames are written only
            // while entered and moving.
            if (this.IsEntered && IsInterpBusy)
            {
                MultimediaTimer timer = (MultimediaTimer)sender;
                OnStep(motionflag, timer.Interval, GetMaxMotionBufferLength(timer.Interval));
            }
        }

        /// <summary>
        /// 在IsBusy状态时持续进行运动
        /// </summary>     
        /// <remarks>
        /// 对于暂停有两点原因比较关健，第一是希望暂停时遇到的第一条指令是通指令（特别强调的是：通指令不是元素指令进行中断后设置为跳转指令），
        /// 这就是在多频道指令中，在IsLeaving之后，使用Counter=0的方式，使得插补为0的第一帧为通指令；第二点是对于不同的插补，不希望有
        /// 不同的数据源进行中断后恢复就可以一致反映出中断的状态，这点目前我们使用了IsBusy（最早时使用IsOnStepping），这种设计方式比较紧
        /// 凑，最好考虑一种更通用的方法，另大家知道GL2寄存器说明中有详细说明。
        /// </remarks>
        protected unsafe virtual void OnStep(MotionType motionFlag, uint time, int maxMotionBufferLength)
        {
            try
            {
                IsOnSteping = true;
                // At most maxMotionBufferLength frames per tick, and fewer once the down FIFO
                // count divided by sizeof(CommandMotion) exceeds that limit.
                for (int n = 0; n < maxMotionBufferLength; n++)
                {
                    var length = Owner.GetDownChannelFifo(GetDownFifo()).GetCount() / sizeof(CommandMotion);
                    if (length > maxMotionBufferLength)
                    {
                        break;
                    }
                    MotionType type = motionFlag;
                    // Settings are refreshed only at the start of a move, right before its begin
                    // command.
                    if (Counter == 0)
                    {
                        UpdateSettings();
                        this.SendMotionBegin();
                        type |= MotionType.First;
                    }
                    this.BeginSendMotion();
                    this.SendAxisMotion();
                    // Receives motionFlag, the method parameter, not the local type value.
                    this.EndSendMotion(motionFlag);
                    Counter++;
                    // Once every interpolator has stopped, the move is closed with an end command,
                    // and Counter goes back to zero so the next move starts with a begin command.
                    if (!IsInterpBusy)
                    {
                        this.SendMotionEnd();
                        Counter = 0;
                        break;
                    }
                }
            }
            finally
            {
                // Cleared even if a write throws, so End's wait loop cannot hang on it.
                IsOnSteping = false;
            }
        }

        /// <summary>
        /// 动作开始
        /// </summary>
        protected virtual void BeginSendMotion()
        {
            Owner.BeginWriteMotion(this.GetDownFifo());
        }

        /// <summary>
        /// 动作中
        /// </summary>
        protected virtual void SendAxisMotion()
        {
            // Indexes interpolators by axis index, so the array must be at least as long as
            // Owner.Axes.
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                double value = this.interpolators[i].Next();
                this.Owner.WriteMotion(i, value, this.GetDownFifo());
            }
        }

        /// <summary>
        /// 动作完全结束
        /// </summary>
        /// <param name="flags"></param>
        protected unsafe virtual void EndSendMotion(MotionType flags)
        {
            CommandMotion motion = new CommandMotion();
            motion.Header.CommandType = CommandType.Down;
            motion.Header.Size = (ushort)sizeof(CommandMotion);
            motion.MotionType = flags;
            // Device.T times 1,000,000, truncated to ushort.
            motion.Time = (ushort)(Owner.Owner.Device.T * 1000000);
            this.Owner.EndWriteMotion((CommandHeader*)&motion, this.GetDownFifo());
        }

        protected unsafe virtual void SendMotionEnd()
        {
            // Written to the same down FIFO as the motion frames, closing the move that
            // SendMotionBegin opened.
            CommandEnd end = new CommandEnd();
            end.Header.CommandType = CommandType.End;
            end.Header.Size = (ushort)sizeof(CommandEnd);
            end.EndType = EndType.NormalEnd;
            Owner.Write((CommandHeader*)&end, GetDownFifo());
        }

        protected unsafe virtual void SendMotionBegin()
        {
            // Marks the move as Manual for the receiver; it is always written before the first
            // frame.
            CommandBegin begin = new CommandBegin();
            begin.Header.CommandType = CommandType.Begin;
            begin.Header.Size = (ushort)sizeof(CommandBegin);
            begin.nMSN = CommandMotionMsn.Manual;
            begin.nReserved = 0;
            Owner.Write((CommandHeader*)&begin, GetDownFifo());
        }
        #endregion
    }
}
