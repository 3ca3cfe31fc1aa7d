/*
 * Declares the contract for a bit-port manager that lives in a component collection. Subclasses
 * find ports by index or by name, read and write bit values, tell input ports from output ports,
 * and enumerate them. They report bit changes by calling OnBitPortValueChangedNotify, which raises
 * BitPortValueChanged.
 */
using System;
using System.Collections.Generic;
namespace Bravevia.MotionControl.Core
{
    public abstract class AbstractBitPortManager : MCAbstractComponentCollection<AbstractBitPortManager, MCKernel>
    {
        public int AlarmPortCount { get; set; }
        public IInBitPort DefaultInBitPort { get; set; }
        public IOutBitPort DefaultOutBitPort { get; set; }
        public event EventHandler<BitStateChangedEventAgrs> BitPortValueChanged;
        protected void OnBitPortValueChangedNotify(BitStateChangedEventAgrs e)
        {
            // Copies the delegate into a local so that a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            var BitPortValueChanged = this.BitPortValueChanged;
            if (BitPortValueChanged != null)
            {
                BitPortValueChanged(this, e);
            }
        }
        public abstract bool GetBitValue(int index);
        public abstract void SetBitValue(int index, bool value);
        public abstract IMCBitPort GetBitPort(int index);
        public abstract bool IsValidPort(int index);
        public abstract bool IsInBitPort(int index);
        public abstract bool IsOutBitPort(int index);
        public abstract IMCBitPort GetBitPort(string portName);
        public abstract bool IsValidPort(string portName);
        public abstract bool IsInBitPort(string portName);
        public abstract bool IsOutBitPort(string portName);
        public abstract IEnumerator<IMCBitPort> GetEnumerator();
    }
}
