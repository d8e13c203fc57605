/*
 * Plain data holders that are filled in elsewhere. SystemInfoWMI fills OS, CPU and Network from
 * WMI queries. GetScreenInfo builds the Screen objects itself from Windows Forms, one for each
 * display, in the order that Screen.AllScreens gives them.
 */
namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// The parts of the system information report, and the screens as Windows Forms sees them.
    /// </summary>
    internal static class SystemInfo
    {
        /// <summary>
        /// Filled by SystemInfoWMI.GetOSInfo from Win32_OperatingSystem. All three properties stay
        /// null when the query returns no object.
        /// </summary>
        internal class OS
        {
            internal string Name { get; set; }

            internal string Version { get; set; }

            internal string Architecture { get; set; }
        }

        /// <summary>
        /// MainCPU, NumberOfCores, Speed and DataWidth describe only the first processor that WMI
        /// returns. NumberOfCPUs counts every processor, so two sockets of 8 cores give
        /// NumberOfCores 8 and NumberOfCPUs 2.
        /// </summary>
        internal class CPU
        {
            internal string MainCPU { get; set; }

            internal int NumberOfCores { get; set; }

            /// <summary>
            /// Current clock speed in MHz.
            /// </summary>
            internal int Speed { get; set; }

            internal int NumberOfCPUs { get; set; }

            /// <summary>
            /// Data width in bits, such as 32 or 64.
            /// </summary>
            internal int DataWidth { get; set; }
        }

        internal class Screen
        {
            internal string Name { get; set; }

            internal bool IsPrimary { get; set; }

            /// <summary>
            /// Taken from Bounds, the whole display area in pixels, not the smaller WorkingArea
            /// that leaves out the taskbar.
            /// </summary>
            internal int HorizontalResolution { get; set; }

            internal int VerticalResolution { get; set; }

            internal int BitsPerPixel { get; set; }
        }

        internal class Network
        {
            internal string Type { get; set; }

            internal string Name { get; set; }

            internal string Description { get; set; }

            /// <summary>
            /// Speed in Mbit per second.
            /// </summary>
            internal ulong Speed { get; set; }

            /// <summary>
            /// The name of the NetConnectionStatus value, or the bare number when the value has no
            /// name, such as "13".
            /// </summary>
            internal string Status { get; set; }
        }

        internal static Screen[] GetScreenInfo()
        {
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            Screen[] screenList = new Screen[screens.Length];
            // Filling by index keeps the array in AllScreens order. A machine reporting no screens
            // gives an empty array, not null.
            for (int i = 0; i < screens.Length; i++)
            {
                screenList[i] = new Screen
                {
                    Name = screens[i].DeviceName,
                    IsPrimary = screens[i].Primary,
                    HorizontalResolution = screens[i].Bounds.Width,
                    VerticalResolution = screens[i].Bounds.Height,
                    BitsPerPixel = screens[i].BitsPerPixel
                };
            }

            return screenList;
        }
    }
}
