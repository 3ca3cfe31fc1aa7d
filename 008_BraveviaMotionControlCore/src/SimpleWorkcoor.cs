/*
 * Implements a single work coordinate system, always G54, over a channel's axes. Per axis it keeps
 * a work offset and a shared public offset; their sum is the work origin in machine coordinates. A
 * work coordinate is the axis position minus that origin. Every per-axis array is allocated in
 * Initialize from the owner's axis count, so per-axis methods need Initialize first and an index
 * that CheckIndex accepts. Calls that ask for another work coordinate type throw. Work offsets are
 * also exposed as parameters. Limits and their enabled flags are only stored here; nothing in this
 * class applies them to positions.
 */
using System;
using Bravevia.MotionControl.Core.Properties;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 单一坐标系统类
    /// </summary>
    public class SimpleWorkcoor : MCAbstractComponent<Channel>, ICoor, IWorkcoorLimit, IMCReadInstruction
    {
        private double[] orign;
        private double[] workcoor;

        /// <summary>
        /// Shared offset added to every axis origin on top of the work offset.
        /// </summary>
        private double[] publicOffset;
        /// <summary>
        /// Per-axis G54 offset; this is the value exposed as the "G54Offset" parameters.
        /// </summary>
        private double[] workcoorOffset;

        /// <summary>
        /// Limits and flags start at false and 0 after Initialize. With both limits at 0,
        /// SetLowerLimit(5) throws because 5 &gt;= 0, while SetLowerLimit(-10) and then
        /// SetUpperLimit(500) succeed.
        /// </summary>
        private bool[] isCheckedLimit;
        private double[] lowerLimit;
        private double[] upperLimit;

        /// <summary>
        /// 创建一个默认名称的坐标管理器
        /// </summary>
        public SimpleWorkcoor()
            : this(string.Empty)
        {

        }

        /// <summary>
        /// 创建一个指定名称的坐标管理器
        /// </summary>
        /// <param name="name">坐标系名称</param>
        public SimpleWorkcoor(string name)
        {
            // Name also names the parameter category that Initialize creates.
            Name = name;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            //初始化偏移的大小
            int length = Owner.Axes.Length;

            // All arrays take the owner's axis count and start at zero, so the origin starts at 0
            // for every axis.
            workcoorOffset = new double[length];
            publicOffset = new double[length];

            orign = new double[length];
            workcoor = new double[length];

            isCheckedLimit = new bool[length];
            lowerLimit = new double[length];
            upperLimit = new double[length];

            ParameterCategoryNode typeNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);

            for (int i = 0; i < length; i++)
            {
                // Copying the loop variable gives each closure its own axis index.
                int index = i;
                AbstractAxis axis = Owner.Owner.Axes[index];

                // The key is "G54Offset" plus the axis description; an axis described "X" gives
                // "G54OffsetX". The getter and setter go through Get/SetWorkcoorOffset, so
                // parameter writes get the index check and the NaN rejection.
                typeNode.CreateParamterNode<double>("G54Offset" + axis.Description, ParameterUnit.Length, () => 
                { 
                    return GetWorkcoorOffset(index); 
                }, (d) => 
                { 
                    SetWorkcoorOffset(index, d); 
                },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = "G54" + Resources.Parameter_WookOffset_Name + axis.Description,
                        Desc = "G54" + Resources.Parameter_WookOffset_Desc + axis.Description,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager
                    };
                });
            }

            // The base initialization runs after the arrays and parameter nodes exist.
            base.Initialize();
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void Configure()
        {
           
        }

        /// <summary>
        /// 坐标偏置值发生变化时发生
        /// </summary>
        public event EventHandler<EventArgs> WorkcoorOffsetChanged;
        /// <summary>
        /// 触发坐标偏置值发生变化事件
        /// </summary>
        protected void RaiseWorkcoorOffsetChanged()
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            EventHandler<EventArgs> handler = WorkcoorOffsetChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 工件坐标类型发生变化时发生
        /// </summary>
        public event EventHandler<EventArgs> WorkcoorTypeChanged;
        /// <summary>
        /// 触发工件坐标类型发生变化时事件
        /// </summary>
        protected void RaiseWorkcoorTypeChange()
        {
            EventHandler<EventArgs> handler = WorkcoorTypeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Valid indices run from 0 to the owner's axis count minus one; the arrays were sized from
        /// that same count in Initialize.
        /// </summary>
        private void CheckIndex(int index)
        {
            if (index < 0 || index >= Owner.Axes.Length)
            {
                throw new ArgumentOutOfRangeException(Resources.Exception_IndexOutOfRange);
            }
        }

        #region ICoor接口

        /// <summary>
        /// 获取或设置工件坐标类型
        /// </summary>
        public WorkcoorType WorkcoorType
        {
            get
            {
                // Only G54 exists here, and any attempt to set another type throws.
                return WorkcoorType.G54;
            }
            set
            {
                throw new Exception(Resources.Exception_SimpleModeDontSupportAction);
            }
        }

        /// <summary>
        /// 指令处理：单一坐标系统只有G54，工件坐标系指令不改变它
        /// </summary>
        public bool Process(IntPtr commandPtr)
        {
            // Reports success without reading the command, because no instruction can change the
            // single coordinate system.
            return true;
        }

        /// <summary>
        /// 获取工件零点(机床坐标)
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回工件零点</returns>
        public double GetOrign(int index)
        {
            CheckIndex(index);
            // Origin equals work offset plus public offset; 100 and 5 give 105.
            return workcoorOffset[index] + publicOffset[index];
        }

        /// <summary>
        /// 设置工件零点(机床坐标)
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">工件零点</param>
        public void SetOrign(int index, double value)
        {
            CheckIndex(index);
            // NaN is ignored and the previous offset is kept.
            if (double.IsNaN(value))
            {
                return;
            }

            // The new offset is the value minus the public offset, so GetOrign returns value; a
            // value of 105 with a public offset of 5 gives 100.
            workcoorOffset[index] = value - publicOffset[index];
        }

        /// <summary>
        /// 获取指定轴的工件坐标
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回指定轴的工件坐标</returns>
        public double GetWorkcoor(int index)
        {
            CheckIndex(index);
            // Position minus both offsets; a position of 150 with offsets 100 and 5 gives 45.
            return Owner.Axes[index].Position - workcoorOffset[index] - publicOffset[index];
        }

        /// <summary>
        /// 设置指定轴的工件坐标
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetWorkcoor(int index, double value)
        {
            CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }

            // Solves for the work offset so that GetWorkcoor returns value at the current
            // position. Position 150, public offset 5 and value 45 give an offset of 100.
            workcoorOffset[index] = Owner.Axes[index].Position - publicOffset[index] - value;
        }

        /// <summary>
        /// 设置工件坐标零点坐标
        /// </summary>
        /// <param name="offset">工件零点</param>
        /// <param name="workcoorType">工件坐标类型</param>
        public void SetWorkcoor(double[] offset, WorkcoorType workcoorType)
        {
            // Setting offsets for a chosen coordinate type is not supported in this mode.
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }

        /// <summary>
        /// 获取指定轴的共用坐标偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回共用坐标偏置值</returns>
        public double GetPublicOffset(int index)
        {
            CheckIndex(index);
            return publicOffset[index];
        }

        /// <summary>
        /// 设置指定轴的共有坐标偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">共有坐标偏移</param>
        public void SetPublicOffset(int index, double value)
        {
            CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }

            // Changing the public offset shifts this axis's origin and work coordinate while the
            // work offset stays the same.
            publicOffset[index] = value;
        }

        /// <summary>
        /// 获取指定轴的工件坐标偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回指定轴的工件坐标偏移</returns>
        public double GetWorkcoorOffset(int index)
        {
            CheckIndex(index);
            return workcoorOffset[index];
        }

        /// <summary>
        /// 设置指定轴的工件坐标偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">偏置值</param>
        public void SetWorkcoorOffset(int index, double value)
        {
            CheckIndex(index);
            if (double.IsNaN(value))
            {
                return;
            }

            // Stored directly, unlike SetOrign, which first subtracts the public offset.
            workcoorOffset[index] = value;
        }

        public void SetWorkcoorOffset(double[] offset, WorkcoorType workcoorType)
        {
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }

        public double[] GetWorkcoorOffset(WorkcoorType workcoorType)
        {
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }

        /// <summary>
        /// 将机床坐标列表转换成指定工件坐标的工件坐标列表
        /// </summary>
        /// <param name="machCoor">机床坐标</param>
        /// <returns></returns>
        public double[] MachCoorToWorkCoor(double[] machCoor)
        {
            // Converts each axis using GetOrign. NaN entries pass through unchanged, so callers
            // can mark axes to leave out. The input needs at least one entry per axis. Machine 150
            // with origin 105 gives 45.
            double[] workCoor = new double[Owner.Axes.Length];

            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (double.IsNaN(machCoor[i]))
                {
                    workCoor[i] = double.NaN;
                }
                else
                {
                    workCoor[i] = machCoor[i] - GetOrign(i);
                }
            }

            return workCoor;
        }

        /// <summary>
        /// 将指定的工件坐标转换成机床坐标
        /// </summary>
        /// <param name="workCoor">工件坐标</param>
        /// <returns></returns>
        public double[] WorkCoorToMachCoor(double[] workCoor)
        {
            // Inverse of MachCoorToWorkCoor; work 45 with origin 105 gives 150, and NaN still
            // passes through.
            double[] machCoor = new double[Owner.Axes.Length];

            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (double.IsNaN(workCoor[i]))
                {
                    machCoor[i] = double.NaN;
                }
                else
                {
                    machCoor[i] = workCoor[i] + GetOrign(i);
                }

            }

            return machCoor;
        }

        /// <summary>
        /// Each overload that names a coordinate type throws in this mode.
        /// </summary>
        public double[] MachCoorToWorkCoor(double[] machCoor, WorkcoorType workcoorType)
        {
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }

        public double[] WorkCoorToMachCoor(double[] workCoor, WorkcoorType workcoorType)
        {
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }

        public double[] MachCoorToWorkCoor(WorkcoorType workcoorType)
        {
            throw new NotImplementedException(Resources.Exception_SimpleModeDontSupportAction);
        }


        #endregion

        #region IWorkcoorLimit接口
        /// <summary>
        /// 获取指定轴的工件坐标下限
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回指定工作坐标下限值</returns>
        public double GetLowerLimit(int index)
        {
            CheckIndex(index);
            return lowerLimit[index];
        }
        /// <summary>
        /// 设置指定轴的工件坐标下限
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">坐标下线值</param>
        public void SetLowerLimit(int index, double value)
        {
            CheckIndex(index);

            // The lower limit must be strictly below the current upper limit; a value equal to it
            // throws too.
            if (value >= upperLimit[index])
            {
                throw new Exception(Resources.Exception_IndexOutOfRangeError);
            }

            // Setting the same value again does nothing.
            if (value == lowerLimit[index])
            {
                return;
            }
           
            lowerLimit[index] = value;    
        }

        /// <summary>
        /// 获取指定轴的工件坐标上限
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回坐标上限</returns>
        public double GetUpperLimit(int index)
        {
            CheckIndex(index);
            return upperLimit[index];
        }

        /// <summary>
        /// 设置指定轴的工件坐标上限
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">坐标上限值</param>
        public void SetUpperLimit(int index, double value)
        {
            CheckIndex(index);

            // The upper limit must be strictly above the current lower limit, mirroring
            // SetLowerLimit.
            if (value <= lowerLimit[index])
            {
                throw new Exception(Resources.Exception_IndexOutOfRangeError);
            }

            if (value == upperLimit[index])
            {
                return;
            }

            upperLimit[index] = value;
        }

        /// <summary>
        /// 获取指定轴工件坐标限图是否激活
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns></returns>
        public bool GetIsCheckedLimit(int index)
        {
            CheckIndex(index);
            return isCheckedLimit[index];
        }

        /// <summary>
        /// 设置工件坐标限位是否激活
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">激活标示</param>
        public void SetIsCheckedLimit(int index, bool value)
        {
            CheckIndex(index);

            // Setting the same flag again does nothing.
            if (value == isCheckedLimit[index])
            {
                return;
            }

            isCheckedLimit[index] = value;
        }
        #endregion
    }
}
