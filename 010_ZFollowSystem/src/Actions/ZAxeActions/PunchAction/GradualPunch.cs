/*
 * Holds the parameters of a gradual punch and turns a punch request into a velocity and a named
 * command. Execute derives the travel distance from the target height and the device's follow
 * height, then derives the velocity from that distance and the time. It then raises ExecuteCommand
 * with "GradualPunch" for whatever handler is attached. InitializeParameter registers time,
 * distance and velocity as editable parameters. Configure hooks a channel-1 task component so that
 * SegmentalPunch's static abnormal-leave flag reflects how that task last exited. DevControl must
 * be assigned before Execute runs.
 */
using System;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Override.ZfsLog;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Actions.ZAxeActions.PunchAction
{
    public class GradualPunch
    {
        public const string SubPublicName = "GradualPunch";
        public DeviceControl DevControl;
        public ZfsAxes Axes;

        public double GradualPunchVelocity { get; set; }
        public double GradualPunchTime { get; set; } //[s]
        public double GradualPunchDist { get; set; } //[mm]
        /// <summary>
        /// Task component looked up by name on channel 1 in Configure; Configure assumes the lookup
        /// succeeds.
        /// </summary>
        private TaskMemoryCode _grdPunchTaskCode;

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="nnt"></param>
        /// <param name="state"></param>
        public void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Defaults are set before the parameter nodes are created, so the getters first report
            // these values.
            GradualPunchVelocity = 1000;
            GradualPunchTime = 5;
            GradualPunchDist = 5;
            state.CreateParamterNode(
                "GradualPunchTime",
                ParameterUnit.Time,
                () => GradualPunchTime,
                d => GradualPunchTime = d,
                () => new ParameterProperty()
                {
                    Desc = "渐进穿孔的时间",
                    EffectTime = ParameterEffectTime.Now,
                    Name = "渐进穿孔的时间,单位s"
                });
            state.CreateParamterNode(
                "GradualPunchDist",
                ParameterUnit.Time,
                () => GradualPunchDist,
                d => GradualPunchDist = d,
                () => new ParameterProperty()
                {
                    Desc = "渐进穿孔的距离",
                    EffectTime = ParameterEffectTime.Now,
                    Name = "渐进穿孔的距离,单位mm"
                });
            state.CreateParamterNode(
                "GradualPunchVelocity",
                ParameterUnit.VelocitySecond,
                () => GradualPunchVelocity,
                d => GradualPunchVelocity = d);
        }

        /// <summary>
        /// 绑定穿孔任务的进入和离开事件
        /// </summary>
        public void Configure()
        {
            _grdPunchTaskCode = MCRuntime.Instance.CurrentKernel.Channels[1].GetComponent("SegPunchTaskCode") as TaskMemoryCode;//声明到Channel1
            // Cleared on every entry so an earlier abnormal exit does not carry over to this run.
            _grdPunchTaskCode.Entered += (o, e) =>
            {
                SegmentalPunch.PunchAbnormalLeaving = false;
            };
            _grdPunchTaskCode.Left +=
                (o, e) =>
                {
                    // Only an exit reported as not normal sets the flag; a normal exit leaves the
                    // false set on entry.
                    if (!e.Normal)
                    {
                        SegmentalPunch.PunchAbnormalLeaving = true;
                    }
                };
        }
        /// <summary>
        /// 根据距离和时间刷新速度
        /// </summary>
        private void UpdateVelocity()
        {
            // E.g. 5 mm over 5 s gives 5 / 5 * 60000 = 60000. A zero time gives infinity or NaN
            // under double division.
            GradualPunchVelocity = GradualPunchDist / GradualPunchTime * 60000;
        }
        /// <summary>
        /// 执行渐进穿孔
        /// </summary>
        /// <param name="gradualPunchHeight"></param>
        /// <param name="gradualPunchTime"></param>
        public void Execute(double gradualPunchHeight, double gradualPunchTime)
        {
            // Distance is measured from the follow height, e.g. height 6 with follow height 1
            // gives 5; a height below the follow height makes it negative.
            GradualPunchDist = gradualPunchHeight - DevControl.OtherPrmtMgr.FollowHeight;
            GradualPunchTime = gradualPunchTime;
            UpdateVelocity();

            if (ExecuteCommand != null)
            {
                ExecuteCommand(SubPublicName);
            }
        }

        /// <summary>
        /// When no handler is assigned, Execute only updates the distance, time and velocity.
        /// </summary>
        public Action<string> ExecuteCommand;
    }


}
