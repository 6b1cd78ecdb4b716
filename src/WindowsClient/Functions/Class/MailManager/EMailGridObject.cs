/*
 * Keeps the summary of one email that a grid row shows and moves it between three stores: the .eml
 * message, a key|value sidecar file named after it with .ext appended, and [messageID]=state
 * lines. _loadFromEML parses the message with Limilabs Mail, renames offline-folder files after
 * their message ID, derives sender, receiver, dates, size and attachment count, and writes the
 * sidecar. _loadFromEXT refills the same fields from that sidecar without parsing the message, and
 * _save writes them back after changes such as a comment. Both loaders start with _reset and apply
 * the same date corrections; errors are logged and turned into false or null.
 */
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using System;
using System.Linq;

namespace DorsaVio.Functions
{
    public class EMailGridObject
    {
        #region properties

        /// <summary>
        /// Primary key of the row; in offline folders it also gives the .eml file its lower-cased
        /// name.
        /// </summary>
        public string __messageID { get; set; }

        public string __sender { get; set; }

        /// <summary>
        /// In _loadFromEML this may stay empty, while the sidecar line gets the sender address as
        /// the alternative value.
        /// </summary>
        public string __senderName { get; set; }

        /// <summary>
        /// Usually the first To address, but may also hold a rendered To entry or a read-receipt
        /// recipient.
        /// </summary>
        public string __receiver { get; set; }

        /// <summary>
        /// Same treatment as __senderName, with the receiver address as the alternative value.
        /// </summary>
        public string __receiverName { get; set; }

        public string __subject { get; set; }

        /// <summary>
        /// Message body text; filled only by _loadFromEML with loadEMailText true and never stored
        /// in the sidecar.
        /// </summary>
        public string __text { get; set; }

        /// <summary>
        /// Path of the .eml file; its sidecar is this path with .ext appended.
        /// </summary>
        public string __eMailFilePath { get; set; }

        /// <summary>
        /// Taken from the Date header, falling back to the file's creation time.
        /// </summary>
        public System.DateTime __sendDate { get; set; }

        /// <summary>
        /// Taken from the first Received header; both loaders raise it to __sendDate if it would be
        /// earlier.
        /// </summary>
        public System.DateTime __receiveDate { get; set; }

        /// <summary>
        /// Size estimate from the mail library, or 0 if the estimate fails or the sidecar value is
        /// not numeric.
        /// </summary>
        public long __eMailSize { get; set; }

        /// <summary>
        /// Count of the message's NonVisuals collection.
        /// </summary>
        public long __countAttachments { get; set; }

        /// <summary>
        /// Kept only in the sidecar: _save writes it, while _loadFromEML writes an empty value.
        /// </summary>
        public string __comment { get; set; }

        /// <summary>
        /// Same storage as __comment: only _save carries a value into the sidecar.
        /// </summary>
        public string __highlightColor { get; set; }

