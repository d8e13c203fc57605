using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// The installed receiver, found through the install folder that its setup records in the
    /// registry.
    /// </summary>
    internal static class ReceiverInfo
    {
        internal const string ReceiverRegistryKey = @"SOFTWARE\Receiver";

        internal const string InstallFolderRegistryValue = "InstallFolder";

        internal const string ReceiverExe = "Receiver.exe";

        /// <summary>
        /// The version information of the receiver's program, or null when no receiver is installed.
        /// </summary>
        internal static FileVersionInfo GetReceiverVersionInfo()
        {
            string installFolder = GalmezoUtility.GetRegistryValue(Registry.LocalMachine, ReceiverRegistryKey, InstallFolderRegistryValue);
            string receiverPath = string.IsNullOrEmpty(installFolder) ? null : Path.Combine(installFolder, ReceiverExe);
            return receiverPath != null && File.Exists(receiverPath) ? FileVersionInfo.GetVersionInfo(receiverPath) : null;
        }

        /// <summary>
        /// The receiver's version text, or empty when no receiver is installed.
        /// </summary>
        internal static string GetReceiverVersion()
        {
            FileVersionInfo versionInfo = GetReceiverVersionInfo();
            return versionInfo != null && versionInfo.FileVersion != null ? versionInfo.FileVersion : string.Empty;
        }
    }
}
