/*
 * Watches the board's time-limited licences and, as expiry nears, warns the user, then locks every
 * channel and shuts the application down. MCBoardDeviceChecker owns a one-minute DispatcherTimer
 * and two ExpiredChecker instances, one for the standard limit and one for the OEM limit, each fed
 * its own remaining-time and base values from the device. Each tick updates the device's remaining
 * time and runs the per-minute expiry check; some ticks also run the hourly warning check.
 */
using System;
using Bravevia.MotionControl.Core;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;

namespace Bravevia.Motion.IDE
{
    internal class ExpiredChecker
    {
        public string[] Message { get; set; }
        public bool Enable { get; set; }
        private const int UnCanUseTime = 0;

        /// <summary>
        /// A remaining time of -1 means no limit: Enable is set as a side effect, turning the
        /// checker off, and the same result is returned.
        /// </summary>
        public bool IsNeedCheck(int expiredTimeLeft)
        {
            return (this.Enable = expiredTimeLeft != -1);
        }

        public void OnEvery1Hour(int expiredTimeLeft, int expiredTimeBase)
        {
            if (!this.Enable)
                return;

            int deviceTimeLeft = expiredTimeLeft;
            int baseTime = expiredTimeBase;

            // Times are in minutes, divided by 60 for display. More than a day beyond the base
            // means no warning yet. With base 2880: 3600 left falls in the one-day window, so
            // Message[0] shows (3600-2880)/60 = 12 hours; 2880 shows Message[1]; 1000 shows
            // Message[2]; a negative value goes to the expiry path.
            if (deviceTimeLeft > 24 * 60 + baseTime)
                return;
            // 距离过期只剩一天多,提示每一小时
            if (deviceTimeLeft < 24 * 60 + baseTime && deviceTimeLeft > baseTime)
                MCMessageBox.Show(String.Format(this.Message[0], Math.Round((deviceTimeLeft - baseTime) / (double)60, 1)), "NcStudio");
            else if (deviceTimeLeft == baseTime)
                MCMessageBox.Show(String.Format(this.Message[1], Math.Round((deviceTimeLeft) / (double)60, 1)), "NcStudio");
            else if (deviceTimeLeft <= baseTime && deviceTimeLeft >= 0)
                MCMessageBox.Show(String.Format(this.Message[2], Math.Round((deviceTimeLeft) / (double)60, 1)), "NcStudio");
            // 过期,走过期流程
            else
                this.OnEvery1Minute(expiredTimeLeft);
        }

        public void OnEvery1Minute(int expiredTimeLeft)
        {
            int deviceTimeLeft = expiredTimeLeft;
            if (!this.Enable)
                return;

            // 过期流程
            if (deviceTimeLeft <= UnCanUseTime)
            {
                foreach (Channel channel in MCRuntime.Instance.CurrentKernel.Channels)
                {
                    channel.SetState(ChannelState.Lock, PromptType.None, 0);
                }

                MCMessageBox.Show(this.Message[3], "NcStudio");
                System.Windows.Application.Current.Shutdown(0);
            }
        }
    }

    public class MCBoardDeviceChecker
    {
        private ulong m_nInterval = 0;
        private AbstractDevice device;
        /// <summary>
        /// Looked up at a fixed path and cached once found; a null result is looked up again on the
        /// next access.
        /// </summary>
        public AbstractDevice Device
        {
            get
            {
                return device ?? (device = MCRuntime.Instance.GetComponent<AbstractDevice>("/Kernel0/Device0"));
            }
        }
        private DispatcherTimer timer = new DispatcherTimer();
        private ExpiredChecker expired = new ExpiredChecker();
        private ExpiredChecker oemExpired = new ExpiredChecker();

        public MCBoardDeviceChecker()
        {
            timer.IsEnabled = false;
            timer.Interval = new TimeSpan(0, 1, 0);
            timer.Tick += new EventHandler(timer_Tick);

            // 未加锁提示语句
            expired.Message = new String[]
            {
                Properties.Resources.MCBoardDeviceChecker_Expired_AlertByHour,
                Properties.Resources.MCBoardDeviceChecker_Expired_48HoursLeftForceClose,
                Properties.Resources.MCBoardDeviceChecker_Expired_FoceCloseByHour,
                Properties.Resources.MCBoardDeviceChecker_Expired_ForceClosing,
            };
            // OEM锁提示语句
            oemExpired.Message = new String[]
            {
                Properties.Resources.MCBoardDeviceChecker_ExpiredLock_AlertByHour,
                Properties.Resources.MCBoardDeviceChecker_ExpiredLock_48HoursLeftForceClose,
                Properties.Resources.MCBoardDeviceChecker_ExpiredLock_FoceCloseByHour,
                Properties.Resources.MCBoardDeviceChecker_ExpiredLock_ForceClosing,
            };
        }

        public void Start()
        {
            // Nothing is checked if the device is missing or either licence has already expired.
            if (this.Device == null || this.Device.IsExpired || this.Device.IsOemExpired)
                return;

            if (Device != null)
            {
                // Because && short-circuits, oemExpired.IsNeedCheck, and so its Enable flag, is
                // only set when the standard limit is -1; the timer starts unless both limits are
                // -1.
                if (!this.expired.IsNeedCheck(this.Device.ExpiredTimeLeft) && false == this.oemExpired.IsNeedCheck(this.Device.ExpiredTimeOemLeft))
                    return;
            }
            this.m_nInterval = 0;
            timer.Start();
        }

        public void Stop()
        {
            this.m_nInterval = 0;
            timer.Stop();
        }

        private void OnEvery1Hour()
        {
            if (this.Device == null)
                return;
            this.expired.OnEvery1Hour(this.Device.ExpiredTimeLeft, this.Device.ExpiredTimeBase);
            this.oemExpired.OnEvery1Hour(this.Device.ExpiredTimeOemLeft, this.Device.ExpiredTimeOemBase);
        }
        private void OnEvery1Minute()
        {
            if (this.Device == null)
                return;
            this.Device.UpdateRemainTime();
            this.expired.OnEvery1Minute(this.device.ExpiredTimeLeft);
            this.oemExpired.OnEvery1Minute(this.device.ExpiredTimeOemLeft);
        }

        #region events

        private void timer_Tick(object sender, EventArgs e)
        {
            // 每分钟
            this.OnEvery1Minute();
            this.m_nInterval++;
            // 每小时
            if (this.m_nInterval % 60 != 1)
                return;
            OnEvery1Hour();
        }
        #endregion

    }


}
