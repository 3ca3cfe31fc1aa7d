/*
 * Walks a point list at power-of-two strides and, for each stride, formats every sampled point
 * against the previous sampled one with CstmPoint.ToValueAndInterval. Access goes through the
 * single static Instance, as the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    public class Print2PowerData
    {
        static readonly Print2PowerData SingletonInstance = new Print2PowerData();
        public static Print2PowerData Instance { get { return SingletonInstance; } }
        private Print2PowerData()
        {
        }
        public void Process(List<CstmPoint> inputList)
        {
            // Strides run from 2 up to, but not including, 2^floor(log2 Count): 20 points give
            // maxIndex 4 and strides 2, 4, 8; fewer than 4 points give none.
            int maxIndex = (int)Math.Log(inputList.Count, 2);
            for (int i = 1; i < maxIndex; i++)
            {
                int value = (int)Math.Pow(2, i);
                ProcessList(inputList, value);
            }
        }
        void ProcessList(List<CstmPoint> inputList, int interval)
        {
            List<string> resultList = new List<string>();
            CstmPoint prePoint = null;
            // With stride 4 over 10 points, indices 0, 4 and 8 are visited, giving two entries (4
            // against 0, 8 against 4).
            for (int i = 0; i < inputList.Count;)
            {
                var point = inputList[i];
                if (prePoint != null)
                    resultList.Add(point.ToValueAndInterval(prePoint));
                prePoint = point;
                i += interval;
            }
        }
    }
}
