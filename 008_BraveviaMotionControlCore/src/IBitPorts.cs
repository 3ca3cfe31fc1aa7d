using System;
using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 位端口。
    /// </summary>
    public interface IMCBitPort
    {
        /// <summary>
        /// 端口索引。
        /// </summary>
        int Index { get; }

        /// <summary>
        /// 端口名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 端口关键字名称。
        /// </summary>
        string KeyName { get; }

        /// <summary>
        /// 端口值。
        /// </summary>
        bool Value { get; set; }

        /// <summary>
        /// 端口值变化。
        /// </summary>
        event EventHandler<BitStateChangedEventAgrs> ValueChanged;
    }

    /// <summary>
    /// 板卡位端口。
    /// </summary>
    public interface IBitPort : IMCBitPort
    {
        /// <summary>
        /// 端口在所属端口组中的内部索引。
        /// </summary>
        int InnerIndex { get; }

        /// <summary>
        /// 是否为输出端口。
        /// </summary>
        bool IsOutputPort { get; }

        /// <summary>
        /// 极性。
        /// </summary>
        bool Polarity { get; set; }

        /// <summary>
        /// 是否处于测试状态。
        /// </summary>
        bool IsTested { get; set; }

        /// <summary>
        /// 测试值。
        /// </summary>
        bool TestValue { get; set; }

        /// <summary>
        /// 初始化。
        /// </summary>
        void Initialize();

        /// <summary>
        /// 刷新端口值。
        /// </summary>
        void Update();
    }

    /// <summary>
    /// 输入位端口。
    /// </summary>
    public interface IInBitPort : IBitPort
    {
        /// <summary>
        /// 是否屏蔽输入信号。
        /// </summary>
        bool ShieldedSignal { get; set; }
    }

    /// <summary>
    /// 输出位端口。
    /// </summary>
    public interface IOutBitPort : IBitPort
    {
    }

    /// <summary>
    /// 支持准备值的位端口。
    /// </summary>
    public interface IBitPortPreparationSet
    {
        /// <summary>
        /// 是否启用准备值。
        /// </summary>
        bool EnablePreparation { get; set; }

        /// <summary>
        /// 准备值。
        /// </summary>
        bool PreparationValue { get; set; }

        /// <summary>
        /// 实际值。
        /// </summary>
        bool ActualValue { get; set; }
    }

    /// <summary>
    /// 可测试的位端口。
    /// </summary>
    public interface IBitPortTest
    {
        /// <summary>
        /// 是否处于测试状态。
        /// </summary>
        bool IsTested { get; set; }

        /// <summary>
        /// 测试值。
        /// </summary>
        bool TestValue { get; set; }
    }

    /// <summary>
    /// 带描述的位端口。
    /// </summary>
    public interface IBitPortDescription
    {
    }

    /// <summary>
    /// 位端口组。
    /// </summary>
    public interface IBitPortComponent
    {
        /// <summary>
        /// 枚举端口组中的位端口。
        /// </summary>
        IEnumerator<IMCBitPort> GetEnumerator();

        /// <summary>
        /// 按索引获取位端口，不存在时返回 null。
        /// </summary>
        IMCBitPort GetBitPort(int index);

        /// <summary>
        /// 按关键字名称获取位端口，不存在时返回 null。
        /// </summary>
        IMCBitPort GetBitPort(string portName);
    }

    /// <summary>
    /// 端口诊断采样。
    /// </summary>
    public interface IPortAnalyze
    {
        /// <summary>
        /// 是否正在采样。
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// 采样的端口。
        /// </summary>
        PortInfo[] Ports { get; }

        /// <summary>
        /// 采样间隔。
        /// </summary>
        int SampleInterval { get; set; }

        /// <summary>
        /// 开始采样。
        /// </summary>
        void Start();

        /// <summary>
        /// 停止采样。
        /// </summary>
        void Stop();
    }
}
