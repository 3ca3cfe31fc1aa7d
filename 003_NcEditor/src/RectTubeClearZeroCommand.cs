/*
 * Calls SetWorkcoor on the command's coordinate object, cast to GWorkcoor, with first arguments 0,
 * 1 and 2 and a value of 0 each. The execution checks come from the base class.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class RectTubeClearZeroCommand : GWorkcoorCommandAbstract
    {
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }
        public override void Execute(object parameter)
        {
           GWorkcoor GCoor = (GWorkcoor)Coor;
           GCoor.SetWorkcoor(0, 0);
           GCoor.SetWorkcoor(1, 0);
           GCoor.SetWorkcoor(2, 0);
          
        }
    }
}
