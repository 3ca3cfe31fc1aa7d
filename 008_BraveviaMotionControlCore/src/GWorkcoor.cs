/*
 * Keeps per-axis work-coordinate offsets for six selectable coordinate systems, plus a shared
 * public offset and an optional external offset taken from an ICoorOffset component, and uses them
 * to convert between machine and work positions. The origin of an axis is the sum of the offset of
 * the selected system, the public offset and the external offset, and every conversion adds or
 * subtracts that same sum. Setters check values against ±100000, skip NaN entries, and raise
 * WorkcoorOffsetChanged and then WorkcoorOffsetChangedLog. InitializeParameter exposes limits,
 * offsets, the selected system and the current work positions as parameter nodes. Initialize must
 * run before any other member, since it sizes every array from the owner's axis count.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using Bravevia.Utility;
    using Bravevia.MotionControl.Core.Properties;

    /// <summary>
    /// Component owned by a Channel; every per-axis array has one entry per entry of Owner.Axes,
    /// and each index passes through CheckIndex or a loop bounded by that length.
    /// </summary>
    public class GWorkcoor : MCAbstractComponent<Channel>, ICoor, IWorkcoorLimit, IMCReadInstruction
    {
        /// <summary>
        /// Cached on first read by the CoorOffset property; while it stays null the external offset
        /// is treated as 0.
        /// </summary>
        private ICoorOffset coorOffset;
        private WorkcoorType workcoorType;
        /// <summary>
        /// Indexed [axis, (int)WorkcoorType], with six columns, one per selectable coordinate
        /// system.
        /// </summary>
        private double[,] workcoorOffset;
        /// <summary>
        /// One entry per axis, added to the origin whichever coordinate system is selected.
        /// </summary>
        private double[] publicOffset;
        /// <summary>
        /// Per-axis flag and bounds stored and served as parameters; nothing in this class compares
        /// positions with them.
        /// </summary>
        private bool[] isCheckedLimit;
        private double[] lowerLimit;
        private double[] upperLimit;

        public event EventHandler<EventArgs> WorkcoorOffsetChanged;
        public event EventHandler<OffsetChangedArgs> WorkcoorOffsetChangedLog;
        public event EventHandler<EventArgs> WorkcoorTypeChanged;

        public GWorkcoor() : this(string.Empty) { }

        public GWorkcoor(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Looks the component up by the name "CoorOffset" on first access and keeps it; a null
        /// result is not cached, so the lookup is repeated on the next access.
        /// </summary>
        private ICoorOffset CoorOffset
        {
            get
            {
                if (this.coorOffset == null)
                {
                    this.coorOffset = this.RefComponentManager.GetComponent<ICoorOffset>("CoorOffset", false);
                }

                return this.coorOffset;
            }
        }

        public bool IsShowModifyLog { get; set; }

        /// <summary>
        /// Per-axis offset from the external component, added on top of the work and public offsets
        /// in every conversion; returns 0 when no such component is found.
        /// </summary>
        protected virtual double GetOtherCoorOffset(int index)
        {
            this.CheckIndex(index);
            if (this.CoorOffset == null)
            {
                return 0;
            }
            return this.CoorOffset.GetOffset(index);
        }

        /// <summary>
        /// Allocates all state sized by the owner's axis count, selects G54, and sets the default
        /// limits of -1000 and 1000 with checking off before the parameter nodes that read these
        /// arrays are created.
        /// </summary>
        public override void Initialize()
        {
            int numOfAxes = this.Owner.Axes.Length;
            int coorTypeCount = 6;

            this.workcoorType = WorkcoorType.G54;
            this.workcoorOffset = new double[numOfAxes, coorTypeCount];
            this.publicOffset = new double[numOfAxes];
            this.isCheckedLimit = new bool[numOfAxes];
            this.lowerLimit = new double[numOfAxes];
            this.upperLimit = new double[numOfAxes];

            // Limits are seeded here because SetLowerLimit and SetUpperLimit compare against the
            // opposite bound, which would otherwise start at 0 and reject most values.
            for (int index = 0; index < numOfAxes; index++)
            {
                this.isCheckedLimit[index] = false;
                this.lowerLimit[index] = -1000;
                this.upperLimit[index] = 1000;
            }
            // Parameter nodes are registered only after the arrays exist, since their getters and
            // setters index into them.
            this.InitializeParameter();

            base.Initialize();
        }

        /// <summary>
        /// Registers parameter, dynamic and state nodes under a category named after this
        /// component; each node name joins a prefix with the axis description, so axes with the
        /// same description give nodes with the same name.
        /// </summary>
        public virtual void InitializeParameter()
        {
            int numOfAxes = this.Owner.Axes.Length;
            int coorTypeCount = 6;
            ParameterCategoryNode workcoorCategory = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            for (int axis = 0; axis < numOfAxes; axis++)
            {
                // A C# for-loop variable is shared across iterations, so each lambda captures this
                // per-iteration copy; capturing axis directly would make every closure use the
                // final value.
                int index = axis;
                // The setter delegate goes through SetLowerLimit with its range and ordering
                // checks, while the third delegate writes the array directly without any check.
                workcoorCategory.CreateParamterNode<double>("LowerLimit" + this.Owner.Axes[index].Description,
                ParameterUnit.Length,
                () => this.GetLowerLimit(index),
                d => this.SetLowerLimit(index, d),
                d => this.lowerLimit[index] = d,
                () => new ParameterProperty()
                {
                    Name = Resources.Parameter_WoorCoorLowerLimit_Name + this.Owner.Axes[index].Description,
                    Desc = string.Format(Resources.Parameter_WoorCoorLowerLimit_Desc, this.Owner.Axes[index].Description),
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer
                });
                workcoorCategory.CreateParamterNode<double>("UpperLimit" + this.Owner.Axes[index].Description,
                ParameterUnit.Length,
                () => this.GetUpperLimit(index),
                d => this.SetUpperLimit(index, d),
                d => this.upperLimit[index] = d,
                () => new ParameterProperty()
                {
                    Name = Resources.Parameter_WoorCoorUpperLimit_Name + this.Owner.Axes[index].Description,
                    Desc = string.Format(Resources.Parameter_WoorCoorUpperLimit_Desc, this.Owner.Axes[index].Description),
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer
                });
                workcoorCategory.CreateParamterNode<bool>("IsCheckedLimit" + this.Owner.Axes[index].Description,
                ParameterUnit.None,
                () => this.GetIsCheckedLimit(index),
                d => this.SetIsCheckedLimit(index, d),
                d => this.isCheckedLimit[index] = d,
                () => new ParameterProperty()
                {
                    Name = Resources.Parameter_IsCheckWookCoorLimit_Name + this.Owner.Axes[index].Description,
                    Desc = Resources.Parameter_IsCheckWookCoorLimit_Desc + this.Owner.Axes[index].Description,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer
                });
                // Unlike the limit nodes, this node supplies no direct-write delegate, so every
                // write passes through SetPublicOffset and raises both change events.
                workcoorCategory.CreateParamterNode<double>("PublicOffset" + this.Owner.Axes[index].Description,
                ParameterUnit.Length,
                () => this.GetPublicOffset(index),
                d => this.SetPublicOffset(index, d),
                () => new ParameterProperty()
                {
                    Name = Resources.Parameter_PublicOffset_Name,
                    Desc = Resources.Parameter_PublicOffset_Desc + this.Owner.Axes[index].Description,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer
                });
            }
            // Name order must match the integer order of WorkcoorType, because the loop below
            // casts 0..5 to the enum and labels each with the name at the same position.
            string[] workcoorTypeNames = { "G54", "G55", "G56", "G57", "G58", "G59" };
            for (int workcoorType = 0; workcoorType < coorTypeCount; workcoorType++)
            {
                WorkcoorType curr = (WorkcoorType)workcoorType;
                for (int index = 0; index < numOfAxes; index++)
                {
                    // Copies of the loop counters so each closure keeps its own system and axis.
                    int type = workcoorType;
                    int i = index;
                    workcoorCategory.CreateParamterNode<double>(workcoorTypeNames[type] + "Offset" + Owner.Axes[i].Description,
                    ParameterUnit.Length,
                    () => this.GetWorkcoorOffset(curr)[i],
                    d =>
                    {
                        // Builds an all-NaN vector except at axis i, so
                        // SetWorkcoorOffset(double[], WorkcoorType), which skips NaN entries,
                        // changes only that one axis of that system.
                        double[] value = new double[numOfAxes];
                        for (int n = 0; n < numOfAxes; n++)
                        {
                            value[n] = double.NaN;
                        }

                        value[i] = d;
                        this.SetWorkcoorOffset(value, curr);
                    },
                    () => new ParameterProperty()
                    {
                        Name = Resources.Parameter_WookOffset_Name,
                        Desc = workcoorTypeNames[type] + Resources.Parameter_WookOffset_Desc + Owner.Axes[i].Description,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manufacturer
                    });
                }
            }

            // The selected coordinate system is published as an int in the dynamic data category.
            ParameterCategoryNode dynamicCategory = MCRuntime.Instance.DataManager.Dynamic.Create(this.Name);
            dynamicCategory.CreateParamterNode<int>("WorkcoorType",
            () => (int)this.WorkcoorType,
            d =>
            {
                // Rejects integers outside the enum, e.g. 6 when only six systems numbered 0 to 5
                // exist, with an ArgumentOutOfRangeException instead of storing an invalid column
                // index.
                if (Enum.IsDefined(typeof(WorkcoorType), d))
                {
                    this.WorkcoorType = (WorkcoorType)d;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(Properties.Resources.Exception_ReferenceFrameError);
                }
            }
            );

            // Read-only state nodes reporting the live work position of each axis through
            // GetWorkcoor.
            ParameterCategoryNode stateCategort = MCRuntime.Instance.DataManager.State.Create(this.Name);
            for (int index = 0; index < numOfAxes; index++)
            {
                int i = index;
                stateCategort.CreateParamterNode<double>("CurrentWorkcoor" + this.Owner.Axes[index].Description,
                ParameterUnit.Length,
                () => this.GetWorkcoor(i)
                );
            }

            base.Initialize();
        }

        /// <summary>
        /// Reading CoorOffset forces the component lookup during configuration, and the log handler
        /// is attached so every later offset change can be reported.
        /// </summary>
        public override void Configure()
        {
            ICoorOffset temp = this.CoorOffset;

            this.WorkcoorOffsetChangedLog += this.GWorkcoor_WorkcoorOffsetChangedLog;
        }

        /// <summary>
        /// Formats the changed offsets into one log event; does nothing unless IsShowModifyLog is
        /// true.
        /// </summary>
        void GWorkcoor_WorkcoorOffsetChangedLog(object sender, OffsetChangedArgs e)
        {
            if (!this.IsShowModifyLog)
            {
                return;
            }
            double[] offsets = e.ModifysOffsets;
            string message = string.Empty;
            // Rounds each value to three decimals and separates values with commas, so {1.23456,
            // 2} becomes "1.235,2".
            for (int i = 0; i < offsets.Length; i++)
            {
                if (i == offsets.Length - 1)
                {
                    message += Math.Round(offsets[i], 3);
                }
                else
                {
                    message += Math.Round(offsets[i], 3) + ",";
                }
            }
            // The public-offset constructor of OffsetChangedArgs sets this flag, so public changes
            // use their own message, which does not include the coordinate system.
            if (e.IsPublicOffsetChanged)
            {
                Log.ShowEvent("o.coor.offsetchanged", LogLevel.Information,
                    string.Format(Resources.Log_ModifyPublicOffset, message));
            }
            else
            {
                Log.ShowEvent("o.coor.offsetchanged", LogLevel.Information,
                    string.Format(Resources.Log_ModifyWorkcoorOffset, e.WorkcoorType.ToString(), message));
            }
        }

        /// <summary>
        /// Valid indices run from 0 to Owner.Axes.Length - 1; anything else throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected void CheckIndex(int index)
        {
            if (index < 0 || index >= this.Owner.Axes.Length)
            {
                throw new ArgumentOutOfRangeException(Resources.Exception_IndexOutOfRange);
            }
        }

        #region 1.获取/设定当前工件坐标系类别

        /// <summary>
        /// Selects which column of workcoorOffset every current-system method reads and writes.
        /// </summary>
        public WorkcoorType WorkcoorType
        {
            get
            {
                return this.workcoorType;
            }
            set
            {
                // WorkcoorTypeChanged is raised only on a real change; assigning the value already
                // selected is silent.
                if (value != this.workcoorType)
                {
                    this.workcoorType = value;
                    this.RaiseWorkcoorTypeChange();
                }
            }
        }

        /// <summary>
        /// 指令处理：程序选择的工件坐标系（G54～G59）成为当前工件坐标系
        /// </summary>
        public unsafe bool Process(IntPtr commandPtr)
        {
            // Reads the header to decide the command kind; any command other than WorkCoorNo is
            // accepted and ignored.
            CommandHeader* cmd = (CommandHeader*)commandPtr.ToPointer();
            if (cmd->CommandType == CommandType.WorkCoorNo)
            {
                // Goes through the property so a change of system raises WorkcoorTypeChanged; the
                // command number is cast to the enum without range checking.
                this.WorkcoorType = (WorkcoorType)((CommandWorkcoorNo*)cmd)->WorkcoorNo;
            }

            // Returns true for every command, handled or not.
            return true;
        }

        #endregion

        #region 2.获取/设定当前坐标系原点

        /// <summary>
        /// The machine position of the work origin of the selected system, the sum of its work
        /// offset, the public offset and the external offset.
        /// </summary>
        public double GetOrign(int index)
        {
            this.CheckIndex(index);
            return this.workcoorOffset[index, (int)this.workcoorType] + this.publicOffset[index] + GetOtherCoorOffset(index);
        }

        /// <summary>
        /// Sets the origin of the selected system to a machine position; NaN leaves it unchanged.
        /// </summary>
        public void SetOrign(int index, double machine)
        {
            this.CheckIndex(index);
            if (double.IsNaN(machine))
            {
                return;
            }
            // Inverse of GetOrign: machine 107 with public 5 and external 2 stores 100, so
            // GetOrign returns 107 again.
            this.workcoorOffset[index, (int)this.workcoorType] = machine - this.publicOffset[index] - GetOtherCoorOffset(index);
            this.RaiseWorkcoorOffsetChanged();
            this.RaiseWorkcoorOffsetChangedLog(this.WorkcoorType, GetWorkcoorOffset(this.WorkcoorType));
        }

        #endregion

        #region 3.获取当前工件坐标系坐标

        /// <summary>
        /// Work position equals machine position minus all three offsets: position 120, work offset
        /// 100, public 5 and external 2 give 13.
        /// </summary>
        public double GetWorkcoor(int index)
        {
            this.CheckIndex(index);
            return this.Owner.Axes[index].Position - this.workcoorOffset[index, (int)this.workcoorType] -
                this.publicOffset[index] - GetOtherCoorOffset(index);
        }

        /// <summary>
        /// Sets the work offset so the axis reads the given work position at its current machine
        /// position; NaN leaves it unchanged.
        /// </summary>
        public void SetWorkcoor(int index, double value)
        {
            this.CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }
            this.workcoorOffset[index, (int)this.workcoorType] = this.Owner.Axes[index].Position -
                value - this.publicOffset[index] - GetOtherCoorOffset(index);
            this.RaiseWorkcoorOffsetChanged();
            this.RaiseWorkcoorOffsetChangedLog(this.WorkcoorType, GetWorkcoorOffset(this.workcoorType));
        }

        /// <summary>
        /// Like SetWorkcoor(int, double) for several axes and any named system; NaN entries are
        /// skipped, and a range failure throws after earlier axes have already been written.
        /// </summary>
        public void SetWorkcoor(double[] offset, WorkcoorType workcoorType)
        {
            for (int i = 0; i < Owner.Axes.Length; i++)
                {
                    if (!double.IsNaN(offset[i]))
                    {
                        // Axes of type MockRotaryAxis skip the ±100000 range check.
                        if (!(this.Owner.Axes[i] is MockRotaryAxis))
                        {
                            if ((offset[i] < -100000) || (offset[i] > 100000))
                            {
                                throw new ParameterRangeOutOfArgumentException(offset[i], -100000, 100000);
                            }
                        }
                        // Position 120, requested work position 13, public 5 and external 2 give a
                        // stored offset of 100.
                        this.workcoorOffset[i, (int)workcoorType] = this.Owner.Axes[i].Position - offset[i] -
                            this.publicOffset[i] - GetOtherCoorOffset(i);

                    }
                }
            // Both events fire even when every entry was NaN and nothing changed.
            this.RaiseWorkcoorOffsetChanged();
            this.RaiseWorkcoorOffsetChangedLog(workcoorType, GetWorkcoorOffset(workcoorType));
        }

        #endregion

        #region 4.轴的工件坐标系线性偏移量

        public double GetPublicOffset(int index)
        {
            this.CheckIndex(index);
            return this.publicOffset[index];
        }

        /// <summary>
        /// Changes the offset shared by all six systems, so it moves the origin whichever system is
        /// selected.
        /// </summary>
        public void SetPublicOffset(int index, double value)
        {
            this.CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }
            if (!(this.Owner.Axes[index] is MockRotaryAxis))
            {
                if ((value < -100000) || (value > 100000))
                {
                    throw new ParameterRangeOutOfArgumentException(value, -100000, 100000);
                }
            }
            this.publicOffset[index] = value;
            this.RaiseWorkcoorOffsetChanged();
            // Handlers receive the publicOffset array itself, not a copy, and the event carries no
            // coordinate system.
            this.RaiseWorkcoorOffsetChangedLog(this.publicOffset);
        }

        #endregion

        #region 5.获取/设定当前工件坐标系轴的线性偏移量

        public double GetWorkcoorOffset(int index)
        {
            this.CheckIndex(index);
            return this.workcoorOffset[index, (int)this.workcoorType];
        }

        /// <summary>
        /// Writes the raw work offset of the selected system, with no conversion from a work
        /// position; NaN leaves it unchanged.
        /// </summary>
        public void SetWorkcoorOffset(int index, double value)
        {
            this.CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }
            if (!(this.Owner.Axes[index] is MockRotaryAxis))
            {
                if ((value < -100000) || (value > 100000))
                {
                    throw new ParameterRangeOutOfArgumentException(value, -100000, 100000);
                }
            }
            this.workcoorOffset[index, (int)this.workcoorType] = value;
            this.RaiseWorkcoorOffsetChanged();
            this.RaiseWorkcoorOffsetChangedLog(
                this.workcoorType,
                GetWorkcoorOffset(this.workcoorType));
        }

        /// <summary>
        /// Returns a new array copying one column of workcoorOffset, so changes to the result do
        /// not affect stored offsets.
        /// </summary>
        public double[] GetWorkcoorOffset(WorkcoorType workcoorType)
        {
            double[] offset = new double[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                offset[i] = this.workcoorOffset[i, (int)workcoorType];
            }

            return offset;
        }
        /// <summary>
        /// Stores raw offsets for any system, skipping NaN entries; the parameter-node setters rely
        /// on this skip to change a single axis.
        /// </summary>
        public void SetWorkcoorOffset(double[] offset, WorkcoorType workcoorType)
        {
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (!double.IsNaN(offset[i]))
                {
                    if (!(this.Owner.Axes[i] is MockRotaryAxis))
                    {
                        if ((offset[i] < -100000) || (offset[i] > 100000))
                        {
                            throw new ParameterRangeOutOfArgumentException(offset[i], -100000, 100000);
                        }
                    }
                    this.workcoorOffset[i, (int)workcoorType] = offset[i];
                }
            }
            this.RaiseWorkcoorOffsetChanged();
            this.RaiseWorkcoorOffsetChangedLog(
                workcoorType,
                GetWorkcoorOffset(workcoorType));
        }

        #endregion

        #region 6.机械坐标系和当前工件坐标系相互转换

        /// <summary>
        /// Convert using whichever system is selected at the time of the call.
        /// </summary>
        public double[] MachCoorToWorkCoor(double[] machCoor)
        {
            return this.MachCoorToWorkCoor(machCoor, this.workcoorType);
        }

        public double[] WorkCoorToMachCoor(double[] workCoor)
        {
            return this.WorkCoorToMachCoor(workCoor, this.workcoorType);
        }

        #endregion

        #region 7.机械坐标系和任意工件坐标系相互转换

        /// <summary>
        /// Subtracts all three offsets per axis; NaN entries stay NaN, and the input must have at
        /// least one entry per axis.
        /// </summary>
        public double[] MachCoorToWorkCoor(double[] machCoor, WorkcoorType workcoorType)
        {
            double[] workCoor = new double[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (double.IsNaN(machCoor[i]))
                {
                    workCoor[i] = double.NaN;
                    continue;
                }
                workCoor[i] = machCoor[i] - this.workcoorOffset[i, (int)workcoorType] -
                    this.publicOffset[i] - GetOtherCoorOffset(i);
            }

            return workCoor;
        }

        /// <summary>
        /// Exact inverse of MachCoorToWorkCoor: work 13 plus offsets 100, 5 and 2 gives machine
        /// 120.
        /// </summary>
        public double[] WorkCoorToMachCoor(double[] workCoor, WorkcoorType workcoorType)
        {
            double[] machCoor = new double[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (double.IsNaN(workCoor[i]))
                {
                    machCoor[i] = double.NaN;
                    continue;
                }
                machCoor[i] = workCoor[i] + this.workcoorOffset[i, (int)workcoorType] +
                    this.publicOffset[i] + GetOtherCoorOffset(i);
            }

            return machCoor;
        }

        #endregion

        #region 8.获取当前机械坐标相对于新工件坐标所对应的工件坐标

        /// <summary>
        /// Shows where the current machine position would lie in another system without selecting
        /// it, e.g. to preview a switch from G54 to G55.
        /// </summary>
        public double[] MachCoorToWorkCoor(WorkcoorType workcoorType)
        {
            int numOfAxes = this.Owner.Axes.Length;
            double[] machCoor = new double[numOfAxes];
            for (int index = 0; index < numOfAxes; index++)
            {
                machCoor[index] = Owner.Axes[index].Position;
            }
            return this.MachCoorToWorkCoor(machCoor, workcoorType);
        }

        #endregion

        #region 10.工件坐标系偏移量改变通知

        /// <summary>
        /// Event args from this overload carry the coordinate system and leave
        /// IsPublicOffsetChanged false.
        /// </summary>
        protected void RaiseWorkcoorOffsetChangedLog(
            WorkcoorType coorType, double[] offsets
            )
        {
            // Copying the delegate before the null test means an unsubscribe between test and call
            // cannot cause a null invocation.
            EventHandler<OffsetChangedArgs> handler = this.WorkcoorOffsetChangedLog;
            OffsetChangedArgs args = new OffsetChangedArgs(
                coorType, offsets);

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Event args from this overload mark the change as a public-offset change.
        /// </summary>
        protected void RaiseWorkcoorOffsetChangedLog(
            double[] offsets
            )
        {
            EventHandler<OffsetChangedArgs> handler = this.WorkcoorOffsetChangedLog;
            OffsetChangedArgs args = new OffsetChangedArgs(
                offsets);

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Plain notification with empty args; listeners read the new offsets back through the
        /// getters.
        /// </summary>
        protected void RaiseWorkcoorOffsetChanged()
        {
            EventHandler<EventArgs> handler = this.WorkcoorOffsetChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 11.工件坐标系类别改变通知

        /// <summary>
        /// Raised only by the WorkcoorType setter, after the new value is stored.
        /// </summary>
        protected void RaiseWorkcoorTypeChange()
        {
            EventHandler<EventArgs> handler = this.WorkcoorTypeChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 与工件坐标系相关的G代码

        // G92工件坐标系偏移
        private unsafe void G92(double* workcoor)
        {
            // Shifts the selected system so the axes read the given work positions, then applies
            // the same shift to the other five systems: G54 offset 100 becoming 103 adds 3 to
            // G55's 50, giving 53. NaN axes are skipped and keep a shift of 0.
            double* offset = stackalloc double[this.Owner.Axes.Length];
            for (int i = 0; i < this.Owner.Axes.Length; i++)
            {
                if (double.IsNaN(workcoor[i]))
                {
                    continue;
                }
                // Same formula as SetWorkcoor(int, double); offset then holds the change from the
                // old value.
                double local = (this.Owner.Axes[i].Position - workcoor[i]) - this.publicOffset[i] - this.GetOtherCoorOffset(i);
                offset[i] = local - this.workcoorOffset[i, (int)this.workcoorType];
                this.workcoorOffset[i, (int)this.workcoorType] = local;
            }
            // Walks the enum from G54 to G59, relying on those six values being consecutive.
            for (WorkcoorType coorType = WorkcoorType.G54; coorType <= WorkcoorType.G59; coorType++)
            {
                if (coorType != this.workcoorType)
                {
                    for (int i = 0; i < this.Owner.Axes.Length; i++)
                    {
                        this.workcoorOffset[i, (int)coorType] += offset[i];
                    }
                }
            }
        }

        // G92.1工件坐标系偏移量清零
        private unsafe void G921(double* workcoor)
        {
            // Sets the offset of the selected system from the given work positions for each
            // non-NaN axis, leaving the other five systems unchanged.
            for (int i = 0; i < this.Owner.Axes.Length; i++)
            {
                if (!double.IsNaN(workcoor[i]))
                {
                    this.workcoorOffset[i, (int)this.workcoorType] =
                       (this.Owner.Axes[i].Position - workcoor[i]) - this.publicOffset[i] - this.GetOtherCoorOffset(i);
                }
            }
        }

        #endregion

        #region 13.当前轴工件坐标系位置下限

        /// <summary>
        /// Lower bound of the work position for an axis, default -1000 after Initialize.
        /// </summary>
        public double GetLowerLimit(int index)
        {
            this.CheckIndex(index);
            return this.lowerLimit[index];
        }

        /// <summary>
        /// Accepts only values within ±100000 that are strictly below the current upper limit; with
        /// the upper limit at 1000, a value of 1000 throws.
        /// </summary>
        public void SetLowerLimit(int index, double value)
        {
            CheckIndex(index);
            if ((value < -100000) || (value > 100000))
            {
                throw new ParameterRangeOutOfArgumentException(value, -100000, 100000);
            }
            // Strict ordering keeps lower below upper, so widening both bounds may require setting
            // the upper one first.
            if (value >= this.upperLimit[index])
            {
                throw new Exception(Resources.Exception_IndexOutOfRangeError);
            }
            // Writing the value already stored is a no-op.
            if (value == this.lowerLimit[index])
            {
                return;
            }
            this.lowerLimit[index] = value;
        }

        #endregion

        #region 14.当前轴工件坐标系位置上限

        public double GetUpperLimit(int index)
        {
            this.CheckIndex(index);
            return this.upperLimit[index];
        }

        /// <summary>
        /// Mirror of SetLowerLimit: the value must lie within ±100000 and strictly above the
        /// current lower limit.
        /// </summary>
        public void SetUpperLimit(int index, double value)
        {
            this.CheckIndex(index);
            if ((value < -100000) || (value > 100000))
            {
                throw new ParameterRangeOutOfArgumentException(value, -100000, 100000);
            }
            // With the lower limit at -1000, a value of -1000 or lower throws.
            if (value <= this.lowerLimit[index])
            {
                throw new Exception(Resources.Exception_IndexOutOfRangeError);
            }
            if (value == this.upperLimit[index])
            {
                return;
            }
            this.upperLimit[index] = value;
        }

        #endregion

        #region 15.当前轴是否检查工件坐标系位置

        public bool GetIsCheckedLimit(int index)
        {
            this.CheckIndex(index);
            return this.isCheckedLimit[index];
        }

        /// <summary>
        /// Stores the per-axis checking flag; writing the value already stored is a no-op.
        /// </summary>
        public void SetIsCheckedLimit(int index, bool value)
        {
            this.CheckIndex(index);
            if (value == this.isCheckedLimit[index])
            {
                return;
            }
            this.isCheckedLimit[index] = value;
        }

        #endregion
    }

    /// <summary>
    /// Payload of WorkcoorOffsetChangedLog, describing either a work-offset change or a
    /// public-offset change.
    /// </summary>
    public class OffsetChangedArgs : System.EventArgs
    {
        /// <summary>
        /// True only when built by the offsets-only constructor; the log handler picks its message
        /// from it.
        /// </summary>
        public bool IsPublicOffsetChanged = false;

        public double[] ModifysOffsets { get; set; }

        public WorkcoorType WorkcoorType { get; set; }

        /// <summary>
        /// Public-offset form: WorkcoorType keeps its default value and has no meaning here.
        /// </summary>
        public OffsetChangedArgs(double[] offsets)
        {
            this.ModifysOffsets = offsets;
            this.IsPublicOffsetChanged = true;
        }

        /// <summary>
        /// Work-offset form, naming the coordinate system whose offsets are listed.
        /// </summary>
        public OffsetChangedArgs(WorkcoorType coorType, double[] offsets)
        {
            this.WorkcoorType = coorType;
            this.ModifysOffsets = offsets;
        }
    }
}
