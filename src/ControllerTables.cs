/*
 * Defines the string names used to address stored settings: table names, the row keys kept in
 * those tables, and plain classes whose properties mirror those tables and rows. Code elsewhere
 * passes a table string from ControllerTables together with a key from UserDataTableColumns or
 * ControllerConstants to UserDBController.Instance.InsertValue or SelectValue, and each stored
 * value is text. HistoryColumns adds a computed DateTime on top of its stored strings, and
 * WebRequestParam groups the URL, body and content type that a post needs.
 */
using System;

namespace talnenia.Controller
{
    /// <summary>
    /// Holds table names only; the row keys written into these tables live in UserDataTableColumns
    /// and ControllerConstants.
    /// </summary>
    public static class ControllerTables
    {
        public static string TableId = "TableId";

        /// <summary>
        /// Table of single-setting rows; the expiry switch and the bug report both read and write
        /// their settings here by key.
        /// </summary>
        public static string UserSettingsTable = "UserSettingsTable";
        /// <summary>
        /// The stored text is "EntitlementTable", not the member name, so code must go through this
        /// member rather than retype its name.
        /// </summary>
        public static string TempEntitlementTable = "EntitlementTable";

        public static string HomePageTable = "HomePageTable";
        public static string UserDataTable = "UserDataTable";

        /// <summary>
        /// The text matches the HistoryTable class below, whose rows are HistoryColumns.
        /// </summary>
        public static string HistoryTable = "HistoryTable";
        public static string ExclusionTable = "ExclusionTable";
        public static string InternetExclusionTable = "InternetExclusionTable";
        public static string JunkFilePatternsTable = "JunkFilePatternsTable";

        public static string WizardToolSelection = "WizardToolSelection";

        public static string ActiveCareInternetTools = "ActiveCareInternetTools";
        public static string ActiveCareWindowsTools = "ActiveCareWindowsTools";
        public static string RegistrySafetyNet = "RegistrySafetyNet";

        /// <summary>
        /// Of these three, the two path tables map to plain string arrays in UserData, while the
        /// extension table maps to name/value rows like the other tables.
        /// </summary>
        public static string SSExclusionFolderPath = "SSExclusionFolderPath";
        public static string SSExclusionFilePath = "SSExclusionFilePath";
        public static string SSExclusionExtensionTable = "SSExclusionExtensionTable";

        public static string StartupOptimizerKeepOnTable = "StartupOptimizerKeepOnTable";

    }

    /// <summary>
    /// Each value is passed as the key argument next to a table from ControllerTables, as
    /// ProductExpiredBehavior does with UserSettingsTable. Values are stored as text, so flags go
    /// in as bool.TrueString or bool.FalseString.
    /// </summary>
    public static class UserDataTableColumns
    {

        public static string HideToolExpiryDate = "HideToolExpiryDate";
        public static string CreditHideToolExpiryDate = "CreditHideToolExpiryDate";
        public static string ToolID = "ToolID";
        public static string ToolName = "ToolName";
        public static string ItemsCount = "ItemsCount";
        public static string Type = "Type";
        public static string TimeStamp = "TimeStamp";
        public static string ActionDescr = "ActionDescr";
        public static string LastAnalyzeRunTime = "LastAnalyzeRunTime";

        //SMAV monitoring
        public static string SMAVMonitor = "SMAVMonitor";
        public static string SMFirewallMonitor = "SMFirewallMonitor";

        //options
        public static string ProxyPassword = "ProxyPassword";
        public static string AutoDetectProxyIsChecked = "AutoDetectProxyIsChecked";
        public static string DontUseProxyIsChecked = "DontUseProxyIsChecked";
        public static string UseSpecificProxyIsChecked = "UseSpecificProxyIsChecked";
        public static string ProxyRequiresAuthenticationChecked = "ProxyRequiresAuthenticationChecked";
        public static string ProxyServerTxt = "ProxyServerTxt";
        public static string ProxyPortTxt = "ProxyPortTxt";
        public static string ProxyUserNameTxt = "ProxyUserNameTxt";
        public static string ProxyPasswordTxt = "ProxyPasswordTxt";

