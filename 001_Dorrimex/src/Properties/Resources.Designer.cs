namespace Dorrimex.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dorrimex.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string About_AllRightsReserved {
            get {
                return ResourceManager.GetString("About_AllRightsReserved", resourceCulture);
            }
        }
        
        public static string About_CopyMachineId {
            get {
                return ResourceManager.GetString("About_CopyMachineId", resourceCulture);
            }
        }
        
        public static string About_CopyrightWarning {
            get {
                return ResourceManager.GetString("About_CopyrightWarning", resourceCulture);
            }
        }
        
        public static string About_Description {
            get {
                return ResourceManager.GetString("About_Description", resourceCulture);
            }
        }
        
        public static string About_Donate_p1_HelpUsImprove {
            get {
                return ResourceManager.GetString("About_Donate_p1_HelpUsImprove", resourceCulture);
            }
        }
        
        public static string About_Donate_p2_ViaPayPal {
            get {
                return ResourceManager.GetString("About_Donate_p2_ViaPayPal", resourceCulture);
            }
        }
        
        public static string About_Eula {
            get {
                return ResourceManager.GetString("About_Eula", resourceCulture);
            }
        }
        
        public static string About_PrivacyPolicy {
            get {
                return ResourceManager.GetString("About_PrivacyPolicy", resourceCulture);
            }
        }
        
        public static string About_Support_ContactEmail {
            get {
                return ResourceManager.GetString("About_Support_ContactEmail", resourceCulture);
            }
        }
        
        public static string About_Support_Desc {
            get {
                return ResourceManager.GetString("About_Support_Desc", resourceCulture);
            }
        }
        
        public static string About_Support_Github {
            get {
                return ResourceManager.GetString("About_Support_Github", resourceCulture);
            }
        }
        
        public static string About_Support_SendFeedback {
            get {
                return ResourceManager.GetString("About_Support_SendFeedback", resourceCulture);
            }
        }
        
        public static string About_Tab_About {
            get {
                return ResourceManager.GetString("About_Tab_About", resourceCulture);
            }
        }
        
        public static string About_Tab_Licensing {
            get {
                return ResourceManager.GetString("About_Tab_Licensing", resourceCulture);
            }
        }
        
        public static string About_Tab_Support {
            get {
                return ResourceManager.GetString("About_Tab_Support", resourceCulture);
            }
        }
        
        public static string About_ThirdPartyNotices {
            get {
                return ResourceManager.GetString("About_ThirdPartyNotices", resourceCulture);
            }
        }
        
        public static string About_Update_FullChangelog {
            get {
                return ResourceManager.GetString("About_Update_FullChangelog", resourceCulture);
            }
        }
        
        public static string About_Version {
            get {
                return ResourceManager.GetString("About_Version", resourceCulture);
            }
        }
        
        public static string AdvancedDetails {
            get {
                return ResourceManager.GetString("AdvancedDetails", resourceCulture);
            }
        }
        
        public static string AppService_Connecting {
            get {
                return ResourceManager.GetString("AppService_Connecting", resourceCulture);
            }
        }
        
        public static string AppService_NotAvailable {
            get {
                return ResourceManager.GetString("AppService_NotAvailable", resourceCulture);
            }
        }
        
        public static string AppService_Online {
            get {
                return ResourceManager.GetString("AppService_Online", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Badge_Optional {
            get {
                return ResourceManager.GetString("AppService_Usage_Badge_Optional", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Badge_Required {
            get {
                return ResourceManager.GetString("AppService_Usage_Badge_Required", resourceCulture);
            }
        }
        
        public static string AppService_Usage_DataPacket {
            get {
                return ResourceManager.GetString("AppService_Usage_DataPacket", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Desc {
            get {
                return ResourceManager.GetString("AppService_Usage_Desc", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Feedback_Desc {
            get {
                return ResourceManager.GetString("AppService_Usage_Feedback_Desc", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Feedback_Title {
            get {
                return ResourceManager.GetString("AppService_Usage_Feedback_Title", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Licensing_Desc {
            get {
                return ResourceManager.GetString("AppService_Usage_Licensing_Desc", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Licensing_Title {
            get {
                return ResourceManager.GetString("AppService_Usage_Licensing_Title", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Statistics_Desc {
            get {
                return ResourceManager.GetString("AppService_Usage_Statistics_Desc", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Statistics_Title {
            get {
                return ResourceManager.GetString("AppService_Usage_Statistics_Title", resourceCulture);
            }
        }
        
        public static string AppService_Usage_Title {
            get {
                return ResourceManager.GetString("AppService_Usage_Title", resourceCulture);
            }
        }
        
        public static string Attachment_ErrorDetails {
            get {
                return ResourceManager.GetString("Attachment_ErrorDetails", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Counter_ClearSearch {
            get {
                return ResourceManager.GetString("Counter_ClearSearch", resourceCulture);
            }
        }
        
        public static string Counter_ClearSearchDisableFilters {
            get {
                return ResourceManager.GetString("Counter_ClearSearchDisableFilters", resourceCulture);
            }
        }
        
        public static string Counter_DisableFilters {
            get {
                return ResourceManager.GetString("Counter_DisableFilters", resourceCulture);
            }
        }
        
        public static string Counter_Of {
            get {
                return ResourceManager.GetString("Counter_Of", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Developer {
            get {
                return ResourceManager.GetString("Developer", resourceCulture);
            }
        }
        
        public static string DiskControl_FileSystem {
            get {
                return ResourceManager.GetString("DiskControl_FileSystem", resourceCulture);
            }
        }
        
        public static string DiskControl_FreeOf {
            get {
                return ResourceManager.GetString("DiskControl_FreeOf", resourceCulture);
            }
        }
        
        public static string DiskControl_UsedOf {
            get {
                return ResourceManager.GetString("DiskControl_UsedOf", resourceCulture);
            }
        }
        
        public static string Donate {
            get {
                return ResourceManager.GetString("Donate", resourceCulture);
            }
        }
        
        public static string Donate_Desc {
            get {
                return ResourceManager.GetString("Donate_Desc", resourceCulture);
            }
        }
        
        public static string Donate_Instructions_Desc {
            get {
                return ResourceManager.GetString("Donate_Instructions_Desc", resourceCulture);
            }
        }
        
        public static string Donate_Instructions_Title {
            get {
                return ResourceManager.GetString("Donate_Instructions_Title", resourceCulture);
            }
        }
        
        public static string Donate_Title {
            get {
                return ResourceManager.GetString("Donate_Title", resourceCulture);
            }
        }
        
        public static string DontAskMeAgain {
            get {
                return ResourceManager.GetString("DontAskMeAgain", resourceCulture);
            }
        }
        
        public static string Duplicates {
            get {
                return ResourceManager.GetString("Duplicates", resourceCulture);
            }
        }
        
        public static string Duplicates_AllGroups {
            get {
                return ResourceManager.GetString("Duplicates_AllGroups", resourceCulture);
            }
        }
        
        public static string Duplicates_BackToSearch {
            get {
                return ResourceManager.GetString("Duplicates_BackToSearch", resourceCulture);
            }
        }
        
        public static string Duplicates_Cancelling {
            get {
                return ResourceManager.GetString("Duplicates_Cancelling", resourceCulture);
            }
        }
        
        public static string Duplicates_CancelMatching {
            get {
                return ResourceManager.GetString("Duplicates_CancelMatching", resourceCulture);
            }
        }
        
        public static string Duplicates_CancelOperation {
            get {
                return ResourceManager.GetString("Duplicates_CancelOperation", resourceCulture);
            }
        }
        
        public static string Duplicates_DeleteEntireGroup {
            get {
                return ResourceManager.GetString("Duplicates_DeleteEntireGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_DeleteGroup {
            get {
                return ResourceManager.GetString("Duplicates_DeleteGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_DeleteGroup_Desc {
            get {
                return ResourceManager.GetString("Duplicates_DeleteGroup_Desc", resourceCulture);
            }
        }
        
        public static string Duplicates_DeleteGroup_Title {
            get {
                return ResourceManager.GetString("Duplicates_DeleteGroup_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_DeleteSelected {
            get {
                return ResourceManager.GetString("Duplicates_DeleteSelected", resourceCulture);
            }
        }
        
        public static string Duplicates_DeselectAll {
            get {
                return ResourceManager.GetString("Duplicates_DeselectAll", resourceCulture);
            }
        }
        
        public static string Duplicates_DeselectAllInEachGroup {
            get {
                return ResourceManager.GetString("Duplicates_DeselectAllInEachGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_EarliestCopies {
            get {
                return ResourceManager.GetString("Duplicates_EarliestCopies", resourceCulture);
            }
        }
        
        public static string Duplicates_ExactDuplicate {
            get {
                return ResourceManager.GetString("Duplicates_ExactDuplicate", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups {
            get {
                return ResourceManager.GetString("Duplicates_Groups", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups_EmptyState_NoSelected_Desc {
            get {
                return ResourceManager.GetString("Duplicates_Groups_EmptyState_NoSelected_Desc", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups_EmptyState_NoSelected_Title {
            get {
                return ResourceManager.GetString("Duplicates_Groups_EmptyState_NoSelected_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups_Error_Desc {
            get {
                return ResourceManager.GetString("Duplicates_Groups_Error_Desc", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups_Error_Message {
            get {
                return ResourceManager.GetString("Duplicates_Groups_Error_Message", resourceCulture);
            }
        }
        
        public static string Duplicates_Groups_Error_Title {
            get {
                return ResourceManager.GetString("Duplicates_Groups_Error_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_LatestCopies {
            get {
                return ResourceManager.GetString("Duplicates_LatestCopies", resourceCulture);
            }
        }
        
        public static string Duplicates_MatchByContent {
            get {
                return ResourceManager.GetString("Duplicates_MatchByContent", resourceCulture);
            }
        }
        
        public static string Duplicates_MatchByThisContent {
            get {
                return ResourceManager.GetString("Duplicates_MatchByThisContent", resourceCulture);
            }
        }
        
        public static string Duplicates_Obsolete_DeleteAll {
            get {
                return ResourceManager.GetString("Duplicates_Obsolete_DeleteAll", resourceCulture);
            }
        }
        
        public static string Duplicates_Obsolete_DeleteOnlyThis {
            get {
                return ResourceManager.GetString("Duplicates_Obsolete_DeleteOnlyThis", resourceCulture);
            }
        }
        
        public static string Duplicates_Obsolete_Desc {
            get {
                return ResourceManager.GetString("Duplicates_Obsolete_Desc", resourceCulture);
            }
        }
        
        public static string Duplicates_Obsolete_Title {
            get {
                return ResourceManager.GetString("Duplicates_Obsolete_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_PossibleDuplicate {
            get {
                return ResourceManager.GetString("Duplicates_PossibleDuplicate", resourceCulture);
            }
        }
        
        public static string Duplicates_RepeatSerach {
            get {
                return ResourceManager.GetString("Duplicates_RepeatSerach", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_NotFound {
            get {
                return ResourceManager.GetString("Duplicates_Result_NotFound", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_NotRun {
            get {
                return ResourceManager.GetString("Duplicates_Result_NotRun", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_PrevSearch_p1_Detected {
            get {
                return ResourceManager.GetString("Duplicates_Result_PrevSearch_p1_Detected", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_PrevSearch_p2_Groups {
            get {
                return ResourceManager.GetString("Duplicates_Result_PrevSearch_p2_Groups", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_Searching {
            get {
                return ResourceManager.GetString("Duplicates_Result_Searching", resourceCulture);
            }
        }
        
        public static string Duplicates_Result_Title {
            get {
                return ResourceManager.GetString("Duplicates_Result_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_Search {
            get {
                return ResourceManager.GetString("Duplicates_Search", resourceCulture);
            }
        }
        
        public static string Duplicates_Search_Title {
            get {
                return ResourceManager.GetString("Duplicates_Search_Title", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectAll {
            get {
                return ResourceManager.GetString("Duplicates_SelectAll", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectAllInEachGroup {
            get {
                return ResourceManager.GetString("Duplicates_SelectAllInEachGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectByCreateDate {
            get {
                return ResourceManager.GetString("Duplicates_SelectByCreateDate", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectByCreateDateInEachGroup {
            get {
                return ResourceManager.GetString("Duplicates_SelectByCreateDateInEachGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectByLocationInEachGroup {
            get {
                return ResourceManager.GetString("Duplicates_SelectByLocationInEachGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectByModifyDate {
            get {
                return ResourceManager.GetString("Duplicates_SelectByModifyDate", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectByModifyDateInEachGroup {
            get {
                return ResourceManager.GetString("Duplicates_SelectByModifyDateInEachGroup", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectedCount {
            get {
                return ResourceManager.GetString("Duplicates_SelectedCount", resourceCulture);
            }
        }
        
        public static string Duplicates_SelectedGroups {
            get {
                return ResourceManager.GetString("Duplicates_SelectedGroups", resourceCulture);
            }
        }
        
        public static string Duplicates_Sort_Count {
            get {
                return ResourceManager.GetString("Duplicates_Sort_Count", resourceCulture);
            }
        }
        
        public static string Duplicates_Sort_Name {
            get {
                return ResourceManager.GetString("Duplicates_Sort_Name", resourceCulture);
            }
        }
        
        public static string Duplicates_Sort_Size {
            get {
                return ResourceManager.GetString("Duplicates_Sort_Size", resourceCulture);
            }
        }
        
        public static string Duplicates_Sort_SortBy {
            get {
                return ResourceManager.GetString("Duplicates_Sort_SortBy", resourceCulture);
            }
        }
        
        public static string Duplicates_ThisLocation {
            get {
                return ResourceManager.GetString("Duplicates_ThisLocation", resourceCulture);
            }
        }
        
        public static string Duplicates_ThisLocationAndSubfolders {
            get {
                return ResourceManager.GetString("Duplicates_ThisLocationAndSubfolders", resourceCulture);
            }
        }
        
        public static string Duplicates_TotalSelectedFiles {
            get {
                return ResourceManager.GetString("Duplicates_TotalSelectedFiles", resourceCulture);
            }
        }
        
        public static string EmptyState_ManyItems {
            get {
                return ResourceManager.GetString("EmptyState_ManyItems", resourceCulture);
            }
        }
        
        public static string EmptyState_NoItems {
            get {
                return ResourceManager.GetString("EmptyState_NoItems", resourceCulture);
            }
        }
        
        public static string ErrorInfo_CopyToClipboard {
            get {
                return ResourceManager.GetString("ErrorInfo_CopyToClipboard", resourceCulture);
            }
        }
        
        public static string ErrorInfo_Details {
            get {
                return ResourceManager.GetString("ErrorInfo_Details", resourceCulture);
            }
        }
        
        public static string ErrorInfo_Exit {
            get {
                return ResourceManager.GetString("ErrorInfo_Exit", resourceCulture);
            }
        }
        
        public static string ErrorInfo_SendReport {
            get {
                return ResourceManager.GetString("ErrorInfo_SendReport", resourceCulture);
            }
        }
        
        public static string ErrorInfo_Title {
            get {
                return ResourceManager.GetString("ErrorInfo_Title", resourceCulture);
            }
        }
        
        public static string Exclusions_Desc {
            get {
                return ResourceManager.GetString("Exclusions_Desc", resourceCulture);
            }
        }
        
        public static string Exclusions_Details {
            get {
                return ResourceManager.GetString("Exclusions_Details", resourceCulture);
            }
        }
        
        public static string Exclusions_EmptyState_NothingSelected {
            get {
                return ResourceManager.GetString("Exclusions_EmptyState_NothingSelected", resourceCulture);
            }
        }
        
        public static string Exclusions_EmptyState_NothingSelected_Desc {
            get {
                return ResourceManager.GetString("Exclusions_EmptyState_NothingSelected_Desc", resourceCulture);
            }
        }
        
        public static string Exclusions_Exclusion {
            get {
                return ResourceManager.GetString("Exclusions_Exclusion", resourceCulture);
            }
        }
        
        public static string Exclusions_Message {
            get {
                return ResourceManager.GetString("Exclusions_Message", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason {
            get {
                return ResourceManager.GetString("Exclusions_Reason", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_Error {
            get {
                return ResourceManager.GetString("Exclusions_Reason_Error", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_Error_Desc {
            get {
                return ResourceManager.GetString("Exclusions_Reason_Error_Desc", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_Filtered {
            get {
                return ResourceManager.GetString("Exclusions_Reason_Filtered", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_Filtered_Desc {
            get {
                return ResourceManager.GetString("Exclusions_Reason_Filtered_Desc", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_NotSupported {
            get {
                return ResourceManager.GetString("Exclusions_Reason_NotSupported", resourceCulture);
            }
        }
        
        public static string Exclusions_Reason_NotSupported_Desc {
            get {
                return ResourceManager.GetString("Exclusions_Reason_NotSupported_Desc", resourceCulture);
            }
        }
        
        public static string Exclusions_Reasons {
            get {
                return ResourceManager.GetString("Exclusions_Reasons", resourceCulture);
            }
        }
        
        public static string Exclusions_Title {
            get {
                return ResourceManager.GetString("Exclusions_Title", resourceCulture);
            }
        }
        
        public static string Exe_AllowToRun_Desc {
            get {
                return ResourceManager.GetString("Exe_AllowToRun_Desc", resourceCulture);
            }
        }
        
        public static string Exe_AllowToRun_Title {
            get {
                return ResourceManager.GetString("Exe_AllowToRun_Title", resourceCulture);
            }
        }
        
        public static string Exe_AllowToRun_Yes {
            get {
                return ResourceManager.GetString("Exe_AllowToRun_Yes", resourceCulture);
            }
        }
        
        public static string Exe_Notify_AllowToRun_Desc {
            get {
                return ResourceManager.GetString("Exe_Notify_AllowToRun_Desc", resourceCulture);
            }
        }
        
        public static string Exe_Notify_AllowToRun_Title {
            get {
                return ResourceManager.GetString("Exe_Notify_AllowToRun_Title", resourceCulture);
            }
        }
        
        public static string ExeRunAction_Allow {
            get {
                return ResourceManager.GetString("ExeRunAction_Allow", resourceCulture);
            }
        }
        
        public static string ExeRunAction_Ask {
            get {
                return ResourceManager.GetString("ExeRunAction_Ask", resourceCulture);
            }
        }
        
        public static string ExeRunAction_Deny {
            get {
                return ResourceManager.GetString("ExeRunAction_Deny", resourceCulture);
            }
        }
        
        public static string ExtraItemAction_Delete {
            get {
                return ResourceManager.GetString("ExtraItemAction_Delete", resourceCulture);
            }
        }
        
        public static string ExtraItemAction_Different {
            get {
                return ResourceManager.GetString("ExtraItemAction_Different", resourceCulture);
            }
        }
        
        public static string ExtraItemAction_Skip {
            get {
                return ResourceManager.GetString("ExtraItemAction_Skip", resourceCulture);
            }
        }
        
        public static string ExtraItems_Desc {
            get {
                return ResourceManager.GetString("ExtraItems_Desc", resourceCulture);
            }
        }
        
        public static string ExtraItems_Details {
            get {
                return ResourceManager.GetString("ExtraItems_Details", resourceCulture);
            }
        }
        
        public static string ExtraItems_GroupAction {
            get {
                return ResourceManager.GetString("ExtraItems_GroupAction", resourceCulture);
            }
        }
        
        public static string ExtraItems_OperationIsInProgress {
            get {
                return ResourceManager.GetString("ExtraItems_OperationIsInProgress", resourceCulture);
            }
        }
        
        public static string ExtraItems_ProceedDelete {
            get {
                return ResourceManager.GetString("ExtraItems_ProceedDelete", resourceCulture);
            }
        }
        
        public static string ExtraItems_Title {
            get {
                return ResourceManager.GetString("ExtraItems_Title", resourceCulture);
            }
        }
        
        public static string Feedback_AddAttachment {
            get {
                return ResourceManager.GetString("Feedback_AddAttachment", resourceCulture);
            }
        }
        
        public static string Feedback_Additional {
            get {
                return ResourceManager.GetString("Feedback_Additional", resourceCulture);
            }
        }
        
        public static string Feedback_Attachment_Filters {
            get {
                return ResourceManager.GetString("Feedback_Attachment_Filters", resourceCulture);
            }
        }
        
        public static string Feedback_Attachment_Image {
            get {
                return ResourceManager.GetString("Feedback_Attachment_Image", resourceCulture);
            }
        }
        
        public static string Feedback_Attachment_Logs {
            get {
                return ResourceManager.GetString("Feedback_Attachment_Logs", resourceCulture);
            }
        }
        
        public static string Feedback_Attachment_Settings {
            get {
                return ResourceManager.GetString("Feedback_Attachment_Settings", resourceCulture);
            }
        }
        
        public static string Feedback_AttachmentLimit_Desc {
            get {
                return ResourceManager.GetString("Feedback_AttachmentLimit_Desc", resourceCulture);
            }
        }
        
        public static string Feedback_AttachmentLimit_Title {
            get {
                return ResourceManager.GetString("Feedback_AttachmentLimit_Title", resourceCulture);
            }
        }
        
        public static string Feedback_Attachments {
            get {
                return ResourceManager.GetString("Feedback_Attachments", resourceCulture);
            }
        }
        
        public static string Feedback_ComposeEmail {
            get {
                return ResourceManager.GetString("Feedback_ComposeEmail", resourceCulture);
            }
        }
        
        public static string Feedback_DeleteAttachment {
            get {
                return ResourceManager.GetString("Feedback_DeleteAttachment", resourceCulture);
            }
        }
        
        public static string Feedback_Error_Send {
            get {
                return ResourceManager.GetString("Feedback_Error_Send", resourceCulture);
            }
        }
        
        public static string Feedback_FeedbackReport_Desc {
            get {
                return ResourceManager.GetString("Feedback_FeedbackReport_Desc", resourceCulture);
            }
        }
        
        public static string Feedback_FeedbackReport_Title {
            get {
                return ResourceManager.GetString("Feedback_FeedbackReport_Title", resourceCulture);
            }
        }
        
        public static string Feedback_LocalizationGuide {
            get {
                return ResourceManager.GetString("Feedback_LocalizationGuide", resourceCulture);
            }
        }
        
        public static string Feedback_NothingToSave {
            get {
                return ResourceManager.GetString("Feedback_NothingToSave", resourceCulture);
            }
        }
        
        public static string Feedback_OptionalEmail {
            get {
                return ResourceManager.GetString("Feedback_OptionalEmail", resourceCulture);
            }
        }
        
        public static string Feedback_ProblemReport_Desc {
            get {
                return ResourceManager.GetString("Feedback_ProblemReport_Desc", resourceCulture);
            }
        }
        
        public static string Feedback_ProblemReport_Title {
            get {
                return ResourceManager.GetString("Feedback_ProblemReport_Title", resourceCulture);
            }
        }
        
        public static string Feedback_ReportNotSaved {
            get {
                return ResourceManager.GetString("Feedback_ReportNotSaved", resourceCulture);
            }
        }
        
        public static string Feedback_ReportProblem {
            get {
                return ResourceManager.GetString("Feedback_ReportProblem", resourceCulture);
            }
        }
        
        public static string Feedback_ReportSaved {
            get {
                return ResourceManager.GetString("Feedback_ReportSaved", resourceCulture);
            }
        }
        
        public static string Feedback_ReportSavedTo {
            get {
                return ResourceManager.GetString("Feedback_ReportSavedTo", resourceCulture);
            }
        }
        
        public static string Feedback_ReportType {
            get {
                return ResourceManager.GetString("Feedback_ReportType", resourceCulture);
            }
        }
        
        public static string Feedback_ReportType_Feedback {
            get {
                return ResourceManager.GetString("Feedback_ReportType_Feedback", resourceCulture);
            }
        }
        
        public static string Feedback_ReportType_Problem {
            get {
                return ResourceManager.GetString("Feedback_ReportType_Problem", resourceCulture);
            }
        }
        
        public static string Feedback_ReportType_Translation {
            get {
                return ResourceManager.GetString("Feedback_ReportType_Translation", resourceCulture);
            }
        }
        
        public static string Feedback_RequiredEmail {
            get {
                return ResourceManager.GetString("Feedback_RequiredEmail", resourceCulture);
            }
        }
        
        public static string Feedback_SaveReportToDisk {
            get {
                return ResourceManager.GetString("Feedback_SaveReportToDisk", resourceCulture);
            }
        }
        
        public static string Feedback_Send {
            get {
                return ResourceManager.GetString("Feedback_Send", resourceCulture);
            }
        }
        
        public static string Feedback_SendFeedback {
            get {
                return ResourceManager.GetString("Feedback_SendFeedback", resourceCulture);
            }
        }
        
        public static string Feedback_Sending {
            get {
                return ResourceManager.GetString("Feedback_Sending", resourceCulture);
            }
        }
        
        public static string Feedback_Sent {
            get {
                return ResourceManager.GetString("Feedback_Sent", resourceCulture);
            }
        }
        
        public static string Feedback_Subject {
            get {
                return ResourceManager.GetString("Feedback_Subject", resourceCulture);
            }
        }
        
        public static string Feedback_Translation_OtherLanguage {
            get {
                return ResourceManager.GetString("Feedback_Translation_OtherLanguage", resourceCulture);
            }
        }
        
        public static string Feedback_TranslationReport_Existing_Desc {
            get {
                return ResourceManager.GetString("Feedback_TranslationReport_Existing_Desc", resourceCulture);
            }
        }
        
        public static string Feedback_TranslationReport_New_Desc {
            get {
                return ResourceManager.GetString("Feedback_TranslationReport_New_Desc", resourceCulture);
            }
        }
        
        public static string Feedback_TranslationReport_Title_p1_Want {
            get {
                return ResourceManager.GetString("Feedback_TranslationReport_Title_p1_Want", resourceCulture);
            }
        }
        
        public static string Feedback_TranslationReport_Title_p2_Existing {
            get {
                return ResourceManager.GetString("Feedback_TranslationReport_Title_p2_Existing", resourceCulture);
            }
        }
        
        public static string Feedback_TranslationReport_Title_p2_New {
            get {
                return ResourceManager.GetString("Feedback_TranslationReport_Title_p2_New", resourceCulture);
            }
        }
        
        public static string FileType_Applications {
            get {
                return ResourceManager.GetString("FileType_Applications", resourceCulture);
            }
        }
        
        public static string FileType_Audio {
            get {
                return ResourceManager.GetString("FileType_Audio", resourceCulture);
            }
        }
        
        public static string FileType_Compressed {
            get {
                return ResourceManager.GetString("FileType_Compressed", resourceCulture);
            }
        }
        
        public static string FileType_Documents {
            get {
                return ResourceManager.GetString("FileType_Documents", resourceCulture);
            }
        }
        
        public static string FileType_Images {
            get {
                return ResourceManager.GetString("FileType_Images", resourceCulture);
            }
        }
        
        public static string FileType_Video {
            get {
                return ResourceManager.GetString("FileType_Video", resourceCulture);
            }
        }
        
        public static string Filters_CheckAll {
            get {
                return ResourceManager.GetString("Filters_CheckAll", resourceCulture);
            }
        }
        
        public static string Filters_CheckAllGroups {
            get {
                return ResourceManager.GetString("Filters_CheckAllGroups", resourceCulture);
            }
        }
        
        public static string Filters_CollapseAll {
            get {
                return ResourceManager.GetString("Filters_CollapseAll", resourceCulture);
            }
        }
        
        public static string Filters_Desc {
            get {
                return ResourceManager.GetString("Filters_Desc", resourceCulture);
            }
        }
        
        public static string Filters_Edit {
            get {
                return ResourceManager.GetString("Filters_Edit", resourceCulture);
            }
        }
        
        public static string Filters_Error_LoadFilters {
            get {
                return ResourceManager.GetString("Filters_Error_LoadFilters", resourceCulture);
            }
        }
        
        public static string Filters_ExpandAll {
            get {
                return ResourceManager.GetString("Filters_ExpandAll", resourceCulture);
            }
        }
        
        public static string Filters_ResetAll {
            get {
                return ResourceManager.GetString("Filters_ResetAll", resourceCulture);
            }
        }
        
        public static string Filters_Title {
            get {
                return ResourceManager.GetString("Filters_Title", resourceCulture);
            }
        }
        
        public static string Filters_UncheckAll {
            get {
                return ResourceManager.GetString("Filters_UncheckAll", resourceCulture);
            }
        }
        
        public static string Filters_UncheckAllButThis {
            get {
                return ResourceManager.GetString("Filters_UncheckAllButThis", resourceCulture);
            }
        }
        
        public static string Filters_UncheckAllGroups {
            get {
                return ResourceManager.GetString("Filters_UncheckAllGroups", resourceCulture);
            }
        }
        
        public static string Fs_Collecting {
            get {
                return ResourceManager.GetString("Fs_Collecting", resourceCulture);
            }
        }
        
        public static string Fs_FileNotFound {
            get {
                return ResourceManager.GetString("Fs_FileNotFound", resourceCulture);
            }
        }
        
        public static string Fs_FileType_Folder {
            get {
                return ResourceManager.GetString("Fs_FileType_Folder", resourceCulture);
            }
        }
        
        public static string Fs_FileType_Unknown {
            get {
                return ResourceManager.GetString("Fs_FileType_Unknown", resourceCulture);
            }
        }
        
        public static string Fs_FilteredByFileAttributes {
            get {
                return ResourceManager.GetString("Fs_FilteredByFileAttributes", resourceCulture);
            }
        }
        
        public static string Fs_FilteredByFileSize {
            get {
                return ResourceManager.GetString("Fs_FilteredByFileSize", resourceCulture);
            }
        }
        
        public static string Fs_FilteredByPath {
            get {
                return ResourceManager.GetString("Fs_FilteredByPath", resourceCulture);
            }
        }
        
        public static string Fs_FilteringFileRecords {
            get {
                return ResourceManager.GetString("Fs_FilteringFileRecords", resourceCulture);
            }
        }
        
        public static string Fs_Finalizing {
            get {
                return ResourceManager.GetString("Fs_Finalizing", resourceCulture);
            }
        }
        
        public static string Fs_FolderNotFound {
            get {
                return ResourceManager.GetString("Fs_FolderNotFound", resourceCulture);
            }
        }
        
        public static string Fs_InitDeviceLayers {
            get {
                return ResourceManager.GetString("Fs_InitDeviceLayers", resourceCulture);
            }
        }
        
        public static string Fs_ItemNotFound {
            get {
                return ResourceManager.GetString("Fs_ItemNotFound", resourceCulture);
            }
        }
        
        public static string Fs_NormalizingData {
            get {
                return ResourceManager.GetString("Fs_NormalizingData", resourceCulture);
            }
        }
        
        public static string Fs_Projecting {
            get {
                return ResourceManager.GetString("Fs_Projecting", resourceCulture);
            }
        }
        
        public static string Fs_ReadingMft {
            get {
                return ResourceManager.GetString("Fs_ReadingMft", resourceCulture);
            }
        }
        
        public static string Fs_ReparsePointsNotSupported {
            get {
                return ResourceManager.GetString("Fs_ReparsePointsNotSupported", resourceCulture);
            }
        }
        
        public static string Fs_ReshapingCollectedData {
            get {
                return ResourceManager.GetString("Fs_ReshapingCollectedData", resourceCulture);
            }
        }
        
        public static string Fs_Undefined {
            get {
                return ResourceManager.GetString("Fs_Undefined", resourceCulture);
            }
        }
        
        public static string Grid_ShowGridlines {
            get {
                return ResourceManager.GetString("Grid_ShowGridlines", resourceCulture);
            }
        }
        
        public static string GridViewDensity {
            get {
                return ResourceManager.GetString("GridViewDensity", resourceCulture);
            }
        }
        
        public static string GridViewDensity_High {
            get {
                return ResourceManager.GetString("GridViewDensity_High", resourceCulture);
            }
        }
        
        public static string GridViewDensity_Low {
            get {
                return ResourceManager.GetString("GridViewDensity_Low", resourceCulture);
            }
        }
        
        public static string GridViewDensity_Medium {
            get {
                return ResourceManager.GetString("GridViewDensity_Medium", resourceCulture);
            }
        }
        
        public static string Item_Columns_DateCreated {
            get {
                return ResourceManager.GetString("Item_Columns_DateCreated", resourceCulture);
            }
        }
        
        public static string Item_Columns_DateModified {
            get {
                return ResourceManager.GetString("Item_Columns_DateModified", resourceCulture);
            }
        }
        
        public static string Item_Columns_Location {
            get {
                return ResourceManager.GetString("Item_Columns_Location", resourceCulture);
            }
        }
        
        public static string Item_Columns_Name {
            get {
                return ResourceManager.GetString("Item_Columns_Name", resourceCulture);
            }
        }
        
        public static string Item_Columns_Path {
            get {
                return ResourceManager.GetString("Item_Columns_Path", resourceCulture);
            }
        }
        
        public static string Item_Columns_Percent {
            get {
                return ResourceManager.GetString("Item_Columns_Percent", resourceCulture);
            }
        }
        
        public static string Item_Columns_Size {
            get {
                return ResourceManager.GetString("Item_Columns_Size", resourceCulture);
            }
        }
        
        public static string Item_Columns_Type {
            get {
                return ResourceManager.GetString("Item_Columns_Type", resourceCulture);
            }
        }
        
        public static string Item_Columns_Used {
            get {
                return ResourceManager.GetString("Item_Columns_Used", resourceCulture);
            }
        }
        
        public static string Item_CopyAsName {
            get {
                return ResourceManager.GetString("Item_CopyAsName", resourceCulture);
            }
        }
        
        public static string Item_CopyAsPath {
            get {
                return ResourceManager.GetString("Item_CopyAsPath", resourceCulture);
            }
        }
        
        public static string Item_Delete {
            get {
                return ResourceManager.GetString("Item_Delete", resourceCulture);
            }
        }
        
        public static string Item_EmptyState_NoneSelected {
            get {
                return ResourceManager.GetString("Item_EmptyState_NoneSelected", resourceCulture);
            }
        }
        
        public static string Item_ExcludeFromDeleteQueue {
            get {
                return ResourceManager.GetString("Item_ExcludeFromDeleteQueue", resourceCulture);
            }
        }
        
        public static string Item_Open {
            get {
                return ResourceManager.GetString("Item_Open", resourceCulture);
            }
        }
        
        public static string Item_OpenLocation {
            get {
                return ResourceManager.GetString("Item_OpenLocation", resourceCulture);
            }
        }
        
        public static string Item_Properties {
            get {
                return ResourceManager.GetString("Item_Properties", resourceCulture);
            }
        }
        
        public static string Item_SelectedCount {
            get {
                return ResourceManager.GetString("Item_SelectedCount", resourceCulture);
            }
        }
        
        public static string Item_SelectedSize {
            get {
                return ResourceManager.GetString("Item_SelectedSize", resourceCulture);
            }
        }
        
        public static string Language_Restart_Cancel {
            get {
                return ResourceManager.GetString("Language_Restart_Cancel", resourceCulture);
            }
        }
        
        public static string Language_Restart_Desc {
            get {
                return ResourceManager.GetString("Language_Restart_Desc", resourceCulture);
            }
        }
        
        public static string Language_Restart_Restart {
            get {
                return ResourceManager.GetString("Language_Restart_Restart", resourceCulture);
            }
        }
        
        public static string Language_Restart_Title {
            get {
                return ResourceManager.GetString("Language_Restart_Title", resourceCulture);
            }
        }
        
        public static string LearnMore {
            get {
                return ResourceManager.GetString("LearnMore", resourceCulture);
            }
        }
        
        public static string Licensing {
            get {
                return ResourceManager.GetString("Licensing", resourceCulture);
            }
        }
        
        public static string Licensing_Actions {
            get {
                return ResourceManager.GetString("Licensing_Actions", resourceCulture);
            }
        }
        
        public static string Licensing_Activate {
            get {
                return ResourceManager.GetString("Licensing_Activate", resourceCulture);
            }
        }
        
        public static string Licensing_ActivateTrial {
            get {
                return ResourceManager.GetString("Licensing_ActivateTrial", resourceCulture);
            }
        }
        
        public static string Licensing_ActivateTrial_p1_Try {
            get {
                return ResourceManager.GetString("Licensing_ActivateTrial_p1_Try", resourceCulture);
            }
        }
        
        public static string Licensing_ActivateTrial_p2_Now {
            get {
                return ResourceManager.GetString("Licensing_ActivateTrial_p2_Now", resourceCulture);
            }
        }
        
        public static string Licensing_ActivationCompleted {
            get {
                return ResourceManager.GetString("Licensing_ActivationCompleted", resourceCulture);
            }
        }
        
        public static string Licensing_ActivationDate {
            get {
                return ResourceManager.GetString("Licensing_ActivationDate", resourceCulture);
            }
        }
        
        public static string Licensing_AfterSubscription_Desc {
            get {
                return ResourceManager.GetString("Licensing_AfterSubscription_Desc", resourceCulture);
            }
        }
        
        public static string Licensing_AfterTrial_Desc {
            get {
                return ResourceManager.GetString("Licensing_AfterTrial_Desc", resourceCulture);
            }
        }
        
        public static string Licensing_AppDowngradedToFree {
            get {
                return ResourceManager.GetString("Licensing_AppDowngradedToFree", resourceCulture);
            }
        }
        
        public static string Licensing_AppIsLicensedTo {
            get {
                return ResourceManager.GetString("Licensing_AppIsLicensedTo", resourceCulture);
            }
        }
        
        public static string Licensing_ChangeProductKey {
            get {
                return ResourceManager.GetString("Licensing_ChangeProductKey", resourceCulture);
            }
        }
        
        public static string Licensing_CustomerCompany {
            get {
                return ResourceManager.GetString("Licensing_CustomerCompany", resourceCulture);
            }
        }
        
        public static string Licensing_CustomerEmail {
            get {
                return ResourceManager.GetString("Licensing_CustomerEmail", resourceCulture);
            }
        }
        
        public static string Licensing_CustomerFullName {
            get {
                return ResourceManager.GetString("Licensing_CustomerFullName", resourceCulture);
            }
        }
        
        public static string Licensing_CustomerInfo {
            get {
                return ResourceManager.GetString("Licensing_CustomerInfo", resourceCulture);
            }
        }
        
        public static string Licensing_Days {
            get {
                return ResourceManager.GetString("Licensing_Days", resourceCulture);
            }
        }
        
        public static string Licensing_DaysRemaining {
            get {
                return ResourceManager.GetString("Licensing_DaysRemaining", resourceCulture);
            }
        }
        
        public static string Licensing_Delete_Desc {
            get {
                return ResourceManager.GetString("Licensing_Delete_Desc", resourceCulture);
            }
        }
        
        public static string Licensing_Delete_Title {
            get {
                return ResourceManager.GetString("Licensing_Delete_Title", resourceCulture);
            }
        }
        
        public static string Licensing_DeleteLicense {
            get {
                return ResourceManager.GetString("Licensing_DeleteLicense", resourceCulture);
            }
        }
        
        public static string Licensing_DeleteLicenseAndReactivateApp {
            get {
                return ResourceManager.GetString("Licensing_DeleteLicenseAndReactivateApp", resourceCulture);
            }
        }
        
        public static string Licensing_Details {
            get {
                return ResourceManager.GetString("Licensing_Details", resourceCulture);
            }
        }
        
        public static string Licensing_DonationLicense {
            get {
                return ResourceManager.GetString("Licensing_DonationLicense", resourceCulture);
            }
        }
        
        public static string Licensing_Edition {
            get {
                return ResourceManager.GetString("Licensing_Edition", resourceCulture);
            }
        }
        
        public static string Licensing_EnterYourProductKey {
            get {
                return ResourceManager.GetString("Licensing_EnterYourProductKey", resourceCulture);
            }
        }
        
        public static string Licensing_Error_Activating {
            get {
                return ResourceManager.GetString("Licensing_Error_Activating", resourceCulture);
            }
        }
        
        public static string Licensing_Error_DeleteLicense {
            get {
                return ResourceManager.GetString("Licensing_Error_DeleteLicense", resourceCulture);
            }
        }
        
        public static string Licensing_Error_SaveLicense {
            get {
                return ResourceManager.GetString("Licensing_Error_SaveLicense", resourceCulture);
            }
        }
        
        public static string Licensing_ExpirationDate {
            get {
                return ResourceManager.GetString("Licensing_ExpirationDate", resourceCulture);
            }
        }
        
        public static string Licensing_Expired {
            get {
                return ResourceManager.GetString("Licensing_Expired", resourceCulture);
            }
        }
        
        public static string Licensing_Finish {
            get {
                return ResourceManager.GetString("Licensing_Finish", resourceCulture);
            }
        }
        
        public static string Licensing_ForComputers {
            get {
                return ResourceManager.GetString("Licensing_ForComputers", resourceCulture);
            }
        }
        
        public static string Licensing_HowToGetProductKey {
            get {
                return ResourceManager.GetString("Licensing_HowToGetProductKey", resourceCulture);
            }
        }
        
        public static string Licensing_InactiveKey {
            get {
                return ResourceManager.GetString("Licensing_InactiveKey", resourceCulture);
            }
        }
        
        public static string Licensing_InvalidKeyLength {
            get {
                return ResourceManager.GetString("Licensing_InvalidKeyLength", resourceCulture);
            }
        }
        
        public static string Licensing_IsActive {
            get {
                return ResourceManager.GetString("Licensing_IsActive", resourceCulture);
            }
        }
        
        public static string Licensing_IsExpired {
            get {
                return ResourceManager.GetString("Licensing_IsExpired", resourceCulture);
            }
        }
        
        public static string Licensing_KeyDoesntWork {
            get {
                return ResourceManager.GetString("Licensing_KeyDoesntWork", resourceCulture);
            }
        }
        
        public static string Licensing_KeyExpired {
            get {
                return ResourceManager.GetString("Licensing_KeyExpired", resourceCulture);
            }
        }
        
        public static string Licensing_License {
            get {
                return ResourceManager.GetString("Licensing_License", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseDevices {
            get {
                return ResourceManager.GetString("Licensing_LicenseDevices", resourceCulture);
            }
        }
        
        public static string Licensing_Licensee {
            get {
                return ResourceManager.GetString("Licensing_Licensee", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseExpiredDaysAgo {
            get {
                return ResourceManager.GetString("Licensing_LicenseExpiredDaysAgo", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseExpiredYesterday {
            get {
                return ResourceManager.GetString("Licensing_LicenseExpiredYesterday", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseExpiresToday {
            get {
                return ResourceManager.GetString("Licensing_LicenseExpiresToday", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseFileCorrupted {
            get {
                return ResourceManager.GetString("Licensing_LicenseFileCorrupted", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseFileNotFound {
            get {
                return ResourceManager.GetString("Licensing_LicenseFileNotFound", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseFileUnknown {
            get {
                return ResourceManager.GetString("Licensing_LicenseFileUnknown", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseInformation {
            get {
                return ResourceManager.GetString("Licensing_LicenseInformation", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseStatus {
            get {
                return ResourceManager.GetString("Licensing_LicenseStatus", resourceCulture);
            }
        }
        
        public static string Licensing_LicenseType {
            get {
                return ResourceManager.GetString("Licensing_LicenseType", resourceCulture);
            }
        }
        
        public static string Licensing_LifetimeLicense {
            get {
                return ResourceManager.GetString("Licensing_LifetimeLicense", resourceCulture);
            }
        }
        
        public static string Licensing_ManageSubscription {
            get {
                return ResourceManager.GetString("Licensing_ManageSubscription", resourceCulture);
            }
        }
        
        public static string Licensing_Na {
            get {
                return ResourceManager.GetString("Licensing_Na", resourceCulture);
            }
        }
        
        public static string Licensing_ProductKey {
            get {
                return ResourceManager.GetString("Licensing_ProductKey", resourceCulture);
            }
        }
        
        public static string Licensing_ProductKeyCreationDate {
            get {
                return ResourceManager.GetString("Licensing_ProductKeyCreationDate", resourceCulture);
            }
        }
        
        public static string Licensing_ProductKeyLooksLike {
            get {
                return ResourceManager.GetString("Licensing_ProductKeyLooksLike", resourceCulture);
            }
        }
        
        public static string Licensing_RecommendPurchase {
            get {
                return ResourceManager.GetString("Licensing_RecommendPurchase", resourceCulture);
            }
        }
        
        public static string Licensing_Remaining {
            get {
                return ResourceManager.GetString("Licensing_Remaining", resourceCulture);
            }
        }
        
        public static string Licensing_RestoreProductKey {
            get {
                return ResourceManager.GetString("Licensing_RestoreProductKey", resourceCulture);
            }
        }
        
        public static string Licensing_SubscriptionDaysRemaining {
            get {
                return ResourceManager.GetString("Licensing_SubscriptionDaysRemaining", resourceCulture);
            }
        }
        
        public static string Licensing_ThanksForDonation {
            get {
                return ResourceManager.GetString("Licensing_ThanksForDonation", resourceCulture);
            }
        }
        
        public static string Licensing_ThankYou {
            get {
                return ResourceManager.GetString("Licensing_ThankYou", resourceCulture);
            }
        }
        
        public static string Licensing_TrialExpired {
            get {
                return ResourceManager.GetString("Licensing_TrialExpired", resourceCulture);
            }
        }
        
        public static string Licensing_TrialLicense {
            get {
                return ResourceManager.GetString("Licensing_TrialLicense", resourceCulture);
            }
        }
        
        public static string Licensing_UnregisteredKey {
            get {
                return ResourceManager.GetString("Licensing_UnregisteredKey", resourceCulture);
            }
        }
        
        public static string Licensing_UpgradeLicense {
            get {
                return ResourceManager.GetString("Licensing_UpgradeLicense", resourceCulture);
            }
        }
        
        public static string Licensing_ValidBefore {
            get {
                return ResourceManager.GetString("Licensing_ValidBefore", resourceCulture);
            }
        }
        
        public static string Licensing_ValidityLifetime {
            get {
                return ResourceManager.GetString("Licensing_ValidityLifetime", resourceCulture);
            }
        }
        
        public static string Licensing_ValidityNotLimited {
            get {
                return ResourceManager.GetString("Licensing_ValidityNotLimited", resourceCulture);
            }
        }
        
        public static string Licensing_WrongProduct {
            get {
                return ResourceManager.GetString("Licensing_WrongProduct", resourceCulture);
            }
        }
        
        public static string LongOperation_Desc {
            get {
                return ResourceManager.GetString("LongOperation_Desc", resourceCulture);
            }
        }
        
        public static string LongOperation_Title {
            get {
                return ResourceManager.GetString("LongOperation_Title", resourceCulture);
            }
        }
        
        public static string Main_AddOneMoreScanSource {
            get {
                return ResourceManager.GetString("Main_AddOneMoreScanSource", resourceCulture);
            }
        }
        
        public static string Main_AddScanSource {
            get {
                return ResourceManager.GetString("Main_AddScanSource", resourceCulture);
            }
        }
        
        public static string Main_Advanced {
            get {
                return ResourceManager.GetString("Main_Advanced", resourceCulture);
            }
        }
        
        public static string Main_NewScan {
            get {
                return ResourceManager.GetString("Main_NewScan", resourceCulture);
            }
        }
        
        public static string Main_NewScan_Desc {
            get {
                return ResourceManager.GetString("Main_NewScan_Desc", resourceCulture);
            }
        }
        
        public static string Main_NewScan_NewScan {
            get {
                return ResourceManager.GetString("Main_NewScan_NewScan", resourceCulture);
            }
        }
        
        public static string Main_NewScan_Title {
            get {
                return ResourceManager.GetString("Main_NewScan_Title", resourceCulture);
            }
        }
        
        public static string Main_NoFilesFound {
            get {
                return ResourceManager.GetString("Main_NoFilesFound", resourceCulture);
            }
        }
        
        public static string Main_NoFilesFound_Desc {
            get {
                return ResourceManager.GetString("Main_NoFilesFound_Desc", resourceCulture);
            }
        }
        
        public static string Main_Preparing {
            get {
                return ResourceManager.GetString("Main_Preparing", resourceCulture);
            }
        }
        
        public static string Main_Scan {
            get {
                return ResourceManager.GetString("Main_Scan", resourceCulture);
            }
        }
        
        public static string Main_ScanEngine_Hint {
            get {
                return ResourceManager.GetString("Main_ScanEngine_Hint", resourceCulture);
            }
        }
        
        public static string Main_Scanning {
            get {
                return ResourceManager.GetString("Main_Scanning", resourceCulture);
            }
        }
        
        public static string Main_ScanSources {
            get {
                return ResourceManager.GetString("Main_ScanSources", resourceCulture);
            }
        }
        
        public static string Main_SearchDuplicatesWithDefaults {
            get {
                return ResourceManager.GetString("Main_SearchDuplicatesWithDefaults", resourceCulture);
            }
        }
        
        public static string Main_SearchingDuplicates {
            get {
                return ResourceManager.GetString("Main_SearchingDuplicates", resourceCulture);
            }
        }
        
        public static string Main_SelectDisks_Desc {
            get {
                return ResourceManager.GetString("Main_SelectDisks_Desc", resourceCulture);
            }
        }
        
        public static string Main_SelectDisks_Title {
            get {
                return ResourceManager.GetString("Main_SelectDisks_Title", resourceCulture);
            }
        }
        
        public static string Main_SelectFolderToScan {
            get {
                return ResourceManager.GetString("Main_SelectFolderToScan", resourceCulture);
            }
        }
        
        public static string Main_StopScanning {
            get {
                return ResourceManager.GetString("Main_StopScanning", resourceCulture);
            }
        }
        
        public static string Main_SwitchToAdvanced {
            get {
                return ResourceManager.GetString("Main_SwitchToAdvanced", resourceCulture);
            }
        }
        
        public static string Main_SwitchToDefault {
            get {
                return ResourceManager.GetString("Main_SwitchToDefault", resourceCulture);
            }
        }
        
        public static string Main_UpOneLevel {
            get {
                return ResourceManager.GetString("Main_UpOneLevel", resourceCulture);
            }
        }
        
        public static string MainViewMode_Advanced {
            get {
                return ResourceManager.GetString("MainViewMode_Advanced", resourceCulture);
            }
        }
        
        public static string MainViewMode_Default {
            get {
                return ResourceManager.GetString("MainViewMode_Default", resourceCulture);
            }
        }
        
        public static string MainViewMode_Scanning {
            get {
                return ResourceManager.GetString("MainViewMode_Scanning", resourceCulture);
            }
        }
        
        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        public static string Na {
            get {
                return ResourceManager.GetString("Na", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Dravobex {
            get {
                return ResourceManager.GetString("Dravobex", resourceCulture);
            }
        }
        
        public static string Percent_OfComputer_Desc {
            get {
                return ResourceManager.GetString("Percent_OfComputer_Desc", resourceCulture);
            }
        }
        
        public static string Percent_OfDisk_Desc {
            get {
                return ResourceManager.GetString("Percent_OfDisk_Desc", resourceCulture);
            }
        }
        
        public static string Percent_OfFolder_Desc {
            get {
                return ResourceManager.GetString("Percent_OfFolder_Desc", resourceCulture);
            }
        }
        
        public static string Percent_OfScan_Desc {
            get {
                return ResourceManager.GetString("Percent_OfScan_Desc", resourceCulture);
            }
        }
        
        public static string ProductKeyType_Annual {
            get {
                return ResourceManager.GetString("ProductKeyType_Annual", resourceCulture);
            }
        }
        
        public static string ProductKeyType_Donation {
            get {
                return ResourceManager.GetString("ProductKeyType_Donation", resourceCulture);
            }
        }
        
        public static string ProductKeyType_Lifetime {
            get {
                return ResourceManager.GetString("ProductKeyType_Lifetime", resourceCulture);
            }
        }
        
        public static string ProductKeyType_Trial {
            get {
                return ResourceManager.GetString("ProductKeyType_Trial", resourceCulture);
            }
        }
        
        public static string Proxy_Desc {
            get {
                return ResourceManager.GetString("Proxy_Desc", resourceCulture);
            }
        }
        
        public static string Proxy_NoProxy {
            get {
                return ResourceManager.GetString("Proxy_NoProxy", resourceCulture);
            }
        }
        
        public static string Proxy_Password {
            get {
                return ResourceManager.GetString("Proxy_Password", resourceCulture);
            }
        }
        
        public static string Proxy_Server {
            get {
                return ResourceManager.GetString("Proxy_Server", resourceCulture);
            }
        }
        
        public static string Proxy_Title {
            get {
                return ResourceManager.GetString("Proxy_Title", resourceCulture);
            }
        }
        
        public static string Proxy_User {
            get {
                return ResourceManager.GetString("Proxy_User", resourceCulture);
            }
        }
        
        public static string Proxy_UseServerAuth {
            get {
                return ResourceManager.GetString("Proxy_UseServerAuth", resourceCulture);
            }
        }
        
        public static string Proxy_UseSpecified {
            get {
                return ResourceManager.GetString("Proxy_UseSpecified", resourceCulture);
            }
        }
        
        public static string Proxy_UseSystem {
            get {
                return ResourceManager.GetString("Proxy_UseSystem", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_DeleteFoldersIfPossible {
            get {
                return ResourceManager.GetString("ReadyToDelete_DeleteFoldersIfPossible", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_DeletePermanently {
            get {
                return ResourceManager.GetString("ReadyToDelete_DeletePermanently", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_Desc {
            get {
                return ResourceManager.GetString("ReadyToDelete_Desc", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_FilteredContentWarning {
            get {
                return ResourceManager.GetString("ReadyToDelete_FilteredContentWarning", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_Title {
            get {
                return ResourceManager.GetString("ReadyToDelete_Title", resourceCulture);
            }
        }
        
        public static string ReadyToDelete_ToRecycleBin {
            get {
                return ResourceManager.GetString("ReadyToDelete_ToRecycleBin", resourceCulture);
            }
        }
        
        public static string RecycleBin {
            get {
                return ResourceManager.GetString("RecycleBin", resourceCulture);
            }
        }
        
        public static string RecycleBin_CurrentUser {
            get {
                return ResourceManager.GetString("RecycleBin_CurrentUser", resourceCulture);
            }
        }
        
        public static string RecycleBin_Disabled_DeletePermanently_Desc {
            get {
                return ResourceManager.GetString("RecycleBin_Disabled_DeletePermanently_Desc", resourceCulture);
            }
        }
        
        public static string RecycleBin_Disabled_DeletePermanently_ProceedDelete {
            get {
                return ResourceManager.GetString("RecycleBin_Disabled_DeletePermanently_ProceedDelete", resourceCulture);
            }
        }
        
        public static string RecycleBin_Disabled_DeletePermanently_Title {
            get {
                return ResourceManager.GetString("RecycleBin_Disabled_DeletePermanently_Title", resourceCulture);
            }
        }
        
        public static string RecycleBin_Empty {
            get {
                return ResourceManager.GetString("RecycleBin_Empty", resourceCulture);
            }
        }
        
        public static string RecycleBin_Empty_Desc {
            get {
                return ResourceManager.GetString("RecycleBin_Empty_Desc", resourceCulture);
            }
        }
        
        public static string RecycleBin_Empty_Empty {
            get {
                return ResourceManager.GetString("RecycleBin_Empty_Empty", resourceCulture);
            }
        }
        
        public static string RecycleBin_Empty_Title {
            get {
                return ResourceManager.GetString("RecycleBin_Empty_Title", resourceCulture);
            }
        }
        
        public static string RecycleBin_Error_Empty {
            get {
                return ResourceManager.GetString("RecycleBin_Error_Empty", resourceCulture);
            }
        }
        
        public static string RecycleBin_Items {
            get {
                return ResourceManager.GetString("RecycleBin_Items", resourceCulture);
            }
        }
        
        public static string RecycleBin_LowCapacity_Desc {
            get {
                return ResourceManager.GetString("RecycleBin_LowCapacity_Desc", resourceCulture);
            }
        }
        
        public static string RecycleBin_LowCapacity_Move {
            get {
                return ResourceManager.GetString("RecycleBin_LowCapacity_Move", resourceCulture);
            }
        }
        
        public static string RecycleBin_LowCapacity_Title {
            get {
                return ResourceManager.GetString("RecycleBin_LowCapacity_Title", resourceCulture);
            }
        }
        
        public static string RecycleBin_Open {
            get {
                return ResourceManager.GetString("RecycleBin_Open", resourceCulture);
            }
        }
        
        public static string RecycleBin_PercentOfUsed {
            get {
                return ResourceManager.GetString("RecycleBin_PercentOfUsed", resourceCulture);
            }
        }
        
        public static string RecycleBin_Refresh {
            get {
                return ResourceManager.GetString("RecycleBin_Refresh", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string ScanSource_Folder_Caption {
            get {
                return ResourceManager.GetString("ScanSource_Folder_Caption", resourceCulture);
            }
        }
        
        public static string ScanSource_Snapshot_Caption {
            get {
                return ResourceManager.GetString("ScanSource_Snapshot_Caption", resourceCulture);
            }
        }
        
        public static string ScanSource_Unc_Caption {
            get {
                return ResourceManager.GetString("ScanSource_Unc_Caption", resourceCulture);
            }
        }
        
        public static string Search_Query {
            get {
                return ResourceManager.GetString("Search_Query", resourceCulture);
            }
        }
        
        public static string Search_SyntaxCommands {
            get {
                return ResourceManager.GetString("Search_SyntaxCommands", resourceCulture);
            }
        }
        
        public static string Settings_Additional {
            get {
                return ResourceManager.GetString("Settings_Additional", resourceCulture);
            }
        }
        
        public static string Settings_AnimateWndCentering {
            get {
                return ResourceManager.GetString("Settings_AnimateWndCentering", resourceCulture);
            }
        }
        
        public static string Settings_Appearance {
            get {
                return ResourceManager.GetString("Settings_Appearance", resourceCulture);
            }
        }
        
        public static string Settings_AppService {
            get {
                return ResourceManager.GetString("Settings_AppService", resourceCulture);
            }
        }
        
        public static string Settings_AppService_Desc {
            get {
                return ResourceManager.GetString("Settings_AppService_Desc", resourceCulture);
            }
        }
        
        public static string Settings_AppService_Manage {
            get {
                return ResourceManager.GetString("Settings_AppService_Manage", resourceCulture);
            }
        }
        
        public static string Settings_CenterWndHorizOnOpenPane {
            get {
                return ResourceManager.GetString("Settings_CenterWndHorizOnOpenPane", resourceCulture);
            }
        }
        
        public static string Settings_CurrentUpdateChannel {
            get {
                return ResourceManager.GetString("Settings_CurrentUpdateChannel", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates {
            get {
                return ResourceManager.GetString("Settings_Duplicates", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_IgnoreFileSizeOver {
            get {
                return ResourceManager.GetString("Settings_Duplicates_IgnoreFileSizeOver", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_IgnoreFileSizeUnder {
            get {
                return ResourceManager.GetString("Settings_Duplicates_IgnoreFileSizeUnder", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_MatchByContent {
            get {
                return ResourceManager.GetString("Settings_Duplicates_MatchByContent", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_MatchByModifiedDate {
            get {
                return ResourceManager.GetString("Settings_Duplicates_MatchByModifiedDate", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_MatchByName {
            get {
                return ResourceManager.GetString("Settings_Duplicates_MatchByName", resourceCulture);
            }
        }
        
        public static string Settings_Duplicates_MatchBySize {
            get {
                return ResourceManager.GetString("Settings_Duplicates_MatchBySize", resourceCulture);
            }
        }
        
        public static string Settings_EnableDetailedLogging {
            get {
                return ResourceManager.GetString("Settings_EnableDetailedLogging", resourceCulture);
            }
        }
        
        public static string Settings_EnableDetailedLogging_Desc {
            get {
                return ResourceManager.GetString("Settings_EnableDetailedLogging_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Error_GetLogFilePath {
            get {
                return ResourceManager.GetString("Settings_Error_GetLogFilePath", resourceCulture);
            }
        }
        
        public static string Settings_Error_LoadSettings {
            get {
                return ResourceManager.GetString("Settings_Error_LoadSettings", resourceCulture);
            }
        }
        
        public static string Settings_Error_OpenLogFile {
            get {
                return ResourceManager.GetString("Settings_Error_OpenLogFile", resourceCulture);
            }
        }
        
        public static string Settings_Error_OpenLogLocation {
            get {
                return ResourceManager.GetString("Settings_Error_OpenLogLocation", resourceCulture);
            }
        }
        
        public static string Settings_Error_SetContextMenuDrive {
            get {
                return ResourceManager.GetString("Settings_Error_SetContextMenuDrive", resourceCulture);
            }
        }
        
        public static string Settings_Error_SetContextMenuFolder {
            get {
                return ResourceManager.GetString("Settings_Error_SetContextMenuFolder", resourceCulture);
            }
        }
        
        public static string Settings_Error_SetUacWarning {
            get {
                return ResourceManager.GetString("Settings_Error_SetUacWarning", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Desc {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Desc", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Files {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Files", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Files_Masks {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Files_Masks", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Folders {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Folders", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Folders_Masks {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Folders_Masks", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Restore_Desc {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Restore_Desc", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Restore_Restore {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Restore_Restore", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_Restore_Title {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_Restore_Title", resourceCulture);
            }
        }
        
        public static string Settings_ExcludeList_RestoreDefaults {
            get {
                return ResourceManager.GetString("Settings_ExcludeList_RestoreDefaults", resourceCulture);
            }
        }
        
        public static string Settings_Exe_AllowToRun {
            get {
                return ResourceManager.GetString("Settings_Exe_AllowToRun", resourceCulture);
            }
        }
        
        public static string Settings_Exe_AllowToRun_Desc {
            get {
                return ResourceManager.GetString("Settings_Exe_AllowToRun_Desc", resourceCulture);
            }
        }
        
        public static string Settings_FastScan_UseMft {
            get {
                return ResourceManager.GetString("Settings_FastScan_UseMft", resourceCulture);
            }
        }
        
        public static string Settings_FastScan_UseMft_Desc {
            get {
                return ResourceManager.GetString("Settings_FastScan_UseMft_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Files {
            get {
                return ResourceManager.GetString("Settings_Files", resourceCulture);
            }
        }
        
        public static string Settings_Filters_AddGroup {
            get {
                return ResourceManager.GetString("Settings_Filters_AddGroup", resourceCulture);
            }
        }
        
        public static string Settings_Filters_AddNewGroup {
            get {
                return ResourceManager.GetString("Settings_Filters_AddNewGroup", resourceCulture);
            }
        }
        
        public static string Settings_Filters_CopyTag {
            get {
                return ResourceManager.GetString("Settings_Filters_CopyTag", resourceCulture);
            }
        }
        
        public static string Settings_Filters_CreateGroup {
            get {
                return ResourceManager.GetString("Settings_Filters_CreateGroup", resourceCulture);
            }
        }
        
        public static string Settings_Filters_CreateGroupBasedOn {
            get {
                return ResourceManager.GetString("Settings_Filters_CreateGroupBasedOn", resourceCulture);
            }
        }
        
        public static string Settings_Filters_Desc {
            get {
                return ResourceManager.GetString("Settings_Filters_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_AddNewGroup {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_AddNewGroup", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoExtensions_Desc {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoExtensions_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoExtensions_Title {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoExtensions_Title", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoGroups_Desc {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoGroups_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoGroups_Title {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoGroups_Title", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoSelectedGroups_Desc {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoSelectedGroups_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EmptyState_NoSelectedGroups_Title {
            get {
                return ResourceManager.GetString("Settings_Filters_EmptyState_NoSelectedGroups_Title", resourceCulture);
            }
        }
        
        public static string Settings_Filters_EnterGroupName {
            get {
                return ResourceManager.GetString("Settings_Filters_EnterGroupName", resourceCulture);
            }
        }
        
        public static string Settings_Filters_Extensions {
            get {
                return ResourceManager.GetString("Settings_Filters_Extensions", resourceCulture);
            }
        }
        
        public static string Settings_Filters_GroupAlreadyExists {
            get {
                return ResourceManager.GetString("Settings_Filters_GroupAlreadyExists", resourceCulture);
            }
        }
        
        public static string Settings_Filters_GroupName {
            get {
                return ResourceManager.GetString("Settings_Filters_GroupName", resourceCulture);
            }
        }
        
        public static string Settings_Filters_GroupNameRequired {
            get {
                return ResourceManager.GetString("Settings_Filters_GroupNameRequired", resourceCulture);
            }
        }
        
        public static string Settings_Filters_Groups {
            get {
                return ResourceManager.GetString("Settings_Filters_Groups", resourceCulture);
            }
        }
        
        public static string Settings_Filters_Groups_RestoreDefaults {
            get {
                return ResourceManager.GetString("Settings_Filters_Groups_RestoreDefaults", resourceCulture);
            }
        }
        
        public static string Settings_Filters_KeepCustomGroups {
            get {
                return ResourceManager.GetString("Settings_Filters_KeepCustomGroups", resourceCulture);
            }
        }
        
        public static string Settings_Filters_NewGroupName {
            get {
                return ResourceManager.GetString("Settings_Filters_NewGroupName", resourceCulture);
            }
        }
        
        public static string Settings_Filters_RestoreDefaults {
            get {
                return ResourceManager.GetString("Settings_Filters_RestoreDefaults", resourceCulture);
            }
        }
        
        public static string Settings_Filters_RestoreFilters_Desc {
            get {
                return ResourceManager.GetString("Settings_Filters_RestoreFilters_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Filters_RestoreFilters_Restore {
            get {
                return ResourceManager.GetString("Settings_Filters_RestoreFilters_Restore", resourceCulture);
            }
        }
        
        public static string Settings_Filters_RestoreFilters_Title {
            get {
                return ResourceManager.GetString("Settings_Filters_RestoreFilters_Title", resourceCulture);
            }
        }
        
        public static string Settings_Filters_StartTypingExtension {
            get {
                return ResourceManager.GetString("Settings_Filters_StartTypingExtension", resourceCulture);
            }
        }
        
        public static string Settings_IgnoreHiddenFiles {
            get {
                return ResourceManager.GetString("Settings_IgnoreHiddenFiles", resourceCulture);
            }
        }
        
        public static string Settings_IgnoreProtectedFiles {
            get {
                return ResourceManager.GetString("Settings_IgnoreProtectedFiles", resourceCulture);
            }
        }
        
        public static string Settings_IgnoreReadOnlyFiles {
            get {
                return ResourceManager.GetString("Settings_IgnoreReadOnlyFiles", resourceCulture);
            }
        }
        
        public static string Settings_IgnoreZeroByteFiles {
            get {
                return ResourceManager.GetString("Settings_IgnoreZeroByteFiles", resourceCulture);
            }
        }
        
        public static string Settings_KeepSelectedScanSources {
            get {
                return ResourceManager.GetString("Settings_KeepSelectedScanSources", resourceCulture);
            }
        }
        
        public static string Settings_Language {
            get {
                return ResourceManager.GetString("Settings_Language", resourceCulture);
            }
        }
        
        public static string Settings_Language_Desc {
            get {
                return ResourceManager.GetString("Settings_Language_Desc", resourceCulture);
            }
        }
        
        public static string Settings_Language_Report {
            get {
                return ResourceManager.GetString("Settings_Language_Report", resourceCulture);
            }
        }
        
        public static string Settings_Log {
            get {
                return ResourceManager.GetString("Settings_Log", resourceCulture);
            }
        }
        
        public static string Settings_Notifications {
            get {
                return ResourceManager.GetString("Settings_Notifications", resourceCulture);
            }
        }
        
        public static string Settings_OpenLogFile {
            get {
                return ResourceManager.GetString("Settings_OpenLogFile", resourceCulture);
            }
        }
        
        public static string Settings_OpenLogFolder {
            get {
                return ResourceManager.GetString("Settings_OpenLogFolder", resourceCulture);
            }
        }
        
        public static string Settings_Proxy {
            get {
                return ResourceManager.GetString("Settings_Proxy", resourceCulture);
            }
        }
        
        public static string Settings_Proxy_Change {
            get {
                return ResourceManager.GetString("Settings_Proxy_Change", resourceCulture);
            }
        }
        
        public static string Settings_Proxy_Desc {
            get {
                return ResourceManager.GetString("Settings_Proxy_Desc", resourceCulture);
            }
        }
        
        public static string Settings_RecycleBin_WarnLowCapacity {
            get {
                return ResourceManager.GetString("Settings_RecycleBin_WarnLowCapacity", resourceCulture);
            }
        }
        
        public static string Settings_RecycleBin_WarnLowCapacity_Desc {
            get {
                return ResourceManager.GetString("Settings_RecycleBin_WarnLowCapacity_Desc", resourceCulture);
            }
        }
        
        public static string Settings_RestoreDefaults {
            get {
                return ResourceManager.GetString("Settings_RestoreDefaults", resourceCulture);
            }
        }
        
        public static string Settings_RunScanAtStartWhenSavedScanSources {
            get {
                return ResourceManager.GetString("Settings_RunScanAtStartWhenSavedScanSources", resourceCulture);
            }
        }
        
        public static string Settings_ScanEngine {
            get {
                return ResourceManager.GetString("Settings_ScanEngine", resourceCulture);
            }
        }
        
        public static string Settings_SearchDuplicatesAfterScanningByDefault {
            get {
                return ResourceManager.GetString("Settings_SearchDuplicatesAfterScanningByDefault", resourceCulture);
            }
        }
        
        public static string Settings_Shell {
            get {
                return ResourceManager.GetString("Settings_Shell", resourceCulture);
            }
        }
        
        public static string Settings_Shell_OpenWith_p1_Add {
            get {
                return ResourceManager.GetString("Settings_Shell_OpenWith_p1_Add", resourceCulture);
            }
        }
        
        public static string Settings_Shell_OpenWith_p2_OpenWithApp {
            get {
                return ResourceManager.GetString("Settings_Shell_OpenWith_p2_OpenWithApp", resourceCulture);
            }
        }
        
        public static string Settings_Shell_OpenWith_p3_OptionToDriveMenu {
            get {
                return ResourceManager.GetString("Settings_Shell_OpenWith_p3_OptionToDriveMenu", resourceCulture);
            }
        }
        
        public static string Settings_Shell_OpenWith_p3_OptionToFolderMenu {
            get {
                return ResourceManager.GetString("Settings_Shell_OpenWith_p3_OptionToFolderMenu", resourceCulture);
            }
        }
        
        public static string Settings_ShowContentMaximized {
            get {
                return ResourceManager.GetString("Settings_ShowContentMaximized", resourceCulture);
            }
        }
        
        public static string Settings_SkipUac {
            get {
                return ResourceManager.GetString("Settings_SkipUac", resourceCulture);
            }
        }
        
        public static string Settings_Tab_Advanced {
            get {
                return ResourceManager.GetString("Settings_Tab_Advanced", resourceCulture);
            }
        }
        
        public static string Settings_Tab_ExcludeList {
            get {
                return ResourceManager.GetString("Settings_Tab_ExcludeList", resourceCulture);
            }
        }
        
        public static string Settings_Tab_Filters {
            get {
                return ResourceManager.GetString("Settings_Tab_Filters", resourceCulture);
            }
        }
        
        public static string Settings_Tab_General {
            get {
                return ResourceManager.GetString("Settings_Tab_General", resourceCulture);
            }
        }
        
        public static string Settings_Tab_Scan {
            get {
                return ResourceManager.GetString("Settings_Tab_Scan", resourceCulture);
            }
        }
        
        public static string Settings_Tab_Update {
            get {
                return ResourceManager.GetString("Settings_Tab_Update", resourceCulture);
            }
        }
        
        public static string Settings_Update {
            get {
                return ResourceManager.GetString("Settings_Update", resourceCulture);
            }
        }
        
        public static string Settings_UpdateAutomatically {
            get {
                return ResourceManager.GetString("Settings_UpdateAutomatically", resourceCulture);
            }
        }
        
        public static string Settings_UpdateAutomatically_Desc {
            get {
                return ResourceManager.GetString("Settings_UpdateAutomatically_Desc", resourceCulture);
            }
        }
        
        public static string Settings_UseAdvancedModeByDefault {
            get {
                return ResourceManager.GetString("Settings_UseAdvancedModeByDefault", resourceCulture);
            }
        }
        
        public static string SizePercentType_Computer {
            get {
                return ResourceManager.GetString("SizePercentType_Computer", resourceCulture);
            }
        }
        
        public static string SizePercentType_Disk {
            get {
                return ResourceManager.GetString("SizePercentType_Disk", resourceCulture);
            }
        }
        
        public static string SizePercentType_Folder {
            get {
                return ResourceManager.GetString("SizePercentType_Folder", resourceCulture);
            }
        }
        
        public static string SizePercentType_Scan {
            get {
                return ResourceManager.GetString("SizePercentType_Scan", resourceCulture);
            }
        }
        
        public static string SkipCode_AccessDenied {
            get {
                return ResourceManager.GetString("SkipCode_AccessDenied", resourceCulture);
            }
        }
        
        public static string SkipCode_Exception {
            get {
                return ResourceManager.GetString("SkipCode_Exception", resourceCulture);
            }
        }
        
        public static string SkipCode_FilterByAttributes {
            get {
                return ResourceManager.GetString("SkipCode_FilterByAttributes", resourceCulture);
            }
        }
        
        public static string SkipCode_FilterByPath {
            get {
                return ResourceManager.GetString("SkipCode_FilterByPath", resourceCulture);
            }
        }
        
        public static string SkipCode_FilterBySize {
            get {
                return ResourceManager.GetString("SkipCode_FilterBySize", resourceCulture);
            }
        }
        
        public static string SkipCode_ReparsePoint {
            get {
                return ResourceManager.GetString("SkipCode_ReparsePoint", resourceCulture);
            }
        }
        
        public static string SkipCode_UnableToReadSize {
            get {
                return ResourceManager.GetString("SkipCode_UnableToReadSize", resourceCulture);
            }
        }
        
        public static string SortDirection_Ascending {
            get {
                return ResourceManager.GetString("SortDirection_Ascending", resourceCulture);
            }
        }
        
        public static string SortDirection_Descending {
            get {
                return ResourceManager.GetString("SortDirection_Descending", resourceCulture);
            }
        }
        
        public static string SortingType_Count {
            get {
                return ResourceManager.GetString("SortingType_Count", resourceCulture);
            }
        }
        
        public static string SortingType_Name {
            get {
                return ResourceManager.GetString("SortingType_Name", resourceCulture);
            }
        }
        
        public static string SortingType_Size {
            get {
                return ResourceManager.GetString("SortingType_Size", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string Tab_Contents {
            get {
                return ResourceManager.GetString("Tab_Contents", resourceCulture);
            }
        }
        
        public static string Tab_Duplicates {
            get {
                return ResourceManager.GetString("Tab_Duplicates", resourceCulture);
            }
        }
        
        public static string Tab_TopFiles {
            get {
                return ResourceManager.GetString("Tab_TopFiles", resourceCulture);
            }
        }
        
        public static string TopType_All {
            get {
                return ResourceManager.GetString("TopType_All", resourceCulture);
            }
        }
        
        public static string TopType_Top10 {
            get {
                return ResourceManager.GetString("TopType_Top10", resourceCulture);
            }
        }
        
        public static string TopType_Top100 {
            get {
                return ResourceManager.GetString("TopType_Top100", resourceCulture);
            }
        }
        
        public static string TopType_Top5 {
            get {
                return ResourceManager.GetString("TopType_Top5", resourceCulture);
            }
        }
        
        public static string TopType_Top50 {
            get {
                return ResourceManager.GetString("TopType_Top50", resourceCulture);
            }
        }
        
        public static string TopType_Top500 {
            get {
                return ResourceManager.GetString("TopType_Top500", resourceCulture);
            }
        }
        
        public static string Units_Kb {
            get {
                return ResourceManager.GetString("Units_Kb", resourceCulture);
            }
        }
        
        public static string Units_Mb {
            get {
                return ResourceManager.GetString("Units_Mb", resourceCulture);
            }
        }
        
        public static string Update_CancelDownloadUpdate {
            get {
                return ResourceManager.GetString("Update_CancelDownloadUpdate", resourceCulture);
            }
        }
        
        public static string Update_ChangeChannel {
            get {
                return ResourceManager.GetString("Update_ChangeChannel", resourceCulture);
            }
        }
        
        public static string Update_Changelog {
            get {
                return ResourceManager.GetString("Update_Changelog", resourceCulture);
            }
        }
        
        public static string Update_Channel_Beta {
            get {
                return ResourceManager.GetString("Update_Channel_Beta", resourceCulture);
            }
        }
        
        public static string Update_Channel_Beta_Desc {
            get {
                return ResourceManager.GetString("Update_Channel_Beta_Desc", resourceCulture);
            }
        }
        
        public static string Update_Channel_Dev {
            get {
                return ResourceManager.GetString("Update_Channel_Dev", resourceCulture);
            }
        }
        
        public static string Update_Channel_Dev_Desc {
            get {
                return ResourceManager.GetString("Update_Channel_Dev_Desc", resourceCulture);
            }
        }
        
        public static string Update_Channel_Stable {
            get {
                return ResourceManager.GetString("Update_Channel_Stable", resourceCulture);
            }
        }
        
        public static string Update_Channel_Stable_Desc {
            get {
                return ResourceManager.GetString("Update_Channel_Stable_Desc", resourceCulture);
            }
        }
        
        public static string Update_CheckForUpdates {
            get {
                return ResourceManager.GetString("Update_CheckForUpdates", resourceCulture);
            }
        }
        
        public static string Update_CurrentVersion {
            get {
                return ResourceManager.GetString("Update_CurrentVersion", resourceCulture);
            }
        }
        
        public static string Update_DownloadUpdate {
            get {
                return ResourceManager.GetString("Update_DownloadUpdate", resourceCulture);
            }
        }
        
        public static string Update_LastChecked {
            get {
                return ResourceManager.GetString("Update_LastChecked", resourceCulture);
            }
        }
        
        public static string Update_NeverChecked {
            get {
                return ResourceManager.GetString("Update_NeverChecked", resourceCulture);
            }
        }
        
        public static string Update_ReleaseNotes {
            get {
                return ResourceManager.GetString("Update_ReleaseNotes", resourceCulture);
            }
        }
        
        public static string Update_RestartToInstallUpdate {
            get {
                return ResourceManager.GetString("Update_RestartToInstallUpdate", resourceCulture);
            }
        }
        
        public static string Update_Status_CheckingForUpdates {
            get {
                return ResourceManager.GetString("Update_Status_CheckingForUpdates", resourceCulture);
            }
        }
        
        public static string Update_Status_DownloadingUpdate {
            get {
                return ResourceManager.GetString("Update_Status_DownloadingUpdate", resourceCulture);
            }
        }
        
        public static string Update_Status_DownloadPending {
            get {
                return ResourceManager.GetString("Update_Status_DownloadPending", resourceCulture);
            }
        }
        
        public static string Update_Status_FailedToCheck {
            get {
                return ResourceManager.GetString("Update_Status_FailedToCheck", resourceCulture);
            }
        }
        
        public static string Update_Status_FailedToDownload {
            get {
                return ResourceManager.GetString("Update_Status_FailedToDownload", resourceCulture);
            }
        }
        
        public static string Update_Status_FailedToInstall {
            get {
                return ResourceManager.GetString("Update_Status_FailedToInstall", resourceCulture);
            }
        }
        
        public static string Update_Status_NotChecked {
            get {
                return ResourceManager.GetString("Update_Status_NotChecked", resourceCulture);
            }
        }
        
        public static string Update_Status_ReadyToInstall {
            get {
                return ResourceManager.GetString("Update_Status_ReadyToInstall", resourceCulture);
            }
        }
        
        public static string Update_Status_UpdateAvailable {
            get {
                return ResourceManager.GetString("Update_Status_UpdateAvailable", resourceCulture);
            }
        }
        
        public static string Update_Status_UpToDate {
            get {
                return ResourceManager.GetString("Update_Status_UpToDate", resourceCulture);
            }
        }
        
        public static string Update_String_Desc {
            get {
                return ResourceManager.GetString("Update_String_Desc", resourceCulture);
            }
        }
        
        public static string Update_String_p1_See {
            get {
                return ResourceManager.GetString("Update_String_p1_See", resourceCulture);
            }
        }
        
        public static string Update_String_p2_WhatsNew {
            get {
                return ResourceManager.GetString("Update_String_p2_WhatsNew", resourceCulture);
            }
        }
        
        public static string Update_String_p3_Or {
            get {
                return ResourceManager.GetString("Update_String_p3_Or", resourceCulture);
            }
        }
        
        public static string Update_String_p4_RestartNow {
            get {
                return ResourceManager.GetString("Update_String_p4_RestartNow", resourceCulture);
            }
        }
        
        public static string Update_SwitchToUnstableChannel_Desc {
            get {
                return ResourceManager.GetString("Update_SwitchToUnstableChannel_Desc", resourceCulture);
            }
        }
        
        public static string Update_SwitchToUnstableChannel_Title {
            get {
                return ResourceManager.GetString("Update_SwitchToUnstableChannel_Title", resourceCulture);
            }
        }
        
        public static string Update_Title {
            get {
                return ResourceManager.GetString("Update_Title", resourceCulture);
            }
        }
        
        public static string Update_UpdateManually {
            get {
                return ResourceManager.GetString("Update_UpdateManually", resourceCulture);
            }
        }
        
        public static string Upgrade_AlreadyHaveProductKey {
            get {
                return ResourceManager.GetString("Upgrade_AlreadyHaveProductKey", resourceCulture);
            }
        }
        
        public static string Upgrade_Desc {
            get {
                return ResourceManager.GetString("Upgrade_Desc", resourceCulture);
            }
        }
        
        public static string Upgrade_DontAskAgainAndUseFreeVersion {
            get {
                return ResourceManager.GetString("Upgrade_DontAskAgainAndUseFreeVersion", resourceCulture);
            }
        }
        
        public static string Upgrade_Features_CrossDiskScan {
            get {
                return ResourceManager.GetString("Upgrade_Features_CrossDiskScan", resourceCulture);
            }
        }
        
        public static string Upgrade_Features_DeleteDuplicateFolders {
            get {
                return ResourceManager.GetString("Upgrade_Features_DeleteDuplicateFolders", resourceCulture);
            }
        }
        
        public static string Upgrade_Features_FastScan {
            get {
                return ResourceManager.GetString("Upgrade_Features_FastScan", resourceCulture);
            }
        }
        
        public static string Upgrade_Features_Filters {
            get {
                return ResourceManager.GetString("Upgrade_Features_Filters", resourceCulture);
            }
        }
        
        public static string Upgrade_Features_MultipleScanSourcesSelection {
            get {
                return ResourceManager.GetString("Upgrade_Features_MultipleScanSourcesSelection", resourceCulture);
            }
        }
        
        public static string Upgrade_InEditionOnly_p1_Feature {
            get {
                return ResourceManager.GetString("Upgrade_InEditionOnly_p1_Feature", resourceCulture);
            }
        }
        
        public static string Upgrade_InEditionOnly_p2_Edition {
            get {
                return ResourceManager.GetString("Upgrade_InEditionOnly_p2_Edition", resourceCulture);
            }
        }
        
        public static string Upgrade_StartTrial {
            get {
                return ResourceManager.GetString("Upgrade_StartTrial", resourceCulture);
            }
        }
        
        public static string Upgrade_UpgradeNow {
            get {
                return ResourceManager.GetString("Upgrade_UpgradeNow", resourceCulture);
            }
        }
        
        public static string Upgrade_UpgradeTo {
            get {
                return ResourceManager.GetString("Upgrade_UpgradeTo", resourceCulture);
            }
        }
        
        public static string Validation_DirectoryNotFound {
            get {
                return ResourceManager.GetString("Validation_DirectoryNotFound", resourceCulture);
            }
        }
        
        public static string Validation_FieldNotSet {
            get {
                return ResourceManager.GetString("Validation_FieldNotSet", resourceCulture);
            }
        }
        
        public static string Validation_FieldRequired {
            get {
                return ResourceManager.GetString("Validation_FieldRequired", resourceCulture);
            }
        }
        
        public static string Validation_FqPathRequired {
            get {
                return ResourceManager.GetString("Validation_FqPathRequired", resourceCulture);
            }
        }
        
        public static string Validation_IncorrectPort {
            get {
                return ResourceManager.GetString("Validation_IncorrectPort", resourceCulture);
            }
        }
        
        public static string Validation_NumberMustBePositive {
            get {
                return ResourceManager.GetString("Validation_NumberMustBePositive", resourceCulture);
            }
        }
        
        public static string Validation_PortHint {
            get {
                return ResourceManager.GetString("Validation_PortHint", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string ZipArchives {
            get {
                return ResourceManager.GetString("ZipArchives", resourceCulture);
            }
        }
    }
}
