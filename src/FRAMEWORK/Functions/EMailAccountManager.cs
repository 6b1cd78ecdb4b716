/*
 * Keeps e-mail account settings as '|'-separated lines in one encrypted file and reads them back
 * as EMailAccount objects. Every call reloads and decrypts the whole file through _loadLines.
 * _addEMailAccount rewrites the file after dropping any line for the same address.
 * _loadEMailAccount filters what _loadAllEMailAccounts returns; that method parses each line by
 * field position, raises weak SSL settings to TLS 1.2 and sorts the accounts. Exceptions inside
 * the try blocks are logged and give false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Speichert die Konten als Zeilen von EMailAccount._save in EMailAccounts.cfg (ganze Datei verschlüsselt, eine Zeile je Adresse)
    /// </summary>
    public class EMailAccountManager
    {
        /// <summary>
        /// The path is rebuilt on each access, so it follows the current
        /// RunTime.__applicationEMailPath.
        /// </summary>
        private static string __accountFilePath { get { return Path.Combine(RunTime.__applicationEMailPath, "EMailAccounts.cfg"); } }

        private static List<string> _loadLines()
        {
            string fileText = Crypt._deCryptJalsaVelMAILData(IO._getFileStream(__accountFilePath));
            // A null decryption result counts as an empty file. RemoveEmptyEntries drops blank
            // lines, so an empty file gives no accounts.
            return (fileText ?? "").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public bool _addEMailAccount(string eMailAddress, string eMailAccountLine)
        {
            bool result = false;
            try
            {
                List<string> lines = _loadLines();
                // Old lines for the address are matched on their trimmed first field, ignoring
                // case, so saving an address again replaces it instead of duplicating it. The new
                // line is appended exactly as given.
                lines.RemoveAll(x => x.Split('|')[0].Trim().Equals(eMailAddress.Trim(), StringComparison.OrdinalIgnoreCase));
                lines.Add(eMailAccountLine);
                IO._createFolder(RunTime.__applicationEMailPath);
                // All lines are joined and encrypted as one block, so each save rewrites every
                // account.
                result = IO._createTextFile(__accountFilePath, Crypt._enCryptJalsaVelMailData(string.Join(Environment.NewLine, lines)));
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailAccountManager", "_addEMailAccount", ex);
            }
            return result;
        }

        public EMailAccount _loadEMailAccount(string eMailAddress)
        {
            // A null address or no match gives null. The stored address is compared as it is,
            // while only the argument is trimmed.
            return _loadAllEMailAccounts().FirstOrDefault(x => eMailAddress != null && x.__eMailAddress.Equals(eMailAddress.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public List<EMailAccount> _loadAllEMailAccounts()
        {
            List<EMailAccount> result = new List<EMailAccount>();
            try
            {
                foreach (string line in _loadLines())
                {
                    string[] values = line.Split('|');
                    // Only lines with at least 21 fields (indexes 0 to 20) are read. Shorter lines
                    // are skipped without logging.
                    if (values.Length > 20)
                    {
                        SslProtocols sslIn, sslOut;
                        // A failed TryParse leaves 0 (SslProtocols.None). The stored text "AUTO
                        // Ssl/Tls" is first renamed to the enum name Default.
                        Enum.TryParse(values[10].Replace("AUTO Ssl/Tls", "Default"), out sslIn);
                        Enum.TryParse(values[11].Replace("AUTO Ssl/Tls", "Default"), out sslOut);
                        // Default, Ssl2 und Ssl3 lassen veraltete Protokolle zu: wie beim Webservice TLS 1.2
                        if ((sslIn & (SslProtocols.Ssl2 | SslProtocols.Ssl3)) != 0) sslIn = SslProtocols.Tls12;
                        // SslProtocols.Default is Ssl3|Tls, so it also hits this mask. For
                        // example, "AUTO Ssl/Tls" ends up as Tls12, while None or Tls11 pass
                        // unchanged.
                        if ((sslOut & (SslProtocols.Ssl2 | SslProtocols.Ssl3)) != 0) sslOut = SslProtocols.Tls12;
                        // Any field 9 other than exactly "POP3" means IMAP. Fields 21 and 22 are
                        // read only when there are at least 23 fields, so lines with 21 or 22
                        // fields get false for both. Field 17 holds DateTime ticks. A non-numeric
                        // value there throws and ends the loop, and the accounts parsed so far are
                        // returned unsorted.
                        result.Add(new EMailAccount()
                        {
                            __eMailAddress = values[0],
                            __accountName = values[1],
                            __serverIncoming = values[2],
                            __serverOutgoing = values[3],
                            __userName = values[4],
                            __password = values[5],
                            __autoConfig = Format._convertToBool(values[6]),
                            __serverIncomingPort = Format._convertToInt(values[7]),
                            __serverOutgoingPort = Format._convertToInt(values[8]),
                            __connectionType = values[9] == "POP3" ? EMailAccount.ConnectionType.POP3 : EMailAccount.ConnectionType.IMAP,
                            __serverIncomingSSLTLS = sslIn,
                            __serverOutgoingSSLTLS = sslOut,
                            __inActive = Format._convertToBool(values[12]),
                            __deleteOnlyLocal = Format._convertToBool(values[13]),
                            __eMailAddressAlias = values[14],
                            __OAuthAccessToken = Crypt._deCryptJalsaVelMAILData(values[15]),
                            __OAuthRefreshToken = Crypt._deCryptJalsaVelMAILData(values[16]),
                            __OAuthTokenTimeout = new DateTime(Convert.ToInt64(values[17])),
                            __OAuthIdToken = Crypt._deCryptJalsaVelMAILData(values[18]),
                            __position = Format._convertToInt(values[19]),
                            __pauseInBox = Format._convertToBool(values[20]),
                            __serverIncomingSTARTTLS = values.Length > 22 && Format._convertToBool(values[21]),
                            __serverOutgoingSTARTTLS = values.Length > 22 && Format._convertToBool(values[22])
                        });
                    }
                }
                // OrderBy is stable, so accounts with equal positions keep their file order.
                result = result.OrderBy(x => x.__position).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailAccountManager", "_loadAllEMailAccounts", ex);
            }
            return result;
        }
    }
}
