/*
 * Drives two status lines, one for each ZFollowComponent channel, by turning channel state, prompt
 * type and custom-motion keys into localized text and a background/foreground brush pair.
 * TaskInfoViewModel subscribes to each channel's StateChanged event and to
 * TaskInfomation.NonChannelMotionChanged, and passes each change to a SysState, which looks up
 * tables to fill in its description and Colors fields. The view model then composes TaskInfo from
 * those fields and copies the colours onto the model. Channel 1's state changes and the
 * non-channel motion changes both write to TaskInfoModel1 and its single SysState, so whichever
 * event arrives last decides that line. The constructor seeds both lines from TaskInfomation's
 * cached values, because the events only report later changes.
 */
using System.Collections.Generic;
using static ZFollowSystemUI.ZfsComponents;
using Bravevia.MotionControl.Core;
using System.Windows.Media;
using ZFollowSystem;
using ZFollowSystemUI.Properties;

namespace ZFollowSystemUI.ViewModel.EditorUI
{
    /// <summary>
    /// 工作信息界面
    /// </summary>
    public class TaskInfoViewModel
    {
        /// <summary>
        /// 空心刀工作信息界面
        /// </summary>
        public TaskInfoModel TaskInfoModel0
        {
            get;
            // The setter is private and only the constructor assigns it, so in design mode this
            // stays null.
            private set;
        }

        /// <summary>
        /// 实心刀工作信息界面
        /// </summary>
        public TaskInfoModel TaskInfoModel1
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TaskInfoViewModel()
        {
            // In design mode the constructor returns before building either model or attaching any
            // handler.
            if (AppMode.IsInDesignMode)//用于设计阶段
                return;

            //工作信息界面ViewModel构造
            TaskInfoModel0 = new TaskInfoModel
            {
                //通道状态
                State =
                    {
                        Ch = ZfsComponents.ZFollowComponent.Channel0,
                    }
            };

            //通道状态改变时，显示工作信息
            TaskInfoModel0.State.Ch.StateChanged += (o, e) => { Channel0StateChange(e); };

            //工作信息界面ViewModel构造
            TaskInfoModel1 = new TaskInfoModel
            {
                State =
                    {
                        //通道状态
                        Ch = ZfsComponents.ZFollowComponent.Channel1,
                    }
            };
            //通道状态改变时，显示工作信息
            TaskInfoModel1.State.Ch.StateChanged += (o, e) => { Channel1StateChange(e); };

            //非通道运动改变时，显示工作信息
            TaskInfomation.NonChannelMotionChanged += OnNonChMotionChanged;

            Channel0StateChange(TaskInfomation.Channel0ChangeArgs);

            // Channel 1 shows its channel state only when it is in an Estop with the alarm prompt.
            // Otherwise it shows the current non-channel motion, because both write to the same
            // TaskInfoModel1 line.
            if (ZfsComponents.ZFollowComponent.Channel1.ChannelState == ChannelState.Estop &&
                ZfsComponents.ZFollowComponent.Channel1.PromptType == PromptType.EstopAlm)
                Channel1StateChange(TaskInfomation.Channel1ChangeArgs);

            //启动自动执行时，如果任务信息是Before状态，非通道运动改变时，不会显示信息
            //此时设置显示信息
            else
                OnNonChMotionChanged(TaskInfomation.CurMotion1Description);
        }

        /// <summary>
        /// 通道0状态改变时，显示工作信息
        /// </summary>
        /// <param name="e">通道状态改变时传递的参数</param>
        private void Channel0StateChange(ChannelStateChangeEventArgs e)
        {
            // Null args leave the previous text and colours in place.
            if (e == null)
                return;

            //更改当前通道0状态
            SysState state = TaskInfoModel0.State;
            // OnStateChanged reads the channel's live ChannelState and PromptType. From e it uses
            // only NewState, to detect an Estop.
            state.OnStateChanged(e);

            //由空闲转为锁定时，不显示信息
            if (state.CurMotionDescription == "" ||
                (e.NewState == ChannelState.Lock && e.OldState == ChannelState.Idle))
                TaskInfoModel0.TaskInfo = "";
            else
                TaskInfoModel0.TaskInfo = "  " + state.CurMotionDescription + " " + 
                   state.CurChannelState + " " + state.CurChannelPromptType;


            // Colours are applied even when the text is cleared. For example, an Idle-to-Lock
            // change shows no text but a gray background with white foreground.
            TaskInfoModel0.Background = state.Colors.Background;
            TaskInfoModel0.Foreground = state.Colors.Foreground;
        }

