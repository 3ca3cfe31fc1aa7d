/*
 * Collects calibration samples that pair a distance with a capacitance reading, turns them into a
 * simplified lookup table and pushes that table to the controller. Capture code appends raw points
 * through the Add methods under SampleDataMgrLocker. AnalyzeAllData then scores the sweep against
 * a second sweep, saves the raw and converted points to text files, filters and simplifies them,
 * scores smoothness and calls UploadSampleData. The upload reads the files back into SimpliedList
 * and OriginalList, derives limits and device parameters from them, and hands the table to the
 * download package manager on the UI thread. GetDist and GetCptValue then answer lookups by binary
 * search over SimpliedList.
 */
namespace ZFollowSystem.Actions.SampleActions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using ZFollowSystem.Actions.RealTimeActions;
    using ZFollowSystem.Actions.SampleActions.DataProcess;
    using ZFollowSystem.Axes;
    using ZFollowSystem.DeviceConnect;
    using ZFollowSystem.DeviceConnect.DeviceSimu;
    using ZFollowSystem.Override.ZfsLog;
    using ZFollowSystem.Properties;
    using Bravevia.Utility;

    /// <summary>
    /// 样本数据管理器
    /// </summary>
    public class SampleDataManager : SubComponent
    {
        #region set/get

        /// <summary>
        /// Only the magnitude is stored, so a negative assignment is kept as its absolute value.
        /// Every assignment, including the sentinel values from CalculateErrorValue, is also passed
        /// to StabilizationAndSmoothnessConverter.ConvertStab.
        /// </summary>
        private double ErrorValue
        {
            get { return this._errorValue; }

            set
            {
                this._errorValue = Math.Abs(value);
                StabilizationAndSmoothnessConverter.ConvertStab(this._errorValue);
            }
        }

        /// <summary>
        /// Unlike ErrorValue, the sign is kept. Each assignment, including every += step in
        /// CalculateSmoothValue, is forwarded to ConvertSmooth, so that converter sees the running
        /// partial sums as well as the final total.
        /// </summary>
        private double SmoothValue
        {
            get { return this._smoothValue; }

            set
            {
                this._smoothValue = value;
                StabilizationAndSmoothnessConverter.ConvertSmooth(this._smoothValue);
            }
        }

        /// <summary>
        /// 标定区间之中正常的压感差异值
        /// </summary>
        public double NormalCptVaryRange { get; private set; }

        /// <summary>
        /// 控制卡是否已读取到样本数据
        /// 0:未读取到数据
        /// 1：已读取到数据
        /// -1：读取数据异常
        /// </summary>
        public int HaveSampleData { get; private set; }

        #endregion

        #region SubComponent

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="nnt">网络层次节点</param>
        /// <param name="state">状态层次节点</param>
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Starts at 0 until UploadSampleData sets 1 or -1. The HaveSampleData node below is
            // read-only, while the other two nodes also write through the property setters.
            this.HaveSampleData = 0;
            state.CreateParamterNode("ErrorValue", () => this.ErrorValue, d => this.ErrorValue = Math.Abs(d));
            state.CreateParamterNode("SmoothValue", () => this.SmoothValue, d => this.SmoothValue = d);
            state.CreateParamterNode("HaveSampleData", () => this.HaveSampleData);

            base.InitializeParameter(nnt, state);
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void Configure()
        {
            this._deviceControl = Owner.GetSubComponent<DeviceControl>();
            // Whenever the follow height changes, the matching capacitance value is looked up
            // again in the current SimpliedList, without taking the lock. Before any upload this
            // yields 0, because GetCptValue needs at least two points.
            this._deviceControl.OtherPrmtMgr.FollowHeightChanged += e =>
                {
                    this.CptValueAtFollowHeight = this.GetCptValue(e);
                };

            // The file names are appended to the directory string directly, so SampleDataDir has
            // to end with a path separator.
            var dataDir = Owner.DirDef.SampleDataDir;
            this._oriFile = dataDir + "OriginalData.txt";
            this._ori5MmFile = dataDir + "5MmDownData.txt";
            this._ori100File = dataDir + "RelativeDistData100.txt";
            this._dataFile = dataDir + "Data.txt";
            this._maxCFile = dataDir + "MaxCptValue.txt";
            var fileReader = FileReader.Instance;
            fileReader.BaseDir = dataDir;
            base.Configure();
        }

        #endregion

        #region 公共函数

        public void Reset()
        {
            // Clears only the three raw capture lists. SimpliedList, OriginalList and the filtered
            // copy keep their contents, so lookups still work after a reset.
            lock (this.SampleDataMgrLocker)
            {
                this._sampleOriginalData.Clear();
                this._otherOriginalList.Clear();
                this._fiveMmDownData.Clear();
            }
        }

        /// <summary>
        /// The Add methods share SampleDataMgrLocker with AnalyzeAllData, so points added while an
        /// analysis is running wait until it releases the lock.
        /// </summary>
        public void SampleOriginalDataAdd(DistAndCptValue data)
        {
            lock (this.SampleDataMgrLocker)
            {
                this._sampleOriginalData.Add(data);
            }
        }

        public void FiveMmDownDataAdd(DistAndCptValue data)
        {
            lock (this.SampleDataMgrLocker)
            {
                this._fiveMmDownData.Add(data);
            }
        }

        public void OtherOriginalListAdd(DistAndCptValue data)
        {
            lock (this.SampleDataMgrLocker)
            {
                this._otherOriginalList.Add(data);
            }
        }

        /// <summary>
        /// Maps a capacitance value to a distance by binary search over SimpliedList, which must be
        /// ordered by ascending CptValue. DistValue is stored in hundredths, hence the division by
        /// 100. With fewer than two points it returns 0.
        /// </summary>
        public double GetDist(int cptValue)
        {
            // 仅返回精简数据，不返回原始数据
            if (this.SimpliedList.Count < 2)
            {
                return 0;
            }
            int beginIndex = 0;
            int endIndex = this.SimpliedList.Count - 1;
            // Each call narrows [beginIndex, endIndex]. The loop ends when a point within 2 of the
            // target is found or the range is down to two neighbours, and the answer is left in
            // beginIndex.
            while (false == this.GetCptValueIndex(cptValue, ref beginIndex, ref endIndex))
            {
            }

            int index = beginIndex;
            return this.SimpliedList[index].DistValue / 100d;
        }

        /// <summary>
        /// kps单位
        /// </summary>
        /// <param name="cptValue"></param>
        /// <param name="beginIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private bool GetCptValueIndex(int cptValue, ref int beginIndex, ref int endIndex)
        {
            // Example with CptValues 10, 20, 30, 40, 50 and a target of 33: index 2 (30) moves
            // beginIndex to 2, and index 3 (40) moves endIndex to 3. Index 2 is then still off by
            // 3, so the adjacent pair is compared; 30 is nearer, so index 2 is returned.
            int index = (endIndex + beginIndex) / 2;
            double diff = this.SimpliedList[index].CptValue - cptValue;
            if (Math.Abs(diff) < 2) //差别小于2kps认为已找到
            {
                beginIndex = index;
                return true;
            }

            // Once begin and end are adjacent or equal, no further halving is possible, so the
            // nearer of the two endpoints wins; a tie keeps beginIndex.
            if (Math.Abs(beginIndex - endIndex) < 2)
            {
                if (Math.Abs(this.SimpliedList[beginIndex].CptValue - cptValue) > Math.Abs(this.SimpliedList[endIndex].CptValue - cptValue))
                {
                    beginIndex = endIndex;
                }

                return true;
            }

            // The midpoint stays inside the new range rather than being excluded, so the final
            // neighbour comparison can still pick it.
            if (diff > 0)
            {
                endIndex = index;
            }
            else
            {
                beginIndex = index;
            }

            return false;
        }

        /// <summary>
        /// Inverse of GetDist. The distance is converted to hundredths and truncated (for example,
        /// 1.237 becomes 123). SimpliedList, which must then be ordered by ascending DistValue, is
        /// searched with GetDistValueIndex.
        /// </summary>
        public int GetCptValue(double distValue)
        {
            // 仅返回精简数据，不返回原始数据
            int D = (int)(distValue * 100);
            if (this.SimpliedList.Count < 2)
            {
                return 0;
            }

            int beginIndex = 0;
            int endIndex = this.SimpliedList.Count - 1;
            while (false == this.GetDistValueIndex(D, ref beginIndex, ref endIndex))
            {
            }

            int index = beginIndex;
            return this.SimpliedList[index].CptValue;
        }

        private bool GetDistValueIndex(int distValue, ref int beginIndex, ref int endIndex)
        {
            int index = (endIndex + beginIndex) / 2;
            double diff = this.SimpliedList[index].DistValue - distValue;
            // Both sides are whole hundredths, so this tolerance accepts only an exact match.
            // Otherwise the search ends on the nearer of two adjacent points, as in
            // GetCptValueIndex.
            if (Math.Abs(diff) < 0.001)
            {
                beginIndex = index;
                return true;
            }

            if (Math.Abs(beginIndex - endIndex) < 2)
            {
                if (Math.Abs(this.SimpliedList[beginIndex].DistValue - distValue) > Math.Abs(this.SimpliedList[endIndex].DistValue - distValue))
                {
                    beginIndex = endIndex;
                }

                return true;
            }

            if (diff > 0)
            {
                endIndex = index;
            }
            else
            {
                beginIndex = index;
            }

            return false;
        }
        #endregion
        /// <summary>
        /// 解析Lambda样本数据表
        /// </summary>
        public void AnalyzeAllData()
        {
            try
            {
                List<CstmPoint> SimpliedSmoothData;
                lock (SampleDataMgrLocker)
                {
                    try
                    {
                        // The error score must run before CoorToDist, because it compares the raw
                        // distances in _sampleOriginalData with _fiveMmDownData, which is never
                        // converted.
                        this.CalculateErrorValue();
                        // The raw data is saved before conversion. TestDataProcess and TestSteady
                        // read these two files back to replay a calibration.
                        File.WriteAllLines(this._oriFile, this._sampleOriginalData.Select(o => o.ToString()));
                        File.WriteAllLines(this._ori5MmFile, this._fiveMmDownData.Select(o => o.ToString()));
                        ProcessControler.Instance.CoorToDist(this._sampleOriginalData, this._deviceControl.PrePrmtMgr.CollideValue);
                        // The list written after CoorToDist is what UploadSampleData later reads
                        // back as OriginalList.
                        File.WriteAllLines(this._ori100File, this._sampleOriginalData.Select(o => o.ToString()));
                        SimpliedSmoothData = this.ProcessData();
                        // Data.txt holds the simplified table that UploadSampleData parses back
                        // into SimpliedList, so each line must carry the two tab-separated integer
                        // fields that parser expects.
                        File.WriteAllLines(this._dataFile, SimpliedSmoothData.Select(o => o.ToDistAndCptString()));
                        // CalculateSmoothValue needs both _sampleOriginalData and the filtered
                        // copy made in ProcessData, and it clears _sampleOriginalData when it
                        // finishes.
                        this.CalculateSmoothValue();
                        // This runs inside the lock; the upload takes the same lock again, which
                        // the monitor allows on the same thread.
                        this.UploadSampleData();
                    }
                    catch (Exception ex)
                    {
                        // A failure at any step is logged and not rethrown, the remaining steps
                        // are skipped, and HaveSampleData keeps its previous value.
                        ZfsLog.ShowEvent("o.Sample", LogLevel.Error, Resources.Log_Error_SampleDataProcessError + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(" AnalyzeAllData Exception: " + ex.Message);
            }

            // Runs whether or not processing succeeded, discarding the captured raw points.
            this.Reset();
        }

        /// <summary>
        /// 处理样本数据
        /// </summary>
        /// <returns>
        /// 精简数据
        /// </returns>
        private List<CstmPoint> ProcessData()
        {
            List<CstmPoint> datas = new List<CstmPoint>();
            foreach (var data in this._sampleOriginalData)
            {
                // Distances and capacitance values are truncated to int before filtering.
                datas.Add(new CstmPoint((int)data.Distance, (int)data.CptValue));
            }
            FileReader.Instance.Save("BeforeProc.nc", datas);
            //process
            ProcessControler.Instance.AdvncMedianProc.Process(datas);
            FileReader.Instance.Save("AdvncMedianProc.nc", datas);

            // A copy of the median-filtered points is kept before ProcessControler.Process runs,
            // because CalculateSmoothValue compares the raw points against this filtered curve,
            // not against the simplified result.
            this._simpleSmoothData.Clear();
            foreach (var data in datas)
            {
                this._simpleSmoothData.Add(new CstmPoint(data));
            }

            return ProcessControler.Instance.Process(datas);
        }

        private void CalculateSmoothValue()
        {
            // The sum starts from -1, which is also the result left when either list has fewer
            // than two points.
            this.SmoothValue = -1;
            int simpliedDataNum = this._simpleSmoothData.Count;
            int originalDataNum = this._sampleOriginalData.Count;
            if (simpliedDataNum < 2 || originalDataNum < 2)
            {
                return;
            }

            // Both lists are walked in step and must be sorted by ascending distance. For each raw
            // point, the filtered index advances to the first point at or beyond its distance, and
            // the absolute capacitance difference is added. Example: raw points (1,10) and (2,14)
            // against filtered points (1,11) and (2,12) give -1 + 1 + 2 = 2.
            int simpliedDataIndex = 0;
            for (int i = 0; i < this._sampleOriginalData.Count; ++i)
            {
                var original = this._sampleOriginalData[i];
                while (this._simpleSmoothData[simpliedDataIndex].DistValue < original.Distance)
                {
                    ++simpliedDataIndex;
                    if (simpliedDataIndex >= simpliedDataNum)
                    {
                        break;
                    }
                }

                // Raw points beyond the last filtered point are not scored.
                if (simpliedDataIndex >= simpliedDataNum)
                {
                    break;
                }
                var simplied = this._simpleSmoothData[simpliedDataIndex];
                this.SmoothValue += Math.Abs(original.CptValue - simplied.CptValue);
            }
            System.Console.WriteLine("SmoothValue:" + this.SmoothValue);
            // Clearing here leaves _sampleOriginalData empty by the time UploadSampleData runs;
            // the early return above skips this step.
            this._sampleOriginalData.Clear();
        }

        private void CalculateErrorValue()
        {
            List<DistAndCptValue> originalData = this._sampleOriginalData;
            List<DistAndCptValue> fiveMmDownData = this._fiveMmDownData;
            // Fewer than ten points in either sweep gives the sentinel 1e10 instead of a score.
            if (originalData.Count < 10 || fiveMmDownData.Count < 10)
            {

                this.ErrorValue = 1e10;
                return;
            }

            // Swaps roles so that originalData is the longer list to search and fiveMmDownData
            // supplies the probes.
            if (this._fiveMmDownData.Count > this._sampleOriginalData.Count) //确保前面surface数据更多
            {
                originalData = this._fiveMmDownData;
                fiveMmDownData = this._sampleOriginalData;
            }

            // Five probe positions at one to five sixths of the shorter list. For example, 60
            // points give an interval of 10 and probes at 10, 20, 30, 40 and 50, all below the
            // count.
            int interval = fiveMmDownData.Count / 6;
            var findIndexs = new List<int>();
            var findDownDataList = new List<DistAndCptValue>();
            int probeIndex = 0;
            for (int i = 0; i < 5; ++i)
            {
                probeIndex += interval;
                findIndexs.Add(probeIndex);
            }

            // The search walks originalData backwards from its last point, and index is not reset
            // between probes. Each probe therefore continues from where the previous one was
            // found, so the probed values must appear in that order along the longer list.
            int addValue = -1;
            int index = originalData.Count - 1;
            DistAndCptValue lastData = originalData[index];

            foreach (var findIndex in findIndexs)
            {
                while (index > -1 && index < originalData.Count)
                {
                    var curData = originalData[index];
                    var findCptValue = fiveMmDownData[findIndex];
                    bool isFound = false;
                    // A probe matches either an equal capacitance value or one strictly between
                    // the previous and current points. On the very first step lastData equals
                    // curData, so only an exact match can succeed there.
                    if (curData.CptValue == findCptValue.CptValue)
                    {
                        RecordData.RecordRunString("Find==:" + findCptValue.CptValue);
                        findDownDataList.Add(curData);
                        isFound = true;
                    }
                    else if ((lastData.CptValue < findCptValue.CptValue && findCptValue.CptValue < curData.CptValue)
                        || (curData.CptValue < findCptValue.CptValue && findCptValue.CptValue < lastData.CptValue))
                    {
                        // beta is the fraction of the current-to-previous capacitance step by
                        // which the probe lies away from curData. The distance is interpolated by
                        // the same fraction, from curData's distance toward lastData's.
                        var beta = (curData.CptValue - findCptValue.CptValue) / (curData.CptValue - lastData.CptValue);
                        RecordData.RecordRunString(string.Format("Find<> {0} lastData :{1} CurData:{2}", findCptValue.CptValue, lastData.CptValue, curData.CptValue));
                        var insertCptValue = findCptValue.CptValue;
                        var insertDist = originalData[index].Distance * (1 - beta) + lastData.Distance * beta;

                        var distDownData = new DistAndCptValue(insertDist, insertCptValue);
                        findDownDataList.Add(distDownData);
                        isFound = true;
                    }
                    lastData = curData;
                    if (isFound)
                    {
                        break;
                    }
                    index += addValue;
                }
            }

            double errorValue = 0;

            // If any probe was not found, the search ran off the start of the list and the counts
            // differ. This gives 1e11, which becomes 2e10 after the division below.
            if (findIndexs.Count != findDownDataList.Count)
            {
                errorValue = 100000000000;
            }
            else
            {
                for (int i = 0; i < findIndexs.Count; ++i)
                {
                    int curIndex = findIndexs[i];
                    errorValue += Math.Abs(fiveMmDownData[curIndex].Distance - findDownDataList[i].Distance);
                    RecordData.RecordRunString(fiveMmDownData[curIndex].Distance + " " + fiveMmDownData[curIndex].CptValue + "      "
                        + findDownDataList[i].Distance + " " + findDownDataList[i].CptValue);
                }
            }

            // The score is the mean absolute distance difference over the five probes.
            this.ErrorValue = errorValue / 5;
            RecordData.RecordRunString("ErrorValue:" + this.ErrorValue);
        }


        /// <summary>
        /// 上传样本数据
        /// </summary>
        /// <returns></returns>
        private bool UploadSampleDataImplement()
        {
            lock (this.SampleDataMgrLocker)
            {
                // Both Data.txt and RelativeDistData100.txt must exist. Otherwise nothing is
                // cleared, and the false result makes UploadSampleData set HaveSampleData to -1.
                if (false == (File.Exists(this._dataFile) && File.Exists(this._ori100File)))
                {
                    return false;
                }
                #region 读取精简数据
                this.SimpliedList.Clear();
                string[] lines = File.ReadAllLines(this._dataFile);
                for (int i = 0; i < lines.Count(); i++)
                {
                    string line = lines[i];
                    // Lines without exactly two tab-separated fields are skipped silently. A field
                    // that fails int.Parse aborts with false and leaves SimpliedList holding only
                    // the lines read so far.
                    string[] data = line.Split(new char[] { '\t' });
                    if (data.Count() == 2)
                    {
                        try
                        {
                            int CptValue = int.Parse(data[1]);
                            int Distance = int.Parse(data[0]);
                            this.SimpliedList.Add(new CstmPoint(CptValue, Distance));
                        }
                        catch (Exception)
                        {
                            ZfsLog.ShowEvent("o.sample", LogLevel.Error, Resources.Log_Error_SampleDataBroken);
                            return false;
                        }
                    }
                }
                // At least five simplified points are required, which also keeps the
                // first-two-point and middle-index accesses below in range.
                if (this.SimpliedList.Count < 5)
                {
                    ZfsLog.ShowEvent("o.sample", LogLevel.Error, Resources.Log_Error_SampleDataNotEnough);
                    return false;
                }
                #endregion
                #region 读取精简前数据
                this.OriginalList.Clear();
                lines = File.ReadAllLines(this._ori100File);
                for (int i = 0; i < lines.Count(); i++)
                {
                    string line = lines[i];
                    string[] data = line.Split(new char[] { '\t' });
                    if (data.Count() == 2)
                    {
                        try
                        {
                            int CptValue = int.Parse(data[1]);
                            int Distance = int.Parse(data[0]);
                            this.OriginalList.Add(new CstmPoint(CptValue, Distance));
                        }
                        catch (Exception)
                        {
                            // Parse failures in OriginalList are reported with a message box
                            // rather than the log.
                            MessageBox.Show("标定数据损坏，请重新标定");
                            return false;
                        }
                    }
                }
                // The maximum and minimum are taken from the last and first entries, so the table
                // must be sorted ascending. MaxCptValue can be overridden further down from
                // MaxCptValue.txt.
                this.MaxCptValue = this.SimpliedList[this.SimpliedList.Count - 1].CptValue;
                this.MaxDistValue = this.SimpliedList[this.SimpliedList.Count - 1].DistValue;
                this.MinCptValue = this.SimpliedList[0].CptValue;
                this.CptValueAtFollowHeight = this.GetCptValue(this._deviceControl.OtherPrmtMgr.FollowHeight);

                var index = this.SimpliedList.Count / 2;
                // This is the middle step size; with 9 points, for example, it is the difference
                // between entries 4 and 3.
                this.NormalCptVaryRange = Math.Abs(this.SimpliedList[index].CptValue - this.SimpliedList[index - 1].CptValue);
                // DistValue is in hundredths, so 2550 gives a sample length of 25.5. The value is
                // copied to both parameter managers before the configuration upload.
                this._deviceControl.PrePrmtMgr.ActualSampleLength = this.SimpliedList[this.SimpliedList.Count - 1].DistValue / 100d;
                this._deviceControl.OtherPrmtMgr.ActualSampleLength = this._deviceControl.PrePrmtMgr.ActualSampleLength;

                this._deviceControl.PrePrmtMgr.UploadCfgParameters();

                Dispatcher dp = Application.Current.Dispatcher;
                // The package is filled on the UI thread asynchronously, and the lambda reads
                // SimpliedList when it runs, which may be after this method has released the lock.
                // NStepValue is taken from the first two points only.
                dp.BeginInvoke(new Action(() =>
                    {
                        this._deviceControl.DwnldLmbdPckgMgr.NStartCapPluse = this.SimpliedList[0].CptValue;
                        this._deviceControl.DwnldLmbdPckgMgr.NStepValue = this.SimpliedList[1].CptValue - this.SimpliedList[0].CptValue;
                        this._deviceControl.DwnldLmbdPckgMgr.NCount = this.SimpliedList.Count;
                        this._deviceControl.DwnldLmbdPckgMgr.CptValueList = this.SimpliedList.Select(o=>(uint)o.CptValue).ToList();
                        this._deviceControl.DwnldLmbdPckgMgr.DistList = this.SimpliedList.Select(o=>(uint)o.DistValue).ToList();
                        this._deviceControl.DwnldLmbdPckgMgr.UploadData();
                    }));

                #endregion
                // RefreshSampleData runs synchronously on the UI thread while the lock is still
                // held.
                if (this.RefreshSampleData != null)
                {
                    Application.Current.Dispatcher.Invoke(this.RefreshSampleData);
                }
                SimuDataManager.InitilizeData(this.SimpliedList);

                // A maximum saved by SetMaxCptValue replaces the value taken from the table. Its
                // first line must parse as an int; otherwise the exception propagates out of the
                // upload before true is returned.
                if (true == File.Exists(this._maxCFile))
                {
                    this._otherOriginalList.Clear();
                    string[] myLangs = File.ReadAllLines(this._maxCFile);
                    if (myLangs.Count() > 0)
                    {
                        this.MaxCptValue = int.Parse(myLangs[0]);
                    }
                }
            }
            return true;
        }

        public void UploadSampleData()
        {
            // Sets 1 on success and -1 when the implementation returns false. An exception passes
            // through and leaves the previous state in place.
            this.HaveSampleData = this.UploadSampleDataImplement() ? 1 : -1;
        }

        /// <summary>
        /// 标定数据过低时，使用其他数据粘贴到数据上
        /// </summary>
        public void SetMaxCptValue()
        {
            
            try
            {
                lock (this.SampleDataMgrLocker)
                {
                    // At least two supplementary points are needed; otherwise MaxCptValue and its
                    // file are left untouched.
                    if (this._otherOriginalList.Count < 2)
                    {
                        return;
                    }

                    {
                        // Rebases each distance on the first point, so distances are measured from
                        // the start of the supplementary sweep.
                        double minDist = this._otherOriginalList[0].Distance;
                        for (int i = 0; i < this._otherOriginalList.Count; ++i)
                        {
                            var data = this._otherOriginalList[i];
                            data.Distance -= minDist;
                        }
                    }
                    {
                        // This uses integer division: a MaxDistValue of 2550 gives 35 - 25 = 10,
                        // so checking starts 10 units into the supplementary sweep.
                        double beginCheckDist = 35 - this.MaxDistValue / 100;
                        foreach (var data in this._otherOriginalList)
                        {
                            // Only the first point at or beyond that distance is considered. It
                            // raises MaxCptValue only if it exceeds the current value by more than
                            // 10: a current value of 500 stays for a reading of 505 but becomes
                            // 520 for a reading of 520.
                            if (data.Distance >= beginCheckDist)
                            {
                                int cptValue = (int)data.CptValue;
                                if (this.MaxCptValue + 10 >= cptValue)
                                {
                                    break;
                                }

                                this.MaxCptValue = cptValue;
                                break;
                            }
                        }
                    }
                    {
                        // The result is written even when unchanged. UploadSampleDataImplement
                        // reads the first line back on the next upload.
                        string[] lines = new string[] { this.MaxCptValue.ToString() };
                        File.WriteAllLines(this._maxCFile, lines);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message of the original exception is carried into the new one.
                throw new Exception("SetMaxCptValue Exception:" + ex.Message);
            }
        }

        public void TestDataProcess()
        {
            // Replays a saved raw sweep. Each line must hold two tab-separated numbers, or parsing
            // throws. The points are appended to whatever _sampleOriginalData already holds,
            // without the lock, and then go through the full analysis and upload. Unless
            // _fiveMmDownData already holds ten points, the error score becomes 1e10.
            var oriFile = this._oriFile;
            if (false == File.Exists(oriFile))
            {
                MessageBox.Show(string.Format("测试文件{0}不存在", oriFile));
                return;
            }
            var lines = File.ReadAllLines(oriFile);
            foreach (var line in lines)
            {
                var datas = line.Split(new char[] { '\t' });
                var dist = double.Parse(datas[0]);
                var cptValue = double.Parse(datas[1]);
                this._sampleOriginalData.Add(new DistAndCptValue(cptValue, dist));

            }
            this.AnalyzeAllData();
        }

        public void TestSteady()
        {
            // Reloads both raw sweeps from their files and recomputes only the error score,
            // leaving the table and the device untouched.
            this._sampleOriginalData.Clear();
            this._fiveMmDownData.Clear();
            var oriFile = this._oriFile;
            if (false == File.Exists(oriFile))
            {
                MessageBox.Show(string.Format("测试文件{0}不存在", oriFile));
                return;
            }
            var lines = File.ReadAllLines(oriFile);
            foreach (var line in lines)
            {
                var datas = line.Split(new char[] { '\t' });
                var dist = double.Parse(datas[0]);
                var cptValue = double.Parse(datas[1]);
                this._sampleOriginalData.Add(new DistAndCptValue(cptValue, dist));

            }

            {
                var fiveMmDownDataFile = this._ori5MmFile;
                // If this second file is missing, the originals stay loaded but no score is
                // computed.
                if (false == File.Exists(fiveMmDownDataFile))
                {
                    MessageBox.Show(string.Format("_fiveMmDownData文件{0}不存在", fiveMmDownDataFile));
                    return;
                }
                lines = File.ReadAllLines(fiveMmDownDataFile);
                foreach (var line in lines)
                {
                    var datas = line.Split(new char[] { '\t' });
                    var dist = double.Parse(datas[0]);
                    var cptValue = double.Parse(datas[1]);
                    this._fiveMmDownData.Add(new DistAndCptValue(cptValue, dist));
                }

                this.CalculateErrorValue();
            }
        }

        #region 属性
        /// <summary>
        /// A median-filtered copy made in ProcessData, used only for the smoothness score.
        /// </summary>
        private readonly List<CstmPoint> _simpleSmoothData = new List<CstmPoint>();
        /// <summary>
        /// _sampleOriginalData is the primary sweep, _fiveMmDownData is the comparison sweep for
        /// the error score, and _otherOriginalList is the supplementary sweep for SetMaxCptValue.
        /// All three are guarded by SampleDataMgrLocker.
        /// </summary>
        private readonly List<DistAndCptValue> _sampleOriginalData = new List<DistAndCptValue>();
        private readonly List<DistAndCptValue> _fiveMmDownData = new List<DistAndCptValue>();
        private readonly List<DistAndCptValue> _otherOriginalList = new List<DistAndCptValue>();

        /// <summary>
        /// 精简数据的距离压感列表
        /// </summary>
        public readonly List<CstmPoint> SimpliedList = new List<CstmPoint>();

        /// <summary>
        /// 精简数据之前的距离压感列表
        /// </summary>
        public readonly List<CstmPoint> OriginalList = new List<CstmPoint>();

        /// <summary>
        /// -1 means not yet computed.
        /// </summary>
        private double _errorValue = -1;
        private double _smoothValue = -1;

        /// <summary>
        /// 不用私有是因为RunDataToolManager需要访问
        /// </summary>
        public int MaxDistValue;

        /// <summary>
        /// MaxCptValue and MinCptValue keep these defaults until the first successful upload.
        /// </summary>
        public int MaxCptValue = -1;
        public int MinCptValue = 1000;
        public int CptValueAtFollowHeight = -1; //随动压感值
        /// <summary>
        /// An optional callback, run on the UI thread after each successful table read.
        /// </summary>
        public System.Action RefreshSampleData;

        private DeviceControl _deviceControl;
        private string _oriFile;
        private string _ori5MmFile;
        private string _ori100File;
        private string _dataFile;
        private string _maxCFile;

        #endregion

        /// <summary>
        /// Guards the raw capture lists and the table rebuild. It is public, so other components
        /// can hold it while reading SimpliedList.
        /// </summary>
        public readonly object SampleDataMgrLocker = new object();
    }
}
