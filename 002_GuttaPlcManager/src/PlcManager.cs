/*
 * Hosts the PLC runtime together with the child components registered under its add-in path. Build
 * resolves the program file and work directory and builds and adds each child. Configure, only
 * when the program file exists, gives every IPlcScan child the runtime's I/O block pointer, routes
 * runtime messages to the IPlcMsg children, loads the program and enters scanning, then subscribes
 * to the owner's multimedia timer and the application's Loaded event. UnInitialize unsubscribes
 * from the timer and leaves scanning; Dispose releases the runtime.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.PLC;
using Bravevia.Utility;
using System.IO;

namespace GuttaPlcManager
{
    public partial class PlcManager : MCAbstractComponentCollection<PlcManager, MCKernel>
    {
        private GuttaPlc gutta = new GuttaPlc();
        private unsafe Bravevia.Motion.PLC.IO_BLOCK* ioBlock = null;

        public PlcManager ()
            : this (string.Empty)
        {
        }

        public unsafe PlcManager (string name)
        {
            Name = name;
            // Default program file name; the PlcFileName attribute overrides it in Build.
            FileName = "NcStudio.plc";
            WorkDirectory = MCRuntime.Instance.StartupSetting.UserDirectory;
        }

        public string FileName { get; set; }

        public string WorkDirectory
        {
            get { return gutta.WorkDirectory; }
            set { gutta.WorkDirectory = value; }
        }

        public override bool Build (IAddInType addInType, ref string buildError)
        {
            try {
                var element = addInType.Element;
                var plcFileName = element.GetAttribute ("PlcFileName");
                plcFileName = string.IsNullOrWhiteSpace (plcFileName) ? FileName : plcFileName;
                // Configure later skips all setup if this result is blank or names no existing
                // file.
                FileName = MCRuntime.Instance.SearchFile (addInType, plcFileName);

                var workDirectory = element.GetAttribute ("WorkDirectory");
                if (!string.IsNullOrWhiteSpace (workDirectory)) {
                    WorkDirectory = workDirectory;
                }

                // Each add-in here that builds to an MCAbstractComponent<PlcManager> becomes a
                // child; anything else is skipped.
                foreach (var addInNode in MCRuntime.Instance.AddIns.GetAddInTypes ("/NcStudio/Runtime/Kernel/PlcManager", false)) {
                    var manager = MCRuntime.Instance.AddIns.BuildAddIn (addInNode) as MCAbstractComponent<PlcManager>;
                    if (manager == null) {
                        continue;
                    }

                    AddComponent (manager);
                }

                return base.Build (addInType, ref buildError);
            } catch (Exception) {
                return false;
            }
        }

        public override unsafe void Configure ()
        {
            // Without a program file nothing is wired: no I/O block, message routing, scanning or
            // timer.
            if (string.IsNullOrWhiteSpace (FileName) || !File.Exists (FileName)) {
                return;
            }

            ioBlock = gutta.IOBlock;
            foreach (var component in InternalComponents) {
                if (component is IPlcScan) {
                    var scan = (IPlcScan)component;
                    scan.IoBlock = new IntPtr (ioBlock);
                }
            }
            gutta.OnMsg += PlcMessage;
            gutta.Load (FileName);
            gutta.EnterScan ();
            Owner.MultimediaTimer.Elapsed += OnMultimediaTimerElapsed;
            MCRuntime.Instance.Application.Loaded += OnApplicationLoaded;
            base.Configure ();
        }

        /// <summary>
        /// Becomes true when the application raises Loaded.
        /// </summary>
        private bool startScanning = false;

        private void OnApplicationLoaded (object sender, EventArgs e)
        {
            startScanning = true;
        }

        /// <summary>
        /// Each IPlcMsg child whose Condition accepts the message receives it; the children also
        /// check Condition themselves.
        /// </summary>
        protected virtual void PlcMessage (int msg, int value1, int value2)
        {
            foreach (var component in InternalComponents) {
                if (component is IPlcMsg) {
                    var plcMsg = (IPlcMsg)component;
                    if (plcMsg.Condition (msg, value1, value2)) {
                        plcMsg.PlcMessage (msg, value1, value2);
                    }
                }
            }
        }

        public override void UnInitialize ()
        {
            // The timer handler is removed before scanning is left.
            Owner.MultimediaTimer.Elapsed -= OnMultimediaTimerElapsed;
            gutta.LeaveScan ();
            base.UnInitialize ();
        }

        protected override void Dispose (bool dispose)
        {
            if (dispose) {
                gutta.Dispose ();
            }

            base.Dispose (dispose);
        }
    }
}
