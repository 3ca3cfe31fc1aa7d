/*
 * Expands a list of dist/cpt points so that every integer CptValue between neighbouring points
 * gets a linearly interpolated DistValue. It then trims the result to the nearest whole multiple
 * of 64 points, cutting first from the head of points with DistValue at most 128 and then from the
 * tail.
 */
using System;
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    public class CptValueInterpolationProcess
    {
        public static CptValueInterpolationProcess Instance
        {
            get
            {

                return SingletonInstance;
            }
        }
  
        private static readonly CptValueInterpolationProcess SingletonInstance = new CptValueInterpolationProcess();

        /// <summary>
        /// Each call to the shared singleton clears and returns this same list, so a list held from
        /// an earlier call is overwritten by the next one.
        /// </summary>
        private readonly List<CstmPoint> _outputList = new List<CstmPoint>();

        private CptValueInterpolationProcess()
        {
        }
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
                // This loop runs only when CptValue rises, which keeps dcpt nonzero in the
                // division below. Each segment skips its start point because the previous segment
                // already added it.
                for (int j = prev.CptValue + 1; j <= curr.CptValue; j++)
                {
                  
                    // The cast truncates toward zero, so steps that fall between integers round
                    // down for positive slopes.
                    int distValue = (int)((double)(j - prev.CptValue) / dcpt * ddist) + prev.DistValue;
                    int cptValue = j;
                    _outputList.Add(new CstmPoint(distValue,cptValue));
                }
            }
            int index = 0;
            foreach (var point in _outputList)
            {
                if (point.DistValue>128)
                {
                    break;
                }
                index++;
            }
            double reSul = _outputList.Count / 64.0;

            int okFrames = (int) (reSul + 0.5);

            // For example, 200 points give okFrames 3 and modCont 8. If the first 5 points have
            // DistValue 128 or less, 5 points go from the front and 3 from the end, leaving 192. A
            // negative modCont, which comes from rounding up, trims nothing.
            int modCont = _outputList.Count - okFrames*64;
            {
                if (modCont > 0)
                {
                    int endListCont = Math.Min(index, modCont);
                    _outputList.RemoveRange(0, endListCont);
                    int endOfModCont = modCont - endListCont;
                    if (endOfModCont > 0)
                    {
                        _outputList.RemoveRange(okFrames*64, endOfModCont);
                    }
                }
                return _outputList;
            }
        }
    }
}
