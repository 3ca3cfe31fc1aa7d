/*
 * Hosts the follow system's subcomponents inside the motion-control kernel and drives them through
 * the kernel's lifecycle. Build creates the subcomponents registered as add-ins, appends a fixed
 * list and reads version settings from the add-in element. Initialize resolves the referenced axes
 * and bit ports and builds parameter and state nodes, first its own and then each subcomponent's.
 * Configure may switch the version by controller name before configuring every subcomponent, and
 * Dispose releases them. Channel idle queries let outside handlers report extra busy signals for
 * channel 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Actions.InitializeAction;
using ZFollowSystem.Actions.SampleActions.DataProcess;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Extend;
using ZFollowSystem.Motions;
using System.Reflection;

namespace ZFollowSystem
{
    public class ZFollowComponent : MCAbstractComponent<MCKernel>, IMCComponent
    {
        /// <summary>
        /// Directory paths filled in Build from the runtime startup settings.
        /// </summary>
        public DirDef DirDef = new DirDef();
        /// <summary>
        /// Add-in subcomponents come first, then the fixed list from AddObject; every lifecycle
        /// loop and GetSubComponent walk the list in this order.
        /// </summary>
        private readonly List<SubComponent> _prmtsObjects = new List<SubComponent>();
        private Channel _channel0;
        private Channel _channel1;
        /// <summary>
        /// Combined handlers that IsChannel1Idle asks whether channel 1 is busy.
        /// </summary>
        private Action<OneEventArgs<bool>> _extendChannel1Busy;//扩展板卡一的isbusy信号
        /// <summary>
        /// _nVersion is the active version; Build sets it to the configured default, and
        /// ConditionSelectVersion may replace it with _nChangeVersion.
        /// </summary>
        private int _nVersion = 1;
        private int _nDefaultVersion = 1;
        private int _nChangeVersion = 1;
        /// <summary>
        /// Expected as key=value, for example Controller0=name; the key is matched ignoring case
        /// and surrounding spaces.
        /// </summary>
        private string _VersionCondition = "";    // 修改版本的条件
        private bool _bChangeVersionEnable;

        /// <summary>
        /// Called in Dispose after every subcomponent has released its resources.
        /// </summary>
        public Action DisposeUnmanagerResource;

        public Channel Channel0
        {
            get
            {
                // Cached on first access, so Owner and its channel list must exist by then.
                if(_channel0 == null)
                {
                    _channel0 = Owner.Channels[0];
                }
                return _channel0;
            }
        }

        public Channel Channel1
        {
            get
            {
                if (_channel1 == null)
                {
                    _channel1 = Owner.Channels[1];
                }
                return _channel1;
            }
        }
       
        public bool IsChannel0Idle
        {
            get
            {
                return Channel0.ChannelState == ChannelState.Idle;
            }
        }

        public bool IsChannel1Idle
        {
            get
            {
                bool channel1IsIdle =  Channel1.ChannelState == ChannelState.Idle;
                if (_extendChannel1Busy != null)
                {      
                    // The busy flag starts false and all handlers share this one args object, so
                    // the value left by the last handler to write it decides; channel 1 counts as
                    // idle only when its state is Idle and that value is false.
                    OneEventArgs<bool> busyArgs = new OneEventArgs<bool>(false);
                    _extendChannel1Busy(busyArgs);
                    
                    channel1IsIdle = channel1IsIdle && !busyArgs.FirstArg;
                }
                return channel1IsIdle;
            }
        }

        public bool IsAnyChannelIdle
        {
            // Channel 1 and its busy handlers are queried only when channel 0 is not idle.
            get { return IsChannel0Idle || IsChannel1Idle; }
        }

        public bool IsAllChannelIdle
        {
            // Channel 1 and its busy handlers are queried only when channel 0 is idle.
            get { return IsChannel0Idle && IsChannel1Idle; }
        }
        //开放手动修改信号接口
        public event Action<OneEventArgs<bool>> ExtendChannel1BusyState
        {
            // Subscriptions are swapped in without a lock: if another thread changes the delegate
            // between the read and the compare-exchange, the loop retries with the new value so no
            // subscription is lost.
            add
            {
                Action<OneEventArgs<bool>> handler;
                Action<OneEventArgs<bool>> updated;
                do
                {
                    handler = _extendChannel1Busy;
                    updated = (Action<OneEventArgs<bool>>)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange<Action<OneEventArgs<bool>>>(ref _extendChannel1Busy, updated, handler) != handler);
            }

            remove
            {
                Action<OneEventArgs<bool>> handler;
                Action<OneEventArgs<bool>> updated;
                do
                {
                    handler = _extendChannel1Busy;
                    updated = (Action<OneEventArgs<bool>>)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange<Action<OneEventArgs<bool>>>(ref _extendChannel1Busy, updated, handler) != handler);
            }
        }

        //轴对象X、Y、Z
        public AxisFeedback AxisFeedbackX { get; private set; }
        public AxisFeedback AxisFeedbackY { get; private set; }
        public AxisFeedback AxisFeedbackZ { get; private set; }
        
        // variable step motion
        public VariableStepMotion VarStepMotion { get; private set; }

        public IMCBitPort EstopPort
        {
            get;
            private set;
        }

        public IMCBitPort ZMotionReady;

        public int ZIndex { get; private set; }

        public ActionAfterUi ActionAfterUi;          

        public IMCBitPort ZfsErrorPort; //聚焦系统异常信号
        
        public int Version
        {
            get { return _nVersion; }
            set { _nVersion = value; }
        }    

        /// <summary>
        /// Returns the first listed subcomponent that is a T or derives from it, or null when none
        /// is.
        /// </summary>
        public T GetSubComponent<T>() where T : SubComponent
        {
            foreach (SubComponent subComponent in _prmtsObjects)
            {
                T result = subComponent as T;
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        #region IMCComponent Members

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            ZIndex = 0;

            //初始化程序路径
            DirDef.CurAppDir = MCRuntime.Instance.StartupSetting.WorkingDirectory + "\\";
            DirDef.SampleDataDir = MCRuntime.Instance.StartupSetting.UserDirectory + "\\";

            try
            {
                // Each registered type is created with its parameterless constructor and named
                // from its ComponentName attribute; instances that are not SubComponent are
                // dropped.
                List<IAddInType> componentTypeList =
                    MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/Kernel/ZFollow/RegisterParameter", false);
              
                // Create instance
                foreach (IAddInType componentType in componentTypeList)
                {
                    string name = componentType.Element.GetAttribute("ComponentName");
                    
                    object instance = Activator.CreateInstance(componentType.ClassType);
                    SubComponent compt = instance as SubComponent;

                    if(compt != null)
                    {
                        compt.Name = name;
                        _prmtsObjects.Add(compt);
                    }                    
                }

                // Also sets Owner on every listed subcomponent, including the add-in ones created
                // above.
                AddObject();//使用其他文件的类型需要注册

            }
            catch(Exception ex)
            {
                // Any failure while creating subcomponents shows the stack trace and is rethrown
                // with that trace as the message, ending Build.
                MessageBox.Show(ex.StackTrace);
                throw new Exception(ex.StackTrace);                
            }
            
            {
                // These attributes are read outside the try block, so a non-numeric value makes
                // Convert.ToInt32 throw out of Build.
                string strValue = addInType.Element.GetAttribute("DefaultVersion");
                if (!string.IsNullOrEmpty(strValue))
                {
                    _nDefaultVersion = Convert.ToInt32(strValue);
                    _nVersion = _nDefaultVersion;
                }

                strValue = addInType.Element.GetAttribute("ChangeVersionEnable");
                if (!string.IsNullOrEmpty(strValue))
                {
                    // Any nonzero number enables version switching.
                    _bChangeVersionEnable = !(Convert.ToInt32(strValue) == 0);
                }

                strValue = addInType.Element.GetAttribute("ChangeVersion");
                if (!string.IsNullOrEmpty(strValue))
                    _nChangeVersion = Convert.ToInt32(strValue);

                strValue = addInType.Element.GetAttribute("VersionCondition");
                if (!string.IsNullOrEmpty(strValue))
                    _VersionCondition = strValue.Trim();
            
                return base.Build(addInType, ref buildError);
            }
        }

        public override void Initialize()
        {
            try
            {
                // Mode flags are set first, and references are resolved before the subcomponents
                // build their parameters.
                InitializeMode();
                InitializeRefComponent();

                ExtendParameterUnitFuction.SetExtendParameterUnitFuction();

                // Both nodes are named after this component and shared with all subcomponents,
                // which add their own entries after this component's.
                ParameterCategoryNode rootNode =
                    Owner.Owner.DataManager.Parameter.Create(Name);
                ParameterCategoryNode stateNode =
                    Owner.Owner.DataManager.State.Create(Name);

                InitializeParameter(rootNode,stateNode);

                foreach (SubComponent subComponent in _prmtsObjects)
                {
                    subComponent.InitializeParameter(rootNode,stateNode);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.StackTrace);
                throw new Exception(ex.StackTrace);    
            }

            // Reached only when every step above succeeded.
            base.Initialize();
        }

        private void InitializeParameter(ParameterCategoryNode nnt,ParameterCategoryNode state)
        {
            // Values are exposed through lambdas, so each read returns the current Version and
            // error state.
            nnt.CreateParamterNode<int>(
                "Version",
                () =>
                {
                    return Version;
                });
            state.CreateParamterNode<bool>(
                "IsZfsStateError",
                () =>
                {
                    return IsZfsStateError;
                });
        }

        /// <summary>
        /// 返回聚焦系统异常状态
        /// </summary>
        public bool IsZfsStateError
        {
            // False when the error port could not be resolved.
            get { return ZfsErrorPort != null && ZfsErrorPort.Value; }
        }

        private void InitializeRefComponent()
        {
            AxisFeedbackX =
                RefComponentManager.GetComponent<AxisFeedback>(
                    "AxisFeedbackX");

            AxisFeedbackY =
                RefComponentManager.GetComponent<AxisFeedback>(
                    "AxisFeedbackY");

            AxisFeedbackZ =
                RefComponentManager.GetComponent<AxisFeedback>(
                    "AxisFeedbackZ");

            VarStepMotion =
                RefComponentManager.GetComponent<VariableStepMotion>(
                    "VarStepMotion"
                    );

            EstopPort =
                RefBitPortManager.GetBitPort("EstopPort");

            ZMotionReady =
                RefBitPortManager.GetBitPort("ZMotionReady");
           
            // The error port is optional, and any exception leaves it null; the lookups above are
            // not caught, so a failure there ends Initialize.
            try
            {
                ZfsErrorPort =
                    RefBitPortManager.GetBitPort("ZfsStateError");
            }
            catch (System.Exception )
            {
                ZfsErrorPort = null;
            }
        }

        public override void Configure()
        {
            try
            {
                // Set before ConditionSelectVersion, which keeps the default version in
                // simulation.
                if (Owner.Owner.CurrentKernel.Device.IsSimulation)
                {
                    AppMode.IsSimulatedDriver = true;
                }
                ConditionSelectVersion();
                
                foreach(SubComponent subComponent in _prmtsObjects)
                {
                    subComponent.Configure();
                }

                // The presence of this file alone switches on test mode and runtime logging.
                if (File.Exists("C:\\IsRecord"))
                {
                    AppMode.IsTestMode = true;
                    RecordData.WhetherRecordRuntimeLog = true;
                }

                // Created here but initialized only when the application raises Loaded.
                ActionAfterUi = new ActionAfterUi(this);
                IMCApplication app = MCRuntime.Instance.Application;
                app.Loaded += (o, e) =>
                                   {
                                       ActionAfterUi.Initilize();
                                   };

                // Set only after every subcomponent has been configured; any exception is rethrown
                // with its message and stack trace.
                IsConfigured = true;

            }            
            catch (Exception ex)
            {
                var strError = ex.Message + "\n" + ex.StackTrace;
                throw new Exception(strError);
            }
        }

        /// <summary>根据不同的控制器选择不同的版本，条件为 Controller0=控制器名 或 Controller1=控制器名</summary>
        protected virtual void ConditionSelectVersion()
        {
            try
            {
                // The version stays unchanged when switching is disabled or the driver is
                // simulated.
                if (!_bChangeVersionEnable) return;
                                    
                if (AppMode.IsSimulatedDriver) return;                    // 手动为模拟模式，使用默认版本
              
                // "Controller1=ABC" splits into the key and the expected name, and fewer than two
                // parts keeps the current version. For controller0 the name is compared as
                // written; for controller1 both sides are trimmed.
                var conditionParts = _VersionCondition.Split(new[]{"="}, StringSplitOptions.None);
                if (conditionParts.Length < 2) return;
                
                if (conditionParts[0].ToLower().Trim() == "controller0")
                {
                    if (conditionParts[1] == GetInformation("controller", "0")) Version = _nChangeVersion;
                }
                else if (conditionParts[0].ToLower().Trim() == "controller1")
                {
                    if (conditionParts[1].Trim() == GetInformation("controller", "1").Trim()) Version = _nChangeVersion;
                }

            }
            catch (Exception ex)
            {
                string strError = ex.Message + "\n" + ex.StackTrace;
                throw new Exception(strError);
            }
        
        }
        /// <summary>通过反射调用其他组件的函数，在使用时注意对反射中输入和输出的转换</summary>
        private string GetInformation(string key, string Id)
        {
            // Only the controller key is handled; other keys return an empty string.
            if (key.ToLower().Trim() == "controller")
            {
                try
                {
                    // Looks up the information component on the current channel and calls its
                    // GetControllerName by reflection with the parsed id; any exception, including
                    // a non-numeric id, yields an empty string.
                    MCAbstractComponent<Channel> component = MCRuntime.Instance.CurrentKernel.CurrentChannel.GetComponent("InformationComponent0");
                    if(component != null)
                    { 
                        Type type = component.GetType();
                        MethodInfo method = type.GetMethod("GetControllerName");

                        return method.Invoke(component, (new object[]{Int32.Parse(Id)})) as string;
                    }
                } catch(Exception)
                {
                    return "";
                }
               
            }
            return "";
        }

        protected override void Dispose(bool dispose)
        {
            try
            {
                // Marked unconfigured first; then the UI action, the subcomponents and the public
                // callback release resources in that order, before the base disposal.
                this.IsConfigured = false;

                if (ActionAfterUi != null)
                    ActionAfterUi.Existed();
                foreach (SubComponent subComponent in _prmtsObjects)
                    subComponent.DisposeUnmanagerResource();

                if (DisposeUnmanagerResource != null)
                {
                    DisposeUnmanagerResource();
                }
                // A short pause after releasing resources, before the base class disposes.
                Thread.Sleep(20);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace);
                throw new Exception(ex.StackTrace);
            }

            base.Dispose(dispose);
        }
        #endregion

        private void InitializeMode()
        {
            AppMode.IsInDesignMode = false;

            // Self mode is set when the host application's resource assembly is named NcStudio;
            // otherwise the flag is left as it was.
            if (Application.ResourceAssembly.GetName().Name == "NcStudio")
            {
                AppMode.IsSelfMode = true;
            }
        }

        private void AddObject()
        {
            // The order of this list is the order in which Initialize and Configure reach these
            // subcomponents.
            _prmtsObjects.Add(
                new DeviceControl());
            _prmtsObjects.Add(
                new ZfsAxes());
            _prmtsObjects.Add(
               new ExtendManualMotion());
            
            //动作
            //采样动作组件
            _prmtsObjects.Add(
                new Actions.SampleActions.Sample());

            //实时动作组件
            _prmtsObjects.Add(
                new Actions.RealTimeActions.DetectRealTimeCptValue.CuttingFromOutOfEdge());
            _prmtsObjects.Add(
                new Actions.RealTimeActions.DetectRealTimeStatus());

            //边缘检测动作组件
            _prmtsObjects.Add(
                new Actions.DetectEdgePointsAction.EdgeFinder());

            //急停或者停止动作
            _prmtsObjects.Add(
                new Actions.StopOrEstopAction.StopOrEstop());

            //Z轴运动参考值自动变化组件，（往上运动的动作组件）
            _prmtsObjects.Add(
                new Actions.ZAxeActions.ZAxeUpMotion());

            _prmtsObjects.Add(
                new Actions.SensitivityLevelAction.SensitivityLevelManager());

            //数据
            //数据组件
            _prmtsObjects.Add(
                new Actions.RealTimeActions.RealTimeData.RealTimeCptValueData());
            _prmtsObjects.Add(
                new Actions.RealTimeActions.RealTimeData.RealTimeFollowErrorData());
            _prmtsObjects.Add(
                new Actions.SampleActions.SampleDataManager());

            //Z轴组件
            _prmtsObjects.Add(
                new Actions.ZAxeActions.ZMotion());

            //Z轴碰撞限制组件
            _prmtsObjects.Add(
                new Actions.ZAxeActions.CollideLimit.ManualCollideLimit());

            _prmtsObjects.Add(
                new Actions.CheckFrequencyDividingRatio.AutoCheckPgRatio());

            _prmtsObjects.Add(
                new Actions.InitializeAction.TaskInfomation());

            _prmtsObjects.Add(
                new Actions.RealTimeActions.FollowState());

            _prmtsObjects.Add(
                new Actions.RealTimeActions.DetectRealTimeCptValue.CuttingFromOutOfEdge_R2());

            _prmtsObjects.Add(
                new Actions.FollowControler.HighPlaceFollow());
            _prmtsObjects.Add(
                new Actions.ZAxeActions.PunchAction.GradualDown());

            foreach (SubComponent subComponent in _prmtsObjects)
            {
                subComponent.Owner = this;
            }
        }
    }
}
