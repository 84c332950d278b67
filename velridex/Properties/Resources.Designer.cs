namespace velridex.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("velridex.Properties.Resources", typeof(Resources).Assembly);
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

        public static System.Drawing.Icon script32px {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("script32px", resourceCulture)));
            }
        }

        public static System.Drawing.Bitmap compareRegression32px {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("compareRegression32px", resourceCulture)));
            }
        }

        public static string _NET_version_4_or_above_needed_to_run_application__Please_upgrade_your__NET_framework__Your_version__ {
            get {
                return ResourceManager.GetString("_NET_version_4_or_above_needed_to_run_application__Please_upgrade_your__NET_framework__Your_version__", resourceCulture);
            }
        }

        public static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }

        public static string Aborted___ {
            get {
                return ResourceManager.GetString("Aborted___", resourceCulture);
            }
        }

        public static string ActionNotImplemented {
            get {
                return ResourceManager.GetString("ActionNotImplemented", resourceCulture);
            }
        }

        public static string An_error_occured_while_saving_the_file {
            get {
                return ResourceManager.GetString("An_error_occured_while_saving_the_file", resourceCulture);
            }
        }

        public static string Application_is_32_bit_and_heapsize_exceeds_1280_ContinueQ {
            get {
                return ResourceManager.GetString("Application_is_32_bit_and_heapsize_exceeds_1280_ContinueQ", resourceCulture);
            }
        }

        public static string Can_t_delete_last_item_in_scenario_or_testloop {
            get {
                return ResourceManager.GetString("Can_t_delete_last_item_in_scenario_or_testloop", resourceCulture);
            }
        }

        public static string ClearRunScenario_VerifyClear {
            get {
                return ResourceManager.GetString("ClearRunScenario_VerifyClear", resourceCulture);
            }
        }

        public static string Click_Confirm {
            get {
                return ResourceManager.GetString("Click_Confirm", resourceCulture);
            }
        }

        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string confirm_action_delete {
            get {
                return ResourceManager.GetString("confirm_action_delete", resourceCulture);
            }
        }

        public static string Could_not_find_file_ {
            get {
                return ResourceManager.GetString("Could_not_find_file_", resourceCulture);
            }
        }

        public static string Could_not_save_error {
            get {
                return ResourceManager.GetString("Could_not_save_error", resourceCulture);
            }
        }

        public static string DocPageAnonymous {
            get {
                return ResourceManager.GetString("DocPageAnonymous", resourceCulture);
            }
        }

        public static string DocPageHeader {
            get {
                return ResourceManager.GetString("DocPageHeader", resourceCulture);
            }
        }

        public static string DocPageWebticket {
            get {
                return ResourceManager.GetString("DocPageWebticket", resourceCulture);
            }
        }

        public static string Document_not_saved__any_changes_will_be_lost__continue_ {
            get {
                return ResourceManager.GetString("Document_not_saved__any_changes_will_be_lost__continue_", resourceCulture);
            }
        }

        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        public static string Error_adding_file__ {
            get {
                return ResourceManager.GetString("Error_adding_file__", resourceCulture);
            }
        }

        public static string Error_executing_Pre_execution_actions {
            get {
                return ResourceManager.GetString("Error_executing_Pre_execution_actions", resourceCulture);
            }
        }

        public static string Error_executing_script {
            get {
                return ResourceManager.GetString("Error_executing_script", resourceCulture);
            }
        }

        public static string Error_finding_Jmeter__please_check_path {
            get {
                return ResourceManager.GetString("Error_finding_Jmeter__please_check_path", resourceCulture);
            }
        }

        public static string Error_generating_Jmeter_script_ {
            get {
                return ResourceManager.GetString("Error_generating_Jmeter_script_", resourceCulture);
            }
        }

        public static string Error_gettings_file_extension_of_file__ {
            get {
                return ResourceManager.GetString("Error_gettings_file_extension_of_file__", resourceCulture);
            }
        }

        public static string Error_opening_script_file_ {
            get {
                return ResourceManager.GetString("Error_opening_script_file_", resourceCulture);
            }
        }

        public static string error_problem_reading_file {
            get {
                return ResourceManager.GetString("error_problem_reading_file", resourceCulture);
            }
        }

        public static string Error_reading_settings_file__file_corrupt_ {
            get {
                return ResourceManager.GetString("Error_reading_settings_file__file_corrupt_", resourceCulture);
            }
        }

        public static string error_saving_script {
            get {
                return ResourceManager.GetString("error_saving_script", resourceCulture);
            }
        }

        public static string Error_updating_execution_item__Original_errormessage__ {
            get {
                return ResourceManager.GetString("Error_updating_execution_item__Original_errormessage__", resourceCulture);
            }
        }

        public static string Executing___ {
            get {
                return ResourceManager.GetString("Executing___", resourceCulture);
            }
        }

        public static string Execution_Failed___ {
            get {
                return ResourceManager.GetString("Execution_Failed___", resourceCulture);
            }
        }

        public static string Execution_failed__aborted_ {
            get {
                return ResourceManager.GetString("Execution_failed__aborted_", resourceCulture);
            }
        }

        public static string Execution_failed__Error_ {
            get {
                return ResourceManager.GetString("Execution_failed__Error_", resourceCulture);
            }
        }

        public static string Failed_to_get_JMeter_Log_folder__Jmeter_logs_will_not_be_added_ {
            get {
                return ResourceManager.GetString("Failed_to_get_JMeter_Log_folder__Jmeter_logs_will_not_be_added_", resourceCulture);
            }
        }

        public static string File__is_not_valid {
            get {
                return ResourceManager.GetString("File__is_not_valid", resourceCulture);
            }
        }

        public static string Files_must_be_located_in_ {
            get {
                return ResourceManager.GetString("Files_must_be_located_in_", resourceCulture);
            }
        }

        public static string Finished_ {
            get {
                return ResourceManager.GetString("Finished_", resourceCulture);
            }
        }

        public static string Heapsize32BitWarning_ContinueQ {
            get {
                return ResourceManager.GetString("Heapsize32BitWarning_ContinueQ", resourceCulture);
            }
        }

        public static string help_no_file {
            get {
                return ResourceManager.GetString("help_no_file", resourceCulture);
            }
        }

        public static string help_no_file_title {
            get {
                return ResourceManager.GetString("help_no_file_title", resourceCulture);
            }
        }

        public static string HelpFunctions_Error_opening_helpfile {
            get {
                return ResourceManager.GetString("HelpFunctions_Error_opening_helpfile", resourceCulture);
            }
        }

        public static string Illegal_directory__ {
            get {
                return ResourceManager.GetString("Illegal_directory__", resourceCulture);
            }
        }

        public static string Illegal_value_of_heap_size__Value_not_used_ {
            get {
                return ResourceManager.GetString("Illegal_value_of_heap_size__Value_not_used_", resourceCulture);
            }
        }

        public static string Init___ {
            get {
                return ResourceManager.GetString("Init___", resourceCulture);
            }
        }

        public static string Initiating_script___ {
            get {
                return ResourceManager.GetString("Initiating_script___", resourceCulture);
            }
        }

        public static string Invalid_heapsize_ContinueQ {
            get {
                return ResourceManager.GetString("Invalid_heapsize_ContinueQ", resourceCulture);
            }
        }

        public static string Invalid_settings {
            get {
                return ResourceManager.GetString("Invalid_settings", resourceCulture);
            }
        }

        public static string java_not_found_error {
            get {
                return ResourceManager.GetString("java_not_found_error", resourceCulture);
            }
        }

        public static string JMX_files____jmx____jmx {
            get {
                return ResourceManager.GetString("JMX_files____jmx____jmx", resourceCulture);
            }
        }

        public static string jmxscript {
            get {
                return ResourceManager.GetString("jmxscript", resourceCulture);
            }
        }

        public static string MainForm_MenuCollectLogs {
            get {
                return ResourceManager.GetString("MainForm_MenuCollectLogs", resourceCulture);
            }
        }

        public static string MainForm_MenuCompareRegression {
            get {
                return ResourceManager.GetString("MainForm_MenuCompareRegression", resourceCulture);
            }
        }

        public static string MainForm_MenuExit {
            get {
                return ResourceManager.GetString("MainForm_MenuExit", resourceCulture);
            }
        }

        public static string MainForm_MenuFile {
            get {
                return ResourceManager.GetString("MainForm_MenuFile", resourceCulture);
            }
        }

        public static string MainForm_MenuGenerate {
            get {
                return ResourceManager.GetString("MainForm_MenuGenerate", resourceCulture);
            }
        }

        public static string MainForm_MenuHelp {
            get {
                return ResourceManager.GetString("MainForm_MenuHelp", resourceCulture);
            }
        }

        public static string MainForm_MenuNew {
            get {
                return ResourceManager.GetString("MainForm_MenuNew", resourceCulture);
            }
        }

        public static string MainForm_MenuOpen {
            get {
                return ResourceManager.GetString("MainForm_MenuOpen", resourceCulture);
            }
        }

        public static string MainForm_MenuRun {
            get {
                return ResourceManager.GetString("MainForm_MenuRun", resourceCulture);
            }
        }

        public static string MainForm_MenuSave {
            get {
                return ResourceManager.GetString("MainForm_MenuSave", resourceCulture);
            }
        }

        public static string MainForm_MenuSaveAs {
            get {
                return ResourceManager.GetString("MainForm_MenuSaveAs", resourceCulture);
            }
        }

        public static string MainForm_MenuScript {
            get {
                return ResourceManager.GetString("MainForm_MenuScript", resourceCulture);
            }
        }

        public static string MainForm_MenuServerInfo {
            get {
                return ResourceManager.GetString("MainForm_MenuServerInfo", resourceCulture);
            }
        }

        public static string MainForm_MenuSettings {
            get {
                return ResourceManager.GetString("MainForm_MenuSettings", resourceCulture);
            }
        }

        public static string MainForm_MenuTools {
            get {
                return ResourceManager.GetString("MainForm_MenuTools", resourceCulture);
            }
        }

        public static string MainForm_TabActions {
            get {
                return ResourceManager.GetString("MainForm_TabActions", resourceCulture);
            }
        }

        public static string MainForm_TabProperties {
            get {
                return ResourceManager.GetString("MainForm_TabProperties", resourceCulture);
            }
        }

        public static string MainForm_TabRun {
            get {
                return ResourceManager.GetString("MainForm_TabRun", resourceCulture);
            }
        }

        public static string MainForm_Title {
            get {
                return ResourceManager.GetString("MainForm_Title", resourceCulture);
            }
        }

        public static string MainForm_Untitled {
            get {
                return ResourceManager.GetString("MainForm_Untitled", resourceCulture);
            }
        }

        public static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }

        public static string PreExeActions {
            get {
                return ResourceManager.GetString("PreExeActions", resourceCulture);
            }
        }

        public static string Process_still_running_ {
            get {
                return ResourceManager.GetString("Process_still_running_", resourceCulture);
            }
        }

        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }

        public static string Regression_Script {
            get {
                return ResourceManager.GetString("Regression_Script", resourceCulture);
            }
        }

        public static string RegressionScriptCompare_failed_or_cancelled {
            get {
                return ResourceManager.GetString("RegressionScriptCompare_failed_or_cancelled", resourceCulture);
            }
        }

        public static string SaveBeforeGenerateMessage {
            get {
                return ResourceManager.GetString("SaveBeforeGenerateMessage", resourceCulture);
            }
        }

        public static string savefile_mandatory_question {
            get {
                return ResourceManager.GetString("savefile_mandatory_question", resourceCulture);
            }
        }

        public static string Scenario_Already_running__Unable_to_clear_run_scenario {
            get {
                return ResourceManager.GetString("Scenario_Already_running__Unable_to_clear_run_scenario", resourceCulture);
            }
        }

        public static string Scenario_running__Abort_scenario_before_performing_action {
            get {
                return ResourceManager.GetString("Scenario_running__Abort_scenario_before_performing_action", resourceCulture);
            }
        }

        public static string ScriptPropertiesUserControl_BrowseForFile_Text____txt____txt {
            get {
                return ResourceManager.GetString("ScriptPropertiesUserControl_BrowseForFile_Text____txt____txt", resourceCulture);
            }
        }

        public static string SelectActionsWPFUserControl_LoadDocument_Could_not_load_the_document_due_to__ {
            get {
                return ResourceManager.GetString("SelectActionsWPFUserControl_LoadDocument_Could_not_load_the_document_due_to__", resourceCulture);
            }
        }

        public static string Tooltip_Anonymous {
            get {
                return ResourceManager.GetString("Tooltip_Anonymous", resourceCulture);
            }
        }

        public static string Tooltip_cbSaveBinaries {
            get {
                return ResourceManager.GetString("Tooltip_cbSaveBinaries", resourceCulture);
            }
        }

        public static string Tooltip_ConcurrentUsersLabel {
            get {
                return ResourceManager.GetString("Tooltip_ConcurrentUsersLabel", resourceCulture);
            }
        }

        public static string Tooltip_DocumentURLLabel {
            get {
                return ResourceManager.GetString("Tooltip_DocumentURLLabel", resourceCulture);
            }
        }

        public static string Tooltip_DurationLabel {
            get {
                return ResourceManager.GetString("Tooltip_DurationLabel", resourceCulture);
            }
        }

        public static string Tooltip_FileLabel {
            get {
                return ResourceManager.GetString("Tooltip_FileLabel", resourceCulture);
            }
        }

        public static string Tooltip_GarvovexViewVersionLabel {
            get {
                return ResourceManager.GetString("Tooltip_GarvovexViewVersionLabel", resourceCulture);
            }
        }

        public static string Tooltip_Header {
            get {
                return ResourceManager.GetString("Tooltip_Header", resourceCulture);
            }
        }

        public static string Tooltip_HeaderLabel {
            get {
                return ResourceManager.GetString("Tooltip_HeaderLabel", resourceCulture);
            }
        }

        public static string Tooltip_IllegalAction {
            get {
                return ResourceManager.GetString("Tooltip_IllegalAction", resourceCulture);
            }
        }

        public static string Tooltip_IterationsLabel {
            get {
                return ResourceManager.GetString("Tooltip_IterationsLabel", resourceCulture);
            }
        }

        public static string Tooltip_LogFileLabel {
            get {
                return ResourceManager.GetString("Tooltip_LogFileLabel", resourceCulture);
            }
        }

        public static string Tooltip_MethodLabel {
            get {
                return ResourceManager.GetString("Tooltip_MethodLabel", resourceCulture);
            }
        }

        public static string Tooltip_RampUpLabel {
            get {
                return ResourceManager.GetString("Tooltip_RampUpLabel", resourceCulture);
            }
        }

        public static string Tooltip_randomFile1Label {
            get {
                return ResourceManager.GetString("Tooltip_randomFile1Label", resourceCulture);
            }
        }

        public static string Tooltip_randomFile2Label {
            get {
                return ResourceManager.GetString("Tooltip_randomFile2Label", resourceCulture);
            }
        }

        public static string Tooltip_ScriptTypeLabel {
            get {
                return ResourceManager.GetString("Tooltip_ScriptTypeLabel", resourceCulture);
            }
        }

        public static string Tooltip_SectionAccess {
            get {
                return ResourceManager.GetString("Tooltip_SectionAccess", resourceCulture);
            }
        }

        public static string Tooltip_UseReducedDocument {
            get {
                return ResourceManager.GetString("Tooltip_UseReducedDocument", resourceCulture);
            }
        }

        public static string Tooltip_Webticket {
            get {
                return ResourceManager.GetString("Tooltip_Webticket", resourceCulture);
            }
        }

        public static string Unknown_Exception_ {
            get {
                return ResourceManager.GetString("Unknown_Exception_", resourceCulture);
            }
        }

        public static string UnSupported {
            get {
                return ResourceManager.GetString("UnSupported", resourceCulture);
            }
        }

        public static string Update_item_in_execution_to_new_script_ {
            get {
                return ResourceManager.GetString("Update_item_in_execution_to_new_script_", resourceCulture);
            }
        }

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        public static string Warning__Filename_contains_underscore {
            get {
                return ResourceManager.GetString("Warning__Filename_contains_underscore", resourceCulture);
            }
        }

        public static string Warning_NoOpenDocumentAction {
            get {
                return ResourceManager.GetString("Warning_NoOpenDocumentAction", resourceCulture);
            }
        }

        public static string Xml_file_must_be_in_ {
            get {
                return ResourceManager.GetString("Xml_file_must_be_in_", resourceCulture);
            }
        }

        public static string XML_files____xml____xml {
            get {
                return ResourceManager.GetString("XML_files____xml____xml", resourceCulture);
            }
        }

        public static string XML_oldscript_pleasesave {
            get {
                return ResourceManager.GetString("XML_oldscript_pleasesave", resourceCulture);
            }
        }

        public static string xmlscript {
            get {
                return ResourceManager.GetString("xmlscript", resourceCulture);
            }
        }
    }
}
