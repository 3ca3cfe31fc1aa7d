/*
 * Drives the Z follow function of one ZFollowComponent: it owns the parameter, status,
 * capacitance-value and simulation helpers, wires them to the device in Configure, and exposes
 * following on/off and the punch height as state parameters. Turning following on leaves step
 * motion, pushes the follow height to the device and subscribes to the status helper's feedback.
 * That feedback then decides whether startup failed or following dropped, and stops or e-stops
 * through StopOrEstop. The property setters use _stopOrEstop and _taskInfomation, which are
 * fetched in Configure.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Actions.InitializeAction;
using ZFollowSystem.Actions.StopOrEstopAction;
using ZFollowSystem.Actions.ZAxeActions;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect.DeviceSimu;
using ZFollowSystem.Override.ZfsLog;
using ZFollowSystem.Properties;

namespace ZFollowSystem.DeviceConnect
{
    /// <summary>
    /// 与设备的交互
    /// </summary>
    public class DeviceControl : SubComponent
    {
        /// <summary>
        /// Static so FnapConfigureStruct.InitializeV1/V2 can copy it into every packet they build.
        /// </summary>
        public static byte BusNo;

        /// <summary>
        /// Stays 0 unless Configure finds the Z feedback axis at index 5, which sets it to 1.
        /// FnapConfigureStruct copies it into packet addressing.
        /// </summary>
        public static byte ControllerOrder;

        public readonly SetPreParameters PrePrmtMgr = new SetPreParameters();

        public readonly SetOtherParameters OtherPrmtMgr = new SetOtherParameters();

        public readonly SetUploadLambdaPackage DwnldLmbdPckgMgr = new SetUploadLambdaPackage();

        public readonly GetFollowStatus StatusMgr = new GetFollowStatus();

        public readonly GetFollowCptValue CptValueMgr = new GetFollowCptValue();

        public readonly SimuFollow SimFlw = new SimuFollow();

        public readonly SimuState SimSt = new SimuState();

        private StopOrEstop _stopOrEstop;

        private TaskInfomation _taskInfomation;

        /// <summary>
        /// Raised after every real change of OpenOrCloseFollowing, with the new value.
        /// </summary>
        public Action<OneEventArgs<bool>> IsInFollowChanged;

        public bool OpenOrCloseFollowing
        {
            get { return _openOrCloseFollowing; }
            set
            {
                // Writing the current value again does nothing, so no event fires and the feedback
                // handler is not subscribed twice.
                if(_openOrCloseFollowing == value)
                {
                    return;
                }
                if (value)
                {
                    //separet z motiion
                    Owner.VarStepMotion.LeaveMotion();
                    // The stored follow height goes to the device before following is marked open.
                    OtherPrmtMgr.SetDeviceFollowHeight ( OtherPrmtMgr.FollowHeight ) ;
                }
                _openOrCloseFollowing = value;

                _taskInfomation.OnNonChannelMotionChanged(value ? "FollowOn" : "FollowOff");

                // Both on and off restart the startup window. False feedback is counted again from
                // zero until the first true feedback arrives.
                _isInStartedTime = true;
                _falseCount = 0;
                MountStateFeedbackEvent(value);
                if(IsInFollowChanged != null)
                {
                    IsInFollowChanged(new OneEventArgs < bool > (value));
                }
            }
        }

        /// <summary>
        /// In simulation the requested state is returned instead of the device status.
        /// </summary>
        public bool IsFollowingStarted
        {
            get
            {
                if(AppMode.IsSimulatedDriver)
                {
                    return OpenOrCloseFollowing;
                }
                return StatusMgr.IsStarted;
            }
        }

        private void OnFollowStateFeedback(object o, OneEventArgs < bool > e)
        {
            if (!e.FirstArg)
            {
                // While still starting up, false reports are tolerated and counted. The 10th one
                // (_falseCount 10, since 10 % 11 == 10) turns following off and e-stops with the
                // open-failed message. Once a true report has ended the startup window, a single
                // false report stops the system at once.
                if (_isInStartedTime)
                {
                    _falseCount++;
                    if(_falseCount%11==10)
                    {
                        _isInStartedTime = false;
                        OpenOrCloseFollowing = false;
                        _stopOrEstop.EstopSystem(Resources.Log_Information_FollowOpenFailed, true);
                    }
                }
                else
                {
                    OpenOrCloseFollowing = false;
                    _stopOrEstop.StopSystem(Resources.Log_Information_FollowStopUnexpectedly);
                }
            }
            else
            {
                // The first true report ends the startup window. _falseCount is left as is and is
                // only reset by the next on/off change.
                _isInStartedTime = false;
            }
        }

        /// <summary>
        /// 监视Following状态反馈
        /// </summary>
        private bool _isInStartedTime;

        /// <summary>
        /// 超时步数
        /// </summary>
        private int _falseCount;

        private bool _isStateFeedbackEventMounted;
        /// <summary>
        /// Subscribing is guarded by _isStateFeedbackEventMounted, so OnFollowStateFeedback is
        /// attached at most once. Unsubscribing clears the flag.
        /// </summary>
        private void MountStateFeedbackEvent ( bool mounting )
        {
            if ( mounting )
            {
                if ( _isStateFeedbackEventMounted == false )
                {
                    _isStateFeedbackEventMounted = true;
                    StatusMgr.FollowStateFeedback += OnFollowStateFeedback;
                }
            }
            else
            {
                _isStateFeedbackEventMounted = false;
                StatusMgr.FollowStateFeedback -= OnFollowStateFeedback;
            }
        }

        /// <summary>
        /// 缓存PunchHeight
        /// </summary>
        private double _punchHeight;

        private bool _openOrCloseFollowing;

        public double PunchHeight
        {
            get { return _punchHeight; }
            set
            {
                // A non-positive height is logged and stops the system, yet the value is still
                // cached and sent below.
                if(value <= 0)
                {
                    ZfsLog.ShowEvent("o.zfs", LogLevel.Information, Resources.Log_Warning_PunchHeightMustUperTheFollowHeight);
                    _stopOrEstop.StopSystem ( "" ) ;
                }
                _punchHeight = value;

                try
                {
                    // Sends the height at once. If it is rejected as out of range, the exception's
                    // Min and Max are shown and the system stops, while _punchHeight keeps the
                    // rejected value.
                    OtherPrmtMgr.SetDeviceFollowHeight ( _punchHeight ) ;
                }
                catch (ParameterRangeOutOfArgumentException ex)
                {
                    ZfsLog.ShowEvent("o.zfs", LogLevel.Information, string.Format(Resources.Log_Information_PunchHeightRangePromt, ex.Min, ex.Max));
                    _stopOrEstop.StopSystem ( "" ) ;
                }
            }
        }

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Reads and writes of these state nodes go through the properties above, with all
            // their side effects.
            state.CreateParamterNode("OpenOrCloseFollowing",
                                     () => OpenOrCloseFollowing,(Action<bool>)(d => OpenOrCloseFollowing = d));
            state.CreateParamterNode("IsFollowingStarted", () => IsFollowingStarted);
            state.CreateParamterNode("PunchHeight", () => PunchHeight, (Action < double > )(d => PunchHeight = d));

            PrePrmtMgr.InitializeParameter(nnt, state);
            StatusMgr.InitializeParameter(nnt, state);
            OtherPrmtMgr.InitializeParameter(nnt, state);
            CptValueMgr.InitializeParameter(nnt, state);
            SimSt.InitializeParameter(nnt, state);

            // CfgPrmtr must be assigned before ExtendStopTypeSetting registers its nodes, because
            // every stop-type setter writes CfgPrmtr.StopStatus.
            ExtendStopTypeSetting.CfgPrmtr = PrePrmtMgr;
            ExtendStopTypeSetting.InitializeParameter(nnt, state);
        }

        public override void Configure()
        {
            if(Owner.AxisFeedbackZ.Axis.Index == 5)
            {
                ControllerOrder = 1;
            }

            // The property setters depend on these sub-components, so they can only be used after
            // Configure.
            _stopOrEstop = Owner.GetSubComponent < StopOrEstop > ();
            _taskInfomation = Owner.GetSubComponent < TaskInfomation > ();

            var axs=Owner.GetSubComponent<ZfsAxes>();
            Owner.GetSubComponent<ZMotion>();

            var bp=Owner.RefBitPortManager.GetBitPort("ZPunchPort");
            if(bp!=null)
            {
                // The handler forwards the port state to task information as ToPunchPosOn or
                // ToPunchPosOff, marshalled onto the WPF dispatcher.
                bp.ValueChanged += ( ( o , e ) =>
                    {
                        //是这样的，这个时间的调用可能是在一个线程中，
                        //但是这时.Dispose会导致HookH挂的
                        System.Windows.Application.Current.Dispatcher.
                            BeginInvoke(new Action ( ( )=>
                            _taskInfomation.OnNonChannelMotionChanged(e.NewValue ? "ToPunchPosOn" : "ToPunchPosOff")));
                    } ) ;
            }


            // Servo direction is the negated assembly direction of the Z feedback axis; an
            // assembly direction whose value is 1 gives -1.
            PrePrmtMgr.ServantDirection = -1 * (int) Owner.AxisFeedbackZ.Axis.AssemblyDirection;
            PrePrmtMgr.PerPulse = Owner.AxisFeedbackZ.Axis.PerPulse;
            // PerPulse is copied once and is also exposed as a callback that reads the axis each
            // time it is called.
            PrePrmtMgr.GetSystemPerPulse += () => Owner.AxisFeedbackZ.Axis.PerPulse;
            PrePrmtMgr.ConfigureDevice ( Owner.Owner.Device  ) ;
            // PrePrmtMgr is fully set up before OtherPrmtMgr and CptValueMgr, which are configured
            // with it.
            OtherPrmtMgr.Configure ( PrePrmtMgr ) ;
            DwnldLmbdPckgMgr.ConfigureDevice ( Owner.Owner.Device  ) ;
            StatusMgr.ConfigureDevice ( Owner.Owner.Device, this ) ;
            CptValueMgr.Configure ( PrePrmtMgr  );

            // Only in simulation do the simulated helpers follow the Z axes, and then every
            // follow-height change moves the simulated follower.
            if(AppMode.IsSimulatedDriver)
            {
                CptValueMgr.SimuCpt.Configure(axs);
                SimFlw.Configure ( axs  ) ;
                SimSt.Configure ( axs, OtherPrmtMgr ) ;
                OtherPrmtMgr.FollowHeightChanged += e => SimFlw.MoveTo ( e  ) ;
            }

            // While following is open, channel 1 reports busy. The OR keeps busy reasons already
            // set by other handlers.
            Owner.ExtendChannel1BusyState += e => e.FirstArg |= OpenOrCloseFollowing;
        }

        public override void DisposeUnmanagerResource()
        {
            // Repeat calls return early, so SimSt is disposed once.
            if(IsDisposed)
            {
                return;
            }

            SimSt.DisposeUnmanagerResource();
            base.DisposeUnmanagerResource();
        }
    }
}
