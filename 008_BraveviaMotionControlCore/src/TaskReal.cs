/*
 * Real machining motion for a channel. It reads optional start and stop G-code strings from its
 * add-in element and inserts them, or default strings, around the program. On entry it starts the
 * Task and leaves abnormally if the start fails. Resume restarts from the Task's current code
 * position as a selection run. Reset locks the channel and begins an abnormal leave. A file unload
 * resets the code position, the work count and the per-axis limits.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Xml;
    using Bravevia.Utility;

    /// <remarks
    /// 机床正常的加工程序运行
    /// 部分协议：
    /// 1。自动把映射文件配置运行状态设置为加工状态
    /// 2。自动把状态解析中的运动指令传递给通道状态的运动支持层
    /// 3。自动在接收到加工程序语句的执行信号后把后面一行加工程序数据通过运动协议的方式传递给机床
    /// 4。在指令执行过程中可以进行暂停状态，因而可以实现指令集的命令停止行
    /// 5。这个类任务是完成机床状态指令集的MF2接口的基本协议的绑定实现。
    /// 6。收到复位信号，清除合法的运动支持层的命令行
    /// </remarks
    public class TaskReal : AbstractTaskMotionWithSelection, ITaskReal
    {
        #region 构造

        public TaskReal()
            : this(string.Empty)
        {
        }

        public TaskReal(string name)
        {
            Name = name;
        }

        #endregion

        #region 属性

        /// <remarks
        /// 状态描述
        /// </remarks
        public override string Description
        {
            get
            {
                return Properties.Resources.TaskState_Real;
            }
        }

        /// <remarks
        /// 判断当前的TaskReal是否处于恢复加工工程中
        /// </remarks
        public bool IsResuming
        {
            get;
            protected set;
        }

        /// <remarks
        /// 自定义加工开始G指令
        /// </remarks
        public string StartGCode { get; set; }

        /// <remarks
        /// 自定义加工结束G指令
        /// </remarks
        public string StopGCode { get; set; }
        #endregion

        #region 方法

        /// <remarks
        /// 1。初始化Configuration
        /// </remarks
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                XmlElement element = addInType.Element;

                // XmlElement.GetAttribute returns an empty string for an absent attribute, so an
                // absent setting later falls back to the default strings. Exceptions are reported
                // through buildError with a false result.
                StartGCode = element.GetAttribute("StartGCode");
                StopGCode = element.GetAttribute("StopGCode");

                return base.Build(addInType, ref buildError);
            }
            catch (Exception exception)
            {
                buildError = exception.Message;
                return false;
            }

        }

        /// <remarks
        /// 1。绑定运动支持层中Task的加载、和卸载事件，对事件做出响应。
        /// </remarks
        public override void Initialize()
        {
            // base.Initialize must come first: it resolves OwnerTask, which the following
            // subscriptions use.
            base.Initialize();
            OwnerTask.FileLoaded += OwnerTask_FileLoaded;
            OwnerTask.FileUnloaded += OwnerTask_FileUnloaded;

            ParameterCategoryNode stateNode = MCRuntime.Instance.DataManager.State.Create(Name);
            stateNode.CreateParamterNode<bool>("IsResuming", () => IsResuming, d => IsResuming = d);
        }

        /// <remarks
        /// 运动支持层中Task文件被卸载
        /// </remarks
        private void OwnerTask_FileUnloaded(object sender, EventArgs e)
        {
            OwnerTask.CodePosition = 0;
            // Each axis's max and min are both set to its current position, collapsing the
            // recorded range to a point. OnceDistance is zeroed on each pass.
            for (int index = 0; index < Owner.Axes.Length; index++)
            {
                double value = Owner.Axes[index].Position;
                Owner.SetMax(index, value);
                Owner.SetMin(index, value);
                OwnerTask.OnceDistance = 0;
            }

            OwnerTask.WorkCount = 0;
        }

        /// <remarks
        /// 运动支持层中Task文件被加载
        /// </remarks
        private void OwnerTask_FileLoaded(object sender, FileLoadEventAgrs e)
        {
        }

        /// <remarks
        /// 1。通过将运动支持层中的当前设置为DownMotion来触发运动支持层指令集的执行。
        /// </remarks
        protected override void OnEntered(object sender, EventArgs e)
        {
            OwnerTask.VerifyIdle();
            OwnerTask.VerifyFileLoad();

            // base.OnEntered checks the Task, makes this motion current and inserts start and stop
            // code, using either the registered selection or the full file. The Task is then
            // switched to machining and started. A failed start triggers an abnormal Leave.
            base.OnEntered(sender, e);
            OwnerTask.SetMachining();
            bool result = OwnerTask.Start();

            if (!result)
            {
                Leave(false);
            }
        }

        /// <remarks
        /// 离开加工状态的前处理：清除恢复加工标志。
        /// </remarks
        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // IsResuming is cleared before base handling, which also clears IsSelection.
            IsResuming = false;
            base.OnLeaving(sender, e);
        }

        /// <remarks
        /// 退出加工状态
        /// </remarks
        public void Reset()
        {
            // The channel is locked through the Task before the abnormal leave begins.
            OwnerTask.SetChannelLock();
            BeginLeave(false);
        }

        /// <remarks
        /// 重新启动加工过程
        /// </remarks
        public bool Resume()
        {
            OwnerTask.VerifyIdle();
            OwnerTask.VerifyFileLoad();

            // The selection runs from the current code position to the end, so position 1200 with
            // end 5000 gives 1200..5000. IsResuming is set before StartSelection, and the result
            // is always true because StartSelection catches failures.
            long startPos = OwnerTask.CodePosition;
            long endPos = OwnerTask.CodeFileInformation.TaskEndPostion;

            OwnerTask.ClearAllSelection();
            OwnerTask.AddSelection(startPos, endPos);

            IsResuming = true;
            StartSelection();
            return true;

        }

        /// <remarks
        /// 开始加工的特殊G指令
        /// </remarks
        protected override void OnPrepareStart()
        {
            string startCommand = StartGCode;
            string stopCommand = StopGCode;

            // A blank or whitespace setting falls back to the built-in start or stop string.
            if (string.IsNullOrWhiteSpace(StartGCode))
            {
                startCommand = "G65 P\"TASKSTART\"  L1 ";
            }

            if (string.IsNullOrWhiteSpace(StopGCode))
            {
                stopCommand = "G65 P\"TASKEND\" L1 ";
            }

            OwnerTask.InsertCodeParse(startCommand, stopCommand);
        }
        #endregion

        /// <remarks
        /// 选段加工的时候执行的特殊G指令
        /// </remarks
        protected override void OnPrepareStartSelection()
        {
            // Same as OnPrepareStart, used when the entry is a selection run.
            string startCommand = StartGCode;
            string stopCommand = StopGCode;

            if (string.IsNullOrWhiteSpace(StartGCode))
            {
                startCommand = "G65 P\"TASKSTART\"  L1 ";
            }

            if (string.IsNullOrWhiteSpace(StopGCode))
            {
                stopCommand = "G65 P\"TASKEND\" L1 ";
            }

            OwnerTask.InsertCodeParse(startCommand, stopCommand);
        }
    }
}
