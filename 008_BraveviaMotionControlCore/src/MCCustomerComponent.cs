/*
 * A kernel component with no configuration step; Configure does nothing.
 */
namespace Bravevia.MotionControl.Core
{
    public class MCCustomerComponent : MCAbstractComponent<MCKernel>
    {
        public override void Configure()
        {
        }
    }
}
