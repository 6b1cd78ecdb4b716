/*
 * Wraps two operating-system calls: opening a file or URL through the shell, and reading the
 * baseboard serial number through WMI. Both log exceptions and return false or an empty string
 * instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace DorsaVio.Functions
{
    public static class SystemFunctionsHelper
    {
        // Öffnet Datei oder URL über die Shell
        public static bool _execute(string fileOrUrl, string arguments = null, ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal, bool waitForExit = false)
        {
            bool result = false;
            try
            {
                // UseShellExecute opens documents and URLs in their associated program.
                // Process.Start can return null when it starts no new process, and that still
                // counts as success here.
                Process process = Process.Start(new ProcessStartInfo(fileOrUrl, arguments ?? "") { UseShellExecute = true, WindowStyle = windowStyle });
                if (waitForExit && process != null)
                {
                    process.WaitForExit();
                }
                if (process != null) { process.Dispose(); }
                result = true;
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("SystemFunctionsHelper", "_execute", ex);
            }
            return result;
        }

        public static string _getMotherBoardID()
        {
            string result = "";
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                {
                    // Only the first board returned is used. If there is none, the result stays
                    // empty.
                    foreach (ManagementBaseObject board in searcher.Get())
                    {
                        result = Convert.ToString(board["SerialNumber"]).Trim();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("SystemFunctionsHelper", "_getMotherBoardID", ex);
            }
            return result;
        }
    }
}
