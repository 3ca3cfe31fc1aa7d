/*
 * Drives the Z axis upward on request and sends it back to a dock position, while keeping flags
 * that tell other code whether docking, upward moves or channel tasks are running. The owner's
 * ZMotion sub-component performs the actual motion and is fetched on first use. Configure must run
 * before use, because it hooks the events that clear the docking flags and track task state.
 * InitializeParameter sets the defaults and publishes the velocities and flags. ZBackDockPoint
 * raises the docking flags, and the hooked events lower them when the move ends or reports
 * failure.
 */
using System.Windows;
using Bravevia.MotionControl;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Actions.ZAxeActions
{
    public class ZAxeUpMotion : SubComponent
    {
        /// <summary>
        /// One-shot skip: when true, the next ZBackDockPoint call clears it and returns without
        /// moving, so exactly one dock request is dropped.
        /// </summary>
        public bool WhetherShieldOneTimeZBackingDockPos;

        private ZMotion _zMotion;

        /// <summary>
        /// Looked up from the owner on first read and cached; a null result is not cached, so the
        /// lookup repeats on the next read.
        /// </summary>
        private ZMotion ZMotion
        {
            get
            {
                if (_zMotion == null)
                {
                    _zMotion = Owner.GetSubComponent<ZMotion>();
                }

                return _zMotion;
            }
        }

        /// <summary>
        /// 复制上位机是否正在Z轴回停靠点
        /// </summary>
        public bool IsZDocking { get; set; }

        /// <summary>
        /// 是否正在执行相对运动
        /// </summary>
        public bool IsZDistMoving { get; set; }

        /// <summary>
        /// 复制上位机是否正在Z轴正向运动
        /// </summary>
        public bool IsZUp { get; set; }

        /// <summary>
        /// Z轴是否使用机械坐标,IsZMachinePos取反就是左Z轴使用工作坐标了
        ///  必须是手出处理后,Z轴才可以使用机械坐标,否则就是使用工作坐标
        /// </summary>
        public bool IsZMachinePos { get; set; }

        public bool IsZCoorPos { get; set; }

        /// <summary>
        /// 手处理和机床回参考点之前，设为false
        /// </summary>
        public bool IsInBackDockPoint { get; set; }

        /// <summary>
        /// Z轴停靠点位置
        /// </summary>
        public double ZDockPosition { get; set; }

        /// <summary>
        /// Stored per minute: the setter allows 0 up to 60 times the axis MaxVelocity, and
        /// ZBackDockPoint divides by 60 before moving, e.g. the default 9000 becomes 150.
        /// </summary>
        int _zDockVelocity;
        /// <summary>
        /// Z轴停靠点速度
        /// </summary>
        public int ZDockVelocity
        {
            get { return _zDockVelocity; }
            set
            {
                if (_zDockVelocity == value)
                {
                    return;
                }

                // If CheckScope rejects the value it is dropped without notice and the previous
                // velocity stays.
                if (!ParameterScope.CheckScope(value, 0, ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).MaxVelocity*60))
                {
                    return;
                }
                _zDockVelocity = value;
            }
        }

        int _upVelocity;
        /// <summary>
        /// Z轴上行速度
        /// </summary>
        public int UpVelocity
        {
            get { return _upVelocity; }
            set
            {
                if (_upVelocity == value)
                {
                    return;
                }
                // Same per-minute range as ZDockVelocity; StartZUpMotion divides by 60, so the
                // default 1500 becomes 25.
                if (!ParameterScope.CheckScope(value, 0, ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).MaxVelocity*60))
                {
                    return;
                }
                _upVelocity = value;
            }
        }

        /// <summary>
        /// 信道0正在执行任务
        /// </summary>
        public bool IsInTaskState { get; private set; }

        /// <summary>
        /// 信道1正在执行任务
        /// </summary>
        public bool IsInTask1State { get; private set; }

        public override void Configure()
        {
            // Clears IsInBackDockPoint and IsZDocking when the step motion reports it is ready for
            // the next one, which ends a dock started by ZBackDockPoint.
            ZMotion.VarStepMotion.NextReady += ZBackDockPointLeft;

            // Only task motions toggle these flags: entering one on channel 0 sets IsInTaskState
            // and its NextReady clears it; channel 1 works the same way below.
            Owner.Channel0.CurrentMotionEnter += (o, e) => { if (o is AbstractTaskMotion) IsInTaskState = true; };

            Owner.Channel0.CurrentMotionNextReady += (o, e) => { if (o is AbstractTaskMotion) IsInTaskState = false; };

            Owner.Channel1.CurrentMotionEnter += (o, e) => { if (o is AbstractTaskMotion) IsInTask1State = true; };

            Owner.Channel1.CurrentMotionNextReady += (o, e) => { if (o is AbstractTaskMotion) IsInTask1State = false; };

            // A failed ZMotion return clears only IsZDocking; IsInBackDockPoint is left as it was.
            ZMotion.ReturnFalseAction += () => { IsZDocking = false; };

            base.Configure();
        }

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Defaults go through the property setters, so they are range-checked against the axis
            // MaxVelocity; a rejected default leaves the field at 0.
            UpVelocity = 1500;
            ZDockVelocity = 9000;
            ZDockPosition = -10;

            // The extra lambda writes the backing field directly, bypassing the setter's equality
            // and range checks.
            nnt.CreateParamterNode<int>("UpVelocity", ParameterUnit.Length,
               () => { return UpVelocity; },
               d => UpVelocity = d,
               d => _upVelocity = d,
               () => new ParameterProperty
               {
                   EffectTime = Bravevia.Utility.ParameterEffectTime.Now,
                   Name = Properties.Resources.Parameter_UpVelocity_Name,
                   Desc = Properties.Resources.Parameter_UpVelocity_Desc
               });

            nnt.CreateParamterNode<int>("ZDockVelocity", ParameterUnit.Length,
                () => { return ZDockVelocity; },
                d => ZDockVelocity = d,
                () => new ParameterProperty
                {
                    EffectTime = Bravevia.Utility.ParameterEffectTime.Now,
                    Name = "Z轴回停靠点速度",
                    Desc = "Z轴回停靠点速度，即是上行速度"
                });

            nnt.CreateParamterNode<double>("ZDockPosition",
                () => { return ZDockPosition; },
                d => ZDockPosition = d,
                () => new ParameterProperty
                {
                    EffectTime = Bravevia.Utility.ParameterEffectTime.Now,
                    Name = Properties.Resources.Parameter_ZDockPosition_Name,
                    Desc = Properties.Resources.Parameter_ZDockPosition_Desc
                });

            // Alias node that reads and writes ZDockVelocity, with a second CheckScope against the
            // named device limit; an accepted value is also written to the ZFollow0_CnfgKd
            // parameter.
            nnt.CreateParamterNode<int>("ZNoloadVelocity", ParameterUnit.Length,
                () => { return ZDockVelocity; },
                d =>
                {
                    if (!ParameterScope.CheckScope(d, 0, ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).MaxVelocity*60))
                    {
                        return;
                    }
                    if (!ParameterScope.CheckScope(d, 0, "ZFollow0_ZDeviceMaxVelocity"))
                    {
                        return;
                    }

                    ZDockVelocity = d;
                    MCRuntime.Instance.DataManager.SetParameterValue("ZFollow0_CnfgKd", d);

                },
                d => _zDockVelocity = d,
                () => new ParameterProperty
                {
                    EffectTime = Bravevia.Utility.ParameterEffectTime.Now,
                    Name = Properties.Resources.Parameter_ZNoloadVelocity_Name,
                    Desc = Properties.Resources.Parameter_ZNoloadVelocity_Desc
                });

            // Read-only state nodes exposing the task and docking flags.
            state.CreateParamterNode<bool>("IsInTaskState", () => { return IsInTaskState; });

            state.CreateParamterNode<bool>("IsInTask1State", () => { return IsInTask1State; });

            state.CreateParamterNode<bool>("IsInBackDockPoint", () => { return IsInBackDockPoint; });

            state.CreateParamterNode<bool>("IsZDocking", () => { return IsZDocking; });
        }

        /// <summary>
        /// Z轴回停靠位置
        /// </summary>
        public void ZBackDockPoint()
        {
            // Set before the checks so IsZDocking is true for the whole request; each early exit
            // below lowers it again.
            IsZDocking = true;
            RecordData.RecordRunString("进入ZBackDockPoint");

            // Without a referenced Z axis the request is abandoned with only a log entry.
            if (!((PhysicalAxis)Owner.AxisFeedbackZ.Axis).IsRefered)
            {
                RecordData.RecordRunString("IsRefered is False 退出");
                this.IsZDocking = false;
                return;
            }

            if (WhetherShieldOneTimeZBackingDockPos)
            {
                RecordData.RecordRunString("WhetherShieldOneTimeZBackingDockPos is True");
                WhetherShieldOneTimeZBackingDockPos = false;
                this.IsZDocking = false;
                return;
            }

            double velocity = ZDockVelocity / 60.0;
            // Marks the dock move as running; StartZUpMotion refuses to start until
            // ZBackDockPointLeft clears this.
            IsInBackDockPoint = true;
            ZMotion.ZBackToDockPosition(ZDockPosition, velocity, ZMotionType.ZDock);
        }

        void ZBackDockPointLeft(object o, MotionNextReadyEventArgs e)
        {
            IsInBackDockPoint = false;
            IsZDocking = false;
        }

        /// <summary>
        /// 上行控制:按下时
        /// </summary>
        public void StartZUpMotion()
        {
            // Up requests are ignored while a dock move is active; only a log entry is written.
            if (IsInBackDockPoint)
            {
                RecordData.RecordRunString("IsInBackDockPoint：" + IsInBackDockPoint);
                return;
            }
            double velocity = UpVelocity / 60.0;
            ZMotion.StartZUpMotion(1000d, velocity);
        }

        /// <summary>
        /// 停止上行运动控制:释放时
        /// </summary>
        public void StopZUpMotion()
        {
            // Forwarded whether or not StartZUpMotion actually started a move.
            ZMotion.StopZUpMotion();
        }
    }
}
