/*
 * Gathers compile-time constants for the namespace: service locations, file and folder names, the
 * element and attribute names used in the settings XML, page source names, a log size cap and
 * report directory length bounds. The class is static and internal, so the values need no instance
 * and can be reached only inside this assembly.
 */
namespace Galmezo.Common
{
    /// <summary>
    /// This class is a placeholder for all the constants used in Galmezo
    /// </summary>
    internal static class GalmezoConstants
    {
        #region File and Folder names

        public const string ObrotroCopyrightUrl = "http://vendor.example/buy/licensing/open-source.html";

        public const string RDTKBArticleUrl = "https://support.example/article/KB141751";

        /// <summary>
        /// 5242880 is 5 × 1024 × 1024, so the cap is five mebibytes counted in bytes and held as a
        /// long.
        /// </summary>
        internal const long MaxLogFileSize = 5242880; // 5MB

        internal const string UploadServiceAddress = "https://upload-service.example/";

        /// <summary>
        /// Points at the same path as ReceiverDiagVersionUrl, and the two differ only in using
        /// HTTPS instead of HTTP.
        /// </summary>
        internal const string ReceiverDiagVersionSecureUrl = "https://updates.example/tmfs/receiverdiagversion.xml";

        internal const string ReceiverDiagVersionUrl = "http://updates.example/tmfs/receiverdiagversion.xml";

        internal const string CdfCollectorExe = "CdfCollector.exe";

        /// <summary>
        /// Formed by appending .config to the executable name, which is the .NET convention for an
        /// application's configuration file.
        /// </summary>
        internal const string CdfCollectorExeConfig = "CdfCollector.exe.config";

        internal const string SettingXmlFile = "GalmezoConfig.xml";

        internal const string SystemInfoXmlFile = "SystemInfo.xml";

        internal const string ManifestXmlFile = "Manifest.xml";

        internal const string PackingListFile = "PackingList.csv";

        /// <summary>
        /// The XmlNode and XmlAttribute names below must match the element and attribute names
        /// already written in GalmezoConfig.xml. Renaming one means saved settings are no longer read
        /// back.
        /// </summary>
        internal const string CheckForUpdateXmlNode = "CheckForUpdate";

        internal const string DoNotShowUploadWarningXmlNode = "DoNotShowUploadWarning";

        internal const string EventLogCaptureSettingsXmlNode = "EventLogCaptureSettings";

        internal const string ApplicationLogXmlAttribute = "Application";

        internal const string SystemLogXmlAttribute = "System";

        internal const string NumberOfDaysXmlAttribute = "Days";

        internal const string CdfTraceSettingsXmlNode = "CdfTraceSettings";

        internal const string MaxLogSizeXmlAttribute = "MaxLogSize";

        internal const string LogLevelXmlAttribute = "LogLevel";

        internal const string ModulesXmlAttribute = "Modules";

        internal const string GalmezoReportSavePathXmlNode = "GalmezoReportSavePath";

        internal const string GalmezoConfigVersionXmlAttribute = "Version";

        internal const string CdfDirName = "Cdf";

        internal const string ReceiverDirName = "Receiver";

        internal const string EventLogDirName = "EventLog";

        internal const string SystemDataDirName = "System";

        internal const string InstallLogsDirName = "InstallLogs";

        /// <summary>
        /// These two strings parallel the FeedbackPage and DiagPage members of UploadSource, though
        /// the diagnostics names are spelled differently.
        /// </summary>
        internal const string FeedbackPageSource = "FeedbackPage";

        internal const string DiagnosticsPageSource = "DiagnosticsPage";

        /// <summary>
        /// Both bounds are typed short, so comparing either one with an int such as string.Length
        /// widens it to int implicitly.
        /// </summary>
        internal const short ReportDirMinLength = 3;

        internal const short ReportDirMaxLength = 200;

        #endregion //File and Folder names
    }
}
