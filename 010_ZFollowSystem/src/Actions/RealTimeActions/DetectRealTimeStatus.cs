/*
 * Stops the system when a follow status update reports a fault that is also enabled in
 * ExtendStopTypeSetting, but only while following has started. Configure gets the StopOrEstop and
 * DeviceControl siblings from Owner and hooks StatusChanged to the status manager's update event.
 * Configure must therefore run before any status is acted on.
 */
using ZFollowSystem.Actions.StopOrEstopAction;
using ZFollowSystem.DeviceConnect;

namespace ZFollowSystem.Actions.RealTimeActions
{
    public class DetectRealTimeStatus : SubComponent
    {
        private DeviceControl _deviceControl;
        private StopOrEstop _stopOrEstop;

        private int _readyCount;

        public override void Configure()
        {
            _stopOrEstop = Owner.GetSubComponent<StopOrEstop>();
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _deviceControl.StatusMgr.UpdateStatusChangedAction += StatusChanged;

            base.Configure();
        }

        public void StatusChanged(object o, StatusEventArgs e)
        {
            if (!_deviceControl.IsFollowingStarted)
                return;

            // A fault counts only when both its setting switch and its status flag are true, and
            // any one such pair is enough to trigger the stop.
            if ((ExtendStopTypeSetting.StopTypeIsInitialized && e.IsInitialized)
                || (ExtendStopTypeSetting.StopTypeIsCollided && e.IsCollided)
                || (ExtendStopTypeSetting.StopTypeIsCpctValueSmall && e.IsCpctValueSmall)
                || (ExtendStopTypeSetting.StopTypeIsJump && e.IsJump)
                || (ExtendStopTypeSetting.StopTypeIsDynErrorBig && e.IsDynErrorBig)
                || (ExtendStopTypeSetting.StopTypeIsSpeedBig && e.IsSpeedBig)
                )
            {
                _stopOrEstop.StopSystem(Properties.Resources.Log_Information_EstopWhenDetectingRealtimeData);
            }
        }
    }
}
