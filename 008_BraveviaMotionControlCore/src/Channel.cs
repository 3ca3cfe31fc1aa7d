/*
 * Represents one motion channel: a named group of axes that forwards commands to the owner's
 * device, feeds motion commands into down FIFOs and drains an up FIFO. Control requests for state,
 * single block, feed overrides, pause, continue and buffer clearing are each packed into a struct
 * with an FnapHeader and sent through Owner.Device.DeviceIOControl. Per-axis moves are staged with
 * BeginWriteMotion, WriteMotion for every axis and EndWriteMotion, which checks that each axis was
 * written before the closing command header goes in. CurrentMotion selects which motion component
 * may read instructions, and it relays that motion's lifecycle events. Initialize must run before
 * the per-axis Get/Set methods, because it sizes their arrays from Axes and also registers the
 * parameter and state nodes. Configure later subscribes to axis reference events and pushes the
 * feed override settings.
 */
#region Using directives

using System;
using System.Threading;
using System.Collections.Generic;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl.Core.Properties;
using System.Runtime.CompilerServices;

#endregion

namespace Bravevia.MotionControl.Core 
{
    public unsafe partial class Channel : MCAbstractComponentCollection<Channel, MCKernel>
    {
        #region Constructorss

        /// <summary>
        /// Initializes a new instance of the Channel class.  
        /// </summary>
        public Channel()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// The four FIFOs are created empty here, so each FIFO property is non-null from
        /// construction on; Dispose later unbinds all four.
        /// </summary>
        public Channel(string name)
        {
            this.Name = name;

            NormalDownFifo = new ChannelFifo();
            PauseDownFifo = new ChannelFifo();
            JiggleDownFifo = new ChannelFifo();
            NormalUpFifo = new ChannelFifo();
        }

        #endregion

        #region Properties 
        /// <summary>
        /// 通道状态
        /// </summary>
        protected volatile ChannelState _state;
        /// <summary>
        /// The private setter raises nothing; SetState and SetAdapterState change state together
        /// with prompt and extra info and then raise StateChanged.
        /// </summary>
        public ChannelState ChannelState { get { return _state; } private set { _state = value; } }

        /// <summary>
        /// 状态提示字符
        /// </summary>
        protected volatile PromptType prompt;
        public PromptType PromptType
        {
            get
            {
                return prompt;
            }
            // Writing through this setter only stores the value; unlike SetState it sends nothing
            // to the device and raises no StateChanged event.
            set
            {
                if (value == prompt)
                    return;

                prompt = value;
            }
        }

        /// <summary>
        /// 状态提示字符
        /// </summary>
        private volatile int extInfo;
        public int PromptExtInfo
        {
            get
            {
                return extInfo;
            }
            // Same as PromptType: an equal value is ignored, and a new one is stored without
            // notifying anyone.
            set
            {
                if (value == extInfo)
                    return;

                extInfo = value;
            }
        }

        /// <summary>
        /// 第x轴的最大坐标
        /// </summary>
        protected double[] maxMachine;
        /// <summary>
        /// The array is sized in Initialize from Axes.Length, so axis must lie in 0..Axes.Length-1,
        /// and calls before Initialize hit a null array.
        /// </summary>
        public void SetMax(int axis, double value)
        {
            Interlocked.Exchange(ref maxMachine[axis], value);
        }
        /// <summary>
        /// CompareExchange with 0 as both the value and the comparand never changes the slot (it
        /// writes 0 only over 0), so it acts as an atomic 64-bit read of the double.
        /// </summary>
        public double GetMax(int axis)
        {
            return Interlocked.CompareExchange(ref maxMachine[axis], 0, 0);
        }

        /// <summary>
        /// 第x轴的最小坐标
        /// </summary>
        protected double[] minMachine;
        /// <summary>
        /// Min and absolute distance use the same atomic write/read pattern as SetMax and GetMax on
        /// their own per-axis arrays.
        /// </summary>
        public void SetMin(int axis, double min)
        {
            Interlocked.Exchange(ref minMachine[axis], min);
        }
        public double GetMin(int axis)
        {
            return Interlocked.CompareExchange(ref minMachine[axis], 0, 0);
        }

        /// <summary>
        /// 第x轴的的绝对位移,单位：毫米
        /// </summary>
        protected double[] absoluteDistance;
        public void SetAbsoluteDistance(int axis, double distance)
        {
            Interlocked.Exchange(ref absoluteDistance[axis], distance);
        }
        public double GetAbsoluteDistance(int axis)
        {
            return Interlocked.CompareExchange(ref absoluteDistance[axis], 0, 0);
        }

        /// <summary>
        ///  第x轴的的绝对位移脉冲数
        /// </summary>
        public long GetAbolutePulses(int axis)
        {
            // Distance is divided by the device's T and the cast drops the fraction toward zero,
            // e.g. 2.5 / 0.5 gives 5 and -2.7 / 1 gives -2.
            return (long)(GetAbsoluteDistance(axis) / Owner.Device.T);
        }

        /// <summary>
        /// Read and written only through Interlocked so 64-bit access stays atomic even in a 32-bit
        /// process.
        /// </summary>
        private long _totalTime;
        /// <summary>
        /// Exposed read-only in Initialize's state category.
        /// </summary>
        public int Msn { get; set; }

        /// <summary>
        /// 通道加工时间,单位ms
        /// </summary>
        public long TotalTime
        {
            get { return Interlocked.CompareExchange(ref _totalTime, 0, 0); }
            set { Interlocked.Exchange(ref _totalTime, value); }
        }

