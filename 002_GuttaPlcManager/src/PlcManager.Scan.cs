using System;

namespace GuttaPlcManager
{
    public partial class PlcManager
    {
        /// <summary>
        /// Runs on the kernel timer thread once the application has loaded: every scan component
        /// fills the I/O block, the PLC program is scanned once, and the components read the
        /// results back.
        /// </summary>
        private void OnMultimediaTimerElapsed (object sender, EventArgs e)
        {
            if (!startScanning) {
                return;
            }

            foreach (var component in InternalComponents) {
                if (component is IPlcScan) {
                    ((IPlcScan)component).ScanBefore ();
                }
            }
            gutta.Scan ();
            foreach (var component in InternalComponents) {
                if (component is IPlcScan) {
                    ((IPlcScan)component).ScanAfter ();
                }
            }
        }
    }
}
