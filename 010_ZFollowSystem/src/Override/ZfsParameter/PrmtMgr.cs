/*
 * A single shared instance that forwards parameter writes and reads by path to the MCRuntime data
 * manager. The one-argument SetParameter overload reads, returning the value from
 * GetParameterValue.
 */
using System.Windows.Threading;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Override.ZfsParameter
{
    public class PrmtMgr
    {
        private static readonly PrmtMgr SingletonInstance = new PrmtMgr();

        public static PrmtMgr Instance
        {
            get
            {
                return SingletonInstance;
            }
        }

        private PrmtMgr()
        {
        }

        public void SetParameter(string path, object value)
        {
            MCRuntime.Instance.DataManager.SetParameterValue(path, value);
        }

        public object SetParameter(string path)
        {
            return MCRuntime.Instance.DataManager.GetParameterValue(path);
        }
    }
}
