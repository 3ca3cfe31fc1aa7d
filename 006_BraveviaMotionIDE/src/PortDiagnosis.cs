/*
 * View model for a bit-port diagnosis panel. It finds a port analyzer component in the runtime and
 * wraps each of its ports in a MonitoredBitPortItem. While running, it subscribes to a shared
 * timer so that each tick samples every item. The commands enable Start and interval changes only
 * while the analyzer is stopped, and Stop only while it runs. MonitoredBitPorts must be read
 * before Clear or a timer tick, since both iterate the list it creates.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class PortDiagnosis : ModelBase
    {
        private IPortAnalyze portAnalyze;
        private ObservableCollection<MonitoredBitPortItem> monitoredBitPorts;
        /// <summary>
        /// Starts at 20, the first preset offered by PortDiagnosisSetDialog.
        /// </summary>
        private double sampleInterval = 20;

        public PortDiagnosis()
        {
            // In the designer the commands stay null and no runtime lookup happens.
            if(MCRuntime.IsDesignerMode)
            {
                return;
            }
            this.StartCommand = new DelegateCommand(new System.Action<object>(o => { this.Start(); }), o => { return !this.PortAnalyze.IsRunning; });
            this.StopCommand = new DelegateCommand(new System.Action<object>(o => { this.Stop(); }), o => { return  this.PortAnalyze.IsRunning; });
            this.ClearCommand = new DelegateCommand(new System.Action<object>(o => { this.Clear(); }));
            this.SetSampleIntervalCommand = new DelegateCommand(new System.Action<object>(o => { this.SetSampleInterval(); }), o => { return !this.PortAnalyze.IsRunning; });
        }
        public ICommand StartCommand
        {
            get;
            set;
        }

        public ICommand StopCommand
        {
            get;
            set;
        }

        public ICommand ClearCommand
        {
            get;
            set;
        }
        public ICommand SetSampleIntervalCommand
        {
            get;
            set;
        }

        public void Start()
        {
            // The tick handler is attached before the analyzer starts, and Stop undoes both steps
            // in reverse order.
            SigletonTimerInterval.OnTimerInterval += OnTimerIntervalUpdate;
            PortAnalyze.Start();
        }

        public void Stop()
        {
            this.PortAnalyze.Stop();
            SigletonTimerInterval.OnTimerInterval -= OnTimerIntervalUpdate;
        }

        /// <summary>
        /// Empties both buffers of every item, then samples at once so any readings that have
        /// arrived since are shown.
        /// </summary>
        public void Clear()
        {
            foreach (var item in this.monitoredBitPorts)
            {
                item.Clear();
            }
            this.Update();
        }


        public void SetSampleInterval()
        {
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }
            // On cancel the dialog returns the analyzer's current interval. That value still goes
            // through the setter, so the samples are cleared either way.
            int sampleInterval = PortDiagnosisSetDialog.Show(MCApplicationHelper.GetActiveWindow(Application.Current), Bravevia.Motion.IDE.Properties.Resources.AddinManager_SetSampleInterval, this.portAnalyze.SampleInterval);
            this.SampleInterval = sampleInterval;
        }

        private void OnTimerIntervalUpdate(object sender, System.EventArgs e)
        {
            this.Update();
        }


        private void Update()
        {
            foreach (var port in this.monitoredBitPorts)
            {
               port.Sample();
            }
        }

        public string PortAnalyzeName
        {
            get;
            set;
        }

        
        protected IPortAnalyze PortAnalyze
        {
            get
            {
                // Resolved once and cached. If no name is set, a default component path is used.
                if (portAnalyze == null)
                {
                    if (string.IsNullOrWhiteSpace(PortAnalyzeName))
                    {
                        PortAnalyzeName = "/Kernel0/BitPortManager0/PortAnalyze0";
                    }
                    portAnalyze = MCRuntime.Instance.GetComponent<IPortAnalyze>(PortAnalyzeName);
                }
                return portAnalyze;
            }
        }

        public ObservableCollection<MonitoredBitPortItem> MonitoredBitPorts
        {
            get
            {
                // Built on first read from the analyzer's Ports array, which is read only this
                // once.
                if (this.monitoredBitPorts == null)
                {
                    this.monitoredBitPorts = new ObservableCollection<MonitoredBitPortItem>();
                    PortInfo[] list = this.PortAnalyze.Ports;
                    foreach (var item in list)
                    {
                        this.monitoredBitPorts.Add(new MonitoredBitPortItem(item));
                    }
                }
                return this.monitoredBitPorts;
            }
        }

        public double SampleInterval
        {
            get
            {
                return this.sampleInterval;
            }
            
            // The value is in milliseconds, as the analyzer takes it. Old samples are cleared
            // since they were taken at the previous rate.
            set
            {
                // Writes to the cached analyzer field. The cast drops any fractional part, so 20.7
                // becomes 20.
                this.portAnalyze.SampleInterval = (int)value;
                this.sampleInterval = value;
                this.Clear();
                this.OnPropertyChanged("SampleInterval");
            }
        }
    }
}