        /// <summary>
        /// 通道1状态改变时，显示工作信息
        /// </summary>
        /// <param name="e">通道状态改变时传递的参数</param>
        private void Channel1StateChange(ChannelStateChangeEventArgs e)
        {
            // Null args leave the previous text and colours in place.
            if (e == null)
                return;

            //更改当前通道1状态
            SysState state = TaskInfoModel1.State;
            // Channel 1 has no Idle-to-Lock exception. The line is cleared only when no motion
            // description was produced.
            state.OnStateChanged(e);

            //通道通道1在离线还是联机，无运动时状态信息不显示
            if (state.CurMotionDescription == "")
                TaskInfoModel1.TaskInfo = "";
            else
                TaskInfoModel1.TaskInfo = "  " + state.CurMotionDescription + " " +
                state.CurChannelState + " " + state.CurChannelPromptType;


            // This overwrites whatever OnNonChMotionChanged last wrote to the shared
            // TaskInfoModel1.
            TaskInfoModel1.Background = state.Colors.Background;
            TaskInfoModel1.Foreground = state.Colors.Foreground;
        }

        /// <summary>
        /// 非通道运动状态改变时，显示工作信息
        /// </summary>
        /// <param name="key">描述非通道状态的字符串</param>
        private void OnNonChMotionChanged(string key)
        {
            if (key == null)
                return;

            //更改当前通道1状态
            SysState state = TaskInfoModel1.State;
            // This replaces Colors and CustStateDescription on the SysState that channel 1 also
            // uses, so the colours set by the last channel event are lost. For example, "FollowOn"
            // gives "  " followed by Prompt_FollowOn on green with white, while "FollowOff" clears
            // the text and sets white on white.
            state.CustMotionChanged(key);

            //非通道运动结束时，不显示
            if (state.CustStateDescription == "")
                TaskInfoModel1.TaskInfo = "";
            else
                TaskInfoModel1.TaskInfo = "  " + state.CustStateDescription;


            // The colours come from the custom-motion table, not from the channel state table.
            TaskInfoModel1.Background = state.Colors.Background;
            TaskInfoModel1.Foreground = state.Colors.Foreground;
        }
    }

    /// <summary>
    /// 系统状态类
    /// </summary>
    public class SysState
    {
        /// <summary>
        /// 索引通道
        /// </summary>
        public Channel Ch;

        /// <summary>
        /// 当前通道1运动描述
        /// </summary>
        public string CurMotionDescription;

        /// <summary>
        /// 当前通道状态描述
        /// </summary>
        public string CurChannelState;

        /// <summary>
        /// 当前通道提示类型描述
        /// </summary>
        public string CurChannelPromptType;

        /// <summary>
        /// 当前通道状态颜色
        /// </summary>
        public ColorPairs Colors;

        /// <summary>
        /// 当前非通道状态描述
        /// </summary>
        public string CustStateDescription;

