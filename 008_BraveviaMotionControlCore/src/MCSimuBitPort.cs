/*
 * Holds a bit value that exists only in software and is set by program code, with change
 * notification for binding. Each setter does nothing when the new value equals the current one.
 * Otherwise it stores the value and raises PropertyChanged. Value also raises ValueChanged,
 * carrying the manager Index together with the old and new values.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 仿真位口，只存在于软件中，值由程序读写
    /// </summary>
    public class MCSimuBitPort : ModelBase, IMCBitPort
    {
        private int index;
        private int innerIndex;
        private string name = string.Empty;
        private string keyName = string.Empty;
        private bool value;

        /// <summary>
        /// 位口在管理器中的索引
        /// </summary>
        public int Index
        {
            get { return index; }
            set
            {
                // An equal value raises no notification.
                if (value == index)
                {
                    return;
                }
                index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// 位口在仿真位口组中的索引
        /// </summary>
        public int InnerIndex
        {
            get { return innerIndex; }
            set
            {
                if (value == innerIndex)
                {
                    return;
                }
                innerIndex = value;
                OnPropertyChanged("InnerIndex");
            }
        }

        /// <summary>
        /// 位口名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name)
                {
                    return;
                }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 位口关键字名称
        /// </summary>
        public string KeyName
        {
            get { return keyName; }
            set
            {
                if (value == keyName)
                {
                    return;
                }
                keyName = value;
                OnPropertyChanged("KeyName");
            }
        }

        /// <summary>
        /// 位口值，改变时发出 ValueChanged 和属性改变通知
        /// </summary>
        public bool Value
        {
            get { return this.value; }
            set
            {
                if (value == this.value)
                {
                    return;
                }
                // Saves the previous value for the event arguments before it is overwritten.
                bool oldValue = this.value;
                this.value = value;
                OnPropertyChanged("Value");

                // The event carries Index, the manager position, not InnerIndex.
                BitStateChangedEventAgrs e = new BitStateChangedEventAgrs();
                e.Index = Index;
                e.OldValue = oldValue;
                e.NewValue = value;
                // Copies the delegate to a local so a handler removed concurrently cannot make the
                // call hit null. This runs after PropertyChanged, so listeners of both see the new
                // value.
                EventHandler<BitStateChangedEventAgrs> handler = ValueChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// 位口值改变
        /// </summary>
        public event EventHandler<BitStateChangedEventAgrs> ValueChanged;
    }
}
