/*
 * Holds a process-wide table of CptValue and DistValue pairs taken from CstmPoint lists. When the
 * simulated driver is active, it answers lookups by position with a bisection over the stored
 * positions. Both lists are static and indexed in parallel, and GetSimuCptValue returns false
 * until InitilizeData has run.
 */
using System;
using System.Collections.Generic;
using ZFollowSystem.Actions.SampleActions;

namespace ZFollowSystem.DeviceConnect.DeviceSimu
{
    public class SimuDataManager
    {
        static readonly List<int> SimCptList = new List<int>();
        static readonly List<int> SimPosList = new List<int>();
        static bool _isInitialized;
        public static int DataCount { get { return SimCptList.Count; } }
        public static void InitilizeData(List<CstmPoint> simpliedList)
        {
            // Appends to the existing lists, so each call adds to earlier data rather than
            // replacing it.
            foreach (var point in simpliedList)
            {
                SimCptList.Add(point.CptValue);
                SimPosList.Add(point.DistValue);
            }
            _isInitialized = true;
        }
        public static bool GetSimuCptValue(double position, ref int cpctValue)
        {
            if (AppMode.IsSimulatedDriver == false || _isInitialized == false)
                return false;
            // Positions are compared in hundredths as integers, e.g. 1.234 becomes 123; the search
            // compares this with DistValue directly and assumes the stored positions ascend.
            int curPos = (int)(position * 100);
            int beginIndex = 0;
            int endIndex = SimCptList.Count - 1;
            while (GetPosIndex(curPos, ref beginIndex, ref endIndex) == false)
            {
            }

            // Picks the lower bracket entry, except when the upper bound never moved off the last
            // element. Example: positions 0, 100, 200, 300 and curPos 150 end with begin 1, end 2
            // and return entry 1; curPos 350 ends with end 3, so entry 3 is returned.
            int index = beginIndex;
            if (endIndex == SimCptList.Count - 1)
                index = SimCptList.Count - 1;
            cpctValue = SimCptList[index];
            return true;
        }
        static bool GetPosIndex(int curPos, ref int beginIndex, ref int endIndex)
        {
            int index = (endIndex + beginIndex) / 2;
            int value = SimPosList[index] - curPos;
            // value is an int, so this test is an exact match.
            if (Math.Abs(value) < 0.1)
                beginIndex = endIndex = index;
            // The search also stops once the bracket is down to adjacent indices.
            if (Math.Abs(value) < 0.1 
                || Math.Abs(beginIndex - endIndex) < 2)
                return true;

            if (value > 0)
                endIndex = index;
            else
                beginIndex = index;
            return false;
        }
    }
}
