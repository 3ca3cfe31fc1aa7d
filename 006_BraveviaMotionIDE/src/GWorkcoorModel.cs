/*
 * Wraps one motion-control component, looked up by its virtual-directory path, and reads single
 * work-coordinate values from it for the chosen coordinate type.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
namespace Bravevia.Motion.IDE
{
    public class GWorkcoorModel : ModelBase
    {
        private string virtualDirectory;
        private WorkcoorType currentType;
        public string VirtualDirectory
        {
            get
            {
                return virtualDirectory;
            }
            set
            {
                if (virtualDirectory != value)
                {
                    virtualDirectory = value;
                    // In designer mode or for a blank path the lookup is skipped, so Component
                    // keeps whatever it held before.
                    if (MCRuntime.IsDesignerMode||string.IsNullOrWhiteSpace(virtualDirectory))
                        return;
                    this.Component = MCRuntime.Instance.GetComponent<IMCName>(virtualDirectory);
                }
            }
        }
        public double GetWorkcoor(int index)
        {
            // Components that don't implement ICoor give 0 for every index.
            if (Component is ICoor)
            {
                ICoor coor = (ICoor)Component;
                // Converts the machine coordinates to work coordinates for currentType, then picks
                // one axis by index.
                return coor.MachCoorToWorkCoor(currentType)[index];
            }
            return 0;
        }

        public WorkcoorType CurrentType
        {
            get
            {
                return currentType;
            }
            set
            {
                currentType = value;
            }
        }
        public IMCName Component { get; private set; }
    }
}
