/*
 * Static helpers for a diagnostic tool. They find and create working folders on demand, unpack
 * embedded resources into the app temp directory, gather environment details into cached text, XML
 * and CSV strings, and map trace levels to labels. Init must run first: it unpacks the settings
 * XML, builds GalmezoConfig and upgrades an old config, and most other members read GalmezoConfig.
 * Folder paths form a chain: the temp directory holds the config, log and collector files, the
 * per-session report folder sits under GalmezoReportRoot, and the timestamped data collection
 * folder and its subfolders sit inside the report folder. Report folders are recorded in a shared
 * set that Stop walks to delete them, and the cached path fields are cleared by ResetSettings or
 * by assigning GalmezoReportDirectory.
 */
using CtxUtility;
using Logging;
using Galmezo.BusinessLogic;
using Galmezo.InsightService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Windows;
using System.Xml;

namespace Galmezo.Common
{
    /// <summary>
    /// All state is held in static fields, so every caller in the process shares the same cached
    /// paths, settings and environment snapshot.
    /// </summary>
    internal class StaticMethods
    {
        #region Public Static Property

        /// <summary>
        /// The entry assembly's name is reused as the temp folder name, the log file's base name,
        /// the executable name in AssemblyFileVersion and the prefix of the data collection folder.
        /// </summary>
        internal static string AssemblyName
        {
            get { return Assembly.GetEntryAssembly().GetName().Name; }
        }

        internal static string AssemblyFileVersion
        {
            get 
            {
                // The executable is looked up as ExePath plus AssemblyName plus ".exe", so this
                // only finds the file when the executable's file name matches the assembly name.
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Path.Combine(ExePath, AssemblyName + ".exe"));
                return info != null ? info.FileVersion : "0.0";
            }           
        }

