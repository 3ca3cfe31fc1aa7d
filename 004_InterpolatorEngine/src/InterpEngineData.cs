/*
 * Wraps a native ProcessData block that holds the interpolator's machine status and exposes its
 * fields as managed properties and per-axis setters. The constructor obtains the block through
 * NcInterpEngine, constructs it, keeps the pointer in m_pData and then attaches this object to it.
 * Every accessor after that reads or writes a field of the block directly, with no managed copy,
 * so a value set here is what any other holder of the same pointer reads. Only CurrentNumofAxes
 * lives in a managed field, and only CmdOption filters its input. Subclasses supply
 * named-parameter access and the two update steps.
 */
using System;

namespace InterpolatorEngine
{
	/// <summary>
	/// Interp engine data.
	/// </summary>
	public abstract partial class InterpEngineData:IDisposable
	{
		/// <summary>
		/// Backing store for CurrentNumofAxes; it stays in managed memory and is never written into
		/// the native block, and none of the indexed setters below read it.
		/// </summary>
		internal int currentNumofAxes;
		/// <summary>
		/// Pointer to the native status block, assigned once in the constructor. It is null when
		/// NcInterpEngine.New returned null, and every accessor below dereferences it without a
		/// check, so they all require it to be non-null.
		/// </summary>
		unsafe public ProcessData* m_pData;


		#region Abstract Members
		abstract public bool GetNamedParam(string nameParam, ref double value);
		abstract public bool SetNamedParam(string nameParam, double value);
		abstract public void UpdateSynInformation();
		abstract public bool Update();
		#endregion
		/// <summary>
		/// Order matters: the axis count is set first, then the block is allocated and constructed,
		/// the pointer is stored, and only then is this object attached, so AttachEngineData
		/// receives the same pointer m_pData now holds.
		/// </summary>
		unsafe public InterpEngineData()
		{
			// This goes through the virtual property, so a subclass override of the setter runs
			// here, before m_pData is assigned and before the subclass constructor body; such an
			// override must not touch m_pData.
			CurrentNumofAxes = 3;
			// Raw allocation for the block; a null result is tolerated below and leaves data null.
			ProcessData* block = (ProcessData*)NcInterpEngine.New(0x608);
			ProcessData* data = null;
			// Set only after construction returns normally, so the finally block can tell a
			// throwing ConstructProcessData from a successful one.
			bool constructed = false;
			try
			{
				if (block != null)
				{
					// ConstructProcessData builds the object inside the allocated block, and its
					// returned pointer is what gets stored; this step is skipped when the
					// allocation returned null.
					data = NcInterpEngine.ConstructProcessData(block);
				}
				constructed = true;
			}
			finally
			{
				// On an exception from ConstructProcessData the raw block goes back to
				// NcInterpEngine.Delete before the exception leaves the constructor; after success
				// the block is not freed here and m_pData keeps it.
				if (!constructed)
				{
					NcInterpEngine.Delete(block);
				}
			}
			m_pData = data;
			// Runs even when data is null, since nothing after the allocation check returns early.
			NcInterpEngine.AttachEngineData(data, this);
		}

		/// <summary>
		/// Returns the coordinate manager embedded in the status block at a fixed 8-byte offset, or
		/// a null pointer when m_pData is null; nothing new is allocated, so the result is only
		/// valid while the block itself is.
		/// </summary>
		unsafe internal NcInterpAxes3.CCoorManager* GetCoorManager()
		{
			ProcessData* tmpPtr = this.m_pData;
			IntPtr result;
			if (tmpPtr != null)
			{
				// Byte offset from the block start: with m_pData at address 0x1000 the result is
				// 0x1008.
				result = (IntPtr)tmpPtr + 8;
			}
			else
			{
				result = IntPtr.Zero;
			}
			return (NcInterpAxes3.CCoorManager *)result;
		}



