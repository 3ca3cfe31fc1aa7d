/*
 * Thins a point list so that each run of adjacent points with equal CptValue is kept as its middle
 * point. E.g. CptValues 5,5,5,7 keep index 1 (the middle of 0..2) and then the 7. The returned
 * list is the instance's own list and is cleared on the next call, so callers must copy it to keep
 * it.
 */
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    //电容值相等的相邻点取中间点
    public class CptValueMonotonicProcess
    {
        private readonly List<CstmPoint> _outputList = new List<CstmPoint>();

        public List<CstmPoint> Process(List<CstmPoint> inputList)
        {
            _outputList.Clear();
            for (int i = 0; i < inputList.Count - 1; i++)
            {
                CstmPoint tempCstmPoint = inputList[i];
                CstmPoint tempCstmPoint2 = inputList[i + 1];
                if (tempCstmPoint.CptValue == tempCstmPoint2.CptValue)
                {
                    int beginIndex = i;
                    while (true)
                    {
                        // Advances i to the last index of the run; the outer loop's i++ then moves
                        // past it.
                        i++;
                        int tempIndex = i + 1;
                        if (tempIndex >= inputList.Count)
                        {
                            break;
                        }
                        tempCstmPoint2 = inputList[tempIndex];
                        if (tempCstmPoint.CptValue != tempCstmPoint2.CptValue)
                        {
                            break;
                        }
                    }
                    // Takes the middle index, rounding down: a run over indices 1..4 keeps index
                    // 2.
                    int finalIndex = (i + beginIndex) / 2;
                    _outputList.Add(inputList[finalIndex]);
                }
                else
                {
                    _outputList.Add(tempCstmPoint);
                }
            }
            // The last point is appended only if its value differs from the last kept one; a
            // one-element input therefore returns an empty list.
            if ((inputList.Count != 0 && (_outputList.Count != 0
                && inputList[inputList.Count - 1].CptValue != _outputList[_outputList.Count - 1].CptValue)))
            {
                _outputList.Add(inputList[inputList.Count - 1]);
            }
            return _outputList;
        }
    }
}
