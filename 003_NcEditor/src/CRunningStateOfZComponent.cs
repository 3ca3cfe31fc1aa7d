/*
 * Tracks whether the FollowSample task motion is running by setting and clearing the bit of value
 * 512 in the m_nRunMotions mask of the shared state manager. Configure looks up the task motion by
 * name and, if it is found, hooks its Entering and Left events to the two static handlers. Build,
 * Initialize and Dispose only defer to the base class.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Runtime.ExceptionServices;
namespace NcEditor
{
    public class CRunningStateOfZComponent : MCAbstractComponent<Channel>
    {
        #region ====构造析构函数====
        public CRunningStateOfZComponent()
        {
            bool bConstructed = false;
            try
            {
                m_motionFollowSample = null;
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region ====类型定义====
        #endregion

        #region ====成员变量====
        protected ITaskMotion m_motionFollowSample;
        #endregion

        #region ====公共方法====
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
            // The field is overwritten even when the lookup returns null; handlers are attached
            // only when the result is non-null.
            ITaskMotion taskMotion = base.RefComponentManager.GetComponent<ITaskMotion>("FollowSample");
            this.m_motionFollowSample = taskMotion;
            if (taskMotion != null)
            {
                this.m_motionFollowSample.Entering += new EventHandler<EventArgs>(_EnterSample);
                this.m_motionFollowSample.Left += new EventHandler<MotionLeaveEventAgrs>(_LeftSample);
            }
        }

        #region MCAbstractComponent成员
        /// <summary>
        /// The handlers are static and reach the shared state manager through Module1, so they do
        /// not depend on which instance subscribed.
        /// </summary>
        protected unsafe static void _EnterSample(object sender_, EventArgs e_)
        {
            CStateManager_CSharp* t = Module1.GetStateManager();
            // The OR sets only this bit and the AND with its complement clears only it, so other
            // bits are kept. For example, a mask of 3 becomes 515 on entering and returns to 3 on
            // leaving.
            t->m_nRunMotions |= 512;
        }

        protected unsafe static void _LeftSample(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* t = Module1.GetStateManager();
            t->m_nRunMotions &= ~512;
        }


        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="e"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            if (e)
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
        #endregion
        #endregion
    }
}
