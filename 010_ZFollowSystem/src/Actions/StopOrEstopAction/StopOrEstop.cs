/*
 * Keeps the emergency-stop state, mirrors it against the e-stop bit port, and offers several stop
 * routines for the two motion channels. IsInEstopState raises IsInEstopStateChanged on every
 * change. When it turns true, it turns following off and stops automatic sensitivity setting
 * through SetStopState, which each stop routine except StopChannel0 and StopChannel1 also calls
 * after leaving motions. Port changes are marshalled to the UI dispatcher before they update the
 * state. A state change writes a test value back to the port unless the port already reports the
 * stop. Configure clears ZAxeUpMotion's one-time shield flag when following starts or a motion
 * enters either channel; StopAllMotions sets it.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.ZAxeActions;
using System.Windows;
using ZFollowSystem.Override.ZfsLog;
using ZFollowSystem.Motions;
using ZFollowSystem.Properties;
using ZFollowSystem.Actions.SensitivityLevelAction;
using ZFollowSystem.Axes;
using ZFollowSystem.Override.ZfsBitPort;
using ZFollowSystem.Actions.SampleActions;

namespace ZFollowSystem.Actions.StopOrEstopAction
{
    public class StopOrEstop : SubComponent
    {
        private DeviceControl _deviceControl;
        private ZAxeUpMotion _zAxeUpMotion;
        private SensitivityLevelManager _sensitivityLevelManager;
        /// <summary>
        /// Channels are read through Owner on every use, not cached.
        /// </summary>
        private Channel Channel0 { get { return Owner.Channel0; } }
        private Channel Channel1 { get { return Owner.Channel1; } }

        #region 变化标志
        private bool _isInEstopState;
        /// <summary>
        /// This is a public delegate field, not an event. Configure adds its port-writing handler
        /// with +=, so assigning the field with = would drop that handler.
        /// </summary>
        public EventHandler<OneEventArgs<bool>> IsInEstopStateChanged;

        #endregion

        #region 特性
        public bool IsInEstopState
        {
            get { return _isInEstopState; }
            set
            {
                // Only real transitions proceed, so repeated writes of the same value neither
                // rerun SetStopState nor raise the change notification.
                if (value == _isInEstopState) return;
                _isInEstopState = value;

                // Leaving the e-stop state only notifies; nothing here turns following back on.
                if (value)
                {
                    SetStopState();
                }

                if (IsInEstopStateChanged != null)
                {
                    IsInEstopStateChanged(this, new OneEventArgs<bool>(value));
                }
            }
        }


        public bool IsTaskEnd { get; set; }
        #endregion

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="nnt"></param>
        /// <param name="state"></param>
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Registered under the state node, so writing this state parameter goes through the
            // same setter and its side effects.
            state.CreateParamterNode<bool>("IsInEstopState",  () => IsInEstopState,
                d => IsInEstopState = d);
        }

        /// <summary>
        /// 设备配置
        /// </summary>
        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _zAxeUpMotion = Owner.GetSubComponent<ZAxeUpMotion>();
            _sensitivityLevelManager = Owner.GetSubComponent<SensitivityLevelManager>();

            #region 防失控标志
            // Turning following on clears the shield flag; turning it off leaves the flag as it
            // is.
            Owner.GetSubComponent<DeviceControl>().IsInFollowChanged += (e) =>
            {
                if (e.FirstArg)
                {
                    _zAxeUpMotion.WhetherShieldOneTimeZBackingDockPos = false;
                }
            };

            // After StopAllMotions, the flag stays true only until a non-null motion enters a
            // channel or following is turned on.
            Channel0.CurrentMotionEnter += (o, e) =>
            {
                //防失控,启动新任务的时候，识别队列
                if (Channel0.CurrentMotion != null)
                {
                    _zAxeUpMotion.WhetherShieldOneTimeZBackingDockPos = false;
                }
            };
            Channel1.CurrentMotionEnter += (o, e) =>
            {
                //防失控,启动新任务的时候，识别队列
                if (Channel1.CurrentMotion != null)
                {
                    _zAxeUpMotion.WhetherShieldOneTimeZBackingDockPos = false;
                }
            };
            #endregion

            #region 急停事件
            Owner.EstopPort.ValueChanged += (o, e) =>
            {
                // BeginInvoke queues the update on the UI thread and returns at once.
                // IsInEstopState and its handlers therefore change later, on the dispatcher
                // thread, not inside this port callback.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsInEstopState = e.NewValue;
                }));
            };
            IsInEstopStateChanged += (o, e) =>
            {
                // Nothing is written back if the port already reports e-stop and the state became
                // true. Every other transition, including clearing the state, writes the new state
                // as the port's test value.
                if (Owner.EstopPort.Value && e.FirstArg)
                {
                    return;
                }

                BitPortMgr.Instance.SetBitPortTestValue(Owner.EstopPort, e.FirstArg);
            };
            #endregion

            // The base configuration runs only after all subscriptions above are in place.
            base.Configure();
        }

        /// <summary>
        /// 设置停机状态引起的结果
        /// </summary>
        private void SetStopState()
        {
            // Shared end step of the e-stop setter and the stop routines: following is turned off
            // first, then automatic sensitivity setting is stopped.
            _deviceControl.OpenOrCloseFollowing = false;
            _sensitivityLevelManager.StopAutoSet();
        }


        #region 与运动有关
        /// <summary>
        /// 停机时会引起的任务操作
        /// </summary>
        public void StopChannel0()
        {
            // Leaves whatever motion is current, with no type or busy filter. It does not call
            // SetStopState; compare StopAllMotions and StopSystem.
            if (Channel0.CurrentMotion != null)
            {
                Channel0.CurrentMotion.BeginLeave(false, null, null);
            }
        }

        public void StopChannel1()
        {
            if (Channel1.CurrentMotion != null)
            {
                Channel1.CurrentMotion.BeginLeave(false, null, null);
            }
        }

        /// <summary>
        /// The only stop routine that sets the shield flag. It leaves any current motion on both
        /// channels before calling SetStopState.
        /// </summary>
        public void StopAllMotions()
        {
            if (Channel0.CurrentMotion != null)
            {
                Channel0.CurrentMotion.BeginLeave(false, null, null);
            }
            if (Channel1.CurrentMotion != null)
            {
                Channel1.CurrentMotion.BeginLeave(false, null, null);
            }

            _zAxeUpMotion.WhetherShieldOneTimeZBackingDockPos = true;

            SetStopState();
        }

        public void StopSystem(string logText = "")
        {
            if (!string.IsNullOrEmpty(logText))
            {
                ZfsLog.ShowEvent("o.Zfs", LogLevel.Warning, logText);
            }

            // Channel0 is left only when its motion is an AbstractTaskMotion; other motion types
            // keep running. Channel1 is left only when it is busy and not exempted below.
            if (Channel0 != null && Channel0.CurrentMotion is AbstractTaskMotion)
            {
                Channel0.CurrentMotion.BeginLeave(false, null, null);
            }
            if (Channel1 != null && Channel1.CurrentMotion != null && Channel1.CurrentMotion.IsBusy)
            {
                bool tmpGe = true;

                VariableStepMotion tmpVariableMotion = Channel1.CurrentMotion as VariableStepMotion;
                if (tmpVariableMotion != null)
                {
                    // A VariableStepMotion entered as ZDock or ZUpSafeHeight keeps running, as
                    // does any ZfsZJogMotion. A busy VariableStepMotion entered for any other type
                    // is left.
                    if (tmpVariableMotion.EnteredMotionType == ZMotionType.ZDock ||
                        tmpVariableMotion.EnteredMotionType == ZMotionType.ZUpSafeHeight)
                    {
                        tmpGe = false;
                    }
                }

                ZfsZJogMotion tmpZjogEndLogMtion = Channel1.CurrentMotion as ZfsZJogMotion;
                if (tmpZjogEndLogMtion != null)
                {
                    tmpGe = false;
                }

                if (tmpGe)
                {
                    Channel1.CurrentMotion.BeginLeave(false, null, null);
                }
            }
            SetStopState();
        }

        /// <summary>
        /// 碰板Stop
        /// </summary>
        /// <param name="logText"></param>
        public void CollidedStop(string logText = "")
        {
            if (!string.IsNullOrEmpty(logText))
            {
                ZfsLog.ShowEvent("o.Zfs", LogLevel.Warning, logText);
            }

            if (Channel0 != null && Channel0.CurrentMotion is AbstractTaskMotion)
            {
                Channel0.CurrentMotion.BeginLeave(false, null, null);
            }
            if (Channel1 != null && Channel1.CurrentMotion != null && Channel1.CurrentMotion.IsBusy)
            {
                bool tmpGe = true;

                VariableStepMotion tmpVariableMotion = Channel1.CurrentMotion as VariableStepMotion;
                // Unlike StopSystem, the exemption depends on ModifyLeft rather than the entered
                // type. A busy VariableStepMotion with ModifyLeft 3 keeps running; with ModifyLeft
                // 0 it is left unless it is also a ZfsZJogMotion.
                if (tmpVariableMotion != null && tmpVariableMotion.ModifyLeft > 0)
                {
                    tmpGe = false;
                }
                else
                {
                    ZfsZJogMotion tmpZjogEndLogMtion = Channel1.CurrentMotion as ZfsZJogMotion;
                    if (tmpZjogEndLogMtion != null)
                    {
                        tmpGe = false;
                    }
                }

                if (tmpGe)
                {
                    Channel1.CurrentMotion.BeginLeave(false, null, null);
                }
            }
            SetStopState();
        }

        /// <summary>
        /// 喷嘴Stop
        /// </summary>
        /// <param name="logText"></param>
        public void NozzleStop(string logText = "")
        {
            if (!string.IsNullOrEmpty(logText))
            {
                ZfsLog.ShowEvent("o.Zfs", LogLevel.Warning, logText);
            }

            if (Channel0 != null && Channel0.CurrentMotion is AbstractTaskMotion)
            {
                Channel0.CurrentMotion.BeginLeave(false, null, null);
            }
            if (Channel1 != null && Channel1.CurrentMotion != null && Channel1.CurrentMotion.IsBusy)
            {
                bool tmpGe = true;

                VariableStepMotion tmpVariableMotion = Channel1.CurrentMotion as VariableStepMotion;
                if (tmpVariableMotion != null && tmpVariableMotion.ModifyLeft > 0)
                {
                    tmpGe = false;
                }
                else
                {
                    ZfsZJogMotion tmpZjogEndLogMtion = Channel1.CurrentMotion as ZfsZJogMotion;
                    if (tmpZjogEndLogMtion != null)
                    {
                        tmpGe = false;
                    }
                }
                // Adds one exemption to the CollidedStop rules: a TaskMultipleMemoryCode whose
                // Description exactly equals "Z回参考点" keeps running. Changing that description text
                // changes this behavior.
                TaskMultipleMemoryCode tmpMemoryCodeMotion = Channel1.CurrentMotion as TaskMultipleMemoryCode;
                if (tmpMemoryCodeMotion != null && tmpMemoryCodeMotion.Description == "Z回参考点")
                {
                    tmpGe = false;
                }

                if (tmpGe)
                {
                    Channel1.CurrentMotion.BeginLeave(false, null, null);
                }
            }
            SetStopState();
        }

        /// <summary>
        /// Logs the message and sets the e-stop state; passing false clears it. Because the setter
        /// ignores unchanged values, a repeated call neither reruns SetStopState nor notifies.
        /// </summary>
        public void EstopSystem(string estopInfo, bool value = true)
        {
            ZfsLog.ShowEvent("o.zfs", LogLevel.Warning, estopInfo);
            IsInEstopState = value;
        }
        #endregion
    }
}