        #region 各种状态描述和颜色
        /// <summary>
        /// 通道状态对应的描述
        /// </summary>
        readonly Dictionary<ChannelState, string> _stateAndDescriptions = new Dictionary<ChannelState, string>
        {
            {ChannelState.Invalid, Resources.ChannelState_Unknown},
            {ChannelState.Idle, Resources.ChannelState_Idle},
            {ChannelState.Pausing, Resources.ChannelState_Pause},
            {ChannelState.Lock, Resources.ChannelState_Lock},
            {ChannelState.Estop, Resources.ChannelState_Estop},
            {ChannelState.Braking, Resources.ChannelState_SlowDownBeforePause},
            {ChannelState.Rising, Resources.ChannelState_Up},
            {ChannelState.Falling, Resources.ChannelState_Down},
            {ChannelState.Cranking, Resources.ChannelState_StartAfterPause},
        };
        /// <summary>
        /// 通道状态对应的颜色
        /// </summary>
        readonly Dictionary<ChannelState, ColorPairs> _backgroundAndDescriptions = new Dictionary<ChannelState, ColorPairs>
        {
            {ChannelState.Invalid, new ColorPairs(Brushes.White,Brushes.White)},
            {ChannelState.Idle, new ColorPairs(Brushes.White,Brushes.White)},
            {ChannelState.Pausing, new ColorPairs(Brushes.Yellow,Brushes.Black)},
            {ChannelState.Lock, new ColorPairs(Brushes.Gray,Brushes.White)},
            {ChannelState.Estop, new ColorPairs(Brushes.Red,Brushes.White)},
            {ChannelState.Braking, new ColorPairs(Brushes.Yellow,Brushes.Black)},
            {ChannelState.Rising, new ColorPairs(Brushes.Yellow,Brushes.Black)},
            {ChannelState.Falling, new ColorPairs(Brushes.Yellow,Brushes.Black)},
            {ChannelState.Cranking, new ColorPairs(Brushes.Yellow,Brushes.Black)},
        };


        /// <summary>
        /// 通道事件传递的状态信息，提示类型对应的消息
        /// </summary>
        readonly Dictionary<PromptType, string> _promptAndDescriptions = new Dictionary<PromptType, string>
        {
            {PromptType.None, " "},
            {PromptType.EstopAlm, Resources.Prompt_EstopAlm},
            {PromptType.EstopLimitAlm, Resources.Prompt_EstopLimitAlm},
            {PromptType.BeforeRun, Resources.Prompt_BeforeRun},
            {PromptType.RunNormal, Resources.Prompt_RunNormal},
            {PromptType.RunContinue,Resources.Prompt_RunContinue},
            {PromptType.RunSimulation, Resources.Prompt_RunSimulation},
            {PromptType.PauseOnFeedHold, Resources.Prompt_OnFeedHold},
            {PromptType.PauseOnZeroFrp, Resources.Prompt_OnZeroFrp},
            {PromptType.LockOutOfLimit, Resources.Prompt_LockOutOfLimit},
            {PromptType.StopNormal, Resources.Prompt_StopNormal},
            {PromptType.StopFeedStop, Resources.Prompt_StopFeedStop},
            {PromptType.StopAbort, Resources.Prompt_StopAbort},
            {PromptType.StopAbortAndReport, Resources.Prompt_StopAbortAndReport},
            {PromptType.BeforePause, Resources.Prompt_BeforePause},
            {PromptType.PauseOnM00, "M00"},
            {PromptType.PauseOnM01, "M01"},
            {PromptType.PauseOnSbl, Resources.Prompt_SingleBlock},
            {PromptType.LockTrack, Resources.Prompt_LockTrack},
            {PromptType.EstopMachineAlm,Resources.Prompt_MachineAlm},
            {PromptType.HandwheelPulseOverflow,Resources.Prompt_HandwheelPulseOverflow },
            {PromptType.EstopPulseOverflow,Resources.Prompt_EstopPulseOverflow},
            {PromptType.EstopCycleTimeTooLarge,Resources.Prompt_EstopCycleTimeTooLarge },
            {PromptType.EstopCycleTimeTooSmall,Resources.Prompt_EstopCycleTimeTooSmall},
            {PromptType.EstopEncodeError,Resources.Prompt_EstopEncodeError},
            {PromptType.EstopDoubleDriverErrorOutLimit,Resources.Prompt_EstopDoubleDriverErr},
            {PromptType.EstopBufferEmpty,Resources.Prompt_EstopBufferEmpty},
            {PromptType.EstopWPTimeOut,Resources.Prompt_EstopCountTimeOut},
            {PromptType.EstopG9TimeOut,Resources.Prompt_G09TimeOut },
            {PromptType.AssertFailed,Resources.Prompt_AssertFailed },
        };

