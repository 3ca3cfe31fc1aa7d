/*
 * Holds six stop-condition flags as static state and packs them into the StopStatus mask of one
 * shared SetPreParameters. Every setter stores its flag and then recomputes the whole mask from
 * all six flags, so the result never depends on the order in which flags are written.
 * InitializeParameter registers each flag as a manager-level parameter whose setter goes through
 * the same property. CfgPrmtr must therefore be assigned first, as
 * DeviceControl.InitializeParameter does.
 */
using System;
using Bravevia.Utility;

namespace ZFollowSystem.DeviceConnect
{
    public static class ExtendStopTypeSetting
    {
        private static bool _stopTypeIsInitialized;
        private static bool _stopTypeIsCollided;
        private static bool _stopTypeIsCpctValueSmall;
        private static bool _stopTypeIsJump;
        private static bool _stopTypeIsDynErrorBig;
        private static bool _stopTypeIsSpeedBig;

        /// <summary>
        /// Maps to bit 0 (value 1) of StopStatus.
        /// </summary>
        public static bool StopTypeIsInitialized
        {
            get { return _stopTypeIsInitialized; }
            set
            {
                _stopTypeIsInitialized = value;
                SetStopType();
            }
        }

        /// <summary>
        /// Maps to bit 3 (value 8) of StopStatus.
        /// </summary>
        public static bool StopTypeIsCollided
        {
            get { return _stopTypeIsCollided; }
            set
            {
                _stopTypeIsCollided = value;
                SetStopType();
            }
        }

        /// <summary>
        /// Maps to bit 4 (value 16) of StopStatus.
        /// </summary>
        public static bool StopTypeIsCpctValueSmall
        {
            get { return _stopTypeIsCpctValueSmall; }
            set
            {
                _stopTypeIsCpctValueSmall = value;
                SetStopType();
            }
        }

        /// <summary>
        /// Maps to bit 5 (value 32) of StopStatus.
        /// </summary>
        public static bool StopTypeIsJump
        {
            get { return _stopTypeIsJump; }
            set
            {
                _stopTypeIsJump = value;
                SetStopType();
            }
        }

        /// <summary>
        /// Maps to bit 6 (value 64) of StopStatus.
        /// </summary>
        public static bool StopTypeIsDynErrorBig
        {
            get { return _stopTypeIsDynErrorBig; }
            set
            {
                _stopTypeIsDynErrorBig = value;
                SetStopType();
            }
        }

        /// <summary>
        /// Maps to bit 7 (value 128) of StopStatus.
        /// </summary>
        public static bool StopTypeIsSpeedBig
        {
            get { return _stopTypeIsSpeedBig; }
            set
            {
                _stopTypeIsSpeedBig = value;
                SetStopType();
            }
        }

        public static void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // All six nodes share EffectTime Load and Level Manager, and each uses its Chinese
            // label as both name and description.
            nnt.CreateParamterNode("StopTypeIsInitialized",
                                   () => StopTypeIsInitialized, (Action<bool>) (d => StopTypeIsInitialized = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "未初始化",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "未初始化",
                                                 Level = ParameterLevel.Manager
                                             });
            nnt.CreateParamterNode("StopTypeIsCollided",
                                   () => StopTypeIsCollided, (Action<bool>) (d => StopTypeIsCollided = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "碰板",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "碰板",
                                                 Level = ParameterLevel.Manager
                                             });
            nnt.CreateParamterNode("StopTypeIsCpctValueSmall",
                                   () => StopTypeIsCpctValueSmall,
                                   (Action<bool>) (d => StopTypeIsCpctValueSmall = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "电容值过小",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "电容值过小",
                                                 Level = ParameterLevel.Manager
                                             });
            nnt.CreateParamterNode("StopTypeIsJump",
                                   () => StopTypeIsJump, (Action<bool>) (d => StopTypeIsJump = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "瞬间高度变化过大",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "瞬间高度变化过大",
                                                 Level = ParameterLevel.Manager
                                             });
            nnt.CreateParamterNode("StopTypeIsDynErrorBig",
                                   () => StopTypeIsDynErrorBig, (Action<bool>) (d => StopTypeIsDynErrorBig = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "动态误差过大",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "动态误差过大",
                                                 Level = ParameterLevel.Manager
                                             });
            nnt.CreateParamterNode("StopTypeIsSpeedBig",
                                   () => StopTypeIsSpeedBig, (Action<bool>) (d => StopTypeIsSpeedBig = d),
                                   () => new ParameterProperty
                                             {
                                                 Name = "跟随速度过大",
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Desc = "跟随速度过大",
                                                 Level = ParameterLevel.Manager
                                             });
        }

        /// <summary>
        /// Rebuilds the mask from zero by adding bit * 2^n for each flag; bits 1 and 2 are never
        /// set here. For example, Collided and Jump true with the rest false gives 8 + 32 = 40, and
        /// all six true gives 1 + 8 + 16 + 32 + 64 + 128 = 249.
        /// </summary>
        private static void SetStopType()
        {
            // The sum is at most 249, so none of the ushort casts can overflow.
            ushort mask = 0;
            int bit;

            bit = StopTypeIsInitialized ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 0));

            bit = StopTypeIsCollided ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 3));

            bit = StopTypeIsCpctValueSmall ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 4));

            bit = StopTypeIsJump ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 5));

            bit = StopTypeIsDynErrorBig ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 6));

            bit = StopTypeIsSpeedBig ? 1 : 0;
            mask += (ushort)(bit * Math.Pow(2, 7));

            CfgPrmtr.StopStatus = mask;
        }

        /// <summary>
        /// Target of every mask write; DeviceControl assigns its PrePrmtMgr here.
        /// </summary>
        public static SetPreParameters CfgPrmtr;
    }
}
