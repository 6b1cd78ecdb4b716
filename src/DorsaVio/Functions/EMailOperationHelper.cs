/*
 * Loads, saves, deletes, restores, marks and splits mails kept as .eml files, usually under
 * RunTime.__applicationEMailPath in one folder per account address, often beside a .eml.ext
 * sidecar of key|value lines. Loading turns files into EMailGridObject entries: it reads the
 * sidecar when present and the .eml otherwise. Those entries are shared through
 * RunTime.__eMailGridObjectsCache, so later loads and _updateEMailGridObjectsCache work on the
 * same instances. Delete, restore and mark operations do not touch the files themselves; they pass
 * paths to TaskHelper._createTask and set a display state through EMailStateHelper, and the batch
 * variants join paths into one '#'-separated string. Size splitting wraps file pieces into
 * numbered carrier mails, and merging rebuilds the file from a folder of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Microsoft.Web.WebView2.Core;
using FRAMEWORK.Global;
using CYDANO.XAML;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Has no fields of its own; all shared state lives in RunTime (mail root path, grid object
    /// cache, browser control, config and language managers). Calls made from different screens
    /// therefore read and change the same cache and settings.
    /// </summary>
    public static class EMailOperationHelper
    {
        #region ---------- *** Load EMails *** ----------

        /// <summary>
        /// loads all eml files from the given folder
        /// </summary>
        public static List<EMailGridObject> _loadLocalEMails(string eMailFolderName, EMailAccount eMailAccount, int hideEMailsOlderThanMonths, bool isOfflineFolder, bool loadEMailText = false)
        {
            // Returns newest-first grid objects for one folder. The list is empty when the folder
            // name is empty, when the folder holds no .eml files, or when an exception occurs
            // before the first entry; entries gathered before a later failure are still returned.
            List<EMailGridObject> eMailItemSourceList = new List<EMailGridObject>();
            try
            {
                if (!string.IsNullOrEmpty(eMailFolderName))
                {
                    // eMailFolderName kann auch eine kompletter Ordnerpfad sein
                    string eMailFolderPath = string.Empty;
                    // With an account whose address is valid, the folder name is resolved under
                    // that account's folder. Without one, the name is used as given, so such
                    // callers must pass a full path.
                    if (eMailAccount != null && Validation._isValidEmail(eMailAccount.__eMailAddress))
                    {
                        // A name that already begins with the mail root (compared trimmed and
                        // case-insensitive) is taken as a full path. This way a path returned by
                        // an earlier call does not get the root prefixed a second time.
                        if (!eMailFolderName.Trim().ToLower().StartsWith(RunTime.__applicationEMailPath.Trim().ToLower()))
                        {
                            eMailFolderPath = RunTime.__applicationEMailPath;
                            // The account address becomes a folder level: for account address A
                            // and folder name INBOX/Archive, the path ends as root\A\INBOX\Archive
                            // after the separator cleanup below.
                            eMailFolderPath = Path.Combine(eMailFolderPath, eMailAccount.__eMailAddress + "\\" + eMailFolderName);
                            // Forward slashes become backslashes and a doubled backslash collapses
                            // to one, so folder names written with either separator map to the
                            // same Windows path.
                            eMailFolderPath = eMailFolderPath.Replace("/", "\\").Replace("\\\\", "\\");
                        }
                        else
                        {
                            eMailFolderPath = eMailFolderName;
                        }
                    }
                    else
                    {
                        eMailFolderPath = eMailFolderName;
                    }

                    // erstelle den Ordner falls er nicht existiert
                    IO._createFolder(eMailFolderPath, true);

                    // _getLocalEMails lists top-level .eml files only and may narrow them by age;
                    // a null result means listing failed and was already logged there.
                    FileInfo[] eMailFiles = EMailOperationHelper._getLocalEMails(eMailFolderPath, hideEMailsOlderThanMonths);
                    if (eMailFiles != null && eMailFiles.Length > 0)
                    {
                        // order mal nach erstell-Datum
                        eMailFiles = eMailFiles.OrderByDescending(t => t.CreationTime).ToArray();

                        // Each file is matched against the shared cache by full path, ignoring
                        // case. An object built in an earlier load is reused together with any
                        // values set on it since.
                        foreach (FileInfo localEMail in eMailFiles)
                        {
                            // suche bereits vorhandene EMails im Cache und nimm die vorhandene ohne sie neu von der Platte zu laden
                            EMailGridObject eMailGridObject = null;
                            if (RunTime.__eMailGridObjectsCache != null && RunTime.__eMailGridObjectsCache.Count > 0)
                            {
                                try
                                {
                                    // The lookup has its own try so that a failure here only leads
                                    // to a fresh load from disk instead of aborting the whole
                                    // folder.
                                    eMailGridObject = RunTime.__eMailGridObjectsCache.Where(x => x.__eMailFilePath != null && x.__eMailFilePath.Equals(localEMail.FullName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                }
                                catch
                                {
                                    eMailGridObject = null;
                                }
                            }

                            // eMail ist noch nicht im Cache
                            if (eMailGridObject == null)
                            {
                                eMailGridObject = new EMailGridObject();
                                // The .ext sidecar written by _createEMailExtension is preferred,
                                // since it holds the grid fields as plain key|value lines. Only
                                // when it is missing is the .eml itself parsed, with
                                // isOfflineFolder and loadEMailText passed through.
                                if (IO._existFile(localEMail.FullName + ".ext"))
                                {
                                    eMailGridObject._loadFromEXT(localEMail.FullName + ".ext");
                                }
                                else
                                {
                                    eMailGridObject._loadFromEML(localEMail.FullName, isOfflineFolder, loadEMailText);
                                }
                                if (eMailGridObject != null)
                                {
                                    // Dates before 1980 are treated as missing and replaced by the
                                    // file's creation time. For example, a send date left at
                                    // DateTime.MinValue becomes the time the .eml file was
                                    // created.
                                    if (eMailGridObject.__receiveDate < new DateTime(1980, 1, 1))
                                    {
                                        eMailGridObject.__receiveDate = localEMail.CreationTime;
                                    }
                                    if (eMailGridObject.__sendDate < new DateTime(1980, 1, 1))
                                    {
                                        eMailGridObject.__sendDate = localEMail.CreationTime;
                                    }
                                    // New objects enter the cache before being returned, so the
                                    // next load of this folder, or a date-range load covering it,
                                    // finds them by path instead of reading the file again.
                                    RunTime.__eMailGridObjectsCache.Add(eMailGridObject);
                                }
                            }

                            if (eMailGridObject != null)
                            {
                                eMailItemSourceList.Add(eMailGridObject);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; a caller sees a failed load as a short or
                // empty list.
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_loadLocalEMails", ex);
            }
            return eMailItemSourceList;
        }

        public static IMail _loadLocalLatestEMail(string eMailFolderPath)
        {
            // Returns the parsed mail whose file has the newest creation time among the folder's
            // top-level .eml files. Returns null when the path is empty or missing, the folder has
            // no .eml file, or parsing throws.
            IMail eMail = null;
            try
            {
                if (!string.IsNullOrEmpty(eMailFolderPath) && IO._existFolder(eMailFolderPath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(eMailFolderPath);
                    FileInfo[] eMailFiles = directoryInfo.GetFiles("*.eml", SearchOption.TopDirectoryOnly);
                    if (eMailFiles != null && eMailFiles.Length > 0)
                    {
                        // order mal nach erstell-Datum
                        eMailFiles = eMailFiles.OrderByDescending(t => t.CreationTime).ToArray();

                        // Only the first entry after the descending sort is parsed; file names and
                        // header dates play no part in choosing it.
                        MailBuilder builder = new MailBuilder();
                        eMail = builder.CreateFromEmlFile(eMailFiles[0].FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_loadLocalLatestEMail", ex);
            }
            return eMail;
        }

        /// <summary>
        /// loads all eml files below the given folder created within the given period
        /// </summary>
        public static List<EMailGridObject> _loadLocalEMails(string eMailFolderPath, ProgressBarDialog progressBar, DateTime startDate, DateTime endDate, bool isOfflineFolder, bool loadEMailText = false)
        {
            // Unlike the overload above, this one takes a full folder path, includes .eml files
            // from every subfolder and does not create the folder. The cache lookup, sidecar
            // preference and date fallbacks work the same way.
            List<EMailGridObject> eMailItemSourceList = new List<EMailGridObject>();
            int progressBarStepInc = 0;
            int progressBarValue = 0;
            try
            {
                if (!string.IsNullOrEmpty(eMailFolderPath) && Directory.Exists(eMailFolderPath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(eMailFolderPath);
                    FileInfo[] eMailFiles = directoryInfo.GetFiles("*.eml", SearchOption.AllDirectories);
                    if (eMailFiles != null && eMailFiles.Length > 0)
                    {
                        // The range is inclusive at both ends and applies to file creation time,
                        // not to header dates. When no file falls inside it, the filter is skipped
                        // and every file is loaded, so a range matching nothing returns the whole
                        // folder tree rather than an empty list.
                        if (eMailFiles.Where(t => t.CreationTime >= startDate && t.CreationTime <= endDate).Any())
                        {
                            eMailFiles = eMailFiles.Where(t => t.CreationTime >= startDate && t.CreationTime <= endDate).ToArray();
                        }

                        // order mal nach erstell-Datum
                        eMailFiles = eMailFiles.OrderByDescending(t => t.CreationTime).ToArray();

                        foreach (FileInfo localEMail in eMailFiles)
                        {
                            if (progressBar != null)
                            {
                                progressBarStepInc++;
                                // The percentage uses integer division: with 8 files the bar reads
                                // 12, 25, 37 and so on up to 100 on the last file.
                                progressBarValue = (progressBarStepInc * 100) / eMailFiles.Length;
                                progressBar._setProgressBarValue(null, null, progressBarValue);
                            }

                            // suche bereits vorhandene EMails im Cache und nimm die vorhandene ohne sie neu von der Platte zu laden
                            EMailGridObject eMailGridObject = RunTime.__eMailGridObjectsCache.Where(x => x.__eMailFilePath != null && x.__eMailFilePath.Equals(localEMail.FullName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                            // eMail ist noch nicht im Cache
                            if (eMailGridObject == null)
                            {
                                // Same load order as the folder overload: sidecar first, then the
                                // .eml, followed by the pre-1980 date fallback and insertion into
                                // the shared cache.
                                eMailGridObject = new EMailGridObject();
                                if (IO._existFile(localEMail.FullName + ".ext"))
                                {
                                    eMailGridObject._loadFromEXT(localEMail.FullName + ".ext");
                                }
                                else
                                {
                                    eMailGridObject._loadFromEML(localEMail.FullName, isOfflineFolder, loadEMailText);
                                }
                                if (eMailGridObject != null)
                                {
                                    if (eMailGridObject.__receiveDate < new DateTime(1980, 1, 1))
                                    {
                                        eMailGridObject.__receiveDate = localEMail.CreationTime;
                                    }
                                    if (eMailGridObject.__sendDate < new DateTime(1980, 1, 1))
                                    {
                                        eMailGridObject.__sendDate = localEMail.CreationTime;
                                    }
                                    RunTime.__eMailGridObjectsCache.Add(eMailGridObject);
                                }
                            }

                            if (eMailGridObject != null)
                            {
                                eMailItemSourceList.Add(eMailGridObject);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the same method name as the other overload, so a log entry does not
                // say which overload failed.
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_loadLocalEMails", ex);
            }
            return eMailItemSourceList;
        }

        /// <summary>
        /// loads the E-Mail from the given path
        /// </summary>
        public static IMail _loadEMail(string eMailFilePath)
        {
            // Parses one message into a Limilabs IMail. Returns null for an empty path, for the
            // browser's empty page address about:blank, for a missing file or when parsing throws.
            IMail eMail = null;
            try
            {
                if (!string.IsNullOrEmpty(eMailFilePath) && eMailFilePath != "about:blank")
                {
                    // Callers may pass the sidecar path; replacing .eml.ext maps it back to the
                    // message it describes, so x.eml.ext becomes x.eml. Surrounding whitespace is
                    // trimmed first.
                    eMailFilePath = eMailFilePath.Trim().Replace(".eml.ext", ".eml");

                    if (IO._existFile(eMailFilePath))
                    {
                        MailBuilder builder = new MailBuilder();
                        // The whole file is read into memory and parsed from the bytes, so a large
                        // message is held in full while parsing.
                        eMail = builder.CreateFromEml(File.ReadAllBytes(eMailFilePath));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_loadEMail", ex);
            }
            return eMail;
        }
        /// <summary>
        /// loads the E-Mail attachments and deassemble data information
        /// </summary>
        public static List<string> _loadEMailAttachments(string eMailFilePath)
        {
            // Saves each named attachment of a message to disk and returns the saved paths. An
            // empty list means no message, no attachments or an error; paths handled before an
            // error are still returned.
            List<string> attachments = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(eMailFilePath) && IO._existFile(eMailFilePath))
                {
                    // The path is lower-cased before it is read, so the directory part of every
                    // returned attachment path is lower-case as well.
                    eMailFilePath = eMailFilePath.Trim().ToLower().Replace(".eml.ext", ".eml");

                    MailBuilder builder = new MailBuilder();
                    IMail eMail = builder.CreateFromEml(File.ReadAllBytes(eMailFilePath));
                    if (eMail != null && eMail.Attachments != null && eMail.Attachments.Count > 0)
                    {
                        string eMailAttachmentPath = Path.GetDirectoryName(eMailFilePath);

                        foreach (Limilabs.Mail.MIME.MimeData eMailAttachment in eMail.Attachments)
                        {
                            // Attachments without a safe file name and those whose name ends in
                            // .dat are skipped and do not appear in the result.
                            if (!string.IsNullOrEmpty(eMailAttachment.SafeFileName) && !eMailAttachment.SafeFileName.EndsWith(".dat"))
                            {
                                // bei bekommen des Attachments muss die MessageID verwendet werden suche eMail.MessageID
                                eMailAttachmentPath = Path.Combine(Path.GetDirectoryName(eMailFilePath), "__" + Format._removeInvalidChars(eMail.MessageID, Path.GetInvalidFileNameChars()) + "\\" + eMailAttachment.SafeFileName);
                                // Attachments go into a folder named by two underscores plus the
                                // Message-ID, stripped of characters that are invalid in file
                                // names, next to the .eml. Each message's attachments are thus
                                // kept apart, and the same message always maps to the same folder.
                                eMailAttachmentPath = eMailAttachmentPath.Replace("/", "\\").Replace("\\\\", "\\");
                                IO._createFolder(Path.GetDirectoryName(eMailAttachmentPath), true);
                                // An existing file of the same name is not overwritten but is
                                // still listed. Repeated calls therefore reuse earlier saves, and
                                // two same-named attachments of one message end up as one file.
                                if (!IO._existFile(eMailAttachmentPath))
                                {
                                    eMailAttachment.Save(eMailAttachmentPath);
                                }
                                attachments.Add(eMailAttachmentPath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_loadEMailAttachments", ex);
            }
            return attachments;
        }

        /// <summary>
        /// create the EMail Extension File
        /// </summary>
        public static bool _createEMailExtension(string eMailFilePath)
        {
            // Builds the .eml.ext sidecar that the loaders prefer. It parses the .eml, derives
            // grid fields with fallbacks and writes them as key|value lines to the message path
            // plus .ext. Returns the result of writing the file, or false when the path is null or
            // missing, parsing gives null, or anything throws.
            bool result = false;
            try
            {
                if (eMailFilePath != null && IO._existFile(eMailFilePath))
                {
                    MailBuilder builder = new MailBuilder();
                    IMail eMail = builder.CreateFromEmlFile(eMailFilePath);
                    if (eMail != null)
                    {
                        EMailGridObject eMailGridObject = new EMailGridObject();

                        // default set for date
                        FileInfo localEMail = new FileInfo(eMailFilePath);


                        // The file's creation time is the default for both dates and is replaced
                        // only when the matching header carries a value.
                        eMailGridObject.__messageID = eMail.MessageID;
                        eMailGridObject.__sendDate = localEMail.CreationTime;
                        if (eMail.Date != null)
                        {
                            eMailGridObject.__sendDate = (DateTime)eMail.Date;
                        }

                        eMailGridObject.__receiveDate = localEMail.CreationTime;
                        // The receive date comes from the first Received header only; any further
                        // Received headers are not examined.
                        if (eMail.Received != null && eMail.Received.Count > 0)
                        {
                            if (eMail.Received[0].Date != null)
                            {
                                eMailGridObject.__receiveDate = (DateTime)eMail.Received[0].Date;
                            }
                        }

                        eMailGridObject.__sender = "";
                        eMailGridObject.__senderName = "";
                        // The sender is the first plain mailbox in From. The fallbacks below use
                        // the first From entry of any kind and then the Sender header; when none
                        // has an address, both fields stay empty strings.
                        foreach (MailBox mailbox in eMail.From.OfType<MailBox>())
                        {
                            eMailGridObject.__sender = mailbox.Address;
                            eMailGridObject.__senderName = mailbox.Name;
                            break;
                        }
                        if (string.IsNullOrEmpty(eMailGridObject.__sender))
                        {
                            if (eMail.From != null && eMail.From.Count > 0 && eMail.From[0].Address != null)
                            {
                                eMailGridObject.__sender = eMail.From[0].Address;
                                eMailGridObject.__senderName = eMail.From[0].Name;
                            }
                            else if (eMail.Sender != null && eMail.Sender.Address != null)
                            {
                                eMailGridObject.__sender = eMail.Sender.Address;
                                eMailGridObject.__senderName = eMail.Sender.Name;
                            }
                        }

                        eMailGridObject.__receiver = "";
                        eMailGridObject.__receiverName = "";
                        // The receiver follows the same pattern: the first plain mailbox in To,
                        // with its local part standing in for a missing display name. Only that
                        // one recipient is recorded, even when there are several.
                        foreach (MailBox mailbox in eMail.To.OfType<MailBox>())
                        {
                            eMailGridObject.__receiver = mailbox.Address;
                            eMailGridObject.__receiverName = Format._replaceIsNullOrEmpty(mailbox.Name, mailbox.LocalPart);
                            break;
                        }
                        if (string.IsNullOrEmpty(eMailGridObject.__receiver))
                        {
                            // When To holds no plain mailbox, a first entry with a name, such as a
                            // group, is used: its first member mailbox if it has one, otherwise
                            // its readable rendering. Without such an entry, the final recipient
                            // of the first read receipt fills both receiver fields.
                            if (eMail.To != null && eMail.To.Count > 0 && eMail.To[0].Name != null)
                            {
                                if (eMail.To[0].GetMailboxes() != null && eMail.To[0].GetMailboxes().Count > 0)
                                {
                                    eMailGridObject.__receiver = eMail.To[0].GetMailboxes()[0].Address;
                                    eMailGridObject.__receiverName = eMail.To[0].GetMailboxes()[0].Name;
                                }
                                else
                                {
                                    eMailGridObject.__receiver = eMail.To[0].Render(HeaderRenderMode.Readable);
                                    eMailGridObject.__receiverName = eMail.To[0].Name;
                                }
                            }
                            else if (eMail.ReadReceipts != null && eMail.ReadReceipts.Count > 0)
                            {
                                // Lesebestätigung
                                eMailGridObject.__receiver = eMail.ReadReceipts[0].FinalRecipient;
                                eMailGridObject.__receiverName = eMail.ReadReceipts[0].FinalRecipient;
                            }
                        }

                        eMailGridObject.__subject = "";
                        if (eMail.Subject != null)
                        {
                            eMailGridObject.__subject = eMail.Subject;
                        }
                        eMailGridObject.__text = ""; // text is not used
                        try
                        {
                            // Any error while estimating the transport size falls back to 0
                            // instead of failing the whole sidecar.
                            eMailGridObject.__eMailSize = eMail.EstimateTransportSize();
                        }
                        catch
                        {
                            eMailGridObject.__eMailSize = 0;
                        }
                        if (eMail.NonVisuals != null)
                        {
                            // The attachment count is the number of non-visual parts; it keeps the
                            // object's default when NonVisuals is null.
                            eMailGridObject.__countAttachments = eMail.NonVisuals.Count;
                        }

                        // Dates whose year is more than 50 below the current year are treated as
                        // invalid and replaced by the file's creation time. Only years are
                        // compared, so a date whose year is exactly 50 below is kept.
                        if (eMailGridObject.__receiveDate.Year < (DateTime.Now.Year - 50) || eMailGridObject.__sendDate.Year < (DateTime.Now.Year - 50))
                        {
                            if (eMailGridObject.__receiveDate.Year < (DateTime.Now.Year - 50))
                            {
                                eMailGridObject.__receiveDate = localEMail.CreationTime;
                            }
                            if (eMailGridObject.__sendDate.Year < (DateTime.Now.Year - 50))
                            {
                                eMailGridObject.__sendDate = localEMail.CreationTime;
                            }
                        }

                        // The receive date is never left earlier than the send date: a mail sent
                        // at 10:05 with a Received stamp of 10:00 gets 10:05 as its receive date.
                        if (eMailGridObject.__receiveDate < eMailGridObject.__sendDate)
                        {
                            eMailGridObject.__receiveDate = eMailGridObject.__sendDate;
                        }

                        // Each line is key|value ended by Environment.NewLine, and values are
                        // written as they are. comment and highlightcolor start empty, and empty
                        // display names fall back to the address.
                        string eMailEXTInfo = "messageID" + "|" + eMailGridObject.__messageID + Environment.NewLine;
                        eMailEXTInfo += "sender" + "|" + eMailGridObject.__sender + Environment.NewLine;
                        eMailEXTInfo += "comment" + "|" + "" + Environment.NewLine;
                        eMailEXTInfo += "highlightcolor" + "|" + "" + Environment.NewLine;
                        eMailEXTInfo += "senderName" + "|" + Format._replaceIsNullOrEmpty(eMailGridObject.__senderName, eMailGridObject.__sender) + Environment.NewLine;
                        eMailEXTInfo += "receiver" + "|" + eMailGridObject.__receiver + Environment.NewLine;
                        eMailEXTInfo += "receiverName" + "|" + Format._replaceIsNullOrEmpty(eMailGridObject.__receiverName, eMailGridObject.__receiver) + Environment.NewLine;
                        eMailEXTInfo += "subject" + "|" + eMailGridObject.__subject + Environment.NewLine;
                        eMailEXTInfo += "sendDate" + "|" + DateTimes._getFormatDateTime(eMailGridObject.__sendDate) + Environment.NewLine;
                        eMailEXTInfo += "receiveDate" + "|" + DateTimes._getFormatDateTime(eMailGridObject.__receiveDate) + Environment.NewLine;
                        eMailEXTInfo += "eMailSize" + "|" + eMailGridObject.__eMailSize.ToString() + Environment.NewLine;
                        eMailEXTInfo += "attachments" + "|" + eMailGridObject.__countAttachments.ToString() + Environment.NewLine;
                        eMailEXTInfo += "answerEMailFilePath" + "|" + Format._replaceIsNullOrEmpty(eMailGridObject.__answerEMailFilePath, "") + Environment.NewLine;

                        // The sidecar sits beside the message as x.eml.ext, the name the loaders
                        // look for and _loadEMail maps back.
                        result = IO._createTextFile(eMailFilePath + ".ext", eMailEXTInfo, false, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_createEMailExtension", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// gets all local E-Mail Filenames
        /// </summary>
        public static List<string> _getLocalEMailUIDs(EMailAccount eMailAccount, string eMailFolderName, int excludeEMailsOlderThan = 0)
        {
            // Returns the file names without extension of the account folder's top-level .eml
            // files, newest first. The list is empty for a null account, an invalid address, an
            // empty folder name, no files or an error.
            List<string> eMailUIDs = new List<string>();
            try
            {

                if (eMailAccount != null && Validation._isValidEmail(eMailAccount.__eMailAddress) && !string.IsNullOrEmpty(eMailFolderName))
                {
                    // Builds the path the same way as _loadLocalEMails but without the full-path
                    // check, so the folder name must be relative to the account folder.
                    string eMailFolderUserPath = Path.Combine(RunTime.__applicationEMailPath, eMailAccount.__eMailAddress + "\\" + eMailFolderName).Replace(@"/", @"\").Replace(@"\\", @"\");

                    IO._createFolder(eMailFolderUserPath, true);

                    DirectoryInfo directoryInfo = new DirectoryInfo(eMailFolderUserPath);
                    FileInfo[] eMailFiles = directoryInfo.GetFiles("*.eml", SearchOption.TopDirectoryOnly);
                    if (eMailFiles != null && eMailFiles.Length > 0)
                    {
                        // With a positive month count, only files created after now minus that
                        // many months remain; 3 keeps the last three months. Unlike
                        // _getLocalEMails there is no keep-all fallback, so a folder with only
                        // older files yields an empty list.
                        if (excludeEMailsOlderThan > 0)
                        {
                            DateTime hideDate = DateTime.Now.AddMonths(0 - excludeEMailsOlderThan);
                            eMailFiles = eMailFiles.Where(t => t.CreationTime > hideDate).ToArray();
                        }

                        if (eMailFiles != null && eMailFiles.Length > 0)
                        {
                            // order mal nach erstell-Datum
                            eMailFiles = eMailFiles.OrderByDescending(t => t.CreationTime).ToArray();

                            // For a file 123.eml the entry is 123.
                            eMailUIDs = eMailFiles.Select(x => Path.GetFileNameWithoutExtension(x.FullName)).ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_getLocalEMailUIDs", ex);
            }
            return eMailUIDs;
        }
        #endregion
        #region ---------- *** Save E-Mails *** ----------
        /// <summary>
        /// saves the E-Mail, the E-Mail is interpreted (.eml.ext) and the underlying E-Mail (.eml) is saved.
        /// </summary>
        /// <param name="saveAsPDF">saves the displayed E-Mail as PDF instead</param>
        public static async void _saveEMail(bool saveAsPDF = false)
        {
            // Being async void, this cannot be awaited and its errors reach no caller. Exceptions
            // inside it, including those after the await, are caught and logged here.
            try
            {
                // The mail to save is the one shown in RunTime.__webBrowserNew, whose Tag holds
                // its file path. Nothing happens when the control or its Tag is missing, or when
                // the mapped file does not exist.
                if (RunTime.__webBrowserNew != null && RunTime.__webBrowserNew.Tag != null)
                {
                    string defaultFileName = string.Empty;
                    string eMailFileToPrint = RunTime.__webBrowserNew.Tag.ToString();

                    // remove the EXT
                    eMailFileToPrint = eMailFileToPrint.Replace(".eml.ext", ".eml");
                    // The browser may show the sidecar or an .html rendering; both map back to the
                    // underlying message, so x.eml.html becomes x.eml.
                    eMailFileToPrint = eMailFileToPrint.Replace(".eml.html", ".eml");

                    if (IO._existFile(eMailFileToPrint))
                    {
                        IMail eMail = EMailOperationHelper._loadEMail(eMailFileToPrint);
                        if (eMail != null && !string.IsNullOrEmpty(eMail.Subject))
                        {
                            // The subject becomes the suggested name after characters invalid in
                            // file names are removed and it is cut to 50 characters. An empty
                            // result falls back to the .eml file name.
                            defaultFileName = eMail.Subject;
                            if (defaultFileName != null)
                            {
                                defaultFileName = Format._removeInvalidChars(defaultFileName, Path.GetInvalidFileNameChars());
                                if (defaultFileName.Length > 50)
                                {
                                    defaultFileName = defaultFileName.Substring(0, 50);
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(defaultFileName))
                        {
                            defaultFileName = Path.GetFileName(eMailFileToPrint);
                        }

                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.FileName = defaultFileName;
                        // The default extension and the filter follow the source file, so a normal
                        // save offers only files with that extension; a PDF save changes just the
                        // filter.
                        saveFileDialog.DefaultExt = Path.GetExtension(eMailFileToPrint);
                        if (!saveAsPDF)
                        {
                            saveFileDialog.Filter = "EMail (" + Path.GetExtension(eMailFileToPrint) + ")|*" + Path.GetExtension(eMailFileToPrint);
                        }
                        else
                        {
                            saveFileDialog.Filter = "PDF (.pdf)|*.pdf";
                        }

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            if (!saveAsPDF)
                            {
                                // A normal save copies the stored .eml file as it is, without
                                // rebuilding the message.
                                IO._copyFile(eMailFileToPrint, saveFileDialog.FileName, true);
                            }
                            else
                            {
                                // The PDF comes from what the WebView2 control currently shows,
                                // not from the .eml file. It therefore matches the display; print
                                // settings come from the control's environment, with backgrounds
                                // enabled.
                                CoreWebView2PrintSettings Settings = RunTime.__webBrowserNew.CoreWebView2.Environment.CreatePrintSettings();
                                // Enable page background rendering for PDF print
                                Settings.ShouldPrintBackgrounds = true;
                                await RunTime.__webBrowserNew.CoreWebView2.PrintToPdfAsync(saveFileDialog.FileName, Settings);
                            }

                            // Success is judged only by whether the target file exists after the
                            // copy or print.
                            if (IO._existFile(saveFileDialog.FileName))
                            {
                                MessageBoxHelper._showMessageBox(RunTime.MessageBoxType.Information, "Achtung!", "VorgangErfolgreich", true, false);
                            }
                            else
                            {
                                MessageBoxHelper._showMessageBox(RunTime.MessageBoxType.Error, "Achtung!", "VorgangGescheitert", true, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_saveEMail", ex);
            }
        }
        #endregion
        #region ---------- *** Delete EMail *** ----------
        /// <summary>
        /// returns whether the question should be asked to delete the E-Mail
        /// </summary>
        public static bool _prepareDeleteEMail(string eMailFilePath)
        {
            // Decides whether a delete may go ahead. It asks the user when delete questions are
            // enabled in the config or when the path is in a Trash folder, and otherwise returns
            // true without asking. Returns false for an empty path, a refusal or an error.
            bool result = false;
            try
            {
                // soll E-Mail gelöscht werden
                if (!string.IsNullOrEmpty(eMailFilePath))
                {
                    string messageboxMessage = "Alle ausgewählten EMails jetzt löschen?";
                    // Deleting from Trash gets the stronger wording and always asks, whatever the
                    // config flag says.
                    bool isTrashFolder = EMailFolderHelper._getEMailFolderType(eMailFilePath) == MailManager.EMailFolderType.Trash ? true : false;
                    if (isTrashFolder)
                    {
                        messageboxMessage = "Alle ausgewählten EMails jetzt unwiderruflich löschen?";
                    }
                    if (RunTime._configManager.__questionDialogsEnableItemDeleteEMails | isTrashFolder)
                    {
                        // Only DialogResult.OK counts as consent; any other result leaves false.
                        if (MessageBoxHelper._showMessageBox(RunTime.MessageBoxType.Question, "Achtung!", messageboxMessage, true, true, "Ja", "Nein") == System.Windows.Forms.DialogResult.OK)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_prepareDeleteEMail", ex);
            }
            return result;
        }
        /// <summary>
        /// deletes the E-Mail
        /// </summary>
        public static bool _deleteEMail(string eMailFilePath)
        {
            // Routes one deletion to a task by folder type and marks it deleted for display only
            // when the task was created. Returns the task result, or false for an empty path, an
            // address that cannot be read from the path, or an error.
            bool result = false;
            try
            {
                // soll E-Mail gelöscht werden
                if (!string.IsNullOrEmpty(eMailFilePath))
                {
                    // The path is trimmed, lower-cased and mapped from .eml.ext or .eml.html to
                    // .eml, so the task and the state entry always get the lower-case .eml path.
                    eMailFilePath = eMailFilePath.Trim().ToLower().Replace(".eml.ext", ".eml");
                    eMailFilePath = eMailFilePath.Trim().ToLower().Replace(".eml.html", ".eml");

                    // The account address is taken from the path string itself, not from a
                    // parameter.
                    string eMailAddress = Format._getEMailAddressFromString(eMailFilePath);

                    // Local offline and favorites folders need no account and get
                    // DeleteFromLocalFolder with a null account. This check comes first, so those
                    // folders are handled even when their path contains an address.
                    if (EMailFolderHelper._getEMailFolderType(Path.GetDirectoryName(eMailFilePath)) == MailManager.EMailFolderType.LocalOffline || EMailFolderHelper._getEMailFolderType(Path.GetDirectoryName(eMailFilePath)) == MailManager.EMailFolderType.LocalFavorites)
                    {
                        // E-Mail Local löschen

                        // kopiere die EMail in den Delete-Ordner des Benutzers falls es keine trash Datei ist
                        result = TaskHelper._createTask(TaskHelper.Tasks.DeleteFromLocalFolder, null, new List<string> { eMailFilePath });
                        if (result)
                        {
                            // set as deleted state for display (in later with next refresh of view the E-Mail will be removed from the view)
                            EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Delete, true);
                        }
                    }
                    else if (Validation._isValidEmail(eMailAddress))
                    {
                        // Mail already in Trash is deleted with DeleteFromTrash. Mail in any other
                        // folder is moved with DeleteToTrash, which receives the source path and
                        // then the trash folder path.
                        if (EMailFolderHelper._getEMailFolderType(Path.GetDirectoryName(eMailFilePath)) == MailManager.EMailFolderType.Trash)
                        {
                            // E-Mail Server-Seitig löschen

                            // kopiere die E-Mail in den deleted-Ordner um es später endgültig loszuwerden
                            result = TaskHelper._createTask(TaskHelper.Tasks.DeleteFromTrash, eMailAddress, new List<string> { eMailFilePath });
                            if (result)
                            {
                                // set as deleted state for display (in later with next refresh of view the E-Mail will be removed from the view)
                                EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Delete, true);
                            }
                        }
                        else
                        {
                            string eMailTrashFolderPath = EMailFolderHelper._getEMailFolderTypeFilePath(Path.Combine(RunTime.__applicationEMailPath, eMailAddress), MailManager.EMailFolderType.Trash);
                            // When the account has no Trash folder, no task is created and the
                            // result stays false.
                            if (!string.IsNullOrEmpty(eMailTrashFolderPath))
                            {
                                // kopiere die E-Mail in den deleted-Ordner um es später endgültig loszuwerden
                                result = TaskHelper._createTask(TaskHelper.Tasks.DeleteToTrash, eMailAddress, new List<string> { eMailFilePath, eMailTrashFolderPath });
                                if (result)
                                {
                                    // set as deleted state for display (in later with next refresh of view the E-Mail will be removed from the view)
                                    EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Delete, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_deleteEMail", ex);
            }
            return result;
        }
        /// <summary>
        /// marks the E-Mails as deleted and queues one delete task for all of them
        /// </summary>
        public static bool _deleteEMails(List<string> eMailFilePaths)
        {
            // Marks every path as deleted at once, then creates one task for the whole group on a
            // background thread. It returns true as soon as that work is started, so task creation
            // results are not part of the return value. Returns false for a null or empty list, or
            // for an error before the background work starts.
            bool result = false;
            ProgressBarDialog progressbarDialog = null;
            string processedMail = RunTime._languageManager._getText("verarbeite EMail", true);
            try
            {
                if (eMailFilePaths != null && eMailFilePaths.Count > 0)
                {
                    string actionMessage = RunTime._languageManager._getText("EMailLöschen", true);
                    if (eMailFilePaths.Count > 1)
                    {
                        actionMessage = RunTime._languageManager._getText("EMailsLöschen", true);
                    }
                    TaskInfoHelper._setTaskInfoMessage(eMailFilePaths.Count.ToString(), actionMessage, TaskInfoMessage.MessageType.Information);

                    // The progress dialog appears only for more than four paths and only while the
                    // config flag for delete and copy pop-ups is on.
                    if (RunTime._configManager.__questionDialogsMailDeleteCopyPopUpDialog && eMailFilePaths.Count > 4)
                    {
                        progressbarDialog = MessageBoxHelper._showProgressBarDialog("Achtung!", "Bitte Warten", "Status", 0, false, null);
                        progressbarDialog._setProgressBarValue("Bitte Warten", processedMail, 10);
                        progressbarDialog.Show();
                        progressbarDialog.UpdateLayout();
                        progressbarDialog.BringIntoView();
                    }

                    string eMailFilePath = string.Empty;
                    string groupFilePath = "";
                    int processedMailCount = 0;

                    foreach (string filePath in eMailFilePaths)
                    {
                        processedMailCount++;
                        if (progressbarDialog != null)
                        {
                            // The text is prefixed with !! and reads, for example, 3 / 8, with
                            // value 37 from integer division.
                            progressbarDialog._setProgressBarValue(null, "!!" + processedMail + " " + processedMailCount.ToString() + " / " + eMailFilePaths.Count.ToString(), ((processedMailCount * 100) / eMailFilePaths.Count));
                        }

                        if (!string.IsNullOrEmpty(filePath))
                        {
                            // The first non-empty path is kept; its folder type and account decide
                            // the task for the whole group.
                            if (string.IsNullOrEmpty(eMailFilePath))
                            {
                                eMailFilePath = filePath;
                            }
                            // Paths are joined with a trailing #, so x.eml and y.eml become
                            // x.eml#y.eml#. The task receives this one string as its only path
                            // entry.
                            groupFilePath = groupFilePath + filePath + "#";

                            // set as deleted state/uread for display (in later with next refresh of view the E-Mail will be removed from the view)
                            EMailStateHelper._setEmailStateInfo(filePath, MailManager.EMailState.Delete, true);
                        }
                    }

                    // The dialog closes before the background work starts; the finally block also
                    // closes it if an exception skipped this step.
                    if (progressbarDialog != null)
                    {
                        progressbarDialog.Close();
                        progressbarDialog = null;
                    }

                    // The background work is not awaited, so its task creation can happen after
                    // this method returns, and exceptions thrown inside it are not caught by the
                    // surrounding try.
                    Task.Run(() =>
                    {
                        if (!string.IsNullOrEmpty(eMailFilePath))
                        {
                            eMailFilePath = eMailFilePath.Trim().ToLower().Replace(".eml.ext", ".eml");

                            MailManager.EMailFolderType eMailFolderType = EMailFolderHelper._getEMailFolderType(Path.GetDirectoryName(eMailFilePath));

                            if (eMailFolderType == MailManager.EMailFolderType.LocalOffline || eMailFolderType == MailManager.EMailFolderType.LocalFavorites)
                            {
                                // E-Mail Local löschen

                                // kopiere die EMail in den Delete-Ordner des Benutzers falls es keine trash Datei ist
                                TaskHelper._createTask(TaskHelper.Tasks.DeleteFromLocalFolder, null, new List<string> { groupFilePath });
                            }
                            else
                            {
                                string eMailAddress = Format._getEMailAddressFromString(eMailFilePath);
                                if (Validation._isValidEmail(eMailAddress))
                                {
                                    if (eMailFolderType == MailManager.EMailFolderType.Trash)
                                    {
                                        // E-Mail Server-Seitig löschen

                                        // kopiere die E-Mail in den deleted-Ordner um es später endgültig loszuwerden
                                        TaskHelper._createTask(TaskHelper.Tasks.DeleteFromTrash, eMailAddress, new List<string> { groupFilePath });
                                    }
                                    else
                                    {
                                        string eMailTrashFolderPath = EMailFolderHelper._getEMailFolderTypeFilePath(Path.Combine(RunTime.__applicationEMailPath, eMailAddress), MailManager.EMailFolderType.Trash);
                                        // Without a Trash folder for the account, no task is
                                        // created for the group.
                                        if (!string.IsNullOrEmpty(eMailTrashFolderPath))
                                        {
                                            TaskHelper.Tasks task = TaskHelper.Tasks.DeleteToTrash;
                                            // With the direct-delete setting, DeleteFromServer
                                            // replaces DeleteToTrash and gets the same two
                                            // arguments: the group string and the trash folder
                                            // path.
                                            if (RunTime._configManager.__deleteEMailDirectly)
                                            {
                                                task = TaskHelper.Tasks.DeleteFromServer;
                                            }

                                            // kopiere die E-Mail in den deleted-Ordner um es später endgültig loszuwerden, oder lösche die E-Mail sofort auf dem Server
                                            TaskHelper._createTask(task, eMailAddress, new List<string> { groupFilePath, eMailTrashFolderPath });
                                        }
                                    }
                                }
                            }
                        }
                    });
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_deleteEMails", ex);
            }
            finally
            {
                if (progressbarDialog != null)
                {
                    progressbarDialog.Close();
                    progressbarDialog = null;
                }
            }
            return result;
        }

        #endregion
        #region ---------- *** Restore EMails *** ----------

        /// <summary>
        /// restores the E-Mails from the deleted folder
        /// </summary>
        public static bool _restoreEMail(string eMailFilePath)
        {
            // Moves a mail from Trash or Spam back to the account's inbox by creating a DragDrop
            // task with the source path and the inbox folder. Returns that task's result, and
            // false for an empty path, an unreadable address, any other folder type or an error.
            bool result = false;
            string eMailAddress = null;
            string eMailInBoxFolderPath = null;
            try
            {
                // soll E-Mail wiederhergestellt werden
                if (!string.IsNullOrEmpty(eMailFilePath))
                {
                    eMailFilePath = eMailFilePath.Trim().ToLower().Replace(".eml.ext", ".eml");

                    eMailAddress = Format._getEMailAddressFromString(eMailFilePath);
                    if (Validation._isValidEmail(eMailAddress))
                    {
                        MailManager.EMailFolderType eMailFolderType = EMailFolderHelper._getEMailFolderType(Path.GetDirectoryName(eMailFilePath));

                        // E-Mail wiederherstellen
                        if (eMailFolderType == MailManager.EMailFolderType.Trash || eMailFolderType == MailManager.EMailFolderType.Spam)
                        {
                            // ermittle den Ordner für die EMails
                            eMailInBoxFolderPath = EMailFolderHelper._getEMailFolderTypeFilePath(Path.Combine(RunTime.__applicationEMailPath, eMailAddress), MailManager.EMailFolderType.InBox);

                            // verschiebe die E-Mail zurück in den Posteingang
                            result = TaskHelper._createTask(TaskHelper.Tasks.DragDrop, eMailAddress, new List<string> { eMailFilePath, eMailInBoxFolderPath });
                            if (result)
                            {
                                // EMail wird schon in RestEMail Task als delete=restore markiert um die Anzeige ,in der zukunft, der EMail coloriert wird
                                EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Delete, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_restoreEMail", ex);
            }
            return result;
        }
        #endregion
        #region ---------- *** Mark EMails *** ----------

        /// <summary>
        /// marks the E-Mail as read or unread
        /// </summary>
        public static bool _markEMailAsRead(string eMailFilePath, bool unRead = false)
        {
            // For mail under an account, the server task is created first and the display state is
            // set only if that succeeded; the return value is false when either step fails. Paths
            // without a valid address get only a display state.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(eMailFilePath))
                {

                    string eMailAddress = Format._getEMailAddressFromString(eMailFilePath);
                    if (Validation._isValidEmail(eMailAddress))
                    {
                        if (unRead)
                        {
                            result = TaskHelper._createTask(TaskHelper.Tasks.MarkAsUnread, eMailAddress, new List<string> { eMailFilePath });
                            if (result)
                            {
                                // set as unread explicitely for display (in later with next refresh of view the E-Mail will be removed from the view)
                                result = EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.UnreadExplicit, true);
                            }
                        }
                        else
                        {
                            result = TaskHelper._createTask(TaskHelper.Tasks.MarkAsRead, eMailAddress, new List<string> { eMailFilePath });
                            if (result)
                            {
                                // set as read for display (in later with next refresh of view the E-Mail will be removed from the view)
                                result = EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Read, true);
                            }
                        }
                    }
                    else
                    {
                        // Without an account, unread uses the plain Unread state, while account
                        // mail uses UnreadExplicit.
                        if (unRead)
                        {
                            // set as unread explicitely for display (in later with next refresh of view the E-Mail will be removed from the view)
                            result = EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Unread, true);
                        }
                        else
                        {
                            // set as read for display (in later with next refresh of view the E-Mail will be removed from the view)
                            result = EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.Read, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_markEMailAsRead", ex);
            }
            return result;
        }

        public static bool _markEMailsAsRead(List<string> eMailFilePaths, bool unRead = false)
        {
            // Sets display states for every path first, then creates one server task for the whole
            // '#'-joined group. Returns the result of the last state call only. A null list throws
            // inside the try and gives false after logging; an empty list gives false and creates
            // no task.
            bool result = false;
            ProgressBarDialog progressbarDialog = null;
            string processedMail = RunTime._languageManager._getText("verarbeite EMail", true);
            try
            {
                string actionMessage = RunTime._languageManager._getText("EMailStatusSetzen", true);
                if (eMailFilePaths.Count > 1)
                {
                    actionMessage = RunTime._languageManager._getText("EMailsStatusSetzen", true);
                }
                TaskInfoHelper._setTaskInfoMessage(eMailFilePaths.Count.ToString(), actionMessage , TaskInfoMessage.MessageType.Information);

                if (RunTime._configManager.__questionDialogsMailDeleteCopyPopUpDialog && eMailFilePaths.Count > 4)
                {
                    progressbarDialog = MessageBoxHelper._showProgressBarDialog("Achtung!", "Bitte Warten", "Status", 0, false, null);
                    progressbarDialog._setProgressBarValue("Bitte Warten", processedMail, 10);
                    progressbarDialog.Show();
                    progressbarDialog.UpdateLayout();
                    progressbarDialog.BringIntoView();
                }

                // The task starts as MarkAsRead and changes only when unRead is true: to
                // MarkAsUnreadExplicit for a path with a valid address, or to MarkAsUnread for one
                // without. The value left by the last such path is used for the group.
                TaskHelper.Tasks task = TaskHelper.Tasks.MarkAsRead;
                string eMailFilePath = string.Empty;
                string groupFilePath = "";
                int processedMailCount = 0;

                foreach(string filePath in eMailFilePaths)
                {
                    if (progressbarDialog != null)
                    {
                        // The counter advances only while the dialog is shown, since it feeds
                        // nothing but the progress text.
                        processedMailCount++;
                        progressbarDialog._setProgressBarValue(null, "!!" + processedMail + " " + processedMailCount.ToString() + " / " + eMailFilePaths.Count.ToString(), ((processedMailCount * 100) / eMailFilePaths.Count));
                    }

                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // The last non-empty path is kept; its address decides whether the group
                        // task is created and for which account.
                        eMailFilePath = filePath;

                        string eMailAddress = Format._getEMailAddressFromString(eMailFilePath);
                        MailManager.EMailState state = MailManager.EMailState.Read;

                        if (Validation._isValidEmail(eMailAddress))
                        {
                            if (unRead)
                            {
                                state = MailManager.EMailState.UnreadExplicit;
                                task = TaskHelper.Tasks.MarkAsUnreadExplicit;
                            }
                        }
                        else
                        {
                            if (unRead)
                            {
                                state = MailManager.EMailState.Unread;
                                task = TaskHelper.Tasks.MarkAsUnread;
                            }
                        }

                        // set as read or unread for display (in later with next refresh of view the E-Mail will be removed from the view)
                        result = EMailStateHelper._setEmailStateInfo(eMailFilePath, state, true);
                        groupFilePath = groupFilePath + filePath + "#";
                    }
                }

                if (progressbarDialog != null)
                {
                    progressbarDialog.Close();
                    progressbarDialog = null;
                }

                // No server task is created when the last path has no valid address, even if
                // earlier paths had one; their display states have already been set.
                if (!string.IsNullOrEmpty(eMailFilePath))
                {
                    string eMailAddress = Format._getEMailAddressFromString(eMailFilePath);
                    if (Validation._isValidEmail(eMailAddress))
                    {
                        // setze den Status aller E-Mails gemeinsam auf dem Server
                        TaskHelper._createTask(task, eMailAddress, new List<string> { groupFilePath });
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_markEMailAsRead", ex);
            }
            finally
            {
                if (progressbarDialog != null)
                {
                    progressbarDialog.Close();
                    progressbarDialog = null;
                }
            }
            return result;
        }
        #endregion
        #region ---------- *** EMailGridObject Cache *** ----------

        /// <summary>
        /// copies the values of the given E-Mail into its cached entry
        /// </summary>
        public static void _updateEMailGridObjectsCache(EMailGridObject eMailGridObject)
        {
            // Copies grid fields from the given object onto the cached object with the same file
            // path, ignoring case, so every view holding the cached instance sees the change
            // without a reload. Nothing happens when either is null, the cache is empty or no
            // entry matches. The file path and message ID are not copied.
            if (eMailGridObject != null & RunTime.__eMailGridObjectsCache != null && RunTime.__eMailGridObjectsCache.Count > 0)
            {
                EMailGridObject eMailGridObjectFromCache = RunTime.__eMailGridObjectsCache.Where(x => x.__eMailFilePath != null && x.__eMailFilePath.Equals(eMailGridObject.__eMailFilePath, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (eMailGridObjectFromCache != null)
                {
                    eMailGridObjectFromCache.__answerEMailFilePath = eMailGridObject.__answerEMailFilePath;
                    eMailGridObjectFromCache.__comment = eMailGridObject.__comment;
                    eMailGridObjectFromCache.__countAttachments = eMailGridObject.__countAttachments;
                    eMailGridObjectFromCache.__eMailSize = eMailGridObject.__eMailSize;
                    eMailGridObjectFromCache.__highlightColor = eMailGridObject.__highlightColor;
                    eMailGridObjectFromCache.__receiveDate = eMailGridObject.__receiveDate;
                    eMailGridObjectFromCache.__receiver = eMailGridObject.__receiver;
                    eMailGridObjectFromCache.__receiverName = eMailGridObject.__receiverName;
                    eMailGridObjectFromCache.__sendDate = eMailGridObject.__sendDate;
                    eMailGridObjectFromCache.__sender = eMailGridObject.__sender;
                    eMailGridObjectFromCache.__senderName = eMailGridObject.__senderName;
                    eMailGridObjectFromCache.__subject = eMailGridObject.__subject;
                    eMailGridObjectFromCache.__text = eMailGridObject.__text;
                }
            }
        }

        /// <summary>
        /// gets E-Mails
        /// </summary>
        public static FileInfo[] _getLocalEMails(string eMailFolderPath, int hideEMailsOlderThanMonths)
        {
            // Lists the top-level .eml files of a folder and optionally drops old ones. Returns
            // null when listing throws, for example for a missing folder, and an empty array for a
            // folder without mail.
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(eMailFolderPath);
                FileInfo[] eMailFiles = directoryInfo.GetFiles("*.eml", SearchOption.TopDirectoryOnly);
                if (eMailFiles != null && eMailFiles.Length > 0)
                {
                    // limit gridview content for high numbers
                    if (eMailFiles.Length > 1000)
                    {
                        // For more than 1000 files, the shared paging setting is capped to 1000
                        // when it is 0 or less or above 1000; the array itself is not shortened
                        // here.
                        if (RunTime._configManager.__maxEMailGridViewPaging <= 0 || RunTime._configManager.__maxEMailGridViewPaging > 1000)
                        {
                            RunTime._configManager.__maxEMailGridViewPaging = 1000;
                        }
                    }

                    if (hideEMailsOlderThanMonths > 0)
                    {
                        // Files created after now minus the given months are kept, but only if at
                        // least one such file exists; otherwise all files are kept. For example,
                        // with 6 months and every file 8 months old, all of them are returned.
                        DateTime hideDate = DateTime.Now.AddMonths(0 - hideEMailsOlderThanMonths);
                        if (eMailFiles.Any(t => t.CreationTime > hideDate))
                        {
                            eMailFiles = eMailFiles.Where(t => t.CreationTime > hideDate).ToArray();
                        }
                    }
                }

                return eMailFiles;
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_getLocalEMails", ex);
            }
            return null;
        }

        #endregion
        #region ---------- *** QueueEMails *** ----------

        /// <summary>
        /// splits a E-Mail to more parts
        /// </summary>
        public static List<string> _splitEMailBySize(string eMailFilePath, int size, FilesComposer.SizeType sizeType)
        {
            // Splits one message file into numbered carrier mails under a temp folder named after
            // the message's base name and returns the saved carrier paths. An empty list means the
            // message could not be loaded, the splitter returned nothing or an error occurred.
            List<string> splittedEMailFilePaths = new List<string>();
            try
            {
                string eMailFileName = Path.GetFileName(eMailFilePath);
                string eMailFileBaseName = Path.GetFileNameWithoutExtension(eMailFilePath);
                // For x.eml the work folder is temp\x and the copy to split is temp\x\x.eml, so
                // each message gets its own folder and the original file is left in place.
                string eMailSplittedFolder = Path.Combine(RunTime.__applicationTempPath, eMailFileBaseName);
                string sourceMailFilePath = Path.Combine(eMailSplittedFolder, eMailFileName);

                // The original is parsed only for its sender and addresses; the pieces are cut
                // from the copied file, not from the parsed message.
                IMail eMail = EMailOperationHelper._loadEMail(eMailFilePath);

                IO._createFolder(eMailSplittedFolder, true);

                IO._copyFile(eMailFilePath, sourceMailFilePath, true);

                if (IO._existFile(sourceMailFilePath) && eMail != null)
                {
                    FilesComposer filesComposer = new FilesComposer(3);
                    // FilesComposer cuts the copy into pieces limited by size and sizeType, writes
                    // them into the work folder and decides their names.
                    List<string> splittedFilePaths = filesComposer._splitFileBySizeOfFiles(sourceMailFilePath, eMailSplittedFolder, size, sizeType);
                    if (splittedFilePaths != null && splittedFilePaths.Count > 0)
                    {
                        int count = 0;
                        foreach (string splittedFilePath in splittedFilePaths)
                        {
                            count++;

                            MailBuilder builder = new MailBuilder();
                            builder.Sender = eMail.Sender;
                            // Each carrier subject is #~index-count~#, for example #~2-3~# for the
                            // second of three; _isSplittedEMail recognises this form.
                            builder.Subject = "#~" + count.ToString() + "-" + splittedFilePaths.Count.ToString() + "~#";

                            // Each carrier holds exactly one piece as its only attachment, which
                            // _mergeSplittedEMail requires when it counts parts.
                            builder.AddAttachment(splittedFilePath);

                            // To, From, Cc and Bcc of the original are copied, so every carrier
                            // addresses the same recipients as the source.
                            if (eMail.To != null && eMail.To.Count > 0)
                            {
                                foreach (MailAddress item in eMail.To)
                                {
                                    builder.To.Add(item);
                                }
                            }
                            if (eMail.From != null && eMail.From.Count > 0)
                            {
                                foreach (MailBox item in eMail.From)
                                {
                                    builder.From.Add(item);
                                }
                            }
                            if (eMail.Cc != null && eMail.Cc.Count > 0)
                            {
                                foreach (MailAddress item in eMail.Cc)
                                {
                                    builder.Cc.Add(item);
                                }
                            }
                            if (eMail.Bcc != null && eMail.Bcc.Count > 0)
                            {
                                foreach (MailAddress item in eMail.Bcc)
                                {
                                    builder.Bcc.Add(item);
                                }
                            }

                            IMail splittedEMail = builder.Create();
                            if (splittedEMail != null)
                            {
                                string fileName = Path.GetFileNameWithoutExtension(splittedFilePath);
                                string filePath = Path.Combine(eMailSplittedFolder, fileName);

                                // The base name goes into the ListOwner collection;
                                // _mergeSplittedEMail reads it back to name the rebuilt file, so x
                                // gives x.eml.
                                splittedEMail.ListOwner.Add(eMailFileBaseName);

                                // The carrier is saved in the work folder under the piece's name
                                // minus its last extension, and only paths that exist after saving
                                // are returned.
                                splittedEMail.Save(filePath);
                                if (IO._existFile(filePath))
                                {
                                    splittedEMailFilePaths.Add(filePath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_splitEMailBySize", ex);
            }
            return splittedEMailFilePaths;
        }

        /// <summary>
        /// merges a splitted E-Mail together
        /// </summary>
        public static string _mergeSplittedEMail(string splittedEMailFolder)
        {
            // Rebuilds a message from a folder of carrier mails. It saves each carrier's
            // attachment into the folder, merges the pieces into one file named from the ListOwner
            // value and moves that file to the parent folder. Returns the moved file's path, or an
            // empty string when the folder is missing, a carrier does not qualify, the merged file
            // is absent, the move fails or an error occurs.
            string mergedMailFilePath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(splittedEMailFolder) && IO._existFolder(splittedEMailFolder))
                {
                    string[] eMailFilePaths = IO._getStringArrayFileNames(splittedEMailFolder, SearchOption.TopDirectoryOnly, "*.eml");
                    if (eMailFilePaths != null && eMailFilePaths.Length > 0)
                    {
                        int readyToMergeCount = 0;
                        string uniqueID = string.Empty;

                        foreach (string eMailFilePath in eMailFilePaths)
                        {
                            IMail eMail = EMailOperationHelper._loadEMail(eMailFilePath);
                            // A carrier qualifies only with exactly one attachment that has a file
                            // name; any other mail is skipped and then blocks the merge below.
                            if (eMail != null && eMail.Attachments != null && eMail.Attachments.Count == 1 && !string.IsNullOrEmpty(eMail.Attachments[0].FileName))
                            {
                                readyToMergeCount++;
                                // Only the file name part of the attachment name is used, so each
                                // piece lands directly in the carrier folder.
                                eMail.Attachments[0].Save(Path.Combine(splittedEMailFolder, Path.GetFileName(eMail.Attachments[0].FileName)));

                                // The target name comes from the first ListOwner entry of each
                                // qualifying carrier, and the last one read wins; owner x gives
                                // x.eml.
                                uniqueID = Path.GetFileName(eMail.ListOwner[0]) + ".eml";
                            }
                        }

                        // Merging needs every .eml file in the folder to qualify; a single
                        // non-carrier mail stops it, and an empty string is returned.
                        if (readyToMergeCount >= eMailFilePaths.Length)
                        {
                            FilesComposer filesComposer = new FilesComposer(3);
                            // The saved pieces are joined into a file named uniqueID inside the
                            // same folder.
                            filesComposer._mergeFiles(splittedEMailFolder, uniqueID, true);

                            // verschieben der Datei aus dem Ordnern nach oben
                            string fileExistChecker = Path.Combine(splittedEMailFolder, uniqueID);
                            if (IO._existFile(fileExistChecker))
                            {
                                // The result moves one level up, from parent\x\x.eml to
                                // parent\x.eml, out of the folder that holds the carriers and
                                // pieces.
                                string mergedFilePath = Path.Combine(Directory.GetParent(splittedEMailFolder).FullName, uniqueID);
                                if (IO._moveFile(fileExistChecker, mergedFilePath, true))
                                {
                                    mergedMailFilePath = mergedFilePath;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailOperationHelper", "_mergeSplittedEMail", ex);
            }
            return mergedMailFilePath;
        }

        /// <summary>
        /// test if the E-Mail is splitted
        /// </summary>
        public static bool _isSplittedEMail(string eMailSubject)
        {
            // A subject counts as split when it starts with #~, ends with ~# and contains a hyphen
            // anywhere. #~2-3~# passes and #~23~# fails; the numbers themselves are not checked.
            if (!string.IsNullOrEmpty(eMailSubject) && eMailSubject.StartsWith("#~") && eMailSubject.EndsWith("~#") && eMailSubject.IndexOf("-") > -1)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
