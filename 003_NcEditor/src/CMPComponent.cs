/*
 * Keeps a running millisecond total of the time the bit port named MainPort has been on. The total
 * is exposed as MainPortTime in the dynamic data store, as MainPortTime2 in the parameter store,
 * and through the static GetTime. The constructor publishes the object as the static Instance,
 * Initialize resolves the port and registers both nodes, and Configure hooks OnMmTimerElapsed to
 * the multimedia timer. Each tick first merges the two counters to their larger value, then adds
 * the Windows tick count elapsed since the previous tick if the port was on at that tick.
 * UnInitialize unhooks the handler and Dispose clears Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    /// <summary>
    /// 在设备属性管理中，查看此组件信息的组件实现类。
    /// </summary>
    /// <remarks>
    /// 在设备属性管理中，查看自动面板，启动按钮等信息的组件。
    /// </remarks>
    public unsafe class CMPComponent : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <remarks>用以生产进程级组件。此函数被调用时此组件的生命周期已经开始。</remarks>
        /// <returns>无</returns>
        public CMPComponent()
        {
            bool bBuildFinished = false;
            try
            {
                // Set first, so GetTime can read this object as soon as it is constructed. The
                // static field holds a single object, so a later construction replaces it.
                Instance = this;

                m_pMainPort = null;
                m_nMainPortTime = 0;
                m_nMainPortTime2 = 0;

                bBuildFinished = true;
            }
            finally
            {
                if (false == bBuildFinished)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// 获取循环时间
        /// </summary>
        /// <remarks>
        /// 在设备属性管理中，获取设备属性管理组件中的循环时间
        /// </remarks>
        /// <returns>循环时间，单位：ms。</returns>
        protected Int64 GetMainPortTime()
        {
            return m_nMainPortTime;
        }
        protected void SetMainPortTime(Int64 nValue_)
        {
            m_nMainPortTime = nValue_;
        }

        /// <summary>
        /// 获取循环时间
        /// </summary>
        /// <remarks>
        /// 在设备属性管理中，获取设备属性管理组件中的循环时间
        /// </remarks>
        /// <returns>循环时间，单位：ms。</returns>
        protected Int64 GetMainPortTime2()
        {
            return m_nMainPortTime2;
        }
        protected void SetMainPortTime2(Int64 nValue_)
        {
            m_nMainPortTime2 = nValue_;
        }

        /// <summary>
        /// 外部方法,此为制造主信息的正式程序
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <returns>无</returns>
        public static Int64 GetTime()
        {
            // Returns the larger of the two counters, so a value raised through either parameter
            // node is seen even before the next tick merges them. A result of -1 means no instance
            // exists, either never built or already disposed.
            Int64 nMax = (Instance == null) ? -1 : Math.Max(Instance.m_nMainPortTime, Instance.m_nMainPortTime2);

            return nMax;
        }

        /// <summary>
        /// 生成组件实例
        /// </summary>
        /// <remarks>
        /// 根据配置信息生成组件实例。
        /// </remarks>
        /// <param name="addInType_">扩展类型。</param>
        /// <param name="buildError_">[out]生成失败时所给的理由信息。</param>
        /// <returns>生成是否成功完成。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 初始化组件
        /// </summary>
        /// <remarks>继承组件的生命周期管理接口。
        /// 数据初始化。此函数被调用时可取得所有组件实始化函数中设置的公共数据，同时可访问所有子组件。
        /// </remarks>
        /// <returns>无</returns>
        public override void Initialize()
        {
            base.Initialize();

            // The timer handler reads this port's Value on every tick, so it must be resolved
            // before Configure hooks the handler.
            m_pMainPort = RefBitPortManager.GetBitPort("MainPort");

            ParameterManager dataMgr = MCRuntime.Instance.DataManager.Dynamic;
            ParameterCategoryNode cgDynamic = dataMgr.Create(this.Name);
            cgDynamic.CreateParamterNode<Int64>("MainPortTime", ParameterUnit.None, this.GetMainPortTime, this.SetMainPortTime);

            // This is a second node in the parameter store; after each tick that adds time, the
            // handler copies MainPortTime into it.
            ParameterManager paraMgr = MCRuntime.Instance.DataManager.Parameter;
            ParameterCategoryNode cgOption = paraMgr.Create(this.Name);
            cgOption.CreateParamterNode<Int64>("MainPortTime2", ParameterUnit.None, this.GetMainPortTime2, this.SetMainPortTime2);
        }

        /// <summary>
        /// 组件配置
        /// </summary>
        /// <remarks>继承组件的生命周期管理接口。
        /// 当组件进入配置流程时此函数被调用，所有组件均被配置之后组件才真正开始工作。此时可访问其它组件。
        /// </remarks>
        /// <returns>无</returns>
        public override void Configure()
        {
            Owner.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        /// <summary>
        /// 关闭组件
        /// </summary>
        /// <remarks>继承组件的生命周期管理接口。
        /// 在安全与控制器断开，停止任务进程时此函数被调用。组件在此函数中清理启动后新建立的数据。由于组件没有被关闭可以认为组件不会被重新初始化。
        /// </remarks>
        /// <returns>无</returns>
        public override void UnInitialize()
        {
            Owner.Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);

            base.UnInitialize();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        /// <remarks>用户自定义析构操作。此函数被调用时此组件的生命周期已经完成。
        /// </remarks>
        ~CMPComponent()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bUndisposed_)
        {
            if (bUndisposed_ == true)
            {
                try
                {
                    // Cleared in both dispose paths so GetTime returns -1 once this component is
                    // gone.
                    Instance = null;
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
                    Instance = null;
                }
                finally
                {
                    base.Dispose(bUndisposed_);
                }
            }
        }

        /// <summary>
        /// 定时器回调函数
        /// </summary>
        /// <remarks>定时器回调函数</remarks>
        /// <param name="sender_">此定时器对象</param>
        /// <param name="e_">定时器触发事件信息</param>
        /// <returns>无</returns>
        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Merge step: after these two comparisons both counters hold the larger of their
            // values. Example: 100 and 150 both become 150, and 200 and 150 both become 200.
            Int64 nMainPortTime1 = m_nMainPortTime2;
            if (m_nMainPortTime < nMainPortTime1)
                m_nMainPortTime = nMainPortTime1;

            Int64 nMainPortTime2 = m_nMainPortTime;
            if (nMainPortTime1 < nMainPortTime2)
                m_nMainPortTime2 = nMainPortTime2;

            // GetTickCount is the Windows millisecond counter since boot, a 32-bit value that
            // wraps about every 49.7 days.
            Int64 nCurrentTime = GetTickCount();
            // A zero in s_nLastTickCount means the port was off at the previous tick, or this is
            // the first tick, so no time is added.
            if (s_nLastTickCount != 0)
            {
                Int64 nIncTime = nCurrentTime - s_nLastTickCount;
                // Wrap correction: a last tick of 4294967040 and a current tick of 256 give
                // -4294966784, and adding 2^32 gives 512 ms.
                if (nIncTime < 0)
                    nIncTime += 0x100000000L;
                m_nMainPortTime += nIncTime;
                // Copied so the parameter-store counter follows the dynamic one.
                m_nMainPortTime2 = m_nMainPortTime;
            }

            // The current tick is kept only while the port is on, and the span to the next tick is
            // then counted. So time accrues for each interval that begins with the port on.
            if (m_pMainPort.Value)
                s_nLastTickCount = nCurrentTime;
            else
                s_nLastTickCount = 0;
        }

        [DllImport("kernel32.dll")]
        private static extern uint GetTickCount();

        /// <summary>
        /// 主端口上次开启时的系统计时
        /// </summary>
        private static Int64 s_nLastTickCount;

        /// <summary>
        /// 进程级实例对象
        /// </summary>
        public static CMPComponent Instance = null;

        /// <summary>
        /// 主端口实例
        /// </summary>
        protected IMCBitPort m_pMainPort;
        /// <summary>
        /// 主端口上次开启的runCpp在线信息
        /// </summary>
        protected Int64 m_nMainPortTime;
        /// <summary>
        /// 主端口上次开启的runCpp离线信息
        /// </summary>
        protected Int64 m_nMainPortTime2;
    }
}
