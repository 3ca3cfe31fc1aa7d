/*
 * Reads the follow state port on each DeviceTimer20 tick, decodes its bits into eight status
 * properties, and raises events. Each property setter fires its own event only on an actual
 * change. UpdateStatusChangedAction and FollowStateFeedback fire on every read. In simulated
 * driver mode the started and ready bits come from DeviceControl rather than the port.
 * ConfigureDevice must run before the timer handler, since ReadStatus uses the DeviceControl it
 * stores.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Actions.RealTimeActions;
using ZFollowSystem.Actions.ZAxeActions.PunchAction;

namespace ZFollowSystem.DeviceConnect
{
    public class GetFollowStatus
    {
        #region Properties
        /// <summary>
        /// It has no change event; it is only refreshed on each read.
        /// </summary>
        public bool IsInitialized { get; set; }

        private bool _isStarted;
        /// <summary>
        /// Writing an equal value does nothing, so IsStartedChangedAction sees only transitions.
        /// This flag and IsReady use sender-less Action delegates, unlike the other flags.
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }

            set
            {
                if (_isStarted == value)
                    return;

                _isStarted = value;

                if (IsStartedChangedAction != null)
                    IsStartedChangedAction(new OneEventArgs<bool>(value));
            }
        }

        private bool _isReady;
        public bool IsReady
        {
            get { return _isReady; }

            set 
            {
                if (_isReady == value)
                    return;

                _isReady = value;

                if (IsReadyChangedAction != null)
                    IsReadyChangedAction(new OneEventArgs<bool>(value));
            }
        }

        private bool _isCollided;
        public bool IsCollided
        {
            get { return _isCollided; }

            set
            {
                if (_isCollided == value)
                    return;

                _isCollided = value;

                if (IsCollidedChangedAction != null)
                    IsCollidedChangedAction(this, new OneEventArgs<bool>(value));
            }
        }

        private bool _isCpctValueSmall;
        public bool IsCpctValueSmall
        {
            get { return _isCpctValueSmall; }

            set
            {
                if (_isCpctValueSmall == value)
                    return;

                _isCpctValueSmall = value;

                if (IsCpctValueSmallChangedAction != null)
                    IsCpctValueSmallChangedAction(this, new OneEventArgs<bool>(value));
            }
        }

        private bool _isJump;
        public bool IsJump
        {
            get { return _isJump; }

            set
            {
                if (_isJump == value)
                    return;

                _isJump = value;

                if (IsJumpChangedAction != null)
                    IsJumpChangedAction(this, new OneEventArgs<bool>(value));
            }
        }

        private bool _isDynErrorBig;
        public bool IsDynErrorBig
        {
            get { return _isDynErrorBig; }

            set
            {
                if (_isDynErrorBig == value)
                    return;

                _isDynErrorBig = value;

                if (IsDynErrorBigChangedAction != null)
                    IsDynErrorBigChangedAction(this, new OneEventArgs<bool>(value));
            }
        }

        private bool _isSpeedBig;
        public bool IsSpeedBig
        {
            get { return _isSpeedBig; }

            set
            {
                if (_isSpeedBig == value)
                    return;

                _isSpeedBig = value;

                if (IsSpeedBigChangedAction != null)
                    IsSpeedBigChangedAction(this, new OneEventArgs<bool>(value));
            }
        }

        #endregion Properties

        #region Event

        /// <summary>
        /// Raised on every read with the current IsStarted value, whether or not it changed.
        /// </summary>
        public event EventHandler<OneEventArgs<bool>> FollowStateFeedback;
        public event Action<OneEventArgs<bool>> IsStartedChangedAction;
        public event Action<OneEventArgs<bool>> IsReadyChangedAction;

        public event EventHandler<OneEventArgs<bool>> IsCollidedChangedAction;
        public event EventHandler<OneEventArgs<bool>> IsCpctValueSmallChangedAction;

        public event EventHandler<OneEventArgs<bool>> IsJumpChangedAction;
        public event EventHandler<OneEventArgs<bool>> IsDynErrorBigChangedAction;
        public event EventHandler<OneEventArgs<bool>> IsSpeedBigChangedAction;

        /// <summary>
        /// Raised on every read with all eight flags, so subscribers see each sample and not just
        /// changes.
        /// </summary>
        public event EventHandler<StatusEventArgs> UpdateStatusChangedAction;

        #endregion Event


        /// <summary>
        /// Writes through a node go via the setter, so the change event fires. The next timer read
        /// then overwrites the value from the port.
        /// </summary>
        public void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            state.CreateParamterNode("IsInitialized", () => IsInitialized, d => IsInitialized = d);

            state.CreateParamterNode("IsStarted", () => IsStarted, d => IsStarted = d);
            state.CreateParamterNode("IsReady", () => IsReady, d => IsReady = d);

            state.CreateParamterNode("IsCollided", () => IsCollided, d => IsCollided = d);
            state.CreateParamterNode("IsCpctValueSmall", () => IsCpctValueSmall, d => IsCpctValueSmall = d);

            state.CreateParamterNode("IsJump", () => IsJump, d => IsJump = d);
            state.CreateParamterNode("IsDynErrorBig", () => IsDynErrorBig, d => IsDynErrorBig = d);
            state.CreateParamterNode("IsSpeedBig", () => IsSpeedBig, d => IsSpeedBig = d);
        }
        private DeviceControl _deviceControl;
        private AnalogPort _followStatePort;

        /// <summary>
        /// 每20毫秒读取一次随动状态端口 /Kernel0/FollowState；仿真板卡上已启动取随动开关、已到位取仿真到位状态。
        /// </summary>
        public void ConfigureDevice(AbstractDevice abstractDevice, DeviceControl deviceControl)
        {
            _deviceControl = deviceControl;
            // If this lookup yields null, ReadStatus uses 0, so every flag reads false outside
            // simulation.
            _followStatePort = MCRuntime.Instance.GetComponent<AnalogPort>("/Kernel0/FollowState");
            Override.DeviceTimer20.Instance.AddElapsedEventHandler(ReadStatus);
        }

        private void ReadStatus(object o, EventArgs e)
        {
            uint state = _followStatePort == null ? 0 : _followStatePort.Value;
            if (AppMode.IsSimulatedDriver)
            {
                // ~6u clears bits 1 and 2 (started and ready) so they can be replaced. A port
                // value of 0x0F, with following off and not in place, becomes 0x09.
                state &= ~6u;
                state |= (_deviceControl.OpenOrCloseFollowing ? 2u : 0) | (_deviceControl.SimSt.IsSimuInPlace ? 4u : 0);
            }
            UpdateStatus(state);
        }

        /// <summary>
        /// 按位解出状态字（位0已初始化、1已启动、2已到位、3碰板、4电容值过小、5跳变、6动态误差过大、7速度过大），
        /// 然后发出全部状态和随动启动状态的反馈。
        /// </summary>
        private void UpdateStatus(uint state)
        {
            // Setters run here first, so per-flag change events fire before this tick's snapshot
            // and feedback events. Bits above 7 are ignored. For example, state 0x0A sets
            // IsStarted and IsCollided and clears the rest.
            IsInitialized = (state & 0x01) != 0;
            IsStarted = (state & 0x02) != 0;
            IsReady = (state & 0x04) != 0;
            IsCollided = (state & 0x08) != 0;
            IsCpctValueSmall = (state & 0x10) != 0;
            IsJump = (state & 0x20) != 0;
            IsDynErrorBig = (state & 0x40) != 0;
            IsSpeedBig = (state & 0x80) != 0;

            // Copying the delegate to a local before the null check stops a handler removed on
            // another thread from causing a null call between check and invoke.
            var update = UpdateStatusChangedAction;
            if (update != null)
                update(this, new StatusEventArgs(IsInitialized, IsStarted, IsReady, IsCollided, IsCpctValueSmall, IsJump, IsDynErrorBig, IsSpeedBig));
            var feedback = FollowStateFeedback;
            if (feedback != null)
                feedback(this, new OneEventArgs<bool>(IsStarted));
        }
    }
}
