/*
 * Gives the whole process static access to the Z follow component and its sub-components, and runs
 * periodic UI work from two shared timers. CustTimer wraps a System.Timers.Timer and keeps a list
 * of the handlers it has attached, so they can be detached later. It refuses a second handler with
 * the same TimerObject key. The static constructor of ZfsComponents runs on first use of any
 * member. It creates the 20 ms and 200 ms timers and, outside design mode, resolves the kernel
 * component, caches its sub-components, starts both timers and attaches the real-time data updates
 * and the UI refresh callbacks. Both timers are stopped and disposed when the component raises its
 * unmanaged-resource disposal event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZFollowSystem;
using ZFollowSystem.Actions.StopOrEstopAction;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.SampleActions;
using ZFollowSystem.Actions.SensitivityLevelAction;
using System.Timers;
using ZFollowSystem.Actions.RealTimeActions.RealTimeData;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Actions.ZAxeActions;
using ZFollowSystem.Actions.InitializeAction;

namespace ZFollowSystemUI
{
    public class CustTimer
    {
        /// <summary>
        /// Default period of 20 ms, which the int constructor replaces through Interval after this
        /// default is set.
        /// </summary>
        private readonly Timer _timer = new Timer(20);
        private readonly object _locker = new Object();
        private readonly List<CustElapsedEventHandler> _eventList = new List<CustElapsedEventHandler>();

        public CustTimer()
        {
            _timer.Elapsed += CollectGarbageElapse;
        }
        
        public CustTimer(int interval)
            : this()
        {
            _timer.Interval = interval;
        }

        public void AddElapsedEventHandler(CustElapsedEventHandler elapsed)
        {
            // Duplicates are detected by TimerObject alone, so a second "FollowError" handler is
            // ignored even if its callback differs, and no callback runs twice per tick.
            if (_eventList.Select(o => o.TimerObject).Contains(elapsed.TimerObject)) return;
            _timer.Elapsed += elapsed.Elapsed;
            _eventList.Add(elapsed);
        }

        public void RemoveElapsedEventHandler(CustElapsedEventHandler elapsed)
        {
            // Detaches the delegate held by the given handler object, so the caller must pass the
            // same handler instance that was added.
            _timer.Elapsed -= elapsed.Elapsed;
            _eventList.Remove(elapsed);
        }

        public void RemoveAllElapsedEventHandler()
        {
            // Each recorded delegate is unsubscribed before the list is cleared, because the list
            // is the only record of what was attached to Elapsed.
            foreach (var item in _eventList)
            {
                _timer.Elapsed -= item.Elapsed;
            }
            _eventList.Clear();
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void CollectGarbageElapse(object o, ElapsedEventArgs e)
        {
        }
    }


    public class ZfsComponents
    {
        public static Action RefreshUiState1;
        public static Action RefreshUiState2;
        public static Action RefreshUiState3;
        public static readonly CustTimer UiTimer20;
        public static readonly CustTimer UiTimer200;
        public static ZfsUiState UiState;
        public static ZFollowComponent ZFollowComponent;
        public static StopOrEstop StopOrEstopCmpt;
        public static Sample SampleCmpt;
        public static DeviceControl DeviceControlCmpt;
        public static SensitivityLevelManager SensitivityLevelManagerCmpt;
        public static SampleDataManager SampleDataManagerCmpt;
        public static RealTimeFollowErrorData RealTimeFollowErrorDataCmpt;
        public static RealTimeCptValueData RealTimeCptValueDataCmpt;
        public static ZMotion ZMotionCmpt;
        public static ZAxeUpMotion ZAxeUpMotion;
        public static TaskInfomation TaskInfomation;

        static ZfsComponents()
        {
            // The timers are created before the design-mode check, so they are never null even
            // when everything else stays unset.
            UiTimer20 = new CustTimer(20);
            UiTimer200 = new CustTimer(200);

            // In design mode the constructor stops here, leaving UiState and every component field
            // null; the timers exist but are never started.
            if (AppMode.IsInDesignMode) return;

            // The kernel component is looked up by the name "ZFollow0", and every field below is a
            // sub-component taken from it.
            ZFollowComponent = MCRuntime.Instance.CurrentKernel.GetComponent("ZFollow0") as ZFollowComponent;

            StopOrEstopCmpt = ZFollowComponent.GetSubComponent<StopOrEstop>();
            SampleCmpt = ZFollowComponent.GetSubComponent<Sample>();
            DeviceControlCmpt = ZFollowComponent.GetSubComponent<DeviceControl>();
            SensitivityLevelManagerCmpt = ZFollowComponent.GetSubComponent<SensitivityLevelManager>();
            SampleDataManagerCmpt = ZFollowComponent.GetSubComponent<SampleDataManager>();
            RealTimeFollowErrorDataCmpt = ZFollowComponent.GetSubComponent<RealTimeFollowErrorData>();
            RealTimeCptValueDataCmpt = ZFollowComponent.GetSubComponent<RealTimeCptValueData>();
            ZMotionCmpt = ZFollowComponent.GetSubComponent<ZMotion>();
            ZAxeUpMotion = ZFollowComponent.GetSubComponent<ZAxeUpMotion>();
            TaskInfomation = ZFollowComponent.GetSubComponent<TaskInfomation>();

            UiState = new ZfsUiState(ZFollowComponent);

            // The timers start before the handlers below are attached, so early ticks simply have
            // nothing to invoke.
            UiTimer20.Start();
            UiTimer200.Start();

            // Ties the timers' lifetime to the component, so ticks stop once it releases its
            // unmanaged resources.
            ZFollowComponent.DisposeUnmanagerResource += () =>
             {
                 UiTimer20.Stop();
                 UiTimer20.Dispose();
                 UiTimer200.Stop();
                 UiTimer200.Dispose();
             };

            // System.Timers.Timer raises Elapsed on thread-pool threads, so these real-time
            // updates run every 20 ms off the UI thread.
            UiTimer20.AddElapsedEventHandler(new CustElapsedEventHandler("FollowError", (o, e) => RealTimeFollowErrorDataCmpt.UpdateCptValue(o, e)));
            UiTimer20.AddElapsedEventHandler(new CustElapsedEventHandler("CptValue", (o, e) => RealTimeCptValueDataCmpt.UpdateCptValue(o, e)));

            UiTimer200.AddElapsedEventHandler(new CustElapsedEventHandler("UiState1", (o, e) =>
            {
                // Each delegate is checked for null because these static fields stay unassigned
                // until UI code sets them.
                if (RefreshUiState1 != null) RefreshUiState1(); 
                if (RefreshUiState2 != null) RefreshUiState2(); 
            }));
        }
    }
}