		#region Member Function
		/// <summary>
		/// Gets or sets the current numof axes.
		/// </summary>
		/// <value>The current numof axes.</value>
		virtual public int CurrentNumofAxes//MachineStatus.CurrentNumofAxes
		{
			// Only the managed field is read and written here; unlike the properties below,
			// nothing reaches the native block.
			get
			{
				return currentNumofAxes;
			}
			set
			{
				currentNumofAxes = value;
			}
		}

		//MachineStatus.GetCurPos(int axis, double& position)
		virtual unsafe public double GetCurPos(int axis)//Distance, mm
		{
			// Reads the block's position array directly; axis is not range-checked, so it must be
			// a valid index into that buffer.
			return m_pData->m_nCurPos[axis];
		}


		//MachineStatus.SetCurPos(int axis, double val)
		virtual unsafe public void SetCurPos(int axis, double curPos)
		{
			// Writes the same array GetCurPos reads, so the next GetCurPos for that axis returns
			// this value unless the native side changes it in between.
			m_pData->m_nCurPos[axis] = curPos;
		}

		//MachineStatus.m_nToolIndex
		virtual unsafe public int ToolIndex//MachineStatus::GetToolIndex() (int&)
		{
			get
			{
				return m_pData->m_nToolIndex;
			}
			set
			{
				// Stored as given, with no check against the size passed to SetToolLibSize.
				m_pData->m_nToolIndex  = value;
			}
		}

		//MachineStatus.m_nWorkcoorNo
		virtual unsafe public int WorkcoorNo
		{
			get
			{
				return m_pData->m_nWorkcoorNo;
			}
			set
			{
				// Only stored; SetWorkCoorOffset takes its own workcoorNo argument and does not
				// read this value.
				m_pData->m_nWorkcoorNo = value;
			}
		}

		//MachineStatus.SetWorkCoorPubOffset(int axis, double workCoorPubOffset)
		virtual unsafe public void SetWorkCoorPubOffset(int axis, double workCoorPubOffset)
		{
			// Indexed by axis alone, unlike SetWorkCoorOffset which also takes a coordinate system
			// number.
			m_pData->m_nxPublicOffset[axis] = workCoorPubOffset;
		}

		//MachineStatus.SetWorkCoorOffset(int axis, int workcoorNo, double workCoorOffset)		
		virtual unsafe public void SetWorkCoorOffset(int axis, int workcoorNo, double workCoorOffset)
		{
			// The table is flat with a stride of 3 per coordinate system: workcoorNo 2, axis 1
			// writes element 2 * 3 + 1 = 7. The stride stays 3 whatever CurrentNumofAxes holds,
			// and neither index is range-checked.
			m_pData->m_nxWorkcoorOffset[workcoorNo * 3 + axis] = workCoorOffset;
		}

		//MachineStatus.SetToolOffset(int axis, double toolOffset)		
		virtual unsafe public void SetToolOffset(int axis, double toolOffset)
		{
			// Indexed by axis, not by tool; the tool-indexed tables are written by SetToolDiameter
			// and SetToolLength.
			m_pData->m_nxToolOffset[axis] = toolOffset;
		}

		//MachineStatus.m_nHardwareCycle
		virtual unsafe public double HardwareCycle
		{
			get
			{
				return m_pData->m_nHardwareCycle;
			}
			set
			{
				m_pData->m_nHardwareCycle = value;
			}
		}
		
		//MachineStatus.m_bIsDryRun
		virtual unsafe public bool IsDryRun
		{
			get
			{
				return m_pData->m_bIsDryRun;
			}
			set
			{
				m_pData->m_bIsDryRun = value;
			}
		}


		//MachineStatus.SetPerPulse(int axis, double perPulse)
		virtual unsafe public void SetPerPulse(int axis, double perPulse)
		{
			// As with the other per-axis setters, the axis index goes straight into the block's
			// buffer without a range check.
			m_pData->m_nxPerPulse[axis] = perPulse;
		}

