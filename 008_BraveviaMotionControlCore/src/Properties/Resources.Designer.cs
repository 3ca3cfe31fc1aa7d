namespace Bravevia.MotionControl.Core.Properties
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bravevia.MotionControl.Core.Properties.Resources", typeof(Resources).Assembly);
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
        ///   查找类似 上一次运动数据写入尚未结束，不能开始新的写入。 的本地化字符串。
        /// </summary>
        internal static string Channel_Write_Begin
        {
            get
            {
                return ResourceManager.GetString("Channel_Write_Begin", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 并非所有轴都已写入运动数据，不能结束写入。 的本地化字符串。
        /// </summary>
        internal static string Channel_Write_End
        {
            get
            {
                return ResourceManager.GetString("Channel_Write_End", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 运动数据写入尚未开始，请先开始写入。 的本地化字符串。
        /// </summary>
        internal static string Channel_Write_WriteMotion
        {
            get
            {
                return ResourceManager.GetString("Channel_Write_WriteMotion", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 减速 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Braking
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Braking", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 启动 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Cranking
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Cranking", resourceCulture);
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
        ///   查找类似 下降 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Falling
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Falling", resourceCulture);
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
        ///   查找类似 无效 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Invalid
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Invalid", resourceCulture);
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
        internal static string ChannelState_Pausing
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Pausing", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上升 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Rising
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Rising", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 运行 的本地化字符串。
        /// </summary>
        internal static string ChannelState_Running
        {
            get
            {
                return ResourceManager.GetString("ChannelState_Running", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取板卡信息失败。 的本地化字符串。
        /// </summary>
        internal static string Device_BoardInfo_Get
        {
            get
            {
                return ResourceManager.GetString("Device_BoardInfo_Get", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 注册码无效。 的本地化字符串。
        /// </summary>
        internal static string Device_Exception_InvalidRegcode
        {
            get
            {
                return ResourceManager.GetString("Device_Exception_InvalidRegcode", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 注册失败。 的本地化字符串。
        /// </summary>
        internal static string Device_Exception_RegFaile
        {
            get
            {
                return ResourceManager.GetString("Device_Exception_RegFaile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取授权剩余时间失败。 的本地化字符串。
        /// </summary>
        internal static string Device_RemainingTime
        {
            get
            {
                return ResourceManager.GetString("Device_RemainingTime", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡自检错误：板卡{0}，通道{1}，测试号{2}。 的本地化字符串。
        /// </summary>
        internal static string DeviceBoardheckError
        {
            get
            {
                return ResourceManager.GetString("DeviceBoardheckError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡类型错误。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_BoardClassError
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_BoardClassError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡已过期。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_BoardExpired
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_BoardExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到板卡：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_BoardNotFound
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_BoardNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡OEM授权已过期。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_BoardOemExpired
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_BoardOemExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡运行时间已到期。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_BoardRunExpired
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_BoardRunExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备GUID为空：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DeviceGuidNull
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DeviceGuidNull", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备名称为空：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DeviceNameNull
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DeviceNameNull", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备名称过长：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DeviceNameToolLong
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DeviceNameToolLong", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 打开设备失败：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DeviceOpenFaile
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DeviceOpenFaile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 仿真设备为空：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DeviceSimuNULL
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DeviceSimuNULL", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 驱动程序版本校验失败：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DriveCheckVersionFaile
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DriveCheckVersionFaile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取驱动程序OEM版本失败：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DriveGetOemVersionFaile
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DriveGetOemVersionFaile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取驱动程序版本失败：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_DriveGetVersionFaile
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_DriveGetVersionFaile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡EEPROM错误。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_EepromError
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_EepromError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 板卡MASE错误。 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_MaseError
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_MaseError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到加密锁：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_SentineHaspNull
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_SentineHaspNull", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检测到调试器，系统拒绝运行：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_SystemAntiDebug
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_SystemAntiDebug", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 系统CTS文件已被修改：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_SystemCtsFileChange
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_SystemCtsFileChange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到系统CTS文件：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_SystemCtsNotFound
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_SystemCtsNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 系统签名文件已被修改：{0} 的本地化字符串。
        /// </summary>
        internal static string DeviceErrorCode_SystemSignatureFileChange
        {
            get
            {
                return ResourceManager.GetString("DeviceErrorCode_SystemSignatureFileChange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}必须在{1}之前创建。 的本地化字符串。
        /// </summary>
        internal static string Exception_ConstructOrderError
        {
            get
            {
                return ResourceManager.GetString("Exception_ConstructOrderError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮超速。 的本地化字符串。
        /// </summary>
        internal static string Exception_HandWheelOverdrive
        {
            get
            {
                return ResourceManager.GetString("Exception_HandWheelOverdrive", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 索引超出范围。 的本地化字符串。
        /// </summary>
        internal static string Exception_IndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("Exception_IndexOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下限必须小于上限。 的本地化字符串。
        /// </summary>
        internal static string Exception_IndexOutOfRangeError
        {
            get
            {
                return ResourceManager.GetString("Exception_IndexOutOfRangeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 无效的配置节点。 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidNode
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidNode", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 允许的最小值为{0}，设定值{1}过小。 的本地化字符串。
        /// </summary>
        internal static string Exception_MaxValueRangeError
        {
            get
            {
                return ResourceManager.GetString("Exception_MaxValueRangeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 运动控制内核初始化设备失败。 的本地化字符串。
        /// </summary>
        internal static string Exception_MCKernelInitializeDevice
        {
            get
            {
                return ResourceManager.GetString("Exception_MCKernelInitializeDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮倍率索引错误。 的本地化字符串。
        /// </summary>
        internal static string Exception_MultiplierIndexError
        {
            get
            {
                return ResourceManager.GetString("Exception_MultiplierIndexError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮倍率索引超出范围。 的本地化字符串。
        /// </summary>
        internal static string Exception_MultiplierIndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("Exception_MultiplierIndexOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 指定的子程序未能运行。 的本地化字符串。
        /// </summary>
        internal static string Exception_NamedSonProgramHasNotRun
        {
            get
            {
                return ResourceManager.GetString("Exception_NamedSonProgramHasNotRun", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 对象{0}配置错误。 的本地化字符串。
        /// </summary>
        internal static string Exception_ObjectConfigError
        {
            get
            {
                return ResourceManager.GetString("Exception_ObjectConfigError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 对象：{0}没有被初始化。 的本地化字符串。
        /// </summary>
        internal static string Exception_ObjectHaveNotInitialize
        {
            get
            {
                return ResourceManager.GetString("Exception_ObjectHaveNotInitialize", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 对象{0}初始化出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_ObjectInitializeError
        {
            get
            {
                return ResourceManager.GetString("Exception_ObjectInitializeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数值不在允许的范围内。 的本地化字符串。
        /// </summary>
        internal static string Exception_ParameterNotInRange
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterNotInRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数值{0}超出范围：{1}～{2}。 的本地化字符串。
        /// </summary>
        internal static string Exception_ParameterRangeError
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterRangeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 坐标系类型错误。 的本地化字符串。
        /// </summary>
        internal static string Exception_ReferenceFrameError
        {
            get
            {
                return ResourceManager.GetString("Exception_ReferenceFrameError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 环形缓冲区未初始化或未绑定。 的本地化字符串。
        /// </summary>
        internal static string Exception_RingBufferNotInitializeOrBinding
        {
            get
            {
                return ResourceManager.GetString("Exception_RingBufferNotInitializeOrBinding", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 简单坐标系模式不支持该操作。 的本地化字符串。
        /// </summary>
        internal static string Exception_SimpleModeDontSupportAction
        {
            get
            {
                return ResourceManager.GetString("Exception_SimpleModeDontSupportAction", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 仿真模式下不支持手轮。 的本地化字符串。
        /// </summary>
        internal static string Exception_SimulateDontSuppertHW
        {
            get
            {
                return ResourceManager.GetString("Exception_SimulateDontSuppertHW", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮轴选索引错误。 的本地化字符串。
        /// </summary>
        internal static string Exception_SiteIndexError
        {
            get
            {
                return ResourceManager.GetString("Exception_SiteIndexError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮轴选索引超出范围。 的本地化字符串。
        /// </summary>
        internal static string Exception_SiteIndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("Exception_SiteIndexOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 目标缓冲区不能为空。 的本地化字符串。
        /// </summary>
        internal static string Exception_TargetBufferDisableEmpty
        {
            get
            {
                return ResourceManager.GetString("Exception_TargetBufferDisableEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 目标缓冲区太小。 的本地化字符串。
        /// </summary>
        internal static string Exception_TargetBufferSmaller
        {
            get
            {
                return ResourceManager.GetString("Exception_TargetBufferSmaller", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 任务处于空闲状态，不能执行该操作。 的本地化字符串。
        /// </summary>
        internal static string Exception_TaskStateIsIdleError
        {
            get
            {
                return ResourceManager.GetString("Exception_TaskStateIsIdleError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具名称不能超过64个字符。 的本地化字符串。
        /// </summary>
        internal static string Exception_ToolNameLengthLimit
        {
            get
            {
                return ResourceManager.GetString("Exception_ToolNameLengthLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未知的通道状态：0x{0}。 的本地化字符串。
        /// </summary>
        internal static string Exception_UnknownState
        {
            get
            {
                return ResourceManager.GetString("Exception_UnknownState", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到轴误差补偿文件，加载失败。 的本地化字符串。
        /// </summary>
        internal static string Log_LoadFailed
        {
            get
            {
                return ResourceManager.GetString("Log_LoadFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 加载轴误差补偿文件失败： 的本地化字符串。
        /// </summary>
        internal static string Log_LoadFailed1
        {
            get
            {
                return ResourceManager.GetString("Log_LoadFailed1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修改公共偏置：{0} 的本地化字符串。
        /// </summary>
        internal static string Log_ModifyPublicOffset
        {
            get
            {
                return ResourceManager.GetString("Log_ModifyPublicOffset", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修改{0}工件偏置：{1} 的本地化字符串。
        /// </summary>
        internal static string Log_ModifyWorkcoorOffset
        {
            get
            {
                return ResourceManager.GetString("Log_ModifyWorkcoorOffset", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 通道不在空闲状态，不能执行该操作。 的本地化字符串。
        /// </summary>
        internal static string Log_NoIdleNoOperate
        {
            get
            {
                return ResourceManager.GetString("Log_NoIdleNoOperate", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未回参考点，请先回参考点。 的本地化字符串。
        /// </summary>
        internal static string Log_NotBackRefresh
        {
            get
            {
                return ResourceManager.GetString("Log_NotBackRefresh", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未加载加工文件。 的本地化字符串。
        /// </summary>
        internal static string Log_NotLoadFile
        {
            get
            {
                return ResourceManager.GetString("Log_NotLoadFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 旋转轴每圈脉冲数不是整数，存在误差。 的本地化字符串。
        /// </summary>
        internal static string Log_RotaryPulseError
        {
            get
            {
                return ResourceManager.GetString("Log_RotaryPulseError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具 的本地化字符串。
        /// </summary>
        internal static string Message_ToolNameForInformation
        {
            get
            {
                return ResourceManager.GetString("Message_ToolNameForInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 该直径下的脉冲当量不满足最大速度限制。 的本地化字符串。
        /// </summary>
        internal static string ParameteMaxVelocityLimit
        {
            get
            {
                return ResourceManager.GetString("ParameteMaxVelocityLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴的装配方向，决定运动方向是否取反。 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisDirection_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisDirection_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 装配方向 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisDirection_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisDirection_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时抬起的轴的序号，范围0～{0}。 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisIndex_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisIndex_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停抬起轴号 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisIndex_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisIndex_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 每个脉冲对应的移动量，范围{0}～{1}。 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisPulse_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisPulse_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 脉冲当量 的本地化字符串。
        /// </summary>
        internal static string Parameter_AxisPulse_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_AxisPulse_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检测到计数信号后到反转输出生效的延时步数，0为无延时。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CountCCWDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CountCCWDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 计数到反转延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_CountCCWDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CountCCWDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检测到计数信号后到正转输出生效的延时步数，0为无延时。 的本地化字符串。
        /// </summary>
        internal static string Parameter_CountCWDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_CountCWDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 计数到正转延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_CountCWDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_CountCWDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 旋转轴所对应圆的直径，用于角度与距离的换算。 的本地化字符串。
        /// </summary>
        internal static string Parameter_Diameter_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_Diameter_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 直径 的本地化字符串。
        /// </summary>
        internal static string Parameter_Diameter_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_Diameter_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具直径的磨损量。 的本地化字符串。
        /// </summary>
        internal static string Parameter_DiameterWear_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_DiameterWear_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 直径磨损 的本地化字符串。
        /// </summary>
        internal static string Parameter_DiameterWear_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_DiameterWear_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停恢复时{0}轴下降的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_DownSpeed_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_DownSpeed_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}轴下降速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_DownSpeed_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_DownSpeed_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 编码器方向 的本地化字符串。
        /// </summary>
        internal static string Parameter_EncoderDirection_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_EncoderDirection_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮编码器的计数方向。 的本地化字符串。
        /// </summary>
        internal static string Parameter_EncoderDirection1_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_EncoderDirection1_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给倍率从100%降到0所用的时间。 的本地化字符串。
        /// </summary>
        internal static string Parameter_Frp100To0Time_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_Frp100To0Time_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 倍率降速时间 的本地化字符串。
        /// </summary>
        internal static string Parameter_Frp100To0Time_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_Frp100To0Time_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮运动的加速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_HandWheelMotionAcc_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_HandWheelMotionAcc_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮加速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_HandWheelMotionAcc_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_HandWheelMotionAcc_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮运动的最大速度，不能超过通道的最大速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_HandWheelMotionMaxVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_HandWheelMotionMaxVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮最大速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_HandWheelMotionMaxVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_HandWheelMotionMaxVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮倍率档位 的本地化字符串。
        /// </summary>
        internal static string Parameter_HandWheelMotionMultiple_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_HandWheelMotionMultiple_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 是否检查轴的软限位。 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCheckedLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCheckedLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检查软限位 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCheckedLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCheckedLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 是否检查工件坐标的上下限，轴 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCheckWookCoorLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCheckWookCoorLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检查工件坐标限位 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsCheckWookCoorLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsCheckWookCoorLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮超速时是否保留多余的移动量。 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsStrictCount_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsStrictCount_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 严格计数 的本地化字符串。
        /// </summary>
        internal static string Parameter_IsStrictCount_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_IsStrictCount_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 增量点动时轴的移动速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_JiggleVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_JiggleVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 增量点动速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_JiggleVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_JiggleVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具长度的磨损量。 的本地化字符串。
        /// </summary>
        internal static string Parameter_LengthWear_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_LengthWear_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 长度磨损 的本地化字符串。
        /// </summary>
        internal static string Parameter_LengthWear_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_LengthWear_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴在机械坐标下允许到达的最小位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_LowerLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_LowerLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 软限位下限 的本地化字符串。
        /// </summary>
        internal static string Parameter_LowerLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_LowerLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴允许的最大加加速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxAccAcc_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxAccAcc_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 最大加加速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxAccAcc_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxAccAcc_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴允许的最大加速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxAcceleration_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxAcceleration_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 最大加速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxAcceleration_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxAcceleration_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴允许的最大转速。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxRpm_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxRpm_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴最大转速 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxRpm_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxRpm_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴转速倍率的最大值。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxSrp_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxSrp_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴最大倍率 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxSrp_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxSrp_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 用户可设置的进给倍率的最大值。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxUserFrp100_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxUserFrp100_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 最大进给倍率 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxUserFrp100_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxUserFrp100_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴允许的最大速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 最大速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_MaxVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MaxVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴转速倍率的最小值。 的本地化字符串。
        /// </summary>
        internal static string Parameter_MinSrp_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_MinSrp_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴最小倍率 的本地化字符串。
        /// </summary>
        internal static string Parameter_MinSrp_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_MinSrp_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴误差补偿所采用的方式。 的本地化字符串。
        /// </summary>
        internal static string Parameter_Mode_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_Mode_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 误差补偿模式 的本地化字符串。
        /// </summary>
        internal static string Parameter_Mode_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_Mode_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}轴换向时的反向间隙补偿值。 的本地化字符串。
        /// </summary>
        internal static string Parameter_Nagetive_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_Nagetive_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 反向间隙 的本地化字符串。
        /// </summary>
        internal static string Parameter_Nagetive_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_Nagetive_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检测到原点信号后到反转输出生效的延时步数，0为无延时。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OriginCCWDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OriginCCWDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 原点到反转延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_OriginCCWDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OriginCCWDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 检测到原点信号后到正转输出生效的延时步数，0为无延时。 的本地化字符串。
        /// </summary>
        internal static string Parameter_OriginCWDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_OriginCWDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 原点到正转延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_OriginCWDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_OriginCWDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起到的机械坐标位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZMachCoor_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZMachCoor_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起机械坐标 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZMachCoor_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZMachCoor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴相对当前位置抬起的距离。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZOffset_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZOffset_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起距离 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZOffset_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZOffset_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴按偏移距离、机械坐标或工件坐标抬起。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZOption_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZOption_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起方式 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZOption_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZOption_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起到的工件坐标位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZWorkcoor_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZWorkcoor_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起工件坐标 的本地化字符串。
        /// </summary>
        internal static string Parameter_PauseZWorkcoor_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PauseZWorkcoor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 预先计数的步数，最大1000000。 的本地化字符串。
        /// </summary>
        internal static string Parameter_PreCountDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PreCountDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 预计数步数 的本地化字符串。
        /// </summary>
        internal static string Parameter_PreCountDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PreCountDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 程序中指定的主轴转速。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ProgramRpm_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ProgramRpm_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 编程转速 的本地化字符串。
        /// </summary>
        internal static string Parameter_ProgramRpm_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ProgramRpm_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 所有工件坐标系共用的偏置，轴 的本地化字符串。
        /// </summary>
        internal static string Parameter_PublicOffset_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_PublicOffset_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 公共偏置 的本地化字符串。
        /// </summary>
        internal static string Parameter_PublicOffset_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_PublicOffset_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴的参考点在机械坐标下的位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ReferencePoint_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ReferencePoint_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参考点 的本地化字符串。
        /// </summary>
        internal static string Parameter_ReferencePoint_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ReferencePoint_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 旋转轴运动的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_RotaryVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_RotaryVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 旋转速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_RotaryVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_RotaryVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴启动或停止后等待的时间。 的本地化字符串。
        /// </summary>
        internal static string Parameter_StartAndStopDelay_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_StartAndStopDelay_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 主轴启停延时 的本地化字符串。
        /// </summary>
        internal static string Parameter_StartAndStopDelay_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_StartAndStopDelay_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴无需加速即可直接启动的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_StartupVelocity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_StartupVelocity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 起跳速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_StartupVelocity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_StartupVelocity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 任务重复执行的次数。 的本地化字符串。
        /// </summary>
        internal static string Parameter_TaskRepeatCount_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_TaskRepeatCount_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 任务重复次数 的本地化字符串。
        /// </summary>
        internal static string Parameter_TaskRepeatCount_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_TaskRepeatCount_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 两次任务执行之间的间隔时间。 的本地化字符串。
        /// </summary>
        internal static string Parameter_TaskRepeatInterval_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_TaskRepeatInterval_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 任务重复间隔 的本地化字符串。
        /// </summary>
        internal static string Parameter_TaskRepeatInterval_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_TaskRepeatInterval_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀库中的刀具数量，范围1～255。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolCapacity_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolCapacity_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具数量 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolCapacity_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolCapacity_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具的直径。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolDiameter_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolDiameter_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具直径 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolDiameter_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolDiameter_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具在刀库中的编号。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolIndex_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolIndex_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具号 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolIndex_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolIndex_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具的长度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolLength_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolLength_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具长度 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolLength_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolLength_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具的偏置，轴 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolOffset_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolOffset_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 刀具偏置 的本地化字符串。
        /// </summary>
        internal static string Parameter_ToolOffset_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_ToolOffset_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 轴在机械坐标下允许到达的最大位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpperLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpperLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 软限位上限 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpperLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpperLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停时{0}轴抬起的速度。 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpSpeed_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpSpeed_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}轴抬起速度 的本地化字符串。
        /// </summary>
        internal static string Parameter_UpSpeed_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_UpSpeed_Name", resourceCulture);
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
        ///   查找类似 工件坐标系相对机械坐标系的偏置，轴 的本地化字符串。
        /// </summary>
        internal static string Parameter_WookOffset_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_WookOffset_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 工件偏置 的本地化字符串。
        /// </summary>
        internal static string Parameter_WookOffset_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_WookOffset_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}轴在工件坐标下允许的最小位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_WoorCoorLowerLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_WoorCoorLowerLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 工件坐标下限 的本地化字符串。
        /// </summary>
        internal static string Parameter_WoorCoorLowerLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_WoorCoorLowerLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}轴在工件坐标下允许的最大位置。 的本地化字符串。
        /// </summary>
        internal static string Parameter_WoorCoorUpperLimit_Desc
        {
            get
            {
                return ResourceManager.GetString("Parameter_WoorCoorUpperLimit_Desc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 工件坐标上限 的本地化字符串。
        /// </summary>
        internal static string Parameter_WoorCoorUpperLimit_Name
        {
            get
            {
                return ResourceManager.GetString("Parameter_WoorCoorUpperLimit_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 断言失败 的本地化字符串。
        /// </summary>
        internal static string PromptType_AssertFailed
        {
            get
            {
                return ResourceManager.GetString("PromptType_AssertFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 准备暂停 的本地化字符串。
        /// </summary>
        internal static string PromptType_BeforePause
        {
            get
            {
                return ResourceManager.GetString("PromptType_BeforePause", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 准备运行 的本地化字符串。
        /// </summary>
        internal static string PromptType_BeforeRun
        {
            get
            {
                return ResourceManager.GetString("PromptType_BeforeRun", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 急停报警 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopAlm
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 缓冲区空 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopBufferEmpty
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopBufferEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 周期时间过长 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopCycleTimeTooLarge
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopCycleTimeTooLarge", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 周期时间过短 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopCycleTimeTooSmall
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopCycleTimeTooSmall", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 双驱误差超限 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopDoubleDriverErrorOutLimit
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopDoubleDriverErrorOutLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 编码器错误 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopEncodeError
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopEncodeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 G09准停超时 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopG9TimeOut
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopG9TimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 限位报警 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopLimitAlm
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopLimitAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 机床报警 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopMachineAlm
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopMachineAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 脉冲溢出 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopPulseOverflow
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopPulseOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 同步急停报警 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopSynEstopAlm
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopSynEstopAlm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 等待计数脉冲超时 的本地化字符串。
        /// </summary>
        internal static string PromptType_EstopWPTimeOut
        {
            get
            {
                return ResourceManager.GetString("PromptType_EstopWPTimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮脉冲溢出 的本地化字符串。
        /// </summary>
        internal static string PromptType_HandwheelPulseOverflow
        {
            get
            {
                return ResourceManager.GetString("PromptType_HandwheelPulseOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 超出限位 的本地化字符串。
        /// </summary>
        internal static string PromptType_LockOutOfLimit
        {
            get
            {
                return ResourceManager.GetString("PromptType_LockOutOfLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 跟踪锁定 的本地化字符串。
        /// </summary>
        internal static string PromptType_LockTrack
        {
            get
            {
                return ResourceManager.GetString("PromptType_LockTrack", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给保持 的本地化字符串。
        /// </summary>
        internal static string PromptType_PauseOnFeedHold
        {
            get
            {
                return ResourceManager.GetString("PromptType_PauseOnFeedHold", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 单段暂停 的本地化字符串。
        /// </summary>
        internal static string PromptType_PauseOnSbl
        {
            get
            {
                return ResourceManager.GetString("PromptType_PauseOnSbl", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给倍率为零 的本地化字符串。
        /// </summary>
        internal static string PromptType_PauseOnZeroFrp
        {
            get
            {
                return ResourceManager.GetString("PromptType_PauseOnZeroFrp", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 继续运行 的本地化字符串。
        /// </summary>
        internal static string PromptType_RunContinue
        {
            get
            {
                return ResourceManager.GetString("PromptType_RunContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正常运行 的本地化字符串。
        /// </summary>
        internal static string PromptType_RunNormal
        {
            get
            {
                return ResourceManager.GetString("PromptType_RunNormal", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 仿真运行 的本地化字符串。
        /// </summary>
        internal static string PromptType_RunSimulation
        {
            get
            {
                return ResourceManager.GetString("PromptType_RunSimulation", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 中止 的本地化字符串。
        /// </summary>
        internal static string PromptType_StopAbort
        {
            get
            {
                return ResourceManager.GetString("PromptType_StopAbort", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 中止并报告 的本地化字符串。
        /// </summary>
        internal static string PromptType_StopAbortAndReport
        {
            get
            {
                return ResourceManager.GetString("PromptType_StopAbortAndReport", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 进给停止 的本地化字符串。
        /// </summary>
        internal static string PromptType_StopFeedStop
        {
            get
            {
                return ResourceManager.GetString("PromptType_StopFeedStop", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正常停止 的本地化字符串。
        /// </summary>
        internal static string PromptType_StopNormal
        {
            get
            {
                return ResourceManager.GetString("PromptType_StopNormal", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 空运行 的本地化字符串。
        /// </summary>
        internal static string TaskState_EmptyRun
        {
            get
            {
                return ResourceManager.GetString("TaskState_EmptyRun", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮 的本地化字符串。
        /// </summary>
        internal static string TaskState_HandWheel
        {
            get
            {
                return ResourceManager.GetString("TaskState_HandWheel", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 点动 的本地化字符串。
        /// </summary>
        internal static string TaskState_Jog
        {
            get
            {
                return ResourceManager.GetString("TaskState_Jog", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 加工 的本地化字符串。
        /// </summary>
        internal static string TaskState_Real
        {
            get
            {
                return ResourceManager.GetString("TaskState_Real", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 仿真 的本地化字符串。
        /// </summary>
        internal static string TaskState_Simulation
        {
            get
            {
                return ResourceManager.GetString("TaskState_Simulation", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手轮最大速度必须在0到通道最大速度之间。 的本地化字符串。
        /// </summary>
        internal static string Verify_HandwheelMotion
        {
            get
            {
                return ResourceManager.GetString("Verify_HandwheelMotion", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 增量点动速度必须在0.001到通道最大速度之间。 的本地化字符串。
        /// </summary>
        internal static string Verify_IncreaseMotion
        {
            get
            {
                return ResourceManager.GetString("Verify_IncreaseMotion", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 点动速度必须不小于0.001且不大于快速点动速度。 的本地化字符串。
        /// </summary>
        internal static string Verify_JogMotion
        {
            get
            {
                return ResourceManager.GetString("Verify_JogMotion", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 抬起和下降速度必须在0到通道最大速度之间。 的本地化字符串。
        /// </summary>
        internal static string Verify_PauseMotion
        {
            get
            {
                return ResourceManager.GetString("Verify_PauseMotion", resourceCulture);
            }
        }
    }
}
