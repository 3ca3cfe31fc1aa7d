/*
 * Lets a channel move out of a limit-switch emergency stop by temporarily masking the limit inputs
 * that are active. GetPorts chooses which limit inputs to watch, based on Source: add-in ports,
 * every kernel axis, or only this channel's axes. CanReleaseLimit allows a release only while the
 * channel is in Estop and the number of active inputs equals the expected alarm count. Backup
 * records and shields the active inputs, CanRunAxis then blocks motion toward any shielded limit,
 * and Restore unshields them. SetReady clears the Estop state on the affected channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class AutoReleaseLimit : MCAbstractComponent<Channel>
    {
        internal AlarmPortSource Source { get; set; }

        internal bool EnableAlarm { get; set; }

        /// <summary>
        /// Ports shielded by Backup. Restore must unshield exactly this set, so it is only rebuilt
        /// when no release is in progress.
        /// </summary>
        private List<IInBitPort> alarmPorts = new List<IInBitPort>();

        private List<IInBitPort> addinPorts;

        public bool IsAutoReleaseLimiting
        {
            get;
            set;
        }

        public int AlarmPortCount
        {
            get;
            set;
        }

        /// <summary>
        /// Built on first access from RefBitPortManager.RefDataDictionary, keeping only entries
        /// that are input bit ports. The list is cached, so ports added later are not seen.
        /// </summary>
        internal List<IInBitPort> AddinPorts
        {
            get
            {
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

        internal enum AlarmPortSource
        {
            AlarmAxisOfKernel,
            AlarmAxisOfChannel,
            AlarmOfAddin
        }
        /// <summary>
        /// Source defaults to AlarmAxisOfKernel when the attribute is blank. A bad enum or bool
        /// value ends in the catch block, which returns false and leaves buildError untouched.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            Source = AlarmPortSource.AlarmAxisOfKernel;
            try
            {
                XmlElement xmlElement = addInType.Element;

                //急停输出口来源
                var s = xmlElement.GetAttribute("AlarmPortSource");
                if (!string.IsNullOrWhiteSpace(s))
                {
                    Source = (AlarmPortSource)Enum.Parse(typeof(AlarmPortSource), s, true);
                }

                //是否启止报警端口
                var enablealarm = xmlElement.GetAttribute("EnableAlarm");
                if (!string.IsNullOrWhiteSpace(enablealarm))
                {
                    EnableAlarm = bool.Parse(enablealarm);
                }

                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Publishes IsAutoReleaseLimiting and AlarmPortCount as writable state nodes.
        /// AlarmPortCount is the expected count that CanReleaseLimit uses when EnableAlarm is true.
        /// </summary>
        public override void Initialize()
        {
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.State.Create(Name);

            node.CreateParamterNode<bool>("IsAutoReleaseLimiting", () => IsAutoReleaseLimiting,
                (d) => IsAutoReleaseLimiting = d);
            node.CreateParamterNode<int>("AlarmPortCount", () => AlarmPortCount,
                (d) => AlarmPortCount = d);

            base.Initialize();
        }

        public override void Configure()
        {
            IsConfigured = true;
        }

        /// <summary>
        /// In channel mode, only this channel is reset to Idle, and only if it is in Estop; the
        /// wait happens only in that case. In kernel and add-in modes, every channel in Estop is
        /// reset and the wait always happens. The wait lasts three timer intervals; with an
        /// interval of 1 it is 3 ms.
        /// </summary>
        public void SetReady()
        {
            if (Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                if (Owner.ChannelState.IsEstop())
                {
                    Owner.SetState(ChannelState.Idle);
                    System.Threading.Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
                }
            }
            else if (Source == AlarmPortSource.AlarmAxisOfKernel || Source == AlarmPortSource.AlarmOfAddin)
            {
                foreach (Channel item in Owner.Owner.Channels)
                {
                    if (item.ChannelState.IsEstop())
                    {
                        item.SetState(ChannelState.Idle);
                    }
                }
                System.Threading.Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
            }
        }

        /// <summary>
        /// Returns false for an index past the channel's axes or for an axis without limit ports.
        /// Otherwise, motion is refused only toward a limit that Backup shielded.
        /// </summary>
        public virtual bool CanRunAxis(Direction direction, int index)
        {
            if (index >= Owner.Axes.Length)
                return false;

            var axisPort = Owner.Axes[index] as IAxisPort;
            if (axisPort == null)
            {
                return false;
            }

            // The && operators bind tighter than ||, so each direction is checked only against its
            // own limit.
            if (alarmPorts.Contains(axisPort.NegativeLimit) && direction == Direction.Negative ||
                 alarmPorts.Contains(axisPort.PositiveLimit) && direction == Direction.Positive)
            {
                return false;
            }

            return true;
        }      

        /// <summary>
        /// For example: in Estop with EnableAlarm false, one active limit input and a kernel
        /// AlarmPortCount of 1 give true. Two active inputs against an expected count of 1 give
        /// false.
        /// </summary>
        public bool CanReleaseLimit()
        {
            var getportlist = GetPorts().ToList();
            var alarmcount = getportlist.Count(d => d.Value);
            if (alarmcount == 0)
            {
                return false;
            }
            // Outside Estop, a release is never allowed.
            if (Owner.ChannelState == ChannelState.Estop)
            {
                // The expected count comes from the kernel BitPortManager unless EnableAlarm is
                // set, in which case it comes from this component's own AlarmPortCount.
                if (!EnableAlarm)
                    return Owner.Owner.BitPortManager.AlarmPortCount == alarmcount;
                return this.AlarmPortCount == alarmcount;
            }

            return false;
        }

        /// <summary>
        /// Besides the general check, the requested direction must not point into a limit that is
        /// still active, so only motion away from the active limit passes.
        /// </summary>
        public bool CanReleaseLimit(Direction direction, int index)
        {
            if (!CanReleaseLimit())
            {
                return false;
            }

            var axisPort = Owner.Axes[index] as IAxisPort;
            if (axisPort == null)
            {
                return false;
            }
            if (axisPort.PositiveLimit.Value && direction == Direction.Positive)
            {
                return false;
            }
            if (axisPort.NegativeLimit.Value && direction == Direction.Negative)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lazily yields the inputs to watch. For axis sources, each axis with limit ports
        /// contributes its positive limit and then its negative limit; other axes are skipped.
        /// </summary>
        private IEnumerable<IInBitPort> GetPorts()
        {
            if (Source == AlarmPortSource.AlarmOfAddin)
            {
                foreach (var port in AddinPorts)
                {
                    yield return port;
                }
            }
            else if (Source == AlarmPortSource.AlarmAxisOfKernel)
            {
                var axess = Owner.Owner.Axes;
                foreach (var item in axess)
                {
                    var axisPort = item as IAxisPort;
                    if (axisPort == null)
                    {
                        continue;
                    }
                    yield return axisPort.PositiveLimit;
                    yield return axisPort.NegativeLimit;
                }
            }
            else if (Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                var axess = Owner.Axes;
                foreach (var item in axess)
                {
                    var axisPort = item as IAxisPort;
                    if (axisPort == null)
                    {
                        continue;
                    }
                    yield return axisPort.PositiveLimit;
                    yield return axisPort.NegativeLimit;
                }
            }
        }

        /// <summary>
        /// Returns early when a release is already in progress or not allowed. This prevents
        /// re-snapshotting ports that are already shielded.
        /// </summary>
        public virtual void Backup()
        {
            if (IsAutoReleaseLimiting || !CanReleaseLimit())
                return;

            alarmPorts.Clear();
            // The full list of active ports is collected before any port is shielded.
            foreach (IInBitPort item in GetPorts())
            {
                if (item.Value)
                {
                    alarmPorts.Add(item);
                }
            }

            foreach (IInBitPort item in alarmPorts)
            {
                item.ShieldedSignal = true;
            }

            IsAutoReleaseLimiting = true;
        }

        /// <summary>
        /// Has no effect unless Backup took effect. It clears the shields and the recorded list so
        /// that a later Backup starts fresh.
        /// </summary>
        public virtual void Restore()
        {
            if (!IsAutoReleaseLimiting)
                return;

            foreach (IInBitPort item in alarmPorts)
            {
                item.ShieldedSignal = false;
            }
            alarmPorts.Clear();

            IsAutoReleaseLimiting = false;
        }


    }
}
