using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Browser versions and the default browser, read where Windows and each browser record them in
    /// the registry. Each is empty when absent.
    /// </summary>
    internal static class BrowserInfo
    {
        internal static string GetIEVersion()
        {
            // Newer versions keep the real version in svcVersion, and Version reads 9.11 there.
            string version = GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion");
            return string.IsNullOrEmpty(version) ? GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version") : version;
        }

        internal static string GetFirefoxVersion()
        {
            return GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Mozilla\Mozilla Firefox", "CurrentVersion");
        }

        internal static string GetChromeVersion()
        {
            return GalmezoUtility.GetRegistryValue(Registry.CurrentUser, @"Software\Google\Chrome\BLBeacon", "version");
        }

        internal static string GetOperaVersion()
        {
            return GalmezoUtility.GetRegistryValue(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Opera Stable", "DisplayVersion");
        }

        /// <summary>
        /// The program id that the user chose for web links, such as ChromeHTML.
        /// </summary>
        internal static string GetDefaultBrowser()
        {
            return GalmezoUtility.GetRegistryValue(Registry.CurrentUser, @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", "ProgId");
        }
    }
}
