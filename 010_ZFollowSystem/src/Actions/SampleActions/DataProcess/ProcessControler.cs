/*
 * Runs sampled points through a fixed chain from one shared instance: smoothing, a dist-monotonic
 * step, dist interpolation, and reduction to an equal interval. Each intermediate list is saved to
 * a numbered file. The step objects are public readonly fields, so callers can adjust them between
 * runs. CoorToDist hands its work to another shared processor.
 */
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    /// <summary>
    /// 这个类是控制采样的所有操作,属于从头到尾都参与的对象
    /// </summary>
    public class ProcessControler
    {
        #region Singleton
        /// <summary>
        /// Created once when the type is first used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly ProcessControler SingletonInstance = new ProcessControler();
        public static ProcessControler Instance
        {
            get { return SingletonInstance; }
        }
        #endregion Singleton


        public readonly SmoothnessProcess SmthPrc = new SmoothnessProcess();
        public readonly DistMonotonicProcess DistMntncPrc = new DistMonotonicProcess();
        public readonly DistValueInterpolationProcess DistVInterpProc = new DistValueInterpolationProcess();
        public readonly SimplifyDataBaseDistProcess SmpDtBsProc = new SimplifyDataBaseDistProcess();
        public readonly AdvancedMedianProcess AdvncMedianProc = new AdvancedMedianProcess();


        private ProcessControler()
        {
            Precision = 0;
        }

        public double Precision { get; set; }

        /// <summary>
        /// The neighbourhood radius is reset to 100 on every call. Smooth's return is not captured,
        /// so the same originalList is saved and passed on after it. Each later step takes the
        /// previous step's output, so the steps cannot be reordered.
        /// </summary>
        public List<CstmPoint> Process(List<CstmPoint> originalList)
        {

            //smooth..
            SmthPrc.NeighbourhoodRadius = 100;
            SmthPrc.Smooth(originalList);
            FileReader.Instance.Save("1AfterSmooth.nc", originalList);
            // 保证传进来的数据单调,如果不单调则直接报错       
            var monotonicList = DistMntncPrc.Process(originalList);
            FileReader.Instance.Save("2afterMonotonicList.nc", monotonicList);

            // 对数据的Dist进行插值
            var interpolateList = DistVInterpProc.Process(monotonicList);
            FileReader.Instance.Save("3afterInterpolateList.nc", interpolateList);

            //进行单位矩阵储存
            var resultList = SmpDtBsProc.SimplifyToSameInterval(interpolateList);
            FileReader.Instance.Save("4afterSimpliyToSameIntervalList.nc", resultList);

            return resultList;

        }

        /// <summary>
        /// Passes both arguments unchanged to the shared CoorToDistProcess instance and returns
        /// nothing.
        /// </summary>
        public void CoorToDist(List<DistAndCptValue> sampleOriginalData, int collideValue)
        {
            CoorToDistProcess.Instance.CoorToDist(sampleOriginalData, collideValue);
        }
    }
}
