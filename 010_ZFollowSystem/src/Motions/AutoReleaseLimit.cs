/*
 * Lets axes move off active limit switches by temporarily shielding those limit inputs. Build
 * reads from the add-in element which ports count as limits, and GetLimitPorts turns that choice
 * into the ports for one axis or for all. Backup records and shields every active limit port and
 * sets IsAutoReleaseLimiting. Restore unshields exactly those ports and clears the flag, so the
 * two calls pair up. While the flag is set, CanReleaseLimit allows motion despite an active limit,
 * and SetReady returns estopped channels to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Motions
{
    /// <summary>
    /// 帮助软件自动屏蔽和释放限位信号
    /// </summary>
    public class AutoReleaseLimit : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// Limit sources: every axis one level above the owning channel, only this channel's axes,
        /// or named input ports registered on this component.
        /// </summary>
        private enum AlarmPortSource
        {
            AlarmAxisOfKernel,
            AlarmAxisOfChannel,
            AlarmOfAddin
        }

        /// <summary>
        /// 告警来源
        /// </summary>
        AlarmPortSource Source
        {
            get;
            set;
        }
        /// <summary>
        /// 是否自动释放限位中
        /// </summary>
        public bool IsAutoReleaseLimiting
        {
            get;
            set;
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            // An unknown source name makes Enum.Parse throw; the exception is swallowed and Build
            // returns false.
            try
            {
                // Kernel axes are the default when the attribute is missing or blank; a given name
                // is parsed case-insensitively.
                Source = AlarmPortSource.AlarmAxisOfKernel;
                var element = addInType.Element;
                string strSource = element.GetAttribute("AlarmPortSource");
                if(!string.IsNullOrWhiteSpace(strSource))
                {
                    Source = (AlarmPortSource)Enum.Parse(typeof(AlarmPortSource), strSource, true);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            { }
            return false;
        }


        public override void Initialize()
        {
            var state = MCRuntime.Instance.DataManager.State.Create(Name);
            // The node can also write the flag, but that changes no shields, because only Backup
            // and Restore touch ports.
            state.CreateParamterNode<bool>("IsAutoReleaseLimiting",
                () =>
                {
                    return IsAutoReleaseLimiting;
                },
                d =>
                {
                    IsAutoReleaseLimiting = d;
                }
                );
            base.Initialize();
        }


        public override void Configure()
        {
            // Marks the component configured without calling the base Configure.
            IsConfigured = true;
        }

        IEnumerable<IInBitPort> GetLimitPorts(Direction direction, int index)//0正负限位都包括
        {
            //检查多功能卡自带的报警信号
            if(Source == AlarmPortSource.AlarmOfAddin)
            {
                string axisName = "";
                if(index >= 0)
                {
                    // For the add-in source, ports are matched by name prefix: axis description +
                    // "LIM", then "P" or "N". With Direction.Undefined no suffix is added, so both
                    // limits of the axis match.
                    axisName = Owner.Axes[index].Description +"LIM";
                }
                if(axisName.Length > 0)
                {
                    if (direction == Direction.Positive)
                    {
                        axisName += "P";
                    }
                    if (direction == Direction.Negative)
                    {
                        axisName += "N";
                    }
                }

                // Every registered input port is a candidate; ports that are not IInBitPort are
                // skipped.
                foreach (var item in this.RefBitPortManager.RefDataDictionary)
                {
                    var port = RefBitPortManager.GetBitPort(item.Key) as IInBitPort;
                    if (null == port)
                    {
                        continue;
                    }
                    //确定是否可能取到需要的端口
                    bool bExistShield = false;
                    // A port is excluded while a port named "Shield" plus its key exists and reads
                    // true, e.g. XLIMP is skipped when ShieldXLIMP is on.
                    foreach (var candidate in this.RefBitPortManager.RefDataDictionary)
                    {
                        string shieldName = "Shield" + item.Key;

                        var temPort = RefBitPortManager.GetBitPort(candidate.Key);
                        
                        if (null != temPort
                            && candidate.Key == shieldName
                            && temPort.Value
                            )
                        {
                            //设置了屏蔽端口开关
                            bExistShield = true;
                            break;
                        }
                    }


                    if (bExistShield)
                    {
                        continue;
                    }


                    // With an axis name, only keys starting with it pass: axis X with Positive
                    // gives XLIMP, which keeps XLIMP1 and drops XLIMN; with index -1 the name is
                    // empty and every unshielded input port passes.
                    if (axisName != "" && (axisName.Length > item.Key.Length || axisName != item.Key.Substring(0, axisName.Length)))
                    {
                        continue;
                    }

                    yield return port;
                }
                yield break;
            }

            //检查软件自带报警信号，通过约定实现
            if (index != -1)
            {

                // For a single axis, the kernel and channel sources both read this channel's axis
                // at that index.
                var axis = Owner.Axes[index] as IAxisPort;
                if (direction == Direction.Positive || direction == Direction.Undefined)
                {
                    yield return axis.PositiveLimit;
                }

                if (direction == Direction.Negative || direction == Direction.Undefined)
                {
                    yield return axis.NegativeLimit;
                }
                yield break;
            }

            // With index -1 the kernel source walks the axes one level above this channel, and the
            // channel source only this channel's axes; entries that are not IAxisPort are skipped.
            if (Source == AlarmPortSource.AlarmAxisOfKernel)
            {
                foreach (var item in this.Owner.Owner.Axes)
                {
                    var Axis = item as IAxisPort;

                    if(null == Axis)
                    {
                        continue;
                    }
                    if (direction == Direction.Positive || direction == Direction.Undefined)
                    {
                        yield return Axis.PositiveLimit;
                    }

                    if (direction == Direction.Negative || direction == Direction.Undefined)
                    {
                        yield return Axis.NegativeLimit;
                    }
                }
                yield break;
            }

            if (Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                foreach (var item in this.Owner.Axes)
                {
                    var Axis = item as IAxisPort;

                    if (null == Axis)
                    {
                        continue;
                    }
                    if (direction == Direction.Positive || direction == Direction.Undefined)
                    {
                        yield return Axis.PositiveLimit;
                    }

                    if (direction == Direction.Negative || direction == Direction.Undefined)
                    {
                        yield return Axis.NegativeLimit;
                    }
                }
                yield break;
            }
        }

        /// <summary>
        /// Parameterless overload that allows release in every case.
        /// </summary>
        public bool CanReleaseLimit()
        {
            return true;
        }
        /// <summary>
        /// 查询是否在限位状态
        /// </summary>
        /// <returns></returns>
        public bool IsInLimitState(int index)
        {
            // True when any limit of the axis, positive or negative, reads active.
            return this.GetLimitPorts(Direction.Undefined, index).Count(d => d.Value) > 0;
        }
        /// <summary>
        /// 查询是否可以释放限位
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="index">轴</param>
        /// <returns></returns>
        public bool CanReleaseLimit(Direction direction, int index)
        {

            //没有在限位状态认为可以运动
            if (this.GetLimitPorts(direction, index).Count(d => d.Value) == 0)
            {
                return true;
            }

            // With a limit active in that direction, motion is allowed only while auto release is
            // shielding limits.
            if (IsAutoReleaseLimiting)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears emergency-stop state by setting the affected channels Idle. For a channel
        /// source, only this channel is changed, and the wait happens only if it was in estop.
        /// </summary>
        public void SetReady()
        {
            if(Source == AlarmPortSource.AlarmAxisOfChannel)
            {
                if (ChannelStateHelper.IsEstop(Owner.ChannelState))
                {
                    Owner.SetState(Bravevia.MotionControl.Core.ChannelState.Idle);
                    // Waits three timer intervals passed to Thread.Sleep as milliseconds, e.g. an
                    // interval of 2 gives Sleep(6).
                    Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
                }
                return;
            }
            if (Source == AlarmPortSource.AlarmAxisOfKernel || Source == AlarmPortSource.AlarmOfAddin)
            {
                foreach (var channel in Owner.Owner.Channels)
                {
                    if (ChannelStateHelper.IsEstop(channel.ChannelState))
                    {
                        channel.SetState(Bravevia.MotionControl.Core.ChannelState.Idle);
                    }
                }
                // For kernel and add-in sources this wait happens even when no channel was in
                // estop.
                Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
                return;
            }
        }

        /// <summary>
        /// 备份有问题的限位信道
        /// </summary>
        public virtual void Backup()
        {
            // A second Backup while already shielding returns early, so the recorded list is not
            // replaced before Restore.
            if (IsAutoReleaseLimiting)
            {
                return;
            }
            _alarmPorts.Clear();
            // Index -1 gathers the limits of all axes for the configured source, and only ports
            // reading active are recorded.
            foreach (var port in this.GetLimitPorts(Direction.Undefined, -1))
            {
                if (port.Value)
                {
                    _alarmPorts.Add(port);
                }
            }

            foreach (var port in _alarmPorts)
            {
                port.ShieldedSignal = true;
            }
            IsAutoReleaseLimiting = true;
        }

        public virtual void Restore()
        {
            if (!IsAutoReleaseLimiting)
            {
                return;
            }

            // Unshields only the ports Backup recorded; a limit that became active afterwards was
            // never shielded and is untouched.
            foreach (var port in _alarmPorts)
            {
                port.ShieldedSignal = false;
            }
            _alarmPorts.Clear();
            IsAutoReleaseLimiting = false;


            // Same three-interval wait as SetReady, after the shields are lifted.
            Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
        }

        /// <summary>
        /// Ports shielded by the last Backup, held until Restore clears them.
        /// </summary>
        readonly List<IInBitPort> _alarmPorts = new List<IInBitPort>();
    }
}