        /// <summary>
        /// 通道当前速度,单位mm/s
        /// </summary>
        public virtual double Velocity
        {
            get
            {
                double velocity = 0;
                // Resultant speed is the Euclidean norm of the axis speeds: axes at 3 and 4 mm/s
                // give sqrt(9 + 16) = 5 mm/s; no axes gives 0.
                for (int i = 0; i < Axes.Length; i++)
                {
                    velocity += Axes[i].Velocity * Axes[i].Velocity;
                }
                return Math.Sqrt(velocity);
            }
        }

        /// <summary>
        /// 通道最大硬件速度,单位mm/s
        /// </summary>
        public double MaxHardwareVelocity
        {
            get
            {
                if (Axes == null || Axes.Length == 0)
                {
                    return 0;
                }

                // Starts at double.MaxValue and keeps the smallest axis limit, so the slowest axis
                // caps the channel, e.g. limits 300 and 200 yield 200.
                var maxVelocity = double.MaxValue;
                foreach (AbstractAxis item in Axes)
                {
                    if (maxVelocity > item.MaxHardwareVelocity)
                    {
                        maxVelocity = item.MaxHardwareVelocity;
                    }
                }
                // A value still equal to double.MaxValue means no axis lowered it, reported as 0
                // just like the empty case.
                return maxVelocity == double.MaxValue ? 0 : maxVelocity;
            }
        }

        /// <summary>
        /// 通道合成轴最大速度,单位mm/s
        /// </summary>
        public double MaxVelocity
        {
            get
            {
                if (Axes == null || Axes.Length == 0)
                {
                    return double.MaxValue;
                }
                // Starts at double.MinValue and keeps the largest MaxVelocity among IKinetic axes,
                // e.g. 100 and 150 give 150.
                var maxVelocity = double.MinValue;

                foreach (AbstractAxis item in Axes)
                {
                    IKinetic kinetic = item as IKinetic;
                    if(kinetic == null)
                    {
                        continue;
                    }
                    // Mock rotary axes are left to MaxMockRotaryAxisVelocity, so the two
                    // properties split the axes into disjoint groups.
                    if (item is MockRotaryAxis)
                    {
                        continue;
                    }
                    if (maxVelocity < kinetic.MaxVelocity)
                    {
                        maxVelocity = kinetic.MaxVelocity;
                    }
                }
                // When no axis qualified the result is double.MaxValue, the same as for an empty
                // axis list, meaning no limit.
                return maxVelocity == double.MinValue ? double.MaxValue : maxVelocity;
            }
        }


        /// <summary>
        /// 通道最大虚拟轴速度,单位mm/s
        /// </summary>
        public double MaxMockRotaryAxisVelocity
        {
            get
            {
                if (Axes == null || Axes.Length == 0)
                {
                    return double.MaxValue;
                }
                var maxVelocity = double.MinValue;

                foreach (AbstractAxis item in Axes)
                {
                    IKinetic kinetic = item as IKinetic;
                    if (kinetic == null)
                    {
                        continue;
                    }
                    // The mirror of MaxVelocity: only IKinetic axes that are MockRotaryAxis take
                    // part, and with none the result is double.MaxValue.
                    if (!(item is MockRotaryAxis))
                    {
                        continue;
                    }
                    if (maxVelocity < kinetic.MaxVelocity)
                    {
                        maxVelocity = kinetic.MaxVelocity;
                    }
                }
                return maxVelocity == double.MinValue ? double.MaxValue : maxVelocity;
            }
        }

        /// <summary>
        /// 编程速度 单位mm/min
        /// </summary>
        private double progFeedRote;
        public double ProgFeedRote
        {
            get
            {
                // Stored per second and returned per minute: a stored 10 is read back as 600, and
                // the setter takes per minute too.
                return Interlocked.CompareExchange(ref progFeedRote, 0, 0) * 60;
            }
            set
            {
                Interlocked.Exchange(ref progFeedRote, value / 60);
            }
        }

        #endregion

        #region Events
        private bool channelIsReference;
        public override void Configure()
        {
            // Configure runs its body only once; a second call would otherwise subscribe the
            // reference handler to each axis again.
            if (IsConfigured)
            {
                return;
            }
            foreach (AbstractAxis item in Axes)
            {
                // Only axes implementing IReferencePoint are watched; the handler recomputes the
                // channel-wide IsRefered on every change.
                if (item is IReferencePoint)
                {
                    (item as IReferencePoint).ReferencePointChanged += new EventHandler<ReferencePointChangedEventAgrs>(OnChannelReferencePointChanged);
                }
            }

            // Cleared before any event arrives, so the first change that makes all axes referenced
            // is reported as false to true.
            channelIsReference = false;
            ConfigureChannel();

            // The clamps below run after SetFrp, so they change only the stored overrides; e.g.
            // userFrp100 of 150 with a maximum of 120 becomes 120, and -5 becomes 0.
            SetFrp();
            if(g00UserFrp100 > maxUserFrp100) g00UserFrp100 = maxUserFrp100;
            else if(g00UserFrp100<0) g00UserFrp100 = 0;

            if (userFrp100 > maxUserFrp100) userFrp100 = maxUserFrp100;
            else if (userFrp100 < 0) userFrp100 = 0;

            // The base call comes last, so IsConfigured turns true only after subscriptions and
            // feed settings are done.
            base.Configure();
        }

        /// <summary>
        /// 改变事件
        /// </summary>
        public event EventHandler<ChannelStateChangeEventArgs> StateChanged;
        /// <summary>
        /// 引发改变事件
        /// </summary>
        protected void OnRaiseStateChanged(ChannelState oldState, ChannelState newState, PromptType oldPompt, PromptType newPompt, int oldExt, int newExt)
        {
            // The motion is captured once, so the motion notified below is the one current when
            // the event began, even if handlers change CurrentMotion.
            IMotion motion = CurrentMotion;
            EventHandler<ChannelStateChangeEventArgs> overrideHandler = StateChanged;
            ChannelStateChangeEventArgs e = null;
            // The arguments are built only if someone needs them, and the same object is passed to
            // both the handlers and the motion.
            if (overrideHandler != null)
            {
                e = new ChannelStateChangeEventArgs(oldState, newState, oldPompt, newPompt, oldExt, newExt);
                overrideHandler(this, e);
            }

            // The current motion is notified after all subscribers, through
            // ProcessChannelStateChanged with the channel as sender.
            if (motion != null)
            {
                if (e == null)
                {
                    e = new ChannelStateChangeEventArgs(oldState, newState, oldPompt, newPompt, oldExt, newExt);
                }
                motion.ProcessChannelStateChanged(this, e);
            }
        }

