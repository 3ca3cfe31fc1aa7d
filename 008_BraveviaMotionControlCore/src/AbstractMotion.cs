/*
 * Base for a channel-owned motion that moves through a guarded enter and leave lifecycle. Enter
 * and Leave run their inner step through MCRuntime.Instance.Application.Call, and BeginLeave runs
 * it through BeginCall. Entering checks the motion with its owner, swaps this motion's Frames into
 * the channel owner's ChannelManager, then raises Entering and Entered. Leaving raises Leaving and
 * Left, puts back the saved frames and ends with NextReady. IsEntered and IsLeaving are the shared
 * flags that turn a repeated enter or leave into a no-op and refuse an enter while a leave is
 * running. A channel emergency stop, an out-of-limit lock, or an End command read by Process
 * forces a leave.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public abstract class AbstractMotion : MCAbstractComponent<Channel>, IMotion, IMCReadInstruction
    {
        public abstract string Description { get; }
        public abstract bool IsBusy { get; }
        /// <summary>
        /// Volatile, so a flag written during enter or leave on one thread is seen at once by
        /// readers on other threads, such as the state-node getters and ProcessChannelStateChanged.
        /// </summary>
        private volatile bool isEntered = false;
        public bool IsEntered
        {
            get { return isEntered; }
            protected set { isEntered = value; }
        }
        private volatile bool isLeaving = false;
        public bool IsLeaving
        {
            get { return isLeaving; }
            protected set { isLeaving = value; }
        }
        /// <summary>
        /// Frames parsed from the component's XML in Build; when null, ConfigureChannelFrame and
        /// RestoreChannelFrame leave the channel manager untouched.
        /// </summary>
        public ChannelFrame[] Frames { get; set; }
        /// <summary>
        /// Returns false with the exception message in buildError if any step throws, for example
        /// reading the ComponentName attribute or parsing the frames; on success the base Build
        /// decides the result.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                var element = addInType.Element;
                Name = element.Attributes["ComponentName"].Value;
                var childCount = element.ChildNodes.Count;
                Frames = ChannelConfigureFrameParser.GetChannelFrameFromXmlElement(element);
                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                buildError = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Registers getters under a state node named after the component, so Build must already
        /// have set Name; each lambda reads the property at the moment it is invoked.
        /// </summary>
        public override void Initialize()
        {
            var node = MCRuntime.Instance.DataManager.State.Create(Name);
            node.CreateParamterNode<bool>("IsBusy", () => this.IsBusy);
            node.CreateParamterNode<bool>("IsEntered", () => this.IsEntered);
            node.CreateParamterNode<bool>("IsLeaving", () => this.IsLeaving);
            node.CreateRefParamterNode<string>("Description", () => this.Description);
            base.Initialize();
        }
        /// <summary>
        /// Marks the motion configured without calling the base Configure.
        /// </summary>
        public override void Configure()
        {
            this.IsConfigured = true;
        }
        /// <summary>
        /// The channel manager's frames saved by ConfigureChannelFrame on enter, put back by
        /// RestoreChannelFrame on leave, then cleared.
        /// </summary>
        private ChannelFrame[] oldFrames;
        protected virtual void ConfigureChannelFrame()
        {
            if (Frames == null)
            {
                return;
            }
            // Keeps the frames in use before, so RestoreChannelFrame reapplies the prior
            // configuration.
            oldFrames = this.Owner.Owner.ChannelManager.Frames;
            // Apply follows each Frames assignment, here and again in RestoreChannelFrame.
            this.Owner.Owner.ChannelManager.Frames = Frames;
            this.Owner.Owner.ChannelManager.Apply();

        }
        /// <summary>
        /// Uses the same Frames null check as ConfigureChannelFrame, so a motion without frames
        /// neither saves nor restores anything.
        /// </summary>
        protected virtual void RestoreChannelFrame()
        {
            if (Frames == null)
            {
                return;
            }
            this.Owner.Owner.ChannelManager.Frames = oldFrames;
            this.Owner.Owner.ChannelManager.Apply();
            oldFrames = null;
        }
        /// <summary>
        /// Ignored unless the motion has entered. An emergency stop, or a lock whose prompt is
        /// LockOutOfLimit, forces Leave(false), so Leaving, Left and NextReady all carry Normal
        /// false.
        /// </summary>
        public virtual void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            if (!IsEntered)
            {
                return;
            }
            if (e.NewState == ChannelState.Estop
                 || (e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit))
            {
                this.Leave(false);
            }
        }
        /// <summary>
        /// Runs the guarded enter through the application's Call and casts its return value to
        /// bool. The result is false while a leave is in progress, and true without entering again
        /// when the motion has already entered.
        /// </summary>
        public bool Enter()
        {
            Func<bool> action = () => this.OnInternalEnterImplement();
            return (bool)MCRuntime.Instance.Application.Call(action, null);
        }
        private bool OnInternalEnterImplement()
        {
            if (IsLeaving)
            {
                return false;
            }
            if (IsEntered)
            {
                return true;
            }
            var result = OnEnterImplement();
            return result;
        }
        /// <summary>
        /// A failed check returns false before any state changes. IsEntered is set before the
        /// frames are swapped and the events raised, so Entering and Entered handlers already see
        /// the motion as entered.
        /// </summary>
        protected virtual bool OnEnterImplement()
        {
            if (!VerifyMotion())
            {
                return false;
            }
            IsEntered = true;
            ConfigureChannelFrame();
            OnRaiseEntering();
            OnRaiseEnter();
            return true;
        }
        protected virtual bool VerifyMotion()
        {
            return Owner.VerifyMotion(this);
        }
        /// <summary>
        /// FIFO type cleared by ClearChannelBuffer; overriding this changes which shared down FIFO
        /// the owner clears.
        /// </summary>
        protected virtual ShareDownFifoType GetDownFifo()
        {
            return ShareDownFifoType.Normal;
        }
        /// <summary>
        /// 清除DownFifo
        /// </summary>
        protected virtual void ClearChannelBuffer()
        {
            Owner.ClearBuffer(GetDownFifo());
        }
        /// <summary>
        /// IsLeaving is set first, so a nested Enter from a Leaving or Left handler returns false.
        /// IsEntered drops between Leaving and Left, and the frames are restored after Left.
        /// IsLeaving is cleared before NextReady, so a NextReady handler can enter this motion
        /// again.
        /// </summary>
        protected virtual bool OnLeaveImplement(bool normal)
        {
            if (IsLeaving)
            {
                return false;
            }
            IsLeaving = true;
            OnRaiseLeaving(normal);
            IsEntered = false;
            OnRaiseLeft(normal);
            RestoreChannelFrame();
            IsLeaving = false;
            OnRaiseNextReady(normal);
            return true;
        }
        /// <summary>
        /// Leaving a motion that has not entered counts as success and raises no events.
        /// </summary>
        private bool OnInternalLeaveImplement(bool normal)
        {
            if (!IsEntered)
            {
                return true;
            }
            var result = OnLeaveImplement(normal);
            return result;
        }
        /// <summary>
        /// 离开
        /// </summary>
        public bool Leave(bool normal)
        {
            // Unlike BeginLeave, this returns the guarded leave's result, cast from the value Call
            // returns.
            Func<bool> action = () => this.OnInternalLeaveImplement(normal);
            var result = (bool)MCRuntime.Instance.Application.Call(action, null);
            return result;
        }
        /// <summary>
        /// 强制离开
        /// </summary>
        public abstract void ForceLeaving();
        /// <summary>
        /// 请求离开
        /// </summary>
        public void BeginLeave(bool normal, AsyncCallback callback = null, object state = null)
        {
            // Queues the same guarded leave through BeginCall and returns without a result.
            Func<bool> action = () => this.OnInternalLeaveImplement(normal);
            MCRuntime.Instance.Application.BeginCall(action, null);
        }
        /// <summary>
        /// Each accessor below swaps its handler field without a lock. It combines or removes
        /// against a snapshot, and CompareExchange retries whenever another thread changed the
        /// field in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler<EventArgs> Entering
        {
            add
            {
                EventHandler<EventArgs> oldHandler;
                EventHandler<EventArgs> currentHandler;
                do
                {
                    oldHandler = this.enteringHandler;
                    currentHandler = (EventHandler<EventArgs>)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enteringHandler, currentHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<EventArgs> oldHandler;
                EventHandler<EventArgs> currentHandler;
                do
                {
                    oldHandler = this.enteringHandler;
                    currentHandler = (EventHandler<EventArgs>)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enteringHandler, currentHandler, oldHandler) != oldHandler);
            }
        }
        public event EventHandler<EventArgs> Entered
        {
            add
            {
                EventHandler<EventArgs> oldHandler;
                EventHandler<EventArgs> currentHandler;
                do
                {
                    oldHandler = this.enteredHandler;
                    currentHandler = (EventHandler<EventArgs>)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enteredHandler, currentHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<EventArgs> oldHandler;
                EventHandler<EventArgs> currentHandler;
                do
                {
                    oldHandler = this.enteredHandler;
                    currentHandler = (EventHandler<EventArgs>)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enteredHandler, currentHandler, oldHandler) != oldHandler);
            }
        }
        public event EventHandler<MotionLeaveEventAgrs> Leaving
        {
            add
            {
                EventHandler<MotionLeaveEventAgrs> oldHandler;
                EventHandler<MotionLeaveEventAgrs> currentHandler;
                do
                {
                    oldHandler = this.leavingHandler;
                    currentHandler = (EventHandler<MotionLeaveEventAgrs>)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionLeaveEventAgrs>>(ref this.leavingHandler, currentHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<MotionLeaveEventAgrs> oldHandler;
                EventHandler<MotionLeaveEventAgrs> currentHandler;
                do
                {
                    oldHandler = this.leavingHandler;
                    currentHandler = (EventHandler<MotionLeaveEventAgrs>)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionLeaveEventAgrs>>(ref this.leavingHandler, currentHandler, oldHandler) != oldHandler);
            }
        }
        public event EventHandler<MotionLeaveEventAgrs> Left
        {
            add
            {
                EventHandler<MotionLeaveEventAgrs> oldHandler;
                EventHandler<MotionLeaveEventAgrs> currentHandler;
                do
                {
                    oldHandler = this.leftHandler;
                    currentHandler = (EventHandler<MotionLeaveEventAgrs>)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionLeaveEventAgrs>>(ref this.leftHandler, currentHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<MotionLeaveEventAgrs> eventHandler;
                EventHandler<MotionLeaveEventAgrs> currentHandler;
                do
                {
                    eventHandler = this.leftHandler;
                    currentHandler = (EventHandler<MotionLeaveEventAgrs>)System.Delegate.Remove(eventHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionLeaveEventAgrs>>(ref this.leftHandler, currentHandler, eventHandler) != eventHandler);
            }
        }
        public event EventHandler<MotionNextReadyEventArgs> NextReady
        {
            add
            {
                EventHandler<MotionNextReadyEventArgs> oldHandler;
                EventHandler<MotionNextReadyEventArgs> currentHandler;
                do
                {
                    oldHandler = this.nextReadyHandler;
                    currentHandler = (EventHandler<MotionNextReadyEventArgs>)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionNextReadyEventArgs>>(ref this.nextReadyHandler, currentHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<MotionNextReadyEventArgs> eventHandler;
                EventHandler<MotionNextReadyEventArgs> currentHandler;
                do
                {
                    eventHandler = this.nextReadyHandler;
                    currentHandler = (EventHandler<MotionNextReadyEventArgs>)System.Delegate.Remove(eventHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<MotionNextReadyEventArgs>>(ref this.nextReadyHandler, currentHandler, eventHandler) != eventHandler);
            }
        }
        /// <summary>
        /// Overridable hooks; each one runs as the first handler of its event because the handler
        /// fields start out holding the static forwarders below.
        /// </summary>
        protected virtual void OnEntering(object sender, EventArgs e)
        {
        }
        protected virtual void OnEntered(object sender, EventArgs e)
        {
        }
        protected virtual void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
        }
        protected virtual void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
        }
        protected virtual void OnNextReady(object sender, MotionNextReadyEventArgs e)
        {
        }
        /// <summary>
        /// Reads the field once into a local so the invocation list called is a single snapshot,
        /// even if the accessors swap the field meanwhile.
        /// </summary>
        protected void OnRaiseEntering()
        {
            EventHandler<EventArgs> entering = this.enteringHandler;
            if (entering != null)
            {
                entering(this, EventArgs.Empty);
            }
        }
        protected void OnRaiseEnter()
        {
            EventHandler<EventArgs> entered = this.enteredHandler;
            if (entered != null)
            {
                entered(this, EventArgs.Empty);
            }
        }
        protected void OnRaiseLeft(bool normal)
        {
            EventHandler<MotionLeaveEventAgrs> left = this.leftHandler;
            if (left != null)
            {
                var e = new MotionLeaveEventAgrs(normal);
                left(this, e);
            }
        }
        protected void OnRaiseLeaving(bool normal)
        {
            EventHandler<MotionLeaveEventAgrs> leaving = this.leavingHandler;
            if (leaving != null)
            {
                var e = new MotionLeaveEventAgrs(normal);
                leaving(this, e);
            }
        }
        protected void OnRaiseNextReady(bool normal)
        {
            EventHandler<MotionNextReadyEventArgs> nextReady = this.nextReadyHandler;
            if (nextReady != null)
            {
                var e = new MotionNextReadyEventArgs(normal);
                nextReady(this, e);
            }
        }

        /// <summary>
        /// The OnRaise methods pass this as the sender, so the cast yields the raising motion and
        /// dispatches to its override of the hook.
        /// </summary>
        private static void OnInternalEntering(object sender, EventArgs e)
        {
            var motion = sender as AbstractMotion;
            motion.OnEntering(sender, e);
        }
        private static void OnInternalEntered(object sender, EventArgs e)
        {
            var motion = sender as AbstractMotion;
            motion.OnEntered(sender, e);
        }
        private static void OnInternalLeaving(object sender, MotionLeaveEventAgrs e)
        {
            var motion = sender as AbstractMotion;
            motion.OnLeaving(sender, e);
        }
        private static void OnInternalLeft(object sender, MotionLeaveEventAgrs e)
        {
            var motion = sender as AbstractMotion;
            motion.OnLeft(sender, e);
        }
        private static void OnInternalNextReady(object sender, MotionNextReadyEventArgs e)
        {
            var motion = sender as AbstractMotion;
            motion.OnNextReady(sender, e);
        }

        /// <summary>
        /// Starting each field with its forwarder puts the hook first in the invocation list, since
        /// Delegate.Combine appends later subscribers after it.
        /// </summary>
        private EventHandler<EventArgs> enteringHandler = OnInternalEntering;
        private EventHandler<EventArgs> enteredHandler = OnInternalEntered;
        private EventHandler<MotionLeaveEventAgrs> leavingHandler = OnInternalLeaving;
        private EventHandler<MotionLeaveEventAgrs> leftHandler = OnInternalLeft;
        private EventHandler<MotionNextReadyEventArgs> nextReadyHandler = OnInternalNextReady;
        /// <summary>
        /// Treats commandPtr as a command that begins with a CommandHeader, so it must point to a
        /// valid command block. Only an End command acts here: it starts a leave that counts as
        /// normal when EndType is NormalEnd. The method returns true for every command.
        /// </summary>
        public virtual unsafe bool Process(IntPtr commandPtr)
        {
            var header = (CommandHeader*)commandPtr.ToPointer();
            if (header->CommandType == CommandType.End)
            {
                var command = (CommandEnd*)header;
                this.BeginLeave(command->EndType == EndType.NormalEnd, null, null);
            }
            return true;
        }
    }
}