        internal static string ExePath
        {
            get 
            {
                // This is the folder that holds the entry assembly.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            } 
        }

        internal static string AppTempDirectory
        {
            get
            {
                // The temp path is worked out and created on first access only. After that the
                // cached string is returned without checking that the folder still exists.
                if (string.IsNullOrEmpty(mAppTempDirectory))
                {
                    mAppTempDirectory = Path.Combine(Path.GetTempPath(), AssemblyName);
                    // The result of CreateDirectory is not checked here, so the path is cached and
                    // returned even if the folder could not be made.
                    GalmezoUtility.CreateDirectory(mAppTempDirectory);
                }

                return mAppTempDirectory;
            }
        }

        internal static string GalmezoReportDirectory
        {
            get
            {
                // A null field means the folder has not been made yet or was cleared by the
                // setter. A failed attempt also leaves it null, so the next get tries again with
                // new random names.
                if (mGalmezoReportDirectory == null)
                {
                    // A random folder name keeps each session's report apart. If it can't be
                    // created under GalmezoReportRoot, a folder under the app temp directory is tried
                    // next.
                    string reportDirectory = Path.Combine(GalmezoConfig.GalmezoReportRoot, Path.GetRandomFileName());

                    IncidentLog.AddInfo(MethodInfo.GetCurrentMethod().Name, "Creating report folder {0}", reportDirectory);

                    bool bRet = GalmezoUtility.CreateDirectory(reportDirectory);
                    if(!bRet)
                    {
                        reportDirectory = Path.Combine(AppTempDirectory, Path.GetRandomFileName());
                        IncidentLog.AddInfo(MethodInfo.GetCurrentMethod().Name, "Trying to Create report folder {0}", reportDirectory);
                        bRet = GalmezoUtility.CreateDirectory(reportDirectory);
                    }

                    if (bRet)
                    {
                        mGalmezoReportDirectory = reportDirectory;
                        // Only a folder that was actually created is added to the delete-on-exit
                        // set, and DeleteTempFiles removes it recursively at Stop.
                        mDeleteUponExitFolders.Add(mGalmezoReportDirectory);
                    }
                    else
                    {
                        // When both attempts fail, a modal error dialog owned by the main window
                        // is shown and the getter returns null. Callers such as the trace and data
                        // collection paths then pass null on to Path.Combine.
                        MessageDialogWindow w = new MessageDialogWindow(
                                        "Error",
                                        "There is some problem in creating report folder. Please check Settings page and verify that you have permission to create the report folder. More information can be found in the ReceiverDiag logs.",
                                        MessageDialogWindow.MessageTypeEnum.ERROR, "Ok")
                                        {
                                            Owner=Application.Current.MainWindow
                                        };
                        w.ShowDialog();
                    }
                }

                return mGalmezoReportDirectory;
            }
            // The assigned value is thrown away, and any assignment just clears the cache. The
            // previous folder stays in the delete-on-exit set, so it is still removed at Stop.
            set
            {
                mGalmezoReportDirectory = null; // this will make it so that the getter will recalculate the path.
            }
        }

        internal static string PersistentCDFTracePath
        {
            get
            {
                // Unlike the other trace paths, this folder is not created here. If
                // GalmezoReportDirectory is null, Path.Combine throws.
                return Path.Combine(GalmezoReportDirectory, GalmezoConstants.CdfDirName);
            }
        }

        /// <summary>
        /// This subfolder is created on every access, and a folder that already exists is not a
        /// problem for CreateDirectory. As with the CDF path, a null report directory makes
        /// Path.Combine throw.
        /// </summary>
        internal static string ReceiverComponentsTracePath
        {
            get
            {
                string path = Path.Combine(GalmezoReportDirectory, GalmezoConstants.ReceiverDirName);
                GalmezoUtility.CreateDirectory(path);
                return path;
            }
        }

        internal static string LogFilePath
        {
            get
            {
                // The path and the size check run only on the first access in a process, so the
                // log is rotated at most once per run, at startup.
                if(string.IsNullOrEmpty(mLogFilePath))
                {
                    mLogFilePath = Path.Combine(AppTempDirectory, AssemblyName + ".log");
                    if (File.Exists(mLogFilePath))
                    {

                        long logSize = new FileInfo(mLogFilePath).Length;
                        // Rotation happens only when the existing log is larger than
                        // MaxLogFileSize. A smaller log is kept and reused.
                        if (logSize > GalmezoConstants.MaxLogFileSize)
                        {
                            // The "*.old" pattern matches every .old file in the temp directory,
                            // not only the rotated log.
                            string[] oldLogFiles = Directory.GetFiles(AppTempDirectory, "*.old");
                            foreach (string oldLogFile in oldLogFiles)
                            {
                                File.Delete(oldLogFile);
                            }
                            // Old copies are deleted first so this rename does not fail on an
                            // existing "<name>.log.old". Only one rotated copy is ever kept.
                            File.Move(mLogFilePath, mLogFilePath + ".old");
                        }
                    }
                }

                return mLogFilePath;
            }
        }

        internal static string ConfigXmlFilePath
        {
            get
            {
                // ExtractConfigFile unpacks the embedded settings XML to this path.
                return Path.Combine(AppTempDirectory, GalmezoConstants.SettingXmlFile);
            }
        }

        internal static string CdfCollectorExePath
        {
            get
            {
                // ExtractCdfCollector writes the embedded collector executable here, and
                // DeleteTempFiles removes it.
                return Path.Combine(AppTempDirectory, GalmezoConstants.CdfCollectorExe);
            }
        }

        internal static string CdfCollectorExeConfigPath
        {
            get
            {
                // The collector's config file sits beside the executable and is written and
                // deleted together with it.
                return Path.Combine(AppTempDirectory, GalmezoConstants.CdfCollectorExeConfig);
            }
        }

        internal static string CTXReceiverInstallLogsPath
        {
            get
            {
                // This folder lives directly under the system temp path, not under the app temp
                // directory. The property returns null when the folder is absent, so callers must
                // check for null.
                string path = Path.Combine(Path.GetTempPath(), @"CTXReceiverInstallLogs");
                if (Directory.Exists(path))
                {
                    return path;
                }

                return null;
            }
        }

        internal static string CTXReceiverAoLogsPath
        {
            get
            {
                // This works the same way as CTXReceiverInstallLogsPath and returns null when the
                // folder does not exist.
                string path = Path.Combine(Path.GetTempPath(), @"CTXReceiverLogs");
                if (Directory.Exists(path))
                {
                    return path;
                }

                return null;
            }
        }

        internal static string GalmezoDataCollectionPath
        {
            get
            {
                // Once cached, the same folder is returned until ResetSettings clears it. The next
                // access then makes a new timestamped folder inside the current report directory.
                if (string.IsNullOrEmpty(mGalmezoDataCollectionPath))
                {
                    // The folder name is AssemblyName, an underscore, the UTC date, another
                    // underscore, then the time down to milliseconds. The invariant culture keeps
                    // the digits the same on any system locale.
                    string folderName = string.Format("{0}_{1}", AssemblyName, DateTime.UtcNow.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture));
                    mGalmezoDataCollectionPath = Path.Combine(GalmezoReportDirectory, folderName);
                    GalmezoUtility.CreateDirectory(mGalmezoDataCollectionPath);
                }

                return mGalmezoDataCollectionPath;
            }
        }

        internal static string EventLogCollectionPath
        {
            get
            {
                // This folder is created on every access, inside the current data collection
                // folder.
                string path = Path.Combine(GalmezoDataCollectionPath, GalmezoConstants.EventLogDirName);
                GalmezoUtility.CreateDirectory(path);
                return path;
            }
        }

        internal static string SystemDataCollectionPath
        {
            get
            {
                // The system data folder is cached like its parent, and ResetSettings clears both
                // together.
                if (string.IsNullOrEmpty(mSystemDataCollectionPath))
                {
                    mSystemDataCollectionPath = Path.Combine(GalmezoDataCollectionPath, GalmezoConstants.SystemDataDirName);
                    GalmezoUtility.CreateDirectory(mSystemDataCollectionPath);
                }

                return mSystemDataCollectionPath;
            }
        }

