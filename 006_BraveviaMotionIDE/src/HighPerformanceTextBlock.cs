/*
 * Hosts a HighPerformanceShowText and a ScrollBar from its template and keeps them in step with a
 * task component looked up by TaskVirtualDirectory. When the task's file is loaded or unloaded,
 * Update hands the file information to the host's document, sizes the scroll bar, and joins or
 * leaves the shared timer. Each timer tick runs UpdateCurrent, which moves the host and scroll bar
 * to the task's current line when it changes. It also turns tracking on and scrolling off while
 * the machine is busy. Loaded and Unloaded attach and detach the task and timer handlers.
 */
using Bravevia.MotionControl.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace Bravevia.Motion.IDE
{ 
    [TemplatePart(Name = "PART_Scroll", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_Host", Type = typeof(HighPerformanceShowText))]
    public class HighPerformanceTextBlock:Control
    {
        internal HighPerformanceShowText PartHost
        {
            // Looks the part up on each read until it is found, then returns the cached instance.
            get
            {
                if (partHost == null)
                  partHost  = this.GetTemplateChild("PART_Host") as HighPerformanceShowText;
                return partHost;
            }
        }
        private HighPerformanceShowText partHost;
        internal ScrollBar PartScroll
        {
            get
            {
                // The Scroll handler is attached when the bar is first fetched, so any path that
                // reads PartScroll, Condition included, wires it up.
                if (partScroll == null)
                {
                   partScroll  = this.GetTemplateChild("PART_Scroll") as ScrollBar;
                   partScroll.Scroll += OnPartScroll;
                }
                return partScroll;
            }
        }
        private ScrollBar partScroll;
        public static readonly DependencyProperty TaskVirtualDirectoryProperty =
            DependencyProperty.Register("TaskVirtualDirectory", typeof(string), typeof(HighPerformanceTextBlock),
            new PropertyMetadata("/Kernel0/Channel0/Task0"));
        [System.ComponentModel.Description("内核组件路径，用于使用任务组件的设置")]
        public string TaskVirtualDirectory
        {
            get { return (string)GetValue(TaskVirtualDirectoryProperty); }
            set { SetValue(TaskVirtualDirectoryProperty, value); }
        }
        private AbstractTask abstrackTask;
        protected AbstractTask Task
        {
            get
            {
                // Resolved from the runtime by path and cached once found; a blank path yields
                // null. The file events are attached the first time Task finds a component.
                if (this.abstrackTask == null)
                {
                    if (string.IsNullOrWhiteSpace(TaskVirtualDirectory))
                        return null;
                    this.abstrackTask = MCRuntime.Instance.GetComponent<AbstractTask>(this.TaskVirtualDirectory);
                    if (this.abstrackTask != null)
                    {
                        this.abstrackTask.FileLoaded += OnTaskFileChanged;
                        this.abstrackTask.FileUnloaded += OnTaskFileChanged;
                    }
                }
                return this.abstrackTask;
            }
        }
        static HighPerformanceTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HighPerformanceTextBlock), new FrameworkPropertyMetadata(typeof(HighPerformanceTextBlock)));
        }
        public HighPerformanceTextBlock()
        {
            // Handlers are removed before being added, so a Loaded event that fires more than once
            // leaves a single subscription. The timer is only dropped here; Update subscribes it
            // again when a file is loaded.
            this.Loaded += (o, e) => 
            {
                SigletonTimerInterval.OnTimerInterval -= OnTimerInterval;
                if (this.abstrackTask != null)
                {
                    this.abstrackTask.FileLoaded -= OnTaskFileChanged;
                    this.abstrackTask.FileUnloaded -= OnTaskFileChanged;
                    this.abstrackTask.FileLoaded += OnTaskFileChanged;
                    this.abstrackTask.FileUnloaded += OnTaskFileChanged;
                }
                if (IsVisible)
                    Update();
            };
            this.Unloaded += (o, e) =>
            {
                SigletonTimerInterval.OnTimerInterval -= OnTimerInterval;
                if (this.abstrackTask != null)
                {
                    this.abstrackTask.FileLoaded -= OnTaskFileChanged;
                    this.abstrackTask.FileUnloaded -= OnTaskFileChanged;
                }
            };
        }
        private void OnTaskFileChanged(object sender, System.EventArgs e)
        {
            // Update is queued on the control's dispatcher, so it runs on the UI thread whichever
            // thread raised the file event.
            Dispatcher.BeginInvoke((System.Action)Update);
        }
        public override void OnApplyTemplate()
        {
            // The template is applied by now, so Update can find its parts.
            Update();
            base.OnApplyTemplate();
        }
        protected bool Condition()
        {
            // Reading Task, PartHost and PartScroll here also triggers their lazy lookups and
            // event hookups.
            if(MCRuntime.IsDesignerMode ||Task == null || PartHost == null || PartScroll == null)
                return false;
            return true;
        }
        protected void Update()
        {
            if (!Condition())
                return;
            var textBox = this.PartHost;
            var codeFileInformation = Task.CodeFileInformation;
            if (codeFileInformation != null && codeFileInformation.IsLoad)
            {
                HighPerformanceDocment docment = (HighPerformanceDocment)textBox.Docment;
                // The file information is cleared, then set again, so even the same object passes
                // through null before being reassigned.
                docment.FileInformation = null;
                docment.FileInformation = codeFileInformation;
                SigletonTimerInterval.OnTimerInterval -= OnTimerInterval;
                SigletonTimerInterval.OnTimerInterval += OnTimerInterval;
                // The scroll range spans every line index, and the bar is shown only when the file
                // has more lines than the window holds.
                PartScroll.Maximum = docment.Total;
                if (docment.Total > textBox.ShowUICount)
                    PartScroll.Visibility = Visibility.Visible;
            }
            else
            {
                SigletonTimerInterval.OnTimerInterval -= OnTimerInterval;
                ((HighPerformanceDocment)PartHost.Docment).FileInformation = null;
                PartScroll.Visibility = Visibility.Hidden;
            }
            UpdateCurrent();
        }
        void OnTimerInterval(object sender, System.EventArgs e)
        {
            this.UpdateCurrent();
        }
        void OnPartScroll(object sender, ScrollEventArgs e)
        {
            // Scrolling is ignored while the machine is busy; a manual scroll turns tracking off.
            if (!Condition() || MCRuntime.Instance.Machine.IsBusy)
                return;
            var docment = PartHost.Docment;
            PartHost.EnableTrack = false;
            int total = docment.Total;
      
            // Past the end, the window starts at the last line. Otherwise the thumb value marks
            // the bottom of the window: value 80 with 50 rows sets ShowUIFrom to 30.
            if ((int)e.NewValue> total)
            {
                PartHost.ShowUIFrom =  total - 1 > 0 ? total - 1 : 0;
                return;
            }
                PartHost.ShowUIFrom = (int)e.NewValue - PartHost.ShowUICount;
        }
        int lastLine = 0;
        void UpdateCurrent()
        {
            if (!Condition())
                return;
            var isBuzy = MCRuntime.Instance.Machine.IsBusy;
            // The field is filled, because Condition has just read PartHost.
            partHost.EnableTrack = isBuzy;
            PartScroll.IsEnabled = !isBuzy;
            var current = Task.CurrentLine;
            // Only a change of line moves the view, so a scroll position the user picked is kept
            // between ticks while the line stays the same. Setting Current also slides the host's
            // window to that line.
            if(current!=lastLine)
            {
                lastLine = current;
                PartHost.Current = lastLine;
                PartScroll.Value = lastLine;
              
            }
        }
    }
}
