/*
 * Applies the same run thinning as the capacitance version, here on DistValue, so each run of
 * adjacent equal distances becomes its middle point. E.g. DistValues 2,3,3,3,3,6 keep index 0,
 * index 2 (the middle of 1..4, rounded down) and index 5. The returned list is reused and cleared
 * on the next call.
 */
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    //去掉相邻重复distValue
    public class DistMonotonicProcess
    {
        private readonly List<CstmPoint> _outputList = new List<CstmPoint>();

        public List<CstmPoint> Process(List<CstmPoint> inputList)
        {
            _outputList.Clear();
            for (int i = 0; i < inputList.Count - 1; i++)
            {
                CstmPoint thisPoint = inputList[i];
                CstmPoint nexrPoint = inputList[i + 1];
                if (thisPoint.DistValue == nexrPoint.DistValue)
                {
                    int beginIndex = i;
                    while (true)
                    {
                        // Moves i to the run's last index so the outer loop resumes after it.
                        i++;
                        int tempIndex = i + 1;
                        if (tempIndex >= inputList.Count)
                        {
                            break;
                        }
                        nexrPoint = inputList[tempIndex];
                        if (thisPoint.DistValue != nexrPoint.DistValue)
                        {
                            break;
                        }
                    }
                    int finalIndex = (i + beginIndex) / 2;
                    _outputList.Add(inputList[finalIndex]);
                }
                else
                {
                    _outputList.Add(thisPoint);
                }
            }
            // A run at the end is already represented by its middle point, so the final point is
            // added only when its distance differs; e.g. 1,4,4 yields indices 0 and 1.
            if ((inputList.Count != 0 && (_outputList.Count != 0
                && inputList[inputList.Count - 1].DistValue != _outputList[_outputList.Count - 1].DistValue)))
            {
                _outputList.Add(inputList[inputList.Count - 1]);
            }
            return _outputList;
        }
    }
}
