namespace Bravevia.Motion.Task.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bravevia.Motion.Task.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Exception_ChannelNullUse {
            get {
                return ResourceManager.GetString("Exception_ChannelNullUse", resourceCulture);
            }
        }
        
        internal static string Exception_ObjectHaveNotInitialize {
            get {
                return ResourceManager.GetString("Exception_ObjectHaveNotInitialize", resourceCulture);
            }
        }
        
        internal static string Exception_ObjectValueInvalid {
            get {
                return ResourceManager.GetString("Exception_ObjectValueInvalid", resourceCulture);
            }
        }
        
        internal static string Exception_ParameterRangeError {
            get {
                return ResourceManager.GetString("Exception_ParameterRangeError", resourceCulture);
            }
        }
        
        internal static string Exception_ProgramingUnitError {
            get {
                return ResourceManager.GetString("Exception_ProgramingUnitError", resourceCulture);
            }
        }
        
        internal static string Log_AxisLimit {
            get {
                return ResourceManager.GetString("Log_AxisLimit", resourceCulture);
            }
        }
        
        internal static string Log_DynamicTaskEnd {
            get {
                return ResourceManager.GetString("Log_DynamicTaskEnd", resourceCulture);
            }
        }
        
        internal static string Log_InterpEngineBusy {
            get {
                return ResourceManager.GetString("Log_InterpEngineBusy", resourceCulture);
            }
        }
        
        internal static string Log_InterpEngineStartError {
            get {
                return ResourceManager.GetString("Log_InterpEngineStartError", resourceCulture);
            }
        }
        
        internal static string Log_InvalidFileFormat {
            get {
                return ResourceManager.GetString("Log_InvalidFileFormat", resourceCulture);
            }
        }
        
        internal static string Log_LastTaskNotEnd {
            get {
                return ResourceManager.GetString("Log_LastTaskNotEnd", resourceCulture);
            }
        }
        
        internal static string Log_LoadFile {
            get {
                return ResourceManager.GetString("Log_LoadFile", resourceCulture);
            }
        }
        
        internal static string Log_NoIdleNoOperate {
            get {
                return ResourceManager.GetString("Log_NoIdleNoOperate", resourceCulture);
            }
        }
        
        internal static string Log_NotBackRefresh {
            get {
                return ResourceManager.GetString("Log_NotBackRefresh", resourceCulture);
            }
        }
        
        internal static string Log_NotLoadFile {
            get {
                return ResourceManager.GetString("Log_NotLoadFile", resourceCulture);
            }
        }
        
        internal static string Log_NotSupportNCEFile {
            get {
                return ResourceManager.GetString("Log_NotSupportNCEFile", resourceCulture);
            }
        }
        
        internal static string Log_SimpleModeNotHaveChangeCoorCode {
            get {
                return ResourceManager.GetString("Log_SimpleModeNotHaveChangeCoorCode", resourceCulture);
            }
        }

        internal static string Log_TaskIsEnding {
            get {
                return ResourceManager.GetString("Log_TaskIsEnding", resourceCulture);
            }
        }

        internal static string Log_TaskIsEnding2 {
            get {
                return ResourceManager.GetString("Log_TaskIsEnding2", resourceCulture);
            }
        }

        internal static string Log_UnknowInfo {
            get {
                return ResourceManager.GetString("Log_UnknowInfo", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataAccAcc_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccAcc_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataAccAcc_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccAcc_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataAccAccG00_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccAccG00_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAccAccG00_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccAccG00_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAccG00_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccG00_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAccG00_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccG00_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAccGxx_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccGxx_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAccGxx_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAccGxx_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAdjustToIntegerFeedrate_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAdjustToIntegerFeedrate_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAdjustToIntegerFeedrate_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAdjustToIntegerFeedrate_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAngleAcc_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAngleAcc_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataAngleAcc_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataAngleAcc_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataApproachSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataApproachSpeed_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataApproachSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataApproachSpeed_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataBezierError_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataBezierError_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataBezierError_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataBezierError_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataBrakingDistance_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataBrakingDistance_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataBrakingDistance_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataBrakingDistance_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataCmdOption_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataCmdOption_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataCmdOption_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataCmdOption_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataEnableCircleLimit_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableCircleLimit_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataEnableCircleLimit_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableCircleLimit_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataEnableMachineCalmly_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableMachineCalmly_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableMachineCalmly_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableMachineCalmly_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableQEC_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableQEC_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableQEC_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableQEC_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableSelfAdaptSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableSelfAdaptSpeed_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableSelfAdaptSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableSelfAdaptSpeed_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableSlowlyStart_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableSlowlyStart_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataEnableSlowlyStart_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataEnableSlowlyStart_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataExactStopTime_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataExactStopTime_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataExactStopTime_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataExactStopTime_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIgnoreProgSpindleRev_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIgnoreProgSpindleRev_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIgnoreProgSpindleRev_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIgnoreProgSpindleRev_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIJKIncreaseMode_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIJKIncreaseMode_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIJKIncreaseMode_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIJKIncreaseMode_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsAccuratelyResumption_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsAccuratelyResumption_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsAccuratelyResumption_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsAccuratelyResumption_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsCCAvailability_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsCCAvailability_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsCCAvailability_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsCCAvailability_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsDryRun_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsDryRun_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsDryRun_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsDryRun_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsPromptingToolChanger_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsPromptingToolChanger_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataIsPromptingToolChanger_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsPromptingToolChanger_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataIsUseIntroSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsUseIntroSpeed_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataIsUseIntroSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataIsUseIntroSpeed_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataLookAheadDistance_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataLookAheadDistance_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataLookAheadDistance_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataLookAheadDistance_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataMaxConnectAngle_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataMaxConnectAngle_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataMaxConnectAngle_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataMaxConnectAngle_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataMinSpeedOfSpeedTable_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataMinSpeedOfSpeedTable_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataMinSpeedOfSpeedTable_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataMinSpeedOfSpeedTable_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataOptimizeZUpSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataOptimizeZUpSpeed_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataOptimizeZUpSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataOptimizeZUpSpeed_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataPrePeekNum_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataPrePeekNum_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataPrePeekNum_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataPrePeekNum_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRadiusTolerance_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRadiusTolerance_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRadiusTolerance_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRadiusTolerance_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRefMaxSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRefMaxSpeed_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRefMaxSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRefMaxSpeed_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRefMinSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRefMinSpeed_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRefMinSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRefMinSpeed_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRevAxisProgUnit_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRevAxisProgUnit_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataRevAxisProgUnit_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataRevAxisProgUnit_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSafeHeight_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSafeHeight_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSafeHeight_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSafeHeight_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataSpeedEnterIntro_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedEnterIntro_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataSpeedEnterIntro_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedEnterIntro_Name", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataSpeedExitIntro_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedExitIntro_Desc", resourceCulture);
            }
        }

        internal static string Parameter_EngineDataSpeedExitIntro_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedExitIntro_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedG00_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedG00_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedG00_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedG00_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedG00Rev_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedG00Rev_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedG00Rev_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedG00Rev_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedGxx_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedGxx_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedGxx_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedGxx_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedSlideTime_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedSlideTime_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedSlideTime_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedSlideTime_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedSlideTimeIntervalRate_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedSlideTimeIntervalRate_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataSpeedSlideTimeIntervalRate_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataSpeedSlideTimeIntervalRate_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataTrackSlideTime_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataTrackSlideTime_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataTrackSlideTime_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataTrackSlideTime_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataTrackTolerance_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataTrackTolerance_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataTrackTolerance_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataTrackTolerance_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataVelocityAssignmentStyle_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataVelocityAssignmentStyle_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataVelocityAssignmentStyle_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataVelocityAssignmentStyle_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataVelocityProfileStyle_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataVelocityProfileStyle_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataVelocityProfileStyle_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataVelocityProfileStyle_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZAcc_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZAcc_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZAcc_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZAcc_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZAxisDownOptionStyle_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZAxisDownOptionStyle_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZAxisDownOptionStyle_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZAxisDownOptionStyle_Name", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZDownSpeed_Desc {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZDownSpeed_Desc", resourceCulture);
            }
        }
        
        internal static string Parameter_EngineDataZDownSpeed_Name {
            get {
                return ResourceManager.GetString("Parameter_EngineDataZDownSpeed_Name", resourceCulture);
            }
        }
        
        internal static string ParameterVerify_EngineDataOfSpeed {
            get {
                return ResourceManager.GetString("ParameterVerify_EngineDataOfSpeed", resourceCulture);
            }
        }
    }
}
