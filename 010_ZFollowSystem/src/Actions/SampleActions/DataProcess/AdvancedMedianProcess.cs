/*
 * Smooths a list of CstmPoint in place. Only the CptValue column is sorted ascending and written
 * back by index, so each point keeps its DistValue. A straight line through the first and last
 * points is then removed, SmoothnessProcess runs with radius 10, and the line is added back. Lists
 * under two points are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    /// <summary>
    /// 数据处理之先行平滑
    /// </summary>
    public class AdvancedMedianProcess
    {
        public void Process(List<CstmPoint> inputList)
        {
			
            if (inputList.Count < 2)
                return;

            //将补偿值排序
            List<int> cptValues = inputList.Select(t => t.CptValue).ToList();
            cptValues.Sort();

            for (int i = 0; i < cptValues.Count; i++)
            {
                inputList[i].CptValue = cptValues[i];
            }

            //首末之间直线补偿值
            CstmPoint first = inputList[0];
            CstmPoint last = inputList[inputList.Count - 1];
            // Both operands are int, so the slope truncates: CptValue rising 250 over a distance
            // of 100 gives 2. Equal first and last DistValue throws.
            var rate = (last.CptValue - first.CptValue) / (last.DistValue - first.DistValue);
            var offset = 100;

            // The last 100 points stay out of the line removal and restore but are still smoothed.
            // With 100 or fewer points neither loop runs.
            for (int i = 0; i < inputList.Count - offset; i++)
            {
                CstmPoint temp = inputList[i];
                temp.CptValue -= temp.DistValue * rate;
            }
            new SmoothnessProcess() { NeighbourhoodRadius = 10 }.Smooth(inputList);

            for (int i = 0; i < inputList.Count - offset; i++)
            {
                CstmPoint temp = inputList[i];
                temp.CptValue += temp.DistValue * rate;
            }
        }
    }
}
