/*
 * Writes timestamped lines tagged INFO or ERROR to the console and appends them to JdeExporter.log
 * in the application's base directory, with every public method going through WriteLine.
 */
using System;
using System.IO;

namespace Common.Helpers
{
    public static class LoggingHelper
    {
        private static readonly string LogFilePath = Path.Combine(AppContext.BaseDirectory, "JdeExporter.log");

        /// <summary>
        /// Message is a composite format string, so a stray brace or too few Args makes
        /// string.Format throw FormatException; LogError passes its text through unformatted.
        /// </summary>
        public static void LogMessage(string Message, params object[] Args)
        {
            WriteLine("INFO", string.Format(Message, Args));
        }

        public static void LogError(string Message)
        {
            WriteLine("ERROR", Message);
        }

        public static void LogException(Exception Ex)
        {
            WriteLine("ERROR", Ex.ToString());
        }

        private static void WriteLine(string Level, string Message)
        {
            // Local time, to the second, then the level in brackets; AppendAllText creates the
            // file if missing and reopens it for each line.
            string Line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, Level, Message);
            Console.WriteLine(Line);
            File.AppendAllText(LogFilePath, Line + Environment.NewLine);
        }
    }
}
