/*
 * Exposes a follow-ready flag taken from the `/Kernel0/FollowState` analog port, which is looked
 * up once and then cached.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem;

namespace ZFollowSystem.Actions.RealTimeActions
{
    public class FollowState:SubComponent
    {
        private AnalogPort _followReadySignal;
        private AnalogPort FollowReadySignal
        {
            get
            {
                if (_followReadySignal == null)
                {
                    // Only the first read looks the port up; later reads reuse the cached object.
                    _followReadySignal = MCRuntime.Instance.GetComponent<AnalogPort>("/Kernel0/FollowState");
                }
                return _followReadySignal;
            }
        }

        public bool FollowReadyWithoutFiltration
        {
            get
            {
                // True when the bit with value 4 is set. For example, a port value of 5 (binary
                // 101) gives true and 3 gives false. The raw value is used without filtering.
                bool r = !((4u & FollowReadySignal.Value) == 0);
                return  r;
            }
        }
    }
}
