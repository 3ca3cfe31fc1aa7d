/*
 * Moves one axis at a time through a variable-step interpolator for each axis, with requests gated
 * by motion-type priority: a lower Priority number wins, and Undefine (100) marks the idle state.
 * MoveDistValue admits or rejects a request and enters the motion. It then posts an action through
 * the runtime application that picks the axis, applies velocity and acceleration, and loads the
 * distance. NextReady from the base class is relayed as ZMotionFinishEvent carrying the entered
 * type. Leaving resets every interpolator and returns the type to Undefine. Configure must run
 * before any move so that the interpolator array exists.
 */
using System;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Motions;

namespace ZFollowSystem.Motions
{
    public class VariableStepMotion : AbstractManualMotion
    {
        public VariableStepMotion()
            : this(String.Empty)
        {
        }


        public VariableStepMotion(string name)
        {
            Name = name;
        }

        public override string Description
        {
            get { return CurrentTaskDescription; }
        }

        // 当前动作任务的名称
        public string CurrentTaskDescription { get; set; }

        // 当前运动类型
        public VarStepMotionType EnteredMotionType { get; private set; }

        // 防止第一次离开时停止另一个动作
        public bool ShieldOneTimeLeaving { get; set; }

        // Entered状态下设定的运动类型
        private VarStepMotionType _enteringMotionType;

        // 带有运动类型的运动完成事件
        public event EventHandler<ZMotionFinish> ZMotionFinishEvent;

        // 刚运动停止后的变量阶段运动采集器剩余脉冲数
        public double ModifyLeft
        {
            // Reads the remaining distance only from the interpolator of the axis chosen by the
            // most recent move action.
            get
            {
                var vsmItpr = (VariableStepMotionInterpolator) interpolators[_curActiveAxeIndex];
                return vsmItpr.ModifiedLeft;
            }
        }

        // 速度
        private double _velocityMmPerSecond = 20.0;

        private double VelocityMmPerSecond
        {
            get { return _velocityMmPerSecond; }
            set
            {
                _velocityMmPerSecond = value;
            }
        }

        protected override void UpdateSettings()
        {
            UpdateVelocity();
            UpdateAcceleration();
        }

        private void UpdateAcceleration()
        {
            IKinetic axis = (IKinetic) Owner.Axes[_curActiveAxeIndex];
            var vsmItpr = (VariableStepMotionInterpolator) interpolators[_curActiveAxeIndex];
            // Acceleration always comes from the axis maximum passed through
            // GetNormalAcceleration; no move supplies its own value.
            vsmItpr.AccVelocity = GetNormalAcceleration(axis.MaxAcceleration);
        }

        private void UpdateVelocity()
        {
            AbstractAxis axis = Owner.Axes[_curActiveAxeIndex];
            var kinetic = (IKinetic) axis;
            var vsmItpr = (VariableStepMotionInterpolator) interpolators[_curActiveAxeIndex];

            // 更新 速度
            double velocity = VelocityMmPerSecond;
            // The requested speed is first capped by the owner's maximum and then normalised. The
            // normalised startup speed is capped by that result, so Startup never exceeds
            // MaxVelocity.
            if (velocity > Owner.MaxVelocity)
                velocity = Owner.MaxVelocity;
            velocity = GetNormalVelocity(axis, velocity);
            double startup = GetNormalVelocity(axis, kinetic.StartupVelocity);

            vsmItpr.MaxVelocity = velocity;
            vsmItpr.Startup = (startup > velocity) ? velocity : startup;
        }

        public override void Configure()
        {
            // Starting at Undefine (priority 100) lets any request with priority 100 or lower pass
            // the first check.
            EnteredMotionType = Undefine;

            // 按最低优先级初始化
            interpolators = new IManualInterpolator[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                interpolators[i] = new VariableStepMotionInterpolator();
            }
            // Links the base NextReady event to ZMotionFinishEvent through
            // VariableStepMotionNextReady.
            NextReady += VariableStepMotionNextReady;
            base.Configure();
        }


        protected override void OnEntered(object sender, EventArgs e)
        {
            RecordData.RecordRunString(string.Format(_enteringMotionType.MotionName + " OnEntered VariableStepMotion"));
            // Adopts the type that MoveDistValue stored just before it called Enter.
            EnteredMotionType = _enteringMotionType;
            base.OnEntered(sender, e);
        }

        protected override bool OnLeaveImplement(bool normal)
        {
            // While the flag is set, one leave request is refused and the flag is cleared, so the
            // entered type stays unchanged. The next leave proceeds normally.
            if (ShieldOneTimeLeaving)
            {
                ShieldOneTimeLeaving = false;
                return false;
            }
            var leave = base.OnLeaveImplement(normal);
            RecordData.RecordRunString(string.Format(EnteredMotionType.MotionName + " OnLeft VariableStepMotion"));
            // Returning to Undefine lets any later request pass the priority check.
            EnteredMotionType = Undefine;
            return leave;
        }

        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // Every axis interpolator is reset, not only the active one.
            foreach (var manualInterpolator in interpolators)
            {
                var vsmItpr = (VariableStepMotionInterpolator) manualInterpolator;
                vsmItpr.Reset();
            }
            base.OnLeaving(sender, e);
        }

        // 离开运动过程
        public void LeaveMotion()
        {
            // Only the interpolators are told to finish; nothing here calls the motion's own leave
            // path.
            foreach (var manualInterpolator in interpolators)
            {
                var vsmItpr = (VariableStepMotionInterpolator) manualInterpolator;
                vsmItpr.NormalLeave();
            }
        }

