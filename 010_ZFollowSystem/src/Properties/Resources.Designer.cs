namespace ZFollowSystem.Properties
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZFollowSystem.Properties.Resources", typeof(Resources).Assembly);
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
        ///   查找类似 Z轴反馈的分频比不能为0。 的本地化字符串。
        /// </summary>
        internal static string Log_Error_PGRatioCanNotBeZero
        {
            get
            {
                return ResourceManager.GetString("Log_Error_PGRatioCanNotBeZero", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴反馈的分频比与Z轴实际移动不符，请检查分频比。 的本地化字符串。
        /// </summary>
        internal static string Log_Error_PGRatioError
        {
            get
            {
                return ResourceManager.GetString("Log_Error_PGRatioError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定数据损坏，请重新标定。 的本地化字符串。
        /// </summary>
        internal static string Log_Error_SampleDataBroken
        {
            get
            {
                return ResourceManager.GetString("Log_Error_SampleDataBroken", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定数据不足，请重新标定。 的本地化字符串。
        /// </summary>
        internal static string Log_Error_SampleDataNotEnough
        {
            get
            {
                return ResourceManager.GetString("Log_Error_SampleDataNotEnough", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定数据处理出错： 的本地化字符串。
        /// </summary>
        internal static string Log_Error_SampleDataProcessError
        {
            get
            {
                return ResourceManager.GetString("Log_Error_SampleDataProcessError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动中检测到停止类状态，系统停止。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_EstopWhenDetectingRealtimeData
        {
            get
            {
                return ResourceManager.GetString("Log_Information_EstopWhenDetectingRealtimeData", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 打开随动失败。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FollowOpenFailed
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FollowOpenFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动意外停止。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_FollowStopUnexpectedly
        {
            get
            {
                return ResourceManager.GetString("Log_Information_FollowStopUnexpectedly", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 穿孔高度超出范围，范围为[{0}, {1}]。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_PunchHeightRangePromt
        {
            get
            {
                return ResourceManager.GetString("Log_Information_PunchHeightRangePromt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定被中断。 的本地化字符串。
        /// </summary>
        internal static string Log_Information_SampleIsInterrupted
        {
            get
            {
                return ResourceManager.GetString("Log_Information_SampleIsInterrupted", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动已打开，Z轴不能向下点动。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_FollowIsRunning
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_FollowIsRunning", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 穿孔高度必须大于0。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_PunchHeightMustUperTheFollowHeight
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_PunchHeightMustUperTheFollowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 已到达跟随高度，Z轴停止向下点动。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_ReachTheFollowHeight
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_ReachTheFollowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴已在停靠点或其上方，不再回停靠点。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_UnderDockPos
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_UnderDockPos", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴必须先回机械原点。 的本地化字符串。
        /// </summary>
        internal static string Log_Warning_ZAxisMustBackOrg
        {
            get
            {
                return ResourceManager.GetString("Log_Warning_ZAxisMustBackOrg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 差 的本地化字符串。
        /// </summary>
        internal static string Parameter_Bad
        {
            get
            {
                return ResourceManager.GetString("Parameter_Bad", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 电容补偿值，单独下发到随动控制器。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CapacitanceCom_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CapacitanceCom_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 电容补偿 的本地化字符串。
        /// </summary>
        internal static string Parameter_CapacitanceCom_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CapacitanceCom_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 电容值的滤波参数，值越大滤波越强，不能为-0.5。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgFilteringValue_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgFilteringValue_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 滤波参数 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgFilteringValue_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgFilteringValue_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动控制器的积分增益，范围[0, 65535]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKi_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKi_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 积分增益 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKi_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKi_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动控制器的比例增益，范围[0, 65535]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKp_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKp_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 比例增益 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKp_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKp_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 比例增益除以20，范围[0, 20]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKpWrap_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKpWrap_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动增益 的本地化字符串。
        /// </summary>
        internal static string Parameter_CnfgKpWrap_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CnfgKpWrap_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 电容值不大于此值时认为割嘴碰板。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CollideValue_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CollideValue_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 碰板电容值 的本地化字符串。
        /// </summary>
        internal static string Parameter_CollideValue_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CollideValue_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动控制器的抑制比，单独下发到随动控制器。 的本地化字符串。
        /// </summary>
        internal static string Parameter_DepressRation_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_DepressRation_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 抑制比 的本地化字符串。
        /// </summary>
        internal static string Parameter_DepressRation_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_DepressRation_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 高位置跟随时，跟随高度不高于此值则直接跟随到该高度，否则先在1mm处跟随再上抬。范围[1, 标定长度]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_DirectFollowHeight_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_DirectFollowHeight_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 直接跟随高度 的本地化字符串。
        /// </summary>
        internal static string Parameter_DirectFollowHeight_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_DirectFollowHeight_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动时按跟随误差动态调整比例增益。 的本地化字符串。
        /// </summary>
        internal static string Parameter_EnableDynKp_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_EnableDynKp_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 启用动态增益 的本地化字符串。
        /// </summary>
        internal static string Parameter_EnableDynKp_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_EnableDynKp_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 优 的本地化字符串。
        /// </summary>
        internal static string Parameter_Excellent
        {
            get
            {
                return ResourceManager.GetString("Parameter_Excellent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动控制器的速度前馈比，单独下发到随动控制器。 的本地化字符串。
        /// </summary>
        internal static string Parameter_FeedForRation_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_FeedForRation_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 前馈比 的本地化字符串。
        /// </summary>
        internal static string Parameter_FeedForRation_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_FeedForRation_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动时Z轴的最大加速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowAcc_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowAcc_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随加速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowAcc_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowAcc_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动时割嘴与板面保持的距离，范围[0, 标定长度]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowHeight_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowHeight_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随高度 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowHeight_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowHeight_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动时Z轴的最大速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowMaxSpeed_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowMaxSpeed_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随最大速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_FollowMaxSpeed_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_FollowMaxSpeed_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 良 的本地化字符串。
        /// </summary>
        internal static string Parameter_Good
        {
            get
            {
                return ResourceManager.GetString("Parameter_Good", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从板外切入板内，电容值在此时间内持续小于入边参照高度对应的电容值才认为入边。范围[1, 500]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_InEdgeDetecDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_InEdgeDetecDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 入边感应延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_InEdgeDetecDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_InEdgeDetecDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从板外切入板内，电容值小于此高度对应的电容值时自动打开随动。范围[0.01, 出边参照高度]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_InEdgeReferHeight_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_InEdgeReferHeight_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 入边参照高度 的本地化字符串。
        /// </summary>
        internal static string Parameter_InEdgeReferHeight_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_InEdgeReferHeight_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随误差小于此值时认为到位。 的本地化字符串。
        /// </summary>
        internal static string Parameter_InPlaceValue_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_InPlaceValue_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 到位误差 的本地化字符串。
        /// </summary>
        internal static string Parameter_InPlaceValue_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_InPlaceValue_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定时自动测定碰板电容值。 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCollidedValueAutoSetted_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCollidedValueAutoSetted_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 自动设定碰板值 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCollidedValueAutoSetted_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCollidedValueAutoSetted_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴手动点动 的本地化字符串。
        /// </summary>
        internal static string Parameter_ManualJog_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ManualJog_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板外切割时Z轴低于板面的最大下扎深度，到达后认为出边。范围[0, 5]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxDropDownDis_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxDropDownDis_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 最大下扎深度 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxDropDownDis_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxDropDownDis_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 中 的本地化字符串。
        /// </summary>
        internal static string Parameter_NotBad
        {
            get
            {
                return ResourceManager.GetString("Parameter_NotBad", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从板内切出板外，电容值在此时间内持续大于出边参照高度对应的电容值才认为出边。范围[1, 500]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutEdgeDetecDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutEdgeDetecDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 出边感应延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutEdgeDetecDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutEdgeDetecDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从板内切出板外，电容值大于此高度对应的电容值时关闭随动。范围[入边参照高度, 20]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutEdgeReferHeight_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutEdgeReferHeight_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 出边参照高度 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutEdgeReferHeight_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutEdgeReferHeight_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟随误差大于此值时认为离开到位。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutPlaceValue_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutPlaceValue_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 离位误差 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutPlaceValue_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutPlaceValue_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板外跟随时的最大比例增益，范围[0, 65535]。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutsideMaxFollowSpeed_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutsideMaxFollowSpeed_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板外跟随最大增益 的本地化字符串。
        /// </summary>
        internal static string Parameter_OutsideMaxFollowSpeed_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OutsideMaxFollowSpeed_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴电机每转的脉冲数。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PulsePerRound_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PulsePerRound_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 每转脉冲数 的本地化字符串。
        /// </summary>
        internal static string Parameter_PulsePerRound_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PulsePerRound_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 伺服每伏模拟电压对应的转速。 的本地化字符串。
        /// </summary>
        internal static string Parameter_RPMPerVoltage_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_RPMPerVoltage_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 每伏转速 的本地化字符串。
        /// </summary>
        internal static string Parameter_RPMPerVoltage_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_RPMPerVoltage_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定时Z轴从板面上升的距离。 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleLength_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleLength_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定长度 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleLength_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleLength_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定前Z轴靠近板面的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleReadyVeloctiy_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleReadyVeloctiy_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定准备速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleReadyVeloctiy_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleReadyVeloctiy_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定时Z轴上升的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleVeloctiy_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleVeloctiy_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 标定速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_SampleVeloctiy_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_SampleVeloctiy_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动灵敏度等级，等级越高比例增益越大。 的本地化字符串。
        /// </summary>
        internal static string Parameter_SensitivityLevel_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_SensitivityLevel_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 灵敏度等级 的本地化字符串。
        /// </summary>
        internal static string Parameter_SensitivityLevel_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_SensitivityLevel_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 伺服零速的补偿值，可由零漂补偿测定，单独下发到随动控制器。 的本地化字符串。
        /// </summary>
        internal static string Parameter_SerZeroCom_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_SerZeroCom_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 伺服零漂补偿 的本地化字符串。
        /// </summary>
        internal static string Parameter_SerZeroCom_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_SerZeroCom_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未知 的本地化字符串。
        /// </summary>
        internal static string Parameter_Unknown
        {
            get
            {
                return ResourceManager.GetString("Parameter_Unknown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴浮动上抬的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上抬速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 点动时轴的移动速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_Velocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_Velocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 点动速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_Velocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_Velocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 快速点动时轴的移动速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_VelocityQuick_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_VelocityQuick_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 快速点动速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_VelocityQuick_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_VelocityQuick_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 随动控制器中Z轴的最大速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZDeviceMaxVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZDeviceMaxVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴最大速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZDeviceMaxVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZDeviceMaxVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴停靠点的机械坐标。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZDockPosition_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZDockPosition_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 停靠点位置 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZDockPosition_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZDockPosition_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴点动和步进的加速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZManualAcc_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZManualAcc_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴手动加速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZManualAcc_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZManualAcc_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴空程移动和回停靠点的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZNoloadVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZNoloadVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Z轴空程速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_ZNoloadVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ZNoloadVelocity_Name", resourceCulture);
            }
        }
    }
}