		//MachineStatus.SetMaxSpeed(int axis, double maxSpeed)
		virtual unsafe public void SetMaxSpeed(int axis, double maxSpeed)
		{
			m_pData->m_nxMaxSpeed[axis] = maxSpeed;
		}


		//MachineStatus.m_nVelocityAssignment
		virtual unsafe public VelocityAssignmentStyle VelocityAssignment
		{
			get
			{
				// The stored int is cast back without validation, so a number in the block that
				// matches no member comes back as an undefined enum value.
				return (VelocityAssignmentStyle)m_pData->m_nVelocityAssignment;
			}
			set
			{
				m_pData->m_nVelocityAssignment = (int)value;
			}
		}

		//MachineStatus.m_bIgnoreProgSpindleRev
		virtual unsafe public bool IgnoreProgSpindleRev
		{
			get
			{
				return m_pData->m_bIgnoreProgSpindleRev;
			}
			set
			{
				m_pData->m_bIgnoreProgSpindleRev = value;
			}
		}

		//MachineStatus.m_bIJKIncreaseMode
		virtual unsafe public bool IJKIncreaseMode
		{
			get
			{
				return m_pData->m_bIJKIncreaseMode;
			}
			set
			{
				m_pData->m_bIJKIncreaseMode = value;
			}
		}

		//MachineStatus.m_bIsPromptingToolChanger
		virtual unsafe public bool IsPromptingToolChanger
		{
			get
			{
				return m_pData->m_bIsPromptingToolChanger;
			}
			set
			{
				m_pData->m_bIsPromptingToolChanger = value;
			}
		}
		
		//MachineStatus.m_bIsCCAvailability
		virtual unsafe public bool IsCCAvailability
		{
			get
			{
				return m_pData->m_bIsCCAvailability;
			}
			set
			{
				m_pData->m_bIsCCAvailability = value;
			}
		}

		//MachineStatus.SetToolDiameter(int toolNo, double toolDiameter)
		virtual unsafe public void SetToolDiameter(int toolNo, double toolDiameter)
		{
			// Indexed by tool number, not axis; toolNo is not checked against the count given to
			// SetToolLibSize.
			m_pData->m_nxToolDiameter[toolNo] = toolDiameter;
		}

		//MachineStatus.SetToolLength(int toolNo, double toolLength)
		virtual unsafe public void SetToolLength(int toolNo, double toolLength)
		{
			m_pData->m_nxToolLength[toolNo] = toolLength;
		}

		//MachineStatus.SetToolLibSize(int size)
		virtual unsafe public void SetToolLibSize(int size)
		{
			// Only the count field is written; the tool tables are neither resized nor cleared
			// here.
			m_pData->m_nToolLibSize = size;
		}

		//MachineStatus.m_nRadiusTolerance
		virtual unsafe public double RadiusTolerance//Distance, mm
		{
			get
			{
				return m_pData->m_nRadiusTolerance;
			}
			set
			{
				m_pData->m_nRadiusTolerance = value;
			}
		}

		//MachineStatus.SetRefPoint(int axis, double refPoint)
		virtual unsafe public void SetRefPoint(int axis, double refPoint)
		{
			m_pData->m_nxRefPoint[axis] = refPoint;
		}

		//MachineStatus.m_dExactStopTime
		virtual unsafe public double ExactStopTime//Time, millisecond
		{
			get
			{
				return m_pData->m_dExactStopTime;
			}
			set
			{
				m_pData->m_dExactStopTime = value;
			}
		}

		//MachineStatus.m_dSpeedG00
		virtual unsafe public double SpeedG00// Speed, mm/min
		{
			get
			{
				return m_pData->m_dSpeedG00;
			}
			set
			{
				m_pData->m_dSpeedG00 = value;
			}
		}

		//MachineStatus.m_dSpeedG00Rev
		virtual unsafe public double SpeedG00Rev// Speed, rpm
		{
			get
			{
				return m_pData->m_dSpeedG00Rev;
			}
			set
			{
				m_pData->m_dSpeedG00Rev = value;
			}
		}

