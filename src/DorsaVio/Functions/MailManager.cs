using FRAMEWORK;
using FRAMEWORK.Xaml;
using CYDANO.XAML;
using Limilabs.Client;
using Limilabs.Client.IMAP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.DispositionNotification;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using static DorsaVio.Functions.MailManager;

namespace DorsaVio.Functions
{
    /// <summary>
    /// One instance works on the single account held in __eMailAccount. Most network methods open
    /// their own session and close it in finally through _disconnectEMailAccount, so consecutive
    /// calls each connect again instead of sharing a session.
    /// </summary>
    public class MailManager
    {
        #region datatyp

        public enum NewEMailMode
        {
            NewEMail,

            AnswerEMail,

            RedirectEMail,

            EditEMail,

            MailTo,

            openEML,


            EditDraft
        }

        public enum EMailAccountActiveType
        {
            all,

            active,

            inactive
        }

        /// <summary>
        /// The names InBox, Draft, Archive, OutBox, Sent, Spam and Trash are turned into local
        /// folder names on disk through ToString, and "Trash" is also written out literally for
        /// POP3. Renaming a member changes which folders are found.
        /// </summary>
        public enum EMailFolderType
        {
            InBox,

            Draft,

            Archive,

            OutBox,

            Sent,

            Spam,

            Trash,

            Account,

            UserDefined,

            Unknow,

            LocalOffline,

            LocalFavorites
        }

        /// <summary>
        /// The members after New take the values 1 to 7 in declaration order. Inserting or
        /// reordering members renumbers every member after the change.
        /// </summary>
        public enum EMailState
        {
            New = 0,

            Read,

            Unread,

            UnreadExplicit,

            Delete,

            Answer,

            All,

            SpamDetectedByKI
        }

        public enum VCardType
        {
            Private,

            Business,

            All,

            Connect
        }

        #endregion datatyp

        #region variable

        private GoogleOAuth2Manager _googleOAuth2Manager = new GoogleOAuth2Manager();
        /// <summary>
        /// Loaded by _createLocalEMailAccountFolder. The other methods expect it to be set
        /// beforehand, and most of them do nothing when it is null.
        /// </summary>
        public EMailAccount __eMailAccount { get; set; }
        public int __loadFolderEMailsStateValue = 0;
        public int __loadFolderEMailsStateCounter = 0;
        public int __loadFolderEMailsStateCounterMax = 0;
        public string __loadFolderEMailsStateFolder = null;
        public EMailAccountManager _eMailAccountManager = new EMailAccountManager();
        public FolderState _folderState = new FolderState();

        #endregion variable

        #region function


        #region Folder Functions

