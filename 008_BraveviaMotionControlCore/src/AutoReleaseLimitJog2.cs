/*
 * Lets an axis be jogged off a tripped limit switch while its channel is in emergency stop. When
 * the jog is entered, Backup checks that the channel is in Estop and that the number of active
 * ports from the chosen source equals the manager's AlarmPortCount. If so, it shields those ports
 * and sets IsAutoReleaseLimiting, and Restore undoes this when the jog is left or forcibly left.
 * While the flag is set, RunAxis refuses to move toward a shielded limit, takes the affected
 * channels out of Estop, waits, and then starts the base jog.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class AutoReleaseLimitJog2 : JogMotion,IAutoReleaseLimit
    {
        /// <summary>
        /// Chooses which ports GetPorts yields: the limit inputs of every kernel axis, the limit
        /// inputs of the owning channel's axes, or the input ports referenced by RefBitPortManager.
        /// </summary>
        internal AlarmPortSource Source { get; set; }

        /// <summary>
        /// Holds the ports that Backup shielded; it is non-empty only while IsAutoReleaseLimiting
        /// is true, and CanRunAxis reads it to block motion further into a limit that was active on
        /// entry.
        /// </summary>
        private List<IInBitPort> alarmPorts = new List<IInBitPort>();
        private List<IInBitPort> addinPorts;

        /// <summary>
        /// Published as a state parameter in Initialize; Backup sets it and Restore clears it.
        /// </summary>
        public bool IsAutoReleaseLimiting { get; set; }
        internal List<IInBitPort> AddinPorts
        {
            get
            {
                // Built once, on first read, from the keys of RefBitPortManager's dictionary; keys
                // that do not resolve to an input port are dropped, and later changes to the
                // dictionary are not picked up.
                if (addinPorts != null)
                {
                    return addinPorts;
                }
                addinPorts = new List<IInBitPort>();
                foreach (var item in RefBitPortManager.RefDataDictionary)
                {
                    var port = RefBitPortManager.GetBitPort(item.Key) as IInBitPort;
                    if (port != null)
                    {
                        addinPorts.Add(port);
                    }
                }
                return addinPorts;
            }
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // Defaults to the kernel source when the attribute is missing or blank; Enum.Parse
                // ignores case, and an unknown name throws, so Build returns false.
                Source = AlarmPortSource.AlarmAxisOfKernel;
                var element = addInType.Element;
                var strPara = element.GetAttribute("AlarmPortSource");
                if (!string.IsNullOrWhiteSpace(strPara))
                {
                    Source = (AlarmPortSource)Enum.Parse(typeof(AlarmPortSource), strPara, true);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
            }
            // Any exception from parsing or from the base build ends here, and buildError is not
            // filled in by this method.
            return false;
        }

        public override void Initialize()
        {
            var nameSpace = MCRuntime.Instance.DataManager.State.Create(Name);
            // The getter and setter lambdas give the state node direct access to the live
            // property, so an external write can change the flag.
            nameSpace.CreateParamterNode<bool>(nameof(IsAutoReleaseLimiting),
                () =>
                {
                    return this.IsAutoReleaseLimiting;
                },
                (d) =>
                {
                    IsAutoReleaseLimiting = d;
                });

            base.Initialize();
        }

        public override void Configure()
        {
            base.Configure();
        }

        public override bool IsBusy
        {
            get
            {
                if (base.IsBusy)
                {
                    return true;
                }
                //急停状态不能运行
                if (this.Owner.ChannelState == ChannelState.Estop && this.CanReleaseLimit() == false)
                {
                    return true;
                }
                return false;
            }
        }

       

        public override void RunAxis(Direction direction, int index)
        {
            if (!IsEntered || IsLeaving)
            {
                //不是在手摇进程内
                return;
            }
            var interpolator = interpolators[index]
                               as JogMotionInterpolator;
            // A request for the direction the axis is already jogging in does nothing.
            if (interpolator.Direction == direction)
            {
                return;
            }
            
            // Stop requests (Undefined) and jogs without auto-release go straight to the base jog,
            // with no limit check or Estop reset.
            if (!IsAutoReleaseLimiting || direction == Direction.Undefined)
            {
                //非自动限位
                base.RunAxis(direction, index);
                return;
            }

            // A blocked direction ends the whole jog with Leave(true); OnLeft then calls Restore,
            // which unshields the ports.
            if (!CanRunAxis(direction, index))
            {
                Leave(true);
                return;
            }
            //只有自动限位且可以运行
            if (Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                //通道告警类型下的准备
                if (ChannelStateHelper.IsEstop(this.Owner.ChannelState))
                {
                    // With the channel source, only the owning channel is reset; the wait is three
                    // multimedia timer intervals truncated to int, e.g. an interval of 2 ms gives
                    // 6 ms.
                    this.Owner.SetState(ChannelState.Idle, PromptType.None, 0);
                    Thread.Sleep((int)this.Owner.Owner.MultimediaTimer.Interval * 3);
                }
            }
            else if (Source == AlarmPortSource.AlarmAxisOfKernel||
                     Source == AlarmPortSource.AlarmOfAddin)
            {
                //内核的准备
                foreach (Channel c in this.Owner.Owner.Channels)
                {
                    if (ChannelStateHelper.IsEstop(c.ChannelState))
                    {
                        // With the kernel or add-in source, every channel of the kernel that is in
                        // Estop is set to Idle before the same three-interval wait.
                        c.SetState(ChannelState.Idle, PromptType.None, 0);
                    }
                }
                Thread.Sleep((int)this.Owner.Owner.MultimediaTimer.Interval * 3);
            }
            base.RunAxis(direction, index);
        }

        public virtual bool CanRunAxis(Direction direction,int index)
        {
            // A slot that is not an IAxisPort can never run; for example, if the negative limit
            // was shielded on entry, Negative is refused while Positive is allowed, which moves
            // the axis off the switch.
            var axis = this.Owner.Axes[index] as IAxisPort;
            if (axis == null ||
                (alarmPorts.Contains(axis.NegativeLimit) && direction == Direction.Negative) ||
                (alarmPorts.Contains(axis.PositiveLimit) && direction == Direction.Positive))
            {
                return false;
            }
            var interpolator = interpolators[index]
                              as JogMotionInterpolator;
            // While auto-release is on, an axis that is moving cannot be reversed directly; it
            // must first be stopped with Undefined.
            if (IsAutoReleaseLimiting &&
                direction != Direction.Undefined &&
                interpolator.Direction != Direction.Undefined &&
                direction != interpolator.Direction)
            {
                return false;
            }
            return true;
        }


        public bool CanReleaseLimit()
        {
            // Example: two limits are active, AlarmPortCount is 2 and the channel is in Estop, so
            // the result is true; if AlarmPortCount is 3, some other alarm is active and the
            // result is false; if no port is active, the result is false.
            var allAlarm = GetPorts().Count(d => d.Value);

            return allAlarm != 0 &&
                   Owner.ChannelState == ChannelState.Estop &&
                   Owner.Owner.BitPortManager.AlarmPortCount == allAlarm;
        }

        public bool CanReleaseLimit(Direction direction,int index)
        {
            if (!CanReleaseLimit())
            {
                return false;
            }
            var axis = this.Owner.Axes[index] as IAxisPort;
            if(axis == null)
            {
                return false;
            }
            // Unlike CanRunAxis, this overload checks the live limit values and refuses any
            // direction whose limit input is currently on.
            if (axis.PositiveLimit.Value &&
                direction == Direction.Positive)
            {
                return false;
            }
            if (axis.NegativeLimit.Value &&
                direction == Direction.Negative)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is a lazy iterator, and because Source holds a single value only one branch yields;
        /// each axis contributes its positive limit and then its negative limit.
        /// </summary>
        private IEnumerable<IInBitPort> GetPorts()
        {
            if (Source == AlarmPortSource.AlarmOfAddin)
            {
                foreach(var item in this.AddinPorts)
                {
                    yield return item;
                }
            }
            if (Source == AlarmPortSource.AlarmAxisOfKernel)
            {
                foreach (var item in Owner.Owner.Axes)
                {
                    var axis = item as IAxisPort;
                    if (axis == null)
                    {
                        continue;
                    }
                    yield return axis.PositiveLimit;
                    yield return axis.NegativeLimit;
                }
            }
            if (Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                foreach (var item in Owner.Axes)
                {
                    var axis = item as IAxisPort;
                    if (axis == null)
                    {
                        continue;
                    }
                    yield return axis.PositiveLimit;
                    yield return axis.NegativeLimit;
                }
            }
            yield break;
        }
        
        protected override void OnEntered(object sender,EventArgs e)
        {
            // Backup runs before the base entry handler, so the ports are already shielded when
            // the jog becomes active.
            Backup();
            base.OnEntered(sender, e);
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            base.OnLeft(sender, e);
            // Restore runs after the base leave handler has finished.
            Restore();
        }

        public override void ForceLeaving()
        {
            base.ForceLeaving();
            Restore();
        }

        private void Backup()
        {
            // Returning early on a repeated entry keeps the port list captured by the first Backup
            // instead of rebuilding it from ports that are now shielded.
            if (this.IsAutoReleaseLimiting)
            {
                return;
            }
            if (!CanReleaseLimit())
            {
                return;
            }

            //备份
            alarmPorts.Clear();
            // Only ports whose value is on at this moment are captured and shielded.
            foreach (var port in GetPorts())
            {
                if (!port.Value)
                {
                    continue;
                }
                alarmPorts.Add(port);
            }
            //释放
            foreach (var port in alarmPorts)
            {
                port.ShieldedSignal = true;
            }
            IsAutoReleaseLimiting = true;
            Thread.Sleep((int)this.Owner.Owner.MultimediaTimer.Interval * 3);
        }

        private void Restore()
        {
            // The guard makes repeated calls harmless, because both OnLeft and ForceLeaving call
            // Restore.
            if (!IsAutoReleaseLimiting)
            {
                return;
            }
            //还原
            foreach (var port in alarmPorts)
            {
                port.ShieldedSignal = false;
            }
            alarmPorts.Clear();
            IsAutoReleaseLimiting = false;
            Thread.Sleep((int)this.Owner.Owner.MultimediaTimer.Interval * 3);
        }

        internal enum AlarmPortSource
        {
            AlarmAxisOfKernel,
            AlarmAxisOfChannel,
            AlarmOfAddin,
        }
    }
}
