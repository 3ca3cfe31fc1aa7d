/*
 * Stops the current motion of every channel. It first calls CloseScanCutting, then an optional
 * before-command named in the BeforeCommand attribute, then an optional IBeginStop hook. When the
 * main channel has an entered motion, only that motion is told to leave; the other channels are
 * stopped later from the main channel's CurrentMotionNextReady event. Otherwise every other
 * channel's motion is told to leave at once. The channel references and the pending flag are
 * static, so all instances share them and the latest Initialize sets them.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class SystemStopCommand_AllChannel : CommandBase
    {
        private static Channel m_mainChannel;
        private static Channel[] m_arrayChannels;
        /// <summary>
        /// Set when the main channel's motion is told to leave, and cleared when _NextReady stops
        /// the other channels.
        /// </summary>
        private static bool m_bLeaveBinaryChannel = false;

        private IBeginStop m_IBeginStop;

        #region member variable
        private string m_strBeforeCommand;
        /// <summary>
        /// Resolved on the first TryDoBeforeCommand that finds the command, then reused.
        /// </summary>
        CommandBase m_pBeforeCommand;
        #endregion


        #region overwrite

        public override bool CanExecute(object parameter_)
        {
            ChannelState channelState;
            // Null entries are skipped. The result is true when at least one channel is Pausing or
            // Running.
            bool bCanExecute = false;

            // 当有通道处于运行或暂停状态下才认为可以停止
            for (int nIndex = 0; nIndex < m_arrayChannels.Length; nIndex++)
            {
                if (m_arrayChannels[nIndex] != null)
                {
                    channelState = m_arrayChannels[nIndex].ChannelState;
                    if (channelState == ChannelState.Pausing
                        || channelState == ChannelState.Running)
                    {
                        bCanExecute = true;
                    }
                }
            }
            return bCanExecute;
        }

        /// <summary>
        /// 停止所有通道的动作，如果<see cref="CommandBase.MCRefComponentManager"/>中存在<see cref="IBeginStop"/>接口，则要先调用接口的<see cref="IBeginStop.BeginStop"/>方法
        /// </summary>
        /// <param name="parameter_">输入参数，没使用</param>
        public override void Execute(object parameter_)
        {
            Module1.CloseScanCutting();

            this.TryDoBeforeCommand(parameter_);
            IMotion currentMotion;
            if (m_IBeginStop != null)
            {
                m_IBeginStop.BeginStop();
            }

            //先停止主通道轨迹
            if (m_mainChannel.CurrentMotion != null && m_mainChannel.CurrentMotion.IsEntered && !m_mainChannel.CurrentMotion.IsLeaving)
            {
                // Only the main motion leaves here. The flag makes _NextReady stop the other
                // channels' motions when the main channel raises CurrentMotionNextReady.
                m_mainChannel.CurrentMotion.BeginLeave(false, null, null);
                m_bLeaveBinaryChannel = true;
            }
            else
            {
                // 停止所有通道轨迹
                for (int i = 0; i < m_arrayChannels.Length; ++i)
                {
                    currentMotion = m_arrayChannels[i].CurrentMotion;
                    // The comparison skips the main channel's motion, which in this branch is not
                    // entered or is already leaving.
                    if (currentMotion != null && currentMotion.IsEntered && !currentMotion.IsLeaving && m_mainChannel.CurrentMotion != currentMotion)
                    {
                        currentMotion.BeginLeave(false, null, null);
                    }
                }
            }
        }

        public SystemStopCommand_AllChannel()
        {
            m_pBeforeCommand = null;
            m_strBeforeCommand = null;
        }
        protected override void Initialize()
        {
            m_bLeaveBinaryChannel = false;
            m_arrayChannels = MCRuntime.Instance.CurrentKernel.Channels;
            m_mainChannel = MCRefComponentManager.GetComponent<Channel>("MainChannel");
            m_IBeginStop = MCRefComponentManager.GetComponent<IBeginStop>("IBeginStop");
            // The "MainChannel" reference is optional; without it, channel 0 of the current kernel
            // acts as the main channel.
            if (m_mainChannel == null)
            {
                m_mainChannel = m_arrayChannels[0];
            }
            // The handler is static and works only on the shared static fields.
            m_mainChannel.CurrentMotionNextReady += new EventHandler<MotionNextReadyEventArgs>(_NextReady);
            base.Initialize();
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            m_strBeforeCommand = addInType_.Element.GetAttribute("BeforeCommand");
            return base.Build(addInType_, ref buildError_);
        }


        #endregion

        public virtual bool TryDoBeforeCommand(object parameter_)
        {
            // The lookup runs only while no command has been found, so a name that finds nothing
            // is looked up again on every call.
            if (m_pBeforeCommand == null && !String.IsNullOrEmpty(m_strBeforeCommand))
            {
                MCCommandManager commandMgr = (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null && MCRuntime.Instance.DataManager.Commands != null) ? (MCRuntime.Instance.DataManager.Commands) : null;
                if (commandMgr != null)
                {

                    IMCCommand command = commandMgr.GetCommand(m_strBeforeCommand);
                    m_pBeforeCommand = command as CommandBase;
                }
            }

            // Returns true only when the before-command exists, was executable and has been
            // executed. Execute ignores this result.
            if (m_pBeforeCommand != null)
            {
                if (m_pBeforeCommand.CanExecute(parameter_))
                {
                    m_pBeforeCommand.Execute(parameter_);
                    return true;
                }
            }
            return false;
        }

        static void _NextReady(object sender_, MotionNextReadyEventArgs e_)
        {
            // 停止双通道轨迹
            if (m_bLeaveBinaryChannel)
            {
                // This uses the same leave rule as the else branch of Execute: every other
                // channel's entered motion that is not already leaving is told to leave. The flag
                // is then cleared, so later NextReady events do nothing.
                IMotion currentMotion;
                for (int i = 0; i < m_arrayChannels.Length; ++i)
                {
                    currentMotion = m_arrayChannels[i].CurrentMotion;
                    if (currentMotion != null && currentMotion.IsEntered && !currentMotion.IsLeaving && m_mainChannel.CurrentMotion != currentMotion)
                    {
                        currentMotion.BeginLeave(false, null, null);
                    }
                }
                m_bLeaveBinaryChannel = false;
            }
        }
    }
}
