/*
 * Hooks this channel component into two motion tasks. Configure looks up the components registered
 * as "TaskMotion" and "DryRunMotion" and subscribes handlers to their Entering and Left events. A
 * task that is not found is skipped, so no handler is attached for it. The handlers are static and
 * have empty bodies, so entering or leaving either task changes nothing in this component.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CCycleMachiningComponent : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// Both task fields stay null until Configure runs, and also when the named component is
        /// not found.
        /// </summary>
        protected ITaskMotion m_motionTask;

        protected ITaskMotion m_motionDryRun;

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
            m_motionTask = RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            if (m_motionTask != null)
            {
                m_motionTask.Entering += new EventHandler<EventArgs>(_EnterTask);
                m_motionTask.Left += new EventHandler<MotionLeaveEventAgrs>(_LeftTask);
            }

            m_motionDryRun = RefComponentManager.GetComponent<ITaskMotion>("DryRunMotion");
            if (m_motionDryRun != null)
            {
                m_motionDryRun.Entering += new EventHandler<EventArgs>(_EnterDryRun);
                m_motionDryRun.Left += new EventHandler<MotionLeaveEventAgrs>(_LeftDryRun);
            }
        }

        protected static void _EnterTask(object sender_, EventArgs e_)
        {
        }

        protected static void _EnterDryRun(object sender_, EventArgs e_)
        {
        }

        protected static void _LeftTask(object sender_, MotionLeaveEventAgrs e_)
        {
        }

        protected static void _LeftDryRun(object sender_, MotionLeaveEventAgrs e_)
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            base.Dispose(e);
        }
    }
}
