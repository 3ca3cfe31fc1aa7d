/*
 * Maps each PromptType to display text, as an extension method on the enum. Most values take a
 * resource string, a few return fixed text, and None or any unlisted value yields an empty string,
 * so this method never throws.
 */
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道提示类型静态助手类
    /// </summary>
    public static class ChannelPromptTypeHelper
    {
        /// <summary>
        /// Called as promptType.GetChannelPromptTypeDescription(); a value added to PromptType but
        /// not to this switch falls to the default branch and shows as empty text.
        /// </summary>
        public static string GetChannelPromptTypeDescription(this PromptType promptType)
        {
            switch (promptType)
            {
                // None maps to empty text, so a caller can show a blank prompt without a special
                // check.
                case PromptType.None: return string.Empty;
                // Resource strings are looked up through the generated resource class, so the text
                // follows its current culture.
                case PromptType.BeforeRun: return Resources.PromptType_BeforeRun;
                case PromptType.RunNormal: return Resources.PromptType_RunNormal;
                case PromptType.RunContinue: return Resources.PromptType_RunContinue;
                case PromptType.RunSimulation: return Resources.PromptType_RunSimulation;
                case PromptType.StopNormal: return Resources.PromptType_StopNormal;
                case PromptType.StopFeedStop: return Resources.PromptType_StopFeedStop;
                case PromptType.StopAbort: return Resources.PromptType_StopAbort;
                case PromptType.StopAbortAndReport: return Resources.PromptType_StopAbortAndReport;
                case PromptType.BeforePause: return Resources.PromptType_BeforePause;
                // M00 and M01 return these literal codes rather than resource text, so they read
                // the same in every culture.
                case PromptType.PauseOnM00: return "M00";
                case PromptType.PauseOnM01: return "M01";
                case PromptType.PauseOnSbl: return Resources.PromptType_PauseOnSbl;
                case PromptType.PauseOnFeedHold: return Resources.PromptType_PauseOnFeedHold;
                case PromptType.PauseOnZeroFrp: return Resources.PromptType_PauseOnZeroFrp;
                case PromptType.LockOutOfLimit: return Resources.PromptType_LockOutOfLimit;
                case PromptType.LockTrack: return Resources.PromptType_LockTrack;
                case PromptType.LockWPTimeOut: return Resources.PromptType_EstopWPTimeOut;
                case PromptType.EstopLimitAlm: return Resources.PromptType_EstopLimitAlm;
                case PromptType.EstopAlm: return Resources.PromptType_EstopAlm;
                case PromptType.EstopSynEstopAlm: return Resources.PromptType_EstopSynEstopAlm;
                case PromptType.EstopMachineAlm: return Resources.PromptType_EstopMachineAlm;
                case PromptType.HandwheelPulseOverflow: return Resources.PromptType_HandwheelPulseOverflow;
                case PromptType.EstopPulseOverflow: return Resources.PromptType_EstopPulseOverflow;
                case PromptType.EstopCycleTimeTooLarge: return Resources.PromptType_EstopCycleTimeTooLarge;
                case PromptType.EstopCycleTimeTooSmall: return Resources.PromptType_EstopCycleTimeTooSmall;
                case PromptType.EstopEncodeError: return Resources.PromptType_EstopEncodeError;
                case PromptType.EstopDoubleDriverErrorOutLimit: return Resources.PromptType_EstopDoubleDriverErrorOutLimit;
                case PromptType.EstopBufferEmpty: return Resources.PromptType_EstopBufferEmpty;
                case PromptType.EstopWPTimeOut: return Resources.PromptType_EstopWPTimeOut;
                case PromptType.EstopG9TimeOut: return Resources.PromptType_EstopG9TimeOut;
                case PromptType.AssertFailed: return Resources.PromptType_AssertFailed;
                // Unknown values return empty text here, whereas ChannelStateHelper.GetDescription
                // throws for an unknown ChannelState.
                default: return string.Empty;
            }
        }
    }
}
