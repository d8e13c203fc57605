/*
 * Four registry lookups under HKEY_LOCAL_MACHINE, each passed to GalmezoUtility.GetRegistryValue.
 * The 64-bit versions come from the plain SOFTWARE keys. The 32-bit versions come from the
 * WOW6432Node branch, where 64-bit Windows keeps the registry data of 32-bit programs.
 */
using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Flash Player versions, ActiveX and NPAPI, 64-bit and 32-bit, from the registry. Each is empty
    /// when absent.
    /// </summary>
    internal static class FlashPlayerInfo
    {
        /// <summary>
        /// ActiveX is the Flash kind that Internet Explorer loads. The NPAPI getters below read the
        /// plug-in kind that other browsers load.
        /// </summary>
        internal static string GetActiveXFlash64Version()
        {
            return GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Macromedia\FlashPlayerActiveX", "Version");
        }

        internal static string GetActiveXFlash32Version()
        {
            return GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerActiveX", "Version");
        }

        internal static string GetNPAPIFlash64Version()
        {
            return GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Macromedia\FlashPlayerPlugin", "Version");
        }

        internal static string GetNPAPIFlash32Version()
        {
            return GalmezoUtility.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerPlugin", "Version");
        }
    }
}
