/*
 * Records the outcome of an account's last connection attempt. EMailAccountHelper._saveState
 * writes it as JSON into a subfolder named after the address, replacing the previous file. A null
 * state or an address that fails validation gives false without writing anything, and exceptions
 * are logged and also give false.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Ergebnis der letzten Verbindung eines Kontos
    /// </summary>
    public class EMailAccountState
    {
        public enum State
        {
            Init,
            OK,
            Error
        }

        public DateTime __creationDateTime { get; set; }
        public string __eMailAccountAddress { get; set; }
        public State __state { get; set; }
        public string __errorDescription { get; set; }
    }

    public static class EMailAccountHelper
    {
        /// <summary>
        /// schreibt den Zustand als JSON nach EMails\<Adresse>\accountstate.ifo (wird jedes Mal überschrieben)
        /// </summary>
        public static bool _saveState(EMailAccountState eMailAccountState)
        {
            bool result = false;
            try
            {
                // The address is used as a folder name, so it must pass Validation._isValidEmail
                // before it becomes part of the path.
                if (eMailAccountState != null && Validation._isValidEmail(eMailAccountState.__eMailAccountAddress))
                {
                    string folderPath = Path.Combine(RunTime.__applicationEMailPath, eMailAccountState.__eMailAccountAddress);
                    IO._createFolder(folderPath);
                    result = IO._createTextFile(Path.Combine(folderPath, "accountstate.ifo"), JsonConvert.SerializeObject(eMailAccountState));
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailAccountHelper", "_saveState", ex);
            }
            return result;
        }
    }
}