		//MachineStatus.m_dSpeedGxx
		virtual unsafe public double SpeedGxx// Speed, mm/min
		{
			get
			{
				return m_pData->m_dSpeedGxx;
			}
			set
			{
				m_pData->m_dSpeedGxx = value;
			}
		}

		//MachineStatus.m_bUseIntroSpeed
		virtual unsafe public bool IsUseIntroSpeed
		{
			get
			{
				return m_pData->m_bUseIntroSpeed;
			}
			set
			{
				m_pData->m_bUseIntroSpeed = value;
			}
		}

		//MachineStatus.m_dSpeedEnterIntro
		virtual unsafe public double SpeedEnterIntro// Speed, mm/min
		{
			get
			{
				return m_pData->m_dSpeedEnterIntro;
			}
			set
			{
				m_pData->m_dSpeedEnterIntro = value;
			}
		}

		//MachineStatus.m_dSpeedExitIntro
		virtual unsafe public double SpeedExitIntro// Speed, mm/min
		{
			get
			{
				return m_pData->m_dSpeedExitIntro;
			}
			set
			{
				m_pData->m_dSpeedExitIntro = value;
			}
		}

		//MachineStatus.m_bEnableSlowlyStart
		virtual unsafe public bool EnableSlowlyStart
		{
			get
			{
				return m_pData->m_bEnableSlowlyStart;
			}
			set
			{
				m_pData->m_bEnableSlowlyStart = value;
			}
		}

		//MachineStatus.m_dSafeHeight
		virtual unsafe public double SafeHeight// Distance, mm
		{
			get
			{
				return m_pData->m_dSafeHeight;
			}
			set
			{
				m_pData->m_dSafeHeight = value;
			}
		}



		//MachineStatus.m_bIsAccuratelyResumption
		virtual unsafe public bool IsAccuratelyResumption
		{
			get
			{
				return m_pData->m_bIsAccuratelyResumption;
			}
			set
			{
				m_pData->m_bIsAccuratelyResumption = value;
			}
		}

		//MachineStatus.SetEnableWCSLimitCheck(int axis, bool enableWCSLimitCheck)
		virtual unsafe public void SetEnableWCSLimitCheck(int axis, bool enableWCSLimitCheck)
		{
			m_pData->m_bEnableWCSLimitCheck[axis] = enableWCSLimitCheck;
		}

		//MachineStatus.SetIsRefered(int axis, bool isRefered)
		virtual unsafe public void SetIsRefered(int axis, bool isRefered)
		{
			// Per-axis flag; the bool-only overload below writes a different, single field.
			m_pData->m_bIsRefered[axis] = isRefered;
		}

		//MachineStatus.SetIsRefered(bool isRefering)
		virtual unsafe public void SetIsRefered(bool isRefering)
		{
			// Although it shares the name of the per-axis overload, this sets the single
			// m_bIsRefering flag and leaves every per-axis m_bIsRefered entry untouched.
			m_pData->m_bIsRefering = isRefering;
		}

		//MachineStatus.SetWCSMin(int axis, double wcsMin)
		virtual unsafe public void SetWCSMin(int axis, double wcsMin)
		{
			// Limits are stored independently; nothing here checks that this minimum is below the
			// maximum set by SetWCSMax.
			m_pData->m_nxWCSMin[axis] = wcsMin;
		}

		//MachineStatus.SetWCSMax(int axis, double wcsMax)
		virtual unsafe public void SetWCSMax(int axis, double wcsMax)
		{
			m_pData->m_nxWCSMax[axis] = wcsMax;
		}
		
		//MachineStatus.GetWCSThetaAngle()
		virtual unsafe public double GetWCSThetaAngle()
		{
			return m_pData->m_nThetaAngle;
		}