        internal static string InstallDataCollectionPath
        {
            get
            {
                // This folder is created on every access, inside the current data collection
                // folder.
                string path = Path.Combine(GalmezoDataCollectionPath, GalmezoConstants.InstallLogsDirName);
                GalmezoUtility.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// These two caches are cleared by ResetSettings.
        /// </summary>
        private static string mGalmezoDataCollectionPath = null;
        private static string mSystemDataCollectionPath = null;

        private static string mLogFilePath = null;

        /// <summary>
        /// ExtractConfigFile sets this to true only when it has just written a new config file.
        /// Init reads it once and then clears it.
        /// </summary>
        private static bool bNewConfigXml = false;

        /// <summary>
        /// These hold the three renderings of the last environment snapshot. GetEnvironmentInfo
        /// fills all three in one pass.
        /// </summary>
        private static string mEnvironmentInfoText = null;
        private static string mEnvironmentInfoXml = null;
        private static string mEnvironmentInfoCsv = null;
        /// <summary>
        /// This guards the check-and-fill of the environment caches so that only one thread runs
        /// the collection at a time.
        /// </summary>
        private static object mEnvironmentInfoLock = new object();

        /// <summary>
        /// This stays null until Init assigns it. Stop checks for null before saving.
        /// </summary>
        internal static GalmezoSettings GalmezoConfig { get; set; }

        private static string mAppTempDirectory = null;
        private static string mGalmezoReportDirectory = null;
        /// <summary>
        /// Each report folder created by the GalmezoReportDirectory getter is recorded here.
        /// Because a HashSet is used, a repeated path is deleted only once.
        /// </summary>
        private static HashSet<string> mDeleteUponExitFolders = new HashSet<string>();

        /// <summary>
        /// The list itself is returned, not a copy, so items that callers add are seen by
        /// GetPackingListCsvString.
        /// </summary>
        internal static List<DataPointCollection> DataPointCollectionList
        {
            get
            {
                return mDataPointCollectionList;
            }
        }

        private static List<DataPointCollection> mDataPointCollectionList = new List<DataPointCollection>();

        #endregion

        #region Public Static Method

        internal static void Init()
        {
            // Runs before GalmezoSettings is constructed, and the flag it sets is read just below.
            ExtractConfigFile();
            // GalmezoSettings is built after the file is unpacked, so it finds a config file on
            // disk.
            GalmezoConfig = new GalmezoSettings();
            if (bNewConfigXml)
            {
                // A brand-new config starts at the "Medium" trace level, mapped to a number that
                // depends on the receiver version. If no receiver is found, the stored level is 0.
                GalmezoConfig.CdfTraceLogLevel = ConvertStringToTraceLevel("Medium");
                GalmezoConfig.SaveSettings();
                bNewConfigXml = false;
            }


            // The upgrade runs when ConfigVersion is empty or when CompareVersion returns a
            // positive value for "1.1" against the stored version. In that case the embedded
            // default XML document is passed to SaveSettings.
            if (string.IsNullOrEmpty(GalmezoConfig.ConfigVersion) || GalmezoUtility.CompareVersion("1.1", GalmezoConfig.ConfigVersion) > 0)
            {
                //Upgrade galmezo config
                Assembly asm = Assembly.GetExecutingAssembly();
                // This takes the first manifest resource whose name ends with the settings file
                // name. The same lookup is used in ExtractConfigFile.
                string resourceName = asm.GetManifestResourceNames().FirstOrDefault(rn => rn.EndsWith(GalmezoConstants.SettingXmlFile));
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream);
                    GalmezoConfig.SaveSettings(doc);
                }
            }
        }