        public static string IsPCCleanupRegistry = "IsPCCleanupRegistry";
        public static string IsPCCleanupInternet = "IsPCCleanupInternet";
        public static string IsPCCleanupWindows = "IsPCCleanupWindows";

        public static string IsOptimizeStartup = "IsOptimizeStartup";
        public static string IsOptimizeSystemDrive = "IsOptimizeSystemDrive";

        public static string ShowProgressACRepairs = "ShowProgressACRepairs";
        public static string ShowProgressACAnalysis = "ShowProgressACAnalysis";

        public static string DontRunBetweenCheckbox = "DontRunBetweenCheckbox";
        public static string DontRunEndIdx = "DontRunEndIdx";
        public static string DontRunStartIdx = "DontRunStartIdx";
        public static string TimeFrameFrequencyIndex = "TimeFrameFrequencyIndex";
        public static string ACLastTimeRunTicks = "ACLastTimeRunTicks";

        public static string PromptBeforeRepair = "PromptBeforeRepair";
        public static string DisplaySummaryAfterRepair = "DisplaySummaryAfterRepair";

        /// <summary>
        /// The key text ends in an underscore, so it is "SaveUndo_" rather than the member name.
        /// </summary>
        public static string SaveUndo = "SaveUndo_";

        public static string ShowHintsAndTips = "ShowHintsAndTips";
        public static string DisplayDesktopMessages = "DisplayDesktopMessages";

        public static string InternetFilesDelete = "InternetFilesDelete";
        public static string InternetFilesIncinerate = "InternetFilesIncinerate";

        public static string AutoExcludeRegistry = "AutoExcludeRegistry";

        public static string JunkFilePatternsPattern = "JunkFilePatternsPattern";
        public static string JunkFilePatternsDescription = "JunkFilePatternsDescription";

        public static string InternetJunkCannotCleanOverlayDontPromptAgain = "InternetJunkCannotCleanOverlayDontPromptAgain";
        public static string RestoreDontPromptAgainChecked = "RestoreDontPromptAgainChecked";
        public static string DeleteDontPromptAgainChecked = "DeleteDontPromptAgainChecked";

        public static string ShowInstallSystemShieldDialog = "ShowInstallSystemShieldDialog";
        public static string SSEnableRealTimeProtectionIsChecked = "SSEnableRealTimeProtectionIsChecked";
        public static string SSScanOnlyDangerousFilesIsChecked = "SSScanOnlyDangerousFilesIsChecked";
        public static string SSScanAllFilesIsChecked = "SSScanAllFilesIsChecked";
        public static string SSUseArtificialIntelligenceIsChecked = "SSUseArtificialIntelligenceIsChecked";
        public static string SSDetectMacroVariantsIsChecked = "SSDetectMacroVariantsIsChecked";
        public static string SSIgnoreRemoteTemplatesIsChecked = "SSIgnoreRemoteTemplatesIsChecked";
        public static string SSScanPackedExecutablesIsChecked = "SSScanPackedExecutablesIsChecked";
        public static string SSDisplayMessageInfectionFoundIsChecked = "SSDisplayMessageInfectionFoundIsChecked";
        public static string SSStartSSAtStartupIsChecked = "SSStartSSAtStartupIsChecked";
        public static string SSShowStatusIconInTrayIsChecked = "SSShowStatusIconInTrayIsChecked";
        /// <summary>
        /// The key text is spelled "Progrsss" and has to stay exactly as it is, because a changed
        /// string would no longer match rows stored under this one.
        /// </summary>
        public static string SSShowProgrsssDuringAVUpdatesIsChecked = "SSShowProgrsssDuringAVUpdatesIsChecked";
        public static string SSAutoDownloadDefs = "SSAutoDownloadDefs";
        public static string SSFirstActionComboBoxIdx = "SSFirstActionComboBoxIdx";
        public static string SSSecondActionComboBoxIdx = "SSSecondActionComboBoxIdx";
        public static string SSThirdActionComboBoxIdx = "SSThirdActionComboBoxIdx";
        public static string SSFourthActionComboBoxIdx = "SSFourthActionComboBoxIdx";
        public static string SSCheckForUpdatesIdx = "SSCheckForUpdatesIdx";
        public static string SSSelectedDrivesList = "SSSelectedDrivesList";

