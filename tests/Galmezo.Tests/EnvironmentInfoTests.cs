/*
 * Checks the system information report that StaticMethods.GetEnvironmentInfo renders as text, XML
 * and CSV, and the two-way mapping between trace level numbers and names. The first test writes
 * recorded registry values and a receiver via InstalledReceiver, then compares each format against
 * those values and against this machine's OS, memory, screen and network readings taken by
 * AssertMachineValues and MemoryMB. The second test expects none of those keys and no receiver to
 * be present, so it depends on the first test's cleanup. The trace test shows that the mapping
 * depends on which receiver version is installed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Galmezo.Common;
using Microsoft.Win32;
using Xunit;

namespace Galmezo.Tests
{
    /// <summary>
    /// The system information report, and the trace levels by receiver version.
    /// </summary>
    public class EnvironmentInfoTests
    {
        /// <summary>
        /// Each row is hive, key path, value name and value data, read in that order by the write
        /// loop and the cleanup loop.
        /// </summary>
        private static readonly string[][] mRecordedValues =
        {
            new[] { "HKLM", @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion", "11.0.220" },
            new[] { "HKCU", @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", "ProgId", "R&D.BrowserHTML" },
            new[] { "HKLM", @"SOFTWARE\Macromedia\FlashPlayerActiveX", "Version", "32.0.0.64" },
            new[] { "HKLM", @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerActiveX", "Version", "32.0.0.32" },
            new[] { "HKLM", @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerPlugin", "Version", "31.0.0.32" },
        };

        [Fact]
        public void EnvironmentInfoReportsThisMachineAndRecordedSoftware()
        {
            // The finally block removes the written keys even when an assertion fails, so later
            // tests see no recorded software.
            try
            {
                foreach (string[] value in mRecordedValues)
                {
                    // CreateSubKey opens the key if it exists or creates it, and returns it
                    // writable so SetValue can store the string.
                    using (RegistryKey key = Root(value[0]).CreateSubKey(value[1]))
                    {
                        key.SetValue(value[2], value[3]);
                    }
                }

                // The receiver is recorded only inside this block, so every report below sees
                // version 4.5.0.12.
                using (new InstalledReceiver("4.5.0.12"))
                {
                    string text = StaticMethods.GetEnvironmentInfo("text", true);
                    // Line endings are normalized so the three lines can be matched as one
                    // adjacent run, which also checks their order.
                    Assert.Contains("Receiver Version: 4.5.0.12\r\nIE Version: 11.0.220\r\nDefault Browser: R&D.BrowserHTML\r\n", text.Replace(Environment.NewLine, "\r\n"));
                    Assert.Contains("32-bit ActiveX Flash Version: 32.0.0.32", text);
                    Assert.Contains("64-bit ActiveX Flash Version: 32.0.0.64", text);
                    Assert.Contains("32-bit NPAPI Flash Version: 31.0.0.32", text);
                    // Only the 32-bit NPAPI value is recorded, so the text report is expected to
                    // leave out the 64-bit NPAPI line, while the XML below still carries it as
                    // "Not Installed".
                    Assert.DoesNotContain("64-bit NPAPI", text);
                    AssertMachineValues(text, ": ");

                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(StaticMethods.GetEnvironmentInfo("xml"));
                    XmlElement info = xml.DocumentElement["SystemInfo"];
                    Assert.Equal("4.5.0.12", info["ReceiverVersion"].InnerText);
                    Assert.Equal("R&D.BrowserHTML", info["DefaultBrowser"].InnerText);
                    Assert.Equal("32.0.0.32", info["ActivxFlashVersion32bit"].InnerText);
                    Assert.Equal("Not Installed", info["NPAPIFlashVersion64bit"].InnerText);
                    // The report's RAM is the kilobyte total from /proc/meminfo divided by 1024,
                    // as MemoryMB computes it.
                    Assert.Equal(MemoryMB() + " MB", info["RAM"].InnerText);
                    // One child element is expected per screen, and one per network interface on
                    // the next line.
                    Assert.Equal(Screen.AllScreens.Length, info["Displays"].ChildNodes.Count);
                    Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Length, info["NetworkAdapters"].ChildNodes.Count);

                    string csv = StaticMethods.GetEnvironmentInfo("csv");
                    // The CSV starts with a header row, and values such as versions are quoted.
                    Assert.StartsWith("Name,Value", csv);
                    Assert.Contains("Receiver Version,\"4.5.0.12\"", csv);
                    Assert.Contains("32-bit NPAPI Flash Version,\"31.0.0.32\"", csv);
                    AssertMachineValues(csv, ",");
                }
            }
            finally
            {
                foreach (string[] value in mRecordedValues)
                {
                    Root(value[0]).DeleteSubKeyTree(value[1], false);
                }
            }
        }

        [Fact]
        public void EnvironmentInfoSaysNotInstalledWhenNothingIsRecorded()
        {
            string text = StaticMethods.GetEnvironmentInfo("text", true);
            Assert.Contains("Receiver Version: Not Installed", text);
            Assert.Contains("IE Version: Not Installed", text);
            // The Flash lines are expected with a lowercase "installed", unlike the receiver and
            // IE lines.
            Assert.Contains("ActiveX Flash Version: Not installed", text);
            Assert.Contains("NPAPI Flash Version: Not installed", text);

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(StaticMethods.GetEnvironmentInfo("xml"));
            Assert.Equal("Not Installed", xml.DocumentElement["SystemInfo"]["ReceiverVersion"].InnerText);
            Assert.Equal("Not Installed", xml.DocumentElement["SystemInfo"]["ActivxFlashVersion64bit"].InnerText);

            string csv = StaticMethods.GetEnvironmentInfo("csv");
            Assert.Contains("Receiver Version,\"Not Installed\"", csv);
            // The CSV quotes the receiver's "Not Installed" but leaves the Flash "Not installed"
            // unquoted.
            Assert.Contains("NPAPI Flash Version,Not installed", csv);
        }

        [Fact]
        public void TraceLevelsFollowReceiverVersion()
        {
            using (new InstalledReceiver("4.3.0.0"))
            {
                Assert.Equal(new[] { "None", "Low", "Low", "Medium", "Verbose", "Verbose", "None" }, new short[] { 0, 1, 8, 9, 10, 16, 17 }.Select(StaticMethods.ConvertTraceLevelToString));
                Assert.Equal(new short[] { 8, 9, 16, 0 }, new[] { "Low", "Medium", "Verbose", "High" }.Select(StaticMethods.ConvertStringToTraceLevel));
            }

            using (new InstalledReceiver("4.2.9.0"))
            {
                // Below 4.3, the older numbering is 1 Low, 2 to 5 Medium and 6 Verbose, and the
                // names map back to 1, 5 and 16.
                Assert.Equal(new[] { "Low", "Medium", "Medium", "Verbose" }, new short[] { 1, 2, 5, 6 }.Select(StaticMethods.ConvertTraceLevelToString));
                Assert.Equal(new short[] { 1, 5, 16 }, new[] { "Low", "Medium", "Verbose" }.Select(StaticMethods.ConvertStringToTraceLevel));
            }

            // With no receiver recorded, even 9 maps to None and Verbose maps to 0.
            Assert.Equal("None", StaticMethods.ConvertTraceLevelToString(9));
            Assert.Equal(0, StaticMethods.ConvertStringToTraceLevel("Verbose"));
        }

        /// <summary>
        /// The OS, CPU, memory, screen and network values of this machine, in the report's layout.
        /// </summary>
        private static void AssertMachineValues(string report, string separator)
        {
            // The pattern takes the PRETTY_NAME line, skips an optional opening quote, and stops
            // before a closing quote or newline; for example, PRETTY_NAME="Example OS 1" yields
            // Example OS 1.
            Match osName = Regex.Match(File.ReadAllText("/etc/os-release"), "^PRETTY_NAME=\"?([^\"\\n]*)", RegexOptions.Multiline);
            // Only the CSV wraps the OS name in quotes; the text report prints it bare after ": ".
            Assert.Contains("OS Name" + separator + (separator == "," ? "\"" + osName.Groups[1].Value + "\"" : osName.Groups[1].Value), report);
            Assert.Contains("OS Architecture" + separator, report);
            // The core count must start with a digit from 1 to 9, so a count of zero would fail.
            Assert.Matches("Number of CPU cores" + separator + "[1-9]", report);
            Assert.Contains("Total Memory" + separator + MemoryMB() + " MB", report);
            Assert.Contains("Number of monitors" + separator + Screen.AllScreens.Length, report);
            Screen primary = Screen.PrimaryScreen;
            // Only the primary screen's line is checked, labelled "Resolution 1". For example, a
            // 1920 by 1080 screen at 32 bpp gives "Resolution 1: 1920x1080 (32bpp)" in the text
            // report.
            Assert.Contains(string.Format("Resolution 1{0}{1}x{2} ({3}bpp)", separator, primary.Bounds.Width, primary.Bounds.Height, primary.BitsPerPixel), report);
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interface names are escaped because they may contain regex characters; their
                // numbering is not checked.
                Assert.Matches("Network interface name \\d+" + separator + Regex.Escape(nic.Name), report);
            }
        }

        private static long MemoryMB()
        {
            // MemTotal is in kilobytes and is integer-divided, so 16384500 kB gives 16000 MB.
            return long.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)").Groups[1].Value) / 1024;
        }

        private static RegistryKey Root(string hive)
        {
            // Any hive other than "HKLM" maps to the current user.
            return hive == "HKLM" ? Registry.LocalMachine : Registry.CurrentUser;
        }
    }
}
