/*
 * Converts between machine positions and work coordinates for one channel. An axis origin is the
 * sum of the offsets of every collected ICoorOffset: those built from add-ins owned by this
 * manager, and those added from references in Configure. Only one of them, the IGCoorOffset kept
 * as Host, is ever written. Setters work out the sum of the other offsets and store the remainder
 * in Host. The class also registers per-axis travel limits as parameters, the work coordinate type
 * as a dynamic value, and current work coordinates as state. It takes coordinate type changes from
 * WorkCoorNo commands.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Collections.Generic;
    using Bravevia.MotionControl.Core.Properties;
    using Bravevia.Utility;

    /// <summary>
    /// 工件坐标管理类
    /// </summary>
    public class WorkcoorManager : MCAbstractComponentCollection<WorkcoorManager, Channel>, ICoorHost, IMCReadInstruction
    {
        /// <summary>
        /// 工件坐标系偏移
        /// </summary>
        private IGCoorOffset Host;

        #region 构造

        /// <summary>
        /// 工件坐标类型
        /// </summary>
        private WorkcoorType workcoorType;

        #endregion

        #region 初始化
        /// <summary>
        /// 初始化WorkcoorManager类的新实例
        /// </summary>
        public WorkcoorManager()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 初始化WorkcoorManager类的新实例
        /// </summary>
        /// <param name="name">工件坐标管理名</param>
        public WorkcoorManager(string name)
        {
            // Name also selects which add-ins BuildComponent takes, and it names the parameter,
            // dynamic and state categories.
            Name = name;
        }      

        /// <summary>
        /// 组件初始化
        /// </summary>
        public override void Initialize()
        {
            // The three limit arrays are sized from the owner's axis count and indexed like
            // Owner.Axes. Each axis starts unchecked, with limits of -1000 and 1000.
            int numOfAxes = Owner.Axes.Length;
            this.isCheckedLimit = new bool[numOfAxes];
            this.lowerLimit = new double[numOfAxes];
            this.upperLimit = new double[numOfAxes];
            for (int i = 0; i < numOfAxes; i++)
            {
                this.isCheckedLimit[i] = false;
                this.lowerLimit[i] = -1000;// 下限初始化
                this.upperLimit[i] = 1000;// 上限初始化
            }

            // 构造组件
            BuildComponent();

            // Names join a prefix to the axis Description, for example LowerLimitX for an axis
            // described as X. The get and set delegates go through GetLowerLimit and SetLowerLimit
            // with their range checks. The third delegate writes the array directly without those
            // checks.
            ParameterCategoryNode parameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);

            for (int i = 0; i < numOfAxes; i++)
            {
                // Copying the loop variable gives each lambda its own axis number. A for loop
                // variable is one variable shared by all iterations, so capturing i would leave
                // every lambda reading numOfAxes.
                int index = i;

                // 参数
                parameter.CreateParamterNode<double>(
                    "LowerLimit" + Owner.Axes[index].Description,                   
                    ParameterUnit.Length,
                    () => { return GetLowerLimit(index); },
                    (d) => { SetLowerLimit(index, d); },
                    (d) => { lowerLimit[index] = d; },
                    () => { return new ParameterProperty()
                     {
                         Name = Resources.Parameter_WoorCoorLowerLimit_Name + Owner.Axes[index].Description,
                         Desc = string.Format(Resources.Parameter_WoorCoorLowerLimit_Desc, Owner.Axes[index].Description),
                         EffectTime = ParameterEffectTime.Load,
                         Level = ParameterLevel.Manager
                     }; },
                         null);

                parameter.CreateParamterNode<double>(
                   "UpperLimit" + Owner.Axes[index].Description,                   
                   ParameterUnit.Length,
                   () => { return GetUpperLimit(index); },
                   (d) => { SetUpperLimit(index, d); },
                   (d) => { upperLimit[index] = d; },
                   () => { return new ParameterProperty()
                   {
                       Name = Resources.Parameter_WoorCoorUpperLimit_Name + Owner.Axes[index].Description,
                       Desc = string.Format(Resources.Parameter_WoorCoorUpperLimit_Desc, Owner.Axes[index].Description),
                       EffectTime = ParameterEffectTime.Load,
                       Level = ParameterLevel.Manager
                   }; },
                        null);


                // The check flag follows the same pattern, with a bool value and no unit.
                parameter.CreateParamterNode<bool>(
                   "IsCheckedLimit" + Owner.Axes[index].Description,
                   ParameterUnit.None,
                   () => { return GetIsCheckedLimit(index); },
                   (d) => { SetIsCheckedLimit(index, d); },
                   (d) => { isCheckedLimit[index] = d; },
                   () => { return new ParameterProperty()
                   {
                       Name = Resources.Parameter_IsCheckWookCoorLimit_Name + Owner.Axes[index].Description,
                       Desc = Resources.Parameter_IsCheckWookCoorLimit_Desc + Owner.Axes[index].Description,
                       EffectTime = ParameterEffectTime.Load,
                       Level = ParameterLevel.Manager
                   }; },
                        null);
            }

            // The setter of the work coordinate type accepts only defined WorkcoorType values and
            // throws ArgumentOutOfRangeException for any other number.
            ParameterCategoryNode dynamicNode = MCRuntime.Instance.DataManager.Dynamic.Create(Name);

            // 工件坐标类型参数
            dynamicNode.CreateParamterNode<int>(
                "WorkcoorType",
                () => { return (int)WorkcoorType; },
                (d) =>
                {
                    if (Enum.IsDefined(typeof(WorkcoorType), d))
                    {
                        this.WorkcoorType = (WorkcoorType)d;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(Resources.Exception_ReferenceFrameError);
                    }
                });

            // State nodes are read-only: each returns GetWorkcoor for its axis, which is the axis
            // position minus the summed origin.
            ParameterCategoryNode stateNode = MCRuntime.Instance.DataManager.State.Create(Name);

            // 注册参数
            for (int i = 0; i < numOfAxes; i++)
            {
                int index = i;
                // 状态
                stateNode.CreateParamterNode<double>(
                    "CurrentWorkcoor" + Owner.Axes[index].Description,
                    ParameterUnit.Length,
                    () => { return GetWorkcoor(index); });
            }

            // Base initialization runs last, after the add-in components are built and all nodes
            // are registered.
            base.Initialize();
        }
        #endregion

        #region private 方法

        /// <summary>
        /// 根据插件配置信息构造组件系统
        /// </summary>
        private void BuildComponent()
        {
            // Only add-ins whose OwnerName equals this manager's Name are built. Results that are
            // not MCAbstractComponent<WorkcoorManager> are skipped.
            List<IAddInType> list = MCRuntime.Instance.AddIns.GetAddInTypes(@"/NcStudio/Runtime/Kernel/Channel/Workcoor", false);

            foreach (var item in list)
            {
                if (item.Element.Attributes["OwnerName"].Value != Name)
                {
                    continue;
                }

                MCAbstractComponent<WorkcoorManager> component = MCRuntime.Instance.AddIns.BuildAddIn(item) as MCAbstractComponent<WorkcoorManager>;

                if (null == component)
                    continue;

                // An IGCoorOffset becomes Host, which is the last one built if there are several,
                // and it also counts towards the origin like any ICoorOffset. Every built
                // component is added as a child, whether or not it is an offset.
                if (component is IGCoorOffset)
                {
                    Host = component as IGCoorOffset;
                    // 工件坐标系偏移建立

                    this.coorOffsets.Add(component as ICoorOffset);
                }
                else if (component is ICoorOffset)
                {
                    this.coorOffsets.Add(component as ICoorOffset);
                }

                this.AddComponent(component);
            }
        }
        #endregion

        /// <summary>
        /// All offsets that make up the origin. GetOrign only sums them, so their order does not
        /// matter.
        /// </summary>
        private List<ICoorOffset> coorOffsets = new List<ICoorOffset>();

        /// <summary>
        /// 组件配置
        /// </summary>
        public override void Configure()
        {
            // Referenced components that implement ICoorOffset are appended to those built in
            // BuildComponent; a null result is skipped.
            ICoorOffset refComponent;
            // 添加引用组件
            foreach (var item in this.RefComponentManager.RefDataDictionary)
            {
                refComponent = this.RefComponentManager.GetComponent<ICoorOffset>(item.Key, false);
                if (null != refComponent)
                {
                    this.coorOffsets.Add(refComponent);
                }
            }

        }

        /// <summary>
        /// 检测轴索引
        /// </summary>
        /// <param name="index"></param>
        public void VerifyIndex(int index)
        {
            // Valid indexes run from 0 to the axis count minus one.
            if (index < 0 || index >= this.Owner.Axes.Length)
            {
                throw new ArgumentOutOfRangeException(Resources.Exception_IndexOutOfRange);
            }
        }

        #region 机床坐标与工件坐标转换接口

        /// <summary>
        /// 获取指定轴工件坐标系的原点值
        /// </summary>
        /// <param name="index">工件坐标原点</param>
        /// <returns>偏移值</returns>
        public double GetOrign(int index)
        {
            VerifyIndex(index);

            // With no offsets the origin is 0. Example: offsets of 10 and 2.5 give 12.5.
            double result = 0;

            foreach (ICoorOffset coorOffset in coorOffsets)
            {
                result += coorOffset.GetOffset(index);
            }

            return result;
        }

        /// <summary>
        /// 设置指定轴工件坐标系的原点值
        /// </summary>
        /// <param name="index">工件坐标原点</param>
        /// <param name="machine">工件坐标原点机床坐标系对应值</param>
        public void SetOrign(int index, double machine)
        {
            VerifyIndex(index);

            double orign = GetOrign(index);

            double preValue = Host.GetOffset(index);

            // This is the sum of every offset except Host's. Example: Host 10, another offset 2.5
            // and machine 50 give origin 12.5 and mergedPreValue 2.5, so Host is set to 47.5 and
            // the new origin is 50. This relies on Host appearing in coorOffsets once, as
            // BuildComponent adds it.
            double mergedPreValue = orign - preValue;

            Host.SetOffset(index, machine - mergedPreValue);
        }

        /// <summary>
        /// 获取工件坐标值
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>工件坐标值</returns>
        public double GetWorkcoor(int index)
        {
            VerifyIndex(index);
            // Example: position 100 with origin 12.5 reads 87.5.
            return Owner.Axes[index].Position - GetOrign(index);
        }

        /// <summary>
        /// 设置工件坐标值
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="value">值</param>
        public void SetWorkcoor(int index, double value)
        {
            VerifyIndex(index);
            double orign = GetOrign(index);
            double preValue = Host.GetOffset(index);

            double mergedPreValue = orign - preValue;

            // Host is chosen so the new origin is the position minus value. Example: position 100,
            // value 20 and other offsets of 2.5 make Host 77.5 and the origin 80, so GetWorkcoor
            // then reads 20.
            Host.SetOffset(index, Owner.Axes[index].Position - value - mergedPreValue);
        }

        /// <summary>
        /// 机床坐标-->基准工件坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="machCoor">机床坐标值</param>
        /// <returns>规定的工件坐标下的坐标值</returns>
        public double MachcoorToWorkcoor(int index, double machCoor)
        {
            // Uses the current type, as set by a WorkCoorNo command or the dynamic parameter.
            return MachcoorToWorkcoor(index, machCoor, this.workcoorType);
        }

        /// <summary>
        /// 基准工件坐标-->机床坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="workCoor">基准工件坐标</param>
        /// <returns>机床坐标</returns>
        public double WorkcoorToMachcoor(int index, double workCoor)
        {
            return WorkcoorToMachcoor(index, workCoor, this.workcoorType);
        }

        /// <summary>
        /// 机床坐标-->规定的工件坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="machCoor">机床坐标</param>
        /// <param name="workcoorType">坐标系</param>
        /// <returns>规定的工件坐标系下的坐标值</returns>
        public double MachcoorToWorkcoor(int index, double machCoor, WorkcoorType workcoorType)
        {
            double orign = GetOrign(index);
            double preValue = Host.GetOffset(index);

            double mergedPreValue = orign - preValue;
            // Host's present offset is replaced by its offset for the requested type, while the
            // other offsets stay. Example: machine 100, other offsets 2.5 and a type offset of 30
            // give 67.5.
            return machCoor - mergedPreValue - Host.GetOffset(index, workcoorType);
        }

        /// <summary>
        /// 指定的工件坐标-->机床坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="workCoor">工件坐标</param>
        /// <param name="workcoorType">工件坐标类型</param>
        /// <returns>机床坐标</returns>
        public double WorkcoorToMachcoor(int index, double workCoor, WorkcoorType workcoorType)
        {
            double orign = GetOrign(index);
            double preValue = Host.GetOffset(index);

            double mergedPreValue = orign - preValue;

            // Inverse of MachcoorToWorkcoor: with the same numbers, 30 + 67.5 + 2.5 gives back
            // 100.
            return Host.GetOffset(index, workcoorType) + workCoor + mergedPreValue;
        }


        /// <summary>
        /// 获取指定工件坐标下的当前工件坐标值
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="workcoorType"></param>
        /// <returns>工件坐标系下的工件坐标值</returns>
        public double GetWorkcoor(int index, WorkcoorType workcoorType)
        {
            return MachcoorToWorkcoor(index, Owner.Axes[index].Position, workcoorType);
        }

        #endregion

        #region 工件坐标系类型管理信号的处理

        /// <summary>
        /// 工件坐标系类型改变事件
        /// </summary>
        public event EventHandler<EventArgs> WorkcoorTypeChanged;

        /// <summary>
        /// 指令处理
        /// </summary>
        /// <param name="commandPtr">指令数据块</param>
        /// <returns>true成功，false失败</returns>
        public unsafe bool Process(IntPtr commandPtr)
        {
            // 组件处理
            foreach (var item in InternalComponents)
            {
                // Child components see the command first. The first one that returns false stops
                // processing, and this manager's own handling is skipped.
                IMCReadInstruction component = item as IMCReadInstruction; // 指令处理组件

                if (null != component && !component.Process(commandPtr))
                {
                    return false;
                }
            }

            // 自己的处理
            CommandHeader* cmd = (CommandHeader*)commandPtr.ToPointer();

            // 不处理
            if (cmd->CommandType != CommandType.WorkCoorNo)
            {
                // Commands of any other type pass through as handled.
                return true;
            }

            // 接到指令一条工件坐标系类型改变
            CommandWorkcoorNo* changeCmd = (CommandWorkcoorNo*)cmd;
            // The setter raises WorkcoorTypeChanged when the type differs, and the explicit call
            // raises it again, so listeners hear it even when the number is unchanged.
            this.WorkcoorType = (WorkcoorType)changeCmd->WorkcoorNo;            
            OnRaiseWorkcoorTypeChanged();

            return true;
        }

        /// <summary>
        /// 工件坐标系类型改变
        /// </summary>
        public WorkcoorType WorkcoorType
        {
            get
            {
                return this.workcoorType;
            }
            set
            {
                // Setting the same type does nothing and raises no event.
                if (value == this.workcoorType)
                {
                    return;
                }
                this.workcoorType = value;
                OnRaiseWorkcoorTypeChanged();
            }
        }
        /// <summary>
        /// 工件坐标系切换
        /// </summary>
        protected void OnRaiseWorkcoorTypeChanged()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler<EventArgs> handler = WorkcoorTypeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
        #region 行程限位检查

        /// <summary>
        /// 行程检查
        /// </summary>
        private bool[] isCheckedLimit;

        /// <summary>
        /// 行程下限
        /// </summary>
        private double[] lowerLimit;

        /// <summary>
        /// 行程上限
        /// </summary>
        private double[] upperLimit;

        /// <summary>
        /// 获取指定轴行程下限值
        /// </summary>
        /// <param name="index">键值</param>
        /// <returns>下限值</returns>
        public double GetLowerLimit(int index)
        {
            this.VerifyIndex(index);
            return this.lowerLimit[index];
        }

        /// <summary>
        /// 设置指定轴行程下限值
        /// </summary>
        /// <param name="index">键值</param>
        /// <param name="value">下限值</param>
        public void SetLowerLimit(int index, double value)
        {
            this.VerifyIndex(index);

            // The lower limit must stay strictly below the upper one: with an upper limit of 1000,
            // a value of 1000 throws and 999.9 is stored. An equal value returns without change.
            if (value >= this.upperLimit[index])
            {
                throw new Exception(Resources.Exception_IndexOutOfRangeError);
            }

            if (value == this.lowerLimit[index])
            {
                return;
            }

            this.lowerLimit[index] = value;
        }

        /// <summary>
        /// 获取指定轴行程上限值
        /// </summary>
        /// <param name="index">键值</param>
        /// <returns>上限值</returns>
        public double GetUpperLimit(int index)
        {
            VerifyIndex(index);
            return this.upperLimit[index];
        }

        /// <summary>
        /// 设置指定轴行程上限值
        /// </summary>
        /// <param name="index">键值</param>
        /// <param name="value">上限值</param>
        public void SetUpperLimit(int index, double value)
        {
            VerifyIndex(index);
            // Mirror of SetLowerLimit: the value must be strictly above the lower limit, and an
            // equal value changes nothing.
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

        /// <summary>
        /// 获取指定轴是否检测行程
        /// </summary>
        /// <param name="index">键值</param>        
        public bool GetIsCheckedLimit(int index)
        {
            VerifyIndex(index);
            return this.isCheckedLimit[index];
        }

        /// <summary>
        /// 设置指定轴是否检测行程
        /// </summary>
        /// <param name="index">键值</param>
        /// <param name="value">值</param>
        public void SetIsCheckedLimit(int index, bool value)
        {
            VerifyIndex(index);
            // An unchanged value returns early; otherwise the flag is stored.
            if (value == this.isCheckedLimit[index])
            {
                return;
            }

            this.isCheckedLimit[index] = value;
        }

        #endregion

    }
}
