/*
 * Samples a fixed number of bit ports of its owning bit port manager on a timer while running.
 * Initialize fills the Ports slots with the manager's first ports and publishes one dynamic string
 * parameter per slot that names its port and can repoint it. Configure hooks the multimedia timer
 * of the manager's owner; each tick counts toward SampleInterval, and when the count is reached
 * every filled slot takes a sample into its buffer. Start clears the buffers and begins sampling,
 * while Stop halts it and keeps the buffers.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 位口分析工具
    /// </summary>
    public class PortAnalyze : MCAbstractComponent<AbstractBitPortManager>, IPortAnalyze, IDisposable
    {
        /// <summary>
        /// 构建一个位口分析工具
        /// </summary>
        public PortAnalyze()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 采样间隔
        /// </summary>
        private int sampleInterval = 20;

        /// <summary>
        /// 构建一个位口分析工具
        /// </summary>
        /// <param name="name">位口分析工具的名字</param>
        public PortAnalyze(string name)
        {
            Name = name;
            
            IsRunning = false;
            // The slot count is fixed here from DiagnosePortsSize, which also caches it in
            // diagnosePortsSize before Initialize reads that field directly.
            Ports = new PortInfo[DiagnosePortsSize];
        }

        /// <summary>
        /// 获取是否正在进行诊断位口
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// 诊断位口个数
        /// </summary>
        private int diagnosePortsSize;

        /// <summary>
        /// 诊断位口个数
        /// </summary>
        public int DiagnosePortsSize
        {
            get 
            {
                // Zero marks the size as not yet read; a non-positive setting falls back to 6, so
                // the cached value is always positive.
                if (diagnosePortsSize == 0)
                {
                    int number = Settings.Default.DiagnosePortsSize;
                    diagnosePortsSize = number > 0 ? number : 6;
                }
                return this.diagnosePortsSize;
            }
        }

        /// <summary>
        /// 端口位口集合
        /// </summary>
        public PortInfo[] Ports { get; set; }

        /// <summary>
        /// 采样间隔
        /// </summary>
        public int SampleInterval
        {
            get
            {
                return this.sampleInterval;
            }
            set
            {
                this.sampleInterval = value;
                // Restarting the tick count makes the new interval count from the next tick.
                this.timerTicks = 0;
            }
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        public override void Initialize()
        {
            AbstractBitPortManager bitPortMng = Owner;

            int i = 0;
            foreach (IMCBitPort port in bitPortMng)
            {
                // Ports are taken in the manager's enumeration order; slots beyond the manager's
                // port count stay null, and Sample and Clear skip them.
                if (i >= this.diagnosePortsSize)
                {
                    break;
                }
                Ports[i] = new PortInfo(port, Owner);
                i++;
            }

            InitializeParameter();
            base.Initialize();
        }

        /// <summary>
        /// 进行参数初始化
        /// </summary>
        private void InitializeParameter()
        {
            ParameterCategoryNode pg = MCRuntime.Instance.DataManager.Dynamic.Create(Name);

            int size = Ports.Length;
            for (int i = 0; i < size; i++)
            {
                // index is copied on each iteration so each closure keeps its own slot number
                // rather than the loop variable's final value.
                int index = i;
                pg.CreateRefParamterNode<string>("BitPortName" + index, () => { return Ports[index] == null ? null : Ports[index].BitPort.KeyName; }, (string p) => 
                {
                    // An unknown name assigns a null port, and the getter then fails when it reads
                    // KeyName. A slot past the manager's ports stays empty.
                    if (Ports[index] == null) return;
                    IMCBitPort port= this.Owner.GetBitPort(p);
                    Ports[index].BitPort = port; 
                });
            }
        }

        /// <summary>
        /// 执行配置
        /// </summary>
        public override void Configure()
        {
            Owner.Owner.MultimediaTimer.Elapsed += OnMultimediaTimerElapsed;
        }

        /// <summary>
        /// 触发多媒体时间器经过事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void OnMultimediaTimerElapsed(object sender, EventArgs e)
        {
            Sample(sender, e);
        }

        /// <summary>
        /// 计时器个数
        /// </summary>
        int timerTicks = 0;

        /// <summary>
        /// 取样
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        public void Sample(object sender, EventArgs e)
        {
            // Example: SampleInterval 20 with a timer interval of 5 gives ticks 4, so ports are
            // sampled on every fourth tick while running. The interval is reread on every call.
            int ticks = SampleInterval / (int)Owner.Owner.MultimediaTimer.Interval;
            if (IsRunning)
            {
                timerTicks++;

                if (timerTicks == ticks)
                {
                    for (int i = 0; i < DiagnosePortsSize; i++)
                    {
                        if (Ports[i] != null) Ports[i].Sample();
                    }
                    
                    timerTicks = 0;
                }
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            // Clear does nothing while running, so it must run before IsRunning is set.
            Clear();
            IsRunning = true;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Buffers are kept, so the samples taken so far stay readable after stopping.
            IsRunning = false;
        }

        /// <summary>
        /// 清空所有缓存
        /// </summary>
        public void Clear()
        {
            if (IsRunning)
            {
                return;
            }

            for (int i = 0; i < this.DiagnosePortsSize; i++)
            {
                if (Ports[i] != null) Ports[i].Buffer.Clear();
            }

        }

        /// <summary>
        /// 把释放防止到Dispose里面
        /// </summary>
        /// <param name="dispose">释放托管</param>
        protected override void Dispose(bool dispose)
        {
            // Sampling is switched off first, so a timer tick arriving during disposal takes no
            // samples.
            IsRunning = false;

            base.Dispose(dispose);
        }
    }
}
