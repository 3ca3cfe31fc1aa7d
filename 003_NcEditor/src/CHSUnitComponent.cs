/*
 * Watches the bit port named HSReady on every multimedia timer tick. On each off-to-on edge, while
 * the task found at the configured path is entered, it calls GWorkcoor.SetWorkcoor for the channel
 * axis that matches the component named Axis. Build may replace the default task path from the
 * TaskPath attribute. Initialize then resolves the port, axis, offset object and task and works
 * out the axis index, and Configure and UnInitialize attach and detach the timer handler. The only
 * state the handler writes between ticks is m_bLastReady, and it does nothing useful until Build,
 * Initialize and Configure have run in that order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    /// <summary>
    /// 高速确定卡输入单元功能主组件 
    /// </summary>
    /// <remarks>
    /// 作为对象池、日志组件及数据交换组件的主组件
    /// </remarks>
    public unsafe partial class CHSUnitComponent : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// 高速确定卡输入单元功能主组件
        /// </summary>
        /// <remarks>
        /// 生成高速确定卡输入单元功能主组件实例时调用，无数据初始化功能。
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public CHSUnitComponent()
        {
            // The flag stays false if any assignment below throws, so the finally block disposes
            // the partly built base object before the exception leaves the constructor.
            bool bBuildFinished = false;
            try
            {
                m_pZClearZeroPort = null;
                m_pGWorkcoor = null;
                m_pAxis = null;
                m_strTaskPath = "/Kernel0/Channel0/TaskReal0";
                m_nAxisIndex = 0;

                bBuildFinished = true;
            }
            finally
            {
                if (false == bBuildFinished)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// 重载析构函数,释放线程
        /// </summary>
        /// <remarks>
        /// 原型EspHsuChannel，2011/07/02
        /// </remarks>
        /// <returns>无</returns>
        ~CHSUnitComponent()
        {
            // The finalizer passes false, and both branches of Dispose hand that flag straight on
            // to the base class.
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bUndisposed_)
        {
            if (bUndisposed_ == true)
            {
                try
                {

                }
                finally
                {
                    base.Dispose(bUndisposed_);
                }
            }
            else
            {
                try
                {

                }
                finally
                {
                    base.Dispose(bUndisposed_);
                }
            }
        }

        /// <summary>
        /// 生成高速确定卡输入单元功能主组件对象
        /// </summary>
        /// <param name="addInType_">组件参数</param> 
        /// <param name="buildError_">出错信息</param> 
        /// <returns>成功与否。成功：true，失败：false。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string strTaskPath = addInType_.Element.GetAttribute("TaskPath");
            // An empty attribute keeps the default path set in the constructor.
            if (strTaskPath.Length > 0)
            {
                m_strTaskPath = strTaskPath;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 初始化高速确定卡输入单元功能主组件
        /// </summary>
        /// <remarks>
        /// 初始化组件，确定卡输入端口、工件坐标偏置对象和物理轴。
        /// </remarks>
        /// <returns>无</returns>
        public override void Initialize()
        {
            m_pZClearZeroPort = RefBitPortManager.GetBitPort("HSReady");
            m_pAxis = RefComponentManager.GetComponent<PhysicalAxis>("Axis");
            m_pGWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("GWorkcoor");
            // The task is resolved here rather than in the constructor because _GetTaskMotion
            // reads m_strTaskPath, which Build may have replaced.
            m_pTask = this._GetTaskMotion();

            // Linear search for m_pAxis in Owner.Axes; if it isn't found, the index ends equal to
            // Axes.Length, which the timer handler rejects. Example: Axes [X, Y, Z] with m_pAxis
            // being Z gives 2, and an empty array leaves 0, which already equals the length.
            m_nAxisIndex = 0;
            if (m_nAxisIndex < Owner.Axes.Length)
            {
                while (m_pAxis != Owner.Axes[m_nAxisIndex])
                {
                    ++m_nAxisIndex;
                    if (m_nAxisIndex >= Owner.Axes.Length)
                        break;
                }
            }

            base.Initialize();
        }

        /// <summary>
        /// 完成组件配置
        /// </summary>
        /// <remarks>
        /// 添加多媒体定时器。
        /// </remarks>
        /// <returns>无</returns>
        public override void Configure()
        {
            // 为开始多媒体定时器事件添加委托
            Owner.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        /// <summary>
        /// 关闭高速确定卡输入单元功能主组件
        /// </summary>
        /// <remarks>
        /// 在安全与控制器断开，停止任务进程时调用，移除回调事件句柄。
        /// </remarks>
        /// <returns>无</returns>
        public override void UnInitialize()
        {
            // 为结束多媒体定时器事件移除委托
            Owner.Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);

            // The handler is detached before the base shutdown. Removing a freshly created
            // EventHandler still works because delegates compare equal when their target and
            // method match.
            base.UnInitialize();
        }

        /// <summary>
        /// 加工中高速单元的就绪信号打开时，Z轴当前位置设为工件零点
        /// </summary>
        protected void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Rising-edge detection: the offset is set only on the tick where the port goes from
            // off to on, not on every tick it stays on. A missing port counts as off.
            bool bReady = m_pZClearZeroPort != null && m_pZClearZeroPort.Value;
            // Every reference must be resolved, the task must report IsEntered, and the axis index
            // must be in range; Initialize leaves it equal to Axes.Length when the axis wasn't
            // found.
            if (bReady && !m_bLastReady && m_pGWorkcoor != null && m_pTask != null && m_pTask.IsEntered && m_nAxisIndex < Owner.Axes.Length)
            {
                m_pGWorkcoor.SetWorkcoor(m_nAxisIndex, 0);
            }
            // This is updated on every tick, including ticks where the guard fails. So an edge
            // that arrives while the task isn't entered is consumed and won't fire later while the
            // port stays on.
            m_bLastReady = bReady;
        }

        private bool m_bLastReady;

        /// <summary>
        /// 初始化任务组件
        /// </summary>
        /// <remarks>
        /// 检查任务进程组件是否存在。
        /// </remarks>
        /// <returns>任务组件对象</returns>
        protected ITaskMotion _GetTaskMotion()
        {
            // Without a runtime instance the task stays null, and the timer handler then never
            // acts.
            if (MCRuntime.Instance == null)
                return null;

            return MCRuntime.Instance.GetComponent<ITaskMotion>(m_strTaskPath);
        }

        /// <summary>
        /// 端口对象
        /// </summary>
        protected IMCBitPort m_pZClearZeroPort;
        /// <summary>
        /// 物理轴对象
        /// </summary>
        protected PhysicalAxis m_pAxis;
        /// <summary>
        /// 工件坐标偏置对象
        /// </summary>
        protected GWorkcoor m_pGWorkcoor;
        /// <summary>
        /// 任务进程对象
        /// </summary>
        protected ITaskMotion m_pTask;
        /// <summary>
        /// 任务进程路经
        /// </summary>
        protected string m_strTaskPath;
        /// <summary>
        /// 轴号
        /// </summary>
        protected int m_nAxisIndex;
    }
}
