namespace Bravevia.Utility.Properties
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bravevia.Utility.Properties.Resources", typeof(Resources).Assembly);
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
        ///   查找类似 加载时生效 的本地化字符串。
        /// </summary>
        internal static string EffectTime_Load
        {
            get
            {
                return ResourceManager.GetString("EffectTime_Load", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 立即生效 的本地化字符串。
        /// </summary>
        internal static string EffectTime_Now
        {
            get
            {
                return ResourceManager.GetString("EffectTime_Now", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 重启生效 的本地化字符串。
        /// </summary>
        internal static string EffectTime_Restart
        {
            get
            {
                return ResourceManager.GetString("EffectTime_Restart", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 用于计算参数节点的账户树为空 的本地化字符串。
        /// </summary>
        internal static string Exception_AccountTreeIsNull
        {
            get
            {
                return ResourceManager.GetString("Exception_AccountTreeIsNull", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修正参数编译出错 的本地化字符串。
        /// </summary>
        internal static string Exception_AmendCompilerError
        {
            get
            {
                return ResourceManager.GetString("Exception_AmendCompilerError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修正参数初始化错误 的本地化字符串。
        /// </summary>
        internal static string Exception_AmendInitializeError
        {
            get
            {
                return ResourceManager.GetString("Exception_AmendInitializeError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 该参数不允许切换账户 的本地化字符串。
        /// </summary>
        internal static string Exception_CannotSwitch
        {
            get
            {
                return ResourceManager.GetString("Exception_CannotSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Tick时，不能修改分辨率 的本地化字符串。
        /// </summary>
        internal static string Exception_CantModifyResolutionWhenTicking
        {
            get
            {
                return ResourceManager.GetString("Exception_CantModifyResolutionWhenTicking", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 以“\\”结尾的字符串与反序列化的序列化名称不对应 的本地化字符串。
        /// </summary>
        internal static string Exception_CharEscapesCheck
        {
            get
            {
                return ResourceManager.GetString("Exception_CharEscapesCheck", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 创建多媒体时间计时器出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_CreateMultimediaTimerError
        {
            get
            {
                return ResourceManager.GetString("Exception_CreateMultimediaTimerError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数对象：{0}， 调用“CurrentDevolve”出现错误。 的本地化字符串。
        /// </summary>
        internal static string Exception_CurrentDevolveError
        {
            get
            {
                return ResourceManager.GetString("Exception_CurrentDevolveError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 节点{0}的实际值小于0 的本地化字符串。
        /// </summary>
        internal static string Exception_ExceptZeroOverflow
        {
            get
            {
                return ResourceManager.GetString("Exception_ExceptZeroOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 函数节点的函数名称不能为空！ 的本地化字符串。
        /// </summary>
        internal static string Exception_FunctionNameCannotNull
        {
            get
            {
                return ResourceManager.GetString("Exception_FunctionNameCannotNull", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 在单定时器类中分配内存出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_GetParameterStructError
        {
            get
            {
                return ResourceManager.GetString("Exception_GetParameterStructError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取时间设备能力出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_GetTimeDevCapseError
        {
            get
            {
                return ResourceManager.GetString("Exception_GetTimeDevCapseError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 节点“{0}”:输入非法字符. value={1} 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidChar
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidChar", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 处理{0}表达式异常 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 括号表达式无效 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression1
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 方括号表达式无效 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression2
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 函数表达式无效 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression3
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression3", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 源代码无效：未找到变量“{0}”。 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression4
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression4", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 表达式无效 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidExpression5
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidExpression5", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 日志描述{0} 和 内容{1} 不匹配 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidLogDescribe
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidLogDescribe", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 节点“{0}”:输入非法数字. value={1} 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidNumber
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 该参数Key：{0} 不存在 的本地化字符串。
        /// </summary>
        internal static string Exception_InvalidParameterKey
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidParameterKey", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 日志来源{0} 不匹配 的本地化字符串。
        /// </summary>
        internal static string Exception_LogSourceCheck
        {
            get
            {
                return ResourceManager.GetString("Exception_LogSourceCheck", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 日志类型/描述不能为空。 的本地化字符串。
        /// </summary>
        internal static string Exception_LogSourceOrLogDescIsNullError
        {
            get
            {
                return ResourceManager.GetString("Exception_LogSourceOrLogDescIsNullError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 模块中没有定义这样的函数！ 的本地化字符串。
        /// </summary>
        internal static string Exception_ModulePathError
        {
            get
            {
                return ResourceManager.GetString("Exception_ModulePathError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 无法从文件加载模块！ 的本地化字符串。
        /// </summary>
        internal static string Exception_ModulloadError
        {
            get
            {
                return ResourceManager.GetString("Exception_ModulloadError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 禁止自身作为节点访问自身 的本地化字符串。
        /// </summary>
        internal static string Exception_NotAllowNestingArray
        {
            get
            {
                return ResourceManager.GetString("Exception_NotAllowNestingArray", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到类似于“{0}”格式的修正文件 的本地化字符串。
        /// </summary>
        internal static string Exception_NotFindAmendFile
        {
            get
            {
                return ResourceManager.GetString("Exception_NotFindAmendFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 找不到类似于“{0}”或者“{1}”格式的参数配置文件 的本地化字符串。
        /// </summary>
        internal static string Exception_NotFindParameterConfigFile
        {
            get
            {
                return ResourceManager.GetString("Exception_NotFindParameterConfigFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数节点的{0}属性当前不被支持 的本地化字符串。
        /// </summary>
        internal static string Exception_NotSupported
        {
            get
            {
                return ResourceManager.GetString("Exception_NotSupported", resourceCulture);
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
        ///   查找类似 节点{0}使用的实际值超出Resolution功能的范围 的本地化字符串。
        /// </summary>
        internal static string Exception_OutOfResolutionRange
        {
            get
            {
                return ResourceManager.GetString("Exception_OutOfResolutionRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 解析参数配置文件出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_ParameterConfigFileError
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterConfigFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 该参数对象：{0} 不存在 的本地化字符串。
        /// </summary>
        internal static string Exception_ParameterObjectIsNotExist
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterObjectIsNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 保存参数出错。 的本地化字符串。
        /// </summary>
        internal static string Exception_ParameterSaveError
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterSaveError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 获取/读取 修正编译文件配置文件失败！ 的本地化字符串。
        /// </summary>
        internal static string Exception_ReadAmendConfigFileError
        {
            get
            {
                return ResourceManager.GetString("Exception_ReadAmendConfigFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 序列化名称Key：{0} 已经存在 的本地化字符串。
        /// </summary>
        internal static string Exception_SerializeNameRepeat
        {
            get
            {
                return ResourceManager.GetString("Exception_SerializeNameRepeat", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设置时间段失败。 的本地化字符串。
        /// </summary>
        internal static string Exception_SetTimeBeginPeriodError
        {
            get
            {
                return ResourceManager.GetString("Exception_SetTimeBeginPeriodError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 操作类型：{0}没有被实现 的本地化字符串。
        /// </summary>
        internal static string Exception_UnknowOperateType
        {
            get
            {
                return ResourceManager.GetString("Exception_UnknowOperateType", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 输入值超出节点{0}的范围：{1}-{2} 的本地化字符串。
        /// </summary>
        internal static string Log_InputValueOuOfRange
        {
            get
            {
                return ResourceManager.GetString("Log_InputValueOuOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件中的节点:{0} 超出节点{1}的范围：{2}-{3} 的本地化字符串。
        /// </summary>
        internal static string Log_InputValueOuOfRange1
        {
            get
            {
                return ResourceManager.GetString("Log_InputValueOuOfRange1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数加载出错 的本地化字符串。
        /// </summary>
        internal static string Log_ParameterFileLoadError
        {
            get
            {
                return ResourceManager.GetString("Log_ParameterFileLoadError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件{0}在参数对象{1}加载时出错，已经使用默认值替代! 的本地化字符串。
        /// </summary>
        internal static string Log_ParameterObjectLoadError
        {
            get
            {
                return ResourceManager.GetString("Log_ParameterObjectLoadError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件{0}在参数对象{1}加载时出现异常，将以默认值初始化参数文件，导致该错误的原因 的本地化字符串。
        /// </summary>
        internal static string Log_ParameterObjectLoadException
        {
            get
            {
                return ResourceManager.GetString("Log_ParameterObjectLoadException", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 参数对象{0}保存出错，错误是: 的本地化字符串。
        /// </summary>
        internal static string Log_ParameterObjectSaveException
        {
            get
            {
                return ResourceManager.GetString("Log_ParameterObjectSaveException", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件{0}的版本对应参数对象必须是{1}，但文件中的版本是：{2}，将使用默认值。 的本地化字符串。
        /// </summary>
        internal static string Log_ParameterVersionError
        {
            get
            {
                return ResourceManager.GetString("Log_ParameterVersionError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 加载时生效 的本地化字符串。
        /// </summary>
        internal static string ParameterEffectTime_LoadEffect
        {
            get
            {
                return ResourceManager.GetString("ParameterEffectTime_LoadEffect", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 立即生效 的本地化字符串。
        /// </summary>
        internal static string ParameterEffectTime_NowEffect
        {
            get
            {
                return ResourceManager.GetString("ParameterEffectTime_NowEffect", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 重启生效 的本地化字符串。
        /// </summary>
        internal static string ParameterEffectTime_RestartEffect
        {
            get
            {
                return ResourceManager.GetString("ParameterEffectTime_RestartEffect", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 高级参数 的本地化字符串。
        /// </summary>
        internal static string ParameterLevel_DeveloperParm
        {
            get
            {
                return ResourceManager.GetString("ParameterLevel_DeveloperParm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设置参数 的本地化字符串。
        /// </summary>
        internal static string ParameterLevel_ManufacturerParm
        {
            get
            {
                return ResourceManager.GetString("ParameterLevel_ManufacturerParm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 操作参数 的本地化字符串。
        /// </summary>
        internal static string ParameterLevel_OperatorParm
        {
            get
            {
                return ResourceManager.GetString("ParameterLevel_OperatorParm", resourceCulture);
            }
        }
    }
}