        /// <summary>
        /// Stored in the sidecar; _loadFromEML resets it first, so it writes an empty value.
        /// </summary>
        public string __answerEMailFilePath { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Parses an .eml file and writes its sidecar, returning true only when that write
        /// succeeds; false for a null or missing path or a mail that does not parse.
        /// isOfflineFolder allows the method to change the message ID and rename the file, so the
        /// caller's path may no longer exist afterwards and __eMailFilePath holds the current one.
        /// loadEMailText decides whether __text is filled.
        /// </summary>
        public bool _loadFromEML(string eMailFilePath, bool isOfflineFolder, bool loadEMailText)
        {
            bool b_Return = false;

            // Any exception from parsing, saving or moving is logged below and yields false, with
            // whatever fields were set before it kept.
            try
            {
                //reset
                _reset();

                //check the argument
                if (eMailFilePath != null && IO._existFile(eMailFilePath))
                {
                    //create the mailbuiilder
                    MailBuilder m_mailbuilder = new MailBuilder();

                    //create the mail
                    IMail m_mail = m_mailbuilder.CreateFromEmlFile(eMailFilePath);

                    //check the mail
                    if (m_mail != null)
                    {
                        //set eMailFilePath
                        __eMailFilePath = eMailFilePath;

                        //check if the folder is an offline folder
                        if (isOfflineFolder)
                        {
                            //check the messageID
                            if (m_mail != null && !Validation._isGUID(m_mail.MessageID))
                            {
                                //set a new messageID
                                m_mail.MessageID = Guid.NewGuid().ToString();
                                // An offline message whose ID is not a GUID gets a new one; it is
                                // saved into the same file and reparsed so the file and the fields
                                // below agree.
                                m_mail.Save(eMailFilePath);
                                m_mail = m_mailbuilder.CreateFromEmlFile(eMailFilePath);
                            }

                            //check if the filename is set correctly
                            if (m_mail.MessageID != null && m_mail.MessageID.Trim().ToLower() != System.IO.Path.GetFileNameWithoutExtension(eMailFilePath))
                            {
                                //delete ext file
                                IO._deleteFile(eMailFilePath + ".ext");

                                //move file
                                IO._moveFile(eMailFilePath, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(eMailFilePath), m_mail.MessageID.Trim().ToLower() + ".eml"), true);
                                // Worked case: an offline file x.eml whose message ID is 'AB12'
                                // has just been moved to ab12.eml in the same folder. The old
                                // sidecar was deleted first since its name follows the old path,
                                // and the local path is updated here so the FileInfo and the new
                                // sidecar use the new name.
                                eMailFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(eMailFilePath), m_mail.MessageID.Trim().ToLower() + ".eml");
                                // Kept in step with the local path so callers see the renamed
                                // file.
                                __eMailFilePath = eMailFilePath;

                                //load mail from new file path
                                m_mail = m_mailbuilder.CreateFromEmlFile(eMailFilePath);
                            }
                        }

                        //check the mail again
                        if (m_mail != null)
                        {
                            //get the fileinfo
                            System.IO.FileInfo f_Info = new System.IO.FileInfo(eMailFilePath);

                            //set the messageID as primary key
                            __messageID = m_mail.MessageID;

                            //get the sendDate
                            __sendDate = f_Info.CreationTime;
                            // The Date header is nullable; without it the file creation time
                            // assigned above remains the send date.
                            if (m_mail.Date != null)
                            {
                                __sendDate = (System.DateTime)m_mail.Date;
                            }

                            //get the receiveDate
                            __receiveDate = f_Info.CreationTime;
                            // Only the first Received header is read; with no headers or no date
                            // in it, the creation time remains.
                            if (m_mail.Received != null && m_mail.Received.Count > 0)
                            {
                                if (m_mail.Received[0].Date != null)
                                {
                                    __receiveDate = (System.DateTime)m_mail.Received[0].Date;
                                }
                            }

                            //get the sender
                            __sender = "";
                            __senderName = "";
                            // Takes the first From entry that is a MailBox and stops after it; the
                            // empty strings set above remain if there is none.
                            foreach (MailBox mailBox in m_mail.From.OfType<MailBox>())
                            {
                                __sender = mailBox.Address;
                                __senderName = mailBox.Name;

                                break;
                            }
                            //check if the sender is a mailbox
                            if (string.IsNullOrEmpty(__sender))
                            {
                                //try to get the sender as normal object
                                if (m_mail.From != null && m_mail.From.Count > 0 && m_mail.From[0].Address != null)
                                {
                                    // Fallback when no MailBox gave an address: the first From
                                    // entry's address, then the Sender header. If neither has an
                                    // address, the sender stays an empty string.
                                    __sender = m_mail.From[0].Address;
                                    __senderName = m_mail.From[0].Name;
                                }
                                else if (m_mail.Sender != null && m_mail.Sender.Address != null)
                                {
                                    __sender = m_mail.Sender.Address;
                                    __senderName = m_mail.Sender.Name;
                                }
                            }

                            //set the default receiver
                            __receiver = "";
                            // Receiver fields start empty; the steps below fill them from the
                            // first To mailbox, a named To entry's mailboxes, its rendering, or a
                            // read receipt, in that order.
                            __receiverName = "";
                            //get the receiver
                            foreach (MailBox mailBox in m_mail.To.OfType<MailBox>())
                            {
                                __receiver = mailBox.Address;
                                // The display name goes through Format._replaceIsNullOrEmpty with
                                // the mailbox's local part as the alternative value.
                                __receiverName = Format._replaceIsNullOrEmpty(mailBox.Name, mailBox.LocalPart);

                                break;
                            }
                            //check if the receiver is a mailbox
                            if (string.IsNullOrEmpty(__receiver))
                            {
                                //try to get the receiver as normal object
                                if (m_mail.To != null && m_mail.To.Count > 0 && m_mail.To[0].Name != null)
                                {
                                    //check the addresses of the to field
                                    if (m_mail.To[0].GetMailboxes() != null && m_mail.To[0].GetMailboxes().Count > 0)
                                    {
                                        // A To entry that has a name but gave no MailBox above is
                                        // expanded with GetMailboxes and its first mailbox is
                                        // used.
                                        __receiver = m_mail.To[0].GetMailboxes()[0].Address;
                                        __receiverName = m_mail.To[0].GetMailboxes()[0].Name;
                                    }
                                    else
                                    {
                                        //render the receiver object into a string for an unknown mail format
                                        __receiver = m_mail.To[0].Render(HeaderRenderMode.Display);
                                        // When the entry expands to no mailboxes, its display
                                        // rendering is kept as the receiver text.
                                        __receiverName = m_mail.To[0].Name;
                                    }
                                }
                                else if (m_mail.ReadReceipts != null && m_mail.ReadReceipts.Count > 0)
                                {
                                    //check the addresses of the readReceipts field (equals the to field)
                                    __receiver = m_mail.ReadReceipts[0].FinalRecipient;
                                    // Last fallback: the final recipient of the first read receipt
                                    // fills both receiver fields; otherwise they stay empty.
                                    __receiverName = m_mail.ReadReceipts[0].FinalRecipient;
                                }
                            }

                            //get the subject
                            __subject = "";
                            if (m_mail.Subject != null)
                            {
                                __subject = m_mail.Subject;
                            }

                            //get the text
                            __text = "";
                            // __text stays empty unless loadEMailText is true; the sidecar has no
                            // text line, so _loadFromEXT cannot restore it.
                            if (m_mail.Text != null)
                            {
                                //check if the email text should be loaded
                                if (loadEMailText)
                                {
                                    //set the email text
                                    __text = m_mail.Text;
                                }
                            }

                            //get the eMailSize
                            try
                            {
                                // Caught locally so a failing estimate gives a size of 0 instead
                                // of reaching the outer catch and returning false.
                                __eMailSize = m_mail.EstimateTransportSize();
                            }
                            catch
                            {
                                __eMailSize = 0;
                            }

                            //get the countAttachments
                            if (m_mail.NonVisuals != null)
                            {
                                // If NonVisuals is null the count keeps the 0 from _reset.
                                __countAttachments = m_mail.NonVisuals.Count;
                            }

                            //check if receive and send date are valid
                            if (__receiveDate.Year < System.DateTime.Now.Year - 50 || __sendDate.Year < System.DateTime.Now.Year - 50)
                            {
                                //check if the receive date is older than now minus 50 years
                                if (__receiveDate.Year < System.DateTime.Now.Year - 50)
                                {
                                    //set the receiveDate to the creationTime of the file
                                    __receiveDate = f_Info.CreationTime;
                                }
                                //check if the send date is older than now minus 50 years
                                if (__sendDate.Year < System.DateTime.Now.Year - 50)
                                {
                                    //set the sendDate to the creationTime of the file
                                    __sendDate = f_Info.CreationTime;
                                }
                            }
                            // Above, any send or receive year more than 50 below the current year,
                            // such as year 1 of DateTime.MinValue, is replaced by the file's
                            // creation time. The receive date is then raised to the send date so
                            // it never comes first. The sidecar written next lists sender before
                            // senderName and receiver before receiverName, which _loadFromEXT
                            // relies on; comment and highlightcolor are written empty.
                            if (__receiveDate < __sendDate)
                            {
                                __receiveDate = __sendDate;
                            }

                            //map up the file text
                            string fileText = "messageID|" + __messageID + System.Environment.NewLine;
                            //Sender
                            fileText += "sender|" + __sender + System.Environment.NewLine;
                            //Comment
                            fileText += "comment|" + System.Environment.NewLine;
                            //HighlightColor
                            fileText += "highlightcolor|" + System.Environment.NewLine;
                            //SenderName
                            fileText += "senderName|" + Format._replaceIsNullOrEmpty(__senderName, __sender) + System.Environment.NewLine;
                            //receiver
                            fileText += "receiver|" + __receiver + System.Environment.NewLine;
                            //receiverName
                            fileText += "receiverName|" + Format._replaceIsNullOrEmpty(__receiverName, __receiver) + System.Environment.NewLine;
                            //Subject
                            fileText += "subject|" + __subject + System.Environment.NewLine;
                            //Sending date
                            fileText += "sendDate|" + Functions.DateTimes._getFormatDateTime(__sendDate) + System.Environment.NewLine;
                            //Receiving date
                            fileText += "receiveDate|" + Functions.DateTimes._getFormatDateTime(__receiveDate) + System.Environment.NewLine;
                            //eMail size
                            fileText += "eMailSize|" + __eMailSize.ToString() + System.Environment.NewLine;
                            //Attachments
                            fileText += "attachments|" + __countAttachments.ToString() + System.Environment.NewLine;
                            //answer email path
                            fileText += "answerEMailFilePath|" + Format._replaceIsNullOrEmpty(__answerEMailFilePath, "") + System.Environment.NewLine;

                            //save the eMailFilet to an *.ext file
                            b_Return = IO._createTextFile(eMailFilePath + ".ext", fileText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //write to the log file
                ErrorHandling._writeToLogFile("EMailGridObject", "_loadFromEML", ex);

                //return
                b_Return = false;
            }

            //return the value
            return b_Return;
        }

        /// <summary>
        /// Refills the fields from a sidecar instead of parsing the message. The existence check
        /// uses the path as given, so the caller passes a path that exists; .ext is then appended
        /// when missing. The text is split on '\r' and '\n' separately, so a CRLF file yields empty
        /// entries between lines, which the IsNullOrEmpty check skips. Returns true once any line
        /// whose first '|' is not its first character is read, known key or not.
        /// </summary>
        public bool _loadFromEXT(string eMailFilePath)
        {
            bool b_Return = false;

            // Any exception is logged below and returns false; fields already read stay set, since
            // the catch does not reset them.
            try
            {
                //reset
                _reset();

                //check the arguments
                if (Functions.IO._existFile(eMailFilePath))
                {
                    //check if the eMailFilePath is formated correctly
                    if (!eMailFilePath.EndsWith(".ext", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // An .eml path becomes its sidecar path here; __eMailFilePath later
                        // reverses this by replacing '.eml.ext' with '.eml'.
                        eMailFilePath += ".ext";
                    }

                    //load the file as text
                    string fileText = Functions.IO._getFileStream(eMailFilePath);

                    //check if the filetext have more than one line
                    if (!string.IsNullOrEmpty(fileText) && fileText.IndexOf(System.Environment.NewLine) > -1)
                    {
                        //get every line of the file
                        string[] split_t = fileText.Split(System.Environment.NewLine.ToCharArray());

                        //check if the file have more than one line
                        if (split_t != null && split_t.Length > 0)
                        {
                            //loop through the file lines
                            foreach (string s in split_t)
                            {
                                //check if the line is formated correctly
                                if (!string.IsNullOrEmpty(s) && s.IndexOf("|") > 0)
                                {
                                    //read the eMailFilePath
                                    __eMailFilePath = eMailFilePath.Trim().Replace(".eml.ext", ".eml");

                                    //continue with reading the .ext file
                                    switch (s.Split('|')[0].Trim())
                                    {
                                        // Each value is taken with Split('|', 2), so further '|'
                                        // characters stay in the value and a subject 'a|b' is read
                                        // back whole. Keys are compared after trimming and
                                        // case-sensitively; unknown keys are ignored.
                                        case "answerEMailFilePath":
                                            {
                                                __answerEMailFilePath = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "messageID":
                                            {
                                                __messageID = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "sender":
                                            {
                                                __sender = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "comment":
                                            {
                                                __comment = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "highlightcolor":
                                            {
                                                __highlightColor = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "senderName":
                                            {
                                                // Gets __sender as the alternative value, which only
                                                // holds the address when the sender line came
                                                // earlier; _loadFromEML and _save both write it
                                                // first.
                                                __senderName = Format._replaceIsNullOrEmpty(s.Split(new[] { '|' }, 2)[1].Trim(), __sender);

                                                break;
                                            }
                                        case "receiver":
                                            {
                                                __receiver = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "receiverName":
                                            {
                                                // Same ordering rule: the receiver line must precede
                                                // receiverName in the file.
                                                __receiverName = Format._replaceIsNullOrEmpty(s.Split(new[] { '|' }, 2)[1].Trim(), __receiver);

                                                break;
                                            }
                                        case "subject":
                                            {
                                                __subject = s.Split(new[] { '|' }, 2)[1].Trim();

                                                break;
                                            }
                                        case "sendDate":
                                            {
                                                // A value Validation._isDateTime rejects leaves
                                                // DateTime.MinValue from _reset, which the 50-year
                                                // rule below replaces with the sidecar's creation
                                                // time.
                                                if (Validation._isDateTime(s.Split(new[] { '|' }, 2)[1].Trim()))
                                                {
                                                    __sendDate = Functions.DateTimes._getFormatDateTime(s.Split(new[] { '|' }, 2)[1].Trim());
                                                }

                                                break;
                                            }
                                        case "receiveDate":
                                            {
                                                if (Validation._isDateTime(s.Split(new[] { '|' }, 2)[1].Trim()))
                                                {
                                                    __receiveDate = Functions.DateTimes._getFormatDateTime(s.Split(new[] { '|' }, 2)[1].Trim());
                                                }

                                                break;
                                            }
                                        case "eMailSize":
                                            {
                                                if (Validation._isNumeric(s.Split(new[] { '|' }, 2)[1].Trim()))
                                                {
                                                    // Convert.ToInt32 throws for a number beyond the int
                                                    // range; the outer catch logs it and the method
                                                    // returns false.
                                                    __eMailSize = System.Convert.ToInt32(s.Split(new[] { '|' }, 2)[1].Trim());
                                                }
                                                else
                                                {
                                                    __eMailSize = 0;
                                                }

                                                break;
                                            }
                                        case "attachments":
                                            {
                                                if (Validation._isNumeric(s.Split(new[] { '|' }, 2)[1].Trim()))
                                                {
                                                    // Parsed like eMailSize; a non-numeric value gives
                                                    // 0.
                                                    __countAttachments = System.Convert.ToInt32(s.Split(new[] { '|' }, 2)[1].Trim());
                                                }
                                                else
                                                {
                                                    __countAttachments = 0;
                                                }

                                                break;
                                            }
                                    }

                                    //set the bool true
                                    b_Return = true;
                                }
                            }

                            //check if sendDate and receiveDate are valid
                            if (__receiveDate.Year < System.DateTime.Now.Year - 50 || __sendDate.Year < System.DateTime.Now.Year - 50)
                            {
                                //load the fileinfo
                                System.IO.FileInfo f_Info = new System.IO.FileInfo(eMailFilePath);

                                //check if the receive date is older than now minus 50 years
                                if (__receiveDate.Year < System.DateTime.Now.Year - 50)
                                {
                                    //set the receiveDate to the creationTime of the file
                                    __receiveDate = f_Info.CreationTime;
                                }
                                //check if the send date is older than now minus 50 years
                                if (__sendDate.Year < System.DateTime.Now.Year - 50)
                                {
                                    //set the sendDate to the creationTime of the file
                                    __sendDate = f_Info.CreationTime;
                                }
                            }
                            // Same corrections as in _loadFromEML, but the fallback time is the
                            // creation time of the .ext file, not the .eml.
                            if (__receiveDate < __sendDate)
                            {
                                __receiveDate = __sendDate;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //write to the log file
                Functions.ErrorHandling._writeToLogFile("EMailGridObject", "_loadFromEXT", ex);

                //return
                b_Return = false;
            }

            //return the value
            return b_Return;
        }

        /// <summary>
        /// Reads emailState.ifo inside eMailFolder, whose lines have the form [messageID]=state;
        /// for the line '[ab12]=read' and messageID 'ab12' it returns 'read'. Returns null when an
        /// argument is empty, no text is read, the text has no line break, or no line matches.
        /// </summary>
        public string _loadEMailState(string eMailFolder, string messageID)
        {
            string s_Return = null;

            try
            {
                //check the arguments
                if (!string.IsNullOrEmpty(eMailFolder) && !string.IsNullOrEmpty(messageID))
                {
                    //load the file as text
                    string fileText = IO._getFileStream(System.IO.Path.Combine(eMailFolder, "emailState.ifo"));

                    //check if the filetext was found and have more than one line
                    if (!string.IsNullOrEmpty(fileText) && fileText.Trim().IndexOf("[" + messageID.Trim() + "]=") > -1 && fileText.IndexOf(System.Environment.NewLine) > -1)
                    {
                        //get every line of the file
                        string[] split_t = fileText.Split(System.Environment.NewLine.ToCharArray());

                        //loop through the file lines
                        foreach (string s in split_t)
                        {
                            // Compares the trimmed line with the trimmed ID case-sensitively; the
                            // first matching line wins. Split('=')[1] keeps only the text up to
                            // any second '='.
                            if (s.Trim().StartsWith("[" + messageID.Trim() + "]="))
                            {
                                //read the state value
                                s_Return = s.Split('=')[1].Trim();

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //write to the log file
                Functions.ErrorHandling._writeToLogFile("EMailGridObject", "_loadEMailState", ex);

                //return
                s_Return = null;
            }

            //return the value
            return s_Return;
        }

        /// <summary>
        /// Same lookup as _loadEMailState on text already in memory, which lets one read of the
        /// state file serve many messages; its errors are logged under the _loadEMailState name.
        /// </summary>
        public string _loadEMailStateFromStream(string eMailStateStream, string messageID)
        {
            string s_Return = null;

            try
            {
                //check the arguments
                if (!string.IsNullOrEmpty(eMailStateStream) && !string.IsNullOrEmpty(messageID))
                {
                    //check the filetext
                    if (!string.IsNullOrEmpty(eMailStateStream) && eMailStateStream.Trim().IndexOf("[" + messageID.Trim() + "]=") > -1 && eMailStateStream.IndexOf(System.Environment.NewLine) > -1)
                    {
                        //get every line of the file
                        string[] split_t = eMailStateStream.Split(System.Environment.NewLine.ToCharArray());

                        //loop through the file lines
                        foreach (string s in split_t)
                        {
                            // Same match and value rule as in _loadEMailState.
                            if (s.Trim().StartsWith("[" + messageID.Trim() + "]="))
                            {
                                //read the state value
                                s_Return = s.Split('=')[1].Trim();

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //write to the log file
                ErrorHandling._writeToLogFile("EMailGridObject", "_loadEMailState", ex);

                //return
                s_Return = null;
            }

            //return the value
            return s_Return;
        }

        /// <summary>
        /// Writes every field to the sidecar, adding .ext to the path when missing, in the key
        /// order _loadFromEML uses, so _loadFromEXT reads it back. Unlike _loadFromEML it writes
        /// comment and highlight colour and leaves names as they are; null values concatenate as
        /// empty text. Returns false for a null path or any logged exception.
        /// </summary>
        public bool _save(string eMailFilePath)
        {
            bool b_Return = false;

            try
            {
                //check the arguments
                if (eMailFilePath != null)
                {
                    //check if the eMailFilePath is formated correctly
                    if (!eMailFilePath.EndsWith(".ext", StringComparison.InvariantCultureIgnoreCase))
                    {
                        eMailFilePath += ".ext";
                    }

                    //map up the file text
                    string fileText = "messageID|" + __messageID + System.Environment.NewLine;
                    //Sender
                    fileText += "sender|" + __sender + System.Environment.NewLine;
                    //Comment
                    fileText += "comment|" + __comment + System.Environment.NewLine;
                    //HighlightColor
                    fileText += "highlightcolor|" + __highlightColor + System.Environment.NewLine;
                    //SenderName
                    fileText += "senderName|" + __senderName + System.Environment.NewLine;
                    //receiver
                    fileText += "receiver|" + __receiver + System.Environment.NewLine;
                    //receiverName
                    fileText += "receiverName|" + __receiverName + System.Environment.NewLine;
                    //Subject
                    fileText += "subject|" + __subject + System.Environment.NewLine;
                    //Sending date
                    fileText += "sendDate|" + Functions.DateTimes._getFormatDateTime(__sendDate) + System.Environment.NewLine;
                    //Receiving date
                    fileText += "receiveDate|" + Functions.DateTimes._getFormatDateTime(__receiveDate) + System.Environment.NewLine;
                    //eMail size
                    fileText += "eMailSize|" + __eMailSize.ToString() + System.Environment.NewLine;
                    //Attachments
                    fileText += "attachments|" + __countAttachments.ToString() + System.Environment.NewLine;
                    //answer email path
                    fileText += "answerEMailFilePath|" + Format._replaceIsNullOrEmpty(__answerEMailFilePath, "") + System.Environment.NewLine;

                    //save the eMailFilet to an *.ext file
                    b_Return = Functions.IO._createTextFile(eMailFilePath, fileText);
                }
            }
            catch (Exception ex)
            {
                //write to the log file
                Functions.ErrorHandling._writeToLogFile("EMailGridObject", "_save", ex);

                //return
                b_Return = false;
            }

            //return the value
            return b_Return;
        }

        /// <summary>
        /// Both loaders call this first, so values absent from their input stay null, 0 or
        /// DateTime.MinValue; the MinValue dates are what the 50-year rule later replaces.
        /// </summary>
        private void _reset()
        {
            __sender = null;
            __senderName = null;
            __receiver = null;
            __receiverName = null;
            __subject = null;
            __text = null;
            __eMailFilePath = null;
            __sendDate = System.DateTime.MinValue;
            __receiveDate = System.DateTime.MinValue;
            __eMailSize = 0;
            __countAttachments = 0;
            __answerEMailFilePath = null;
        }

        #endregion
    }
}
