/*
 * Keeps one state line per mail in a text file inside the mail's folder. Both public entry points
 * reduce their input to a folder and an id and then share one writer. That writer reads the file,
 * replaces the line for the id or appends a new one, and rewrites the whole file. The file-path
 * form takes the id from the mail file name; the IMAP form builds the folder below the
 * application's mail path from the account and the IMAP folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorsaVio.Functions
{
    /// <summary>
    /// schreibt den Zustand einer E-Mail als "[id]=state" in emailState.ifo ihres Ordners (gelesen von EMailGridObject._loadEMailState)
    /// </summary>
    public static class EMailStateHelper
    {
        /// <summary>
        /// Zustand anhand des Dateipfads (auch .eml.ext / .eml.html); die Ansicht liest ihn beim nächsten Aktualisieren (forDisplay)
        /// </summary>
        public static bool _setEmailStateInfo(string eMailFilePath, MailManager.EMailState eMailState, bool forDisplay = false)
        {
            if (string.IsNullOrWhiteSpace(eMailFilePath))
            {
                return false;
            }
            string filePath = IO._getRealPath(eMailFilePath.Trim());
            // The suffixes are checked in this order and each is removed at most once. For
            // example, 'x.eml.html' becomes 'x.eml' and the id becomes 'x'. 'x.eml.htm' works too,
            // because '.html' does not match it.
            foreach (string extension in new[] { ".ext", ".html", ".htm" })
            {
                if (filePath.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                {
                    filePath = filePath.Substring(0, filePath.Length - extension.Length);
                }
            }
            return _writeEmailStateInfo(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath), eMailState);
        }

        /// <summary>
        /// Zustand anhand des IMAP-Ordners, der ID (UID) und des Kontos
        /// </summary>
        public static bool _setEmailStateInfo(string imapFolderName, string eMailID, string eMailAccountAddress, MailManager.EMailState eMailState)
        {
            // '/' in IMAP folder names becomes '\\', so 'INBOX/Work' maps to a nested folder. A
            // null folder name or account throws here, outside the writer's try.
            return _writeEmailStateInfo(Path.Combine(RunTime.__applicationEMailPath, eMailAccountAddress, imapFolderName.Replace("/", "\\")), eMailID, eMailState);
        }

        private static bool _writeEmailStateInfo(string eMailFolder, string eMailID, MailManager.EMailState eMailState)
        {
            bool result = false;
            try
            {
                // Nothing is written when the folder does not exist; the result stays false.
                if (!string.IsNullOrEmpty(eMailFolder) && !string.IsNullOrEmpty(eMailID) && IO._existFolder(eMailFolder))
                {
                    string stateFilePath = Path.Combine(eMailFolder, "emailState.ifo");
                    // A null read counts as an empty file. Blank lines are dropped, so the rewrite
                    // removes them.
                    List<string> lines = (IO._getFileStream(stateFilePath) ?? "").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The match is case-insensitive on the bracketed id followed by '=', so
                    // '[12]=' does not match id '1'.
                    int index = lines.FindIndex(x => x.Trim().StartsWith("[" + eMailID.Trim() + "]=", StringComparison.OrdinalIgnoreCase));
                    // An existing line keeps its original key spelling and only the part after '='
                    // changes. For example, '[ab]=...' updated for id 'AB' to state S becomes
                    // '[ab]=S'.
                    string line = (index > -1 ? lines[index].Trim().Split('=')[0] : "[" + eMailID.Trim() + "]") + "=" + eMailState.ToString();
                    if (index > -1)
                    {
                        lines[index] = line;
                    }
                    else
                    {
                        lines.Add(line);
                    }
                    // The whole file is rewritten with a trailing newline, and the result is
                    // whatever the write reports.
                    result = IO._createTextFile(stateFilePath, string.Join(Environment.NewLine, lines) + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailStateHelper", "_writeEmailStateInfo", ex);
            }
            return result;
        }
    }
}
