/*
 * Finds the last proportional gain, in list order, that still keeps Z following stable.
 * StartAutoSet parses the comma-separated level list. A background task then sets each Kp,
 * switches following on, and waits until CollectData has gathered eleven Z positions; CollectData
 * is registered on the device timer once the device reports ready. Following is then switched off,
 * and ProcessData judges stability from four of the samples. The sweep stops at the first unstable
 * level and reapplies the last stable one, with IsInAutoSet shared between the task, the timer
 * handler, the busy-state hook and StopAutoSet.
 */
namespace ZFollowSystem.Actions.SensitivityLevelAction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using ZFollowSystem.Actions.RealTimeActions;
    using ZFollowSystem.Axes;
    using ZFollowSystem.DeviceConnect;
    using ZFollowSystem.Override;
    using ZFollowSystem.Override.ZfsLog;
    using ZFollowSystem.Properties;
    using Bravevia.Utility;
    using System.Threading.Tasks;

    public class SensitivityLevelManager : SubComponent
    {
        #region 属性

        private string SensitivityList { set; get; }

        public bool IsInAutoSet { get; private set; }

        /// <summary>
        /// The value is an index into _pidList, not a gain. Out-of-range indexes, including any
        /// index given before InitializeLevel has filled the list, are ignored without changing
        /// _checkLevel.
        /// </summary>
        private int SensitivityLevel
        {
            get
            {
                return this._checkLevel;
            }

            set
            {
                if (value < 0 || value >= this._pidList.Count)
                {
                    return;
                }
                this._checkLevel = value;
                this.SetPidParameter(this._pidList[value]);
            }
        }

        #endregion
        #region Component
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // The default has eight levels. The reference node can replace it, and the string is
            // parsed only when StartAutoSet runs.
            this.SensitivityList = "100,150,200,250,300,350,400,450";
            nnt.CreateParamterNode("SensitivityLevel", ParameterUnit.None,
                () => this.SensitivityLevel,
                d => this.SensitivityLevel = d,
                () =>
                    {
                        return new ParameterProperty()
                            {
                                Name = Resources.Parameter_SensitivityLevel_Name,
                                EffectTime = ParameterEffectTime.Load,
                                Desc = Resources.Parameter_SensitivityLevel_Desc,
                                Level = ParameterLevel.Manager
                            };
                    });

            nnt.CreateRefParamterNode("SensitivityList", () => this.SensitivityList, d => this.SensitivityList = d);
        }

        public override void Configure()
        {
            this._deviceControl = Owner.GetSubComponent<DeviceControl>();
            this._zfsAxes = Owner.GetSubComponent<ZfsAxes>();
            this._followState = Owner.GetSubComponent<FollowState>();

            this._deviceControl.StatusMgr.IsReadyChangedAction += e =>
                {
                    // Collection is armed only during an auto set and only when the event's first
                    // argument is true; CollectData removes itself once it is done.
                    if (false == this.IsInAutoSet)
                    {
                        return;
                    }

                    if (e.FirstArg)
                    {
                        System.Console.WriteLine("AddElapsedEventHandler");
                        DeviceTimer20.Instance.AddElapsedEventHandler(this.CollectData);
                    }
                };

            this.Owner.ExtendChannel1BusyState += e =>
                {
                    // OR-ing keeps a busy flag already set by other handlers and adds busy while
                    // an auto set runs.
                    e.FirstArg |= this.IsInAutoSet;
                };

            base.Configure();
        }

        private bool InitializeLevel()
        {
            this._pidList.Clear();
            // At least two entries are required. A non-integer entry aborts with false, leaving
            // _pidList partly filled, and StartAutoSet then does nothing. Ki and Kd stay 0.
            string[] levels = this.SensitivityList.Split(new char[] { ',' });
            if (levels.Count() < 2)
            {
                return false;
            }
            for (int i = 0; i < levels.Count(); ++i)
            {
                var levelStr = levels[i];
                try
                {
                    var level = int.Parse(levelStr);
                    this._pidList.Add(new PidData(){Kp = level});
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        private void SetPidParameter(PidData  data)
        {
            // Only Kp reaches the device.
            this._deviceControl.PrePrmtMgr.CnfgKp = data.Kp;
        }

        #endregion
        private readonly List<double> _zPositionList = new List<double>();
        private readonly List<PidData> _pidList = new List<PidData>();
        /// <summary>
        /// Starts at 10 and changes only through the SensitivityLevel setter; the auto set sweep
        /// writes Kp directly without updating it.
        /// </summary>
        private int _checkLevel = 10;
        private DeviceControl _deviceControl;
        private ZfsAxes _zfsAxes;
        private FollowState _followState;
        private bool _isCollectingOver;

        private  void CollectData(object o, EventArgs e)
        {
            // While an auto set runs, one Z position is recorded per tick until eleven are held.
            // Once the auto set has stopped, the handler finishes on its next tick without
            // recording.
            if (this.IsInAutoSet)
            {
                this._zPositionList.Add(this._zfsAxes.CurrentZ);
                if (this._zPositionList.Count < 11)
                {
                    return;
                }
            }
            // Signals the waiting task and unregisters the handler, so a later ready event has to
            // register it again.
            this._isCollectingOver = true;
            Console.WriteLine("CollectData Finished");
            DeviceTimer20.Instance.RemoveElapsedEventHandler(this.CollectData);
        }

        private bool ProcessData()
        {
            // Fewer than eleven samples count as unstable, which ends the sweep.
            if (this._zPositionList.Count < 11)
            {
                this._zPositionList.Clear();
                return false;
            }
            double waveValue = 0;
            // Samples 5 to 8 are judged, and the sum of their absolute deviations from their mean
            // must stay below 0.03. For example, 1.00, 1.01, 0.99 and 1.00 give a sum of 0.02 and
            // pass.
            var data1 = this._zPositionList[5];
            var data2 = this._zPositionList[6];
            var data3 = this._zPositionList[7];
            var data4 = this._zPositionList[8];
            var avgValue = (data1+data2+data3+data4)/4;
            waveValue += Math.Abs(data1 - avgValue);
            waveValue += Math.Abs(data2 - avgValue);
            waveValue += Math.Abs(data3 - avgValue);
            waveValue += Math.Abs(data4 - avgValue);
            bool isStabile = false;
            Console.WriteLine(" waveValue:" + waveValue + "data1:" + data1 + "data2:" + data2 + "data3:" + data3 + "data4:" + data4);
            if (waveValue < 0.03)
            {
                isStabile = true;
            }

            // Cleared after every evaluation, so the next level starts with an empty buffer.
            this._zPositionList.Clear();
            return isStabile;
        }
        public void StartAutoSet()
        {
            // A referenced Z axis is required; otherwise the warning is logged and nothing starts.
            if (!this._zfsAxes.IsZRefered)
            {
                ZfsLog.ShowEvent("o.zfs", LogLevel.Error, Resources.Log_Warning_ZAxisMustBackOrg);
                return;
            }
            var ret = this.InitializeLevel();
            if (false == ret)
            {
                return;
            }

            // Runs on a task, so the 50 ms polls and 800 ms pauses do not block the caller.
            Action action = () =>
                {
                    this.IsInAutoSet = true;
                    PidData lastPidData = null;

                    foreach (var pidData in this._pidList)
                    {
                        this._isCollectingOver = false;
                        this.SetPidParameter(pidData);
                        System.Console.WriteLine(string.Format("pidData:{0}", pidData.Kp));
                        this._deviceControl.OpenOrCloseFollowing = true;
                        // Waits up to 100 polls of 50 ms. Once following reports ready, the
                        // counter jumps to 80, leaving at most 20 more polls before the wait for
                        // this level ends.
                        for(int i = 0; i < 100; ++i)
                        {
                            if (this._followState.FollowReadyWithoutFiltration)
                            {
                                if (i < 80)
                                {
                                    i = 80;
                                }
                            }
                            if (this._isCollectingOver || this.IsInAutoSet == false)
                            {
                                this._isCollectingOver = false;
                                break;
                            }
                            Thread.Sleep(50);
                        }
                        Console.WriteLine("关闭随动");
                        this._deviceControl.OpenOrCloseFollowing = false;
                        // The pause after switching following off comes before ProcessData reads
                        // the samples.
                        Thread.Sleep(800);
                        Console.WriteLine("处理数据");
                        var isStabile = this.ProcessData();

                        // The unstable level is not kept. If the first level fails, lastPidData
                        // stays null and Kp remains at that first tried value.
                        if (isStabile == false)
                        {
                            Console.WriteLine("!isStabile");
                            break;
                        }

                        lastPidData = pidData;
                        if (false == this.IsInAutoSet)
                        {
                            Console.WriteLine("!IsInAutoSet)");
                            break;
                        }
                    }

                    if (lastPidData != null)
                    {
                        this.SetPidParameter(lastPidData);
                    }
                    this._deviceControl.OpenOrCloseFollowing = false;
                    this.IsInAutoSet = false;
                };
            Task task = new Task(action);
            task.Start();
        }

        public void StopAutoSet()
        {
            // The task's wait loop and level loop both check this flag, so the sweep ends once the
            // current level is evaluated, and it restores the last stable Kp.
            this.IsInAutoSet = false;
            this._deviceControl.OpenOrCloseFollowing = false;
        }
    }

    /// <summary>
    /// The gain set for one level; only Kp is filled and applied here.
    /// </summary>
    public class PidData
    {
        public int Kp;
        public int Ki;
        public int Kd;
    }
}
