/*
 * Applies a squareness correction between two axes. The reference helper's position is offset by
 * the other helper's position times a tangent error, and the compensated helper's values pass
 * through unchanged. The constructor binds itself to each helper that has no doer yet and
 * subscribes to reference-point changes on axes that implement IReferencePoint. GetNominal and
 * GetPhysical convert between the two value spaces for a given helper, reading the compensated
 * helper's DownPhysical and UpNominal. OnReferencePointChanged refreshes up nominal, up physical
 * and down FIFO values in that order, while OnCurrentMotionEnter refreshes only the down FIFOs.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 轴垂直度补偿计算方法
    /// </summary>
    public class AxisVerticalCompensationDoer
    {
        /// <summary>
        /// Tangent of the angle error; the correction is this factor times the compensated axis's
        /// position, so a value of 0 leaves both axes uncorrected.
        /// </summary>
        private double tanAngleError;
        private AxisVerticalCompensationHelper helper0;
        private AxisVerticalCompensationHelper helperNeedCompensate;

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.AxisVerticalCompensationDoer"/> 对象。
        /// </summary>
        /// <param name="helper0">参考轴补偿设置。</param>
        /// <param name="helperNeedCompensate">需要补偿轴补偿设置。</param>
        /// <param name="tanAngleError">正切角度误差。</param>
        public AxisVerticalCompensationDoer(AxisVerticalCompensationHelper helper0, AxisVerticalCompensationHelper helperNeedCompensate, double tanAngleError)
        {
            this.tanAngleError = tanAngleError;
            this.helper0 = helper0;
            this.helperNeedCompensate = helperNeedCompensate;

            // A helper already owned by another doer keeps that owner; only a helper whose doer is
            // still null is bound to this instance.
            if (this.helper0.doer == null)
            {
                this.helper0.doer = this;
            }

            if (this.helperNeedCompensate.doer == null)
            {
                this.helperNeedCompensate.doer = this;
            }

            // Axes that do not implement IReferencePoint are not subscribed; both subscriptions
            // share one handler, which tells the two axes apart by sender.
            IReferencePoint iRefer = this.helper0.Axis as IReferencePoint;
            if (iRefer != null)
            {
                iRefer.ReferencePointChanged += new EventHandler<ReferencePointChangedEventAgrs>(OnReferencePointChanged);
            }

            IReferencePoint iRefer1 = this.helperNeedCompensate.Axis as IReferencePoint;
            if (iRefer1 != null)
            {
                iRefer1.ReferencePointChanged += new EventHandler<ReferencePointChangedEventAgrs>(OnReferencePointChanged);
            }
        }

        /// <summary>
        /// 获取名义值。
        /// </summary>
        /// <param name="helper">轴补偿设置。</param>
        /// <param name="physical">物理值。</param>
        /// <returns>指定轴补偿设置的名义值。</returns>
        public double GetNominal(AxisVerticalCompensationHelper helper, double physical)
        {
            // 一个轴的名义值等于物理值减去另一个轴上需要补偿的物理值
            if (helper != helper0)
            {
                return physical;
            }

            // Example: tanAngleError 0.001 and a compensated DownPhysical of 200 turn a physical
            // 50 into a nominal 49.8.
            double nominal = physical - helperNeedCompensate.DownPhysical * tanAngleError;
            return nominal;
        }

        /// <summary>
        /// 获取物理值补偿结果
        /// </summary>
        /// <param name="helper">轴补偿设置。</param>
        /// <param name="nominal">名义值。</param>
        /// <returns>指定轴补偿设置的物理值。</returns>
        public double GetPhysical(AxisVerticalCompensationHelper helper, double nominal)
        {
            // 一个轴的物理值等于名义值加上另一个轴上需要补偿的名义值
            if (helper != helper0)
            {
                return nominal;
            }

            // Example: tanAngleError 0.001 and a compensated UpNominal of 100 turn a nominal 50
            // into a physical 50.1; this undoes GetNominal only when DownPhysical and UpNominal
            // describe the same position.
            double physical = nominal + helperNeedCompensate.UpNominal * tanAngleError;
            return physical;
        }

        /// <summary>
        /// 处理当前操作开始事件。
        /// </summary>
        /// <param name="sender">事件注发送者。</param>
        /// <param name="e">一个包含事件数据的 <see cref="System.EventArgs" /> 对象。</param>
        public void OnCurrentMotionEnter(object sender, EventArgs e)
        {
            // Reference helper first, then the compensated one; the same pair of calls also closes
            // OnReferencePointChanged.
            helper0.UpdateDownFifo();
            helperNeedCompensate.UpdateDownFifo();
        }

        /// <summary>
        /// 处理参考点位状态改变事件。
        /// </summary>
        /// <param name="sender">事件注发送者。</param>
        /// <param name="e">一个包含事件数据的 <see cref="Bravevia.MotionControl.Core.ReferencePointChangedEventAgrs" /> 对象。</param>
        private void OnReferencePointChanged(object sender, ReferencePointChangedEventAgrs e)
        {
            // The sender is compared with the helpers' axes, so only the axis raising the event
            // refreshes its own nominal value.
            if (sender == (object)helper0.Axis)
            {
                helper0.UpdateUpNominal();
            }

            if (sender == (object)helperNeedCompensate.Axis)
            {
                helperNeedCompensate.UpdateUpNominal();
            }

            // Physical values are refreshed for both helpers, whichever axis raised the event, and
            // only after the nominal step, because the reference helper's physical value is
            // derived from the compensated helper's UpNominal.
            helper0.UpdateUpPhysical();
            helperNeedCompensate.UpdateUpPhysical();

            helper0.UpdateDownFifo();
            helperNeedCompensate.UpdateDownFifo();
        }
    }
}
