/*
 * Hosts the IDE as a WPF Application that also serves as the runtime's IMCApplication and as an
 * add-in. Run builds the start windows registered under the StartWindow add-in path, shows them,
 * and enters the message loop with the first as main window. It raises Loaded once the dispatcher
 * reaches Loaded priority. Call and BeginCall marshal delegates onto this dispatcher,
 * synchronously or queued. Startup hooks the main window so closing is blocked while the machine
 * is busy and the device check starts on load; exit stops that check and releases the runtime
 * mutex.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using System.Threading;
using System.Windows.Threading;

namespace Bravevia.Motion.IDE
{
    public class MCApplication : Application, IMCApplication, IAddIn
    {
        MCBoardDeviceChecker mcbdc;
        void IMCApplication.Run()
        {
            Action action = new Action(() =>
            {
                OnRaiseLaded();
            });
            // Queued before base.Run starts the dispatcher loop, so Loaded fires only once the
            // loop runs and higher-priority work such as rendering has been processed.
            this.Dispatcher.BeginInvoke(action, DispatcherPriority.Loaded);

            List<IPageContent> models = new List<IPageContent>();

            var addintypes = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/IDE/StartWindow", false);
            foreach (var addintype in addintypes)
            {
                IPageContent tmp = MCRuntime.Instance.AddIns.BuildAddIn(addintype) as IPageContent;
                if (tmp == null)
                    continue;
                if (!(tmp.Content is System.Windows.Window))
                    continue;
                models.Add(tmp);
            }
            // With several start windows, each gets the thread culture's XmlLanguage and is shown,
            // and the first becomes main. A single window runs without the Language setting, and
            // with none a blank titled window is used.
            if (models.Count > 1)
            {
                foreach (var model in models)
                {
                    if (model.Content is System.Windows.Window)
                    {
                        Window w = (Window)model.Content;
                        w.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                        w.Show();
                    }
                }
                base.Run((Window)models[0].Content);
            }
            else if (models.Count == 1)
            {
                base.Run((Window)models[0].Content);
            }
            else
                base.Run(new Window() { Title = Bravevia.Motion.IDE.Properties.Resources.IDE_Window });
        }
        public event EventHandler<EventArgs> Loaded;
        private void OnRaiseLaded()
        {
            if (Loaded != null)
                Loaded(this, EventArgs.Empty);
        }
        public bool Build(IAddInType addInType, ref string buildError)
        {
            // Add-in build hook that always succeeds with an empty error.
            buildError = string.Empty;
            return true;
        }
        public MCApplication()
        {
        }

        public object Call(Delegate method, object[] arguments)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            // Invoke at Send priority blocks the caller until the delegate has run on this
            // dispatcher's thread and returns its result; when called from that thread it runs
            // directly.
            return Dispatcher.Invoke(method, DispatcherPriority.Send, arguments);
        }

        public void BeginCall(Delegate method, object[] arguments)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            // Queues without waiting for the result; Send is the highest priority, so the delegate
            // runs ahead of other queued work.
            Dispatcher.BeginInvoke(method, DispatcherPriority.Send, arguments);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ThemeManager.ApplyDefaultTheme(this);
            base.OnStartup(e);
            // The close and load hooks attach only if a main window is already set at this point.
            if (MainWindow != null)
            {
                MainWindow.Closing += (s, ex) =>
                {
                    var channels = MCRuntime.Instance.CurrentKernel.Channels;
                    // Closing is cancelled, with a warning logged, while the machine reports it
                    // cannot close.
                    if (!MCRuntime.Instance.Machine.CanCloseSystem)
                    {
                        Log.ShowEvent("s.system.busing", LogLevel.Warning, Bravevia.Motion.IDE.Properties.Resources.Log_RunStateCantClose);
                        ex.Cancel = true;
                    }
                };
                MainWindow.Loaded += (s, ex) =>
                {
                    mcbdc = new MCBoardDeviceChecker();
                    // For an expired, non-simulated device, the registration command runs and then
                    // system close is requested; the checker is started either way.
                    if (mcbdc.Device != null && !mcbdc.Device.IsSimulation && mcbdc.Device.IsExpired)
                    {
                        MCCommands.ExecuteCommand(new ShowRegisterCommand(), null);
                        MCCommands.ExecuteCommand(new CloseSystemCommand(), " ");
                    }
                    mcbdc.Start();
                };
            }
            // With OnMainWindowClose, closing the main window ends the application even while
            // other start windows remain open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // mcbdc is set only in the main window's Loaded handler, so it can still be null here.
            if (mcbdc != null)
                mcbdc.Stop();
            if (MCRuntime.Mutex != null)
            {
                MCRuntime.Mutex.Close();
                MCRuntime.Mutex = null;
            }
            base.OnExit(e);
        }
    
    }



}
