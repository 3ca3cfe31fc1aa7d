/*
 * Hosts the WPF application object that other parts call into, plus a set of XML-configured
 * commands that jog, step, set parameters, move the focus and resume tasks on a motion-control
 * runtime. The application runs delegates on its dispatcher through Call and BeginCall, and raises
 * Loaded once the message loop starts. Each command reads its settings from its add-in element's
 * attributes in Build. CanExecute then checks channel and motion state, and Execute resolves the
 * runtime components by path or reference name each time. The laser jog variant keeps a static
 * low-speed flag, shared by all its instances, that channel-state events reset. The pre-action
 * task command runs its actions asynchronously and posts any failure back to the application's
 * dispatcher.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Xml;
using Microsoft.VisualC;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CNceApplication : System.Windows.Application, IMCApplication, IDisposable
    {
        /// <summary>
        /// Run invokes the subscribers once, after the dispatcher starts processing. DisposeManaged
        /// drops every subscriber.
        /// </summary>
        public virtual event System.EventHandler<EventArgs> Loaded;

        /// <summary>
        /// Copies the event to a local before testing it. An unsubscribe racing between the null
        /// check and the call therefore cannot leave a null delegate to invoke. With no subscribers
        /// nothing happens.
        /// </summary>
        protected virtual void raise_Loaded(object value0, EventArgs value1)
        {
            var h = Loaded;

            if (!(h == null))
            {
                h(value0, value1);
            }
        }

        /// <summary>
        /// Runs the delegate synchronously on the application's dispatcher at Send priority and
        /// returns its result, so a caller on another thread blocks until the UI thread has run it.
        /// A null delegate returns null without touching the dispatcher.
        /// </summary>
        public virtual object Call(System.Delegate method_, object[] args_)
        {
            if (method_ == null)
            {
                return null;
            }

            return this.Dispatcher.Invoke((System.Delegate)method_, System.Windows.Threading.DispatcherPriority.Send, args_);
        }

        /// <summary>
        /// Queues the delegate on the dispatcher at Send priority and returns at once without a
        /// result. A null delegate is ignored. The pre-action command uses this to move a caught
        /// exception onto the UI thread.
        /// </summary>
        public virtual void BeginCall(System.Delegate method_, object[] args_)
        {
            if (!(method_ == null))
            {
                this.Dispatcher.BeginInvoke((System.Delegate)method_, System.Windows.Threading.DispatcherPriority.Send, args_);
            }
        }

        /// <summary>
        /// The application-level build always reports success and leaves the error string
        /// untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Build(IAddInType addInType, ref string buildError)
        {
            return true;
        }

        /// <summary>
        /// Returns the static instance field, which is null until something assigns it.
        /// </summary>
        public static CNceApplication GetNceApplication()
        {
            return ms_pNceApplication;
        }

        /// <summary>
        /// Pointer to the native host application. DisposeUnmanaged is the only place in this class
        /// that changes it.
        /// </summary>
        protected unsafe CApplication* m_pApp;
        static CNceApplication ms_pNceApplication = null;
        /// <summary>
        /// The flag selects exactly one branch. True clears the Loaded subscribers and false drops
        /// the native pointer; neither call does both.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                DisposeManaged();
            }
            else
            {
                DisposeUnmanaged();
            }
        }

        /// <summary>
        /// Public disposal passes true, so it clears the Loaded subscribers but leaves m_pApp as it
        /// is. SuppressFinalize follows so the runtime does not also finalize the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 运行应用程序：消息循环开始后引发 Loaded（组件在 Configure 中订阅）
        /// </summary>
        void IMCApplication.Run()
        {
            // Must be queued before base.Run, because Run blocks until the application shuts down.
            // At Loaded priority the dispatcher runs it after work queued at higher priorities, so
            // Loaded fires once with this application as sender.
            this.Dispatcher.BeginInvoke(new Action(() => raise_Loaded(this, EventArgs.Empty)), DispatcherPriority.Loaded);
            base.Run();
        }

        /// <summary>
        /// 释放托管资源：不再引发 Loaded
        /// </summary>
        protected virtual void DisposeManaged()
        {
            Loaded = null;
        }

        /// <summary>
        /// 释放非托管资源：原生宿主的应用程序不归本对象所有，只放下指针
        /// </summary>
        protected unsafe virtual void DisposeUnmanaged()
        {
            m_pApp = null;
        }
    }

    /// <summary>
    /// Sets the named parameter taken from the "Parameter" attribute to the command argument.
    /// </summary>
    public class CSetParameterCommand : CommandBase
    {
        public CSetParameterCommand()
        {
            m_strParameterName = "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            // GetAttribute gives an empty string when the attribute is absent, so Build succeeds
            // either way. Whether the name resolves is only checked later, through CanExecute.
            this.m_strParameterName = pElement.GetAttribute("Parameter");
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 参数节点存在时可以执行
        /// </summary>
        public override bool CanExecute(object parameter_)
        {
            return GetParameterNode() != null;
        }

        /// <summary>
        /// 命令参数转换为节点的数据类型后写入节点
        /// </summary>
        public override void Execute(object parameter_)
        {
            IParameterNode pParamNode = GetParameterNode();
            // The target type is the runtime type of the node's current value, so the node keeps
            // its type. For example, a node holding a double that is given the string "0.5"
            // receives 0.5, parsed with the invariant culture whatever the UI culture. A
            // conversion that fails throws out of Execute.
            pParamNode.Value = Convert.ChangeType(parameter_, pParamNode.Value.GetType(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null when the runtime or its data manager is missing. Otherwise it looks the
        /// node up by the configured name on every call rather than caching it.
        /// </summary>
        protected IParameterNode GetParameterNode()
        {
            if (MCRuntime.Instance == null || MCRuntime.Instance.DataManager == null)
            {
                return null;
            }

            return MCRuntime.Instance.DataManager.GetParaemterNode(this.m_strParameterName);
        }

        protected string m_strParameterName;
    }

    /// <summary>
    /// Drives the Boolean parameter ManuSpeedComponent1_IsTurboOn from a string command argument.
    /// </summary>
    public class CSetJogTurboCommand : CommandBase
    {
        /// <summary>
        /// Needs the runtime, its data manager and the turbo node, plus a string argument equal to
        /// "", "True", "False" or "Switch". The comparisons are case-sensitive, so "true" leaves
        /// the command disabled.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            IParameterNode pParamNode;

            if (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null)
            {
                pParamNode = MCRuntime.Instance.DataManager.GetParaemterNode("ManuSpeedComponent1_IsTurboOn");
            }
            else
            {
                pParamNode = null;
            }

            // The Boolean check keeps the command disabled when the parameter exists with another
            // type. A null argument also keeps the command disabled.
            if (!(pParamNode == null) && pParamNode.Value.GetType().FullName == "System.Boolean")
            {
                if (parameter_ != null && parameter_.GetType().FullName == "System.String")
                {
                    if (parameter_.ToString() == "" || parameter_.ToString() == "True" || parameter_.ToString() == "False" || parameter_.ToString() == "Switch")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public CSetJogTurboCommand()
        {
        }

        /// <summary>
        /// "True"、"False" 打开或关闭超快点动，"Switch" 和 "" 切换
        /// </summary>
        public override void Execute(object parameter_)
        {
            // Does no null checks of its own and relies on CanExecute having passed. It reads the
            // runtime, the node and the argument directly.
            IParameterNode pParamNode = MCRuntime.Instance.DataManager.GetParaemterNode("ManuSpeedComponent1_IsTurboOn");
            string strValue = parameter_.ToString();
            // "Switch" or "" inverts the current value; otherwise the result is whether the string
            // equals "True". For example, current true with "Switch" gives false, and "False"
            // gives false whatever the current value.
            pParamNode.Value = (strValue == "Switch" || strValue == "") ? !(bool)pParamNode.Value : strValue == "True";
        }
    }

    /// <summary>
    /// Jogs one axis of a jog motion component found by path. The axis and direction are fixed at
    /// build time.
    /// </summary>
    public class CJogCommand : CommandBase
    {
        /// <summary>
        /// Until Build succeeds the axis is -1 and the direction 0. The default motion path stays
        /// in use unless the Motion attribute names another.
        /// </summary>
        public CJogCommand()
        {
            m_nAxis = -1;
            m_nDir = 0;
            m_strMotionPath = "/Kernel0/Channel0/JogMotion0";
            m_strSpeedParam = "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            // "0", "x" or "X" map to axis 0, and likewise for 1 and 2. Anything else fails Build
            // before base.Build runs, including a missing attribute, which reads as an empty
            // string.
            strValue = pElement.GetAttribute("Axis");

            if (strValue.Equals("0") || strValue.Equals("x") || strValue.Equals("X"))
            {
                this.m_nAxis = 0;
            }
            else if (strValue.Equals("1") || strValue.Equals("y") || strValue.Equals("Y"))
            {
                this.m_nAxis = 1;
            }
            else if (strValue.Equals("2") || strValue.Equals("z") || strValue.Equals("Z"))
            {
                this.m_nAxis = 2;
            }
            else
            {
                return false;
            }

            string strDir = null;
            // Direction is case-sensitive: "N" maps to -1, "S" (release) to 0 and "P" to 1. Any
            // other value, "n" included, fails Build.
            strDir = pElement.GetAttribute("Dir");

            if (strDir.Equals("N"))
            {
                this.m_nDir = -1;
            }
            else if (strDir.Equals("S"))
            {
                this.m_nDir = 0;
            }
            else if (strDir.Equals("P"))
            {
                this.m_nDir = 1;
            }
            else
            {
                return false;
            }

            // An absent Speed attribute leaves an empty name, and Execute then keeps the motion's
            // current velocity.
            this.m_strSpeedParam = pElement.GetAttribute("Speed");
            string strMotionPath = pElement.GetAttribute("Motion");

            if (!strMotionPath.Equals(""))
            {
                this.m_strMotionPath = strMotionPath;
            }

            // Resolving the motion here makes a wrong or unavailable path fail Build instead of
            // every later call. The motion is still looked up again on each CanExecute and
            // Execute.
            if (GetJogMotion() == null)
            {
                return false;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// Needs the motion to be an AbstractMotion with an owning channel. It then allows an Idle
        /// channel, a Running channel whose current motion is this jog, or an Estop channel when
        /// the motion implements IAutoReleaseLimit and CanReleaseLimit allows this direction on
        /// this axis.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            IJogMotion pJogMotion = GetJogMotion();
            IAutoReleaseLimit pReleaseLimit = pJogMotion as IAutoReleaseLimit;
            AbstractMotion pMotion = pJogMotion as AbstractMotion;
            Channel pChannel;

            if (pMotion != null)
            {
                pChannel = pMotion.Owner;
            }
            else
            {
                pChannel = null;
            }

            if (pChannel == null)
            {
                return false;
            }

            Direction emDir = Direction.Undefined;

            // "S" (0) keeps Direction.Undefined and is still passed to CanReleaseLimit.
            switch (this.m_nDir)
            {
                case -1:
                    emDir = Direction.Negative;
                    break;

                case 0:
                    break;

                case 1:
                    emDir = Direction.Positive;
                    break;
            }

            // For example, a Running channel executing a different motion is refused. An Estop
            // channel with a "P" jog on axis 1 is allowed only if CanReleaseLimit(Positive, 1)
            // returns true.
            if (pChannel.ChannelState != ChannelState.Idle)
            {
                if (pChannel.ChannelState != ChannelState.Running || pChannel.CurrentMotion != pJogMotion)
                {
                    if (pChannel.ChannelState != ChannelState.Estop || pReleaseLimit == null || !pReleaseLimit.CanReleaseLimit(emDir, this.m_nAxis))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// "S" 松开：点动减速停下后退出；否则进入点动，给了 Speed 参数时取它作点动速度，再按方向运动该轴
        /// </summary>
        public override void Execute(object parameter_)
        {
            IJogMotion pJogMotion = GetJogMotion();

            if (pJogMotion == null)
            {
                return;
            }

            // Release skips Enter, so it never switches the motion into jog mode. It only forwards
            // Direction.Undefined for the axis.
            if (this.m_nDir == 0)
            {
                pJogMotion.RunAxis(Direction.Undefined, this.m_nAxis);
                return;
            }

            // The motion is entered at most once per jog. Enter is skipped when the motion is
            // already entered, and if Enter returns false the press is dropped silently.
            if (!pJogMotion.IsEntered && !pJogMotion.Enter())
            {
                return;
            }

            if (this.m_strSpeedParam.Length > 0)
            {
                pJogMotion.Velocity = Convert.ToDouble(MCRuntime.Instance.DataManager.GetParameterValue(this.m_strSpeedParam));
            }

            // The direction comes from a direct cast of -1 or 1, unlike the explicit switch in
            // CanExecute.
            pJogMotion.RunAxis((Direction)this.m_nDir, this.m_nAxis);
        }

        /// <summary>
        /// Returns null without a runtime. Otherwise it resolves the component at the configured
        /// path on each call, with no caching.
        /// </summary>
        protected IJogMotion GetJogMotion()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<IJogMotion>(this.m_strMotionPath);
        }

        /// <summary>
        /// Axis index 0, 1 or 2 after a successful Build, and -1 before.
        /// </summary>
        protected int m_nAxis;
        /// <summary>
        /// -1, 0 or 1 for "N", "S" and "P".
        /// </summary>
        protected int m_nDir;
        protected string m_strMotionPath;
        /// <summary>
        /// Name of the speed parameter; empty when no Speed attribute was given.
        /// </summary>
        protected string m_strSpeedParam;
    }

    /// <summary>
    /// Jog variant that also reads optional RefBitPort and EnableParam attributes, and clears the
    /// shared exchange flag whenever the channel enters Idle or Estop.
    /// </summary>
    public class CJogCommand_Laser : CJogCommand
    {
        public CJogCommand_Laser()
        {
            m_strRefBitPort = "";
            m_strEnableParam = "";
        }

        /// <summary>
        /// Subscribes each instance to state changes of the first channel of the current kernel.
        /// This needs the runtime, its current kernel and at least one channel to exist when
        /// Initialize runs.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            MCRuntime.Instance.CurrentKernel.Channels[0].StateChanged += channel_StateChanged;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            strValue = pElement.GetAttribute("RefBitPort");

            // Only non-empty values replace the empty defaults. The base Build then parses Axis,
            // Dir, Speed and Motion, and can still fail.
            if (strValue.Length > 0)
            {
                this.m_strRefBitPort = strValue;
            }

            strValue = pElement.GetAttribute("EnableParam");

            if (strValue.Length > 0)
            {
                this.m_strEnableParam = strValue;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// Writes the static flag, so one channel entering Idle or Estop resets low-speed mode for
        /// every laser jog command at once. For example, Running to Idle clears it.
        /// </summary>
        public void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {
            // Only a transition into Idle or into Estop counts. Repeated events that stay in the
            // same state do not clear the flag.
            if (e_.OldState != ChannelState.Idle && e_.NewState == ChannelState.Idle
                    || e_.OldState != ChannelState.Estop && e_.NewState == ChannelState.Estop)
            {
                m_bExchange = false;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            // Refuses a motion without an owning channel before deferring to the base state rules.
            AbstractMotion pMotion = GetJogMotion() as AbstractMotion;
            Channel pChannel;

            if (pMotion != null)
            {
                pChannel = pMotion.Owner;
            }
            else
            {
                pChannel = null;
            }

            if (pChannel == null)
            {
                return false;
            }

            return base.CanExecute(parameter_);
        }

        /// <summary>
        /// 出光点动：使能参数打开且参考端口（出光）有效时以手动低速点动，否则以手动高速；
        /// 一次出光点动后保持低速，直到通道回到空闲或急停
        /// </summary>
        public override void Execute(object parameter_)
        {
            IJogMotion pJogMotion = GetJogMotion();

            // Release ("S") and a missing motion go straight to the base. The base handles both
            // without touching the speeds or the flag.
            if (pJogMotion == null || this.m_nDir == 0)
            {
                base.Execute(parameter_);
                return;
            }

            // Both manual speeds are reread on each press into static fields shared by all
            // instances.
            m_nManuSpeedLow = Convert.ToDouble(MCRuntime.Instance.DataManager.GetParameterValue("ManuSpeedComponent1_ManuSpeedLow"));
            m_nManuSpeedHigh = Convert.ToDouble(MCRuntime.Instance.DataManager.GetParameterValue("ManuSpeedComponent1_ManuSpeedHigh"));

            // The reference bit port is looked up only when RefBitPort was given. Without it
            // pLaser stays null, and this press cannot set the flag.
            IMCBitPort pLaser = this.m_strRefBitPort.Length > 0 ? MCRuntime.Instance.CurrentKernel.BitPortManager.GetBitPort(this.m_strRefBitPort) : null;
            // An empty EnableParam counts as enabled. Otherwise the parameter's value goes through
            // Convert.ToBoolean.
            bool bEnable = this.m_strEnableParam.Length == 0 || Convert.ToBoolean(MCRuntime.Instance.DataManager.GetParameterValue(this.m_strEnableParam));

            // With low 5 and high 50, an enabled command with the port on sets velocity 5. A later
            // press with the port off still gets 5, until the channel enters Idle or Estop; after
            // that it gets 50.
            if (bEnable && pLaser != null && pLaser.Value)
            {
                m_bExchange = true;
            }

            // When a Speed attribute was given, base.Execute sets Velocity again from that
            // parameter. This low/high choice therefore only holds for commands configured without
            // Speed.
            pJogMotion.Velocity = m_bExchange ? m_nManuSpeedLow : m_nManuSpeedHigh;
            base.Execute(parameter_);
        }

        /// <summary>
        /// Static, so it is shared by every instance and says nothing about which command set it.
        /// </summary>
        protected static bool m_bExchange = false;
        /// <summary>
        /// Holds a double despite its prefix: the last low manual speed read by any instance.
        /// </summary>
        protected static double m_nManuSpeedLow = 0;
        protected static double m_nManuSpeedHigh = 0;
        protected string m_strRefBitPort;
        protected string m_strEnableParam;
    }

    /// <summary>
    /// Moves the focus through the component registered under the reference name "FCImp".
    /// </summary>
    public class CFocusCtrlCommand : CommandBase
    {
        public CFocusCtrlCommand()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            // Always true, so the command never disables itself. Failures, such as an argument
            // that cannot be converted, show up only in Execute.
            return true;
        }

        /// <summary>
        /// 通过引用 "FCImp" 的调焦接口把焦点移到命令参数给的位置
        /// </summary>
        public override void Execute(object parameter_)
        {
            // The component is looked up on every call. The argument is converted with the
            // invariant culture, so "1.5" gives 1.5, and the target is set before the move is
            // requested.
            IFocusControl pFocusControl = MCRefComponentManager.GetComponent<IFocusControl>("FCImp");
            pFocusControl.SetTargetFocusPosition(Convert.ToDouble(parameter_, CultureInfo.InvariantCulture));
            pFocusControl.MoveToTargetPositionIdele();
        }
    }

    /// <summary>
    /// Steps one axis by a distance passed as the command argument, using an increase motion
    /// component found by path.
    /// </summary>
    public class CIncCommand : CommandBase
    {
        public CIncCommand()
        {
            m_nAxis = -1;
            m_nDir = 0;
            m_strMotionPath = "/Kernel0/Channel0/IncreaseMotion0";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            strValue = pElement.GetAttribute("Axis");

            // Same axis parsing as CJogCommand: digits or the letters in either case, and anything
            // else fails Build.
            if (strValue.Equals("0") || strValue.Equals("x") || strValue.Equals("X"))
            {
                this.m_nAxis = 0;
            }
            else if (strValue.Equals("1") || strValue.Equals("y") || strValue.Equals("Y"))
            {
                this.m_nAxis = 1;
            }
            else if (strValue.Equals("2") || strValue.Equals("z") || strValue.Equals("Z"))
            {
                this.m_nAxis = 2;
            }
            else
            {
                return false;
            }

            string strDir = null;
            strDir = pElement.GetAttribute("Dir");

            // Case-sensitive "N", "S" or "P"; any other value fails Build.
            if (strDir.Equals("N"))
            {
                this.m_nDir = -1;
            }
            else if (strDir.Equals("S"))
            {
                this.m_nDir = 0;
            }
            else if (strDir.Equals("P"))
            {
                this.m_nDir = 1;
            }
            else
            {
                return false;
            }

            string strMotionPath = pElement.GetAttribute("Motion");

            if (!strMotionPath.Equals(""))
            {
                this.m_strMotionPath = strMotionPath;
            }

            // The motion must resolve at build time, or Build fails without calling base.Build.
            if (GetIncreaseMotion() == null)
            {
                return false;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 通道空闲，或步进已进入且不在运动时可以执行
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            return CanStep(GetIncreaseMotion());
        }

        /// <summary>
        /// Returns false when the argument is not an AbstractMotion or has no owning channel.
        /// Otherwise it is true for an Idle channel, or for a step motion that is entered and not
        /// busy. For example, a Running channel with an entered, idle step motion is allowed, and a
        /// busy one is refused.
        /// </summary>
        internal static bool CanStep(IIncreaseMotion pIncreaseMotion_)
        {
            AbstractMotion pMotion = pIncreaseMotion_ as AbstractMotion;

            if (pMotion == null || pMotion.Owner == null)
            {
                return false;
            }

            return pMotion.Owner.ChannelState == ChannelState.Idle || (pIncreaseMotion_.IsEntered && !pIncreaseMotion_.IsBusy);
        }

        public override void Execute(object parameter_)
        {
            IIncreaseMotion pIncreaseMotion = GetIncreaseMotion();

            if (pIncreaseMotion == null)
            {
                return;
            }

            // These guards keep the indices within the ranges Build can produce, so a command that
            // was never built (axis -1) does nothing.
            if (this.m_nAxis < 0 || this.m_nAxis > 2)
            {
                return;
            }

            if (this.m_nDir < -1 || this.m_nDir > 1)
            {
                return;
            }

            double nDistance = 0;
            bool bValidDistance = false;

            // Only a string argument is parsed, with Float style and the invariant culture; a
            // number passed as a double stays invalid. The accepted range is 0.001 to 1e10
            // inclusive. "0.5" and "1e3" are valid, "0.0005" is not, and "abc" leaves 0 and is
            // invalid.
            if (parameter_ != null && parameter_.GetType().FullName == "System.String")
            {
                double.TryParse(parameter_.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out nDistance);
                bValidDistance = !(nDistance < 0.001) && !(10000000000.0 < nDistance);
            }

            // Direction "S" (0) goes on even without a valid distance. In that case it only acts
            // when the motion is already entered, and it runs with Direction.Undefined and the given
            // distance, 0 if absent.
            if (!bValidDistance && this.m_nDir != 0)
            {
                return;
            }

            // "P" and "N" enter the motion if needed. "S" acts only on an already entered motion
            // and never enters it.
            if (this.m_nDir != 0 || pIncreaseMotion.IsEntered)
            {
                if (pIncreaseMotion.IsEntered || pIncreaseMotion.Enter())
                {
                    // The distance is always non-negative; the direction alone gives the sign of
                    // the step.
                    pIncreaseMotion.Distance = nDistance;
                    Direction emDir = Direction.Undefined;
                    int nDir = this.m_nDir;

                    if (nDir == -1)
                    {
                        emDir = Direction.Negative;
                    }
                    else if (nDir == 1)
                    {
                        emDir = Direction.Positive;
                    }

                    pIncreaseMotion.RunAxis(emDir, this.m_nAxis);
                }
            }
        }

        /// <summary>
        /// Returns null without a runtime. Otherwise it resolves the component at the configured
        /// path on each call.
        /// </summary>
        protected IIncreaseMotion GetIncreaseMotion()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<IIncreaseMotion>(this.m_strMotionPath);
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }

        protected int m_nAxis;
        protected int m_nDir;
        protected string m_strMotionPath;
    }

    /// <summary>
    /// Behaves like CIncCommand, except that the target axis converts the argument before it
    /// becomes the step distance.
    /// </summary>
    public class CIncCommand_Degree : CommandBase
    {
        public CIncCommand_Degree()
        {
            m_nAxis = -1;
            m_nDir = 0;
            m_strMotionPath = "/Kernel0/Channel0/IncreaseMotion0";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            strValue = pElement.GetAttribute("Axis");

            if (strValue.Equals("0") || strValue.Equals("x") || strValue.Equals("X"))
            {
                this.m_nAxis = 0;
            }
            else if (strValue.Equals("1") || strValue.Equals("y") || strValue.Equals("Y"))
            {
                this.m_nAxis = 1;
            }
            else if (strValue.Equals("2") || strValue.Equals("z") || strValue.Equals("Z"))
            {
                this.m_nAxis = 2;
            }
            else
            {
                return false;
            }

            string strDir = null;
            strDir = pElement.GetAttribute("Dir");

            if (strDir.Equals("N"))
            {
                this.m_nDir = -1;
            }
            else if (strDir.Equals("S"))
            {
                this.m_nDir = 0;
            }
            else if (strDir.Equals("P"))
            {
                this.m_nDir = 1;
            }
            else
            {
                return false;
            }

            string strMotionPath = pElement.GetAttribute("Motion");

            if (!strMotionPath.Equals(""))
            {
                this.m_strMotionPath = strMotionPath;
            }

            if (GetIncreaseMotion() == null)
            {
                return false;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 同 CIncCommand：通道空闲，或步进已进入且不在运动时可以执行
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            return CIncCommand.CanStep(GetIncreaseMotion());
        }

        public override void Execute(object parameter_)
        {
            IIncreaseMotion pIncreaseMotion = GetIncreaseMotion();

            if (pIncreaseMotion == null)
            {
                return;
            }

            if (this.m_nAxis < 0 || this.m_nAxis > 2)
            {
                return;
            }

            if (this.m_nDir < -1 || this.m_nDir > 1)
            {
                return;
            }

            double nDistance = 0;
            bool bValidDistance = false;

            if (parameter_ != null && parameter_.GetType().FullName == "System.String")
            {
                double.TryParse(parameter_.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out nDistance);
                bValidDistance = !(nDistance < 0.001) && !(10000000000.0 < nDistance);
            }

            if (!bValidDistance && this.m_nDir != 0)
            {
                return;
            }

            if (this.m_nDir != 0 || pIncreaseMotion.IsEntered)
            {
                if (pIncreaseMotion.IsEntered || pIncreaseMotion.Enter())
                {
                    // Looks up the same path again, as an AbstractMotion, and takes the axis at
                    // this index from its owning channel. The explicit cast throws if that axis is
                    // not a MockRotaryAxis.
                    MockRotaryAxis pAngleAxis = (MockRotaryAxis)(GetAbstractMotion().Owner.Axes[this.m_nAxis]);
                    // Distance receives the axis's AngleToArc of the entered value, not the value
                    // itself. For "S" with no valid argument, that is AngleToArc(0).
                    pIncreaseMotion.Distance = pAngleAxis.AngleToArc(nDistance);
                    Direction emDir = Direction.Undefined;
                    int nDir = this.m_nDir;

                    if (nDir == -1)
                    {
                        emDir = Direction.Negative;
                    }
                    else if (nDir == 1)
                    {
                        emDir = Direction.Positive;
                    }

                    pIncreaseMotion.RunAxis(emDir, this.m_nAxis);
                }
            }
        }

        protected IIncreaseMotion GetIncreaseMotion()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<IIncreaseMotion>(this.m_strMotionPath);
        }

        /// <summary>
        /// Same path and lookup as GetIncreaseMotion, typed as AbstractMotion to reach the owning
        /// channel's axes.
        /// </summary>
        protected AbstractMotion GetAbstractMotion()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<AbstractMotion>(this.m_strMotionPath);
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }

        protected int m_nAxis;
        protected int m_nDir;
        protected string m_strMotionPath;
    }

    public class CJogCommand_Degree : CJogCommand
    {
        public CJogCommand_Degree()
        {
        }

        public AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }
    }

    /// <summary>
    /// Steps one axis with a distance and velocity taken from named parameters; the command
    /// argument is ignored.
    /// </summary>
    public class CIncParamerCommand : CommandBase
    {
        public CIncParamerCommand()
        {
            m_nAxis = -1;
            m_nDir = 0;
            // The default path targets the motion in Channel1, while the other step commands
            // default to Channel0.
            m_strMotionPath = "/Kernel0/Channel1/IncreaseMotion1";
            m_strIncParam = "";
            m_strIncVelocity = "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            strValue = pElement.GetAttribute("Axis");

            if (strValue.Equals("0") || strValue.Equals("x") || strValue.Equals("X"))
            {
                this.m_nAxis = 0;
            }
            else if (strValue.Equals("1") || strValue.Equals("y") || strValue.Equals("Y"))
            {
                this.m_nAxis = 1;
            }
            else if (strValue.Equals("2") || strValue.Equals("z") || strValue.Equals("Z"))
            {
                this.m_nAxis = 2;
            }
            else
            {
                return false;
            }

            string strDir = null;
            strDir = pElement.GetAttribute("Dir");

            if (strDir.Equals("N"))
            {
                this.m_nDir = -1;
            }
            else if (strDir.Equals("S"))
            {
                this.m_nDir = 0;
            }
            else if (strDir.Equals("P"))
            {
                this.m_nDir = 1;
            }
            else
            {
                return false;
            }

            // Neither parameter name is checked here. Empty or unresolved names only matter when
            // Execute reads them.
            this.m_strIncParam = pElement.GetAttribute("ParameterInc");
            this.m_strIncVelocity = pElement.GetAttribute("ParameterVelocity");
            string strMotionPath = pElement.GetAttribute("Motion");

            if (!strMotionPath.Equals(""))
            {
                this.m_strMotionPath = strMotionPath;
            }

            if (GetIncreaseMotion() == null)
            {
                return false;
            }

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// Looser than CanStep: apart from the missing-channel case, every channel state except
        /// Estop is accepted while the motion is not busy. For example, a Running channel with an
        /// idle step motion is allowed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            IIncreaseMotion pIncreaseMotion = GetIncreaseMotion();
            AbstractMotion pMotion = pIncreaseMotion as AbstractMotion;
            Channel pChannel;

            if (pMotion != null)
            {
                pChannel = pMotion.Owner;
            }
            else
            {
                pChannel = null;
            }

            if (pChannel == null)
            {
                return false;
            }

            if (pIncreaseMotion.IsBusy)
            {
                return false;
            }

            return pChannel.ChannelState != ChannelState.Estop;
        }

        /// <summary>
        /// 步长和速度取自 ParameterInc、ParameterVelocity 指定的参数，按方向运动该轴；"S" 只对已进入的步进起作用
        /// </summary>
        public override void Execute(object parameter_)
        {
            IIncreaseMotion pIncreaseMotion = GetIncreaseMotion();

            // "S" on a motion that is not entered does nothing. "S" on an entered one still reads
            // both parameters and runs.
            if (pIncreaseMotion == null || (this.m_nDir == 0 && !pIncreaseMotion.IsEntered))
            {
                return;
            }

            if (pIncreaseMotion.IsEntered || pIncreaseMotion.Enter())
            {
                MCDataManager pDataManager = MCRuntime.Instance.DataManager;
                pIncreaseMotion.Distance = Convert.ToDouble(pDataManager.GetParameterValue(this.m_strIncParam));
                pIncreaseMotion.Velocity = Convert.ToDouble(pDataManager.GetParameterValue(this.m_strIncVelocity));
                // The direction is cast directly from -1, 0 or 1.
                pIncreaseMotion.RunAxis((Direction)this.m_nDir, this.m_nAxis);
            }
        }

        protected IIncreaseMotion GetIncreaseMotion()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<IIncreaseMotion>(this.m_strMotionPath);
        }

        protected int m_nAxis;
        protected int m_nDir;
        protected string m_strMotionPath;
        protected string m_strIncParam;
        protected string m_strIncVelocity;
    }

    /// <summary>
    /// Turns one step into a line of incremental G-code and runs it through the task motion
    /// referenced as "TaskMotion", instead of through an increase motion.
    /// </summary>
    public class CIncCommand_ViaInterp : CommandBase
    {
        public CIncCommand_ViaInterp()
        {
            m_nAxis = -1;
            m_nDir = 0;
            m_strSpeedParam = "";
            m_strMotionType = "G01";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement pElement = addInType_.Element;
            string strValue = null;
            strValue = pElement.GetAttribute("Axis");

            // Only letters are accepted here. "0", "1" and "2", which the other commands take,
            // fail Build.
            if (strValue.Equals("x") || strValue.Equals("X"))
            {
                this.m_nAxis = 0;
            }
            else if (strValue.Equals("y") || strValue.Equals("Y"))
            {
                this.m_nAxis = 1;
            }
            else if (strValue.Equals("z") || strValue.Equals("Z"))
            {
                this.m_nAxis = 2;
            }
            else
            {
                return false;
            }

            string strDir = null;
            strDir = pElement.GetAttribute("Dir");

            if (strDir.Equals("N"))
            {
                this.m_nDir = -1;
            }
            else if (strDir.Equals("S"))
            {
                this.m_nDir = 0;
            }
            else if (strDir.Equals("P"))
            {
                this.m_nDir = 1;
            }
            else
            {
                return false;
            }

            this.m_strSpeedParam = pElement.GetAttribute("Speed");
            string strMotionType = null;
            strMotionType = pElement.GetAttribute("MotionType");

            // An empty MotionType keeps G01. G00 or G01 is accepted in any letter case and stored
            // as written, so "g00" appears in lowercase in the generated code. Anything else fails
            // Build.
            if (!string.IsNullOrEmpty(strMotionType))
            {
                if (string.Compare(strMotionType, "G00", true) != 0 && string.Compare(strMotionType, "G01", true) != 0)
                {
                    return false;
                }

                this.m_strMotionType = strMotionType;
            }

            // No component check happens at build time; TaskMotion is only looked up in CanExecute
            // and Execute.
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 第一个通道空闲、有存储代码运动（引用 "TaskMotion"）时可以执行
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute(object parameter_)
        {
            // The && skips the channel read when TaskMotion is missing. The channel read itself
            // needs the runtime and its current kernel to exist.
            return MCRefComponentManager.GetComponent<TaskMemoryCode>("TaskMotion") != null
                && MCRuntime.Instance.CurrentKernel.Channels[0].ChannelState == ChannelState.Idle;
        }

        /// <summary>
        /// 命令参数是步长（0.001 到 1e10）：一段增量代码 "G91 MotionType 轴±步长 F速度" 经存储代码运动插补；
        /// 速度取自 Speed 指定的参数（毫米/秒，F 为毫米/分），没给 Speed 时不写 F
        /// </summary>
        public override void Execute(object parameter_)
        {
            double nDistance = 0;

            // Release ("S"), a null argument, text that does not parse and a distance outside
            // 0.001 to 1e10 all return without generating code. Unlike CIncCommand, the argument
            // need not be a string, because any argument is turned into text with ToString.
            if (this.m_nDir == 0 || parameter_ == null
                || !double.TryParse(parameter_.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out nDistance)
                || nDistance < 0.001 || nDistance > 10000000000.0)
            {
                return;
            }

            // With Axis "Y", Dir "N" and argument "2.5" this gives "G91 G01 Y-2.5". The sign comes
            // from multiplying by m_nDir, and the invariant culture keeps the decimal point.
            string strCode = string.Format(CultureInfo.InvariantCulture, "G91 {0} {1}{2}", this.m_strMotionType, "XYZ"[this.m_nAxis], this.m_nDir * nDistance);

            if (this.m_strSpeedParam.Length > 0)
            {
                // The parameter value is multiplied by 60: a Speed value of 10 appends " F600",
                // giving "G91 G01 Y-2.5 F600".
                strCode += string.Format(CultureInfo.InvariantCulture, " F{0}", Convert.ToDouble(MCRuntime.Instance.DataManager.GetParameterValue(this.m_strSpeedParam)) * 60);
            }

            TaskMemoryCode pCodeMotion = MCRefComponentManager.GetComponent<TaskMemoryCode>("TaskMotion");
            // Assigns the code, then enters the task motion. Each press overwrites the previous
            // MemoryCode.
            pCodeMotion.MemoryCode = strCode;
            pCodeMotion.Enter();
        }

        protected int m_nAxis;
        protected int m_nDir;
        protected string m_strSpeedParam;
        protected string m_strMotionType;
    }

    public partial class TaskStartOrContineCommand_PreAction : TaskStartOrContineCommand
    {
        /// <summary>
        /// Reads PreAction, which is empty when absent, and binds m_action to Continue so Execute
        /// can run it asynchronously.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            this.m_strPreAction = addInType_.Element.GetAttribute("PreAction");
            this.m_action = Continue;
            return base.Build(addInType_, ref buildError_);
        }

        public override void Execute(object parameter)
        {
            // Only a Pausing channel with bit port SBP.MotionGxx set takes the pre-action path;
            // every other state goes straight to the base start-or-continue. The bit port manager
            // is null without a runtime, and the named port is expected to exist.
            if (this.AbstractTaskMotion.Owner.ChannelState == ChannelState.Pausing && GetAbstractBitPortManager().GetBitPort("SBP.MotionGxx").Value)
            {
                // The delegate's BeginInvoke starts Continue asynchronously and returns at once.
                // The IAsyncResult is discarded, so Execute neither waits for nor observes the
                // outcome.
                m_action.BeginInvoke(parameter, null, null);
            }
            else
            {
                base.Execute(parameter);
            }
        }

        /// <summary>
        /// Runs the pre-action tokens in order, then continues the task. Before each token it
        /// rechecks CanExecute, and once that is false it abandons the rest, including the final
        /// continue.
        /// </summary>
        protected void Continue(object parameter)
        {
            try
            {
                // Split without options keeps empty entries, so "A;B  C" yields "A", "B", "" and
                // "C". Each of them, the empty one included, passes the CanExecute check and
                // reaches PunchStringParser.DoAction. An empty PreAction yields one empty token.
                string[] prestrArray = m_strPreAction.Split(' ', ';', '\t', '\r', '\n');

                for (int i = 0; i < prestrArray.Length; i++)
                {
                    if (!CanExecute(parameter))
                    {
                        return;
                    }

                    string strAction = prestrArray[i];
                    PunchStringParser.DoAction(strAction);
                }
            }
            catch (Exception ex)
            {
                // A failure stops the remaining tokens, and the exception is posted to the
                // application's dispatcher to be rethrown there. Execution then still falls
                // through to the base continue below.
                MCRuntime.Instance.Application.BeginCall(new Action<Exception>(ThrowException), new object[] { ex });
            }

            if (base.CanExecute(parameter))
            {
                base.Execute(parameter);
            }
        }

        /// <summary>
        /// Runs on the dispatcher through BeginCall. It puts the original exception's ToString,
        /// stack trace included, into the message of a new Exception so the failure surfaces on the
        /// UI thread.
        /// </summary>
        protected void ThrowException(Exception e_)
        {
            throw new Exception(e_.ToString());
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }

            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }

        /// <summary>
        /// Int32 nodes take the value as is, and Boolean nodes become true for any non-zero value:
        /// 5 gives true and 0 gives false. A missing runtime, data manager or node, or a node of
        /// another type, leaves everything unchanged.
        /// </summary>
        protected void SetNamedParameter_Int32(string strParamName_, int nValue_)
        {
            IParameterNode pParamNode;
            MCDataManager pDataManager;

            if (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null)
            {
                pDataManager = MCRuntime.Instance.DataManager;
            }
            else
            {
                pDataManager = null;
            }

            if (pDataManager != null)
            {
                pParamNode = pDataManager.GetParaemterNode(strParamName_);

                if (pParamNode != null)
                {
                    if (pParamNode.Value.GetType().FullName == "System.Int32")
                    {
                        pParamNode.Value = nValue_;
                    }
                    else if (pParamNode.Value.GetType().FullName == "System.Boolean")
                    {
                        byte nBoolValue;

                        if (nValue_ == 0)
                        {
                            nBoolValue = 0;
                        }
                        else
                        {
                            nBoolValue = 1;
                        }

                        byte nTempValue = nBoolValue;
                        pParamNode.Value = nTempValue != 0;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse mapping: Int32 nodes return their value and Boolean nodes return 1 or 0. Any
        /// missing piece, or another node type, gives 0, so 0 cannot tell a stored zero from a
        /// failed lookup.
        /// </summary>
        protected int GetNamedParameter_Int32(string strParamName_)
        {
            IParameterNode pParamNode;
            int nValue;
            MCDataManager pDataManager;

            if (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null)
            {
                pDataManager = MCRuntime.Instance.DataManager;
            }
            else
            {
                pDataManager = null;
            }

            if (pDataManager == null)
            {
                return 0;
            }

            pParamNode = pDataManager.GetParaemterNode(strParamName_);

            if (pParamNode == null)
            {
                return 0;
            }

            nValue = 0;

            if (pParamNode.Value.GetType().FullName == "System.Int32")
            {
                nValue = (int)(pParamNode.Value);
            }
            else if (pParamNode.Value.GetType().FullName == "System.Boolean")
            {
                bool bTemp = (bool)pParamNode.Value;
                nValue = bTemp ? 1 : 0;
            }

            return nValue;
        }

        /// <summary>
        /// Bound to Continue in Build and null before then, so the pre-action path in Execute needs
        /// a built command.
        /// </summary>
        private Action<object> m_action;
        /// <summary>
        /// Raw PreAction attribute text, split again on every Continue run.
        /// </summary>
        private string m_strPreAction;
    }
}
