/*
 * Forwards simulated Z heights to the axes given to Configure, which must be called before MoveTo.
 */
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect.DeviceSimu;

namespace ZFollowSystem.DeviceConnect.DeviceSimu
{
    public class SimuFollow
    {
        private ZfsAxes _axes;

        public void MoveTo(double height)
        {
            _axes.SetZCoorWhenSimuDriver(height);
        }

        public void Configure(ZfsAxes axes)
        {
            _axes = axes;
        }
    }
}