        public void SetState(ChannelState state, PromptType prompt = PromptType.None, int extinfo = 0)
        {
            // The request struct starts zeroed and its header is filled with its own size and this
            // channel's name before the fields are set.
            var dioctl = default(FnapSetState);

            FnapHeader.Initialize(out dioctl.Header, sizeof(FnapSetState), 0, Name, "FnapSetState");

            dioctl.State = state;
            dioctl.Prompt = prompt;
            dioctl.ExtInfo = extinfo;

            // Local fields change and StateChanged fires only if the device accepts the request;
            // there is no equality check, so the same state sent twice raises two events.
            if (Owner.Device.DeviceIOControl((FnapHeader*)&dioctl))
            {
                ChannelState oldState = this._state;
                PromptType oldPompt = this.prompt;
                int oldExt = extInfo;
                this._state = state;
                this.prompt = prompt;
                extInfo = extinfo;
                OnRaiseStateChanged(oldState, state, oldPompt, prompt, oldExt, extInfo);
            }
        }

        private void SetAdapterState(ChannelState state, PromptType prompt, int extinfo,bool fromDriver)
        {
            // Unlike SetState this path never calls the device and skips everything when state,
            // prompt and extra info all match.
            if (this._state == state && this.prompt == prompt && extInfo == extinfo)
            {
                return;
            }

            ChannelState oldState = this._state;
            PromptType oldPompt = this.prompt;
            int oldExt = extInfo;
            this._state = state;
            this.prompt = prompt;
            extInfo = extinfo;
            OnRaiseStateChanged(oldState, state, oldPompt, prompt, oldExt, extInfo);
        }

        protected unsafe void SetSingleBlock()
        {
            var dioctl = default(FnapSetSingleBlock);

            FnapHeader.Initialize(out dioctl.Header, sizeof(FnapSetSingleBlock), 0, Name, "FnapSetSingleBlock");

            // Both flags go in one request, which is why the IsSingleBlock and IsOptionalStop
            // setters each call this same method.
            dioctl.bSingleBlock = m_IsSingleBlock;
            dioctl.bOptionalStop = m_IsOptionalStop;

            Owner.Device.DeviceIOControl((FnapHeader*)&dioctl);
        }

