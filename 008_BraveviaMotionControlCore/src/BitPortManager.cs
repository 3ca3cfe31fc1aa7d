/*
 * Gathers the input and output port components registered under the kernel's port-manager add-in
 * path and forwards their value-change events as its own. Ports can be looked up by index, by
 * asking each component in turn, or by name, by scanning every port. Configure hooks Scan to the
 * owner's multimedia timer, so every IBitPort is updated on each tick. Initialize also publishes
 * the AlarmPointCount state parameter.
 */
using System;
using Bravevia.Utility;
using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    public class BitPortManager : AbstractBitPortManager
    {
        internal InputPort inputPort;
        internal OutputPort outputPort;

        public BitPortManager()
            : this(string.Empty)
        {

        }

        public BitPortManager(string name)
        {
            Name = name;
        }

        public override void Initialize()
        {
            var paths = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/Kernel/PortManager",false);
            foreach (var path in paths)
            {
                // Add-ins that do not build as a port-manager component are skipped; if several
                // InputPort or OutputPort components are found, the last one of each kind is kept,
                // but all of them are added as components.
                var component = MCRuntime.Instance.AddIns.BuildAddIn(path) as MCAbstractComponent<AbstractBitPortManager>;
                if (component == null)
                {
                    continue;
                }
                if (component is InputPort)
                {
                    inputPort = component as InputPort;
                }
                else if (component is OutputPort)
                {
                    outputPort = component as OutputPort;
                }
                AddComponent(component);
            }
            outputPort.BitPortValueChanged += BitValueChanged;
            inputPort.BitPortValueChanged += BitValueChanged;
            DefaultInBitPort = inputPort.DefaultBitPort as IInBitPort;
            DefaultOutBitPort = outputPort.DefaultBitPort as IOutBitPort;

            
            var nameSpace = MCRuntime.Instance.DataManager.State.Create(this.Name);
            nameSpace.CreateParamterNode<int>("AlarmPointCount",
                () =>
                {
                    // A negative stored count is reported as 0, while the stored value itself is
                    // left unchanged.
                    return this.AlarmPortCount >= 0 ? this.AlarmPortCount : 0;
                },
                (d) =>
                {
                    this.AlarmPortCount = d;
                });
            base.Initialize();
        }

        protected void BitValueChanged(object sender, BitStateChangedEventAgrs e)
        {
            OnBitPortValueChangedNotify(e);
        }

        public override void Configure()
        {
            //添加定时更新输入IO值
            Owner.MultimediaTimer.Elapsed += Scan;
            base.Configure();
        }


        public override bool IsValidPort(int index)
        {
            //检查是否存在端口
            return IsInBitPort(index) || IsOutBitPort(index);
        }


        public override bool IsInBitPort(int index)
        {
            return inputPort.IsValidPort(index);
        }

        public override bool IsOutBitPort(int index)
        {
            return outputPort.IsValidPort(index);
        }

        /// <summary>
        /// 获取系统状态量
        /// </summary>
        public override bool GetBitValue(int index)
        {
            // An unknown index reads as false instead of failing.
            var port = GetBitPort(index);
            if (port == null)
            {
                return false;
            }
            return port.Value;
        }

        public override void SetBitValue(int index, bool value)
        {
            var port = GetBitPort(index);
            if (port == null)
            {
                return;
            }
            // Writes to input ports are silently ignored, and only output ports take the value.
            if (port is IInBitPort)
            {
                return;
            }
            port.Value = value;
        }

        public override IMCBitPort GetBitPort(int index)
        {
            // Components are asked in order, and the first one that returns a port for the index
            // wins.
            foreach (var port in this.Components)
            {
                var bitPortComponent = port as IBitPortComponent;
                if (bitPortComponent == null)
                {
                    continue;
                }
                var bitport = bitPortComponent.GetBitPort(index);
                if (bitport != null)
                {
                    return bitport;
                }
            }
            return null;
        }

        public override IMCBitPort GetBitPort(string portName)
        {
            // The lookup is a linear scan through the enumerator, and the first port whose KeyName
            // matches exactly, with case counted, is returned.
            foreach (var port in this)
            {
                if (portName == port.KeyName)
                {
                    return port;
                }
            }
            return null;
        }

        public override bool IsValidPort(string portName)
        {
            //检查是否存在端口
            IMCBitPort port = GetBitPort(portName);
            if (port == null)
                return false;
            else
                return true;
        }

        public override bool IsInBitPort(string portName)
        {
            IMCBitPort port = GetBitPort(portName);
            if (port == null)
                return false;
            // A port that is not an IBitPort counts as neither input nor output here.
            var inOutPort = port as IBitPort;
            if (inOutPort == null)
                return false;
            else
                return !inOutPort.IsOutputPort;
        }

        public override bool IsOutBitPort(string portName)
        {
            IMCBitPort port = GetBitPort(portName);
            if (port == null)
                return false;
            // Unlike IsInBitPort, this requires the IOutBitPort interface, not only IBitPort.
            var inOutPort = port as IOutBitPort;
            if (inOutPort == null)
                return false;
            else
                return inOutPort.IsOutputPort;
        }

        /// <summary>
        /// Flattens the ports of every bit-port component in component order and skips null
        /// entries.
        /// </summary>
        public override IEnumerator<IMCBitPort> GetEnumerator()
        {
            foreach (var component in Components)
            {
                var bitPortComponent = component as IBitPortComponent;
                if (bitPortComponent == null)
                {
                    continue;
                }
                foreach (var port in bitPortComponent)
                {
                    if (port == null)
                    {
                        continue;
                    }
                    yield return port;
                }
            }
        }

        protected virtual void Scan(object sender, EventArgs e) 
        {
            foreach (var port in this)
            {
                // Only ports that implement IBitPort get Update called; other port types are not
                // refreshed.
                var inport = port as IBitPort;
                if (inport != null)
                {
                    inport.Update();
                }
            }
        }

    }
}
