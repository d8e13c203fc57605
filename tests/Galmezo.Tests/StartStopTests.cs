/*
 * Tests StaticMethods.Init and Stop with the config file and the extracted collector. Init
 * extracts the bundled config when none is stored, or when the stored one has an older version.
 * Stop writes the in-memory settings back, so the following Init reads them again, and Stop also
 * deletes the extracted collector files. BundledBytes reads the embedded resources that the
 * extracted files are compared with.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Galmezo.Common;
using Xunit;

namespace Galmezo.Tests
{
    /// <summary>
    /// The start and stop, the settings kept between runs, and the extracted collector.
    /// </summary>
    public class StartStopTests
    {
        [Fact]
        public void FirstInitExtractsBundledConfigAndChangedSettingsSurviveStopAndInit()
        {
            // With no stored config, Init must extract the bundled one.
            File.Delete(StaticMethods.ConfigXmlFilePath);
            // The receiver is recorded during Init only, so the default trace level is numbered
            // the 4.3 way.
            using (new InstalledReceiver("4.3.0.0"))
            {
                StaticMethods.Init();
            }

            Assert.True(File.Exists(StaticMethods.ConfigXmlFilePath));
            Assert.Equal("1.1", StaticMethods.GalmezoConfig.ConfigVersion);
            // The first run's default is Medium, as the installed receiver numbers it.
            Assert.Equal(9, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
            // An empty report save path means the app temp folder.
            Assert.Equal(StaticMethods.AppTempDirectory, StaticMethods.GalmezoConfig.GalmezoReportRoot);
            Assert.False(StaticMethods.GalmezoConfig.NoShowUploadWarning);

            string reportRoot = Path.Combine(Path.GetTempPath(), "Reports");
            StaticMethods.GalmezoConfig.GalmezoReportRoot = reportRoot;
            StaticMethods.GalmezoConfig.CdfTraceLogLevel = 16;
            StaticMethods.GalmezoConfig.NoShowUploadWarning = true;
            // Stop saves the changed settings, and Init reads them back from the file.
            StaticMethods.Stop();
            StaticMethods.Init();

            Assert.Equal(reportRoot, StaticMethods.GalmezoConfig.GalmezoReportRoot);
            Assert.Equal(16, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
            Assert.True(StaticMethods.GalmezoConfig.NoShowUploadWarning);
        }

        [Fact]
        public void InitReplacesStoredConfigOlderThanBundledOne()
        {
            // A stored config with version 1.0 and the flag set to true is older than the bundled
            // 1.1.
            File.WriteAllText(StaticMethods.ConfigXmlFilePath, "<GalmezoConfig Version=\"1.0\"><DoNotShowUploadWarning>true</DoNotShowUploadWarning></GalmezoConfig>");

            StaticMethods.Init();

            Assert.Equal("1.1", StaticMethods.GalmezoConfig.ConfigVersion);
            // The flag is false again, so the older file's settings are replaced rather than
            // merged.
            Assert.False(StaticMethods.GalmezoConfig.NoShowUploadWarning);
            XmlDocument stored = new XmlDocument();
            stored.Load(StaticMethods.ConfigXmlFilePath);
            Assert.Equal("1.1", stored.DocumentElement.GetAttribute("Version"));
            // The rewritten file carries the bundled version and its CdfTraceSettings element.
            Assert.NotNull(stored.DocumentElement["CdfTraceSettings"]);
        }

        [Fact]
        public void ExtractCdfCollectorWritesBundledFilesAndStopRemovesThem()
        {
            // A stale executable is present, so extraction must overwrite it with the bundled
            // bytes.
            File.WriteAllText(StaticMethods.CdfCollectorExePath, "an older copy");

            Assert.True(StaticMethods.ExtractCdfCollector());

            Assert.Equal(BundledBytes("CdfCollector.exe"), File.ReadAllBytes(StaticMethods.CdfCollectorExePath));
            Assert.Equal(BundledBytes("CdfCollector.exe.config"), File.ReadAllBytes(StaticMethods.CdfCollectorExeConfigPath));

            StaticMethods.Stop();

            Assert.False(File.Exists(StaticMethods.CdfCollectorExePath));
            Assert.False(File.Exists(StaticMethods.CdfCollectorExeConfigPath));
        }

        private static byte[] BundledBytes(string name)
        {
            var assembly = typeof(StaticMethods).Assembly;
            // Single picks the one resource whose name ends in "." plus the file name, and throws
            // if none or several match.
            using (Stream stream = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(n => n.EndsWith("." + name))))
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
