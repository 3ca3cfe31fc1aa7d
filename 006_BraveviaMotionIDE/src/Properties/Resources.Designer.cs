namespace Bravevia.Motion.IDE.Properties {
    /// <summary>
    /// 界面的字符串资源（Resources.resx）；公开，供其它插件使用
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bravevia.Motion.IDE.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddinManager_GetComponentFailed {
            get {
                return ResourceManager.GetString("AddinManager_GetComponentFailed", resourceCulture);
            }
        }

        public static string AddinManager_SetSampleInterval {
            get {
                return ResourceManager.GetString("AddinManager_SetSampleInterval", resourceCulture);
            }
        }

        public static string Exception_AppointNameIsNull {
            get {
                return ResourceManager.GetString("Exception_AppointNameIsNull", resourceCulture);
            }
        }

        public static string Exception_ArrayDontSupportFunction {
            get {
                return ResourceManager.GetString("Exception_ArrayDontSupportFunction", resourceCulture);
            }
        }

        public static string Exception_ArrayResultFileTooLarge {
            get {
                return ResourceManager.GetString("Exception_ArrayResultFileTooLarge", resourceCulture);
            }
        }

        public static string Exception_InvalidData {
            get {
                return ResourceManager.GetString("Exception_InvalidData", resourceCulture);
            }
        }

        public static string Exception_ObjectIsNull {
            get {
                return ResourceManager.GetString("Exception_ObjectIsNull", resourceCulture);
            }
        }

        public static string Excption_CommandExecuteError {
            get {
                return ResourceManager.GetString("Excption_CommandExecuteError", resourceCulture);
            }
        }

        public static string IDE_Title {
            get {
                return ResourceManager.GetString("IDE_Title", resourceCulture);
            }
        }

        public static string IDE_Window {
            get {
                return ResourceManager.GetString("IDE_Window", resourceCulture);
            }
        }

        public static string Log_ArrayTask {
            get {
                return ResourceManager.GetString("Log_ArrayTask", resourceCulture);
            }
        }

        public static string Log_BitPortamend {
            get {
                return ResourceManager.GetString("Log_BitPortamend", resourceCulture);
            }
        }

        public static string Log_ErrorOper {
            get {
                return ResourceManager.GetString("Log_ErrorOper", resourceCulture);
            }
        }

        public static string Log_HasnotFile {
            get {
                return ResourceManager.GetString("Log_HasnotFile", resourceCulture);
            }
        }

        public static string Log_OneInputSelectedRowNoRangedError {
            get {
                return ResourceManager.GetString("Log_OneInputSelectedRowNoRangedError", resourceCulture);
            }
        }

        public static string Log_OperateFailed {
            get {
                return ResourceManager.GetString("Log_OperateFailed", resourceCulture);
            }
        }

        public static string Log_RepeatBaptizeFailed {
            get {
                return ResourceManager.GetString("Log_RepeatBaptizeFailed", resourceCulture);
            }
        }

        public static string Log_RunStateCantClose {
            get {
                return ResourceManager.GetString("Log_RunStateCantClose", resourceCulture);
            }
        }

        public static string Log_SystemBusy {
            get {
                return ResourceManager.GetString("Log_SystemBusy", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_ExpiredLock_48HoursLeftForceClose {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_ExpiredLock_48HoursLeftForceClose", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_ExpiredLock_AlertByHour {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_ExpiredLock_AlertByHour", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_ExpiredLock_FoceCloseByHour {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_ExpiredLock_FoceCloseByHour", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_ExpiredLock_ForceClosing {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_ExpiredLock_ForceClosing", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_Expired_48HoursLeftForceClose {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_Expired_48HoursLeftForceClose", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_Expired_AlertByHour {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_Expired_AlertByHour", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_Expired_FoceCloseByHour {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_Expired_FoceCloseByHour", resourceCulture);
            }
        }

        public static string MCBoardDeviceChecker_Expired_ForceClosing {
            get {
                return ResourceManager.GetString("MCBoardDeviceChecker_Expired_ForceClosing", resourceCulture);
            }
        }

        public static string MCBoardInfomation_CompanyName {
            get {
                return ResourceManager.GetString("MCBoardInfomation_CompanyName", resourceCulture);
            }
        }

        public static string MCBoardInfomation_Date_Type {
            get {
                return ResourceManager.GetString("MCBoardInfomation_Date_Type", resourceCulture);
            }
        }

        public static string MCBoardInfomation_Expired {
            get {
                return ResourceManager.GetString("MCBoardInfomation_Expired", resourceCulture);
            }
        }

        public static string MCBoardInfomation_Hour {
            get {
                return ResourceManager.GetString("MCBoardInfomation_Hour", resourceCulture);
            }
        }

        public static string MCBoardInfomation_Time_Type {
            get {
                return ResourceManager.GetString("MCBoardInfomation_Time_Type", resourceCulture);
            }
        }

        public static string MCBoardInfomation_UnKnown {
            get {
                return ResourceManager.GetString("MCBoardInfomation_UnKnown", resourceCulture);
            }
        }

        public static string MCBoardInfomation_UnLimint {
            get {
                return ResourceManager.GetString("MCBoardInfomation_UnLimint", resourceCulture);
            }
        }

        public static string MC_AmendParameterError {
            get {
                return ResourceManager.GetString("MC_AmendParameterError", resourceCulture);
            }
        }

        public static string MC_Clear {
            get {
                return ResourceManager.GetString("MC_Clear", resourceCulture);
            }
        }

        public static string MC_ClearLog {
            get {
                return ResourceManager.GetString("MC_ClearLog", resourceCulture);
            }
        }

        public static string MC_Clew {
            get {
                return ResourceManager.GetString("MC_Clew", resourceCulture);
            }
        }

        public static string MC_DataTypeError {
            get {
                return ResourceManager.GetString("MC_DataTypeError", resourceCulture);
            }
        }

        public static string MC_DeleteFile {
            get {
                return ResourceManager.GetString("MC_DeleteFile", resourceCulture);
            }
        }

        public static string MC_DiskError {
            get {
                return ResourceManager.GetString("MC_DiskError", resourceCulture);
            }
        }

        public static string MC_EditParameterError {
            get {
                return ResourceManager.GetString("MC_EditParameterError", resourceCulture);
            }
        }

        public static string MC_FileName {
            get {
                return ResourceManager.GetString("MC_FileName", resourceCulture);
            }
        }

        public static string MC_InputBitPortName {
            get {
                return ResourceManager.GetString("MC_InputBitPortName", resourceCulture);
            }
        }

        public static string MC_InputError {
            get {
                return ResourceManager.GetString("MC_InputError", resourceCulture);
            }
        }

        public static string MC_InputField {
            get {
                return ResourceManager.GetString("MC_InputField", resourceCulture);
            }
        }

        public static string MC_InputFileName {
            get {
                return ResourceManager.GetString("MC_InputFileName", resourceCulture);
            }
        }

        public static string MC_InputSimuRange {
            get {
                return ResourceManager.GetString("MC_InputSimuRange", resourceCulture);
            }
        }

        public static string MC_InputTaskRange {
            get {
                return ResourceManager.GetString("MC_InputTaskRange", resourceCulture);
            }
        }

        public static string MC_InvalidCommand {
            get {
                return ResourceManager.GetString("MC_InvalidCommand", resourceCulture);
            }
        }

        public static string MC_MakeSure {
            get {
                return ResourceManager.GetString("MC_MakeSure", resourceCulture);
            }
        }

        public static string MC_ParameterViewError {
            get {
                return ResourceManager.GetString("MC_ParameterViewError", resourceCulture);
            }
        }

        public static string MC_RowColumnError {
            get {
                return ResourceManager.GetString("MC_RowColumnError", resourceCulture);
            }
        }

        public static string MC_SelectParameterError {
            get {
                return ResourceManager.GetString("MC_SelectParameterError", resourceCulture);
            }
        }

        public static string MC_SelectParameterUnitError {
            get {
                return ResourceManager.GetString("MC_SelectParameterUnitError", resourceCulture);
            }
        }

        public static string MC_SelectSimuTask {
            get {
                return ResourceManager.GetString("MC_SelectSimuTask", resourceCulture);
            }
        }

        public static string MC_SelectTask {
            get {
                return ResourceManager.GetString("MC_SelectTask", resourceCulture);
            }
        }

        public static string MC_SetWookCountZero {
            get {
                return ResourceManager.GetString("MC_SetWookCountZero", resourceCulture);
            }
        }

        public static string Message_RegisterSuccess {
            get {
                return ResourceManager.GetString("Message_RegisterSuccess", resourceCulture);
            }
        }

        public static string Msg_ChangeCulture {
            get {
                return ResourceManager.GetString("Msg_ChangeCulture", resourceCulture);
            }
        }

        public static string Msg_CloseSystem {
            get {
                return ResourceManager.GetString("Msg_CloseSystem", resourceCulture);
            }
        }

        public static string Msg_RestartSystem {
            get {
                return ResourceManager.GetString("Msg_RestartSystem", resourceCulture);
            }
        }

        public static string ProOpenFile_Title {
            get {
                return ResourceManager.GetString("ProOpenFile_Title", resourceCulture);
            }
        }

        public static string PropMetadataHelp_OK {
            get {
                return ResourceManager.GetString("PropMetadataHelp_OK", resourceCulture);
            }
        }

        public static string PropMetadataRegister_Cancel {
            get {
                return ResourceManager.GetString("PropMetadataRegister_Cancel", resourceCulture);
            }
        }

        public static string PropMetadata_Cancel1 {
            get {
                return ResourceManager.GetString("PropMetadata_Cancel1", resourceCulture);
            }
        }

        public static string PropMetadata_Copy {
            get {
                return ResourceManager.GetString("PropMetadata_Copy", resourceCulture);
            }
        }

        public static string PropMetadata_Input {
            get {
                return ResourceManager.GetString("PropMetadata_Input", resourceCulture);
            }
        }

        public static string PropMetadata_OK1 {
            get {
                return ResourceManager.GetString("PropMetadata_OK1", resourceCulture);
            }
        }

        public static string PropMetadata_Paste {
            get {
                return ResourceManager.GetString("PropMetadata_Paste", resourceCulture);
            }
        }

        public static string PropOpenFile_Filter {
            get {
                return ResourceManager.GetString("PropOpenFile_Filter", resourceCulture);
            }
        }

        public static string XAML_CloseSystem {
            get {
                return ResourceManager.GetString("XAML_CloseSystem", resourceCulture);
            }
        }

        public static string XAML_RegisterCaption {
            get {
                return ResourceManager.GetString("XAML_RegisterCaption", resourceCulture);
            }
        }

        public static string XAML_RestartSystem {
            get {
                return ResourceManager.GetString("XAML_RestartSystem", resourceCulture);
            }
        }
    }
}
