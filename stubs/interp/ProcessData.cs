// Stand-in for the native interpreter core's machine-state block (ProcessData, "MachineStatus", 0x608
// bytes), its coordinate manager (NcInterpAxes3::CCoorManager, 8 bytes into the block) and the
// allocation helpers of NcInterpEngine that 004's InterpEngineData calls. The original was the maker's
// mixed-mode C++ (NcInterpAxes3); this is plain C# doing the same work: a block of unmanaged memory that
// 004 reads and writes through a pointer and that the interpreter (Interpreter.cs) plans with.
// It is a three-axis core, as its name says: every per-axis array holds three axes (X, Y, Z).
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Machine state the kernel fills (through 007's EngineData) and the interpreter reads. Units: lengths in
/// mm, speeds in mm/s, accelerations in mm/s^2, the hardware cycle in seconds. Work coordinate offsets are
/// laid out [workcoor * 3 + axis] for G54..G59.
/// </summary>
public unsafe struct ProcessData
{
    public const int Axes = 3;
    public const int Workcoors = 6;
    public const int Tools = 32;

    /// <summary>The attached InterpEngineData (a GCHandle), which the engine calls back.</summary>
    public IntPtr m_hEngineData;
    public NcInterpAxes3.CCoorManager m_coorManager;

    public fixed double m_nCurPos[Axes];
    public fixed double m_nxPublicOffset[Axes];
    public fixed double m_nxToolOffset[Axes];
    public fixed double m_nxPerPulse[Axes];
    public fixed double m_nxMaxSpeed[Axes];
    public fixed double m_nxRefPoint[Axes];
    public fixed double m_nxWCSMin[Axes];
    public fixed double m_nxWCSMax[Axes];
    public fixed double m_nxWCSOffset[Axes];
    public fixed double m_nxAngleToArcDiameter[Axes];
    public fixed double m_nxWorkcoorOffset[Workcoors * Axes];
    public fixed double m_nxToolDiameter[Tools];
    public fixed double m_nxToolLength[Tools];

    public double m_nHardwareCycle;
    public double m_nRadiusTolerance;
    public double m_dExactStopTime;
    public double m_dSpeedG00;
    public double m_dSpeedG00Rev;
    public double m_dSpeedGxx;
    public double m_dSpeedEnterIntro;
    public double m_dSpeedExitIntro;
    public double m_dSafeHeight;
    public double m_nThetaAngle;
    public double m_dTrackTolerance;
    public double m_nStartUpSpeed;
    public double m_nAccG00;
    public double m_dAccGxx;
    public double m_nAccAcc;
    public double m_dAccACCG00;
    public double m_dBrakingDistance;
    public double m_dApproachSpeed;
    public double m_dZDownSpeed;
    public double m_dZAcc;
    public double m_dMaxConnectAngle;
    public double m_angleAcc;
    public double m_dRefMaxSpeed;
    public double m_dRefMinSpeed;
    public double m_dLookAheadDistance;
    public double m_dRefMinSpeedOfSpeedTable;
    public double m_dTrackSlideTime;
    public double m_dSpeedSlideTime;
    public double m_dSpeedSlideTimeIntervalRate;
    public double m_nRevDiameter;
    public double m_nRevaxisRevMax;
    public double m_dRevaxisAccMax;
    public double m_nBezierError;

    public int m_nToolIndex;
    public int m_nWorkcoorNo;
    public int m_nToolLibSize;
    public int m_nVelocityAssignment;
    public int m_nZAxisDownOption;
    public int m_nPrePeekNum;
    public int m_nVelocityProfile;
    public int m_cmdOption;
    public int m_nHardwareMaxPpc;
    public int m_nRevAxisProgUnit;

    public fixed bool m_bEnableWCSLimitCheck[Axes];
    public fixed bool m_bIsRefered[Axes];
    public bool m_bIsDryRun;
    public bool m_bIgnoreProgSpindleRev;
    public bool m_bIJKIncreaseMode;
    public bool m_bIsPromptingToolChanger;
    public bool m_bIsCCAvailability;
    public bool m_bUseIntroSpeed;
    public bool m_bEnableSlowlyStart;
    public bool m_bIsAccuratelyResumption;
    public bool m_bIsRefering;
    public bool m_bEnableAngleToArc;
    public bool m_bAdjustToIntegerFeedrate;
    public bool m_bOptimizeZUpSpeed;
    public bool m_bSingleBlock;
    public bool m_bEnableSelfAdaptSpeed;
    public bool m_bEnableMachineCalmly;
    public bool m_bEnableCircleLimit;
    public bool m_bEnableQEC;
    public bool m_bIsRevolving;
}

/// <summary>
/// The allocation helpers of the native core: the block, its construction with defaults, and the
/// attachment of the managed engine data the interpreter calls back.
/// </summary>
public static unsafe class NcInterpEngine
{
    /// <summary>A zeroed block of unmanaged memory.</summary>
    public static void* New(int size)
    {
        IntPtr block = Marshal.AllocHGlobal(size);
        byte* p = (byte*)block;
        for (int i = 0; i < size; i++) p[i] = 0;
        return (void*)block;
    }

    public static void Delete(void* block)
    {
        if (block != null) Marshal.FreeHGlobal((IntPtr)block);
    }

    /// <summary>Fills a block with the defaults of a machine nobody has configured yet.</summary>
    public static ProcessData* ConstructProcessData(ProcessData* data)
    {
        if (sizeof(ProcessData) > 0x608) throw new InvalidOperationException("ProcessData does not fit its 0x608-byte block");
        data->m_nHardwareCycle = 0.001;
        data->m_dSpeedG00 = 50;
        data->m_dSpeedGxx = 20;
        data->m_nAccG00 = 1000;
        data->m_dAccGxx = 1000;
        data->m_nAccAcc = 10000;
        data->m_dAccACCG00 = 10000;
        data->m_dSpeedEnterIntro = 20;
        data->m_dSpeedExitIntro = 20;
        data->m_dSpeedG00Rev = 50;
        data->m_dRefMaxSpeed = 50;
        data->m_dRefMinSpeed = 1;
        data->m_dRefMinSpeedOfSpeedTable = 1;
        data->m_dApproachSpeed = 10;
        data->m_dZDownSpeed = 10;
        data->m_dZAcc = 1000;
        data->m_angleAcc = 1000;
        data->m_nPrePeekNum = 100;
        data->m_dSpeedSlideTimeIntervalRate = 1;
        data->m_nToolLibSize = ProcessData.Tools;
        for (int i = 0; i < ProcessData.Axes; i++)
        {
            data->m_nxPerPulse[i] = 0.001;
            data->m_nxMaxSpeed[i] = 150;
        }
        return data;
    }

    /// <summary>
    /// Registers the managed owner of a block (004's InterpEngineData). The block does not keep its owner
    /// alive: the owner frees the block when it is disposed or collected.
    /// </summary>
    public static void AttachEngineData(ProcessData* data, NcInterpAxes3.IEngineData engineData)
    {
        if (data == null) return;
        DestructProcessData(data);
        data->m_hEngineData = GCHandle.ToIntPtr(GCHandle.Alloc(engineData, GCHandleType.Weak));
    }

    /// <summary>Releases what a block holds (its owner), before Delete frees it.</summary>
    public static void DestructProcessData(ProcessData* data)
    {
        if (data == null || data->m_hEngineData == IntPtr.Zero) return;
        GCHandle.FromIntPtr(data->m_hEngineData).Free();
        data->m_hEngineData = IntPtr.Zero;
    }

    internal static NcInterpAxes3.IEngineData GetEngineData(ProcessData* data)
    {
        if (data == null || data->m_hEngineData == IntPtr.Zero) return null;
        return GCHandle.FromIntPtr(data->m_hEngineData).Target as NcInterpAxes3.IEngineData;
    }
}

namespace NcInterpAxes3
{
    /// <summary>
    /// What the core calls back on the managed engine data (004's InterpEngineData implements it): the
    /// native core held the managed object itself; a C# core cannot see 004's type, so it calls it
    /// through this interface.
    /// </summary>
    public interface IEngineData
    {
        /// <summary>Copies the kernel's state (speeds, cycle, positions, tools, work coordinates) into the block.</summary>
        bool Update();
        void UpdateSynInformation();
        bool GetNamedParam(string nameParam, ref double value);
        bool SetNamedParam(string nameParam, double value);
    }

    /// <summary>
    /// The coordinate manager inside ProcessData. The work coordinates it kept are the block's own
    /// offsets here; nothing reads the manager itself.
    /// </summary>
    public struct CCoorManager
    {
        private long m_nReserved;
    }
}
