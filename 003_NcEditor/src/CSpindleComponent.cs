/*
 * Adds smooth ramping of the power ratio (Srp) and an idle power reset to the spindle. Configure
 * subscribes OnMmTimerElapsed to the channel's multimedia timer, and UnInitialize removes it. Each
 * tick steps m_nCurrentSrp toward m_nTargetSrp through _UpdateSrp and checks the channel state.
 * When the channel turns Idle, and once on the first tick, the maximum power returns to the
 * default and ResetLaserCurrentToIdle is queued through Application.BeginCall; that call sends the
 * idle current to an Ethernet laser. The last sent current is static, and the tick count and last
 * channel state live in Module1.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public unsafe partial class CSpindleComponent : Spindle
    {
        #region 构造析构函数==

        public CSpindleComponent()
        {
            bool bConstructed = false;
            try
            {
                this.m_nSrpIncreasingSpeed = 0;
                // A target of -1 means no ramp is in progress; the current value starts at the
                // spindle's present Srp.
                this.m_nTargetSrp = -1f;
                this.m_nCurrentSrp = (float)Srp;
                this.m_nCurSrp = 100u;
                this.m_nCurMaxPower = 100u;
                this.m_nDefaultMaxPower = 100u;
                // The shared static is reset to 0 on each construction, so a first request for 0
                // is treated as already sent.
                CSpindleComponent._s_nLastLaserCurrent = 0u;
                this.m_nSrpIdle = 0u;
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region 成员变量==
        /// <summary>
        /// s/p .用于平滑增加和减少Srp
        /// </summary>
        public int m_nSrpIncreasingSpeed;
        public float m_nTargetSrp;
        public float m_nCurrentSrp;
        public uint m_nCurSrp;
        public uint m_nCurMaxPower;
        public uint m_nDefaultMaxPower;
        /// <summary>
        /// Current handed to ResetLaserCurrentToIdle; it is set just before each queued call.
        /// </summary>
        private uint m_nSrpIdle;
        private static uint _s_nLastLaserCurrent = 0u;
        #endregion

        #region 公共方法==
        public IParameterVerify Get1to1000Verify()
        {
            // Accepts 0 to 1000, matching the clamp in SetSrpIncreasingSpeed.
            return ParameterVerifyFactory.Create("[0,1000]");
        }

        public IParameterVerify GetDefaultMaxPowerVerify()
        {
            return ParameterVerifyFactory.Create("[0,100]");

        }

        #region MCAbstractComponent成员
        public override void Initialize()
        {
            base.Initialize();

            // 参数
            ParameterCategoryNode paraCategory = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            paraCategory.CreateParamterNode<int>("SrpIncreasingSpeed", ParameterUnit.Millisecond, GetSrpIncreasingSpeed, SetSrpIncreasingSpeed, GetSrpIncreasingSpeedProperty, Get1to1000Verify);
            paraCategory.CreateParamterNode<int>("MaxPower", ParameterUnit.Percent, GetMaxPower, SetMaxPower);
            paraCategory.CreateParamterNode<int>("DefaultMaxPower", ParameterUnit.Percent, GetDefaultMaxPower, SetDefaultMaxPower, GetDefaultMaxPowerProperty, GetDefaultMaxPowerVerify);
        }

        public override void Configure()
        {
            base.Configure();
            base.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        public override void UnInitialize()
        {
            // A new delegate to the same method on the same object removes the subscription that
            // Configure added.
            base.Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }

        public ParameterProperty GetSrpIncreasingSpeedProperty()
        {
            return new ParameterProperty { Name = "功率倍率上升时间", Desc = "功率倍率从0升到100%所用的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetDefaultMaxPowerProperty()
        {
            return new ParameterProperty { Name = "默认最大功率", Desc = "回到空闲时的最大功率百分比", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public int GetSrpIncreasingSpeed()
        {
            return this.m_nSrpIncreasingSpeed;
        }


        public void SetSrpIncreasingSpeed(int nValue_)
        {
            int value;
            // Clamps to the range 0 to 1000: negative input becomes 0 and anything from 1000 up
            // becomes 1000, so 1500 stores 1000.
            if (0 <= nValue_ && nValue_ < 1000)
            {
                value = nValue_;
            }
            else if (nValue_ < 0)
            {
                value = 0;
            }
            else
            {
                value = 1000;
            }
            this.m_nSrpIncreasingSpeed = value;
        }

        public int GetMaxPower()
        {
            return (int)this.m_nCurMaxPower;
        }

        public void SetMaxPower(int nValue_)
        {
            // The cast to uint turns a negative value into a large one; for example, -1 becomes
            // 4294967295.
            this.m_nCurMaxPower = (uint)nValue_;
        }

        public int GetDefaultMaxPower()
        {
            return (int)this.m_nDefaultMaxPower;
        }

        public void SetDefaultMaxPower(int nValue_)
        {
            this.m_nDefaultMaxPower = (uint)nValue_;
            // While the channel is Idle, the new default applies at once and becomes the ramp
            // target. Otherwise it waits for the next Idle transition seen by OnMmTimerElapsed.
            if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Idle)
            {
                uint maxPower;
                this.m_nCurMaxPower = (maxPower = this.m_nDefaultMaxPower);
                this.m_nTargetSrp = (float)maxPower;
            }
        }

        /// <summary>
        /// 负责平滑改变Srp
        /// </summary>
        /// <param name="nInterval_"></param>
        public void _UpdateSrp(uint nInterval_)
        {
            // A negative target means no ramp is active, so the current value just follows Srp.
            if (this.m_nTargetSrp < 0f)
            {
                this.m_nCurrentSrp = (float)Srp;
                return;
            }
            // Exact float equality ends the ramp. The rising branch caps at the target and the
            // falling branch assigns it, so the value reaches the target exactly.
            if (this.m_nCurrentSrp == this.m_nTargetSrp)
            {
                this.m_nTargetSrp = -1f;
                return;
            }
            // Decreases are not ramped: Srp jumps straight to the target.
            if (this.m_nCurrentSrp > this.m_nTargetSrp)
            {
                float srp = this.m_nTargetSrp;
                this.m_nCurrentSrp = srp;
                this.Srp = (uint)srp;
            }
            else
            {
                int srpIncreasingSpeed = this.m_nSrpIncreasingSpeed;
                // A ramp time of 0 or less makes an increase immediate.
                if (srpIncreasingSpeed <= 0)
                {
                    this.m_nCurrentSrp = this.m_nTargetSrp;
                }
                else
                {
                    // Each tick adds interval * 100 / ramp time, so a full rise from 0 to 100
                    // spans the ramp time. With interval 1 and ramp time 500, each tick adds 0.2
                    // and the rise takes 500 ticks.
                    float rampedSrp = (float)(this.m_nCurrentSrp + (float)nInterval_ * 100.0 / (float)srpIncreasingSpeed);
                    this.m_nCurrentSrp = rampedSrp;
                    float cappedSrp;
                    if (rampedSrp < this.m_nTargetSrp)
                    {
                        cappedSrp = rampedSrp;
                    }
                    else
                    {
                        cappedSrp = this.m_nTargetSrp;
                    }
                    this.m_nCurrentSrp = cappedSrp;
                }
                // The cast drops the fraction, so 12.6 gives Srp 12, while m_nCurrentSrp keeps
                // 12.6 for the next step.
                this.Srp = (uint)this.m_nCurrentSrp;
            }
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            this._UpdateSrp(base.Owner.MultimediaTimer.Interval);
            // The counter stops at 100000 so it never wraps back to 1, which would trigger the
            // first-tick reset again.
            if (Module1.s_nTimerTickCount < 100000)
            {
                Module1.s_nTimerTickCount = Module1.s_nTimerTickCount + 1;
            }
            ChannelState channelState = MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState;
            // The power reset fires when the channel turns Idle and also once on the first tick.
            if ((Module1.s_lastChannelState != ChannelState.Idle && channelState == ChannelState.Idle) || Module1.s_nTimerTickCount == 1)
            {
                uint maxPower;
                this.m_nCurMaxPower = (maxPower = this.m_nDefaultMaxPower);
                float targetSrp = (float)maxPower;
                this.m_nTargetSrp = targetSrp;
                // On the first tick the idle current is the Srp already in effect; on later Idle
                // transitions it is the default maximum power.
                if (Module1.s_nTimerTickCount == 1)
                {
                    this.m_nSrpIdle = this.Srp;
                    // The send, which may sleep, goes through Application.BeginCall and is not
                    // called directly inside the tick handler.
                    MCRuntime.Instance.Application.BeginCall(new Action(this.ResetLaserCurrentToIdle));
                }
                else
                {
                    this.m_nSrpIdle = (uint)targetSrp;
                    MCRuntime.Instance.Application.BeginCall(new Action(this.ResetLaserCurrentToIdle));
                }
            }
            // The state is saved after the check, so the next tick compares against this tick's
            // state.
            Module1.s_lastChannelState = channelState;
        }
        [return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool SetLaserCurrentPercentThruEthernet(uint nTargetCurrent_, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bForce_)
        {
            // Bit 1 of s_nStaticInitFlags marks that the Ethernet-enabled flag has been read. If
            // the read throws, the finally clears the bit so the next call tries again.
            if ((Module1.s_nStaticInitFlags & 1u) == 0u)
            {
                Module1.s_nStaticInitFlags |= 1u;
                bool done = false;
                try
                {
                    Module1.s_bEthernetLaserEnabled = Module1.IsEthernetLaserEnabled();
                    done = true;
                }
                finally
                {
                    if (!done)
                    {
                        Module1.s_nStaticInitFlags &= 4294967294u;
                    }
                }
            }
            // Without an Ethernet laser, nothing is sent and false is returned.
            if (!Module1.s_bEthernetLaserEnabled)
            {
                return false;
            }
            // A request equal to the last sent current returns true without sending anything.
            if ((ulong)nTargetCurrent_ == (ulong)CSpindleComponent._s_nLastLaserCurrent)
            {
                return true;
            }
            if ((ulong)nTargetCurrent_ == (ulong)CSpindleComponent._s_nLastLaserCurrent && !bForce_)
            {
                return false;
            }
            // Bit 2 caches the laser type the same way: it is read once and read again only if the
            // earlier read threw.
            if ((Module1.s_nStaticInitFlags & 2u) == 0u)
            {
                Module1.s_nStaticInitFlags |= 2u;
                bool done = false;
                try
                {
                    Module1.s_nEthernetLaserType = Module1.GetEthernetLaserType();
                    done = true;
                }
                finally
                {
                    if (!done)
                    {
                        Module1.s_nStaticInitFlags &= 4294967293u;
                    }
                }
            }
            bool sent = Module1.SetEthernetLaserCurrent(Module1.s_nEthernetLaserType, (int)nTargetCurrent_);
            if (sent)
            {
                // For laser type 0, a rise waits in proportion to its size. From 20 to 70 with
                // ramp time 500, the wait is (50 / 100) * 500 = 250, passed to Module1.Sleep; the
                // subtraction cannot underflow because this branch needs the target to be larger.
                if (Module1.s_nEthernetLaserType == 0 && nTargetCurrent_ > CSpindleComponent._s_nLastLaserCurrent)
                {
                    double delayMs = (double)((float)(nTargetCurrent_ - CSpindleComponent._s_nLastLaserCurrent) / 100f);
                    delayMs = (double)((float)this.GetSrpIncreasingSpeed() * delayMs);
                    if ((int)delayMs > 0)
                    {
                        Module1.Sleep((uint)delayMs);
                    }
                }
                // Only a successful send updates the shared last current, so a failed request is
                // sent again next time.
                CSpindleComponent._s_nLastLaserCurrent = nTargetCurrent_;
            }
            return sent;
        }

        private void ResetLaserCurrentToIdle()
        {
            this.SetLaserCurrentPercentThruEthernet(this.m_nSrpIdle, false);
        }

        #endregion
        #endregion
    }
}
