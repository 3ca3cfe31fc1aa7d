/*
 * Rates two quality figures and defines the point types used by the sample data processing. The
 * static converter keeps a Stabilization text and a Smoothness text. InitializeParameter exposes
 * both as parameter nodes, and ConvertStab or ConvertSmooth replaces each with a resource label
 * chosen by threshold. CstmPoint pairs an int distance with an int compensation value, adds a
 * deleted flag and formats them as tab-separated text. DistAndCptValue holds the same pair as
 * doubles.
 */
using Bravevia.Utility;
using ZFollowSystem.Properties;

namespace ZFollowSystem.Actions.SampleActions
{
    public static class StabilizationAndSmoothnessConverter
    {
        /// <summary>
        /// Shared by every caller of the static class. The parameter nodes read and write these
        /// through closures, so a later Convert call shows up on the next node read.
        /// </summary>
        private static string Stabilization { get; set; }

        private static string Smoothness { get; set; }

        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        /// <param name="nnt">The nnt.</param>
        /// <param name="state">The state.</param>
        public static void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Both texts start as the unknown label until a Convert method runs.
            string unknown = Resources.Parameter_Unknown;
            Smoothness = unknown;
            Stabilization = unknown;

            nnt.CreateRefParamterNode("Stabilization",
                                                           () => Stabilization,
                                                          d => Stabilization = d,
                                                          () => new ParameterProperty());

            nnt.CreateRefParamterNode("Smoothness",
                                              () => Smoothness,
                                            d => Smoothness = d,
                                            () => new ParameterProperty());
        }

        public static void ConvertStab(double stabilizationValue)
        {
            // A negative value means no measurement. Below 0.01 rates excellent, and 0.05 and 0.1
            // bound good and not bad: 0.03 rates good, and exactly 0.1 rates bad.
            if (stabilizationValue < 0)
                Stabilization = Resources.Parameter_Unknown;
            else if (stabilizationValue < 0.01)
                Stabilization = Resources.Parameter_Excellent;
            else if (stabilizationValue < 0.05)
                Stabilization = Resources.Parameter_Good;
            else if (stabilizationValue < 0.1)
                Stabilization = Resources.Parameter_NotBad;
            else
                Stabilization = Resources.Parameter_Bad;
        }

        public static void ConvertSmooth(double smoothnessValue)
        {
            // Same ladder with thresholds 50000, 100000 and 150000, so 120000 rates not bad.
            if (smoothnessValue < 0)
                Smoothness = Resources.Parameter_Unknown;
            else if (smoothnessValue < 50000)
                Smoothness = Resources.Parameter_Excellent;
            else if (smoothnessValue < 100000)
                Smoothness = Resources.Parameter_Good;
            else if (smoothnessValue < 150000)
                Smoothness = Resources.Parameter_NotBad;
            else
                Smoothness = Resources.Parameter_Bad;
        }
    }

    public class DistAndCptValue
    {
        public double Distance;
        public double CptValue;

        public DistAndCptValue(double dist, double cptValue)
        {
            Distance = dist;
            CptValue = cptValue;
        }

        public override string ToString()
        {
            // Compensation comes first, then distance, tab-separated, in the same order CstmPoint
            // uses.
            return CptValue.ToString() + "\t" + Distance.ToString();
        }
    }

    /// <summary>
    /// 自定义距离和补偿值
    /// </summary>
    public class CstmPoint
    {
        #region AutoImplement

        public int DistValue { get; set; }

        public int CptValue { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CstmPoint"/> class.
        /// </summary>
        /// <param name="dist">距离</param>
        /// <param name="cptValue">补偿值</param>
        public CstmPoint(int dist,int cptValue)
        {
			DistValue = dist;
			CptValue = cptValue;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CstmPoint"/> class.
        /// </summary>
        /// <param name="point">The point.</param>
        public CstmPoint(CstmPoint point)
        {
			// Copies both values but not IsDeleted, which stays false on the new point.
			DistValue = point.DistValue;
			CptValue = point.CptValue;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CstmPoint"/> class.
        /// </summary>
        public CstmPoint()
        {
			
		}

        #endregion

        /// <summary>
        /// 是否删除该点
        /// </summary>
        public bool IsDeleted {get;set;}
		
        #region ToXXXXMethod
        
        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
			string s = CptValue.ToString() + '\t' + DistValue.ToString();

            // Deleted points keep their values but get a fixed prefix, so they stand out in a
            // listing.
            if (IsDeleted)
            {
				s = "      Deleted:" + s;
			}
            return s;
		}

        /// <summary>
        /// Converts to distandcptstring.
        /// </summary>
        /// <returns></returns>
        public string ToDistAndCptString()
        {
			string str = CptValue.ToString() + '\t' + DistValue.ToString();
			return str;
		}

        /// <summary>
        /// Converts to valueandinterval.
        /// </summary>
        /// <param name="prePoint">The pre point.</param>
        /// <returns></returns>
        public string ToValueAndInterval(CstmPoint prePoint)
        {
            // Differences are taken against prePoint. This point at (dist 120, cpt 40) after (100,
            // 30) gives 40, 120, 10, 20: value, distance, value step, distance step.
            var distInterval = DistValue - prePoint.DistValue;
            var cptValueInterval = CptValue - prePoint.CptValue;

            string s = CptValue.ToString() + '\t' + DistValue.ToString()
                         + '\t' + cptValueInterval + '\t' + distInterval;
            return s;
        }

        #endregion
    }
}
