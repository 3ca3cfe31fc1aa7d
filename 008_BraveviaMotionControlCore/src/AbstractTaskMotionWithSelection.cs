/*
 * Adds section machining to the Task-driven motion. A range of program lines is mapped to Task
 * positions and registered with the Task, and the lines are kept in LineNoFrom and LineNoTo.
 * StartSelection sets IsSelection before Enter, so OnEntered keeps the registered range. A plain
 * Enter instead replaces all selections with the whole file. IsSelection is cleared again when the
 * motion leaves.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.IO;
    using Bravevia.Utility;

    public abstract class AbstractTaskMotionWithSelection : AbstractTaskMotion, ISelectionTaskMotion
    {
        #region 属性
        public long LineNoFrom
        {
            get;
            set;
        }

        /// <remarks
        /// 结束行
        /// </remarks
        public long LineNoTo
        {
            get;
            set;
        }
        #endregion

        #region 方法

        public override void Initialize()
        {
            // LineNoFrom, LineNoTo and IsSelection are published as state nodes under this
            // motion's Name, before base initialization.
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.State.Create(Name);
            node.CreateParamterNode<long>("LineNoFrom", () => LineNoFrom, d => LineNoFrom = d);
            node.CreateParamterNode<long>("LineNoTo", () => LineNoTo, d => LineNoTo = d);
            node.CreateParamterNode<bool>("IsSelection", () => IsSelection, d => IsSelection = d);

            base.Initialize();
        }

        /// <remarks
        /// 加工的时候如果需要下载置信区域的话放到Task协议中进行
        /// </remarks
        public void AddSelection(long from, long to)
        {
            long beginPos = 0;
            long endPos = 0;
            // UI line numbers are mapped to Task positions, and only the mapped range goes to the
            // Task.
            OwnerTask.CodeFileInformation.SectionMotionUiToTask(from, to, out beginPos, out endPos);
            OwnerTask.AddSelection(beginPos, endPos);
            LineNoFrom = from;
            LineNoTo = to;
        }

        public void ClearSelection(long from, long to)
        {
            long beginPos = 0;
            long endPos = 0;
            OwnerTask.CodeFileInformation.SectionMotionUiToTask(from, to, out beginPos, out endPos);
            OwnerTask.ClearSelection(beginPos, endPos);//清除置信域

            // The recorded lines are reset only when the cleared range is exactly the recorded
            // one.
            if (LineNoFrom == from && LineNoTo == to)
            {
                LineNoFrom = 0;
                LineNoTo = 0;
            }
        }

        public void ClearAllSelection()
        {
            OwnerTask.ClearAllSelection();
            LineNoFrom = 0;
            LineNoTo = 0;
        }

        /// <remarks
        /// 进入手动运动处理： 清除运动支持层的置信域设置。
        /// </remarks
        protected override void OnEntered(object sender, EventArgs e)
        {
            OwnerTask.VerifyIdle();
            OwnerTask.VerifyFileLoad();

            base.OnEntered(sender, e);
            // A selection run keeps the ranges already added. A normal run replaces them with the
            // whole file, from TaskStartPostion to TaskEndPostion.
            if (IsSelection)
            {
                OnPrepareStartSelection();
                return;
            }
            OnPrepareStart();
            OwnerTask.ClearAllSelection();
            OwnerTask.AddSelection(OwnerTask.CodeFileInformation.TaskStartPostion, OwnerTask.CodeFileInformation.TaskEndPostion);
        }

        /// <remarks
        /// 选段加工的时候执行的特殊G指令
        /// </remarks
        protected virtual void OnPrepareStartSelection()
        {
            OwnerTask.InsertCodeParse(string.Empty, string.Empty);
        }

        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            base.OnLeaving(sender, e);
            IsSelection = false;
        }

        public virtual void StartSelection()
        {
            try
            {
                // The flag is set before Enter so OnEntered takes the selection path. If Enter
                // throws, the flag is reset and the exception is not passed on.
                IsSelection = true;
                Enter();
            }
            catch (Exception)
            {
                IsSelection = false;
            }
        }

        public bool IsSelection
        {
            get;
            protected set;
        }

        #endregion
    }
}
