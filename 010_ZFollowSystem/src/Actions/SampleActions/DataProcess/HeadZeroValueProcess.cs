/*
 * Singleton that repairs the start of a list of CstmPoint samples. It scans at most the first 40
 * points and, at the first pair of neighbours whose CptValue differs by more than 500, sets every
 * point before the jump to the value just after it. For example 10, 12, 900, 905 becomes 900, 900,
 * 900, 905; with no such jump, or an empty list, nothing changes.
 */
using System;
using System.Collections.Generic;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    //前40个点内跳变超过500时，将跳变前的点替换为跳变值
    public class HeadZeroValueProcess
    {
        private static readonly HeadZeroValueProcess SingletonInstance = new HeadZeroValueProcess();

        public static HeadZeroValueProcess Instance
        {
            get { return SingletonInstance; }
        }

        private HeadZeroValueProcess()
        {

        }

        public void Process(List<CstmPoint> inputList)
        {
            if (inputList.Count == 0) return;
            int jumpVal = -1;
            int i = 0;

            int lastVal = -1;
            for (; i < inputList.Count && i < 40; i++)
            {
                int cptValue = inputList[i].CptValue;
                if (lastVal == -1)
                {
                    lastVal = cptValue;
                    continue;
                }
                if(Math.Abs(cptValue-lastVal)>500)
                {
                    jumpVal = cptValue;
                    break;
                }
                lastVal = cptValue;
            }

            //没有发生跳变
            if (jumpVal == -1) return;

            // i stops at the index of the point after the jump, so only points 0 to i-1 are
            // rewritten.
            for (int j = 0; j < i; j++)
            {
                var point = inputList[j];
                point.CptValue = jumpVal;
            }
        }
    }
}
