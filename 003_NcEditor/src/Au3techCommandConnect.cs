using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Au3tech;
namespace NcEditor
{
    /// <summary>
    /// Command that can always execute.
    /// </summary>
    public unsafe class Au3techCommandConnect : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
