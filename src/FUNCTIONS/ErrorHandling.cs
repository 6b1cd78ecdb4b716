/*
 * Records the given exception for later inspection and appends one line per call to a per-day log
 * file under RunTime's log folder. Every failure inside logging is swallowed, so callers can use
 * it from their own catch blocks.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DorsaVio.Functions
{
    public static class ErrorHandling
    {
        public static Exception __latestException { get; set; }

        // Schreibt eine Zeile je Fehler in Logfiles\<Datum>.log; wirft selbst nie (auch nicht, wenn RunTime nicht geladen werden kann)
        public static void _writeToLogFile(string className, string method, Exception ex)
        {
            try
            {
                if (ex != null)
                {
                    __latestException = ex;
                }
                string logFilePath = _getLogFilePath();
                Directory.CreateDirectory(logFilePath);
                File.AppendAllText(Path.Combine(logFilePath, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), DateTimes._getFormatDateTime() + " " + className + "." + method + ": " + (ex == null ? "" : ex.ToString().Replace(Environment.NewLine, " ")) + Environment.NewLine);
            }
            catch { }
        }

        /// <summary>
        /// Kept out of line so that touching RunTime, and any failure to load or initialise that
        /// type, happens while this method runs inside the caller's try block, not when the caller
        /// is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string _getLogFilePath()
        {
            return RunTime.__applicationLogFilePath;
        }
    }
}
