using System;
using System.Globalization;
using System.IO;
using Galmezo.Common;

namespace Logging
{
    /// <summary>
    /// The program's log: each call appends one timestamped line, with level, source and message,
    /// to StaticMethods.LogFilePath. Calls from several threads are written one at a time.
    /// </summary>
    internal static class IncidentLog
    {
        private static object mLogLock = new object();

        internal static void AddInfo(object source, string format, params object[] args)
        {
            Write("INFO", source, string.Format(format, args));
        }

        internal static void AddVerbose(object source, string format, params object[] args)
        {
            Write("VERBOSE", source, string.Format(format, args));
        }

        internal static void AddError(object source, string format, params object[] args)
        {
            Write("ERROR", source, string.Format(format, args));
        }

        internal static void AddException(object source, Exception exception)
        {
            Write("EXCEPTION", source, exception.ToString());
        }

        private static void Write(string level, object source, string message)
        {
            string line = string.Format("{0} [{1}] {2}: {3}{4}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), level, source, message, Environment.NewLine);
            lock (mLogLock)
            {
                try
                {
                    File.AppendAllText(StaticMethods.LogFilePath, line);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not stop the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
