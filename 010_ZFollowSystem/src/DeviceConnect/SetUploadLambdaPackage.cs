using System.Collections.Generic;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect
{
    /// <summary>调焦数据是每300毫秒上传一个包，每个包里最多57个位置数据和电容数据。根据上传的电容值，反推出原始的高度和距离值</summary>
    public class SetUploadLambdaPackage
    {
        private AbstractDevice _device;


        /// <summary>起始脉冲数</summary>
        public int NStartCapPluse { get; set; }

        /// <summary>每个脉冲值</summary>
        public int NStepValue { get; set; }

        /// <summary>总脉冲数量</summary>
        public int NCount { get; set; }

        public List<uint> CptValueList = new List<uint>();
        public List<uint> DistList = new List<uint>();

        public void ConfigureDevice(AbstractDevice device)
        {
            _device = device;
        }
    }
}
