/*
 * Rotary axis built on MockRotaryAxis that accepts and discards ordinary writes and reports 0 on
 * reads, so only calls through MainAxisWrite reach the base axis. Configure unbinds the
 * pulse-total share once the base configuration has run.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace NcEditor
{
    public class CBranchRevAxisComponent : MockRotaryAxis
    {
        #region CBranchRevAxisComponent
        public CBranchRevAxisComponent()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region IMCAbstractComponent成员

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
            base.Configure();
            PulseTotalShare.Unbind();
        }
        #endregion

        #region MockRotaryAxis成员
        /// <summary>
        /// Separate entry point to the base Write, needed because the displacement Write override
        /// below returns true without doing anything.
        /// </summary>
        public virtual bool MainAxisWrite(double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            return base.Write(physicalDisplacement, shareDownFifoType);
        }

        public override bool Write(int pulse128, ShareDownFifoType shareDownFifoType)
        {
            return true;
        }

        public override bool Write(double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            return true;
        }

        /// <summary>
        /// The base Read is still called, so whatever it does with the FIFO takes place, but its
        /// value is discarded and 0 is returned.
        /// </summary>
        public override double Read(ShareUpFifoType shareUpFifoType)
        {
            base.Read(shareUpFifoType);
            return 0;
        }
        #endregion
    }
}