        private static void DeleteTempFiles()
        {
            // Each recorded report folder gets up to five delete attempts. A successful attempt
            // ends the loop for that folder.
            foreach (string folderToDelete in mDeleteUponExitFolders)
            {
                for (int i = 1; i <= 5; ++i) // 5 retries
                {
                    try
                    {
                        IncidentLog.AddInfo(MethodInfo.GetCurrentMethod().Name, "Deleting report folder {0}", folderToDelete);
                        Directory.Delete(folderToDelete, true);
                        break;
                    }
                    catch(Exception ex)
                    {
                        // Each failure is logged and the next attempt follows at once, with no
                        // delay. A folder that fails all five attempts is left on disk.
                        IncidentLog.AddException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
            }

            try
            {
                // File.Delete does not throw for a file that does not exist. If deleting the
                // executable throws, the config delete after it is skipped.
                File.Delete(CdfCollectorExePath);
                File.Delete(CdfCollectorExeConfigPath);
            }
            catch(Exception ex)
            {
                IncidentLog.AddException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        internal static void Stop()
        {
            // Temp files are removed first and settings saved after. GalmezoConfig is null when Init
            // never got as far as creating it.
            DeleteTempFiles();

            if (GalmezoConfig != null)
                GalmezoConfig.SaveSettings();
        }

        /// <summary>
        /// Only the data collection and system data caches are cleared. The report directory stays
        /// the same, so the next data collection folder is made inside it unless
        /// GalmezoReportDirectory is also assigned.
        /// </summary>
        internal static void ResetSettings()
        {
            mGalmezoDataCollectionPath = null;
            mSystemDataCollectionPath = null;
        }

        internal static void ExtractConfigFile()
        {
            string configPath = ConfigXmlFilePath;

            // An existing config file is never overwritten, so the user's saved settings survive
            // restarts.
            if (!File.Exists(configPath))
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string resourceName = asm.GetManifestResourceNames().FirstOrDefault(rn => rn.EndsWith(GalmezoConstants.SettingXmlFile));
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream outputfile = File.Create(configPath))
                {
                    // The embedded resource is copied byte for byte into the newly created file.
                    CtxUtils.CopyStream(stream, outputfile);
                }
                // This flag tells Init that defaults must be applied to the new config.
                bNewConfigXml = true;
            }
        }

        internal static bool ExtractCdfCollector()
        {
            // The method returns true only when both files have been written. IO and access errors
            // are logged and give false, while other exceptions reach the caller.
            bool bSuccess = false;

            try
            {
                string cdfCollectorPath = CdfCollectorExePath;
                string cdfCollectorConfigPath = CdfCollectorExeConfigPath;

                // The existing files are checked through the executable only, and the config file
                // is deleted along with it. Both are then recreated from the embedded resources.
                if (!string.IsNullOrEmpty(cdfCollectorPath) && File.Exists(cdfCollectorPath))
                {
                    File.Delete(cdfCollectorPath);
                    File.Delete(cdfCollectorConfigPath);
                }

                Assembly asm = Assembly.GetExecutingAssembly();
                // EndsWith(CdfCollectorExe) does not match the ".config" resource, so the two
                // lookups never pick the same stream.
                string resourceName = asm.GetManifestResourceNames().FirstOrDefault(rn => rn.EndsWith(GalmezoConstants.CdfCollectorExe));
                string resourceConfigName = asm.GetManifestResourceNames().FirstOrDefault(rn => rn.EndsWith(GalmezoConstants.CdfCollectorExeConfig));
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream outputfile = File.Create(cdfCollectorPath))
                {
                    CtxUtils.CopyStream(stream, outputfile);
                }

                using (Stream stream = asm.GetManifestResourceStream(resourceConfigName))
                using (FileStream outputfile = File.Create(cdfCollectorConfigPath))
                {
                    CtxUtils.CopyStream(stream, outputfile);
                }

                bSuccess = true;
            }
            catch (IOException exception)
            {
                IncidentLog.AddException(MethodInfo.GetCurrentMethod().Name, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                IncidentLog.AddException(MethodInfo.GetCurrentMethod().Name, exception);
            }

            return bSuccess;
        }

        /// <summary>
        /// This passes the call straight to IncidentLog.AddException.
        /// </summary>
        internal static void AddException(object source, Exception exception)
        {
            IncidentLog.AddException(source, exception);
        }

        internal static string GetPackingListCsvString()
        {
            StringBuilder builder = new StringBuilder();
            // The packing list has this header row and then one row per data point collection, in
            // list order.
            builder.AppendLine("DataPath,Status,ErrorMsg,Duration(ms)");
            foreach(var dataPointCollection in DataPointCollectionList)
            {
                // DataPath and ErrorMsg are quoted by ConvertToCsv, Status is wrapped in square
                // brackets and Duration is written as is. For example, a path "a,b" with status
                // OK, a null ErrorMsg and a duration of 12 becomes "a,b" in quotes, then [OK],
                // then an empty field, then 12.
                builder.AppendLine(string.Format("{0},[{1}],{2},{3}", ConvertToCsv(dataPointCollection.DataPath), dataPointCollection.Status, ConvertToCsv(dataPointCollection.ErrorMsg), dataPointCollection.Duration));
            }

            return builder.ToString();
        }

        internal static UploadAuthUI.UploadStatus UploadPackage(string packagePath, UploadSource source)
        {
            if (File.Exists(packagePath))
            {
                bool bShowAuthOptions = true;
                // The warning dialog appears unless the user turned it off in the settings.
                // Closing it with a false result skips the upload dialog.
                if (!GalmezoConfig.NoShowUploadWarning)
                {
                    UploadWarning warn = new UploadWarning(packagePath)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    bShowAuthOptions = warn.ShowDialog().Value;
                }

                if (bShowAuthOptions)
                {
                    UploadAuthUI w = new UploadAuthUI(packagePath, source);
                    w.Owner = Application.Current.MainWindow;
                    w.ShowDialog();
                    // The upload dialog's final status is returned. The method returns NOTSTARTED
                    // when the package file is missing or the warning was declined.
                    return w.StatusIcon;
                }
            }
            else
            {
                IncidentLog.AddError(System.Reflection.MethodBase.GetCurrentMethod(), "Upload package doesn't exist. Package: {0}", packagePath);
            }

            return UploadAuthUI.UploadStatus.NOTSTARTED;
        }


        internal static string GetEnvironmentInfo(string format = "text", bool bReset = false)
        {
            IncidentLog.AddInfo(MethodInfo.GetCurrentMethod().Name, "Get system information in {0} format", format);
            EnvironmentInfo theInfo = new EnvironmentInfo();
            // Collection happens under the lock, so two callers cannot gather data at the same
            // time. The EnvironmentInfo value built above is only filled when collection runs.
            lock(mEnvironmentInfoLock)
            {
                // Data is collected again when bReset is true or when any of the three caches is
                // empty. Otherwise the cached strings are reused without any system queries.
                if (bReset || string.IsNullOrEmpty(mEnvironmentInfoText) || string.IsNullOrEmpty(mEnvironmentInfoXml) || string.IsNullOrEmpty(mEnvironmentInfoCsv))
                {
                    try
                    {
                        IncidentLog.AddVerbose(MethodInfo.GetCurrentMethod().Name, "System information collection started");
                        theInfo.osInfo = SystemInfoWMI.GetOSInfo();
                        theInfo.cpuInfo = SystemInfoWMI.GetProcessorInfo();
                        // When the OS does not report an architecture, it is taken from the CPU
                        // data width: a width of 64 gives "64-bit".
                        if (string.IsNullOrEmpty(theInfo.osInfo.Architecture) && theInfo.cpuInfo.DataWidth > 0)
                            theInfo.osInfo.Architecture = string.Format("{0}-bit", theInfo.cpuInfo.DataWidth);
                        // This is integer division by 1,048,576, so 8,589,934,592 becomes 8192 and
                        // any remainder is dropped.
                        theInfo.memoryInMegaBytes = SystemInfoWMI.GetMemory() / (1024 * 1024);
                        theInfo.rcvrVersion = ReceiverInfo.GetReceiverVersion();
                        if (string.IsNullOrEmpty(theInfo.rcvrVersion))
                        {
                            theInfo.rcvrVersion = "Not Installed";
                        }

                        theInfo.ieVersion = BrowserInfo.GetIEVersion();
                        if (string.IsNullOrEmpty(theInfo.ieVersion))
                        {
                            theInfo.ieVersion = "Not Installed";
                        }

                        theInfo.firefoxVersion = BrowserInfo.GetFirefoxVersion();
                        if (string.IsNullOrEmpty(theInfo.firefoxVersion))
                        {
                            theInfo.firefoxVersion = "Not Installed";
                        }

                        theInfo.chromeVersion = BrowserInfo.GetChromeVersion();
                        if (string.IsNullOrEmpty(theInfo.chromeVersion))
                        {
                            theInfo.chromeVersion = "Not Installed";
                        }

                        theInfo.operaVersion = BrowserInfo.GetOperaVersion();
                        if (string.IsNullOrEmpty(theInfo.operaVersion))
                        {
                            theInfo.operaVersion = "Not Installed";
                        }

                        theInfo.defaultBrowser = BrowserInfo.GetDefaultBrowser();

                        theInfo.screenList = SystemInfo.GetScreenInfo();
                        theInfo.networkList = SystemInfoWMI.GetNetworkInfo();

                        theInfo.activeXFlash64Version = FlashPlayerInfo.GetActiveXFlash64Version();
                        theInfo.activeXFlash32Version = FlashPlayerInfo.GetActiveXFlash32Version();
                        theInfo.NPAPIFlash64Version = FlashPlayerInfo.GetNPAPIFlash64Version();
                        theInfo.NPAPIFlash32Version = FlashPlayerInfo.GetNPAPIFlash32Version();

                        // The caches are assigned only after every probe has succeeded. An
                        // exception from a probe is logged and leaves the previous strings in
                        // place, which are null if the first run fails.
                        mEnvironmentInfoText = CreateEnvironmentInfoText(theInfo);
                        mEnvironmentInfoXml = CreateEnvironmentInfoXML(theInfo);
                        mEnvironmentInfoCsv = CreateEnvironmentInfoCSV(theInfo);

                        IncidentLog.AddVerbose(MethodInfo.GetCurrentMethod().Name, "System information collection finished");
                    }
                    catch (Exception e)
                    {
                        IncidentLog.AddException(MethodInfo.GetCurrentMethod().Name, e);
                    }
                }
            }

            // The format name is matched without regard to case, and any unknown name gives the
            // text form. A null format makes ToLower throw.
            switch (format.ToLower())
            {
                case "text":
                    return mEnvironmentInfoText;
                case "xml":
                    return mEnvironmentInfoXml;
                case "csv":
                    return mEnvironmentInfoCsv;
                default:
                    return mEnvironmentInfoText;
            }
        }



        #endregion

        #region Private Static Method

        /// <summary>
        /// The XML is built by joining strings. Screen names, adapter names and descriptions, and
        /// the default browser are escaped with SecurityElement.Escape; the other values are
        /// inserted as they are.
        /// </summary>
        private static string CreateEnvironmentInfoXML(EnvironmentInfo theInfo)
        {
            // The StringBuilder constructor adds no line break, so <Galmezo> follows the XML
            // declaration on the same line.
            StringBuilder info = new StringBuilder(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            info.AppendLine("<Galmezo>");
            info.AppendLine("<SystemInfo>");
            info.AppendLine(string.Format("<OSName>{0}</OSName>", theInfo.osInfo.Name));
            info.AppendLine(string.Format("<OSVersion>{0}</OSVersion>", theInfo.osInfo.Version));
            info.AppendLine(string.Format("<OSArchitecture>{0}</OSArchitecture>", theInfo.osInfo.Architecture));
            info.AppendLine(string.Format("<ReceiverVersion>{0}</ReceiverVersion>", theInfo.rcvrVersion));
            info.AppendLine(string.Format("<MainCPU>{0}</MainCPU>", theInfo.cpuInfo.MainCPU));
            info.AppendLine(string.Format("<NumOfCPUCores>{0}</NumOfCPUCores>", theInfo.cpuInfo.NumberOfCores));
            info.AppendLine(string.Format("<CPUSpeed>{0}</CPUSpeed>", theInfo.cpuInfo.Speed));
            info.AppendLine(string.Format("<NumOfCPUs>{0}</NumOfCPUs>", theInfo.cpuInfo.NumberOfCPUs));
            info.AppendLine(string.Format("<RAM>{0} MB</RAM>", theInfo.memoryInMegaBytes));
            info.AppendLine("<Displays>");
            // A null screen or network list ends the loop at once, which leaves an empty Displays
            // or NetworkAdapters element.
            for (int i = 0; theInfo.screenList != null && i < theInfo.screenList.Length; i++)
            {
                // The resolution text takes the form width x height (bits per pixel bpp), for
                // example "1920x1080 (32bpp)".
                info.AppendLine(string.Format(@"<Display Name=""{0}"" Primary=""{1}"" Resolution=""{2}"" />", SecurityElement.Escape(theInfo.screenList[i].Name), theInfo.screenList[i].IsPrimary, string.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            info.AppendLine("</Displays>");
            info.AppendLine("<NetworkAdapters>");
            for (int i = 0; theInfo.networkList != null && i < theInfo.networkList.Length; i++)
            {
                info.AppendLine("<NetworkAdapter>");
                info.AppendLine(string.Format("<Type>{0}</Type>", theInfo.networkList[i].Type));
                info.AppendLine(string.Format("<Name>{0}</Name>", SecurityElement.Escape(theInfo.networkList[i].Name)));
                info.AppendLine(string.Format("<Description>{0}</Description>", SecurityElement.Escape(theInfo.networkList[i].Description)));
                info.AppendLine(string.Format("<Speed>{0}</Speed>", theInfo.networkList[i].Speed));
                info.AppendLine(string.Format("<Status>{0}</Status>", theInfo.networkList[i].Status));
                info.AppendLine("</NetworkAdapter>");
            }
            info.AppendLine("</NetworkAdapters>");
            info.AppendLine(string.Format("<IEVersion>{0}</IEVersion>", theInfo.ieVersion));
            info.AppendLine(string.Format("<DefaultBrowser>{0}</DefaultBrowser>", SecurityElement.Escape(theInfo.defaultBrowser)));
            // An empty Flash version is written as "Not Installed", so each of the four Flash
            // elements is always present.
            info.AppendLine(String.Format("<ActivxFlashVersion32bit>{0}</ActivxFlashVersion32bit>", String.IsNullOrEmpty(theInfo.activeXFlash32Version) ? "Not Installed" : theInfo.activeXFlash32Version));
            info.AppendLine(String.Format("<ActivxFlashVersion64bit>{0}</ActivxFlashVersion64bit>", String.IsNullOrEmpty(theInfo.activeXFlash64Version) ? "Not Installed" : theInfo.activeXFlash64Version));
            info.AppendLine(String.Format("<NPAPIFlashVersion32bit>{0}</NPAPIFlashVersion32bit>", String.IsNullOrEmpty(theInfo.NPAPIFlash32Version) ? "Not Installed" : theInfo.NPAPIFlash32Version));
            info.AppendLine(String.Format("<NPAPIFlashVersion64bit>{0}</NPAPIFlashVersion64bit>", String.IsNullOrEmpty(theInfo.NPAPIFlash64Version) ? "Not Installed" : theInfo.NPAPIFlash64Version));
            info.AppendLine("</SystemInfo>");
            info.AppendLine("</Galmezo>");
            return info.ToString();
        }

        /// <summary>
        /// The text form has one "Label: value" line per item. Displays and network interfaces are
        /// numbered from 1 so their lines can be paired up.
        /// </summary>
        private static string CreateEnvironmentInfoText(EnvironmentInfo theInfo)
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine("OS Name: " + theInfo.osInfo.Name);
            info.AppendLine("OS Version: " + theInfo.osInfo.Version);
            info.AppendLine("OS Architecture: " + theInfo.osInfo.Architecture);
            info.AppendLine("Receiver Version: " + theInfo.rcvrVersion);
            info.AppendLine("IE Version: " + theInfo.ieVersion);
            info.AppendLine("Default Browser: " + theInfo.defaultBrowser);
            info.AppendLine("Main CPU: " + theInfo.cpuInfo.MainCPU);
            info.AppendLine("Number of CPU cores: " + theInfo.cpuInfo.NumberOfCores);
            info.AppendLine("Current CPU Speed: " + theInfo.cpuInfo.Speed);
            info.AppendLine("Number of CPUs: " + theInfo.cpuInfo.NumberOfCPUs);
            info.AppendLine(string.Format("Total Memory: {0} MB", theInfo.memoryInMegaBytes));
            // A null screen list is counted as 0 monitors and produces no display lines.
            info.AppendLine(string.Format("Number of monitors: {0}", theInfo.screenList != null ? theInfo.screenList.Length : 0));
            for (int i = 0; theInfo.screenList != null && i < theInfo.screenList.Length; i++)
            {
                if (theInfo.screenList[i].IsPrimary)
                {
                    info.AppendLine(string.Format("Display {0}: {1} (Primary)", i + 1, theInfo.screenList[i].Name));
                }
                else
                {
                    info.AppendLine(string.Format("Display {0}: {1}", i + 1, theInfo.screenList[i].Name));
                }
                info.AppendLine(string.Format("Resolution {0}: {1}", i + 1, string.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            for (int i = 0; theInfo.networkList != null && i < theInfo.networkList.Length; i++)
            {
                info.AppendLine(string.Format("Network interface type {0}: {1}", i + 1, theInfo.networkList[i].Type));
                info.AppendLine(string.Format("Network interface name {0}: {1}", i + 1, theInfo.networkList[i].Name));
                info.AppendLine(string.Format("Network interface description {0}: {1}", i + 1, theInfo.networkList[i].Description));
                info.AppendLine(string.Format("Network interface speed (Mbit) {0}: {1}", i + 1, theInfo.networkList[i].Speed));
                info.AppendLine(string.Format("Network interface status {0}: {1}", i + 1, theInfo.networkList[i].Status));
            }
            // A single "Not installed" line appears only when both the 32-bit and 64-bit versions
            // are empty. Otherwise a line is written for each version that is present.
            if(string.IsNullOrEmpty(theInfo.activeXFlash64Version) && string.IsNullOrEmpty(theInfo.activeXFlash32Version))
            {
                info.AppendLine("ActiveX Flash Version: Not installed");
            }
            else
            {
                if(!string.IsNullOrEmpty(theInfo.activeXFlash32Version))
                {
                    info.AppendLine("32-bit ActiveX Flash Version: " + theInfo.activeXFlash32Version);
                }

                if (!string.IsNullOrEmpty(theInfo.activeXFlash64Version))
                {
                    info.AppendLine("64-bit ActiveX Flash Version: " + theInfo.activeXFlash64Version);
                }
            }

            // NPAPI Flash is handled the same way as ActiveX Flash above.
            if (string.IsNullOrEmpty(theInfo.NPAPIFlash64Version) && string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
            {
                info.AppendLine("NPAPI Flash Version: Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
                {
                    info.AppendLine("32-bit NPAPI Flash Version: " + theInfo.NPAPIFlash32Version);
                }

                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash64Version))
                {
                    info.AppendLine("64-bit NPAPI Flash Version: " + theInfo.NPAPIFlash64Version);
                }
            }

            return info.ToString();
        }

        private static string CreateEnvironmentInfoCSV(EnvironmentInfo theInfo)
        {
            // The header comes from the constructor, and AppendLine() ends that first row.
            StringBuilder info = new StringBuilder(@"Name,Value");
            info.AppendLine();

            // String values pass through ConvertToCsv to be quoted. Numbers such as the core count
            // and memory are appended without quotes.
            info.AppendLine("OS Name," + ConvertToCsv(theInfo.osInfo.Name));
            info.AppendLine("OS Version," + ConvertToCsv(theInfo.osInfo.Version));
            info.AppendLine("OS Architecture," + ConvertToCsv(theInfo.osInfo.Architecture));
            info.AppendLine("Receiver Version," + ConvertToCsv(theInfo.rcvrVersion));
            info.AppendLine("IE Version," + ConvertToCsv(theInfo.ieVersion));
            info.AppendLine("Default Browser," + ConvertToCsv(theInfo.defaultBrowser));
            info.AppendLine("Main CPU," + ConvertToCsv(theInfo.cpuInfo.MainCPU));
            info.AppendLine("Number of CPU cores," + theInfo.cpuInfo.NumberOfCores);
            info.AppendLine("Current CPU Speed," + theInfo.cpuInfo.Speed);
            info.AppendLine("Number of CPUs," + theInfo.cpuInfo.NumberOfCPUs);
            info.AppendLine("Total Memory," + theInfo.memoryInMegaBytes + " MB");
            info.AppendLine(string.Format("Number of monitors,{0}", theInfo.screenList != null ? theInfo.screenList.Length : 0));
            for (int i = 0; theInfo.screenList != null && i < theInfo.screenList.Length; i++)
            {
                if (theInfo.screenList[i].IsPrimary)
                {
                    info.AppendLine(string.Format("Display {0},{1} (Primary)", i + 1, theInfo.screenList[i].Name));
                }
                else
                {
                    info.AppendLine(string.Format("Display {0}, {1}", i + 1, theInfo.screenList[i].Name));
                }
                info.AppendLine(string.Format("Resolution {0},{1}", i + 1, string.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            for (int i = 0; theInfo.networkList != null && i < theInfo.networkList.Length; i++)
            {
                info.AppendLine(string.Format("Network interface type {0},{1}", i + 1, theInfo.networkList[i].Type));
                info.AppendLine(string.Format("Network interface name {0},{1}", i + 1, theInfo.networkList[i].Name));
                info.AppendLine(string.Format("Network interface description {0},{1}", i + 1, theInfo.networkList[i].Description));
                info.AppendLine(string.Format("Network interface speed (Mbit) {0},{1}", i + 1, theInfo.networkList[i].Speed));
                info.AppendLine(string.Format("Network interface status {0},{1}", i + 1, theInfo.networkList[i].Status));
            }
            // The Flash rows follow the same present-or-"Not installed" rule as the text form, but
            // with a comma between name and value.
            if (string.IsNullOrEmpty(theInfo.activeXFlash64Version) && string.IsNullOrEmpty(theInfo.activeXFlash32Version))
            {
                info.AppendLine("ActiveX Flash Version,Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.activeXFlash32Version))
                {
                    info.AppendLine("32-bit ActiveX Flash Version," + ConvertToCsv(theInfo.activeXFlash32Version));
                }

                if (!string.IsNullOrEmpty(theInfo.activeXFlash64Version))
                {
                    info.AppendLine("64-bit ActiveX Flash Version," + ConvertToCsv(theInfo.activeXFlash64Version));
                }
            }

            if (string.IsNullOrEmpty(theInfo.NPAPIFlash64Version) && string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
            {
                info.AppendLine("NPAPI Flash Version,Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
                {
                    info.AppendLine("32-bit NPAPI Flash Version," + ConvertToCsv(theInfo.NPAPIFlash32Version));
                }

                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash64Version))
                {
                    info.AppendLine("64-bit NPAPI Flash Version," + ConvertToCsv(theInfo.NPAPIFlash64Version));
                }
            }

            return info.ToString();
        }

        /// <summary>
        /// The value is wrapped in double quotes and each embedded quote is doubled. Commas and
        /// line feeds are kept inside the quotes, and a carriage return is dropped unless it is the
        /// last character. A null value gives an empty string with no quotes, while an empty string
        /// gives "" because the null result joins to nothing between the quotes.
        /// </summary>
        internal static string ConvertToCsv(string value)
        {
            if (value == null)
                return string.Empty;

            String result = null;
            // Tracing say "hi" gives "say ""hi""" with outer quotes added. Tracing "a\r\nb" drops
            // the \r at index 1 because it is not last, so the result is "a\nb" in quotes.
            for (int index = 0;index < value.Length; ++index)
            {
                char ch = value[index];
                if (ch == ',')
                    result += ch;
                else if (ch == '"')
                    result += "\"\"";
                else if (ch == '\r')
                {
                    if (index + 1 == value.Length)
                        result += ch;
                }
                else if (ch == '\n')
                    result += ch;
                else
                    result += ch;
            }
            result = '"' + result + '"';
            return result;

        }

        /// <summary>
        /// This holds one environment snapshot. GetEnvironmentInfo fills it, and the three Create
        /// methods turn it into text, XML and CSV.
        /// </summary>
        struct EnvironmentInfo
        {
            internal SystemInfo.OS osInfo;
            internal SystemInfo.CPU cpuInfo;
            internal long memoryInMegaBytes;
            internal string rcvrVersion;
            internal string ieVersion;
            internal string firefoxVersion;
            internal string chromeVersion;
            internal string operaVersion;
            internal string defaultBrowser;
            internal SystemInfo.Screen[] screenList;
            internal SystemInfo.Network[] networkList;
            internal string activeXFlash64Version;
            internal string activeXFlash32Version;
            internal string NPAPIFlash64Version;
            internal string NPAPIFlash32Version;
        }

        /// <summary>
        /// The meaning of a level depends on the receiver version. From 4.3 on, 1–8 is Low, 9 is
        /// Medium and 10–16 is Verbose. Before 4.3, 1 is Low, 2–5 is Medium and 6–16 is Verbose. So
        /// level 5 reads as Low on 4.3 but Medium on 4.2.
        /// </summary>
        internal static string ConvertTraceLevelToString(short traceLevel)
        {
            FileVersionInfo receiverVersion = ReceiverInfo.GetReceiverVersionInfo();
            if (traceLevel > 0 && traceLevel <=16 && receiverVersion != null)
            {
                if (receiverVersion.FileMajorPart > 4 || (receiverVersion.FileMajorPart == 4 && receiverVersion.FileMinorPart >= 3))
                    return traceLevel < 9 ? "Low" : (traceLevel == 9 ? "Medium" : "Verbose");
                else
                    return traceLevel == 1 ? "Low" : (traceLevel <= 5 ? "Medium" : "Verbose");
            }
            else
            {
                // This is returned for levels outside 1–16 or when no receiver version is found,
                // so a stored 0 is shown as "None".
                return "None";
            }
        }

        /// <summary>
        /// This is the reverse of ConvertTraceLevelToString. "Verbose" always maps to 16. From 4.3
        /// on, "Low" maps to 8 and "Medium" to 9; before 4.3, to 1 and 5. Matching is
        /// case-sensitive. An unknown label, an empty string or a missing receiver gives 0.
        /// </summary>
        internal static short ConvertStringToTraceLevel(string traceLevel)
        {
            FileVersionInfo receiverVersion = ReceiverInfo.GetReceiverVersionInfo();
            if (!string.IsNullOrEmpty(traceLevel) && receiverVersion != null)
            {
                if (traceLevel == "Verbose")
                    return 16;

                // A round trip keeps the label: on 4.3 and later "Medium" becomes 9, and 9
                // converts back to "Medium".
                if (receiverVersion.FileMajorPart > 4 || (receiverVersion.FileMajorPart == 4 && receiverVersion.FileMinorPart >= 3))
                {
                    if (traceLevel == "Low")
                        return 8;
                    else if (traceLevel == "Medium")
                        return 9;
                }
                else
                {
                    if (traceLevel == "Low")
                        return 1;
                    else if (traceLevel == "Medium")
                        return 5;
                }
                return 0;
            }
            else
            {
                return 0;
            }
        }


        internal static DateTime GetDeploymentDate()
        {
            // ExePath is the folder that holds the executable, so this returns that folder's
            // creation time in UTC, not the executable's.
            return File.GetCreationTimeUtc(ExePath);
        }



        #endregion
    }
}
