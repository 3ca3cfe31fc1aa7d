/*
 * Thins a point list by hopping from each point to the following point closest to it in
 * capacitance, within a short look-ahead and below a maximum capacitance gap. When the input has
 * more than SearchLength points, the first point is kept, each hop target is appended, and
 * scanning goes on after it. The class is a shared singleton whose output list is cleared and
 * refilled on each Process call, so a returned list changes on the next call.
 */
using System;
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    /// <summary>
    /// 窗口处理与采样点数无关，与角度差有关
    /// </summary>
    public class LeastDistanceProcess
    {
        private readonly List<CstmPoint> _outputList;
        private int _searchCount;

        private LeastDistanceProcess()
        {
            _outputList = new List<CstmPoint>();

            SearchLength = 10;
            MaxDistance = 30;
        }

        public int SearchLength { get; set; }
        public double MaxDistance { get; set; }

        private static readonly LeastDistanceProcess SingletonInstance = new LeastDistanceProcess();

        public static LeastDistanceProcess Instance
        {
            get { return SingletonInstance; }
        }

        public List<CstmPoint> Process(List<CstmPoint> inputList)
        {
            _outputList.Clear();
            _searchCount = SearchLength;
            // Inputs with SearchLength points or fewer return an empty list.
            for (int i = 0; i < inputList.Count - 1 && inputList.Count > SearchLength; i++ )
            {
                // Near the end the look-ahead shrinks to the points left: with 15 points,
                // SearchLength 10 and i at 6 it becomes 9, so the scan covers indexes 7 to 14.
                if (inputList.Count - i <= SearchLength && _searchCount > 0)
                {
                    _searchCount = inputList.Count - i;
                }
                if (i  == 0)
                {
                    _outputList.Add(inputList[i]);
                }
                AddDataByLeastDist(ref i, inputList);
            }

            return _outputList;
        }

        private void AddDataByLeastDist(ref int curIndex, List<CstmPoint> inputList)
        {
            CstmPoint basePoint = inputList[curIndex];

            int nearestIndex = curIndex;
            // Only a gap strictly smaller than MaxDistance can win; if none does, nothing is added
            // and the loop moves to the next index.
            double minValue = MaxDistance;
            for (int i = curIndex + 1; i < curIndex + _searchCount; i++)
            {
                double curValue = Math.Abs(basePoint.CptValue - inputList[i].CptValue);
                if (minValue > curValue)
                {
                    minValue = curValue;
                    nearestIndex = i;
                }
            }

            if (nearestIndex != curIndex)
            {
                curIndex = nearestIndex;
                _outputList.Add(inputList[curIndex]);
            }
        }
    }
}