        // 电机走指定脉冲数
        public bool MoveDistValue(int axisIndex, double distanceValue, double velocityMmPerSecond,
            VarStepMotionType type)
        {
            // A negative axis index is rejected without raising the finish event.
            if (axisIndex < 0)
            {
                return false;
            }
            // A distance below 1e-7 in magnitude counts as already done. The finish event fires at
            // once with the requested type, but the method returns false and nothing moves.
            if (Math.Abs(distanceValue) < 0.0000001)
            {
                var handler = ZMotionFinishEvent;
                if (handler != null)
                {
                    var galvoFinishArgs = new ZMotionFinish(type);
                    handler.Invoke(this, galvoFinishArgs);
                }
                return false;
            }
            var interpolator = (VariableStepMotionInterpolator) interpolators[axisIndex];
            _enteringMotionType = type;

            // Lower Priority numbers win, and an equal number replaces the running type. For
            // example, with type 10 entered, a request of 20 is rejected while one of 5 or 10
            // proceeds.
            if (_enteringMotionType.Priority > EnteredMotionType.Priority)
            {
                RecordData.RecordRunString(String.Format("当前运动{0}的优先级 小于 {1}运动的优先级，所以不执行",
                    _enteringMotionType.MotionName, EnteredMotionType.MotionName));
                return false;
            }
            // Enter runs only when the motion is idle. A motion that is already entered receives
            // the new distance on its existing interpolator.
            if (!IsEntered)
            {
                if (!Enter())
                {
                    RecordData.RecordRunString(String.Format("当前运动{0} 进入失败",
                    _enteringMotionType.MotionName));
                    return false;
                }
            }
            // The type is also set here because OnEntered runs only on a fresh entry.
            EnteredMotionType = _enteringMotionType;
            // Settings and the distance are applied inside an action handed to the runtime
            // application, and only if the motion is still entered when the action runs. Returning
            // true means the request was passed on, not that it finished.
            var action = new Action(() =>
            {
                if (IsEntered)
                {
                    CurrentTaskDescription = EnteredMotionType.MotionName;
                    VelocityMmPerSecond = velocityMmPerSecond;
                    // The axis is chosen before UpdateSettings, which sets up its interpolator.
                    _curActiveAxeIndex = axisIndex;
                    UpdateSettings();
                    RecordData.RecordRunString(" ModifyLeft MotionName:" + EnteredMotionType.MotionName + " V:" +
                                                  velocityMmPerSecond.ToString());
                    interpolator.ModifiedLeft = distanceValue;
                    interpolator.IsRunning = true;
                }
            });
            MCRuntime.Instance.Application.Call(action);
            return true;
        }

        public UInt32 GetTimeByDistance(int axisIndex, double distanceValue, double maxVelocity)
        {
            // Counts interpolator steps for a move without touching the live motion. A fresh
            // interpolator gets the same speed and acceleration limits that UpdateSettings would
            // set, and Next is called until the summed steps reach the distance or it stops
            // running. A distance of zero or less returns 0.
            var interpolator = new VariableStepMotionInterpolator();

            AbstractAxis axis = Owner.Axes[axisIndex];
            var kinetic = (IKinetic)axis;

            // 更新 速度
            double velocity = maxVelocity;
            if (velocity > Owner.MaxVelocity)
                velocity = Owner.MaxVelocity;
            velocity = GetNormalVelocity(axis, velocity);
            double startup = GetNormalVelocity(axis, kinetic.StartupVelocity);

            interpolator.MaxVelocity = velocity;
            interpolator.Startup = (startup > velocity) ? velocity : startup;
            interpolator.AccVelocity = GetNormalAcceleration(kinetic.MaxAcceleration);

            interpolator.IsRunning = true;
            interpolator.ModifiedLeft = distanceValue;
            UInt32 count = 0;
            double stockDist = 0;
            while (stockDist<distanceValue&& interpolator.IsRunning==true)
            {
                stockDist += interpolator.Next();
                count++;
            }
            return count;
        }

        private void VariableStepMotionNextReady(object o, MotionNextReadyEventArgs e)
        {
            // The handler is copied to a local so that the null check and the call use the same
            // subscriber list.
            var handler = ZMotionFinishEvent;
            if (handler != null)
            {
                var galvoFinishArgs = new ZMotionFinish(EnteredMotionType);
                handler.Invoke(this, galvoFinishArgs);
            }
        }

        private int _curActiveAxeIndex;

        /// <summary>
        /// Priority 100 marks the idle state. Because entry requires a priority no higher than the
        /// entered one, a type numbered above 100 can never enter.
        /// </summary>
        private static readonly VarStepMotionType Undefine = new VarStepMotionType(100, "undefine");
    }
}

namespace ZFollowSystem.Motions
{
    /// <summary>
    /// Pairs a priority with a name; VariableStepMotion gives lower Priority values precedence. Tag
    /// stays 0 unless the three-argument constructor sets it.
    /// </summary>
    public class VarStepMotionType
    {
        public VarStepMotionType(int priority, string motionName)
        {
            Priority = priority;
            MotionName = motionName;
        }

        public VarStepMotionType(int priority, string motionName, int tag)
        {
            Priority = priority;
            MotionName = motionName;
            Tag = tag;
        }

        public int Priority { get; private set; }

        public string MotionName { get; set; }

        public int Tag { get; private set; }
    }
}