		//MachineStatus.SetWCSThetaAngle(double nThetaAngle)
		virtual unsafe public void SetWCSThetaAngle(double nThetaAngle)
		{
			// Stored as given; no unit conversion or range normalisation is applied to the angle.
			m_pData->m_nThetaAngle = nThetaAngle;
		}

		//MachineStatus.SetEnableAngleToArc(bool bEnable_)
		virtual unsafe public void SetEnableAngleToArc(bool bEnable_)
		{
			m_pData->m_bEnableAngleToArc = bEnable_;
		}

		//MachineStatus.GetEnableAngleToArc()
		virtual unsafe public bool GetEnableAngleToArc()
		{
			return m_pData->m_bEnableAngleToArc;
		}

		//MachineStatus.m_nTrackTolerance
		virtual unsafe public double TrackTolerance // Distance, mm
		{
			get
			{
				return m_pData->m_dTrackTolerance;
			}
			set
			{
				m_pData->m_dTrackTolerance = value;
			}
		}

        //MachineStatus.m_nStartUpSpeed
        virtual unsafe public double StartUpSpeed// Speed, mm/min
        {
            get
            {
                return m_pData->m_nStartUpSpeed;
            }
            set
            {
                m_pData->m_nStartUpSpeed = value;
            }
        }

		//MachineStatus.m_dAccG00
		virtual unsafe public double AccG00// Acceleratation, mm/s^2
		{
			get
			{
				return m_pData->m_nAccG00;
			}
			set
			{
				m_pData->m_nAccG00 = value;
			}
		}

		//MachineStatus.m_nAccGxx
		virtual unsafe public double AccGxx // Acceleratation, mm/s^2
		{
			get
			{
				return m_pData->m_dAccGxx;
			}
			set
			{
				m_pData->m_dAccGxx = value;
			}
		}

		//MachineStatus.m_dAccAcc
		virtual unsafe public double AccAcc // Acceleratation, mm/s^2
		{
			get
			{
				return m_pData->m_nAccAcc;
			}
			set
			{
				m_pData->m_nAccAcc = value;
			}
		}

		//MachineStatus.m_dAccAccG00
		virtual unsafe public double AccAccG00// Acceleratation, mm/s^2
		{
			get
			{
				return m_pData->m_dAccACCG00;
			}
			set
			{
				m_pData->m_dAccACCG00 = value;
			}
		}

		//MachineStatus.m_bAdjustToIntegerFeedrate
		virtual unsafe public bool AdjustToIntegerFeedrate
		{
			get
			{
				return m_pData->m_bAdjustToIntegerFeedrate;
			}
			set
			{
				m_pData->m_bAdjustToIntegerFeedrate = value;
			}
		}

		//MachineStatus.m_dBrakingDistance
		virtual unsafe public double BrakingDistance // Distance, mm
		{
			get
			{
				return m_pData->m_dBrakingDistance;
			}
			set
			{
				m_pData->m_dBrakingDistance = value;
			}
		}

		//MachineStatus.m_dApproachSpeed
		virtual unsafe public double ApproachSpeed // Speed, mm/min
		{
			get
			{
				return m_pData->m_dApproachSpeed;
			}
			set
			{
				m_pData->m_dApproachSpeed = value;
			}
		}

		//MachineStatus.m_nZAxisDownOption
		virtual unsafe public ZDownOption ZAxisDownOption
		{
			get
			{
				// Same unchecked int-to-enum cast as VelocityAssignment and VelocityProfile.
				return (ZDownOption)m_pData->m_nZAxisDownOption;
			}
			set
			{
				m_pData->m_nZAxisDownOption = (int)value;
			}
		}

		//MachineStatus.m_nZDownSpeed
		virtual unsafe public double ZDownSpeed// Speed, mm/min
		{
			get
			{
				return m_pData->m_dZDownSpeed;
			}
			set
			{
				m_pData->m_dZDownSpeed = value;
			}
		}