        /// <summary>
        /// 设置进给速率
        /// </summary>
        protected unsafe void SetFrp()
        {
            var dioctl = default(FnapSetFrp);

            FnapHeader.Initialize(out dioctl.Header, sizeof(FnapSetFrp), 0, Name, "FnapSetFrp");

            // Converted units for the device: frp100To0Time in seconds times 1,000,000, so the
            // default 0.5 is sent as 500000; the two override percentages are multiplied by
            // Owner.Device.T and by 10000, then truncated to int.
            dioctl.nMaxUserFrp100 = maxUserFrp100;
            dioctl.nFrp100to0Time = (int)(frp100To0Time*1000000);
            dioctl.nUserFrpTime = (int)(userFrp100 * Owner.Device.T * 10000);
            dioctl.nG00FrpTime = (int)(g00UserFrp100 * Owner.Device.T * 10000);

            Owner.Device.DeviceIOControl((FnapHeader*)&dioctl);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public unsafe void Pause()
        {
            // Subscribers hear Pausing before the pause request is sent, and the request's result
            // is not checked.
            OnRaisePausing();

            FnapHeader dioctl;
            FnapHeader.Initialize(out dioctl, sizeof(FnapHeader), 0, Name, "FnapPause");
            // A bare header is the whole request here; the command name in it selects the
            // operation.
            Owner.Device.DeviceIOControl(&dioctl);
        }

        public event EventHandler<EventArgs> Pausing;

        protected void OnRaisePausing()
        {
            var overrideHandler = Pausing;
            if (overrideHandler != null)
            {
                overrideHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public event EventHandler<EventArgs> Continuing;

        protected void OnRaiseContinuing()
        {
            var overrideHandler = Continuing;
            if (overrideHandler != null)
            {
                overrideHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mirrors Pause: Continuing is raised first, then a header-only request is sent.
        /// </summary>
        public unsafe void Continue()
        {
            OnRaiseContinuing();

            FnapHeader dioctl;
            FnapHeader.Initialize(out dioctl, sizeof(FnapHeader), 0, Name, "FnapContinue");
            Owner.Device.DeviceIOControl(&dioctl);
        }

        public unsafe void ClearBuffer(ShareDownFifoType downFifoType)
        {
            FnapClearBuffer dioctl = default(FnapClearBuffer);
            // The FIFO type is stored before the header is initialized; the header call fills only
            // the Header field.
            dioctl.DownFifoType = downFifoType;
            FnapHeader.Initialize(out dioctl.Header, sizeof(FnapClearBuffer), 0, Name, "FnapClearBuffer");
            Owner.Device.DeviceIOControl((FnapHeader*)(&dioctl));
        }


        public virtual bool IsRefered
        {
            get
            {
                // Axes without IReferencePoint are ignored, so a channel with none of them counts
                // as referenced; a null Axes throws here.
                foreach (AbstractAxis item in Axes)
                {
                    if (item is IReferencePoint)
                    {
                        if (!(item as IReferencePoint).IsRefered)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            set
            {
                // Any exception from an axis ends the loop silently, so axes before it keep the
                // new value and the rest keep the old one.
                try
                {
                    foreach (AbstractAxis item in Axes)
                    {
                        if (item is IReferencePoint)
                        {
                            (item as IReferencePoint).IsRefered = value;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnChannelReferencePointChanged(object sender, ReferencePointChangedEventAgrs e)
        {
            var overrideHandler = ReferencePointChanged;
            // With no subscriber the method returns before updating channelIsReference, so the
            // cached flag only follows changes while someone listens.
            if (overrideHandler == null)
            {
                return;
            }

            bool oldIsRefered = channelIsReference;
            bool newIsRefered = IsRefered;
            // One axis changing reports nothing unless the channel-wide result flips, e.g. the
            // last unreferenced axis becoming referenced gives false to true.
            if (oldIsRefered == newIsRefered)
            {
                return;
            }
            channelIsReference = newIsRefered;

            var changedEvent = new ReferencePointChangedEventAgrs();
            changedEvent.OldIsRefered = oldIsRefered;
            changedEvent.NewIsRefered = newIsRefered;
            overrideHandler(this, changedEvent);
        }

        /// <summary>
        /// 参考点变化事件
        /// </summary>
        public event EventHandler<ReferencePointChangedEventAgrs> ReferencePointChanged;

        /// <summary>
        /// 通道运动变化事件
        /// </summary>
        public event EventHandler<ChannelMotionChangedEventAgrs> ChannelMotionChanged;


        /// <summary>
        /// 通道运动正在变化事件
        /// </summary>
        public event EventHandler<ChannelMotionChangingEventAgrs> ChannelMotionChanging;
        #endregion

        #region Motions
        /// <summary>
        /// 当前通道上的运动
        /// </summary>
        private IMotion currentMotion;
        internal bool VerifyMotion(IMotion motion)
        {
            // A motion may take the channel if it is already current or the channel has none.
            if (this.currentMotion == motion)
            {
                return true;
            }

            if (this.currentMotion == null)
            {
                return true;
            }

            // A busy or leaving current motion, or commands still in the normal down FIFO or the
            // normal up FIFO, block the switch.
            if (this.currentMotion.IsBusy)
            {
                return false;
            }

            if (this.currentMotion.IsLeaving)
            {
                return false;
            }

            if (this.GetDownChannelFifo(ShareDownFifoType.Normal).GetCount() != 0)
            {
                return false;
            }

            if(this.GetUpChannelFifo(ShareUpFifoType.Normal).GetCount()!=0)
            {
                return false;
            }

            // With everything drained, an idle or emergency-stopped channel allows the switch;
            // every other case ends in false.
            if (this.ChannelState.IsIdle())
            {
                return true;
            }

            if (this.ChannelState.IsEstop())
            {
                return true;
            }

            if (this.currentMotion is AbstractTaskMotion)
            {
                var tm = this.currentMotion as AbstractTaskMotion;
                if (!tm.OwnerTask.IsIdle)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 运动动作。
        /// </summary>
        public IMotion CurrentMotion
        {
            get
            {
                return currentMotion;
            }
            set
            {
                if (currentMotion == value)
                {
                    return;
                }

                //触发运动正在变化事件。
                IMotion oldMotion = currentMotion;
                IMotion newMotion = value;
                // Changing fires before anything is switched, so handlers still see the old motion
                // as current.
                OnRaiseChannelMotionChanging(oldMotion, newMotion);

                VerifyMotion(value);

                // An entered old motion is made to leave with Leave(false) before the field is
                // replaced.
                if (oldMotion != null && oldMotion.IsEntered)
                {
                    oldMotion.Leave(false);
                }
                // The Changed event fires after the assignment, carrying both the old and new
                // motions.
                currentMotion = value;

                //触发运动变化事件。
                OnRaiseChannelMotionChanged(oldMotion, newMotion);
            }
        }

        /// <summary>
        /// Each motion's lifecycle events are forwarded through the channel's matching events with
        /// the motion, not the channel, as sender; BuildComponent calls this once per motion
        /// component.
        /// </summary>
        protected virtual void InitializeMotion(IMotion motion)
        {
            //绑定时间
            motion.Entering += OnCurrentMotionEntering;
            motion.Entered += OnCurrentMotionEntered;
            motion.Left += OnCurrentMotionLeft;
            motion.Leaving += OnCurrentMotionLeaving;
            motion.NextReady += OnCurrentMotionNextReady;
        }

        /// <summary>
        /// The event arguments are created only when there is a subscriber; the same holds for
        /// OnRaiseChannelMotionChanged.
        /// </summary>
        protected void OnRaiseChannelMotionChanging(IMotion oldMotion, IMotion newMotion)
        {
            if (ChannelMotionChanging != null)
            {
                ChannelMotionChangingEventAgrs e = new ChannelMotionChangingEventAgrs();
                e.OldMotion = oldMotion;
                e.NewMotion = newMotion;
                ChannelMotionChanging(this, e);
            }
        }

        protected void OnRaiseChannelMotionChanged(IMotion oldMotion, IMotion newMotion)
        {
            if (ChannelMotionChanged != null)
            {
                ChannelMotionChangedEventAgrs e = new ChannelMotionChangedEventAgrs();
                e.OldMotion = oldMotion;
                e.NewMotion = newMotion;
                ChannelMotionChanged(this, e);
            }
        }

        /// <summary>
        /// 当前运动离开
        /// </summary>
        protected void OnCurrentMotionLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // Each forwarder copies the event to a local first, so an unsubscribe on another
            // thread cannot null it between the check and the call.
            EventHandler<EventArgs> overrideHandler = CurrentMotionLeaving;
            if (overrideHandler != null)
            {
                overrideHandler(sender, e);
            }
        }

        protected void OnCurrentMotionLeft(object sender, MotionLeaveEventAgrs e)
        {
            EventHandler<MotionLeaveEventAgrs> overrideHandler = CurrentMotionLeft;
            if (overrideHandler != null)
            {
                overrideHandler(sender, e);
            }
        }

        /// <summary>
        /// 当前运动进入
        /// </summary>
        protected void OnCurrentMotionEntered(object sender, EventArgs e)
        {
            EventHandler<EventArgs> overrideHandler = CurrentMotionEnter;
            if (overrideHandler != null)
            {
                overrideHandler(sender, e);
            }
        }

        protected void OnCurrentMotionEntering(object sender, EventArgs e)
        {
            EventHandler<EventArgs> overrideHandler = CurrentMotionEntering;
            if (overrideHandler != null)
            {
                overrideHandler(sender, e);
            }
        }

        protected void OnCurrentMotionNextReady(object sender, MotionNextReadyEventArgs e)
        {
            EventHandler<MotionNextReadyEventArgs> overrideHandler = CurrentMotionNextReady;
            if (overrideHandler != null)
            {
                overrideHandler(sender, e);
            }
        }

        /// <summary>
        /// 当前运动离开事件
        /// </summary>
        public event EventHandler<EventArgs> CurrentMotionLeaving;

        /// <summary>
        /// 当前运动离开事件
        /// </summary>
        public event EventHandler<MotionLeaveEventAgrs> CurrentMotionLeft;


        /// <summary>
        /// 当前运动进入事件
        /// </summary>
        public event EventHandler<EventArgs> CurrentMotionEnter;


        /// <summary>
        /// 当前运动进入事件
        /// </summary>
        public event EventHandler<EventArgs> CurrentMotionEntering;

        /// <summary>
        /// 运动动作准备进入下一个
        /// </summary>
        public event EventHandler<MotionNextReadyEventArgs> CurrentMotionNextReady;
        #endregion

        #region Channel Pump Up Down Fifo

        /// <summary>
        /// One writing flag per down-FIFO type, indexed by the enum's integer value, so that value
        /// must be below 3.
        /// </summary>
        private bool[] writingMotion = new bool[3];

        //通道导入命令
        public virtual bool Write(CommandHeader* pHeader, ShareDownFifoType shareDownFifoType= ShareDownFifoType.Normal)
        {
            // Writes the command into the FIFO chosen by type and returns that FIFO's success
            // result.
            return GetDownChannelFifo(shareDownFifoType).WriteStruct(pHeader);
        }

        /// <summary>
        /// Asks the chosen FIFO through PreWriteStructHeader whether the header could be written,
        /// so a caller can test space before building a batch.
        /// </summary>
        public virtual bool CanWrite(CommandHeader* pHeader, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            return GetDownChannelFifo(shareDownFifoType).PreWriteStructHeader(pHeader);
        }

        /// <summary>
        /// Row is the down-FIFO type and column the axis index; a true entry means that axis
        /// received its move in the open batch.
        /// </summary>
        private bool[,] sendBufferFlags;

        /// <summary>
        /// 创建发送运动BUFFER
        /// </summary>
        /// <param name="axes"></param>
        private void CreateSendBuffer(AbstractAxis[] axes)
        {
            if (axes == null)
            {
                this.sendBufferFlags = null;
                return;
            }

            // Rebuilt whenever Axes is assigned, which discards any half-written batch flags.
            this.sendBufferFlags = new bool[3, axes.Length];
        }

        /// <summary>
        /// 重置发送运动BUFFER
        /// </summary>
        private void ResetSendBuffer(ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Returns early for a null axes field; otherwise clears the one row for the given FIFO
            // type so other FIFO types keep their state.
            if (axes == null)
            {
                return;
            }
            for (int i = 0; i < Axes.Length; i++)
            {
                this.sendBufferFlags[(int)shareDownFifoType, i] = false;
            }
        }

        private bool CheckSendMotionIntegrity(ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // The batch is complete only when every axis column in this FIFO's row is true; one
            // missing axis fails it.
            for (int i = 0; i < Axes.Length; i++)
            {
                if (!this.sendBufferFlags[(int)shareDownFifoType, i])
                {
                    return false;
                }
            }

            return true;
        }

        public virtual bool BeginWriteMotion(ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Batches for one FIFO type cannot nest; a second Begin before End throws, while other
            // FIFO types keep separate batches.
            if (this.writingMotion[(int)shareDownFifoType])
            {
                throw new Exception(Properties.Resources.Channel_Write_Begin);
            }
            //清除脏数据
            this.ResetSendBuffer(shareDownFifoType);
            //设置发送中标志
            this.writingMotion[(int)shareDownFifoType] = true;
            return true;
        }

        public virtual bool WriteMotion(int axisOfChannel, double physicalDisplacement, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            if (!this.writingMotion[(int)shareDownFifoType])
            {
                throw new Exception(Properties.Resources.Channel_Write_WriteMotion);
            }
            // The axis does the actual write; only on success is its flag set, so a failed axis
            // can be rewritten within the same batch.
            bool isWrited = this.Axes[axisOfChannel].Write(physicalDisplacement,shareDownFifoType);
            if (!isWrited)
            {
                return false;
            }
            this.sendBufferFlags[(int)shareDownFifoType, axisOfChannel] = true;

            return true;
        }

        public virtual bool WriteMotion(int axisOfChannel, int pulse128, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            if (!this.writingMotion[(int)shareDownFifoType])
            {
                throw new Exception(Properties.Resources.Channel_Write_WriteMotion);
            }
            // A null flag table, from Axes being set to null, makes this pulse overload return
            // false instead of indexing it.
            if (this.sendBufferFlags == null)
            {
                return false;
            }
            bool isWrited = this.Axes[axisOfChannel].Write(pulse128,shareDownFifoType);
            if (!isWrited)
            {
                return false;
            }
            this.sendBufferFlags[(int)shareDownFifoType, axisOfChannel] = true;

            return true;
        }

        public virtual bool EndWriteMotion(CommandHeader* header, ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            if (!this.writingMotion[(int)shareDownFifoType])
            {
                throw new Exception(Properties.Resources.Channel_Write_WriteMotion);
            }
            // Every axis must have been written in this batch before the closing header is
            // accepted; otherwise this throws.
            if (!this.CheckSendMotionIntegrity(shareDownFifoType))
            {
                throw new Exception(Properties.Resources.Channel_Write_End);
            }
            // The header goes into the same FIFO after the axis moves, closing the batch.
            bool isWrited = this.Write(header,shareDownFifoType);//导入命令
            if (!isWrited)
            {
                // A false return leaves the batch open with its flags set, so EndWriteMotion can
                // be retried, but BeginWriteMotion would throw.
                return false;
            }
            // Flags are cleared and the writing flag dropped only after the header is stored,
            // ready for the next Begin.
            this.ResetSendBuffer(shareDownFifoType);
            this.writingMotion[(int)shareDownFifoType] = false;

            return true;
        }

        private Thread m_Thread;
        private AutoResetEvent m_StopEvent;
        public void StartPumpChannelFifo()
        {
            // Each call creates a new thread and stop event without checking for an earlier pump,
            // so it should be paired with StopPumpChannelFifo.
            m_Thread = new Thread(PumpUpFifoThread);
            // The pump thread inherits the caller's UI culture, so resource text used on that
            // thread matches the caller's language.
            m_Thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_StopEvent = new AutoResetEvent(false);
            m_Thread.Start();
        }
        public void StopPumpChannelFifo()
        {
            // Stopping before starting throws; otherwise the stop event is signalled and the
            // caller blocks until the pump thread ends.
            if (m_Thread == null)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectHaveNotInitialize, "Channel.ReadThread"));
            }
            m_StopEvent.Set();
            m_Thread.Join();
        }

        private void PumpUpFifoThread()
        {
            try
            {
                // The inner loop drains the normal up FIFO while reads succeed, then waits up to 1
                // ms on the stop event; stop is only seen between drains.
                do
                {
                    bool read = false;
                    do
                    {
                        read = ReadCmdFromUpFifo(ShareUpFifoType.Normal);
                    }
                    while (read);

                } while (!m_StopEvent.WaitOne(1));
            }
            catch (Exception)
            {
                // Any exception ends the pump for good; it is logged and not restarted, so further
                // up-FIFO commands stay unread.
                Log.ShowEvent("s.Channel.PumpUpFifoThread", LogLevel.Information, "通道读取线程异常，被强制结束");
            }
        }

        // 解释指令回调函数
        protected bool InternalProcessCommand(IntPtr commandPtr)
        {
            //处理自身
            Process(commandPtr);
            // A command goes to the channel, then its components, then the owner, and only the
            // owner's result is returned.
            ComponentInstruction(commandPtr);
            return Owner.Process(commandPtr);

        }

        //组件解释指令
        protected virtual void ComponentInstruction(IntPtr commandPtr)
        {
            // Components that implement IMCReadInstruction are asked in the order they were added.
            foreach (MCAbstractComponent<Channel> item in InternalComponents)
            {
                IMCReadInstruction component = item as IMCReadInstruction;
                if (component != null)
                {
                    // Motion components read instructions only while they are the current motion;
                    // all others always take part.
                    if (component is IMotion && component != CurrentMotion)
                    {
                        continue;
                    }
                    // A component returning false stops the rest from seeing this command.
                    if (!component.Process(commandPtr))
                    {
                        return;
                    }
                }
            }
        }

        #endregion

        #region Initialize Dispose Configure

        public override bool Build(IAddInType addInType,ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                // A missing or blank Index attribute gives 0; any other value must parse as an
                // int.
                string indexStr = addInType.Element.GetAttribute("Index");
                Index = string.IsNullOrWhiteSpace(indexStr) ? 0 : int.Parse(indexStr);

                return base.Build(addInType, ref buildError);
            }
            catch (System.Exception ex)
            {
                // Exceptions, including a failed parse, are added to buildError and make Build
                // return false rather than propagate.
                buildError += ex.Message;
            }
            return false;
        }

        public override void Initialize()
        {
            // The per-axis arrays are sized here, so Axes must be set before Initialize and keep
            // its length afterwards.
            maxMachine = new double[Axes.Length];
            minMachine = new double[Axes.Length];
            absoluteDistance = new double[Axes.Length];

            // Components are built before parameters so motions are wired before any state node
            // can be read.
            BuildComponent();

            ParameterCategoryNode prmCategory = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // The second delegate goes through MaxUserFrp100 with its range check and SetFrp,
            // while the third assigns maxUserFrp100 directly, skipping both.
            prmCategory.CreateParamterNode<int>("MaxUserFrp100", ParameterUnit.Percent, () => { return MaxUserFrp100; }, (d) =>
            {
                MaxUserFrp100 = d;
            }, (d) =>
            {
                maxUserFrp100 = d;
            }, () => new ParameterProperty() { Name = Resources.Parameter_MaxUserFrp100_Name, Desc = Resources.Parameter_MaxUserFrp100_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manufacturer });
            prmCategory.CreateParamterNode<double>("Frp100To0Time", ParameterUnit.Time, () => { return Frp100To0Time; }, (d) =>
            {
                Frp100To0Time = d;
            }, () => new ParameterProperty() { Name = Resources.Parameter_Frp100To0Time_Name, Desc = Resources.Parameter_Frp100To0Time_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manufacturer });

            ParameterCategoryNode stateCategory = MCRuntime.Instance.DataManager.State.Create(Name);
            // The node shows the stored value divided by 1000 with integer division and stores
            // written values times 1000, e.g. 5999 shows as 5 and writing 5 stores 5000.
            stateCategory.CreateParamterNode<long>("TotalTime", ParameterUnit.Millisecond, () => { return TotalTime / 1000; }, (d) =>
            {
                TotalTime = d * 1000;
            });
            stateCategory.CreateParamterNode<int>("UserFrp100", ParameterUnit.Percent, () => { return UserFrp100; }, (d) =>
            {
                UserFrp100 = d;
            });
            stateCategory.CreateParamterNode<int>("G00UserFrp100", ParameterUnit.Percent, () => { return G00UserFrp100; }, (d) =>
            {
                G00UserFrp100 = d;
            });
            stateCategory.CreateParamterNode<double>("Velocity", ParameterUnit.VelocitySecond, () => { return Velocity; });
            stateCategory.CreateParamterNode<double>("MaxVelocity", ParameterUnit.VelocitySecond, () => { return MaxVelocity; });
            stateCategory.CreateRefParamterNode<string>("MotionDescription", () => { return CurrentMotion == null ? string.Empty : CurrentMotion.Description; });
            // Writing the state node calls SetState only for a different state and always resets
            // prompt to None and extra info to 0.
            stateCategory.CreateParamterNode<ChannelState>("ChannelState", () => { return ChannelState; }, (d) =>
            {
                if (ChannelState != d)
                {
                    SetState(d, PromptType.None, 0);
                }
            });

            stateCategory.CreateParamterNode<PromptType>("PromptType", () => { return PromptType; }, (d) =>
            {
                PromptType = d;
            });
            stateCategory.CreateParamterNode<int>("PromptExtInfo", () => { return PromptExtInfo; }, (d) =>
            {
                PromptExtInfo = d;
            });
            stateCategory.CreateParamterNode<int>("Msn", () => { return Msn; });
            stateCategory.CreateParamterNode<int>("Index", () => { return Index; }, (d) =>
            {
                Index = d;
            });
            stateCategory.CreateParamterNode<bool>("IsRefered", () => { return IsRefered; }, (d) =>
            {
                IsRefered = d;
            });
            stateCategory.CreateParamterNode<double>("ProgFeedRote", ParameterUnit.VelocityMinute, () => { return ProgFeedRote; }, (d) =>
            {
                ProgFeedRote = d;
            });
            stateCategory.CreateParamterNode<bool>("IsSingleBlock", () => { return IsSingleBlock; }, (d) =>
            {
                IsSingleBlock = d;
            });
            // Each axis gets four read-only nodes named by prefix plus the axis description, e.g.
            // "Min" and "X" give "MinX".
            for (int i = 0; i < Axes.Length; i++)
            {
                // The copy gives each lambda its own index; capturing i directly would share one
                // variable ending at Axes.Length.
                int tmpI = i;
                stateCategory.CreateParamterNode<double>("Min" + Axes[tmpI].Description, ParameterUnit.Length, () => { return GetMin(tmpI); });
                stateCategory.CreateParamterNode<double>("Max" + Axes[tmpI].Description, ParameterUnit.Length, () => { return GetMax(tmpI); });
                stateCategory.CreateParamterNode<double>("AbsoluteDistan" + Axes[tmpI].Description, ParameterUnit.Length, () => { return GetAbsoluteDistance(tmpI); });
                stateCategory.CreateParamterNode<long>("AbolutePulses" + Axes[tmpI].Description, () => { return GetAbolutePulses(tmpI); });
            }

            base.Initialize();
        }

        private void BuildComponent()
        {
            // Add-in types come from a fixed path; only those whose OwnerName attribute equals
            // this channel's Name are built.
            List<IAddInType> addInTypes = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/Kernel/Channel", false);
            foreach (IAddInType item in addInTypes)
            {
                if (item.Element.Attributes["OwnerName"].Value != Name)
                {
                    continue;
                }
                MCAbstractComponent<Channel> component = MCRuntime.Instance.AddIns.BuildAddIn(item) as MCAbstractComponent<Channel>;
                AddComponent(component);
                // Motion components also get their lifecycle events relayed through
                // InitializeMotion.
                if (component is IMotion)
                {
                    InitializeMotion(component as IMotion);
                }
            }
        }

        /// <summary>
        /// 通道下标
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 包含的轴列表
        /// </summary>
        private AbstractAxis[] axes;
        public AbstractAxis[] Axes
        {
            get
            {
                return this.axes;
            }

            set
            {
                // Assigning Axes also replaces the send-flag table sized for the new axes; the
                // per-axis coordinate arrays are sized only in Initialize.
                this.axes = value;
                this.CreateSendBuffer(this.axes);
            }
        }

        /// <summary>
        /// 单段运动
        /// </summary>
        private bool m_IsSingleBlock;
        public bool IsSingleBlock
        {
            get { return m_IsSingleBlock; }
            set
            {
                if (value == m_IsSingleBlock)
                {
                    return;
                }
                m_IsSingleBlock = value;
                // Each real change is pushed at once together with the optional-stop flag; setting
                // the same value sends nothing.
                SetSingleBlock();
            }
        }

        /// <summary>
        /// 选择跳停
        /// </summary>
        private bool m_IsOptionalStop;
        public bool IsOptionalStop
        {
            get { return m_IsOptionalStop; }
            set
            {
                if (value == m_IsOptionalStop)
                {
                    return;
                }
                m_IsOptionalStop = value;
                // Shares SetSingleBlock with IsSingleBlock because the device request carries both
                // flags.
                SetSingleBlock();
            }
        }

        /// <summary>
        /// 前台进给速度倍率,单位%
        /// </summary>
        private int userFrp100 = 100;
        public int UserFrp100
        {
            get
            {
                return userFrp100;
            }
            set
            {
                // Valid range is 0 to the current maximum, e.g. with a maximum of 120 a value of
                // 130 throws; an equal value sends nothing.
                if (value < 0 || value > maxUserFrp100)
                {
                    throw new Exception(string.Format(Resources.Exception_ParameterRangeError, value, 0, maxUserFrp100));
                }
                if (value == userFrp100)
                {
                    return;
                }
                userFrp100 = value;
                // The new override is pushed at once with the other feed settings.
                SetFrp();
            }
        }

        /// <summary>
        /// G00下的前台进给速度倍率,单位%
        /// </summary>
        private int g00UserFrp100 = 100;
        public int G00UserFrp100
        {
            get
            {
                return g00UserFrp100;
            }
            set
            {
                // Same 0 to maximum range and push as UserFrp100, for the separate G00 override.
                if (value < 0 || value > maxUserFrp100)
                {
                    throw new Exception(string.Format(Resources.Exception_ParameterRangeError, value, 0, maxUserFrp100));
                }
                if (value == g00UserFrp100)
                {
                    return;
                }
                g00UserFrp100 = value;
                SetFrp();
            }
        }

        /// <summary>
        /// 进给速度倍率从0上升到100%的时间,单位s
        /// </summary>
        private double frp100To0Time = 0.5;
        public double Frp100To0Time
        {
            get
            {
                return frp100To0Time;
            }
            set
            {
                // Valid range is 0.001 to 10 seconds inclusive; anything else throws
                // ParameterRangeOutOfArgumentException.
                if (value < 0.001 || value > 10)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, 10);
                }
                if (value == frp100To0Time)
                {
                    return;
                }
                frp100To0Time = value;
                SetFrp();
            }
        }

        /// <summary>
        /// 最大进给倍率
        /// </summary>
        private int maxUserFrp100 = 120;
        public int MaxUserFrp100
        {
            get
            {
                return maxUserFrp100;
            }
            set
            {
                // The maximum cannot drop below either current override or exceed 200, e.g. with
                // overrides 110 and 90 a new maximum of 100 throws, keeping both at or under it.
                int minValue=Math.Max(g00UserFrp100,userFrp100);
                if (value < minValue || value > 200)
                {
                    throw new ParameterRangeOutOfArgumentException(value, minValue, 200);
                }
                if (value == maxUserFrp100)
                {
                    return;
                }
                maxUserFrp100 = value;
                SetFrp();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Everything runs only for an explicit dispose: the stop event is released, then the
            // base class, then the four FIFOs are unbound.
            if (disposing)
            {
                if (m_StopEvent != null)
                {
                    m_StopEvent.Dispose();
                }
                base.Dispose(disposing);

                NormalDownFifo.Unbind();
                PauseDownFifo.Unbind();
                JiggleDownFifo.Unbind();
                NormalUpFifo.Unbind();
            }
        }
        #endregion
        /// <summary>
        /// Public access exposes only the normal FIFOs; the pause and jiggle down FIFOs are reached
        /// through GetDownChannelFifo.
        /// </summary>
        public ChannelFifo DownFifo { get { return NormalDownFifo; } }
        public ChannelFifo UpFifo { get { return NormalUpFifo; } }
        protected ChannelFifo NormalUpFifo { get; set; }
        protected ChannelFifo NormalDownFifo { get; set; }
        protected ChannelFifo PauseDownFifo { get; set; }
        protected ChannelFifo JiggleDownFifo { get; set; }
        #region 电子手轮退出手动回的模式切换时间到共享内存

        private int* m_pHandwheelGearFrpTimeInSW = null;
        public int HandwheelGearFrpTime
        {
            get
            {
                // Before configuration reads return 0 and writes are dropped; afterwards both go
                // through the raw int pointer.
                if (!IsConfigured)
                {
                    return 0;
                }
                return *m_pHandwheelGearFrpTimeInSW;
            }
            set
            {
                if (!IsConfigured)
                {
                    return;
                }
                *m_pHandwheelGearFrpTimeInSW = value;
            }
        }
        #endregion
        /// <summary>
        /// 获取通道的<paramref name="shareDownFifoType"/>下FIFO。
        /// </summary>
        /// <param name="shareDownFifoType">下FIFO通道类型。</param>
        /// <returns>表示通道下FIFO的通道FIFO。</returns>
        public virtual ChannelFifo GetDownChannelFifo(ShareDownFifoType shareDownFifoType = ShareDownFifoType.Normal)
        {
            // Normal is the starting value, so any type not listed in the switch falls back to the
            // normal down FIFO.
            ChannelFifo downChannelFifo = NormalDownFifo;
            switch (shareDownFifoType)
            {
                case ShareDownFifoType.Normal:
                    downChannelFifo = this.NormalDownFifo;
                    break;
                case ShareDownFifoType.Pause:
                    downChannelFifo = this.PauseDownFifo;
                    break;
                case ShareDownFifoType.Jiggle:
                    downChannelFifo = this.JiggleDownFifo;
                    break;

                default:
                    break;
            }
            return downChannelFifo;
        }

        /// <summary>
        /// 获取通道的<paramref name="shareUpFifoType"/>上FIFO。
        /// </summary>
        /// <param name="shareUpFifoType">上FIFO通道类型。</param>
        /// <returns>表示通道上FIFO的通道FIFO。</returns>
        public virtual ChannelFifo GetUpChannelFifo(ShareUpFifoType shareUpFifoType = ShareUpFifoType.Normal)
        {
            // Only the normal up FIFO exists, so every type returns it.
            ChannelFifo upChannelFifo = NormalUpFifo;
            switch (shareUpFifoType)
            {
                case ShareUpFifoType.Normal:
                    upChannelFifo = this.NormalUpFifo;
                    break;
                default:
                    break;
            }

            return upChannelFifo;
        }
    }
}
