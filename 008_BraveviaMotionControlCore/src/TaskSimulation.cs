/*
 * Runs the owner task in simulation mode, then puts the machine back the way it was. On entry it
 * saves each axis position and the code pointer, locks the channel and starts the task, leaving at
 * once if the start fails. On leaving it waits for the upward FIFO to drain, restores positions
 * and the code pointer, and returns the task to machining and Idle. Initialize must run first,
 * because it allocates the per-axis position array.
 */
using Bravevia.MotionControl.Core.Properties;
using System.Threading;
using System;

namespace Bravevia.MotionControl.Core
{
    public class TaskSimulation : AbstractTaskMotionWithSelection
    {
        private double[] _savePostion;   //保存各轴运动前的位置

        /// <summary>
        /// 保存轴的位置
        /// </summary>
        /// <param name="axis">轴编号</param>
        /// <param name="postion">位置值</param>
        public void SetSavePostion(int axis, double postion)
        {
            // Interlocked is used so that reading and writing a double stays atomic between
            // threads.
            Interlocked.Exchange(ref _savePostion[axis], postion);
        }

        public double GetSavePostion(int axis)
        {
            // A compare-exchange of 0 with 0 never changes the value; it only returns it
            // atomically.
            return Interlocked.CompareExchange(ref _savePostion[axis], 0, 0);
        }

        private long saveCodePosition;  //保存码道指针的位置

        public long SaveCodePosition
        {
            get { return Interlocked.CompareExchange(ref saveCodePosition, 0, 0); }
            set { Interlocked.Exchange(ref saveCodePosition, value); }
        }

        public TaskSimulation()
            : this(string.Empty)
        {

        }

        public TaskSimulation(string name)
        {
            this.Name = name;
        }

        public override string Description
        {
            get
            {
                return Resources.TaskState_Simulation;
            }
        }

        public override void Initialize()
        {
            // One slot per owner axis; the setters and getters use the same axis index.
            _savePostion = new double[Owner.Axes.Length];
            base.Initialize();
        }

        //进入仿真状态时只进行程序级模式锁定，不进行仿真程序路径修改，因为有可能是在JOG时进入
        protected override void OnEntered(object sender, EventArgs e)
        {
            base.OnEntered(sender, e);

            // Positions are saved and the lock and simulation mode are set before the start; a
            // failed start leaves again through the normal path.
            OnPreparStartSimulation();
            bool started = OwnerTask.Start();
            if (!started)
            {
                Leave(false);
            }
        }

        protected void OnPreparStartSimulation()
        {
            SaveImportantInfo();

            OwnerTask.SetChannelLock(PromptType.RunSimulation);
            OwnerTask.SetSimulation();
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            // 设备在清除缓冲前已上发的帧仍会移动轴：等读取线程读完（它每毫秒读一次）再恢复
            while (Owner.GetUpChannelFifo().GetCount() > 0)
            {
                // Polls every millisecond until the FIFO is empty, then waits 2 ms more before
                // restoring positions.
                Thread.Sleep(1);
            }
            Thread.Sleep(2);
            //离开时恢复保存的位置
            RestoreImportantInfo();

            base.OnLeft(sender, e);
        }

        private void SaveImportantInfo()
        {
            //保存当前位置 和 初始化Min、Max
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                double postion = Owner.Axes[i].Position;
                SetSavePostion(i, postion);

                // Sets both the minimum and maximum of each axis to its start position.
                Owner.SetMax(i, postion);
                Owner.SetMin(i, postion);

            }

            //保存码道指针
            SaveCodePosition = OwnerTask.CodePosition;
        }

        private void RestoreImportantInfo()
        {
            //恢复轴状态至仿真运动前状态
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                // Positions are restored before the code pointer, machining mode and Idle state.
                Owner.Axes[i].Position = GetSavePostion(i);
            }

            //恢复码道指针
            OwnerTask.CodePosition = SaveCodePosition;

            OwnerTask.SetMachining();
            OwnerTask.SetChannelIdle();
        }
    }
}
