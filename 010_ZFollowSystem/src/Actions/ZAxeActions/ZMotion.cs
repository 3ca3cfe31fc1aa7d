/*
 * Serialises Z-axis motion requests on top of the variable-step motion. Each public move method
 * wraps its work in a MotionAction and passes it to InvokeAction. InvokeAction runs it at once
 * through MCRuntime when CanInvoke allows and nothing is queued; otherwise it appends it to
 * _actionList. A 20 ms timer started in Configure takes at most one head item per tick and
 * re-checks CanInvoke each time. CanInvoke refuses while either channel is in emergency stop,
 * while channel 1's motion is entering or leaving, or while following is on. CurrentMotionType,
 * set by most requests, lets the NextReady handler raise ZMotionReady when the matching motion
 * becomes ready.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZFollowSystem.Actions.ZAxeActions.PunchAction;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Axes;
using ZFollowSystem.Motions;
using ZFollowSystem.Properties;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Override.ZfsLog;
using System;
using System.Timers;
using ZFollowSystem.Override.ZfsBitPort;

namespace ZFollowSystem.Actions.ZAxeActions
{
    public class ZMotion : SubComponent
    {
        private const string ZUpName = "ZUp";
        /// <summary>
        /// System.Timers.Timer raises Elapsed on pool threads, so ticks can overlap; m_bCanEnter
        /// keeps a second tick from processing the queue at the same time.
        /// </summary>
        private readonly Timer _timer = new Timer(20);
        private readonly object _actionListLocker = new object();

        private ZFollowSystem.DeviceConnect.DeviceControl _deviceControl;
        private ZfsAxes _zfsAxes;
        private bool _isZUpState;
        /// <summary>
        /// Set by a safe-height request that sees a collision during a busy jog. It tells the timer
        /// to run that request only if the axis is still collided.
        /// </summary>
        public bool _isCheckCollided;
        /// <summary>
        /// True when a new safe-height request may be accepted. It is reset to true by channel idle
        /// events and by following being switched off.
        /// </summary>
        public bool _isUpSafeHeight = true;
        private readonly List<MotionAction> _actionList = new List<MotionAction>();
        /// <summary>
        /// Static, so this reentrancy guard is shared by every ZMotion instance.
        /// </summary>
        private static bool m_bCanEnter = true;
        private static readonly object CanEnterLocker = new object();

        private class MotionAction
        {
            public Action Act;
            public string MotionTypeName;

            public override string ToString()
            {
                return MotionTypeName;
            }
        }

        //operate Punch
        public readonly GradualPunch GradualPunchObject = new GradualPunch();
        public readonly SegmentalPunch SegmentalPunchObject = new SegmentalPunch();

        /// <summary>
        /// Type of the most recently requested motion; it starts as a placeholder named "Null".
        /// </summary>
        private VarStepMotionType CurrentMotionType = new VarStepMotionType(2, "Null", 1);
        #region MotionProperties

        /// <summary>
        /// 提供对可变步长运动的访问
        /// </summary>
        public VariableStepMotion VarStepMotion
        {
            get { return Owner.VarStepMotion; }
        }

        private bool _isAutoCloseFollow = true;

        /// <summary>
        /// 指示在当前运动开始之前是否自动关闭随动
        /// </summary>
        public bool IsAutoCloseFollowBeforeMotion
        {
            get
            {
                return _isAutoCloseFollow;
            }
            set
            {
                if (value == _isAutoCloseFollow) return;
                _isAutoCloseFollow = value;
            }
        }

        #endregion

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="nnt"></param>
        /// <param name="state"></param>
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            GradualPunchObject.InitializeParameter(nnt, state);
            SegmentalPunchObject.InitializeParameter(nnt, state);
            state.CreateParamterNode(
                "CloseFollowBeforeMotion",
                ParameterUnit.None,
                () => IsAutoCloseFollowBeforeMotion,
                d => IsAutoCloseFollowBeforeMotion = d,
                () => new ParameterProperty()
                {
                    Desc = "运动前是否自动关闭随动",
                    EffectTime = ParameterEffectTime.Now,
                    Name = "运动前是否自动关闭随动"
                });
            base.InitializeParameter(nnt, state);
        }

        /// <summary>
        /// 绑定事件
        /// </summary>
        public override void Configure()
        {
            VarStepMotion.NextReady += VariableStepMotionNextReady;

            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _zfsAxes = Owner.GetSubComponent<ZfsAxes>();


            
            // Any transition of channel 0 to idle re-allows a safe-height request.
            Owner.Channel0.StateChanged += (o, e) =>
            {
                if (e.NewState == ChannelState.Idle)//Channel0是否已完成初始化，已完成
                    _isUpSafeHeight = true;
            };
            Owner.Channel1.StateChanged += (o, e) =>
                {
                    if (e.NewState == ChannelState.Idle)
                    {
                        // When channel 1 goes idle after a variable-step motion whose last
                        // requested type is the safe-height move, the flag stays false, so further
                        // safe-height requests are ignored until another event resets it.
                        if (Owner.Channel1.CurrentMotion is VariableStepMotion)
                        {
                            if (CurrentMotionType != ZMotionType.ZUpSafeHeight)
                            {
                                _isUpSafeHeight = true;
                            }
                        }
                        else
                            _isUpSafeHeight = true;
                    }
                };
            _deviceControl.IsInFollowChanged += e =>
                {
                    // When the event reports false, the safe-height flag is reset.
                    if (!e.FirstArg)
                        _isUpSafeHeight = true;
                };

            // The punch helpers get the same device and axes references as this component.
            GradualPunchObject.DevControl = _deviceControl;
            GradualPunchObject.Axes = _zfsAxes;
            
            SegmentalPunchObject.DevControl = _deviceControl;
            SegmentalPunchObject.Axes = _zfsAxes;
            GradualPunchObject.Configure();
            SegmentalPunchObject.Configure();

            // The timer starts only after the references above are resolved, since the tick
            // handler uses them.
            _timer.Elapsed += TimeElapsed;
            _timer.Start();

            base.Configure();
        }

        public double GetStepTimeByDistance(double distanceValue, double maxVelocity)
        {
            // Time from the variable-step motion for this Z axis, scaled by the device's T and by
            // 1000.
            return VarStepMotion.GetTimeByDistance(Owner.ZIndex, distanceValue, maxVelocity) * Owner.Owner.Device.T * 1000;
        }

        private void TimeElapsed(object o, ElapsedEventArgs e)
        {
            // Cheap empty check first so idle ticks never claim the reentrancy flag.
            lock (_actionListLocker)
            {
                if (_actionList.Count == 0)
                    return;
            }

            lock (CanEnterLocker)
            {
                if (m_bCanEnter == false)
                {
                    return;
                }

                // Claimed here and released in finally, so every return below still frees it.
                m_bCanEnter = false;
            }
            try
            {
            MotionAction curAct;
            lock (_actionListLocker)
            {
            if (_isZUpState)
            {//StopZUpMotion 给上去
                // While a Z-up motion is active, a queued StopZUpMotion moves to the head so the
                // stop is not stuck behind later moves.
                var stopZupIndex = _actionList.FindIndex(o2 =>
                {
                    if (o2.MotionTypeName == ZMotionType.StopZUpMotion.MotionName)
                        return true;
                    return false;
                });
                if (stopZupIndex != -1)
                {
                    var mAction = _actionList[stopZupIndex];
                    RecordData.RecordRunString("stopZupIndex 把停止Z浮放到前面");
                    // Nested lock on the same object is allowed because Monitor locks are
                    // reentrant.
                    lock (_actionListLocker)
                    {
                        _actionList.RemoveAt(stopZupIndex);
                        _actionList.Insert(0, mAction);
                    }
                }
            }
            if (_actionList.Count == 0)
                return;
            curAct = _actionList[0];
            }
            if (CanInvoke(curAct))
            {
                var act = curAct.Act;
                var isNeedCall = true;

                // A safe-height action armed by the collision check is skipped, yet still
                // dequeued, if the collision has cleared by the time it reaches the head.
                if (curAct.MotionTypeName == ZMotionType.ZUpSafeHeight.MotionName && _isCheckCollided == true)
                {
                    //判断ZUpSafeHeight运动前Z轴是否在碰撞状态，是-执行其他运动；否-不进入运动
                    if (_deviceControl.StatusMgr.IsCollided == false)
                    {
                        isNeedCall = false;
                    }
                }
                if (isNeedCall)
                    MCRuntime.Instance.Application.Call(act);
                RecordData.RecordRunString(string.Format("当前Action:{0}开始执行", curAct));
                lock (_actionListLocker)
                {
                    // Removed after the call or skip, so each head action is consumed once.
                    _actionList.Remove(curAct);
                }
            }
            else//遇到紧停，清空_actionList
            {
                // CanInvoke has already cleared the queue on emergency stop; other refusals leave
                // the head in place to retry on the next tick.
                if (Owner.Channel0.ChannelState == ChannelState.Estop ||
                    Owner.Channel1.ChannelState == ChannelState.Estop)
                {
                    lock (_actionListLocker)
                    {
                        RecordData.RecordRunString(string.Format("遇到紧停，清空_actionList"));
                        _actionList.Clear();
                    }
                }
            }

            }
            finally
            {
                m_bCanEnter = true;
            }

        }


        /// <summary>
        /// Used for both immediate and queued actions, and it has side effects. It clears the queue
        /// on emergency stop and, with auto-close enabled, requests following off so a later check
        /// can pass.
        /// </summary>
        private bool CanInvoke(MotionAction curAct)
        {
            if (Owner.Channel0.ChannelState == ChannelState.Estop ||
                Owner.Channel1.ChannelState == ChannelState.Estop)
            {
                lock (_actionListLocker)
                {
                    RecordData.RecordRunString(string.Format("当前Action是{0}， 遇到紧停，清空_actionList", curAct));
                    _actionList.Clear();
                }
                return false;
            }
            if (Owner.Channel1.CurrentMotion != null)
            {
                // A stop request is not held back by the running motion; it only logs and falls
                // through to the following check.
                if (curAct.MotionTypeName == ZMotionType.StopZUpMotion.MotionName)
                {
                    RecordData.RecordRunString(string.Format("当前Action是{0}，当前 VariableStepMotion正在运行: {1}", curAct,
                                     Owner.Channel1.CurrentMotion.IsBusy));
                }
                else if (Owner.Channel1.CurrentMotion is AbstractTaskMotion)
                {
                    if (Owner.Channel1.CurrentMotion.IsEntered || Owner.Channel1.CurrentMotion.IsLeaving)
                    {
                        RecordData.RecordRunString(string.Format("当前Action是{0}， AbstractTaskMotion is IsEntered 或 IsLeaving，暂时不进入", curAct));
                        return false;
                    }
                }
                else
                {
                    if (Owner.Channel1.CurrentMotion.IsEntered || Owner.Channel1.CurrentMotion.IsLeaving)
                    {
                        RecordData.RecordRunString(string.Format("当前Action是{0}，其他运动-{1} is IsEntered 或 IsLeaving，暂时不进入", curAct,Owner.Channel1.CurrentMotion.Description));
                        return false;
                    }
                }
            }
            else
                RecordData.RecordRunString(string.Format("当前Action是{0},当前 CurrentMotion is Null", curAct));
            // Following being on blocks every action, including a stop request.
            if (!_deviceControl.IsFollowingStarted)
                return true;
            RecordData.RecordRunString(string.Format("当前Action是{0},随动正在运行，暂时不进入", curAct));
            if (_isAutoCloseFollow)
                _deviceControl.OpenOrCloseFollowing = false;
            return false;
        }
        /// <summary>
        /// Keeps FIFO order: even when allowed, a new action goes behind anything already waiting.
        /// </summary>
        private void InvokeAction(MotionAction act)
        {
            if (CanInvoke(act))
            {
                lock (_actionListLocker)
                {
                    if (_actionList.Count != 0)
                    {
                        _actionList.Add(act);

                        return;
                    }
                }

                RecordData.RecordRunString(string.Format("当前Action{0}开始执行", act));
                MCRuntime.Instance.Application.Call(act.Act);
            }
            else
            {
                lock (_actionListLocker)
                {
                    _actionList.Add(act);
                }
            }
        }





        public void MoveDistValue(double distanceValue, double velocityMmPerSecond, VarStepMotionType motionType)
        {
            // Renames the caller's type object in place, so the new name persists wherever that
            // object is reused.
            if (motionType.MotionName == "MoveGivenDis")//特殊Motion名称
                motionType.MotionName = ZMotionType.MoveDistValue.MotionName;

            #region 安全高度判定

            // A safe-height request is dropped, not queued, in three cases: anything is waiting, a
            // variable-step motion is busy, or the flag has not been reset while following is off.
            if (motionType == ZMotionType.ZUpSafeHeight)
            {
                if (_actionList.Count != 0)
                {
                    return;
                }
                if (Owner.Channel1.CurrentMotion != null)
                {
                    if (Owner.Channel1.CurrentMotion is VariableStepMotion)
                    {//正在运行VariableStepMotion
                        if (Owner.Channel1.CurrentMotion.IsBusy)
                        {
                            return;
                        }
                        //出了VariableStepMotion没运行完，且处于自然Up状态
                        if (!_isUpSafeHeight && !_deviceControl.IsFollowingStarted)
                        {
                            return;
                        }
                    }
                }
                // VariableStepMotion运行完，Z浮自动上去后状态不会Ready，只有手动点了Up才算Ready
                _isUpSafeHeight = false;
                // The collision check is decided per request; it is armed only by a collision seen
                // while a jog on channel 1 is still busy.
                _isCheckCollided = false;
                // The collision can come from the status or from this named input bit; a missing
                // bit counts as not set.
                var ibp = BitPortMgr.Instance.GetIBitPort("IBP.CHCOLLIDEALM");
                if (_deviceControl.StatusMgr.IsCollided || (ibp != null && ibp.Value == true))
                {//上回安全高度时，Z轴运动碰到正极限
                    if (Owner.Channel1.CurrentMotion != null && Owner.Channel1.CurrentMotion is ZfsZJogMotion && Owner.Channel1.CurrentMotion.IsBusy)
                    {
                        _isCheckCollided = true;
                    }
                }
            }


            #endregion

            // Recorded at request time, not when a queued action actually runs.
            CurrentMotionType = motionType;

            // Distance and velocity are fixed now; the position shown in the log is read when the
            // action runs.
            Action a = () =>
            {

                RecordData.RecordRunString(string.Format("MoveDistValue :当前位置是：{0} 要运动的长度为：{1}", _zfsAxes.CurrentZ, distanceValue));
                VarStepMotion.MoveDistValue(Owner.ZIndex, distanceValue, velocityMmPerSecond, motionType);
            };

            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };

            InvokeAction(act);
        }

        public void StartZUpMotion(double distanceValue, double velocityMmPerSecond)
        {
            var motionType = ZMotionType.StartZUpMotion;
            CurrentMotionType = motionType;
            Action a = () =>
            {
                VarStepMotion.MoveDistValue(Owner.ZIndex, distanceValue, velocityMmPerSecond, motionType);
                // Z-up state is set only after the move has been started, so the timer's stop
                // promotion applies only after the start has run.
                _isZUpState = true;
            };

            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };

            InvokeAction(act);

        }

        /// <summary>
        /// Unlike the other requests, this leaves CurrentMotionType unchanged.
        /// </summary>
        public void StopZUpMotion()
        {
            Action a = () =>
            {
                if (VarStepMotion.EnteredMotionType == ZMotionType.StartZUpMotion)
                {
                    RecordData.RecordRunString(string.Format("当前运动是Z浮，开始停止Z浮运动"));
                    VarStepMotion.LeaveMotion();
                }
                else
                {
                    RecordData.RecordRunString(string.Format("当前运行的不是Z浮运动，不停止"));
                }
                // Cleared even when no Z-up motion was running.
                _isZUpState = false;
            };
            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = ZMotionType.StopZUpMotion.MotionName
            };

            InvokeAction(act);
        }

        public void ZBackToDockPosition(double dockPosition, double velocityMmPerSecond, VarStepMotionType motionType)
        {
            CurrentMotionType = motionType;
            Action a = () =>
            {
                // Distance is computed when the action runs, e.g. dock 50 with Z at 30 moves +20,
                // while Z at 60 gives -10 and is refused.
                var distValue = dockPosition - _zfsAxes.CurrentZ;
                RecordData.RecordRunString("当前位置是：" + _zfsAxes.CurrentZ + "要运动的长度为：" + distValue);
                if (distValue <= 0)
                {
                    ZfsLog.ShowEvent("o.zfs", LogLevel.Information, Resources.Log_Warning_UnderDockPos);
                    RecordData.RecordRunString(Resources.Log_Warning_UnderDockPos);
                    OnReturnFalseAction();

                    // ZMotionReady is still set to true on this refusal path.
                    if (Owner.ZMotionReady != null) Owner.ZMotionReady.Value = true;

                    return;
                }

                var returnValue = VarStepMotion.MoveDistValue(Owner.ZIndex,
                    distValue,
                    velocityMmPerSecond,
                    motionType);
                // A false return from the motion raises ReturnFalseAction without setting
                // ZMotionReady.
                if (!returnValue) OnReturnFalseAction();
            };

            var act = new MotionAction { Act = a, MotionTypeName = motionType.MotionName };
            InvokeAction(act);
        }

        public event Action ReturnFalseAction;

        private void OnReturnFalseAction()
        {
            var evt = ReturnFalseAction;
            evt?.Invoke();
        }

        public void MoveToMachineCoor(double position, double velocityMmPerSecond, VarStepMotionType motionType)
        {
            CurrentMotionType = motionType;
            if (motionType.MotionName == "MoveToFixPosM")
                motionType.MotionName = ZMotionType.MoveToMachineCoor.MotionName;//刷新ui界面

            Action a = () =>
            {
                RecordData.RecordRunString(string.Format("MoveToMachineCoor :当前位置是：{0} 要运动到的位置为：{1}", _zfsAxes.CurrentZ, position));
                // Absolute target turned into a relative move at run time, e.g. target 10 with Z
                // at 4 moves 6.
                VarStepMotion.MoveDistValue(Owner.ZIndex, position - _zfsAxes.CurrentZ, velocityMmPerSecond, motionType);
            };
            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };
            InvokeAction(act);
        }

        public void MoveToWorkCoor(double position, double velocityMmPerSecond, VarStepMotionType motionType)
        {
            CurrentMotionType = motionType;
            if (motionType.MotionName == "MoveToFixPosW")
                motionType.MotionName = ZMotionType.MoveToWorkCoor.MotionName;

            Action a = () =>
            {
                RecordData.RecordRunString(string.Format("MoveToWorkCoor :当前位置是：{0} 要运动到的位置为：{1}", _zfsAxes.CurrentZ, position));
                // Relative move from the work-coordinate Z, e.g. target 2 with WorkcoorZ -1 moves
                // 3.
                VarStepMotion.MoveDistValue(Owner.ZIndex, position - _zfsAxes.WorkcoorZ, velocityMmPerSecond, motionType);
            };

            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };
            InvokeAction(act);
        }

        /// <summary>
        /// 不是运动指令。相对当前坐标，直接增大高度值即减小Z浮端面电容值。
        /// </summary>
        /// <param name="height"></param>
        public void MoveToHeight(double height)
        {
            // Takes effect immediately, bypassing the queue and CanInvoke.
            _deviceControl.OtherPrmtMgr.SetDeviceFollowHeight(height);
        }


        public void GradualPunch(double gradualPunchHeight, double gradualPunchTime, VarStepMotionType motionType)
        {
            CurrentMotionType = motionType;

            Action a = () =>
            {
                // The punch's distance, velocity and command are produced only when the queued
                // action runs.
                GradualPunchObject.Execute(gradualPunchHeight, gradualPunchTime);
            };


            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };
            InvokeAction(act);

        }

        public void SegmentalPunch(double segmentalPunchHeight, int segmentalPunchSegCount, double segmentalPunchTime, VarStepMotionType motionType)
        {
            CurrentMotionType = motionType;

            Action a = () =>
            {
                SegmentalPunchObject.Execute(segmentalPunchHeight, segmentalPunchSegCount, segmentalPunchTime);
            };


            var act = new MotionAction
            {
                Act = a,
                MotionTypeName = motionType.MotionName
            };
            InvokeAction(act);

        }


        public override void DisposeUnmanagerResource()
        {
            if (IsDisposed) return;
            // Stops the tick handler before the base disposal.
            _timer.Close();
            _timer.Dispose();


            base.DisposeUnmanagerResource();
        }

        private void VariableStepMotionNextReady(object o, MotionNextReadyEventArgs e)
        {
            // Only when the entered type equals the last requested type is ZMotionReady set.
            if (VarStepMotion.EnteredMotionType == CurrentMotionType)
            {
                if (Owner.ZMotionReady != null)
                {
                    Owner.ZMotionReady.Value = true;
                }
            }
        }
    }

    /// <summary>
    /// Shared type instances that requests pass in; queued actions are matched against them by
    /// MotionName.
    /// </summary>
    public static class ZMotionType
    {
        public static readonly VarStepMotionType ZDock = new VarStepMotionType(1, "回停靠点");
        public static readonly VarStepMotionType ZUpSafeHeight = new VarStepMotionType(1, "全安高度");
        public static readonly VarStepMotionType MoveDistValue = new VarStepMotionType(2, "移动指定距离");
        public static readonly VarStepMotionType StartZUpMotion = new VarStepMotionType(2, "Z浮");
        public static readonly VarStepMotionType StopZUpMotion = new VarStepMotionType(2, "Z浮停止");
        public static readonly VarStepMotionType MoveToMachineCoor = new VarStepMotionType(2, "移动到指定机械坐标");
        public static readonly VarStepMotionType MoveToWorkCoor = new VarStepMotionType(2, "移动到指定工件坐标");
        public static readonly VarStepMotionType GradualPunch = new VarStepMotionType(2, "渐进穿孔");
        public static readonly VarStepMotionType SegmentalPunch = new VarStepMotionType(2, "分段穿孔");
    }
}
