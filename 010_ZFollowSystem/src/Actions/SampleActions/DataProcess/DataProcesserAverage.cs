/*
 * Reads tab-separated X/Y pairs from a source file, passes leading points that have a zero
 * coordinate straight to the output, and rewrites every other point's X by interpolating between
 * neighbours a fixed radius away at that point's own Y. It then writes the output as tab-separated
 * lines. DataProcessOfAverage drives the steps in order: GetOriginal fills sourceList,
 * ProcessZeros moves the leading points out of it, DataProcess fills resultList, and SaveResult
 * writes it out. All steps share the two list fields and the path and radius fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    public class DataProcesserAverage
    {
        public static DataProcesserAverage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DataProcesserAverage();
                }
                return _instance;
            }
        }

        private static DataProcesserAverage _instance = new DataProcesserAverage();

        /// <summary>
        /// Paths and radius are set again on every call. If the source file is missing, nothing is
        /// written. The lists are never cleared, so a second call adds to the earlier data. The
        /// final ReadLine waits for console input before returning.
        /// </summary>
        public void DataProcessOfAverage()
        {
            sourcePath = @"D:/FollowSystem/source.txt";
            resultPath = @"D:/FollowSystem/result.txt";
            neighbourRadius =  1;

            if (!File.Exists(sourcePath))
            {
                return;
            }
            GetOriginal();
            ProcessZeros();
            DataProcess();
            SaveResult();
            Console.ReadLine();
        }
        #region
        public int neighbourRadius;
        public string sourcePath;
        public string resultPath;

        public List<Point> sourceList = new List<Point>();
        public List<Point> resultList = new List<Point>();
        #endregion
        /// <summary>
        /// 获取原数据到sourceList
        /// </summary>
        public void GetOriginal()
        {
            var original = File.ReadAllLines(sourcePath);
            foreach (var o in original)
            {
                // Reading stops at the first line that does not split into exactly two fields;
                // points read before it are kept. double.Parse uses the current culture and throws
                // on text that is not a number.
                var arr = o.Split('\t');
                if (arr.Length != 2)
                {
                    return;
                }
                var point = new Point();
                point.X = double.Parse(arr[0]);
                point.Y = double.Parse(arr[1]);
                sourceList.Add(point);
            }
        }
        public void SaveResult()
        {

            List<string> resultArray = new List<string>();
            for (int i = 0; i < resultList.Count; i++)
            {
                var point = resultList[i];
                string line = point.X.ToString() + "\t" + point.Y.ToString();
                resultArray.Add(line);
            }
            File.WriteAllLines(resultPath, resultArray);
        }
        //首部的多个零直接进入结果
        public void ProcessZeros()
        {
            // A point moves if either X or Y is zero. Each removal takes the front element, so
            // afterwards index 0 of sourceList is the first point with both coordinates non-zero,
            // and DataProcess counts its indices from there.
            while (sourceList.Count > 0)
            {
                Point first = sourceList[0];
                if (first.X != 0 && first.Y != 0)
                {
                    break;
                }
                else
                {
                    sourceList.Remove(first);
                    resultList.Add(first);
                }
            }
        }
        public void DataProcess()
        {
            // With radius 1 and five points, index 0 takes the start branch, index 4 the end
            // branch, and indices 1 to 3 use the points just before and after them. The start test
            // runs first, so a list shorter than the radius goes through the start branch.
            for (int i = 0; i < sourceList.Count; i++)
            {
                var result = new Point();
                if (i < neighbourRadius)
                {
                    result = ProcessBeginDatas(i);//开始段的数据要单独处理
                }
                else if (i + neighbourRadius >= sourceList.Count)
                {
                    result = ProcessEndDatas(i);//尾部数据要单独处理
                }
                else
                {
                    result = ProcessDatas(i);//中间数据要单独处理
                }
                resultList.Add(result);
            }
        }
        public Point ProcessBeginDatas(int index)
        {
            var result = new Point();
            var first = sourceList[0];//设置开始的点为0点
            // Min keeps the index inside the list. With a single point and radius 1, first and
            // last are the same point, so RealProcess keeps its X.
            var last = sourceList[Math.Min(index + neighbourRadius, sourceList.Count - 1)];
            var current = sourceList[index];
            RealProcess(first, last, current, ref result);

            return result;
        }
        public Point ProcessDatas(int index)
        {
            var result = new Point();
            var first = sourceList[index - neighbourRadius];
            var last = sourceList[index + neighbourRadius];
            var current = sourceList[index];
            RealProcess(first, last, current, ref result);

            return result;
        }
        public Point ProcessEndDatas(int index)
        {
            var result = new Point();
            var first = sourceList[index - neighbourRadius];
            // For end indices, first is still the point a radius back, and last is the final point
            // of the list.
            var last = sourceList[sourceList.Count - 1];//设置最后一个点为结束的最后一个点，上面是个近似处理, 终点不计算加权平均值
            var current = sourceList[index];
            RealProcess(first, last, current, ref result);

            return result;
        }
        private void RealProcess(Point first,Point last, Point current, ref Point result )
        {
            result.Y = current.Y;
            // Finds X on the line from first to last at current's Y; first (1,2), last (5,6) and
            // current Y 3 give X 2. If first and last have equal Y, current's X is kept.
            if (last.Y == first.Y)
            {
                result.X = current.X;
            }
            else
            {
                result.X = (last.X - first.X) * (current.Y - first.Y) / (last.Y - first.Y) + first.X;
            }
        }
    }
}
