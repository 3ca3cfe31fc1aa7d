/*
 * Converts one axis's displacements between physical and nominal coordinates by handling its
 * WritingFifo2 and ReadingFifo2 events. Each direction keeps running totals and passes them
 * through doer, and the event receives the difference between successive converted totals, so
 * conversion errors do not build up. doer must be assigned before either event fires.
 */
namespace Bravevia.MotionControl.Core
{
    public class AxisVerticalCompensationHelper
    {
        private double downPhysical;
        private double downNominal;
        private double upPhysical;
        private double upNominal;
        private AbstractAxis axis;
        public AxisVerticalCompensationDoer doer;

        public double DownPhysical { get { return downPhysical; } }
        public double DownNominal { get { return downNominal; } }
        public double UpPhysical { get { return upPhysical; } }
        public double UpNominal { get { return upNominal; } }
        public AbstractAxis Axis { get { return axis; } }

        public AxisVerticalCompensationHelper(AbstractAxis axis)
        {
            this.axis = axis;
            this.axis.WritingFifo2 += OnWritingCommand;
            this.axis.ReadingFifo2 += OnReadingCommand;
        }

        private void OnWritingCommand(object sender, DisplacementEventAgrs e)
        {
            downPhysical += e.PhysicalDisplacement;
            // Example: downPhysical goes from 10 to 10.5, doer maps it to 10.2, and the previous
            // downNominal was 10.0, so the command is written with a nominal displacement of 0.2.
            var newDownNominal = doer.GetNominal(this, downPhysical);
            e.NominalDisplacement = newDownNominal - this.downNominal;
            downNominal = newDownNominal;
        }

        private void OnReadingCommand(object sender, DisplacementEventAgrs e)
        {
            upNominal += e.NominalDisplacement;
            var newUpPhysical = doer.GetPhysical(this, upNominal);
            e.PhysicalDisplacement = newUpPhysical - upPhysical;
            upPhysical = newUpPhysical;
        }

        /// <summary>
        /// 更新上层的位置，注意沟通使用
        /// </summary>
        public void UpdateUpNominal()
        {
            this.upNominal = axis.Position;
        }

        public void UpdateUpPhysical()
        {
           // Uses the current upNominal, so UpdateUpNominal must run first for the pair to stay
           // consistent.
           this.upPhysical = doer.GetPhysical(this, upNominal);
        }

        /// <summary>
        /// 将上层的位置更新到下层，注意同步
        /// </summary>
        public void UpdateDownFifo()
        {
            // Copies the upper totals into the lower ones, so the next written displacement is
            // measured from the position the axis reads back.
            this.downNominal = upNominal;
            this.downPhysical = upPhysical;
        }
    }
}