		//MachineStatus.m_dZAcc
		virtual unsafe public double ZAcc
		{
			get
			{
				return m_pData->m_dZAcc;
			}
			set
			{
				m_pData->m_dZAcc = value;
			}
		}

		//MachineStatus.m_bOptimizeZUpSpeed
		virtual unsafe public bool OptimizeZUpSpeed
		{
			get
			{
				return m_pData->m_bOptimizeZUpSpeed;
			}
			set
			{
				m_pData->m_bOptimizeZUpSpeed = value;
			}
		}

		//MachineStatus.m_bSingleBlock
		virtual unsafe public bool SingleBlock
		{
			get
			{
				return m_pData->m_bSingleBlock;
			}
			set
			{
				m_pData->m_bSingleBlock = value;
			}
		}


		//MachineStatus.m_bEnableSelfAdaptSpeed
		virtual unsafe public bool EnableSelfAdaptSpeed
		{
			get
			{
				return m_pData->m_bEnableSelfAdaptSpeed;
			}
			set
			{
				m_pData->m_bEnableSelfAdaptSpeed = value;
			}
		}

		//MachineStatus.m_dMaxConnectAngle
		virtual unsafe public double MaxConnectAngle // Angle
		{
			get
			{
				return m_pData->m_dMaxConnectAngle;
			}
			set
			{
				m_pData->m_dMaxConnectAngle = value;
			}
		}

		//MachineStatus.m_angleAcc
		virtual unsafe public double AngleAcc // Acceleratation, mm/s^2
		{
			get
			{
				return m_pData->m_angleAcc;
			}
			set
			{
				m_pData->m_angleAcc = value;
			}
		}

		//MachineStatus.m_bEnableMachineCalmly
		virtual unsafe public bool EnableMachineCalmly
		{
			get
			{
				return m_pData->m_bEnableMachineCalmly;
			}
			set
			{
				m_pData->m_bEnableMachineCalmly = value;
			}
		}

		//MachineStatus.m_bEnableCircleLimit
		virtual unsafe public bool EnableCircleLimit
		{
			get
			{
				return m_pData->m_bEnableCircleLimit;
			}
			set
			{
				m_pData->m_bEnableCircleLimit = value;
			}
		}
		
		//MachineStatus.m_dRefMaxSpeed
		virtual unsafe public double RefMaxSpeed // Speed, mm/min
		{
			get
			{
				return m_pData->m_dRefMaxSpeed;
			}
			set
			{
				m_pData->m_dRefMaxSpeed = value;
			}
		}

		//MachineStatus.m_dRefMinSpeed
		virtual unsafe public double RefMinSpeed // Speed, mm/min
		{
			get
			{
				return m_pData->m_dRefMinSpeed;
			}
			set
			{
				m_pData->m_dRefMinSpeed = value;
			}
		}

		//MachineStatus.m_dLookAheadDistance
		virtual unsafe public double LookAheadDistance // Distance, mm
		{
			get
			{
				return m_pData->m_dLookAheadDistance;
			}
			set
			{
				m_pData->m_dLookAheadDistance = value;
			}
		}

		//MachineStatus.m_nPrePeekNum
		virtual unsafe public int PrePeekNum
		{
			get
			{
				// Stored without any bound, so zero or negative values reach the native block
				// unchanged.
				return m_pData->m_nPrePeekNum;
			}
			set
			{
				m_pData->m_nPrePeekNum = value;
			}
		}

		//MachineStatus.m_dRefMinSpeedOfSpeedTable
		virtual unsafe public double MinSpeedOfSpeedTable // Speed, mm/min
		{
			get
			{
				return m_pData->m_dRefMinSpeedOfSpeedTable;
			}
			set
			{
				m_pData->m_dRefMinSpeedOfSpeedTable = value;
			}
		}