        public static string SSFullScanDateTime = "SSFullScanDateTime";

        public static string DSFinalConfirmationOverlayDontPromptAgainChecked = "DSFinalConfirmationOverlayDontPromptAgainChecked";

        public static string SOSnapshot = "SOSnapshot";
        public static string PostUrlRequest = "PostUrlRequest";
        public static string PostUrlResponse = "PostUrlResponse";

        public static string TUDsDownloadDate = "TUDsDownloadDate";

        public static string ToasterDisplayDate = "ToasterDisplayDate";

    }

    /// <summary>
    /// Groups the same three inputs that the bug report passes to Utils.PostToURL: target URL,
    /// request body and content type, such as application/json.
    /// </summary>
    public class WebRequestParam
    {
        public string Url { get; set; }
        public string Data { get; set; }
        public string ContentType { get; set; }
    }

    public class EntitlementData
    {
        public talnenia.EntitlementDefinitions.Entitlements.EntitlementResponseMessage EntitlementResponse { get; set; }
        public string ProductUpdateDate { get; set; }
        public Byte[] SDKProfile { get; set; }
        public string HostUrl { get; set; }
    }

    /// <summary>
    /// One row of a two-column table. Name is a key such as a UserDataTableColumns value and Value
    /// is its text, so numbers, flags and dates all travel as strings.
    /// </summary>
    public class NameValueColumns
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Every field is a string, ItemsCount and TimeStamp included, so counts and times keep
    /// whatever text was stored and are not checked here.
    /// </summary>
    public class HistoryColumns
    {
        public string ToolID { get; set; }
        public string ToolName { get; set; }
        public string ItemsCount { get; set; }
        public string Type { get; set; }
        public string TimeStamp { get; set; }
        public string ActionDescr { get; set; }

        /// <summary>
        /// Computed on each read from TimeStamp through Utils.GetDateAndTimeString and never
        /// stored, so a changed TimeStamp shows up on the next read.
        /// </summary>
        public string DateTime
        {
            get
            {
                return Utils.GetDateAndTimeString(TimeStamp);
            }
        }
    }

    public class HistoryTable
    {
        public HistoryColumns[] Data { get; set; }
    }

    /// <summary>
    /// Each of the twelve properties carries the name of a ControllerTables value, so the rows of
    /// twelve tables travel as one object. The two SS path properties are plain string arrays
    /// rather than name/value rows.
    /// </summary>
    public class UserData
    {
        public NameValueColumns[] ExclusionTable { get; set; }
        public NameValueColumns[] InternetExclusionTable { get; set; }
        public NameValueColumns[] StartupOptimizerKeepOnTable { get; set; }
        public NameValueColumns[] JunkFilePatternsTable { get; set; }
        public NameValueColumns[] UserSettingsTable { get; set; }
        public NameValueColumns[] WizardToolSelection { get; set; }

        public NameValueColumns[] ActiveCareInternetTools { get; set; }
        public NameValueColumns[] ActiveCareWindowsTools { get; set; }
        public NameValueColumns[] RegistrySafetyNet { get; set; }

        public string[] SSExclusionFolderPath { get; set; }
        public string[] SSExclusionFilePath { get; set; }
        public NameValueColumns[] SSExclusionExtensionTable { get; set; }
    }

    public class HomePageTable
    {
        public NameValueColumns[] Data { get; set; }
    }
}
