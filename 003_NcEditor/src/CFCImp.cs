/*
 * Declares the contracts that link components: focus-axis control, a stop request, the Z-axis
 * moves used by the Z motion components, and a postprocessing queue that takes and hands out raw
 * command headers.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;
using Bravevia.Utility;

using System.Runtime.ExceptionServices;

public interface IFocusControl
{
   
    double GetActualFocusPosition();
    double GetTargetFocusPosition();
    void SetTargetFocusPosition(double nPosition_);
    void MoveToTargetPositionIdele();
    void MoveToTargetPositionRunning();
    /// <summary>
    /// U1 marshals the bool as a single byte for unmanaged callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsFocusReady();
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsPositioning();
}
public interface IBeginStop
{
    void BeginStop();
}
public interface IZMotion
{
    void MoveToFixPosW(Double nWorkcoor_, Double nVelocity_);
    void MoveToFixPosM(Double nMachcoor_, Double nVelocity_);
    void MoveGivenDis(double nDistance_, double nVelocity_);
    void ZUpSafeHeight(double nDistance_, double nVelocity_);
    void DoConPerAction(double nHeight_, int nTime_); 
    void DoSegPerAction(double nHeight_, int nTime_, int nSegments_);
}
namespace NcEditor
{
    /// <summary>
    /// Put and Get exchange command headers through unmanaged pointers, so implementers must be
    /// declared unsafe.
    /// </summary>
    public unsafe interface IPostprocessing
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool Put(void* pCommandHeader_);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Get(void* pCommandHeader_);
        void Clear();
    }

}
