/*
 * Wraps one monitored bit port for display. Sample drains the port's ring buffer of bit readings
 * into an observable list that bindings watch. Renaming switches the port to another bit port and
 * empties both buffers, so samples of the old bit are not shown under the new name.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class MonitoredBitPortItem : ModelBase
    {
        public MonitoredBitPortItem(PortInfo portInfo)
        {
            this.PortInfo = portInfo;
            this.Buffer = new ObservableCollection<bool>();
            this.RenameCommand = new DelegateCommand(new System.Action<object>(o => { this.Rename(); }), o => { return true; });
        }

        private void Rename()
        {
            string newName;
            // Only a true result renames; a cancelled or closed prompt leaves the name unchanged.
            bool? result = MCMessageBox.ShowString(MCApplicationHelper.GetActiveWindow(Application.Current), Bravevia.Motion.IDE.Properties.Resources.MC_InputBitPortName, Bravevia.Motion.IDE.Properties.Resources.MC_InputField, this.Name, out newName, null, "");
            if (result == true)
            {
                this.Name = newName;
            }
        }

        public PortInfo PortInfo
        {
            get;
            protected set;
        }

        public string Name
        {
            get
            {
                return this.PortInfo.BitPort.Name;
            }
            set
            {
                // Clearing after the switch drops samples that belong to the previously watched
                // bit.
                this.PortInfo.ChangeBitPort(value);
                this.Clear();
                this.OnPropertyChanged("Name");
            }
        }

        public ObservableCollection<bool> Buffer
        {
            get;
            protected set;
        }

        public ICommand RenameCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Called on each PortDiagnosis timer tick to move pending readings from the port's ring
        /// buffer into Buffer.
        /// </summary>
        public void Sample()
        {
            if (this.PortInfo == null)
            {
                return;
            }
            RingBuffer<bool> source = this.PortInfo.Buffer;
            int pendingCount = this.PortInfo.Buffer.Count;
            int capacity = this.PortInfo.Buffer.Capacity;
            ObservableCollection<bool> buffer = this.Buffer;
            // Once the display list has reached the ring buffer's capacity, the oldest entries are
            // removed before appending, as many as are pending. This keeps the list near capacity:
            // with capacity 100, 100 values shown and 5 pending, 5 are removed and 5 are added.
            if (buffer.Count >= capacity)
            {
                for (int i = 0; i < pendingCount; i++)
                {
                    buffer.RemoveAt(0);
                }
            }
            while (!source.IsEmpty)
            {
                bool value;
                // A failed read ends this sample pass; values already appended stay in the list.
                if (!source.Read(out value))
                {
                    return;
                }
                buffer.Add(value);
            }
        }

        public void Clear()
        {
            this.PortInfo.Buffer.Clear();
            this.Buffer.Clear();
        }
    }
}