		//MachineStatus.m_nVelocityProfile
		virtual unsafe public VelocityProfileStyle VelocityProfile
		{
			get
			{
				return (VelocityProfileStyle)m_pData->m_nVelocityProfile;
			}
			set
			{
				m_pData->m_nVelocityProfile = (int)value;
			}
		}

		//MachineStatus.m_dTrackSlideTime
		virtual unsafe public double TrackSlideTime // Time, millisecond
		{
			get
			{
				return m_pData->m_dTrackSlideTime;
			}
			set
			{
				m_pData->m_dTrackSlideTime = value;
			}
		}

		//MachineStatus.m_dSpeedSlideTime
		virtual unsafe public double SpeedSlideTime // Time, millisecond
		{
			get
			{
				return m_pData->m_dSpeedSlideTime;
			}
			set
			{
				m_pData->m_dSpeedSlideTime = value;
			}
		}

		//MachineStatus.m_dSpeedSlideTimeIntervalRate
		virtual unsafe public double SpeedSlideTimeIntervalRate // Percent
		{
			get
			{
				return m_pData->m_dSpeedSlideTimeIntervalRate;
			}
			set
			{
				m_pData->m_dSpeedSlideTimeIntervalRate = value;
			}
		}

		//MachineStatus.m_bEnableQEC
		virtual unsafe public bool EnableQEC
		{
			get
			{
				return m_pData->m_bEnableQEC;
			}
			set
			{
				m_pData->m_bEnableQEC = value;
			}
		}

		// MachineStatus::SetCmdOption(int nOption)
		virtual unsafe public int CmdOption
		{
			get
			{
				return m_pData->m_cmdOption;
			}
			set
			{
				// Any value other than 0, 1 or 2 is dropped silently: setting 3 leaves the
				// previous option in place and throws nothing.
				if (value == 0 || value == 1 || value == 2)
				{
					m_pData->m_cmdOption = value;
				}
			}
		}

		//MachineStatus.m_nHardwareMaxPpc
		virtual unsafe public int HardwareMaxPpc
		{
			get
			{
				return m_pData->m_nHardwareMaxPpc;
			}
			set
			{
				m_pData->m_nHardwareMaxPpc = value;
			}
		}


		//MachineStatus.m_bIsRevolving
		virtual unsafe public bool Revolving// is revolving
		{
			get
			{
				return m_pData->m_bIsRevolving;
			}
			set
			{
				m_pData->m_bIsRevolving = value;
			}
		}

		//MachineStatus.m_nRevAxisProgUnit
		virtual unsafe public int RevAxisProgUnit
		{
			get
			{
				return m_pData->m_nRevAxisProgUnit;
			}
			set
			{
				// Held as a plain int rather than an enum, so any integer is accepted and stored.
				m_pData->m_nRevAxisProgUnit = value;
			}
		}

		//MachineStatus.m_nRevDiameter
		virtual unsafe public double RevDiameter // Distance, mm
		{
			get
			{
				return m_pData->m_nRevDiameter;
			}
			set
			{
				m_pData->m_nRevDiameter = value;
			}
		}

		//MachineStatus.m_nRevAxisRevMax
		virtual unsafe public double RevaxisRevMax//rotating axis revolve per minute
		{
			get
			{
				return m_pData->m_nRevaxisRevMax;
			}
			set
			{
				m_pData->m_nRevaxisRevMax = value;
			}
		}

		//MachineStatus.m_dRotatingAxisAccMax
		virtual unsafe public double RevAccMax  // Speed, rpm/s
		{
			get
			{
				return m_pData->m_dRevaxisAccMax;
			}
			set
			{
				m_pData->m_dRevaxisAccMax = value;
			}
		}

		//MachineStatus.m_dBezierError
		virtual unsafe public double BezierError // Distance, mm
		{
			get
			{
				return m_pData->m_nBezierError;
			}
			set
			{
				m_pData->m_nBezierError = value;
			}
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Runs Dispose(true) and then asks the GC not to run this object's finalizer afterwards.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
}
