/*
 * In simulated driver mode, replaces the capacitance value with one SimuDataManager derives from
 * the current Z. Otherwise the value is left unchanged. Configure must supply the axes first.
 */
using System.Windows.Threading;
using ZFollowSystem.Axes;

namespace ZFollowSystem.DeviceConnect.DeviceSimu
{
    public class SimuCapacitance
    {
        ZfsAxes _axes;
        public void GenerateSimuCptValue(ref int cpctValue)
        {
            if (!AppMode.IsSimulatedDriver)
                return;

            double followHeight = _axes.CurrentZ;
            SimuDataManager.GetSimuCptValue(followHeight, ref cpctValue);
        }

        public void Configure(ZfsAxes axes)
        {
            _axes = axes;
        }
    }
}
