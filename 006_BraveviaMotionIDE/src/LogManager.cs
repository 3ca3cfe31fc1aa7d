/*
 * Keeps the IDE's log history plus a status-bar message chosen from live log traffic. Log raises
 * AddNewLogEvent, and the handler defers AddLogItem through the application's BeginCall;
 * AddLogItem appends to the history view and, for Show or Always entries, to cacheLogs. StatusIn
 * entries stay cached until a StatusOut from the same Source removes them, or an Event removes
 * them if they are Information level; Event entries are shown once and dropped. UpdateCurrent
 * picks the entry to display through NextCurrent and starts or stops the 300 ms timer, and
 * PumpMessage counts down the shown entry's Time to decide when to move on. The cache, current
 * entry and timer carry no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.Motion.IDE.Properties;
using System.Windows;
using Bravevia.Utility;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using System.ComponentModel;
using System.Windows.Threading;

namespace Bravevia.Motion.IDE
{
    public class LogManager : ModelBase
    {
        /// <summary>
        /// Created eagerly by the static initializer. In designer mode the constructor exits early,
        /// leaving Logs and timer null.
        /// </summary>
        private static readonly LogManager instance = new LogManager();
        public static LogManager Instance { get { return instance; } }
        public LogViewCollection Logs { get; private set; }
        /// <summary>
        /// Cache wrapper. Time is the remaining display time in milliseconds, reduced by
        /// PumpInterval each tick. isOutdate marks that the entry has already had its level-based
        /// extra time, so its next expiry replaces it.
        /// </summary>
        internal class InternalLogItem
        {
            public LogItem LogItem;
            public int Time;
            public bool isOutdate;
        }
        /// <summary>
        /// Pending status-bar entries in arrival order. Both the Description text and NextCurrent's
        /// tie order depend on this order.
        /// </summary>
        List<InternalLogItem> cacheLogs = new List<InternalLogItem>();
        /// <summary>
        /// Timer period in milliseconds, and also the amount subtracted from Time on each tick.
        /// </summary>
        const int PumpInterval = 300;
        private LogItem current;
        public LogItem Current
        {
            get { return current; }
            set { current = value; OnPropertyChanged("Current"); }
        }
        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged("Description"); }
        }
        /// <summary>
        /// These flags raise no change notification of their own; ChangeDLCommand signals a change
        /// of every property so bindings re-read them.
        /// </summary>
        public bool IsInformationContained { get { return this.Logs.IsContained(DisplayLevel.Information); } }
        public bool IsOutDatedContained { get { return this.Logs.IsContained(DisplayLevel.OutDated); } }
        public bool IsErrorContained { get { return this.Logs.IsContained(DisplayLevel.Error); } }
        public bool IsSystemContained { get { return this.Logs.IsContained(DisplayLevel.System); } }
        public bool IsWarningContained { get { return this.Logs.IsContained(DisplayLevel.Warning); } }
        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                    refreshCommand = new DelegateCommand((o) =>
                    {
                        Logs.Refresh();
                    });
                return refreshCommand;
            }
        }
        private ICommand cleanCommand;
        public ICommand CleanCommand
        {
            get
            {
                if (cleanCommand == null)
                    cleanCommand = new DelegateCommand((o) =>
                    {
                        Logs.Clean();
                    });
                return cleanCommand;
            }
        }
        private ICommand changeDLCommand;
        public ICommand ChangeDLCommand
        {
            get
            {
                if (changeDLCommand == null)
                    changeDLCommand = new DelegateCommand((o) =>
                    {
                        // Toggles one level: a level already contained is removed, otherwise it is
                        // added. Level is assigned before each call because AddLevel and
                        // RemoveLevel take no level argument.
                        if (o is DisplayLevel)
                        {
                            DisplayLevel d = (DisplayLevel)o;
                            if (Logs.IsContained(d))
                            {
                                Logs.Level = d;
                                Logs.RemoveLevel();
                            }
                            else
                            {
                                Logs.Level = d;
                                Logs.AddLevel();
                            }

                            // An empty property name tells WPF bindings that every property
                            // changed, which refreshes all the Is…Contained flags at once.
                            this.OnPropertyChanged("");
                        }
                    });
                return changeDLCommand;
            }
        }

        private ICommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                    addCommand = new DelegateCommand((o) =>
                    {
                        if (o is DisplayLevel)
                        {
                            DisplayLevel d = (DisplayLevel)o;
                            Logs.Level = d;
                            Logs.AddLevel();

                        }
                    });
                return addCommand;
            }
        }
        private ICommand removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                removeCommand = new DelegateCommand((o) =>
                      {
                          if (o is DisplayLevel)
                          {
                              DisplayLevel d = (DisplayLevel)o;
                              Logs.Level = d;
                              Logs.RemoveLevel();
                          }
                      });
                return removeCommand;
            }
        }

        private InternalLogItem currentInternalLogItem;

        internal InternalLogItem CurrentInternalLogItem
        {
            get { return currentInternalLogItem; }
            // Setting this also publishes the wrapped LogItem through Current, so bindings see
            // null when nothing is shown.
            set
            {
                currentInternalLogItem = value;
                Current = value == null ? null : value.LogItem;
            }
        }

        DispatcherTimer timer;

        public LogManager()
        {
            if (MCRuntime.IsDesignerMode)
                return;
            // Seeds the history view from Log's existing buffer before subscribing; entries logged
            // after that arrive through the event.
            Logs = new LogViewCollection(Log.GetBuffer());
            Logs.InitView();
            Log.AddNewLogEvent += new EventHandler<LogItemEventArgs>(Log_AddNewLogEvent);

            // Created stopped. UpdateCurrent enables the timer once there is something to show and
            // disables it when the cache empties.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, PumpInterval);
            timer.Tick += PumpMessage;
        }

        private void Log_AddNewLogEvent(object sender, LogItemEventArgs e)
        {
            // Defers AddLogItem through the application's BeginCall instead of running it inside
            // the event; MCApplication implements BeginCall with Dispatcher.BeginInvoke.
            MCRuntime.Instance.Application.BeginCall(new Action(() =>
                {
                    AddLogItem(sender, e);
                }), null);
        }
        /// <summary>
        /// Runs every 300 ms. Only an Event entry ages; a StatusIn entry returns early and stays
        /// until AddNewLogItem removes it. Example with nothing else cached: a Warning Event
        /// starting at 500 falls to 200, then to -100. Not yet outdated, it gets 1000 more (900)
        /// and is marked outdated, then falls to 600, 300 and 0. At 0, UpdateCurrent clears the
        /// display, about 1.5 s after it appeared.
        /// </summary>
        void PumpMessage(object sender, EventArgs e)
        {
            if (currentInternalLogItem == null)
                UpdateCurrent();
            if (currentInternalLogItem == null)
                return;
            if ( currentInternalLogItem.LogItem.State != LogState.Event)
                return;
            currentInternalLogItem.Time -= PumpInterval;
            // The current Event has already been removed from the cache, so a nonempty cache means
            // other entries are waiting. Either that or a changed UserChangedID expires the
            // current entry on this tick.
            if (cacheLogs.Count > 0 || OldUserChangedID != UserChangedID)
            {
                currentInternalLogItem.Time = 0;
                OldUserChangedID = UserChangedID = 0;//如果有新日志进入，则不管之前的判断刷新当前显示的日志，以最新的显示。
            }
            if (currentInternalLogItem.Time > 0)
                return;
            // An entry that already had its extra time is replaced by the next cached entry, or
            // the display is cleared if none remain.
            if (currentInternalLogItem.isOutdate)
            {
                UpdateCurrent();
                return;
            }
            // A waiting Event takes over at once. If only StatusIn entries wait, the current entry
            // gets its extra time, but the nonempty-cache check zeroes Time again on the next
            // tick, so it leaves one tick later.
            if (cacheLogs != null && cacheLogs.Count > 0)
            {
                var item = cacheLogs.FirstOrDefault(d => d.LogItem.State == LogState.Event);
                if (item != null)
                {
                    UpdateCurrent();
                    return;
                }
            }
            // Extra display time by level: Error 2000 ms, Warning 1000 ms, Information 500 ms,
            // each added to the remainder, which may be negative.
            if (currentInternalLogItem.LogItem.Appear != LogAppearLevel.Always)
            {
                if (currentInternalLogItem.LogItem.Level == LogLevel.Error)
                {
                    currentInternalLogItem.Time += 2000;
                    currentInternalLogItem.isOutdate = true;
                }
                else if (currentInternalLogItem.LogItem.Level == LogLevel.Warning)
                {
                    currentInternalLogItem.Time += 1000;
                    currentInternalLogItem.isOutdate = true;
                }

                if (currentInternalLogItem.LogItem.Level == LogLevel.Information)
                {
                    currentInternalLogItem.Time += 500;
                    currentInternalLogItem.isOutdate = true;
                }
            }
            else
            {
                // Always entries get int.MaxValue, which the 300ms decrement never brings to zero
                // in practice, so they stay until new logs or a clear force a change.
                currentInternalLogItem.Time = int.MaxValue;//永久显示的日志
                currentInternalLogItem.isOutdate = true;
            }
        }
        /// <summary>
        /// Returns the single entry directly. Otherwise entries are sorted by State; because LINQ's
        /// OrderBy is stable, equal States keep the earlier descending-Level order as a tie-break,
        /// and enum numeric order decides which comes first. Returns null for an empty cache, so
        /// callers check the count first.
        /// </summary>
        internal InternalLogItem NextCurrent()
        {
            InternalLogItem ret = null;

            if (cacheLogs.Count == 1)
            {//并且只有一个日志的时候
                ret = cacheLogs[0];
            }
            else
            {
                var tmp = cacheLogs.OrderByDescending(d => d.LogItem.Level).OrderBy(d => d.LogItem.State);
                if (tmp != null)
                {
                    ret = tmp.FirstOrDefault(); //取第一个
                }

            }
            return ret;

        }
        void UpdateCurrent()
        {
            InternalLogItem current = null;
            // With nothing cached the display is cleared and the timer stopped, so ticks cease
            // until a new entry arrives.
            if (cacheLogs.Count == 0)
            {

                CurrentInternalLogItem = current;
                if (timer.IsEnabled)
                {
                    timer.IsEnabled = false;
                }
                return;
            }

            current = NextCurrent();

            //日志已经结束
            if (current.LogItem.State == LogState.Event)
            {
                // An Event is shown once; after it leaves the cache, only PumpMessage's countdown
                // keeps it on screen.
                cacheLogs.Remove(current);
            }
            else if (current.LogItem.State == LogState.StatusIn)
            {
                // Description joins the texts of the first five cached entries in list order, not
                // by the chosen entry's rank, each followed by a space; for example texts A and B
                // give "A B ".
                int countTemp = cacheLogs.Count > 5 ? 5 : cacheLogs.Count;
                string strTemp = string.Empty;
                for (int i = 0; i < countTemp; i++)
                {
                    strTemp = strTemp + cacheLogs[i].LogItem.Text + " ";
                }
                Description = strTemp;
            }

            CurrentInternalLogItem = current;
            if (!timer.IsEnabled)
            {
                timer.IsEnabled = true;
            }
        }

        private void AddLogItem(Object sender, LogItemEventArgs e)
        {
            LogItem logItem = e.LogItem;
          
            //先加入日志历史列表
            if (Logs != null)
                Logs.Add(logItem);

            //适合于异常情况，显示在状态栏上。
            if (logItem.Appear == LogAppearLevel.Show || logItem.Appear == LogAppearLevel.Always)
                AddNewLogItem(logItem);

            // Box entries are not cached for the status bar; they open MCMessageBox with the
            // entry's text.
            if (logItem.Appear == LogAppearLevel.Box)
                MCMessageBox.Show(logItem.Text);

        }

        private void AddNewLogItem(LogItem logItem)
        {
            // bf records whether the displayed entry survives this change; if it ends up null,
            // UpdateCurrent picks a new one at the end.
            InternalLogItem bf = currentInternalLogItem;
            int countItem = cacheLogs.Count;
            // A StatusOut entry drops every cached entry from the same source; the display is rebuilt
            // if the shown one was among them.
            if (logItem.State == LogState.StatusOut && countItem > 0)
            {
                InternalLogItem[] items = cacheLogs.Where(d => d.LogItem.Source == logItem.Source).ToArray();
                bool isRemve = false;
                foreach (var item in items)
                {
                    if (bf == item && !isRemve)
                    {
                        isRemve = true;
                    }
                    cacheLogs.Remove(item);
                }
                if (isRemve)
                    bf = null;
            }
            else if (logItem.State == LogState.StatusIn)
            {
                InternalLogItem item = new InternalLogItem();
                item.LogItem = logItem;
                // PumpMessage never ages a StatusIn entry, so this value only matters as a marker;
                // such entries leave only by removal.
                item.Time = int.MaxValue;
                cacheLogs.Add(item);

            }
            else if (logItem.State == LogState.Event) //结束日志
            {
                InternalLogItem item = new InternalLogItem();
                item.LogItem = logItem;
                // An Event starts with 500 ms before PumpMessage considers extending or replacing
                // it.
                item.Time = 500;
                cacheLogs.Add(item);
                InternalLogItem[] items = cacheLogs.Where(d => d.LogItem.State == LogState.StatusIn && d.LogItem.Level == LogLevel.Information).ToArray();//只有信息级别才删除进行中的

                if (items != null)
                {
                    foreach (InternalLogItem dd in items)
                    {
                        cacheLogs.Remove(dd);
                    }
                }
                // After any Event, a displayed StatusIn entry is reselected whatever its level, so
                // the new Event can take the display.
                if (bf != null && bf.LogItem.State == LogState.StatusIn)
                    bf = null;
            }
            // Also runs when nothing was displayed before, such as for the first entry after the
            // cache was empty.
            if (bf == null)
                UpdateCurrent();
        }

        /// <summary>
        /// PumpMessage compares these two; on a mismatch it expires the current entry and sets both
        /// to zero.
        /// </summary>
        public static int OldUserChangedID;//上一个UserChangedID
        public static int UserChangedID;//日志清楚次数

    }


}
