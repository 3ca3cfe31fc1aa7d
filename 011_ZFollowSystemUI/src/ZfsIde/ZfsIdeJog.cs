/*
 * Jog button behaviour for one axis. Pressing the left mouse button or the configured key starts
 * the manual jog motion in Direction. Releasing either, losing mouse capture, or deactivation
 * stops it with Direction.Undefined. The motion is looked up once through MCRuntime by
 * ManualMotionPath and cached, and its owning channel is cached from it. The IsBusy override
 * decides availability from channel and limit state, while isRun keeps a running jog from being
 * started again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Motions;

namespace ZFollowSystemUI.ZfsIde
{
    public class ZfsIdeJog: IdeJog
    {
        private IJogMotion _manualJogMotion;
        private Channel _curChannel;

        /// <summary>
        /// Resolved on first use and then reused, so a later change of ManualMotionPath has no
        /// effect here.
        /// </summary>
        private IJogMotion ManualJogMotion
        {
            get
            {
                if (_manualJogMotion == null)
                {
                    _manualJogMotion = MCRuntime.Instance.GetComponent<IJogMotion>(this.ManualMotionPath);
                }
                return _manualJogMotion;
            }
        }

        private Channel CurChannel
        {
            get
            {
                if (_curChannel == null)
                {
                    // The channel is taken from the motion's Owner through AbstractMotion.
                    _curChannel = (ManualJogMotion as AbstractMotion).Owner;
                }
                return _curChannel;
            }
        }

        protected override bool IsBusy
        {
            get
            {
                var ch = CurChannel;

                bool isSvcOn = ch.ChannelState == ChannelState.Idle;

                var releaseLimitJogMotion = ManualJogMotion as IReleaseLimitJogMotion;
                // A limit state overrides the channel check: the jog is free only if the motion
                // allows a release move in this Direction.
                if (releaseLimitJogMotion != null && releaseLimitJogMotion.IsInLimitState(this.AxisIndex))
                {
                    //force can release
                    return !releaseLimitJogMotion.CanReleaseLimit(this.Direction, this.AxisIndex);
                }

                // Free when the channel is Idle, or when it is Running and this jog
                // motion is the one running it; busy in every other case.
                if (isSvcOn ||
                    (ch.ChannelState == ChannelState.Running && ch.CurrentMotion == ManualJogMotion))
                {
                    return false;
                }

                return true;
            }
        }

        private bool isRun
        {
            get
            {
                // A missing motion counts as running, so the start paths in mouse-down and
                // key-down do nothing.
                if (ManualJogMotion == null)
                {
                    return true;
                }

                return ManualJogMotion.IsBusy;
            }
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // Deactivation stops the axis only if it is moving.
            if (!isRun)
            {
                return;
            }
            ManualJogMotion.RunAxis(Direction.Undefined, AxisIndex);
        }

        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Any loss of mouse capture stops the axis, covering cases where the button-up never
            // reaches this element.
            AssociatedObject.LostMouseCapture += (o1, e1) =>
            {
                Mouse.Capture(null);
                ManualJogMotion.RunAxis(Direction.Undefined, AxisIndex);
            };
            base.OnAssociatedObjectLoaded(sender, e);
        }

        protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture is taken before the running check, so the button-up still comes back to this
            // element if the pointer leaves it.
            Mouse.Capture(AssociatedObject);
            if (isRun)
            {
                return;
            }
            ManualJogMotion.Enter();
            ManualJogMotion.RunAxis(Direction, AxisIndex);
        }

        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            // Stops the axis whether or not a jog was started.
            ManualJogMotion.RunAxis(Direction.Undefined, AxisIndex);
        }

        protected override void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only the configured key stops the axis, and only while it is running.
            if (e.Key == this.Key && AssociatedObject.IsVisible && isRun)
            {
                ManualJogMotion.RunAxis(Direction.Undefined, AxisIndex);
            }
        }

        protected override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key-down also checks base.IsBusy, which is the base class's implementation rather
            // than this override. It moves focus to the associated element after starting the jog.
            if (e.Key == this.Key && AssociatedObject.IsVisible && !isRun && !base.IsBusy)
            {
                ManualJogMotion.Enter();
                ManualJogMotion.RunAxis(Direction, AxisIndex);
                AssociatedObject.Focus();
            }
        }
    }
}
