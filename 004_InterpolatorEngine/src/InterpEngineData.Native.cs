using System;

namespace InterpolatorEngine
{
	/// <summary>
	/// Release of the native block and the values the engine data keeps besides the MachineStatus
	/// accessors. The core calls the engine data back through NcInterpAxes3.IEngineData (Update,
	/// UpdateSynInformation, GetNamedParam, SetNamedParam).
	/// </summary>
	public abstract partial class InterpEngineData : NcInterpAxes3.IEngineData
	{
		~InterpEngineData()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Destructs and frees the ProcessData block; a second call does nothing.
		/// </summary>
		unsafe protected virtual void Dispose(bool disposing)
		{
			if (m_pData != null)
			{
				NcInterpEngine.DestructProcessData(m_pData);
				NcInterpEngine.Delete(m_pData);
				m_pData = null;
			}
		}

		//MachineStatus.m_nxWCSOffset[axis]
		virtual unsafe public double GetWCSOffset(int axis)// Distance, mm
		{
			return m_pData->m_nxWCSOffset[axis];
		}

		virtual unsafe public void SetWCSOffset(int axis, double offset)
		{
			m_pData->m_nxWCSOffset[axis] = offset;
		}

		//MachineStatus.SetAngleToArcDiameter(int axis, double diameter)
		virtual unsafe public void SetAngleToArcDiameter(int axis, double diameter)
		{
			m_pData->m_nxAngleToArcDiameter[axis] = diameter;
		}
	}
}
