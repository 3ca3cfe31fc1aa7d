/*
 * Pauses the task without checking CanExecute. It also tells the entered motion on each of up to
 * ten "BranchChannel" reference channels to leave. On the owning channel's Pausing event it starts
 * the empty Pause action on a worker. Initialize subscribes to StateChanged and collects the
 * branch channels. Build creates the delegate and an empty channel array. Execute sets the pending
 * flag, calls the base pause, then stops the branch motions.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public partial class TaskPauseCommand_PostActionInLua : TaskPauseCommand
    {
        private bool m_bPause = false;
        private Action m_action = null;
        /// <summary>
        /// Build sets this to an empty array, and Initialize grows it by one for each branch
        /// channel found.
        /// </summary>
        private Channel[] m_arrBrachChannels;

        public TaskPauseCommand_PostActionInLua()
        {
             
        }
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            m_action = new Action(Pause);
            // 取得轨迹动态切分通道数组
            m_arrBrachChannels = new Channel[0];

            return base.Build(addInType_, ref buildError_);
        }

        public override void Execute(object parameter_)
        {
            // 这里直接无条件用 true ，不判断 CanExecute(parameter_), 
            // 主要是情况： 执行过一次 WHMC_COMMAND5_PAUSE 指令，即暂停了指令，效果没出来，
            // 又无暂停入口了；所以直接无条件暂停。
            this.m_bPause = true;

            base.Execute(parameter_);

            // 在暂停中暂停轨迹切分通道的轨迹动态切分轨迹
            if (m_arrBrachChannels != null)
            {
                IMotion currentMotion;
                foreach (Channel brachChannel in m_arrBrachChannels)
                {
                    if (brachChannel != null)
                    {
                        // 停止轨迹动态切分轨迹（轨迹动态切分通道状态是空闲，还是有切分轨迹）
                        currentMotion = brachChannel.CurrentMotion;
                        // Only an entered motion that is not already leaving is told to leave.
                        if (currentMotion != null && currentMotion.IsEntered && !currentMotion.IsLeaving)
                        {
                            currentMotion.BeginLeave(false, null, null);
                        }
                    }
                }
            }

        }

        protected override void Initialize()
        {
            base.Initialize();
            if (AbstrackTask != null)
            {
                AbstrackTask.Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(channel_StateChanged);
            }

            //初始化通道，可以多个切分
            int i = 0;
            Channel channel;
            while (true)
            {
                // Names are tried in order from BranchChannel0. The first missing index ends the
                // search, and at most 10 channels are taken. For example, channels 0, 1 and 3
                // registered give an array of two channels.
                string objName = String.Format("BranchChannel{0}", i);
                channel = this.MCRefComponentManager.GetComponent<Channel>(objName);
                if (channel == null)
                {
                    break;
                }

                int nSize = i + 1;
                Array.Resize<Channel>(ref m_arrBrachChannels, nSize);
                m_arrBrachChannels[i] = channel;
                ++i;

                if (i >= 10)
                {
                    break;
                }
            }
        }

        protected void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {
            // Running or Cranking clears the flag, so a later Pausing not preceded by Execute does
            // nothing.
            if (e_.NewState == ChannelState.Running
                || e_.NewState == ChannelState.Cranking
                || e_.NewState == ChannelState.Running)
            {
                m_bPause = false;
            }

            // Fires the Pause action asynchronously once the channel actually reports Pausing.
            if (m_bPause && e_.NewState == ChannelState.Pausing)
            {
                //在暂停动作执行完毕后执行
                this.m_action.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// 暂停后的动作原在 Lua 脚本中，没有哪里给出脚本，也没有动作列表：什么也不做
        /// </summary>
        protected void Pause()
        {
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }
            // Null when no runtime exists; otherwise it returns the bit-port manager at a fixed
            // component path.
            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }
    }
}
