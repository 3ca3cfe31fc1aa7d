/*
 * Combines the states of every channel of every kernel into machine-wide flags and re-raises each
 * channel's StateChanged as its own event. Before Configure the channel list is empty, so
 * CanCloseSystem and CanModifyParameter return true while IsBusy and IsRunning return false.
 */
using System;
using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    public class MCMachineState : MCAbstractComponent<MCRuntime>
    {
        public MCMachineState() : this(string.Empty) { }

        private List<Channel> channels = new List<Channel>();

        public MCMachineState(string name)
        {
            this.Name = name;
        }

        public virtual bool CanCloseSystem
        {
            get
            {
                //系统关闭
                return TestChannelState(d => !ChannelStateHelper.IsRunning(d.ChannelState));
            }
        }

        public virtual bool IsBusy
        {
            get
            {
                // The machine is busy as soon as any channel is not idle.
                return !TestChannelState(d => ChannelStateHelper.IsIdle(d.ChannelState));
            }
        }

        public virtual bool CanModifyParameter
        {
            get
            {
                //1、停止状态
                //2、急停状态
                return TestChannelState(d => ChannelStateHelper.IsIdle(d.ChannelState) || ChannelStateHelper.IsEstop(d.ChannelState));
            }
        }

        public bool IsRunning
        {
            get
            {
                //运行状况
                return !TestChannelState(d => !ChannelStateHelper.IsRunning(d.ChannelState) && !ChannelStateHelper.IsLock(d.ChannelState)); //运行状况
            }
        }

        /// <summary>
        /// Returns true only when every channel passes, and stops at the first channel that fails.
        /// </summary>
        private bool TestChannelState(Func<Channel, bool> func)
        {
            for (int i = 0; i < channels.Count; i++ )
            {
                if (!func(channels[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override void Configure()
        {
           // Each call subscribes to and adds all channels again, so it should run once.
           foreach (var kernel in Owner.Kernels)
           {
               foreach (var channel in kernel.Channels)
               {
                   channel.StateChanged += this.OnMCMachineStateChanged;
                   channels.Add(channel);
               }
           }
        }

        private void OnMCMachineStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // Copying the handler to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var tem = StateChanged;
            if (tem != null)
            {
                tem(sender, e);
            }
        }

        public event System.EventHandler<ChannelStateChangeEventArgs> StateChanged;
    }
}
