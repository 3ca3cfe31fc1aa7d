/*
 * In simulated-driver mode, polls whether the Z axis has reached the follow height. Configure
 * stores the axes and parameter source and starts a System.Threading.Timer that first fires after
 * 100 ms, then every 500 ms, and calls SetState on a thread-pool thread. Outside simulation, no
 * timer is created and IsSimuInPlace changes only through its parameter node.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Axes;
using System;
using System.Threading;

namespace ZFollowSystem.DeviceConnect.DeviceSimu
{
    public class SimuState 
    {
        private ZfsAxes _axes;
        private SetOtherParameters _setOtherPrmt;
        private Timer _timer;
        public int SimuStateValue = 0;
        /// <summary>
        /// 模拟到位状态
        /// </summary>
        public bool IsSimuInPlace { get; set; }

        /// <summary>
        /// 设置模拟状态
        /// </summary>
        public void SetState()
        {
            if (!AppMode.IsSimulatedDriver) return;

            var z = _axes.CurrentZ;
            var followHeight = _setOtherPrmt.FollowHeight;
            // Counts as in place when Z is within 0.001 of the follow height.
            if (Math.Abs(z - followHeight) < 1e-3)
            {
                IsSimuInPlace = true;
            }
            else
            {
                IsSimuInPlace = false;
            }
        }

        public void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            state.CreateParamterNode("IsSimuInPlace", () => IsSimuInPlace, d => IsSimuInPlace = d);
        }

        /// <summary>
        /// 配置
        /// </summary>
        public void Configure(ZfsAxes axes, SetOtherParameters setOtherPrmt)
        {
            if (!AppMode.IsSimulatedDriver) return;

            _axes = axes;
            _setOtherPrmt = setOtherPrmt;

            _timer = new Timer(o => SetState(), null, 100, 500);
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void DisposeUnmanagerResource()
        {
            // The timer is null when Configure returned early outside simulation.
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }
    }
}