        /// <summary>
        /// 自定义状态颜色字典
        /// </summary>
        readonly Dictionary<string, ColorPairs> _custMotionColorDict = new Dictionary<string, ColorPairs>
        {
            {"FollowOn",new ColorPairs(Brushes.Green,Brushes.White)},
            {"FollowOff",new ColorPairs(Brushes.White,Brushes.White)},
            {"ToPunchPosOn",new ColorPairs(Brushes.Green,Brushes.White)},
            {"ToPunchPosOff",new ColorPairs(Brushes.White,Brushes.White)},
        };

        /// <summary>
        /// 自定义状态文字描述字典
        /// </summary>
        readonly Dictionary<string, string> _custMotionDescDict = new Dictionary<string, string>
        {
            {"FollowOn",Resources.Prompt_FollowOn},
            {"FollowOff",""},
            {"ToPunchPosOn",Resources.Prompt_ToPunchPosOn},
            {"ToPunchPosOff",""},

        };
        #endregion


        /// <summary>
        /// 当前通道设置，并获取当前通道状态、颜色和描述
        /// </summary>
        /// <param name="e">通道状态事件触发的参数</param>
        public void OnStateChanged(ChannelStateChangeEventArgs e)
        {
            // TryGetValue sets its out field to default on a missing key, so an unlisted state or
            // prompt type sets the field to null instead of keeping the earlier text.
            _stateAndDescriptions.TryGetValue(Ch.ChannelState, out CurChannelState);
            // PromptType.None maps to a single space, so a line with no prompt ends in extra
            // spaces instead of prompt text.
            _promptAndDescriptions.TryGetValue(Ch.PromptType, out CurChannelPromptType);
            _backgroundAndDescriptions.TryGetValue(Ch.ChannelState, out Colors);

            // The description is reset before the idle check, so an idle channel always yields an
            // empty description. Both channel handlers turn that into a cleared line.
            CurMotionDescription = "";
            // What counts as idle is decided by the IsIdle extension on ChannelState, not by the
            // tables above.
            if (Ch.ChannelState.IsIdle())
                return;

            // On a new Estop the axis group replaces the motion description: "XY" by default, and
            // "Z" when this SysState is bound to Channel1. For example, channel 1 in Estop with an
            // EstopAlm prompt shows "  Z", then the Estop text, then the EstopAlm text. In any
            // other non-idle state the description comes from CurrentMotion, and stays empty when
            // there is none.
            if (e.NewState == ChannelState.Estop)
            {
                CurMotionDescription = "XY";
                // The channel is compared with == against the shared ZFollowComponent.Channel1
                // instance, which tells which line this SysState serves.
                if (Ch == ZfsComponents.ZFollowComponent.Channel1)
                    CurMotionDescription = "Z";
            }
            else if (Ch.CurrentMotion != null)
                CurMotionDescription = Ch.CurrentMotion.Description;
        }

        /// <summary>
        /// 当前自定义状态改变
        /// </summary>
        /// <param name="key">自定义状态描述字符串</param>
        public void CustMotionChanged(string key)
        {
            // Only the four listed keys are known. Any other key sets both Colors and
            // CustStateDescription to null through TryGetValue.
            _custMotionColorDict.TryGetValue(key, out Colors);
            _custMotionDescDict.TryGetValue(key, out CustStateDescription);
        }
    }

    /// <summary>
    /// 颜色组合
    /// </summary>
    public class ColorPairs
    {
        /// <summary>
        /// 前景颜色
        /// </summary>
        public readonly Brush Foreground;

        /// <summary>
        /// 背景颜色
        /// </summary>
        public readonly Brush Background;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="back">背景颜色</param>
        /// <param name="fore">前景颜色</param>
        public ColorPairs(Brush back, Brush fore)
        {
            // The parameters take the background first, the reverse of the field order. A table
            // entry such as (Brushes.Yellow, Brushes.Black) means a yellow background with black
            // text.
            Foreground = fore;
            Background = back;
        }
    }
}
