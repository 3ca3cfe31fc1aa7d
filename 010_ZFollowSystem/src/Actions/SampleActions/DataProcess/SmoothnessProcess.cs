/*
 * Smooths and thins lists of sampled distance and capacitance points. SmoothnessProcess replaces
 * each point's two values with running medians, using a full window inside the list and narrower
 * windows towards both ends. SimplifyDataProcess keeps every 2^n-th point, raising n until at most
 * 64 points remain. SimplifyDataBaseDistProcess keeps the near range in full and thins points
 * beyond a distance of 500 by a step that grows with the number of such points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    // 采样数据平滑滤波处理
    public class SmoothnessProcess
    {
        private int _neighbourhoodRadius = 5;
        private readonly List<int> _sortList = new List<int>();

        public int NeighbourhoodRadius
        {
            get { return _neighbourhoodRadius; }
            set { _neighbourhoodRadius = value; }
        }

        public void Smooth(List<CstmPoint> inputList)
        {
            // Medians are taken from these copies of the original values, so points already
            // smoothed earlier in the loop do not feed later windows.
            var distInput = inputList.Select(data => data.DistValue).ToList();
            var cPtInput = inputList.Select(data => data.CptValue).ToList();

            int neibDis = NeighbourhoodRadius;
            // Interior points get a window of 2r+1 samples; with radius 5 and 20 points, indexes 5
            // to 14 are filtered over indexes i-5 to i+5.
            for (int i = neibDis; i < cPtInput.Count - neibDis; ++i)
            {
                inputList[i].DistValue = GetMiddleValue(distInput, i, neibDis);
                inputList[i].CptValue = GetMiddleValue(cPtInput, i, neibDis);
            }

            int begIndex;
            var neibIndexLeft = neibDis - 1;
            var inputCount = inputList.Count;
            // For short lists the edge pass starts at the middle index: 7 points give begIndex 3,
            // whose window spans indexes 0 to 6.
            if (inputCount <= neibIndexLeft * 2 + 1)
            {
                begIndex = (inputCount - 1) / 2;
            }
            else
            {
                begIndex = neibIndexLeft;
            }

            // Each edge point uses its own index as radius so the window stays inside the list,
            // and the mirrored point at the far end gets the same radius; with radius 5, indexes 4
            // down to 1 use radii 4 to 1. The first and last points keep their values.
            for (var index = begIndex; index > 0; index--)
            {
                inputList[index].DistValue = GetMiddleValue(distInput, index, index);
                inputList[index].CptValue = GetMiddleValue(cPtInput, index, index);

                var inputIndex = inputCount - 1 - index;
                inputList[inputIndex].DistValue = GetMiddleValue(distInput, inputIndex, index);
                inputList[inputIndex].CptValue = GetMiddleValue(cPtInput, inputIndex, index);
            }
        }

        /// <summary>半径为radius的范围，只取出radius*2+1长度</summary>
        private int GetMiddleValue(List<int> lst, int curIndex, int radius)
        {
            // The shared buffer is refilled on every call and the window must lie inside the list;
            // after sorting, the element at index radius is the window's median.
            _sortList.Clear();
            for (int i = curIndex - radius; i <= curIndex + radius; i++)
            {
                _sortList.Add(lst[i]);
            }
            _sortList.Sort();

            return _sortList[radius];
        }

        /// <summary>
        /// Sorts the distance and capacitance slices separately and writes them back in ascending
        /// order, so afterwards a point's two values need not come from the same original sample.
        /// </summary>
        private void SequenceProcess(List<CstmPoint> inputList, List<int> xList, List<int> yList,
            int beginIndex, int endIndex)
        {
            var sortX = new List<int>();
            var sortY = new List<int>();
            for (int i = beginIndex; i <= endIndex; i++)
            {
                sortX.Add(xList[i]);
                sortY.Add(yList[i]);
            }

            sortX.Sort();
            sortY.Sort();

            int count = sortX.Count;
            for (int i = 0; i < count; i++)
            {
                int resultIndex = beginIndex + i;
                inputList[resultIndex].DistValue = sortX[i];
                inputList[resultIndex].CptValue = sortY[i];
            }
        }
    }

    // 简单数据处理
    public class SimplifyDataProcess
    {
        private double _precision = 0.003;

        public double Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public List<CstmPoint> SimplifyToSameInterval(List<CstmPoint> inputList)
        {
            var resultList = inputList;

            // count in order of 2, e...g N= 2^n
            var orderOfN = (int)Math.Log(inputList.Count, 2);
            // Each pass samples the original input, not the previous result: 300 points give 150,
            // 75 and then 38 points with intervals 2, 4 and 8, and the size check then stops at
            // 38. A list of 64 points or fewer is returned as the same instance.
            for (int n = 1; n < orderOfN; n++)
            {
                int interval = (int)Math.Pow(2, n);
                if (resultList.Count <= 64)                 // e...g 64
                    break;

                resultList = ProcessList(inputList, interval);
            }

            return resultList;
        }

        private List<CstmPoint> ProcessList(List<CstmPoint> inputList, int interval)
        {
            List<CstmPoint> processedList = new List<CstmPoint>();

            for (int i = 0; i < inputList.Count; i = i + interval)
            {
                var data = inputList[i];
                processedList.Add(data);
            }

            return processedList;
        }
    }

    
    // 采样的时候全部是等距离采样，模式间隔数据变大时候，希望距离远的地方数据逐渐变低
    public class SimplifyDataBaseDistProcess
    {
        public List<CstmPoint> SimplifyToSameInterval(List<CstmPoint> inputList)
        {
            List<CstmPoint> processedList = new List<CstmPoint>();

            int distValue = 0;
            // Index 0 is skipped; points from index 1 are copied until the first distance above
            // 500.
            int i = 1;
            for (; i < inputList.Count; i ++)
            {
                var data = inputList[i];
                if (data.DistValue > 500)
                {
                    break;
                }
                processedList.Add(data);
            }

            int remainCount = inputList.Count - i;
            // Rounds a hundredth of the remaining count to the nearest step: 250 remaining points
            // give a step of 3, and 40 give 0, which is raised to 1 below so every remaining point
            // is kept.
            int valuePerGrade = (int) (remainCount/(double) 100 + 0.5);
            if (remainCount > 0)
            {
                int absValuePerGrade = Math.Max(1,valuePerGrade);

                // Uses element 500, or the last element when the list has fewer than 501 points.
                distValue = inputList[Math.Min(500, inputList.Count - 1)].DistValue;
                for (; i < inputList.Count; i++)
                {
                    var data = inputList[i];
                    // Steps are measured from the distance of that reference element, not the first
                    // point beyond 500.
                    if ((data.DistValue - distValue)%absValuePerGrade == 0)
                    {
                        // A remaining point is kept when its distance differs from the reference
                        // distance by a multiple of the step; a negative multiple also leaves
                        // remainder 0.
                        processedList.Add(data);
                    }
                }
            }
            return processedList;
        }
    }

}
