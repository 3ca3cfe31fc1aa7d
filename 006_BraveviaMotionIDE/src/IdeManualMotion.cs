/*
 * Binds a UI element to a manual-motion component of the motion runtime so it can be driven by
 * mouse and by a keyboard shortcut. IdeManualMotion resolves the component from ManualMotionPath
 * and waits until the element is visible before wiring anything. It then subscribes to the shared
 * timer, the window's key and deactivation events and the element's left-button events, and
 * removes them on unload when the window is found. On each timer tick it enables the element only
 * while IsBusy is false. IdeInc and IdeJog find the increment or jog component of the channel that
 * owns a given kernel axis and start or stop it. IdeJogTurbo only switches turbo on the jog
 * component.
 */
using Bravevia.MotionControl.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.ComponentModel;


namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 手动移动类型的控件，必须继承此类
    /// </summary>
    public class IdeManualMotion : IdeFunction
    {
        /// <summary>
        /// Guards Initialize so subscriptions are added once even when both Loaded and
        /// IsVisibleChanged call it. It is cleared on unload so a reload wires up again.
        /// </summary>
        private bool isInitialize;
        /// <summary>
        /// 要绑定的手册运动路径
        /// </summary>
        [Description("手动运动路径")]
        public string ManualMotionPath
        {
            get
            {
                return (string)GetValue(ManualMotionPathProperty);
            }
            set
            {
                SetValue(ManualMotionPathProperty, value);
            }
        }

        /// <summary>
        /// 快捷键键值
        /// </summary>
        [Description("快捷键键值")]
        public Key Key
        {
            get
            {
                return (Key)GetValue(KeyProperty);
            }
            set
            {
                SetValue(KeyProperty, value);
            }
        }

        /// <summary>
        /// Resolved through the runtime on every read, not cached, so each tick and each handler
        /// repeats the lookup. Subclasses replace the lookup for kernel-axis paths.
        /// </summary>
        internal virtual AbstractManualMotion ManualMotion
        {
            get
            {
                // 解析路径
                return MCRuntime.Instance.GetComponent<AbstractManualMotion>(ManualMotionPath);
            }
        }

        /// <summary>
        /// 条件
        /// </summary>
        public override bool Condition
        {
            get
            {
                // True only while the path resolves to a component.
                return ManualMotion != null;
            }
        }

        /// <summary>
        /// True only when the base reports busy and at least one channel of the current kernel is
        /// running something other than this component, including no motion at all. Example: base
        /// busy, channel 0 runs this component and channel 1 runs another motion, so the loop
        /// returns true at channel 1. If every channel runs this component, the result is false.
        /// With the base not busy, or with no channels, it is false.
        /// </summary>
        protected override bool IsBusy
        {
            get
            {
                bool result = base.IsBusy;
                var channels = MCRuntime.Instance.CurrentKernel.Channels;
                for (int i = 0; i < channels.Length; i++)
                {

                    if (result == true && channels[i].CurrentMotion != ManualMotion)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A hidden element waits for its first visibility change before wiring; the isInitialize
        /// flag makes later visibility changes harmless.
        /// </summary>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject.IsVisible == false)
            {
                AssociatedObject.IsVisibleChanged += OnAssociatedObjectIsVisibleChanged;
                return;
            }
           Initialize();
        }

        private void Initialize()
        {
            if (isInitialize == true)
            {
                return;
            }
            // The flag is set before the checks. If no window or component is found, there is no
            // retry until an unload clears it.
            isInitialize = true;
            var window = SearchWindow();
            if (window == null || ManualMotion == null)
            {
                return; 
            }
            // The shared timer drives OnTimerTick, which keeps IsEnabled in step with IsBusy.
            SigletonTimerInterval.OnTimerInterval += OnTimerTick;
            // Keys are taken at window level through Preview events, so the shortcut works
            // whichever control has focus. The subclass key handlers check that the element is
            // visible.
            window.PreviewKeyDown += OnPreviewKeyDown;
            window.PreviewKeyUp += OnPreviewKeyUp;
            window.Deactivated += OnDeactivated;
            AssociatedObject.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected void OnAssociatedObjectIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Removing a handler that was never added does nothing in .NET, so unloading after an
        /// early return from Initialize is harmless. If no window is found here, nothing is removed
        /// and isInitialize stays set.
        /// </summary>
        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            var window = SearchWindow();
            if (window == null)
            {
                return;
            }
            isInitialize = false;
            SigletonTimerInterval.OnTimerInterval -= OnTimerTick;
            window.PreviewKeyDown -= OnPreviewKeyDown;
            window.PreviewKeyUp -= OnPreviewKeyUp;
            window.Deactivated -= OnDeactivated;
            AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        /// <summary>
        /// These virtual hooks are empty; IdeInc, IdeJog and IdeJogTurbo override the ones they
        /// use.
        /// </summary>
        protected virtual void OnDeactivated(object sender, EventArgs e)
        {

        }

        protected virtual void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        protected virtual void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {

        }

        protected virtual void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {

        }
        /// <summary>
        /// IsEnabled is written only when it differs, so an unchanged state raises no property
        /// change each tick. Example: with IsBusy false and IsEnabled false, it is set to true.
        /// </summary>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            if (AssociatedObject.IsEnabled != !IsBusy)
            {
                AssociatedObject.IsEnabled = !IsBusy;
            }
        }

        // Using a DependencyProperty as the backing store for ManualPath.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ManualMotionPathProperty =
            DependencyProperty.Register("ManualMotionPath", typeof(string), typeof(IdeManualMotion), new PropertyMetadata(string.Empty));

        // Using a DependencyProperty as the backing store for Key.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(Key), typeof(IdeManualMotion), new PropertyMetadata(Key.None));
    }

    /// <summary>
    /// 增量移动
    /// </summary>
   public class IdeInc : IdeManualMotion
    {


       /// <summary>
       /// This direction is sent when motion starts; a stop sends Direction.Undefined instead.
       /// </summary>
       public Direction Direction
       {
           get
           {
               return (Direction)GetValue(DirectionProperty);
           }
           set
           {
               SetValue(DirectionProperty, value);
           }
       }

       /// <summary>
       /// Axis position within the owning channel's Axes, not within the kernel. The ManualMotion
       /// getter overwrites it whenever a kernel-axis path resolves.
       /// </summary>
       public int AxisIndex
       {
           get
           {
               return (int)GetValue(AxisIndexProperty);
           }
           set
           {
               SetValue(AxisIndexProperty, value);
           }
       }
       /// <summary>
       /// A path with exactly three '$'-separated parts is read as an unused first part, a kernel
       /// name and a kernel axis index. Example: "m$K1$2" finds the kernel named K1 and takes
       /// K1.Axes[2]. It then scans K1's channels for one containing an axis with the same Index
       /// and returns that channel's first IIncreaseMotion component. Any other shape, or any
       /// failed step, falls back to the base lookup of the whole path.
       /// </summary>
       internal override AbstractManualMotion ManualMotion
       {
           get
           {
               var strs = ManualMotionPath.Split('$');

               if (strs.Length != 3)
               {
                   return base.ManualMotion;
               }
               string name = strs[1];
               string axisIndex = strs[2];
               int axisIndexValue = -1;

               bool r =    int.TryParse(axisIndex, out axisIndexValue);

               if (r == false || axisIndexValue < 0)
               {
                   return base.ManualMotion;
               }
               MCKernel kernel = null;
               // Names must match exactly; the first kernel with that name wins.
               foreach (var item in MCRuntime.Instance.Kernels)
               {
                   if (item.Name == name)
                   {
                       kernel = item;
                       break;
                   }
               }
               if (kernel == null)
               {
                   return base.ManualMotion;
               }

               if (axisIndexValue < 0 || axisIndexValue >= kernel.Axes.Length)
               {
                   return base.ManualMotion;
               }
               var axis = kernel.Axes[axisIndexValue];
               if (axis == null)
               {
                   return base.ManualMotion;
               }
               // A channel holding the axis but no IIncreaseMotion component is passed over, and
               // the scan continues with the next channel.
               foreach (var item in kernel.Channels)
               {
                   int i = -1;
                   for (int j = 0; j < item.Axes.Length; j++)
                   {
                       // Axes are matched by their Index property, not by reference.
                       if (axis.Index == item.Axes[ j].Index)
                       {
                           i = j;
                           break;
                       }
                   }
                   if (i != -1)
                   {
                       foreach (var component in item.Components)
                       {
                           if (component is IIncreaseMotion)
                           {
                               // Side effect of the getter: AxisIndex becomes the axis position
                               // inside that channel. Example: channel Axes with Index 4 and 7 and
                               // a kernel axis with Index 7 give AxisIndex 1.
                               AxisIndex = i;
                               return component as AbstractManualMotion;
                           }
                       }
                   }


               }
               return base.ManualMotion;
           }
       }

       /// <summary>
       /// Null when the resolved component does not implement IIncreaseMotion.
       /// </summary>
       protected IIncreaseMotion IncMotion
        {
            get
            {
                return ManualMotion as IIncreaseMotion;
            }
        }

        /// <summary>
        /// The button stays usable when the channel is ready, when it is busy with this very
        /// motion, or when it is stopped while a limit can be auto-released. Because &amp;&amp;
        /// binds tighter than ||, the Running and CurrentMotion test pairs up as intended.
        /// </summary>
        protected override bool IsBusy
        {
            get
            {
                // Replaces the base rule entirely: only the channel that owns this component is
                // examined, not every channel of the current kernel.
                var auto = ManualMotion as IAutoReleaseLimit;
                var channel = ManualMotion.Owner;
                if (channel.ChannelState == ChannelState.Idle ||
                    (channel.ChannelState == ChannelState.Running 
                    && channel.CurrentMotion == ManualMotion ||
                    (channel.ChannelState == ChannelState.Estop && auto != null && auto.CanReleaseLimit())))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Losing window activation stops a running increment by sending Direction.Undefined to the
        /// same axis; nothing is sent while it is idle.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            if (IncMotion.IsBusy == false)
            {
                return; 
            }
            IncMotion.RunAxis(Direction.Undefined, AxisIndex);
        }

        /// <summary>
        /// Only the component's own busy flag is tested here. While the channel-level IsBusy is
        /// true the timer has disabled the element, and a disabled WPF element receives no mouse
        /// input. Enter comes before RunAxis, and focus then moves to the element.
        /// </summary>
        protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IncMotion.IsBusy == true)
            {
                return;
            }
            IncMotion.Enter();
            IncMotion.RunAxis(Direction, AxisIndex);
            AssociatedObject.Focus();
        }

        protected override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            // Key events come from the window, which still receives them while this element is
            // disabled, so both busy checks are needed here.
            if (e.Key == Key && AssociatedObject.IsVisible)
            {
                if (IncMotion.IsBusy == true || IsBusy == true)
                {
                    return;
                }
                IncMotion.Enter();
                IncMotion.RunAxis(Direction, AxisIndex);
                AssociatedObject.Focus();
            }
        }



       // Using a DependencyProperty as the backing store for Direction.  This enables animation, styling, binding, etc...
       public static readonly DependencyProperty DirectionProperty =
           DependencyProperty.Register("Direction", typeof(Direction), typeof(IdeInc), new PropertyMetadata(Direction.Undefined));

       // Using a DependencyProperty as the backing store for AxisIndex.  This enables animation, styling, binding, etc...
       public static readonly DependencyProperty AxisIndexProperty =
           DependencyProperty.Register("AxisIndex", typeof(int), typeof(IdeInc), new PropertyMetadata(0));
    }

    /// <summary>
    ///     JOG 运动
    /// </summary>
    public class IdeJog : IdeManualMotion
    {

        public Direction Direction
        {
            get
            {
                return (Direction)GetValue(DirectionProperty);
            }
            set
            {
                SetValue(DirectionProperty, value);
            }
        }

        public int AxisIndex
        {
            get
            {
                return (int)GetValue(AxisIndexProperty);
            }
            set
            {
                SetValue(AxisIndexProperty, value);
            }
        }
        /// <summary>
        /// Same kernel-axis path resolution as IdeInc, except that the first IJogMotion component
        /// of the matching channel is returned.
        /// </summary>
        internal override AbstractManualMotion ManualMotion
        {
            get
            {
                var strs = ManualMotionPath.Split('$');

                if (strs.Length != 3)
                {
                    return base.ManualMotion;
                }
                string name = strs[1];
                string axisIndex = strs[2];
                int axisIndexValue = -1;

                bool r = int.TryParse(axisIndex, out axisIndexValue);

                if (r == false || axisIndexValue < 0)
                {
                    return base.ManualMotion;
                }
                MCKernel kernel = null;
                foreach (var item in MCRuntime.Instance.Kernels)
                {
                    if (item.Name == name)
                    {
                        kernel = item;
                        break;
                    }
                }
                if (kernel == null)
                {
                    return base.ManualMotion;
                }

                if (axisIndexValue < 0 || axisIndexValue >= kernel.Axes.Length)
                {
                    return base.ManualMotion;
                }
                var axis = kernel.Axes[axisIndexValue];
                if (axis == null)
                {
                    return base.ManualMotion;
                }
                foreach (var item in kernel.Channels)
                {
                    int i = -1;
                    for (int j = 0; j < item.Axes.Length; j++)
                    {
                        if (axis.Index == item.Axes[j].Index)
                        {
                            i = j;
                            break;
                        }
                    }
                    if (i != -1)
                    {
                        foreach (var component in item.Components)
                        {
                            if (component is IJogMotion)
                            {
                                // As in IdeInc, the getter stores the axis position inside the
                                // channel in AxisIndex.
                                AxisIndex = i;
                                return component as AbstractManualMotion;
                            }
                        }
                    }
                }
                return base.ManualMotion;
            }
        }

        protected IJogMotion JogMotion
        {
            get
            {
                return ManualMotion as IJogMotion;
            }
        }

        /// <summary>
        /// A missing jog component counts as running, so the start handlers return early instead of
        /// calling it.
        /// </summary>
        private bool isRun
        {
            get
            {
                if (JogMotion == null)
                {
                    return true;
                }
                return JogMotion.IsBusy;
            }
        }

        /// <summary>
        /// Same owning-channel rule as IdeInc.IsBusy.
        /// </summary>
        protected override bool IsBusy
        {
            get
            {
                var auto = ManualMotion as IAutoReleaseLimit;
                var channel = ManualMotion.Owner;
                if (channel.ChannelState == ChannelState.Idle ||
                    (channel.ChannelState == ChannelState.Running
                    && channel.CurrentMotion == ManualMotion ||
                    (channel.ChannelState == ChannelState.Estop && auto != null && auto.CanReleaseLimit())))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Stops the jog on window deactivation, since a key release made while another window is
        /// active does not reach this window's PreviewKeyUp.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            if (isRun != true || JogMotion == null)
            {
                return;
            }
            JogMotion.RunAxis(Direction.Undefined, AxisIndex);
        }

        protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture is taken before the busy check, so the release is delivered here even if the
            // pointer has left the element; mouse-up frees it.
            AssociatedObject.CaptureMouse();
            if (isRun == true)
            {
                return;
            }
            JogMotion.Enter();
            JogMotion.RunAxis(Direction, AxisIndex);
        }

        /// <summary>
        /// Jog continues only while the button is held. Releasing it always sends the
        /// Direction.Undefined stop.
        /// </summary>
        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            // The stop is sent only while the jog component exists and reports busy.
            if (isRun != true || JogMotion == null)
            {
                return;
            }
            JogMotion.RunAxis(Direction.Undefined, AxisIndex);
        }

        /// <summary>
        /// Releasing the key always sends the Direction.Undefined stop, busy or not.
        /// </summary>
        protected override void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key && AssociatedObject.IsVisible)
            {
                // Releasing the shortcut sends the stop only while the jog reports busy.
                if (isRun == true && JogMotion != null)
                {
                    JogMotion.RunAxis(Direction.Undefined, AxisIndex);
                }
                return;
            }
        }

        protected override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key && AssociatedObject.IsVisible)
            {
                // isRun covers a missing or already running jog, and IsBusy covers a channel
                // occupied by something else. Both are needed because the window delivers keys
                // even while the element is disabled.
                if (isRun == true || IsBusy == true)
                {
                    return;
                }
                JogMotion.Enter();
                JogMotion.RunAxis(Direction, AxisIndex);
                AssociatedObject.Focus();
            }
        }

        // Using a DependencyProperty as the backing store for Direction.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(Direction), typeof(IdeJog), new PropertyMetadata(Direction.Undefined));

        // Using a DependencyProperty as the backing store for AxisIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AxisIndexProperty =
            DependencyProperty.Register("AxisIndex", typeof(int), typeof(IdeJog), new PropertyMetadata(0));
    }

    /// <summary>
    ///     JOG 运动, 增强模式
    /// </summary>
    public class IdeJogTurbo : IdeManualMotion
    {
        /// <summary>
        /// The turbo handlers below set IsTurboOn on this component, and Condition requires it to
        /// exist.
        /// </summary>
        protected IJogMotion JogMotion
        {
            get
            {
                return ManualMotion as IJogMotion;
            }
        }

        public override bool Condition
        {
            get
            {
                // Usable only when the component resolves and implements IJogMotion.
                return base.Condition && JogMotion != null;
            }
        }

        /// <summary>
        /// Same rule as IdeJog: the channel is free when idle, when running this component, or when
        /// e-stopped with a limit that can be released.
        /// </summary>
        protected override bool IsBusy
        {
            get
            {
                var auto = ManualMotion as IAutoReleaseLimit;
                var channel = ManualMotion.Owner;
                if (channel.ChannelState == ChannelState.Idle ||
                    (channel.ChannelState == ChannelState.Running
                    && channel.CurrentMotion == ManualMotion ||
                    (channel.ChannelState == ChannelState.Estop && auto != null && auto.CanReleaseLimit())))
                {
                    return false;
                }
                return true;
            }
        }

        protected override  void OnDeactivated(object sender, EventArgs e)
        {
            // Turbo is held only while the button or key is down; deactivation clears it just as a
            // release does.
            JogMotion.IsTurboOn = false;
        }

        protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing only raises turbo; it starts no motion and takes no mouse capture.
            JogMotion.IsTurboOn = true;
        }

        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            JogMotion.IsTurboOn = false;
        }

        protected override void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key && AssociatedObject.IsVisible)
            {
                JogMotion.IsTurboOn = false;
            }
        }

        protected override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key && AssociatedObject.IsVisible)
            {
                JogMotion.IsTurboOn = true;
            }
        }
    }
}
