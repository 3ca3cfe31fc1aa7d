/*
 * Checks whether the Z feedback axis's frequency-dividing ratio matches real motion. It compares
 * the commanded displacement summed from FIFO reads with the Z position change between Entered and
 * Left. Entered opens a check only on the first call since the last check finished. Left runs the
 * comparison on a thread-pool worker once the feedback stops changing, and the completion callback
 * clears the state. Motion enter, abnormal motion leave and follow-state changes mark the check as
 * broken, so its result is dropped. Disposal waits for a pending check to finish.
 */
using System;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Properties;
using ZFollowSystem.Actions.InitializeAction;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Axes;
using System.Threading;
using ZFollowSystem.Override.ZfsLog;
using Bravevia.Utility;

namespace ZFollowSystem.Actions.CheckFrequencyDividingRatio
{
    public class AutoCheckPgRatio : SubComponent
    {
        ZfsAxes _zfsAxes;
        DeviceControl _deviceControl;
        /// <summary>
        /// Counts Entered calls since the last check finished; only the value 1 starts a check, and
        /// any other value when LeftMethod finishes waiting makes it drop the result.
        /// </summary>
        int _checkPgState = 0;
        double _enteredPostion;
        /// <summary>
        /// Sum of nominal displacements read from the Z feedback FIFO since Entered, i.e. the
        /// distance the commands asked for.
        /// </summary>
        double _expectedDist;
        double _lastPosition;
        /// <summary>
        /// Set by motion and follow events during a check; LeftMethod discards the comparison when
        /// it is true.
        /// </summary>
        bool _isBreakCheck = false;
        /// <summary>
        /// When set while a ZfsZJogMotion leaves, that leave does not break the check even if it is
        /// reported as abnormal.
        /// </summary>
        public bool IsZJogNormalLeaving = false;

        public override void Configure()
        {
            // From here on every FIFO read of the Z feedback axis feeds _expectedDist.
            Owner.AxisFeedbackZ.Axis.ReadingFifo += OnAxisRead;
            _zfsAxes = Owner.GetSubComponent<ZfsAxes>();
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _deviceControl.IsInFollowChanged += (e) => { _isBreakCheck = true; };
            Owner.Channel1.CurrentMotionEnter                += (o, e) => 
            {
                RecordData.RecordRunString(string.Format($"CurrentMotionEnter：{_isBreakCheck}"));
                _isBreakCheck = true;
            };
            Owner.Channel1.CurrentMotionLeft                += (o, e) =>
             {
                 if (o is Motions.ZfsZJogMotion && IsZJogNormalLeaving)
                 {//上下jog正常退出时，也会触发这种情况
                     return;
                 }
                 if (e.Normal == false)
                     _isBreakCheck = true;
             };
            base.Configure();
        }

        public void Entered()
        {
            // Proceeds only when channel 1 is idle or following has started.
            if (!Owner.IsChannel1Idle && !_deviceControl.IsFollowingStarted)
                return;
            _checkPgState++;
            // A second Entered before the check completes only bumps the counter, so the running
            // check later sees a value other than 1 and is abandoned.
            if (_checkPgState != 1)
                return;
            _isBreakCheck = false;
            RecordData.RecordRunString(string.Format($"Entered：{_isBreakCheck}"));
            // The accumulator reset and the start position are taken together so both refer to the
            // same moment.
            _expectedDist = 0;
            double currentZ = _zfsAxes.CurrentZ;
            _enteredPostion = currentZ;
        }

        public void Left()
        {
            // Nothing to finish when Entered never opened a check.
            if (_checkPgState < 1)
                return;
            Action leftAction = LeftMethod;
            // LeftMethod blocks for up to about 4 s, so it runs asynchronously; the callback
            // returns the counter to 0 whether or not a comparison was made.
            leftAction.BeginInvoke(e =>
            {
                _checkPgState = 0;
            }, null);
        }

        void LeftMethod()
        {
            _lastPosition = _zfsAxes.CurrentZ;
            Thread.Sleep(50);//等待50MS，等待反馈端变化。
            double currentZ = _zfsAxes.CurrentZ;
            // Readings come every 50 ms: count2 counts consecutive unchanged readings (difference
            // below 1e-8) and 41 of them, about 2 s, end the wait, while count1 caps the loop at
            // 81 readings, about 4 s, after which the check is given up.
            int count1 = 0;
            int count2 = 0;
            //最多等待4秒，如果2秒内都没有变化，则退出继续检测现有数据
            do
            {
                if (Math.Abs(_lastPosition - currentZ) < 0.00000001)
                {
                    count2++;
                    if (count2 > 40)
                        break;
                }
                else
                {
                    count2 = 0;
                }
                _lastPosition = currentZ;
                Thread.Sleep(50);
                currentZ = _zfsAxes.CurrentZ;
                count1++;
            }
            while (count1 <= 80);
            if (count1 > 80)
            {
                RecordData.RecordRunString(string.Format($"time>80"));
                return;
            }
            // Another Entered, a started follow or a break event during the wait invalidates the
            // comparison.
            if (_checkPgState != 1 || _deviceControl.IsFollowingStarted || _isBreakCheck)
            {
                RecordData.RecordRunString(string.Format($"_checkPgState:{_checkPgState} _isBreakCheck{_isBreakCheck} IsFollowingStarted:{_deviceControl.IsFollowingStarted}"));
                return;
            }
            double leftZPosition = currentZ;
            double pgRatio = Owner.AxisFeedbackZ.FrequencyDividingRatio;
            double expectedLeftZPosition = _enteredPostion + _expectedDist;
            // Checks whose expected end position lies within 20 of zero are skipped.
            if (Math.Abs(expectedLeftZPosition) < 20)
            {
                return;
            }
            RecordData.RecordRunString(string.Format($"expectedLeftZPosition:{expectedLeftZPosition} leftZPosition{leftZPosition}"));
            // A match within 1e-6 leaves no ratio error to report.
            if (Math.Abs(expectedLeftZPosition - leftZPosition) <= 0.000001)
                return;
            if (Math.Abs(pgRatio - 0) < 0.00000001)
            {
                ZfsLog.ShowEvent("o.manual", Bravevia.Utility.LogLevel.Error, Resources.Log_Error_PGRatioCanNotBeZero);
                return;
            }
            // Back-computes the ratio that would make the commanded distance match the measured
            // one, rounded to 3 decimals. Example: pgRatio 2, _expectedDist 100, actualDist 100
            // gives 100/(100/2) = 2, no error; actualDist 50 gives 100/25 = 4, so the error is
            // logged.
            double actualDist = leftZPosition - _enteredPostion;
            double checkedRatio = Math.Round(_expectedDist / (actualDist / pgRatio), 3);
            if (Math.Abs(pgRatio - checkedRatio) > 0.00000001)
            {
                ZfsLog.ShowEvent("o.manual", Bravevia.Utility.LogLevel.Error, string.Format(Resources.Log_Error_PGRatioError));
            }
        }
        private void OnAxisRead(object o, DisplacementEventAgrs e)
        {
            // Accumulates the commanded distance, then overwrites the event's nominal displacement
            // with its physical displacement.
            _expectedDist = _expectedDist + e.NominalDisplacement;
            e.NominalDisplacement = e.PhysicalDisplacement;
        }


        public override void DisposeUnmanagerResource()
        {
            // Polls every 10 ms until the Left callback has reset the counter, so base disposal
            // does not run under a pending LeftMethod.
            while (_checkPgState != 0)
                Thread.Sleep(10);
            base.DisposeUnmanagerResource();
        }
    }
}
