/*
 * Contract for components that read and write the shared PLC I/O block.
 */
using System;
using Bravevia.MotionControl.Core;

namespace GuttaPlcManager
{
    public interface IPlcScan
    {
        IntPtr IoBlock { get; set; }

        void ScanBefore ();

        void ScanAfter ();
    }
}
