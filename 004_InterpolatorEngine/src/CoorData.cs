/*
 * Plain field holder with no methods: current position, tool index, work coordinate number and
 * three offset arrays.
 */
namespace InterpolatorEngine
{
	/// <summary>
	/// Coordinate data
	/// </summary>
	public class CoorData
	{
		public double[] m_nxCurPos;
		public int m_nToolIndex;
		public int m_nWorkcoorNo;
		public double[] m_nxPublicOffset;
		public double[,] m_nxWorkcoorOffset;
		public double[] m_nxToolOffset;
	}
}
