/*
 * Runs the start-up steps that follow UI creation, plus the matching shutdown. The constructor
 * resolves the device, sensitivity and sample sub-components once from the ZFollowComponent.
 * Initilize pushes sample data and device parameters, sets a pause parameter and starts the two
 * device timers. Existed stops and disposes those timers, undoing only the timer part of
 * Initilize.
 */
using System;
using Bravevia.MotionControl.Core;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.SensitivityLevelAction;
using ZFollowSystem.Actions.SampleActions;

namespace ZFollowSystem.Actions.InitializeAction
{
    public class ActionAfterUi
    {
        readonly DeviceControl _deviceControl;
        readonly SensitivityLevelManager _sensitivityLevelManager;
        readonly SampleDataManager _sampleDataManager;

        /// <summary>
        /// Sub-components are fetched once here and kept in readonly fields for the later calls.
        /// </summary>
        public ActionAfterUi(ZFollowComponent zFollowComponent)
        {
            _deviceControl = zFollowComponent.GetSubComponent<DeviceControl>();
            _sensitivityLevelManager = zFollowComponent.GetSubComponent<SensitivityLevelManager>();
            _sampleDataManager = zFollowComponent.GetSubComponent<SampleDataManager>();
        }
        public void Initilize()
        {
            //上传采样数据
            _sampleDataManager.UploadSampleData();
            //上传控制参数
            _deviceControl.PrePrmtMgr.UploadCfgParameters();
            //z轴最大速度
            _deviceControl.OtherPrmtMgr.SetDeviceMaxVelocity(_deviceControl.OtherPrmtMgr.ZDeviceMaxVelocity);
            //随动高度
            _deviceControl.OtherPrmtMgr.SetDeviceFollowHeight(_deviceControl.OtherPrmtMgr.FollowHeight);

            //设置一些其他控件流程相关的参数
            InitOtherComponentsPrmtr();
            //启动计时与广播
            Override.DeviceTimer20.Instance.Start();
            // DeviceTimer20 starts before DeviceTimer; Existed stops them in the opposite order.
            Override.DeviceTimer.Instance.Start();

            // The property is read only so its getter runs on the Task1 component of channel 1;
            // the console line appears only when it returns null.
            AbstractTask task = MCRuntime.Instance.CurrentKernel.Channels[1].GetComponent("Task1") as AbstractTask;
            if (task.CodeFileInformation == null)
            {
                Console.WriteLine("调用一下task.CodeFileInformation，否则关闭会有问题");
            }
        }

        void InitOtherComponentsPrmtr()
        {
            //设置Z轴为0高度
            MCRuntime.Instance.DataManager.SetParameterValue("PauseMotion1_PauseZOption", 0);
        }

        public void Existed()
        {
            // Each timer is stopped before it is disposed.
            Override.DeviceTimer.Instance.Stop();
            Override.DeviceTimer.Instance.Dispose();
            Override.DeviceTimer20.Instance.Stop();
            Override.DeviceTimer20.Instance.Dispose();
        }
    }
}
