/*
 * Fills in every integer DistValue between neighbouring points with a CptValue that is linearly
 * interpolated and truncated toward zero, keeping the first input point.
 */
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    public class DistValueInterpolationProcess
    {
        public List<CstmPoint> Process(List<CstmPoint> inputList)
        {
            _outputList.Clear();
            if (inputList.Count != 0)
            {
                _outputList.Add(inputList[0]);
            }
            for (int i = 1; i < inputList.Count; i++)
            {

                var prev = inputList[i - 1];
                var curr = inputList[i];
                int dcpt = curr.CptValue - prev.CptValue;
                int ddist = curr.DistValue - prev.DistValue;
                // This loop is skipped when DistValue does not rise, which keeps ddist nonzero.
                // Each segment leaves out its start point, which was already added as the previous
                // end.
                for (int j = prev.DistValue + 1; j <= curr.DistValue; j++)
                {
                    int cptValue = (int)((double)(j - prev.DistValue) / ddist * dcpt) + prev.CptValue;
                    int distValue = j;
                    _outputList.Add(new CstmPoint(distValue, cptValue));
                }
            }
            return _outputList;
        }

        private readonly List<CstmPoint> _outputList = new List<CstmPoint>();
    }
}
