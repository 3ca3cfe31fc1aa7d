/*
 * Keeps the parameters of a segmented punch and exposes them as state parameter nodes. It watches
 * the SegPunchTaskCode task on kernel channel 1 to record whether that task was left abnormally,
 * and starts a punch by passing its own name to ExecuteCommand. Execute fills dist, segment count
 * and time from its arguments, sets the velocity, then calls the callback, so DevControl and
 * ExecuteCommand must be assigned first. Configure must run before the task's entry and exit are
 * tracked.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.DeviceConnect;

namespace ZFollowSystem.Actions.ZAxeActions.PunchAction
{
    public class SegmentalPunch
    {
        private const string SubPublicName = "SegmentalPunch";

        private TaskMemoryCode _segPunchTaskCode;
        /// <summary>
        /// Static, so one flag is shared by every instance. Entering the task clears it and an
        /// abnormal exit sets it; it can also be written through its parameter node.
        /// </summary>
        public static bool PunchAbnormalLeaving { get; set; }
        public double SegmentalPunchVelocity { get; set; }

        public double SegmentalPunchTime { get; set; }
        public double SegmentalPunchDist { get; set; }
        public double SegmentalPunchSegCount { get; set; }

        public DeviceControl DevControl;
        public ZFollowSystem.Axes.ZfsAxes Axes;

        public Action<string> ExecuteCommand;

        /// <summary>
        /// The defaults set here (velocity 1000, time 5, dist 5) last only until Execute replaces
        /// them. Only the state node receives parameter nodes.
        /// </summary>
        public void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            SegmentalPunchVelocity = 1000;
            SegmentalPunchVelocity = 1000;

            SegmentalPunchTime = 5;
            SegmentalPunchDist = 5;

            state.CreateParamterNode("SegmentalPunchTime", ParameterUnit.Length, () => SegmentalPunchTime, d => SegmentalPunchTime = d,
                                     () => new ParameterProperty()
                                         {
                                             Desc = "单段的时间",
                                             EffectTime = ParameterEffectTime.Now,
                                             Name = "分段穿孔单段的时间,单位ms"
                                         });

            state.CreateParamterNode("SegmentalPunchDist", ParameterUnit.Length, () => SegmentalPunchDist, d => SegmentalPunchDist = d,
                                     () => new ParameterProperty()
                                         {
                                             Desc = "单段的距离",
                                             EffectTime = ParameterEffectTime.Now,
                                             Name = "分段穿孔单段的距离,单位mm"
                                         });

            state.CreateParamterNode("SegmentalPunchSegCount", ParameterUnit.Length, () => SegmentalPunchSegCount, d => SegmentalPunchSegCount = d,
                          () => new ParameterProperty()
                          {
                              Desc = "分段穿孔的段数",
                              EffectTime = ParameterEffectTime.Now,  
                              Name = "分段穿孔的段数"
                          });


            state.CreateParamterNode("SegmentalPunchVelocity", ParameterUnit.VelocityMinute, () => SegmentalPunchVelocity,
                                     d => SegmentalPunchVelocity = d);

            state.CreateParamterNode("PunchAbnormalLeaving", () => PunchAbnormalLeaving, d =>PunchAbnormalLeaving = d);
        }
        public void Configure()
        {
            // The as cast gives null if the component is missing or of another type, and
            // subscribing to Entered would then throw.
            _segPunchTaskCode = MCRuntime.Instance.CurrentKernel.Channels[1].GetComponent("SegPunchTaskCode") as TaskMemoryCode;

            _segPunchTaskCode.Entered += (o, e) =>
            {
                PunchAbnormalLeaving = false;
            };

            _segPunchTaskCode.Left += (o, e) =>
            {
                if (!e.Normal)
                {
                    PunchAbnormalLeaving = true;
                }
            };
        }

        private void UpdateVelocity()
        {
            SegmentalPunchVelocity = 1200;
        }

        public void Execute(double punchHeight, int punchSegCount, double punchTime)
        {
            // The dist is the gap from the current follow height up to the punch height:
            // punchHeight 8 with FollowHeight 1 gives 7.
            SegmentalPunchDist = punchHeight - DevControl.OtherPrmtMgr.FollowHeight;
            SegmentalPunchSegCount = punchSegCount;
            SegmentalPunchTime = punchTime;

            // This forces the velocity to 1200 before each command, replacing any value set
            // through the parameter node.
            UpdateVelocity();

            // With no callback assigned, Execute only updates the parameters and starts nothing.
            if (ExecuteCommand != null)
            {
                ExecuteCommand(SubPublicName);
            }
        }
    }
}
