/*
 * Limits manual Z jogging by resetting the jog interpolator when CpctValue shows a collision, or
 * would pass what sample data predicts for the follow height. Configure caches the follow height
 * and keeps it current through FollowHeightChanged. FollowHeightJudge takes the interpolator and
 * resets it when either check fails, and Entered first sets its target to the current Z.
 */
using System;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.SampleActions;
using Bravevia.Utility;
using ZFollowSystem.Actions.ZAxeActions;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Axes;
using ZFollowSystem.Motions;
using ZFollowSystem.Override.ZfsLog;
using ZFollowSystem.Properties;
//限位缓冲


namespace ZFollowSystem.Actions.ZAxeActions.CollideLimit
{
    /// <summary>
    /// Z轴负向金属限位缓冲
    /// </summary>
    public class ManualCollideLimit : SubComponent
    {
        private DeviceControl _deviceControl;
        private SampleDataManager _sampleDataManager;
        private ZfsAxes _zfsAxes;

        private double _followHeight;

        /// <summary>
        /// 配置文件中配置Z轴负向限位是否有效
        /// </summary>
        public bool IsZLwLimitPosValid { get; private set; }
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Set to true before the node is created, so the sample-data check is on unless the
            // parameter turns it off.
            IsZLwLimitPosValid = true;
            nnt.CreateParamterNode<bool>("IsZLwLimitPosValid", ParameterUnit.None, () => IsZLwLimitPosValid,
                d => IsZLwLimitPosValid = d, () => new ParameterProperty() { EffectTime = ParameterEffectTime.Now, Desc = "Z轴负向限位是否有效", Name = "Z轴负向限位是否有效" });
            base.InitializeParameter(nnt, state);
        }

        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _sampleDataManager = Owner.GetSubComponent<SampleDataManager>();
            _zfsAxes = Owner.GetSubComponent<ZfsAxes>();
            _followHeight = _deviceControl.OtherPrmtMgr.FollowHeight;
            _deviceControl.OtherPrmtMgr.FollowHeightChanged += f => _followHeight = f;
        }

        //跟随高度判断
        public void FollowHeightJudge(ZfsZJogInterpolator zInterp)
        {
            // CpctValue is read once, so both checks use the same reading.
            double tmpCpctValue = _deviceControl.CptValueMgr.CpctValue;
            //碰板值小于碰板阈值或者碰板状态则停止补偿
            if (_deviceControl.StatusMgr.IsCollided || tmpCpctValue <= _deviceControl.PrePrmtMgr.CollideValue)
            {

                zInterp.Reset();
                return;
            }
            
            // Only the exact value 1 enables the prediction; any other value skips it.
            if (_sampleDataManager.HaveSampleData == 1)
            {
                if (!IsZLwLimitPosValid) return;

                double goingToPos = zInterp.PositionGoingTo;
                double currentPos = _zfsAxes.CurrentZ;
                // Distance still to travel, regardless of direction. Example: follow height 1.0,
                // target 5.3 and current 5.0 give an offset of 0.3, so the value expected at 1.3
                // is looked up. If the current CpctValue is at or below it, the jog is reset and a
                // log line is shown.
                double offSetPos = Math.Abs(goingToPos - currentPos);
                double CpctValueGoingTo = _sampleDataManager.GetCptValue(_followHeight + offSetPos);

                if (tmpCpctValue <= CpctValueGoingTo)
                {
                    ZfsLog.ShowEvent("o.Jog", LogLevel.Information, Resources.Log_Warning_ReachTheFollowHeight);
                    zInterp.Reset();
                }
            }
        }

        public void Entered(ZfsZJogInterpolator zInterp)
        {
            // Leaves no pending distance at entry, so the next FollowHeightJudge computes an
            // offset of 0.
            zInterp.PositionGoingTo = _zfsAxes.CurrentZ;
        }
    }
}
