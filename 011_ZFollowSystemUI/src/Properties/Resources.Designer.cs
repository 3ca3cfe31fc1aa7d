namespace ZFollowSystemUI.Properties
{


    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZFollowSystemUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   查找类似 下降 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Down
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Down", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 急停 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Estop
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Estop", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 空闲 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Idle
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Idle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 锁定 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Lock
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Lock", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Pause
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Pause", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 减速 的本地化字符串。
        /// </summary>
        internal static string ChannelState_SlowDownBeforePause
        {
            get
            {
                return ResourceManager.GetString("ChannelState_SlowDownBeforePause", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 启动 的本地化字符串。
        /// </summary>
        internal static string ChannelState_StartAfterPause
        {
            get
            {
                return ResourceManager.GetString("ChannelState_StartAfterPause", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未知 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Unknown
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Unknown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上升 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Up
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Up", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动系统急停解除。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_EstopOff
        {
            get
            {
                return ResourceManager.GetString("Log_Information_EstopOff", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动系统急停。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_EstopOn
        {
            get
            {
                return ResourceManager.GetString("Log_Information_EstopOn", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定终止。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FABreak
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FABreak", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定失败。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FAFailed
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FAFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定失败（结果 1）。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FAFailed_RET1
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FAFailed_RET1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定失败（结果 2）。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FAFailed_RET2
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FAFailed_RET2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定失败（结果 3）。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FAFailed_RET3
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FAFailed_RET3", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定开始。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FAStart
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FAStart", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动自整定成功。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FASucceed
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FASucceed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 零速比较终止。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_SZCBreak
        {
            get
            {
                return ResourceManager.GetString("Log_Information_SZCBreak", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 零速比较失败。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_SZCFailed
        {
            get
            {
                return ResourceManager.GetString("Log_Information_SZCFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 零速比较开始。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_SZCStart
        {
            get
            {
                return ResourceManager.GetString("Log_Information_SZCStart", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 零速比较成功。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_SZCSucceed
        {
            get
            {
                return ResourceManager.GetString("Log_Information_SZCSucceed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未启用双Y误差检测，不能整体回机械原点。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_2YDetectAlarm
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_2YDetectAlarm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 ：通道不在空闲状态，运动链断开。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_IsNotIdle
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_IsNotIdle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 断言失败 的本地化字符串。
        /// </summary>
        internal static string Prompt_AssertFailed
        {
            get
            {
                return ResourceManager.GetString("Prompt_AssertFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 准备暂停 的本地化字符串。
        /// </summary>
        internal static string Prompt_BeforePause
        {
            get
            {
                return ResourceManager.GetString("Prompt_BeforePause", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 准备运行 的本地化字符串。
        /// </summary>
        internal static string Prompt_BeforeRun
        {
            get
            {
                return ResourceManager.GetString("Prompt_BeforeRun", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 急停报警 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopAlm
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 缓冲区空 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopBufferEmpty
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopBufferEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 等待计数脉冲超时 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopCountTimeOut
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopCountTimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 周期时间过长 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopCycleTimeTooLarge
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopCycleTimeTooLarge", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 周期时间过短 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopCycleTimeTooSmall
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopCycleTimeTooSmall", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 双驱误差超限 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopDoubleDriverErr
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopDoubleDriverErr", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 编码器错误 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopEncodeError
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopEncodeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 限位报警 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopLimitAlm
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopLimitAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 脉冲溢出 的本地化字符串。
        /// </summary>
        internal static string Prompt_EstopPulseOverflow
        {
            get
            {
                return ResourceManager.GetString("Prompt_EstopPulseOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随中 的本地化字符串。
        /// </summary>
        internal static string Prompt_FollowOn
        {
            get
            {
                return ResourceManager.GetString("Prompt_FollowOn", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 G09准停超时 的本地化字符串。
        /// </summary>
        internal static string Prompt_G09TimeOut
        {
            get
            {
                return ResourceManager.GetString("Prompt_G09TimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮脉冲溢出 的本地化字符串。
        /// </summary>
        internal static string Prompt_HandwheelPulseOverflow
        {
            get
            {
                return ResourceManager.GetString("Prompt_HandwheelPulseOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 超出限位 的本地化字符串。
        /// </summary>
        internal static string Prompt_LockOutOfLimit
        {
            get
            {
                return ResourceManager.GetString("Prompt_LockOutOfLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟踪锁定 的本地化字符串。
        /// </summary>
        internal static string Prompt_LockTrack
        {
            get
            {
                return ResourceManager.GetString("Prompt_LockTrack", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 机床报警 的本地化字符串。
        /// </summary>
        internal static string Prompt_MachineAlm
        {
            get
            {
                return ResourceManager.GetString("Prompt_MachineAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给保持 的本地化字符串。
        /// </summary>
        internal static string Prompt_OnFeedHold
        {
            get
            {
                return ResourceManager.GetString("Prompt_OnFeedHold", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给倍率为零 的本地化字符串。
        /// </summary>
        internal static string Prompt_OnZeroFrp
        {
            get
            {
                return ResourceManager.GetString("Prompt_OnZeroFrp", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 继续运行 的本地化字符串。
        /// </summary>
        internal static string Prompt_RunContinue
        {
            get
            {
                return ResourceManager.GetString("Prompt_RunContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正常运行 的本地化字符串。
        /// </summary>
        internal static string Prompt_RunNormal
        {
            get
            {
                return ResourceManager.GetString("Prompt_RunNormal", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 仿真运行 的本地化字符串。
        /// </summary>
        internal static string Prompt_RunSimulation
        {
            get
            {
                return ResourceManager.GetString("Prompt_RunSimulation", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 单段暂停 的本地化字符串。
        /// </summary>
        internal static string Prompt_SingleBlock
        {
            get
            {
                return ResourceManager.GetString("Prompt_SingleBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 中止 的本地化字符串。
        /// </summary>
        internal static string Prompt_StopAbort
        {
            get
            {
                return ResourceManager.GetString("Prompt_StopAbort", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 中止并报告 的本地化字符串。
        /// </summary>
        internal static string Prompt_StopAbortAndReport
        {
            get
            {
                return ResourceManager.GetString("Prompt_StopAbortAndReport", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给停止 的本地化字符串。
        /// </summary>
        internal static string Prompt_StopFeedStop
        {
            get
            {
                return ResourceManager.GetString("Prompt_StopFeedStop", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正常停止 的本地化字符串。
        /// </summary>
        internal static string Prompt_StopNormal
        {
            get
            {
                return ResourceManager.GetString("Prompt_StopNormal", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 到穿孔位置 的本地化字符串。
        /// </summary>
        internal static string Prompt_ToPunchPosOn
        {
            get
            {
                return ResourceManager.GetString("Prompt_ToPunchPosOn", resourceCulture);
            }
        }
    }
}