        /// <summary>
        /// Builds the local folder tree for one account under the application mail path and writes
        /// a FolderState.ifo into each folder. IMAP mirrors the server's folder list and adds a
        /// local OutBox. POP3 gets a fixed set of folders named after EMailFolderType members.
        /// Replaces __eMailAccount with the loaded account and disconnects at the end.
        /// </summary>
        public bool _createLocalEMailAccountFolder(string eMailAccountAddress, ProgressBarDialog progressBar)
        {
            bool result = false;
            int counterProcess = 0;
            int currentValue = 0;
            try
            {
                if (Validation._isValidEmail(eMailAccountAddress) == true)
                {
                    __eMailAccount = _eMailAccountManager._loadEMailAccount(eMailAccountAddress);
                    if (__eMailAccount != null && Validation._isValidEmail(__eMailAccount.__eMailAddress) == true && String.IsNullOrEmpty(__eMailAccount.__serverIncoming) == false)
                    {
                        string folderPath = Path.Combine(RunTime.__applicationEMailPath, __eMailAccount.__eMailAddress);
                        IO._createFolder(folderPath);

                        if (__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                        {
                            if (__eMailAccount.__imap == null)
                            {
                                __eMailAccount.__imap = new Imap();
                            }
                            if (__eMailAccount.__imap.Socket.Connected == false)
                            {
                                _connectEMailAccount(false);
                            }
                            // The client can still be unconnected here. The server folders are
                            // then skipped, and only the local OutBox below is ensured.
                            if (__eMailAccount.__imap.Socket.Connected == true)
                            {
                                List<FolderInfo> imapFolders = __eMailAccount.__imap.GetFolders();
                                if (imapFolders != null && imapFolders.Count > 0)
                                {
                                    foreach (FolderInfo EMailImapFolder in imapFolders)
                                    {
                                        if (progressBar != null)
                                        {
                                            counterProcess++;
                                            // Integer percentage of server folders handled: folder
                                            // 3 of 8 gives 300 / 8 = 37.
                                            currentValue = (counterProcess * 100) / imapFolders.Count;
                                            progressBar._setProgressBarValue(null, null, currentValue);
                                        }
                                        folderPath = Path.Combine(RunTime.__applicationEMailPath, __eMailAccount.__eMailAddress, EMailImapFolder.Name);
                                        // Maps the server hierarchy onto nested local directories:
                                        // "INBOX/Sub" becomes "INBOX\Sub" under the account
                                        // folder.
                                        folderPath = folderPath.Replace("/", @"\");
                                        if (IO._existFile(Path.Combine(folderPath, "emailstate.ifo")) == true)
                                        {
                                            string handleState = IO._getFileStream(Path.Combine(folderPath, "emailstate.ifo"));
                                            if (String.IsNullOrEmpty(handleState) == false)
                                            {
                                                handleState = handleState.Trim();
                                            }
                                        }
                                        // A folder that already has a FolderState.ifo is left
                                        // untouched, so repeated runs keep its stored type, hidden
                                        // flag and display name.
                                        if (IO._existFolder(folderPath) == false
                                            ||
                                            IO._existFile(Path.Combine(folderPath, "FolderState.ifo")) == false)
                                        {
                                            IO._createFolder(folderPath);
                                            MailManager.EMailFolderType eMailFolderType =
                                                EMailFolderHelper._getEMailFolderType(EMailImapFolder, imapFolders);
                                            // The display name is the server short name passed
                                            // through the language manager.
                                            string newFolderName = RunTime._languageManager._getText(EMailImapFolder.ShortName.Trim()).Trim();
                                            bool hidden = false;
                                            // Each special type gets only one local folder. When
                                            // another folder of this type already exists, this one
                                            // is stored as Unknow, hidden and under its raw short
                                            // name. Which server folder keeps the type therefore
                                            // follows the order that GetFolders returns.
                                            if (EMailFolderHelper._existEMailFolderType(Path.Combine(RunTime.__applicationEMailPath, __eMailAccount.__eMailAddress),
                                                    eMailFolderType) == true)
                                            {
                                                eMailFolderType = EMailFolderType.Unknow;
                                                newFolderName = EMailImapFolder.ShortName.Trim();
                                                hidden = true;
                                            }
                                            new FolderState()
                                            {
                                                __eMailFolderType = eMailFolderType,
                                                __hidden = hidden,
                                                __newFolderName = newFolderName

                                            }._save(folderPath);
                                        }
                                    }

                                }

                            }

                            // For IMAP the OutBox exists only locally. It is created unless some
                            // folder already carries the OutBox type.
                            folderPath = Path.Combine(RunTime.__applicationEMailPath, __eMailAccount.__eMailAddress);
                            if (EMailFolderHelper._existEMailFolderType(folderPath, EMailFolderType.OutBox) == false)
                            {
                                if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.OutBox.ToString())) == false
                                    ||
                                    IO._existFile(Path.Combine(folderPath, EMailFolderType.OutBox.ToString(), "FolderState.ifo")) == false)
                                {
                                    IO._createFolder(Path.Combine(folderPath, EMailFolderType.OutBox.ToString()));
                                    new FolderState()
                                    {
                                        __eMailFolderType = EMailFolderType.OutBox,
                                        __hidden = false,
                                        __newFolderName = RunTime._languageManager._getText("OutBox")
                                    }._save(Path.Combine(folderPath, EMailFolderType.OutBox.ToString()));
                                    if (progressBar != null)
                                    {
                                        progressBar._setProgressBarValue(null, null, 100);
                                    }
                                }
                            }
                        }

                        // folderPath still holds the account root here, because it is only
                        // reassigned inside the IMAP branch. The progress values 10 to 90 are
                        // fixed steps, one per folder.
                        if (__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                        {
                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.InBox.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.InBox.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.InBox.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.InBox,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.InBox.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 10);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.OutBox.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.OutBox.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.OutBox.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.OutBox,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.OutBox.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 20);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.Archive.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.Archive.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.Archive.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.Archive,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.Archive.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 30);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.Draft.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.Draft.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.Draft.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.Draft,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.Draft.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 45);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.Sent.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.Sent.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.Sent.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.Sent,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.Sent.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 60);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.Trash.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.Trash.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.Trash.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.Trash,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.Trash.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 75);
                                }
                            }

                            if (IO._existFolder(Path.Combine(folderPath, EMailFolderType.Spam.ToString())) == false
                                ||
                                IO._existFile(Path.Combine(folderPath, EMailFolderType.Spam.ToString(), "FolderState.ifo")) == false)
                            {
                                IO._createFolder(Path.Combine(folderPath, EMailFolderType.Spam.ToString()));
                                new FolderState()
                                {
                                    __eMailFolderType = EMailFolderType.Spam,
                                    __hidden = false
                                }._save(Path.Combine(folderPath, EMailFolderType.Spam.ToString()));
                                if (progressBar != null)
                                {
                                    progressBar._setProgressBarValue(null, null, 90);
                                }
                            }
                        }

                        // Set whenever a usable account was loaded. It does not depend on the IMAP
                        // connection having succeeded.
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_createLocalEMailAccountFolder", exception);
            }
            finally
            {
                // Runs for every outcome, POP3 included, and leaves fresh unconnected clients on
                // the account.
                this._disconnectEMailAccount();

            }
            return result;
        }

        /// <summary>
        /// Rewrites the Message-ID header of a stored .eml in place. Returns false for a missing
        /// file or an empty ID.
        /// </summary>
        public bool _setMessageID(string eMailFilePath, string messageID)
        {
            bool result = false;
            try
            {
                if (IO._existFile(eMailFilePath) == true
                    &&
                    String.IsNullOrEmpty(messageID) == false)
                {
                    IMail eMail = new MailBuilder().CreateFromEml(File.ReadAllBytes(eMailFilePath));
                    if (eMail != null)
                    {
                        eMail.MessageID = messageID;
                        eMail.Save(eMailFilePath);
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_loadEMail", exception);
            }
            return result;
        }

        /// <summary>
        /// eMailID is the message UID in fromEMailFolder. On success, newEMailID holds the UID in
        /// the target folder when the server reports one. Otherwise it stays empty while the result
        /// is still true. Server errors are swallowed and give false.
        /// </summary>
        public bool _copyMoveIMAPEMail(string eMailID, string fromEMailFolder, string toEMailFolder, bool moveEMail, out string newEMailID)
        {
            bool result = false;
            long? newMessageID = -1;
            newEMailID = String.Empty;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(fromEMailFolder) == false
                    &&
                    String.IsNullOrEmpty(toEMailFolder) == false
                    &&
                    this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP
                    &&
                    Validation._isNumeric(eMailID) == true)
                {
                    try
                    {
                        if (this.__eMailAccount.__imap == null)
                        {
                            this.__eMailAccount.__imap = new Imap();
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == false)
                        {
                            this._connectEMailAccount(false);
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == true
                            &&
                            this._existFolder(this.__eMailAccount.__imap, fromEMailFolder) == true
                            &&
                            this._existFolder(this.__eMailAccount.__imap, toEMailFolder) == true)
                        {
                            string fromImapFolderName = this._getFolderName(this.__eMailAccount.__imap, fromEMailFolder);
                            string toImapFolderName = this._getFolderName(this.__eMailAccount.__imap, toEMailFolder);
                            // UID commands act on the selected folder, so the source folder has to
                            // be selected first.
                            if (this._selectFolder(this.__eMailAccount.__imap, fromImapFolderName) == true)
                            {
                                if (moveEMail == true)
                                {
                                    newMessageID =
                                        this.__eMailAccount.__imap.MoveByUID(Convert.ToInt64(eMailID), toImapFolderName);
                                }
                                else
                                {
                                    newMessageID =
                                        this.__eMailAccount.__imap.CopyByUID(Convert.ToInt64(eMailID), toImapFolderName);
                                }
                                if (newMessageID.HasValue == true)
                                {
                                    newEMailID = newMessageID.ToString();
                                }

                                result = true;
                            }
                        }
                    }
                    catch
                    {
                        result = false;
                    }
                    finally
                    {
                        this._disconnectEMailAccount();
                    }

                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_copy_MoveEMail", exception);
            }
            finally
            {
                // A second disconnect finds only the fresh unconnected clients left by the inner
                // finally.
                this._disconnectEMailAccount();

            }
            return result;
        }

        /// <summary>
        /// Uploads a stored .eml to the named server folder and creates that folder when it is
        /// missing. Returns the new UID, or -1 for any failure or when the server reports no UID.
        /// </summary>
        public long _uploadEMail(string eMailFolder, string eMailFilePath)
        {
            long result = -1;
            long? resultUpload = -1;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    IO._existFile(eMailFilePath) == true
                    &&
                    this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                {
                    try
                    {
                        if (this.__eMailAccount.__imap == null)
                        {
                            this.__eMailAccount.__imap = new Imap();
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == false)
                        {
                            this._connectEMailAccount(false);
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == true)
                        {
                            string imapFolderName = this._getFolderName(this.__eMailAccount.__imap, eMailFolder);
                            if (this._existFolder(this.__eMailAccount.__imap, imapFolderName) == false)
                            {
                                this.__eMailAccount.__imap.CreateFolder(imapFolderName);
                            }
                            if (this._existFolder(this.__eMailAccount.__imap, imapFolderName) == true)
                            {
                                IMail eMail = new MailBuilder().CreateFromEmlFile(eMailFilePath);
                                if (eMail != null)
                                {
                                    resultUpload = this.__eMailAccount.__imap.UploadMessage(imapFolderName, eMail);
                                }
                            }

                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandling._writeToLogFile("MailManager", "_uploadEMail", exception);
                        resultUpload = -1;

                    }
                    finally
                    {
                        this._disconnectEMailAccount();
                    }
                    // A null UID from the server also ends up as -1.
                    if (resultUpload.HasValue==true 
                        &&
                        resultUpload > -1)
                    {
                        result = resultUpload.Value;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandling._writeToLogFile("MailManager", "_uploadEMail", e);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Picks the target from the server's common folders. Every type other than InBox, Trash
        /// and Draft goes to Sent. Returns the new UID or -1.
        /// </summary>
        public long _uploadEMail(EMailFolderType eMailFolder, IMail eMail)
        {
            long result = -1;
            long? resultUpload = -1;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    eMail != null
                    &&
                    this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                {
                    try
                    {
                        if (this.__eMailAccount.__imap == null)
                        {
                            this.__eMailAccount.__imap = new Imap();
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == false)
                        {
                            this._connectEMailAccount(false);
                        }
                        if (this.__eMailAccount.__imap.Socket.Connected == true)
                        {
                            List<FolderInfo> folders = this.__eMailAccount.__imap.GetFolders();
                            FolderInfo imapFolder = null;
                            switch (eMailFolder)
                            {
                                case EMailFolderType.InBox:
                                    imapFolder = new CommonFolders(folders).Inbox;
                                    break;

                                case EMailFolderType.Sent:
                                    imapFolder = new CommonFolders(folders).Sent;
                                    break;

                                case EMailFolderType.Trash:
                                    imapFolder = new CommonFolders(folders).Trash;
                                    break;

                                case EMailFolderType.Draft:
                                    imapFolder = new CommonFolders(folders).Drafts;
                                    break;

                                default:
                                    imapFolder = new CommonFolders(folders).Sent;
                                    break;
                            }

                            // When the server has no recognisable folder of that kind, this is
                            // null and the method returns -1.
                            if (imapFolder != null)
                            {
                                resultUpload = this.__eMailAccount.__imap.UploadMessage(imapFolder, eMail);
                            }
                        }
                    }
                    catch 
                    {
                        resultUpload = -1;

                    }
                    finally
                    {
                        this._disconnectEMailAccount();
                    }

                    if (resultUpload.HasValue == true 
                        &&
                        resultUpload > -1)
                    {
                        result = resultUpload.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_uploadEMail", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Writes a new .eml to eMailFilePath without using the account or the network. A null
        /// subject or body becomes empty. Attachments whose files do not exist are skipped.
        /// </summary>
        public bool _createLocalEMail(string eMailFilePath, string receiver, string receiverCC, string receiverBCC, string subject, string body, string mediaFolder, List<string> attachments, string senderAddress = null, string senderName = null)
        {
            bool result = false;
            try
            {
                if (body == null)
                {
                    body = String.Empty;
                }

                if (subject == null)
                {
                    subject = String.Empty;
                }

                // Images given as data URIs or local paths in the HTML are embedded. Relative
                // paths resolve against mediaFolder, or against the working directory when it is
                // empty.
                LoadHtmlConfiguration loadHtmlConfiguration = new LoadHtmlConfiguration()
                {
                    ConvertDataUris = true,
                    ConvertLocalPaths = true,
                    RootFolder = Format._replaceIsNullOrEmpty(mediaFolder, ".")
                };

                MailBuilder mailBuilder = new MailBuilder();
                if (Validation._isValidEmail(receiver) == true)
                {
                    mailBuilder.To.Add(new MailBox(receiver, receiver.Split('@')[0].Replace(".", "")));
                }
                else if (String.IsNullOrEmpty(receiver) == false && receiver.IndexOf(";") > 0)
                {
                    string[] receivers = receiver.Split(';');
                    foreach (string receiverItem in receivers)
                    {
                        if (Validation._isValidEmail(receiverItem) == true)
                        {
                            mailBuilder.To.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                        }
                    }
                }

                // Without a given name, the sender's local part is used as it is, keeping its
                // dots, unlike recipient names.
                if (String.IsNullOrEmpty(senderAddress) == false && Validation._isValidEmail(senderAddress) == true)
                {
                    if (String.IsNullOrEmpty(senderName) == true)
                    {
                        senderName = senderAddress.Split('@')[0].Trim();
                    }

                    mailBuilder.Sender = new MailBox(senderAddress, senderName);
                }

                mailBuilder.Subject = subject;
                mailBuilder.LoadHtml(body, loadHtmlConfiguration);

                if (Validation._isValidEmail(receiverCC) == true)
                {
                    mailBuilder.Cc.Add(new MailBox(receiverCC, receiverCC.Split('@')[0].Replace(".", "")));
                }
                else if (String.IsNullOrEmpty(receiverCC) == false && receiverCC.IndexOf(";") > 0)
                {
                    string[] receivers = receiverCC.Split(';');
                    foreach (string receiverItem in receivers)
                    {
                        if (Validation._isValidEmail(receiverItem) == true)
                        {
                            mailBuilder.Cc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                        }
                    }
                }

                if (Validation._isValidEmail(receiverBCC) == true)
                {
                    mailBuilder.Bcc.Add(new MailBox(receiverBCC, receiverBCC.Split('@')[0].Replace(".", "")));
                }
                else if (String.IsNullOrEmpty(receiverBCC) == false && receiverBCC.IndexOf(";") > 0)
                {
                    string[] receivers = receiverBCC.Split(';');
                    foreach (string receiverItem in receivers)
                    {
                        if (Validation._isValidEmail(receiverItem) == true)
                        {
                            mailBuilder.Bcc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                        }
                    }
                }

                if (attachments != null && attachments.Count > 0)
                {
                    foreach (string attachment in attachments)
                    {
                        if (IO._existFile(attachment) == true)
                        {
                            mailBuilder.AddAttachment(attachment);

                        }
                    }
                }
                IMail eMail = mailBuilder.Create();

                if (eMail != null)
                {
                    // The date is the local time at creation, not the time of any later send.
                    eMail.Date = DateTime.Now;
                    eMail.Save(eMailFilePath);
                    result = File.Exists(eMailFilePath);

                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_createLocalEMail", exception);
            }

            return result;
        }

        /// <summary>
        /// eMailID is a numeric UID for IMAP and a POP3 UID string otherwise. For IMAP the message
        /// is deleted in the selected folder. For POP3 it is deleted on the server unless the
        /// account deletes only locally.
        /// </summary>
        public bool _deleteEMailFromServer(string eMailFolder, string eMailID)
        {
            bool result = false;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(eMailFolder) == false)
                {
                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP
                        &&
                        Validation._isNumeric(eMailID) == true)
                    {
                        try
                        {
                            if (this.__eMailAccount.__imap == null)
                            {
                                this.__eMailAccount.__imap = new Imap();
                            }
                            if (this.__eMailAccount.__imap.Socket.Connected == false)
                            {
                                this._connectEMailAccount(false);
                            }
                            if (this.__eMailAccount.__imap.Socket.Connected == true
                                &&
                                this._existFolder(this.__eMailAccount.__imap, eMailFolder) == true)
                            {
                                string imapFolderName = this._getFolderName(this.__eMailAccount.__imap, eMailFolder);
                                if (this._selectFolder(this.__eMailAccount.__imap, imapFolderName) == true)
                                {
                                    this.__eMailAccount.__imap.DeleteMessageByUID(Convert.ToInt64(eMailID));
                                    result = true;
                                }
                            }
                        }
                        catch 
                        {
                            result = false;
                        }
                        finally
                        {
                            this._disconnectEMailAccount();
                        }
                    }
                    // With __deleteOnlyLocal set, the method returns true whatever the IMAP step
                    // above produced.
                    if (this.__eMailAccount.__deleteOnlyLocal == false)
                    {
                        if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                        {
                            try
                            {
                                if (this.__eMailAccount.__pop3 == null)
                                {
                                    this.__eMailAccount.__pop3 = new Limilabs.Client.POP3.Pop3();
                                }
                                if (this.__eMailAccount.__pop3.Socket.Connected == false)
                                {
                                    this._connectEMailAccount(false);
                                }
                                if (this.__eMailAccount.__pop3.Socket.Connected == true)
                                {
                                    try
                                    {
                                        // POP3 has no folders, so eMailFolder only has to be
                                        // non-empty.
                                        this.__eMailAccount.__pop3.DeleteMessageByUID(eMailID);
                                        result = true;
                                    }
                                    catch
                                    {
                                        result = false;
                                    }
                                    finally
                                    {
                                        this._disconnectEMailAccount();
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_deleteEMail", exception);
                            }
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_deleteEMailFromServer", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }

            return result;
        }

        /// <summary>
        /// Resolves the Trash folder name and deletes the message there. IMAP takes the name from
        /// the server's common folders, POP3 uses the local folder name "Trash". A failed IMAP
        /// connection leaves the name null, and _deleteEMailFromServer rejects a null name.
        /// </summary>
        public bool _deleteEMailFromTrash(string eMailID)
        {
            bool result = false;
            string imapFolderName = null;
            try
            {
                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                {
                    if (this.__eMailAccount.__imap == null)
                    {
                        this.__eMailAccount.__imap = new Imap();
                    }
                    if (this.__eMailAccount.__imap.Socket.Connected == false)
                    {
                        this._connectEMailAccount(false);
                    }
                    if (this.__eMailAccount.__imap.Socket.Connected == true)
                    {
                        CommonFolders commonFolders = new CommonFolders(this.__eMailAccount.__imap.GetFolders());
                        imapFolderName = commonFolders.Trash.Name;
                    }
                }
                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                {
                    imapFolderName = "Trash";
                }
                result = this._deleteEMailFromServer(imapFolderName, eMailID);
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_deleteEMailFromTrash", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Copies or moves a stored .eml between local folders. Both paths are trimmed and
        /// lowercased, and a path to the ".eml.ext" sidecar is taken as the .eml itself. The e-mail
        /// ID is the file name without its extension.
        /// </summary>
        public bool _copyMoveEMailToLocalFolder(string fromFilePath, string toFilePath, bool setEMailState, EMailState eMailState, bool onlyMarkToMove, bool moveEMail)
        {
            bool result = false;
            try
            {
                if (String.IsNullOrEmpty(fromFilePath) == false
                    &&
                    String.IsNullOrEmpty(toFilePath) == false)
                {

                    fromFilePath = fromFilePath.Trim().ToLower();
                    if (fromFilePath.EndsWith(".eml.ext") == true)
                    {
                        fromFilePath = fromFilePath.Replace(".eml.ext", ".eml");
                    }

                    toFilePath = toFilePath.Trim().ToLower();
                    if (toFilePath.EndsWith(".eml.ext") == true)
                    {
                        toFilePath = toFilePath.Replace(".eml.ext", ".eml");
                    }

                    string previousEMailID = Path.GetFileNameWithoutExtension(IO._getRealPath(fromFilePath));
                    string newEMailID = Path.GetFileNameWithoutExtension(IO._getRealPath(toFilePath));
                    if (moveEMail == false)
                    {
                        IO._createFolder(Path.GetDirectoryName(toFilePath));
                        IO._copyFile(fromFilePath, toFilePath);
                        if (IO._existFile(toFilePath) == true)
                        {
                            // When the file name changes, the Message-ID is rewritten to the new
                            // name so that the two stay equal.
                            if (previousEMailID != newEMailID)
                            {
                                this._setMessageID(toFilePath, newEMailID);
                            }
                            IO._copyFolder(fromFilePath, toFilePath);
                            if (setEMailState == true)
                            {
                                result = EMailStateHelper._setEmailStateInfo(toFilePath, eMailState);
                            }
                            else
                            {
                                result = true;
                            }
                        }

                    }
                    else
                    {
                        IO._moveFile(fromFilePath, toFilePath);
                        if (IO._existFile(toFilePath) == true)
                        {
                            if (previousEMailID != newEMailID)
                            {
                                this._setMessageID(toFilePath, newEMailID);
                            }
                            if (setEMailState == true)
                            {
                                // The source is marked Delete before the target gets its state;
                                // only the second result is returned.
                                result = EMailStateHelper._setEmailStateInfo(fromFilePath, EMailState.Delete);
                                result = EMailStateHelper._setEmailStateInfo(toFilePath, eMailState);
                            }
                            else
                            {
                                result = true;
                            }

                            // With onlyMarkToMove the sidecars and the "__\<id>" folder stay at
                            // the source. Otherwise, for "inbox\123.eml", the files "123.eml.htm",
                            // "123.eml.html" and "123.eml.eml.html" are moved, "123.eml.ext" and
                            // "123.eml.eml.ext" are deleted, and "inbox\__\123" is removed.
                            if (onlyMarkToMove == false)
                            {
                                IO._moveFile(Path.Combine(fromFilePath + ".htm"), Path.Combine(toFilePath + ".htm"));
                                IO._moveFile(Path.Combine(fromFilePath + ".html"), Path.Combine(toFilePath + ".html"));
                                IO._deleteFile(Path.Combine(fromFilePath + ".ext"));

                                IO._moveFile(Path.Combine(fromFilePath + ".eml.html"), Path.Combine(toFilePath + ".eml.html"));
                                IO._deleteFile(Path.Combine(fromFilePath + ".eml.ext"));

                                IO._deleteFolder(Path.Combine(Path.GetDirectoryName(fromFilePath), "__", previousEMailID));

                            }
                        }


                    }

                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_copy_MoveEMailToLocalFolder", exception);
            }
            return result;
        }

        /// <summary>
        /// Moves or copies into the folder toPath and marks the copy Read. Both paths must contain
        /// an account address, or nothing is done.
        /// </summary>
        public bool _copyMoveToLocalFolder(string fromFilePath, string toPath, bool move, bool onlyMarkToMove)
        {
            bool result = false;
            try
            {
                if (String.IsNullOrEmpty(fromFilePath) == false
                    &&
                    String.IsNullOrEmpty(toPath) == false)
                {
                    toPath = toPath.Trim().ToLower();
                    fromFilePath = fromFilePath.Trim().ToLower();
                    if (fromFilePath.EndsWith(".eml.ext") == true)
                    {
                        fromFilePath = fromFilePath.Replace(".eml.ext", ".eml");
                    }

                    string newEMailID = Path.GetFileNameWithoutExtension(IO._getRealPath(fromFilePath));
                    string fromEMailAddress = Format._getEMailAddressFromString(fromFilePath);
                    string toEMailAddress = Format._getEMailAddressFromString(toPath);
                    if (Validation._isValidEmail(fromEMailAddress) == true
                        &&
                        Validation._isValidEmail(toEMailAddress) == true)
                    {
                        fromEMailAddress = fromEMailAddress.Trim().ToLower();
                        toEMailAddress = toEMailAddress.Trim().ToLower();
                        string fromFolderPath = Path.GetDirectoryName(fromFilePath);
                        fromFolderPath = fromFolderPath.Replace(RunTime.__applicationEMailPath.Trim().ToLower(), "");
                        fromFolderPath = fromFolderPath.Replace(fromEMailAddress + @"\", "");
                        fromFolderPath = fromFolderPath.Replace(@"\\", @"\");
                        if (fromFolderPath.StartsWith(@"\"))
                        {
                            fromFolderPath = fromFolderPath.Substring(1);
                        }
                        string toFolderPath = toPath.Replace(RunTime.__applicationEMailPath.Trim().ToLower(), "");
                        toFolderPath = toFolderPath.Replace(toEMailAddress + @"\", "");
                        toFolderPath = toFolderPath.Replace(@"\\", @"\");
                        if (toFolderPath.StartsWith(@"\"))
                        {
                            toFolderPath = toFolderPath.Substring(1);
                        }
                        // The file keeps its ID in the target folder; only its folder changes.
                        result = this._copyMoveEMailToLocalFolder(fromFilePath, Path.Combine(toPath, newEMailID + ".eml"), true, EMailState.Read, onlyMarkToMove, move);
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_copyMoveToLocalFolder", exception);
            }
            return result;
        }

        /// <summary>
        /// IMAP sets the server's seen flag first and then the local state. POP3 only sets the
        /// local state and ignores unReadExplicit, and its IDs need not be numeric.
        /// </summary>
        public bool _markEMailAsRead(string eMailFolder, string eMailID, bool asUnRead, bool unReadExplicit = false)
        {
            bool result = false;
            bool markEMailAsRead = true;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(eMailFolder) == false)
                {
                    if (asUnRead == true)
                    {
                        markEMailAsRead = false;
                    }
                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP
                        &&
                        Validation._isNumeric(eMailID) == true)
                    {
                        try
                        {
                            if (this.__eMailAccount.__imap == null)
                            {
                                this.__eMailAccount.__imap = new Imap();
                            }
                            if (this.__eMailAccount.__imap.Socket.Connected == false)
                            {
                                this._connectEMailAccount(false);
                            }
                            if (this.__eMailAccount.__imap.Socket.Connected == true
                                &&
                                this._existFolder(this.__eMailAccount.__imap, eMailFolder) == true)
                            {
                                // From here on, the local state uses the server's spelling of the
                                // folder name, which can differ in case and separator from the
                                // name passed in.
                                eMailFolder = this._getFolderName(this.__eMailAccount.__imap, eMailFolder);
                                if (this._selectFolder(this.__eMailAccount.__imap, eMailFolder) == true)
                                {
                                    if (markEMailAsRead == true)
                                    {
                                        this.__eMailAccount.__imap.MarkMessageSeenByUID(Convert.ToInt64(eMailID));
                                        result = EMailStateHelper._setEmailStateInfo(eMailFolder, eMailID, this.__eMailAccount.__eMailAddress, EMailState.Read);
                                    }
                                    else
                                    {
                                        this.__eMailAccount.__imap.MarkMessageUnseenByUID(Convert.ToInt64(eMailID));
                                        if (unReadExplicit == true)
                                        {
                                            result = EMailStateHelper._setEmailStateInfo(eMailFolder, eMailID, this.__eMailAccount.__eMailAddress, EMailState.UnreadExplicit);
                                        }
                                        else
                                        {
                                            result = EMailStateHelper._setEmailStateInfo(eMailFolder, eMailID, this.__eMailAccount.__eMailAddress, EMailState.Unread);
                                        }
                                    }
                                }
                            }
                        }
                        catch 
                        {
                            result = false;
                        }
                        finally
                        {
                            this._disconnectEMailAccount();
                        }
                    }

                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                    {
                        if (markEMailAsRead == true)
                        {
                            result = EMailStateHelper._setEmailStateInfo(eMailFolder, eMailID, this.__eMailAccount.__eMailAddress, EMailState.Read);
                        }
                        else
                        {
                            result = EMailStateHelper._setEmailStateInfo(eMailFolder, eMailID, this.__eMailAccount.__eMailAddress, EMailState.Unread);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_markEMailAsRead", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }

            return result;
        }

        #endregion

        #region EMail Account

        /// <summary>
        /// Opens the socket only; the login happens in _connectEMailAccount. A client that is
        /// already connected is left as it is. Failures are logged and give false.
        /// </summary>
        private bool _connectImap(Imap imap)
        {
            bool result = false;
            try
            {
                if (imap != null)
                {
                    if (imap.Socket.Connected == false)
                    {
                        // Autoconfig first tries implicit TLS on the library's default port, then
                        // falls back to a plain connection on the default port. The manual branch
                        // uses the stored port, and SslProtocols.None there means no implicit TLS.
                        if (this.__eMailAccount.__autoConfig == true)
                        {
                            try
                            {
                                imap.ConnectSSL(this.__eMailAccount.__serverIncoming);
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_connectImap", exception);
                                if (imap.Socket.Connected == false)
                                {
                                    imap.Connect(this.__eMailAccount.__serverIncoming);
                                    // On the plain fallback exactly one STARTTLS is issued: here
                                    // when the flag is off, and by the flag check below when it is
                                    // on.
                                    if (this.__eMailAccount.__serverIncomingSTARTTLS == false)
                                    {
                                        imap.StartTLS();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (this.__eMailAccount.__serverIncomingSSLTLS == System.Security.Authentication.SslProtocols.None)
                            {
                                imap.Connect(this.__eMailAccount.__serverIncoming, this.__eMailAccount.__serverIncomingPort);
                            }
                            else
                            {
                                imap.SSLConfiguration.EnabledSslProtocols = this.__eMailAccount.__serverIncomingSSLTLS;
                                imap.ConnectSSL(this.__eMailAccount.__serverIncoming, this.__eMailAccount.__serverIncomingPort);
                            }
                        }

                        // In the manual branch this upgrades a plain Connect on the configured
                        // port when STARTTLS is configured.
                        if (this.__eMailAccount.__serverIncomingSTARTTLS == true)
                        {
                            imap.StartTLS();
                        }


                    }
                    result = imap.Socket.Connected;
                }
            }
            catch (Exception exception)
            {
                result = false;
                ErrorHandling._writeToLogFile("MailManager", "_connectImap", exception);
                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Follows the same connection rules as _connectImap, applied to the POP3 client.
        /// </summary>
        private bool _connectPop3(Limilabs.Client.POP3.Pop3 pop3)
        {
            bool result = false;
            try
            {
                if (pop3 != null)
                {
                    if (pop3.Socket.Connected == false)
                    {
                        if (this.__eMailAccount.__autoConfig == true)
                        {
                            try
                            {
                                pop3.ConnectSSL(this.__eMailAccount.__serverIncoming);
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_connectPop3", exception);
                                if (pop3.Socket.Connected == false)
                                {
                                    pop3.Connect(this.__eMailAccount.__serverIncoming);
                                    if (this.__eMailAccount.__serverIncomingSTARTTLS == false)
                                    {
                                        pop3.StartTLS();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (this.__eMailAccount.__serverIncomingSSLTLS == System.Security.Authentication.SslProtocols.None)
                            {
                                pop3.Connect(this.__eMailAccount.__serverIncoming, this.__eMailAccount.__serverIncomingPort);
                            }
                            else
                            {
                                pop3.SSLConfiguration.EnabledSslProtocols = this.__eMailAccount.__serverIncomingSSLTLS;
                                pop3.ConnectSSL(this.__eMailAccount.__serverIncoming, this.__eMailAccount.__serverIncomingPort);
                            }
                        }
                        if (this.__eMailAccount.__serverIncomingSTARTTLS == true)
                        {
                            pop3.StartTLS();
                        }
                    }
                    result = pop3.Socket.Connected;
                }
            }
            catch (Exception exception)
            {
                result = false;
                ErrorHandling._writeToLogFile("MailManager", "_connectPop3", exception);
                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Information);
            }
            return result;
        }

        /// <summary>
        /// Connects to the outgoing server without logging in; _connectEMailAccount logs in
        /// afterwards.
        /// </summary>
        private bool _connectSmtp(Limilabs.Client.SMTP.Smtp smtp)
        {
            bool result = false;
            try
            {
                if (smtp != null)
                {
                    if (smtp.Socket.Connected == false)
                    {
                        // On the outgoing side the autoconfig fallback always issues STARTTLS
                        // after the plain connect and does not look at any flag.
                        if (this.__eMailAccount.__autoConfig == true)
                        {
                            try
                            {
                                smtp.ConnectSSL(this.__eMailAccount.__serverOutgoing);
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_connectSmtp", exception);
                                if (smtp.Socket.Connected == false)
                                {
                                    smtp.Connect(this.__eMailAccount.__serverOutgoing);
                                    smtp.StartTLS();
                                }
                            }
                        }
                        else
                        {
                            // In manual mode the STARTTLS flag takes precedence: while it is on,
                            // the configured SSL protocol set is not used.
                            if (this.__eMailAccount.__serverOutgoingSTARTTLS == true)
                            {
                                smtp.Connect(this.__eMailAccount.__serverOutgoing, this.__eMailAccount.__serverOutgoingPort);
                                smtp.StartTLS();
                            }
                            else if (this.__eMailAccount.__serverOutgoingSSLTLS == System.Security.Authentication.SslProtocols.None)
                            {
                                smtp.Connect(this.__eMailAccount.__serverOutgoing, this.__eMailAccount.__serverOutgoingPort);
                            }
                            else
                            {
                                smtp.SSLConfiguration.EnabledSslProtocols = this.__eMailAccount.__serverOutgoingSSLTLS;
                                smtp.ConnectSSL(this.__eMailAccount.__serverOutgoing, this.__eMailAccount.__serverOutgoingPort);
                            }
                        }
                    }
                    result = smtp.Socket.Connected;
                }
            }
            catch (Exception exception)
            {
                result = false;
                ErrorHandling._writeToLogFile("MailManager", "_connectSmtp", exception);
                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Information);
            }
            return result;
        }

        /// <summary>
        /// Opens the incoming session that matches the account's connection type and, when
        /// connectSmtp is set, an SMTP session as well. It then saves an EMailAccountState marked
        /// OK or Error.
        /// </summary>
        public bool _connectEMailAccount(bool connectSmtp)
        {
            bool result = false;
            EMailAccountState eMailAccountState = new EMailAccountState();
            try
            {
                // Cleared so that the description stored for an Error state comes from an
                // exception raised during this connect, not from an earlier one.
                ErrorHandling.__latestException = null;
                eMailAccountState.__creationDateTime = DateTime.Now;
                eMailAccountState.__eMailAccountAddress = this.__eMailAccount.__eMailAddress;
                eMailAccountState.__state = EMailAccountState.State.Init;

                // Dropping every open session first means each connect starts from new client
                // objects. Any Imap, Pop3 or Smtp reference taken before this call points to a
                // replaced instance, so callers must read the client from __eMailAccount again
                // afterwards.
                this._disconnectEMailAccount();

                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP
                    &&
                    this._connectImap(this.__eMailAccount.__imap) == true)
                {
                    try
                    {
                        // Gmail accounts log in to IMAP with OAuth2 and refresh the token when
                        // needed. Any failure, OAuth2 included, falls back to a plain Login with
                        // user name and password. If that also throws, the outer catch records the
                        // Error state.
                        if (this.__eMailAccount._isGoogleGMailAccount == true)
                        {
                            if (_loginImapOAUTH2() == false)
                            {
                                throw new Exception("OAuth2 login failed");
                            }
                        }
                        else
                        {
                            this.__eMailAccount.__imap.UseBestLogin(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandling._writeToLogFile("MailManager", "_connectEMailAccount", exception);
                        this.__eMailAccount.__imap.Login(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                    }

                    // Reaching this line means one of the logins above did not throw.
                    result = this.__eMailAccount.__imap.Socket.Connected;
                }

                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3
                    &&
                    this._connectPop3(this.__eMailAccount.__pop3) == true)
                {
                    try
                    {
                        if (this.__eMailAccount._isGoogleGMailAccount == true)
                        {
                            // POP3 and SMTP use the stored access token as it is; only the IMAP
                            // path refreshes it.
                            this.__eMailAccount.__pop3.LoginOAUTH2(this.__eMailAccount.__eMailAddress, this.__eMailAccount.__OAuthAccessToken);
                        }
                        else
                        {
                            this.__eMailAccount.__pop3.UseBestLogin(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandling._writeToLogFile("MailManager", "_connectEMailAccount", exception);
                        this.__eMailAccount.__pop3.Login(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                        TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
                    }

                    result = this.__eMailAccount.__pop3.Socket.Connected;
                }
           

                // SMTP is tried only after the incoming connection succeeded, and its outcome then
                // replaces result.
                if (connectSmtp == true)
                {
                    if (result == true)
                    {
                        if (this._connectSmtp(this.__eMailAccount.__smtp) == true)
                        {
                            // A port of 0 or less means none was configured. The port actually
                            // used is read from the live socket and kept on the account.
                            if (this.__eMailAccount.__serverOutgoingPort <= 0)
                            {
                                this.__eMailAccount.__serverOutgoingPort = ((System.Net.IPEndPoint)this.__eMailAccount.__smtp.Socket.RemoteEndPoint).Port;
                            }

                            try
                            {
                                if (this.__eMailAccount._isGoogleGMailAccount == true)
                                {
                                    this.__eMailAccount.__smtp.LoginOAUTH2(this.__eMailAccount.__eMailAddress, this.__eMailAccount.__OAuthAccessToken);
                                }
                                else
                                {
                                    this.__eMailAccount.__smtp.UseBestLogin(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                                }
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_connectEMailAccount", exception);
                                this.__eMailAccount.__smtp.Login(this.__eMailAccount.__userName, this.__eMailAccount.__password);
                                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
                            }

                            result = this.__eMailAccount.__smtp.Connected;
                        }
                    }
                }

                if (result == true)
                {
                    eMailAccountState.__state = EMailAccountState.State.OK;
                }
                else
                {
                    eMailAccountState.__state = EMailAccountState.State.Error;
                    eMailAccountState.__errorDescription = ErrorHandling.__latestException.Message;
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_connectEMailAccount", exception);
                eMailAccountState.__state = EMailAccountState.State.Error;
                eMailAccountState.__errorDescription = exception.Message;
                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
            }
            finally
            {
                // The state record is saved on every path, success or failure.
                EMailAccountHelper._saveState(eMailAccountState);
            }
            return result;
        }

        /// <summary>
        /// Closes whichever of the IMAP, POP3 and SMTP clients are connected. In finally it always
        /// replaces all three with fresh unconnected instances, even when Close throws, so callers
        /// never see a null client afterwards and can test Socket.Connected directly. Returns true
        /// when at least one connection was open.
        /// </summary>
        public bool _disconnectEMailAccount()
        {
            bool result = false;
            try
            {
                if (this.__eMailAccount != null)
                {
                    if (this.__eMailAccount.__imap != null
                        &&
                        this.__eMailAccount.__imap.Socket.Connected == true)
                    {
                        this.__eMailAccount.__imap.Close();
                        this.__eMailAccount.__imap = null;
                        result = true;
                    }

                    if (this.__eMailAccount.__pop3 != null
                        &&
                        this.__eMailAccount.__pop3.Socket.Connected == true)
                    {
                        this.__eMailAccount.__pop3.Close();
                        this.__eMailAccount.__pop3 = null;
                        result = true;
                    }

                    if (this.__eMailAccount.__smtp != null
                        &&
                        this.__eMailAccount.__smtp.Socket.Connected == true)
                    {
                        this.__eMailAccount.__smtp.Close();
                        this.__eMailAccount.__smtp = null;
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_disconnectEMailAccount", exception);
            }
            finally
            {
                if (this.__eMailAccount != null)
                {
                    this.__eMailAccount.__imap = new Imap();
                    this.__eMailAccount.__pop3 = new Limilabs.Client.POP3.Pop3();
                    this.__eMailAccount.__smtp = new Limilabs.Client.SMTP.Smtp();
                }
            }
            return result;
        }

        private bool _loginImapOAUTH2()
        {
            if (this.__eMailAccount == null)
            {
                return false;
            }

            // The cached token is used only while its timeout, in UTC, lies in the future. A
            // rejected login clears the token, so the refresh block below runs in the same call.
            if (String.IsNullOrEmpty(this.__eMailAccount.__OAuthAccessToken) == false
                &&
                this.__eMailAccount.__OAuthTokenTimeout > DateTime.UtcNow)
            {
                try
                {
                    this.__eMailAccount.__imap.LoginOAUTH2(this.__eMailAccount.__eMailAddress, this.__eMailAccount.__OAuthAccessToken);
                    return true;
                }
                catch
                {
                    this.__eMailAccount.__OAuthAccessToken = null;
                }
            }

            if (String.IsNullOrEmpty(this.__eMailAccount.__OAuthAccessToken) == true
                ||
                this.__eMailAccount.__OAuthTokenTimeout < DateTime.UtcNow)
            {
                Google.Apis.Auth.OAuth2.UserCredential credential = this._googleOAuth2Manager._getCredential(this.__eMailAccount.__eMailAddress);
                if (credential != null)
                {
                    this.__eMailAccount.__OAuthAccessToken = credential.Token.AccessToken;
                    this.__eMailAccount.__OAuthRefreshToken = credential.Token.RefreshToken;
                    this.__eMailAccount.__OAuthIdToken = credential.Token.IdToken;
                    // Expiry is issue time plus lifetime: a token issued at 10:00:00 UTC with 3599
                    // seconds expires at 10:59:59. A missing lifetime counts as 0, so the token is
                    // already expired and will be fetched again on the next login.
                    this.__eMailAccount.__OAuthTokenTimeout = credential.Token.IssuedUtc.AddSeconds(credential.Token.ExpiresInSeconds.GetValueOrDefault());
                    // The account is saved with the new tokens before the login, so they are kept
                    // even if the IMAP login then throws.
                    this.__eMailAccount._save();
                    this.__eMailAccount.__imap.LoginOAUTH2(this.__eMailAccount.__eMailAddress, this.__eMailAccount.__OAuthAccessToken);
                    return true;
                }
            }
            // No credential was available; the caller treats false as a failed OAuth2 login.
            return false;
        }

        /// <summary>
        /// Matching is trimmed and case-insensitive. A backslash in either name is read as the
        /// server's hierarchy separator, so a local "INBOX\Archive" matches the server's
        /// "INBOX/Archive", or "INBOX.Archive" where the separator is a dot. Each call lists all
        /// folders on the server. A closed connection or any failure gives false.
        /// </summary>
        public bool _existFolder(Imap imap, string folderName)
        {
            bool result = false;
            
            try
            {
                if (imap != null && imap.Socket.Connected == true)
                {
                    List<FolderInfo> folders = imap.GetFolders();
                    if (folders != null && folders.Count > 0)
                    {
                        result =
                            folders.Find(x => x.Name.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString()) == folderName.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString())) != null;
                    }
                }
            }
            catch 
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Uses the same matching as _existFolder and returns the server's own spelling of the
        /// name. The input comes back unchanged when it is empty, when the client is not connected
        /// or when nothing matches.
        /// </summary>
        public string _getFolderName(Imap imap, string folderName)
        {
            string result = folderName;
            try
            {
                if (imap != null 
                    &&
                    imap.Socket.Connected == true 
                    &&
                    String.IsNullOrEmpty(folderName)==false)
                {
                    List<FolderInfo> folders = imap.GetFolders();
                    if (folders != null && folders.Count > 0)
                    {
                        FolderInfo folder =
                            folders.Find(x => x.Name.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString()) == folderName.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString()));
                        if (folder != null)
                        {
                            result = folder.Name;
                        }
                    }
                }
            }
            catch 
            {
                result = folderName;
            }
            return result;
        }

        /// <summary>
        /// Uses the same matching as _existFolder and selects the folder it finds, so later UID
        /// commands act on it. Gives false when nothing matches or the server call throws.
        /// </summary>
        private bool _selectFolder(Imap imap, string folderName)
        {
            bool result = false;
            try
            {
                if (imap != null && imap.Socket.Connected == true && String.IsNullOrEmpty(folderName) == false)
                {
                    List<FolderInfo> folders = imap.GetFolders();
                    if (folders != null && folders.Count > 0)
                    {
                        FolderInfo folder =
                            folders.Find(x => x.Name.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString()) == folderName.Trim().ToLower().Replace(@"\", x.SeparatorCharacter.ToString()));
                        if (folder != null)
                        {
                            imap.Select(folder);
                            result = true;
                        }
                    }
                }
            }
            catch 
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Connects to the incoming server and SMTP and records any unknown ports from the live
        /// sockets. It then reads the inbox or the POP3 message list and sends a test mail to the
        /// account's own address. Returns true only when both the read and the send succeed. body
        /// must not be empty, because _sendEMail refuses an empty body.
        /// </summary>
        public bool _testConnection(string body)
        {
            bool result = false;
            try
            {
                if (this.__eMailAccount != null)
                {
                    if (this._connectEMailAccount(true) == true)
                    {
                        if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                        {
                            try
                            {
                                if (this.__eMailAccount.__serverIncomingPort <= 0)
                                {
                                    this.__eMailAccount.__serverIncomingPort = ((System.Net.IPEndPoint)this.__eMailAccount.__imap.Socket.RemoteEndPoint).Port;
                                }
                                this.__eMailAccount.__imap.SelectInbox();
                                // A returned list, even an empty one, counts as a successful read.
                                result = this.__eMailAccount.__imap.GetAll() != null;
                            }
                            catch 
                            {
                                result = false;
                            }
                        }
                        if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                        {
                            try
                            {
                                if (this.__eMailAccount.__serverIncomingPort <= 0)
                                {
                                    this.__eMailAccount.__serverIncomingPort = ((System.Net.IPEndPoint)this.__eMailAccount.__pop3.Socket.RemoteEndPoint).Port;
                                }
                                result = this.__eMailAccount.__pop3.GetAll() != null;
                            }
                            catch
                            {
                                result = false;
                            }
                        }
                        try
                        {
                            if (this.__eMailAccount.__serverOutgoingPort <= 0)
                            {
                                this.__eMailAccount.__serverOutgoingPort = ((System.Net.IPEndPoint)this.__eMailAccount.__smtp.Socket.RemoteEndPoint).Port;
                            }
                            // No folder is passed, so the test mail is not stored locally.
                            result = this._sendEMail(null, this.__eMailAccount.__eMailAddress, null, null, "Test EMail", body, null, null, false, false) && result;
                        }
                        catch (Exception exception)
                        {
                            result = false;
                            ErrorHandling._writeToLogFile("MailManager", "_testConnection", exception);
                            TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                result = false;
                ErrorHandling._writeToLogFile("MailManager", "_testConnection", exception);
                TaskInfoHelper._appendTaskInformationFile("MailManager - " + Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddress), exception.Message, TaskInfoMessage.MessageType.Error);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// The custom header AnswerFromEMailID holds the path of the replied-to mail, relative to
        /// the mail root. That mail's .ext sidecar receives the path of the sent copy. The
        /// replied-to mail is marked Answer only after the sidecar was saved.
        /// </summary>
        private void _setAnswerEMailFilePath(IMail eMail, string eMailFolder, string eMailID)
        {
            try
            {
                if (eMail != null
                    &&
                    String.IsNullOrEmpty(eMailFolder) == false
                    &&
                    String.IsNullOrEmpty(eMailID) == false
                    &&
                    eMail.Headers != null
                    &&
                    eMail.Headers.Count > 0
                    &&
                    eMail.Headers["AnswerFromEMailID"] != null)
                {
                    string answerFromPath = eMail.Headers["AnswerFromEMailID"];
                    if (String.IsNullOrEmpty(answerFromPath) == false)
                    {
                        // A leading backslash would make Path.Combine treat the part as rooted and
                        // drop the mail root.
                        if (answerFromPath.Trim().StartsWith(@"\"))
                        {
                            answerFromPath = answerFromPath.Substring(1);
                        }

                        string fromAnswerEMailFilePath = Path.Combine(RunTime.__applicationEMailPath, answerFromPath);
                        EMailGridObject eMailGridObject = new EMailGridObject();
                        if (eMailGridObject._loadFromEXT(fromAnswerEMailFilePath + ".ext") == true)
                        {
                            string toEMailPath = RunTime.__applicationEMailPath;
                            toEMailPath = Path.Combine(toEMailPath, this.__eMailAccount.__eMailAddress, eMailFolder, eMailID + ".eml");
                            // Server names such as "INBOX/Sent" become the local path
                            // "INBOX\Sent".
                            toEMailPath = toEMailPath.Replace("/", @"\").Replace(@"\\", @"\");
                            eMailGridObject.__answerEMailFilePath = toEMailPath;

                            if (eMailGridObject._save(fromAnswerEMailFilePath + ".ext") == true)
                            {
                                EMailStateHelper._setEmailStateInfo(fromAnswerEMailFilePath, EMailState.Answer);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_setAnswerEMailFilePath", exception);
            }
        }

        /// <summary>
        /// Builds one mail and either sends it or stores it as a draft. body must be non-empty and,
        /// unless isDraft is set, at least one To, Cc or Bcc address must be valid. For IMAP,
        /// drafts go to the server's Drafts folder; drafts are stored locally under eMailFolder.
        /// </summary>
        public bool _sendEMail(string eMailFolder, string receiver, string receiverCC, string receiverBCC, string subject, string body, string mediaFolder, List<string> attachments, bool isDraft, bool isDefaultDraft, bool readReceipt = false, bool highPriority = false)
        {
            bool result = false;
            long resultUpload = 0;
            int countAllAddresses = 0;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(body) == false)
                {
                    if (subject == null)
                    {
                        subject = String.Empty;
                    }

                    if (Validation._isValidEmail(receiver) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiver) == false && receiver.IndexOf(";") > 0)
                    {
                        string[] receivers = receiver.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    if (Validation._isValidEmail(receiverCC) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiverCC) == false && receiverCC.IndexOf(";") > 0)
                    {
                        string[] receivers = receiverCC.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    if (Validation._isValidEmail(receiverBCC) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiverBCC) == false && receiverBCC.IndexOf(";") > 0)
                    {
                        string[] receivers = receiverBCC.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    // Drafts need no recipients.
                    if (isDraft == true || (isDraft == false && countAllAddresses > 0))
                    {
                        LoadHtmlConfiguration loadHtmlConfiguration = new LoadHtmlConfiguration()
                        {
                            ConvertDataUris = true,
                            ConvertLocalPaths = true,
                            RootFolder = Format._replaceIsNullOrEmpty(mediaFolder, ".")
                        };

                        MailBuilder mailBuilder = new MailBuilder();
                        if (readReceipt == true)
                        {
                            mailBuilder.RequestReadReceipt();
                        }
                        if (highPriority == true)
                        {
                            mailBuilder.PriorityHigh();
                            mailBuilder.Importance = MimeImportance.High;
                        }
                        // Sender and From both use the alias, or the address's local part without
                        // dots when no alias is set.
                        mailBuilder.Sender = new MailBox(this.__eMailAccount.__eMailAddress, Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddressAlias, this.__eMailAccount.__eMailAddress.Split('@')[0].Replace(".", "")));
                        if (Validation._isValidEmail(receiver) == true)
                        {
                            mailBuilder.To.Add(new MailBox(receiver, receiver.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiver) == false && receiver.IndexOf(";") > 0)
                        {
                            string[] receivers = receiver.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.To.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }
                        mailBuilder.From.Add(new MailBox(this.__eMailAccount.__eMailAddress, Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddressAlias, this.__eMailAccount.__eMailAddress.Split('@')[0].Replace(".", ""))));
                        mailBuilder.Subject = subject;
                        mailBuilder.LoadHtml(body, loadHtmlConfiguration);

                        if (Validation._isValidEmail(receiverCC) == true)
                        {
                            mailBuilder.Cc.Add(new MailBox(receiverCC, receiverCC.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiverCC) == false && receiverCC.IndexOf(";") > 0)
                        {
                            string[] receivers = receiverCC.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.Cc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }

                        if (Validation._isValidEmail(receiverBCC) == true)
                        {
                            mailBuilder.Bcc.Add(new MailBox(receiverBCC, receiverBCC.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiverBCC) == false && receiverBCC.IndexOf(";") > 0)
                        {
                            string[] receivers = receiverBCC.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.Bcc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }

                        if (attachments != null && attachments.Count > 0)
                        {
                            foreach (string attachment in attachments)
                            {
                                mailBuilder.AddAttachment(attachment);
                            }
                        }
                        IMail eMail = mailBuilder.Create();

                        if (isDraft == false)
                        {
                            try
                            {
                                // When the first connect leaves the SMTP socket closed, the check
                                // below makes a second attempt.
                                if (this.__eMailAccount != null && this.__eMailAccount.__smtp == null)
                                {
                                    this.__eMailAccount.__smtp = new Limilabs.Client.SMTP.Smtp();
                                    this._connectEMailAccount(true);
                                }
                                if (this.__eMailAccount.__smtp.Socket.Connected == false)
                                {
                                    this._connectEMailAccount(true);
                                }
                                if (this.__eMailAccount.__smtp.Socket.Connected == true)
                                {
                                    Limilabs.Client.SMTP.ISendMessageResult sendMessageResult =
                                        this.__eMailAccount.__smtp.SendMessage(this._fixEMLError(eMail));
                                    if (sendMessageResult.Status == Limilabs.Client.SMTP.SendMessageStatus.Accepted)
                                    {
                                        result = true;
                                        if (readReceipt == true)
                                        {
                                            // A failing read receipt is ignored, so it cannot turn
                                            // an accepted send into a failure.
                                            try
                                            {
                                                IMail readReceiptEMail = new ReadReceiptBuilder(eMail)
                                                    .WasDisplayed(new MailBox(this.__eMailAccount.__eMailAddress))
                                                    .Create();

                                                this.__eMailAccount.__smtp.SendMessage(readReceiptEMail);
                                            }
                                            catch
                                            {

                                            }
                                        }
                                        // The read receipt above has to go out before this upload.
                                        // _uploadEMail disconnects in its finally block, and that
                                        // closes the SMTP session as well as the IMAP one.
                                        if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                                        {
                                            resultUpload = this._uploadEMail(EMailFolderType.Sent, eMail);
                                        }
                                        if (String.IsNullOrEmpty(eMailFolder) == false)
                                        {
                                            if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                                            {
                                                // The UID of the Sent copy becomes the local file
                                                // name. When the upload failed it is -1, and
                                                // _saveEMailToLocalFolder then names the file after
                                                // the Message-ID instead. Without a target folder,
                                                // result stays true from the accepted send.
                                                result = this._saveEMailToLocalFolder(eMailFolder, eMail, resultUpload.ToString(), true, EMailState.Read, false);
                                            }
                                            if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                                            {
                                                result = this._saveEMailToLocalFolder(eMailFolder, eMail, Guid.NewGuid().ToString(), true, EMailState.Read, false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ErrorHandling._writeToLogFile("MailManager", "_sendEMail" + Environment.NewLine + sendMessageResult.ToString(), null);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_sendEMail", exception);
                                result = false;
                            }
                        }
                        else
                        {
                            if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                            {
                                // The local draft is written only after the server upload returned
                                // a UID, which then becomes its file name.
                                resultUpload = this._uploadEMail(EMailFolderType.Draft, eMail);
                                if (resultUpload > -1 && String.IsNullOrEmpty(eMailFolder) == false)
                                {
                                    result = this._saveEMailToLocalFolder(eMailFolder, eMail, resultUpload.ToString(), true, EMailState.Read, isDefaultDraft);
                                }
                            }
                            if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                            {
                                // POP3 drafts get a GUID as their file name.
                                result = this._saveEMailToLocalFolder(eMailFolder, eMail, Guid.NewGuid().ToString(), true, EMailState.Read, isDefaultDraft);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_sendEMail", exception);
            }
            return result;
        }

        /// <summary>
        /// Sends a stored .eml, files the sent copy locally and then removes the source file and
        /// its sidecars.
        /// </summary>
        public bool _sendEMail(string eMailFilePath)
        {
            bool result = false;
            try
            {
                if (String.IsNullOrEmpty(eMailFilePath) == false && IO._existFile(eMailFilePath) == true)
                {
                    IMail eMail = EMailOperationHelper._loadEMail(eMailFilePath);
                    if (eMail != null)
                    {
                        // Sets the HTML part to base64 text/html named "EMail", matching what
                        // _createEMail applies.
                        eMail.HtmlData.ContentTransferEncoding = MimeEncoding.Base64;
                        eMail.HtmlData.ContentType = ContentType.TextHtml;
                        eMail.HtmlData.FileName = "EMail";
                        if (this.__eMailAccount != null
                            &&
                            this.__eMailAccount.__smtp == null)
                        {
                            this.__eMailAccount.__smtp = new Limilabs.Client.SMTP.Smtp();
                            this._connectEMailAccount(true);
                        }
                        if (this.__eMailAccount.__smtp.Socket.Connected == false)
                        {
                            this._connectEMailAccount(true);
                        }
                        if (this.__eMailAccount.__smtp.Socket.Connected == true)
                        {
                            Limilabs.Client.SMTP.ISendMessageResult sendMessageResult = this.__eMailAccount.__smtp.SendMessage(this._fixEMLError(eMail));
                            if (sendMessageResult.Status == Limilabs.Client.SMTP.SendMessageStatus.Accepted)
                            {
                                string resultUpload = String.Empty;
                                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                                {
                                    resultUpload = this._uploadEMail(EMailFolderType.Sent, eMail).ToString();
                                }
                                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                                {
                                    resultUpload = Guid.NewGuid().ToString();
                                }
                                // The source is marked Answer as soon as the server has accepted
                                // it, before the Sent copy is stored.
                                EMailStateHelper._setEmailStateInfo(eMailFilePath, EMailState.Answer);
                                // For POP3 this returns "Sent" without connecting. For IMAP it is
                                // the server's Sent folder name, and the call disconnects.
                                string eMailFolder = this._getImapFolderName(this.__eMailAccount, EMailFolderType.Sent, "Sent");
                                // A failed upload gives "-1", which is not empty;
                                // _saveEMailToLocalFolder then uses the Message-ID as the file
                                // name.
                                if (String.IsNullOrEmpty(resultUpload) == false && String.IsNullOrEmpty(eMailFolder) == false)
                                {
                                    result = this._saveEMailToLocalFolder(eMailFolder, eMail, resultUpload, true, EMailState.Read, false);
                                }
                                // The source files are deleted only after the Sent copy was
                                // written, so a failed local save leaves the source file in place.
                                if (result == true)
                                {
                                    this._setAnswerEMailFilePath(eMail, eMailFolder, resultUpload);
                                    IO._deleteFile(eMailFilePath);
                                    IO._deleteFile(eMailFilePath + ".htm");
                                    IO._deleteFile(eMailFilePath + ".html");
                                    IO._deleteFile(eMailFilePath + ".ext");
                                    EMailStateHelper._setEmailStateInfo(eMailFilePath, EMailState.Delete);
                                }
                            }
                            else
                            {
                                ErrorHandling._writeToLogFile("MailManager", "_sendEMail" + Environment.NewLine + sendMessageResult.ToString(), null);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_sendEMail", exception);
            }
            return result;
        }

        /// <summary>
        /// Sends a mail that is already built and files it in the Sent folder; no source file is
        /// touched.
        /// </summary>
        public bool _sendEMail(IMail eMail)
        {
            bool result = false;
            long resultUpload = 0;

            try
            {
                if (eMail != null)
                {
                    if (this.__eMailAccount != null
                        &&
                        this.__eMailAccount.__smtp == null)
                    {
                        this.__eMailAccount.__smtp = new Limilabs.Client.SMTP.Smtp();
                        this._connectEMailAccount(true);
                    }
                    if (this.__eMailAccount.__smtp.Socket.Connected == false)
                    {
                        this._connectEMailAccount(true);
                    }
                    if (this.__eMailAccount.__smtp.Socket.Connected == true)
                    {
                        Limilabs.Client.SMTP.ISendMessageResult sendMessageResult = this.__eMailAccount.__smtp.SendMessage(this._fixEMLError(eMail));
                        if (sendMessageResult.Status == Limilabs.Client.SMTP.SendMessageStatus.Accepted)
                        {
                            if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                            {
                                resultUpload = this._uploadEMail(EMailFolderType.Sent, eMail);
                            }
                            string eMailFolder = this._getImapFolderName(this.__eMailAccount, EMailFolderType.Sent, "Sent");
                            if (String.IsNullOrEmpty(eMailFolder) == false)
                            {
                                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                                {
                                    result = this._saveEMailToLocalFolder(eMailFolder, eMail, resultUpload.ToString(), true, EMailState.Read, false);
                                }
                                if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.POP3)
                                {
                                    result = this._saveEMailToLocalFolder(eMailFolder, eMail, Guid.NewGuid().ToString(), true, EMailState.Read, false);
                                }
                            }
                        }
                        else
                        {
                            ErrorHandling._writeToLogFile("MailManager", "_sendEMail" + Environment.NewLine + sendMessageResult.ToString(), null);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_sendEMail", exception);
            }
            return result;
        }

        /// <summary>
        /// Splits a stored .eml by the configured size in megabytes and sends the parts in order
        /// over one SMTP session. Each part is sent as stored, without the rebuild the other send
        /// methods apply, and no Sent copy is made.
        /// </summary>
        public bool _sendSplittedEMail(string eMailFilePath)
        {
            bool result = false;
            try
            {
                if (String.IsNullOrEmpty(eMailFilePath) == false 
                    && 
                    IO._existFile(eMailFilePath) == true)
                {
                    if (this.__eMailAccount != null
                        &&
                        this.__eMailAccount.__smtp == null)
                    {
                        this.__eMailAccount.__smtp = new Limilabs.Client.SMTP.Smtp();
                        this._connectEMailAccount(true);
                    }
                    if (this.__eMailAccount.__smtp.Socket.Connected == false)
                    {
                        this._connectEMailAccount(true);
                    }
                    if (this.__eMailAccount.__smtp.Socket.Connected == true)
                    {
                        //Split EMail

                        List<string> eMailSplittedFilePathList = EMailOperationHelper._splitEMailBySize(eMailFilePath, RunTime._configManager.__splitEMailSize, FRAMEWORK.Global.FilesComposer.SizeType.MBytes);
                        if (eMailSplittedFilePathList != null && eMailSplittedFilePathList.Count > 0)
                        {
                            int countSendSplittedEMail = 0;
                            foreach (string eMailSplittedFilePath in eMailSplittedFilePathList)
                            {
                                IMail eMail = EMailOperationHelper._loadEMail(eMailSplittedFilePath);
                                if (eMail != null)
                                {
                                    Limilabs.Client.SMTP.ISendMessageResult sendMessageResult = this.__eMailAccount.__smtp.SendMessage(eMail);
                                    if (sendMessageResult.Status == Limilabs.Client.SMTP.SendMessageStatus.Accepted)
                                    {
                                        countSendSplittedEMail++;
                                    }
                                    else
                                    {
                                        ErrorHandling._writeToLogFile("MailManager", "_sendEMail" + Environment.NewLine + sendMessageResult.ToString(), null);
                                        // The first rejected part stops the loop, so the parts
                                        // after it are never sent.
                                        break;
                                    }
                                }

                            }
                            // Success needs every part accepted. A part that fails to load is
                            // skipped without stopping the loop, but it still leaves the count
                            // short: with 3 parts and the second unreadable, 2 are sent and the
                            // result is false.
                            result = countSendSplittedEMail == eMailSplittedFilePathList.Count;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_sendSplittedEMail", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the mail through a fresh MailBuilder that carries only the fields listed here.
        /// Attachments without a file name or with a ".dat" name are dropped, only the HTML body is
        /// carried over, and custom headers such as AnswerFromEMailID are not copied. A null mail
        /// is returned unchanged.
        /// </summary>
        public IMail _fixEMLError(IMail eMail)
        {
            if (eMail != null)
            {
                MailBuilder mailBuilder = new MailBuilder();

                if (eMail.Attachments != null && eMail.Attachments.Count > 0)
                {
                    foreach (Limilabs.Mail.MIME.MimeData attachment in eMail.Attachments)
                    {
                        if (attachment.HasFileName == true && attachment.SafeFileName != null && attachment.SafeFileName.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase) == false)
                        {
                            mailBuilder.AddAttachment(attachment);
                        }
                    }
                }

                if (eMail.Visuals != null && eMail.Visuals.Count > 0)
                {
                    foreach (Limilabs.Mail.MIME.MimeData visual in eMail.Visuals)
                    {
                        mailBuilder.AddVisual(visual);
                    }
                }

                if (eMail.Bcc != null && eMail.Bcc.Count > 0)
                {
                    foreach (MailAddress bcc in eMail.Bcc)
                    {
                        mailBuilder.Bcc.Add(bcc);
                    }
                }

                if (eMail.Cc != null && eMail.Cc.Count > 0)
                {
                    foreach (MailAddress cc in eMail.Cc)
                    {
                        mailBuilder.Cc.Add(cc);
                    }
                }

                if (eMail.NotificationTo != null && eMail.NotificationTo.Count > 0)
                {
                    foreach (MailBox notificationTo in eMail.NotificationTo)
                    {
                        mailBuilder.NotificationTo.Add(notificationTo);
                    }
                }

                if (eMail.From != null && eMail.From.Count > 0)
                {
                    foreach (MailBox from in eMail.From)
                    {
                        mailBuilder.From.Add(from);
                    }
                }

                if (eMail.To != null && eMail.To.Count > 0)
                {
                    foreach (MailAddress to in eMail.To)
                    {
                        mailBuilder.To.Add(to);
                    }
                }

                if (eMail.ReplyTo != null && eMail.ReplyTo.Count > 0)
                {
                    foreach (MailAddress replyTo in eMail.ReplyTo)
                    {
                        mailBuilder.ReplyTo.Add(replyTo);
                    }
                }

                if (eMail.ReturnReceiptTo != null && eMail.ReturnReceiptTo.Count > 0)
                {
                    foreach (MailBox returnReceiptTo in eMail.ReturnReceiptTo)
                    {
                        mailBuilder.ReturnReceiptTo.Add(returnReceiptTo);
                    }
                }


                mailBuilder.Date = eMail.Date;
                mailBuilder.EnvelopeFrom = eMail.EnvelopeFrom;
                mailBuilder.EnvelopeTo = eMail.EnvelopeTo;
                mailBuilder.Html = eMail.Html;
                mailBuilder.Importance = eMail.Importance;
                mailBuilder.InReplyTo = eMail.InReplyTo;
                mailBuilder.MessageID = eMail.MessageID;
                mailBuilder.Priority = eMail.Priority;
                mailBuilder.RcptTo = eMail.RcptTo;
                mailBuilder.Sender = eMail.Sender;
                mailBuilder.Sensitivity = eMail.Sensitivity;
                mailBuilder.Subject = eMail.Subject;
                return mailBuilder.Create();
            }
            return eMail;
        }

        /// <summary>
        /// Builds the mail with the overload below and saves it as .eml. Returns false when
        /// building gave null or when the file is missing afterwards.
        /// </summary>
        public bool _createEMail(string eMailFilePath, string receiver, string receiverCC, string receiverBCC, string subject, string body, string mediaFolder, List<string> attachments, HtmlParserHelper.ValidEMailHTMLReturnObject validEMailHTMLReturnObject, bool readReceipt = false, bool highPriority = false, bool saveAsDraftOrTemplate = false, string answerFromEMailID = null)
        {
            bool result = false;
            try
            {
                if (this.__eMailAccount != null
                    &&
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(body) == false && String.IsNullOrEmpty(eMailFilePath) == false)
                {
                    IMail eMail = this._createEMail(receiver, receiverCC, receiverBCC, subject, body, mediaFolder, attachments, validEMailHTMLReturnObject, readReceipt, highPriority, saveAsDraftOrTemplate, answerFromEMailID);
                    if (eMail != null)
                    {
                        eMail.Save(eMailFilePath);
                        result = IO._existFile(eMailFilePath);
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_createEMail", exception);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the account is missing or invalid, when body is empty, or when no
        /// recipient is valid and saveAsDraftOrTemplate is false. Exceptions are logged.
        /// </summary>
        public IMail _createEMail(string receiver, string receiverCC, string receiverBCC, string subject, string body, string mediaFolder, List<string> attachments, HtmlParserHelper.ValidEMailHTMLReturnObject validEMailHTMLReturnObject = null, bool readReceipt = false, bool highPriority = false, bool saveAsDraftOrTemplate = false, string answerFromEMailID = null)
        {
            int countAllAddresses = 0;
            IMail eMail = null;
            try
            {
                if (this.__eMailAccount != null
                    && 
                    Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true
                    &&
                    String.IsNullOrEmpty(body) == false)
                {
                    if (subject == null)
                    {
                        subject = String.Empty;
                    }

                    if (Validation._isValidEmail(receiver) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiver) == false && receiver.IndexOf(";") > 0)
                    {
                        string[] receivers = receiver.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    if (Validation._isValidEmail(receiverCC) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiverCC) == false && receiverCC.IndexOf(";") > 0)
                    {
                        string[] receivers = receiverCC.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    if (Validation._isValidEmail(receiverBCC) == true)
                    {
                        countAllAddresses++;
                    }
                    else if (String.IsNullOrEmpty(receiverBCC) == false && receiverBCC.IndexOf(";") > 0)
                    {
                        string[] receivers = receiverBCC.Split(';');
                        foreach (string receiverItem in receivers)
                        {
                            if (Validation._isValidEmail(receiverItem) == true)
                            {
                                countAllAddresses++;
                            }
                        }
                    }

                    if (countAllAddresses > 0 || saveAsDraftOrTemplate == true)
                    {
                        LoadHtmlConfiguration loadHtmlConfiguration = new LoadHtmlConfiguration()
                        {
                            ConvertDataUris = true,
                            ConvertLocalPaths = true,
                            RootFolder = Format._replaceIsNullOrEmpty(mediaFolder, ".")
                        };

                        MailBuilder mailBuilder = new MailBuilder();
                        if (String.IsNullOrEmpty(answerFromEMailID) == false)
                        {
                            // Carries the path of the mail being answered; _setAnswerEMailFilePath
                            // reads it back after sending.
                            mailBuilder.AddCustomHeader("AnswerFromEMailID", answerFromEMailID);
                        }
                        if (readReceipt == true)
                        {
                            mailBuilder.RequestReadReceipt();
                        }
                        if (highPriority == true)
                        {
                            mailBuilder.PriorityHigh();
                            mailBuilder.Importance = MimeImportance.High;
                        }
                        mailBuilder.Sender = new MailBox(this.__eMailAccount.__eMailAddress, Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddressAlias, this.__eMailAccount.__eMailAddress.Split('@')[0].Replace(".", "")));
                        if (Validation._isValidEmail(receiver) == true)
                        {
                            mailBuilder.To.Add(new MailBox(receiver, receiver.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiver) == false && receiver.IndexOf(";") > 0)
                        {
                            string[] receivers = receiver.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.To.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }
                        byte[] alternative = Encoding.ASCII.GetBytes("ALTERNATIVE ANSICHT");
                        mailBuilder.AddAlternative(alternative);
                        mailBuilder.From.Add(new MailBox(this.__eMailAccount.__eMailAddress, Format._replaceIsNullOrEmpty(this.__eMailAccount.__eMailAddressAlias, this.__eMailAccount.__eMailAddress.Split('@')[0].Replace(".", ""))));
                        mailBuilder.Subject = subject;
                        mailBuilder.LoadHtml(body, loadHtmlConfiguration);

                        if (validEMailHTMLReturnObject != null && validEMailHTMLReturnObject.__countBase64Images > 0)
                        {
                            int tempImageCounter = -1;
                            foreach (string imageBase64 in validEMailHTMLReturnObject.__base64Images)
                            {
                                if (String.IsNullOrEmpty(imageBase64) == false)
                                {
                                    byte[] imageData = null;
                                    try
                                    {
                                        // For a data URI, everything up to and including "base64,"
                                        // (7 characters) is removed.
                                        if (imageBase64.IndexOf("base64,", StringComparison.InvariantCultureIgnoreCase) > 0)
                                        {
                                            string encodedData = imageBase64.Substring(imageBase64.IndexOf("base64,", StringComparison.InvariantCultureIgnoreCase) + 7);
                                            // Base64 length must be a multiple of 4, so up to two
                                            // "=" are appended: 18 characters become 20. A length
                                            // with remainder 1 is still invalid after two
                                            // additions, decoding throws and the image is skipped.
                                            if (encodedData.Length % 4 != 0)
                                            {
                                                encodedData = encodedData + "=";
                                                if (encodedData.Length % 4 != 0)
                                                {
                                                    encodedData = encodedData + "=";
                                                }
                                            }
                                            imageData = Convert.FromBase64String(encodedData);
                                        }
                                        else
                                        {
                                            imageData = Convert.FromBase64String(imageBase64);
                                        }

                                        if (imageData != null)
                                        {
                                            // Content-IDs run Image0, Image1 and so on over the
                                            // successfully decoded images only; an image that
                                            // fails uses no number.
                                            tempImageCounter++;
                                            Limilabs.Mail.MIME.MimeData mimeData = mailBuilder.AddVisual(imageData);
                                            mimeData.ContentId = "Image" + tempImageCounter.ToString();
                                            mimeData.FileName = mimeData.ContentId;

                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                        if (Validation._isValidEmail(receiverCC) == true)
                        {
                            mailBuilder.Cc.Add(new MailBox(receiverCC, receiverCC.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiverCC) == false && receiverCC.IndexOf(";") > 0)
                        {
                            string[] receivers = receiverCC.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.Cc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }

                        if (Validation._isValidEmail(receiverBCC) == true)
                        {
                            mailBuilder.Bcc.Add(new MailBox(receiverBCC, receiverBCC.Split('@')[0].Replace(".", "")));
                        }
                        else if (String.IsNullOrEmpty(receiverBCC) == false && receiverBCC.IndexOf(";") > 0)
                        {
                            string[] receivers = receiverBCC.Split(';');
                            foreach (string receiverItem in receivers)
                            {
                                if (Validation._isValidEmail(receiverItem) == true)
                                {
                                    mailBuilder.Bcc.Add(new MailBox(receiverItem, receiverItem.Split('@')[0].Replace(".", "")));
                                }
                            }
                        }

                        if (attachments != null && attachments.Count > 0)
                        {
                            foreach (string attachment in attachments)
                            {
                                if (String.IsNullOrEmpty(attachment) == false && IO._existFile(attachment) == true)
                                {
                                    mailBuilder.AddAttachment(attachment);

                                }
                            }
                        }
                        eMail = mailBuilder.Create();
                        // The HTML part is stored base64-encoded as text/html named "EMail".
                        eMail.HtmlData.ContentTransferEncoding = MimeEncoding.Base64;
                        eMail.HtmlData.ContentType = ContentType.TextHtml;
                        eMail.HtmlData.FileName = "EMail";

                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_createEMail", exception);
            }
            return eMail;
        }

        /// <summary>
        /// Saves the mail as &lt;eMailID&gt;.eml in toFolder under the account's directory. "/" is
        /// mapped to "\" and doubled backslashes are collapsed.
        /// </summary>
        public bool _saveEMailToLocalFolder(string toFolder, IMail eMail, string eMailID, bool setEMailState, EMailState eMailState, bool isDefaultDraft)
        {
            bool result = false;
            try
            {
                if (eMail != null && String.IsNullOrEmpty(toFolder) == false)
                {
                    string localPath = RunTime.__applicationEMailPath;
                    localPath = Path.Combine(localPath, this.__eMailAccount.__eMailAddress + @"\" + toFolder);
                    localPath = localPath.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(localPath);
                    // An empty ID or "-1" (a failed upload) counts as no ID, and the Message-ID
                    // becomes the file name. Otherwise the Message-ID is replaced by the ID when
                    // it is empty or contains "@mail." after its first character.
                    if (String.IsNullOrEmpty(eMailID) == true || eMailID == "-1")
                    {
                        eMailID = eMail.MessageID;
                    }
                    else if (String.IsNullOrEmpty(eMail.MessageID) == true || eMail.MessageID.ToLower().IndexOf("@mail.") > 0)
                    {
                        eMail.MessageID = eMailID;
                    }
                    eMail.Save(Path.Combine(localPath, eMailID + ".eml"));
                    // The file's creation time is set to the mail's date, or to now when the mail
                    // has none.
                    File.SetCreationTime(Path.Combine(localPath, eMailID + ".eml"), eMail.Date.HasValue == true ? eMail.Date.Value : DateTime.Now);
                    if (setEMailState == true)
                    {
                        EMailStateHelper._setEmailStateInfo(toFolder, eMailID, this.__eMailAccount.__eMailAddress, eMailState);
                    }
                    if (isDefaultDraft == true)
                    {
                        ConfigManager configManager = new ConfigManager();
                        // Registers the saved file as the default draft.
                        configManager._addDefaultDraft(Path.Combine(localPath, eMailID + ".eml"));
                    }


                    result = true;
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_saveEMailToLocalFolder", exception);
            }

            return result;
        }

        /// <summary>
        /// Returns the directory of the first FolderState.ifo below the account that has the
        /// requested type. Returns defaultFolderName when none matches and null on error.
        /// </summary>
        public string _getEMailFolderTypePath(EMailAccount eMailAccount, EMailFolderType eMailFolderType, string defaultFolderName)
        {
            string result = defaultFolderName;
            try
            {
                if (eMailAccount != null && Validation._isValidEmail(eMailAccount.__eMailAddress) == true)
                {
                    string eMailAccountPath = Path.Combine(RunTime.__applicationEMailPath, eMailAccount.__eMailAddress);
                    if (IO._existFolder(eMailAccountPath) == true)
                    {
                        string[] folderStateDirectories = IO._getStringArrayFileNames(eMailAccountPath, SearchOption.AllDirectories, "folderState.ifo");
                        if (folderStateDirectories != null && folderStateDirectories.Length > 0)
                        {
                            foreach (string folderStateDirectory in folderStateDirectories)
                            {
                                FolderState folderState = new FolderState();
                                if (String.IsNullOrEmpty(folderStateDirectory) == false && folderState._load(folderStateDirectory) == true)
                                {
                                    if (folderState.__eMailFolderType == eMailFolderType)
                                    {
                                        result = Path.GetDirectoryName(folderStateDirectory);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_getEMailFolderTypePath", exception);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Finds the server folder whose type, as EMailFolderHelper judges it, matches the
        /// requested one; the first in server order wins. Non-IMAP accounts get defaultFolderName,
        /// errors give null, and the connection is closed afterwards.
        /// </summary>
        public string _getImapFolderName(EMailAccount eMailAccount, EMailFolderType eMailFolderType, string defaultFolderName)
        {
            string result = defaultFolderName;
            try
            {
                if (eMailAccount != null && eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                {
                    if (eMailAccount.__imap == null)
                    {
                        eMailAccount.__imap = new Imap();
                    }
                    if (eMailAccount.__imap.Socket.Connected == false)
                    {
                        this._connectEMailAccount(false);
                    }
                    if (eMailAccount.__imap.Socket.Connected == true)
                    {
                        List<FolderInfo> folders = eMailAccount.__imap.GetFolders();
                        if (folders != null)
                        {
                            foreach (FolderInfo folderInfo in folders)
                            {
                                if (EMailFolderHelper._getEMailFolderType(folderInfo, folders) == eMailFolderType)
                                {
                                    result = folderInfo.Name;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_getEMailAccountFolderName", exception);
                result = null;
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Creates createFolder below eMailFolder, first on the server and then locally. Returns
        /// false when the folder already exists on the server or when the account is POP3.
        /// </summary>
        public bool _createSubFolder(string eMailFolder, string createFolder)
        {
            bool result = false;
            FolderInfo createdFolder = null;
            List<FolderInfo> imapFolders = null;
            try
            {
                if (this.__eMailAccount != null && Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true && String.IsNullOrEmpty(createFolder) == false)
                {
                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                    {
                        try
                        {
                            if (this._connectEMailAccount(false) == true && this.__eMailAccount.__imap.Socket.Connected == true)
                            {

                                imapFolders = this.__eMailAccount.__imap.GetFolders();

                                if (imapFolders != null && imapFolders.Count > 0)
                                {
                                    string imapFolderName = String.Empty;
                                    if (String.IsNullOrEmpty(eMailFolder) == true)
                                    {
                                        imapFolderName = createFolder;
                                    }
                                    else
                                    {
                                        // The parent path is written with "/" and converted to the
                                        // separator of the first listed folder: "INBOX/Projects"
                                        // plus "Reports" gives "INBOX.Projects.Reports" on a
                                        // server that uses ".".
                                        eMailFolder = eMailFolder.Replace("/", imapFolders[0].SeparatorCharacter.ToString());
                                        imapFolderName = eMailFolder + imapFolders[0].SeparatorCharacter.ToString() + createFolder;
                                    }
                                    // This is an exact, case-sensitive name comparison, unlike
                                    // _existFolder.
                                    if (imapFolders.Find(x => x.Name == imapFolderName) == null)
                                    {
                                        this.__eMailAccount.__imap.CreateFolder(imapFolderName);
                                        imapFolders = this.__eMailAccount.__imap.GetFolders();
                                        createdFolder = imapFolders.Find(x => x.Name == imapFolderName);
                                        result = createdFolder != null;
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ErrorHandling._writeToLogFile("MailManager", "_createSubFolder", exception);
                            result = false;
                        }
                        finally
                        {
                            this._disconnectEMailAccount();
                        }
                    }

                    // The local folder is made only after the server listed the new folder, and
                    // its name has "/" mapped to "\".
                    if (result == true && createdFolder != null && imapFolders != null)
                    {
                        string localPath = Path.Combine(RunTime.__applicationEMailPath, this.__eMailAccount.__eMailAddress, createdFolder.Name);
                        localPath = localPath.Replace("/", @"\");
                        if (IO._createFolder(localPath) == true)
                        {
                            new FolderState()
                            {
                                __eMailFolderType = EMailFolderHelper._getEMailFolderType(createdFolder, imapFolders, true),
                                __hidden = false,
                                __newFolderName = createdFolder.ShortName.Trim()
                            }._save(localPath);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_createSubFolder", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// eMailFolder is a server path written with "/" that has at least one parent, because
        /// IndexOf must be above 0, so top-level folders are not renamed here. "INBOX/Old" with
        /// "New" becomes "INBOX/New".
        /// </summary>
        public bool _reNameSubFolder(string eMailFolder, string folderName)
        {
            bool result = false;
            bool foundOnImap = false;
            try
            {
                if (this.__eMailAccount != null && Validation._isValidEmail(this.__eMailAccount.__eMailAddress) && String.IsNullOrEmpty(eMailFolder) == false && String.IsNullOrEmpty(folderName) == false && eMailFolder.IndexOf("/") > 0)
                {
                    string renameFolder = eMailFolder.Substring(0, eMailFolder.LastIndexOf("/"));
                    renameFolder = renameFolder + "/" + folderName;

                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                    {
                        try
                        {
                            if (this._connectEMailAccount(false) == true && this.__eMailAccount.__imap.Socket.Connected == true)
                            {
                                if (this.__eMailAccount.__imap.GetFolders().Find(x => x.Name == eMailFolder) != null)
                                {
                                    this.__eMailAccount.__imap.RenameFolder(eMailFolder, renameFolder);
                                }
                                if (this.__eMailAccount.__imap.GetFolders().Find(x => x.Name == renameFolder) != null)
                                {
                                    foundOnImap = true;
                                }
                            }
                        }
                        catch
                        {
                            result = false;
                        }
                        finally
                        {
                            this._disconnectEMailAccount();
                        }
                    }

                    // The local directory is renamed only when the new name shows up on the
                    // server; POP3 accounts never reach this point.
                    if (foundOnImap == true)
                    {
                        result = IO._renameFolder(Path.Combine(RunTime.__applicationEMailPath, this.__eMailAccount.__eMailAddress + @"\" + eMailFolder.Replace("/", @"\")).Replace("/", @"\").Replace(@"\\", @"\"), folderName);
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_renameSubFolder", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        /// <summary>
        /// Deletes the server folder with its subfolders, then deletes the local directory once the
        /// folder is no longer listed. For POP3 the server step is skipped and only the local
        /// directory is removed.
        /// </summary>
        public bool _deleteSubFolder(string eMailFolder)
        {
            bool result = false;
            bool exist = false;
            try
            {
                if (this.__eMailAccount != null && Validation._isValidEmail(this.__eMailAccount.__eMailAddress) == true && String.IsNullOrEmpty(eMailFolder) == false)
                {
                    if (this.__eMailAccount.__connectionType == EMailAccount.ConnectionType.IMAP)
                    {
                        try
                        {
                            if (this._connectEMailAccount(false) == true && this.__eMailAccount.__imap.Socket.Connected == true)
                            {
                                exist = this.__eMailAccount.__imap.GetFolders().Find(x => x.Name == eMailFolder) != null;
                                if (exist == true)
                                {
                                    this.__eMailAccount.__imap.DeleteFolderRecursively(eMailFolder);
                                    exist = this.__eMailAccount.__imap.GetFolders().Find(x => x.Name == eMailFolder) != null;
                                }
                            }
                        }
                        catch
                        {
                            exist = false;
                            result = false;
                        }
                        finally
                        {
                            this._disconnectEMailAccount();
                        }
                    }

                    if (exist == false)
                    {
                        result = IO._deleteFolder(Path.Combine(RunTime.__applicationEMailPath, this.__eMailAccount.__eMailAddress + @"\" + eMailFolder.Replace("/", @"\")).Replace("/", @"\").Replace(@"\\", @"\"));
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_deleteSubFolder", exception);
            }
            finally
            {
                this._disconnectEMailAccount();
            }
            return result;
        }

        #endregion


        /// <summary>
        /// Sums the .eml files directly inside each active account's folder of the given type;
        /// subfolders are not counted.
        /// </summary>
        public int _countEMailFolderTypeFiles(EMailFolderType eMailFolderType)
        {
            int result = 0;
            try
            {
                List<EMailAccount> eMailAccounts = this._eMailAccountManager._loadAllEMailAccounts();
                if (eMailAccounts != null && eMailAccounts.Count > 0)
                {
                    foreach (EMailAccount eMailAccount in eMailAccounts)
                    {
                        if (eMailAccount != null && eMailAccount.__inActive == false)
                        {
                            string eMailFolder = this._getEMailFolderTypePath(eMailAccount, eMailFolderType, String.Empty);
                            if (IO._existFolder(eMailFolder) == true)
                            {
                                result = result + IO._getFolderCountFiles(eMailFolder, SearchOption.TopDirectoryOnly, "*.eml");
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandling._writeToLogFile("MailManager", "_countEMailFolderTypeFiles", exception);
            }

            return result;
        }

        #endregion

    }
}
