/*
 * Tests the program log, the packing list CSV and two GalmezoUtility helpers. The log test writes
 * an oversized log, then clears the cached log path by reflection so that the next LogFilePath
 * read behaves like a fresh start and moves the log aside. IncidentLog and
 * StaticMethods.AddException are then expected to write formatted lines to a new log. The packing
 * list test fills the shared static DataPointCollectionList and compares the exact CSV produced
 * from it.
 */
using System.IO;
using System.Reflection;
using Galmezo.BusinessLogic;
using Galmezo.Common;
using Galmezo.DiagReportPage;
using Logging;
using Xunit;

namespace Galmezo.Tests
{
    /// <summary>
    /// The program's log, and the packing list; with the helpers that the folders and the config
    /// upgrade rest on.
    /// </summary>
    public class LogAndPackingListTests
    {
        [Fact]
        public void LogOver5MBIsMovedToOldOnFirstReadAndIncidentLogLinesLandInLog()
        {
            string logPath = Path.Combine(StaticMethods.AppTempDirectory, StaticMethods.AssemblyName + ".log");
            // The file is one byte over the limit, which makes the first read move it aside.
            File.WriteAllBytes(logPath, new byte[GalmezoConstants.MaxLogFileSize + 1]);
            File.WriteAllText(logPath + ".old", "previous");
            // A new start: the log path has not been read yet.
            typeof(StaticMethods).GetField("mLogFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            // Reading the path is what triggers the size check and the move.
            Assert.Equal(logPath, StaticMethods.LogFilePath);

            Assert.False(File.Exists(logPath));
            // The oversized log replaces the old "previous" content of the .old file, shown by its
            // length matching the moved file.
            Assert.Equal(GalmezoConstants.MaxLogFileSize + 1, new FileInfo(logPath + ".old").Length);

            IncidentLog.AddInfo("Source1", "Info {0}", 1);
            IncidentLog.AddError("Source2", "Error {0}", 2);
            StaticMethods.AddException("Source3", new IOException("disk gone"));
            string[] lines = File.ReadAllLines(logPath);
            // Each line is a timestamp with milliseconds, the level in brackets, the source, and
            // the message with its arguments filled in.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[INFO\] Source1: Info 1$", lines[0]);
            Assert.Contains("[ERROR] Source2: Error 2", lines[1]);
            // An exception is logged as its full type name followed by its message.
            Assert.Contains("[EXCEPTION] Source3: System.IO.IOException: disk gone", lines[2]);
        }

        [Fact]
        public void PackingListQuotesPathAndMessageAndBracketsStatus()
        {
            // The list is static, so it is cleared first to drop entries left by other code.
            StaticMethods.DataPointCollectionList.Clear();
            StaticMethods.DataPointCollectionList.Add(new DataPointCollection { DataPath = @"C:\Reports\System\SystemInfo.xml", Status = DataCollectionStatus.COMPLETED, ErrorMsg = "", Duration = 120 });
            StaticMethods.DataPointCollectionList.Add(new DataPointCollection { DataPath = @"C:\Reports\a,b", Status = DataCollectionStatus.FAILED, ErrorMsg = "said \"no\"", Duration = 7 });

            // Path and message are quoted, with inner quotes doubled, so a comma in "a,b" stays
            // inside one field. Status is bracketed, duration is bare, and each row ends with a
            // line break.
            Assert.Equal(
                "DataPath,Status,ErrorMsg,Duration(ms)\r\n" +
                "\"C:\\Reports\\System\\SystemInfo.xml\",[COMPLETED],\"\",120\r\n" +
                "\"C:\\Reports\\a,b\",[FAILED],\"said \"\"no\"\"\",7\r\n",
                StaticMethods.GetPackingListCsvString().Replace(System.Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void CompareVersionComparesPartByPart()
        {
            // Parts are compared as numbers, so 10 beats 9. Missing parts count as zero, so "1.1"
            // equals "1.1.0", and "1.1" beats "1.0.5" at the second part.
            Assert.True(GalmezoUtility.CompareVersion("1.10", "1.9") > 0);
            Assert.True(GalmezoUtility.CompareVersion("1.1", "1.0.5") > 0);
            Assert.True(GalmezoUtility.CompareVersion("1.0", "1.1") < 0);
            Assert.Equal(0, GalmezoUtility.CompareVersion("1.1", "1.1.0"));
        }

        [Fact]
        public void CreateDirectoryMakesFolderOrReturnsFalseAndLogs()
        {
            string folder = Path.Combine(StaticMethods.AppTempDirectory, "made", "deep");
            Assert.True(GalmezoUtility.CreateDirectory(folder));
            Assert.True(Directory.Exists(folder));
            // A folder that already exists still counts as success.
            Assert.True(GalmezoUtility.CreateDirectory(folder));

            string file = Path.Combine(StaticMethods.AppTempDirectory, "a-file");
            File.WriteAllText(file, "");
            // A path below a file cannot be made, so the call returns false and writes "Cannot
            // create folder" with the path to the log.
            Assert.False(GalmezoUtility.CreateDirectory(Path.Combine(file, "sub")));
            Assert.Contains("Cannot create folder " + Path.Combine(file, "sub"), File.ReadAllText(StaticMethods.LogFilePath));
        }
    }
}
