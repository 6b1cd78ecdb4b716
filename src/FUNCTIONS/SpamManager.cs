/*
 * Keeps a white list and a black list of e-mail addresses, a set of blacklist handling switches
 * and a list of mail rules, each stored as a file under RunTime.__applicationEMailPath whose name
 * is the Base64 of a fixed text. The constructor loads all of them through _init and
 * _loadBlackListSettings. Callers then change the public lists with _add and _remove and write
 * them back with _saveList, while settings and rules are written with _saveBlackListSettings and
 * _saveRuleAction. List files are plain text lines, whereas the settings file and every rule file
 * pass through the Crypt helpers, rules as JSON. _executeRule picks the rule action that applies
 * to one mail from the rules held in __rules. Every public method catches its own exceptions, logs
 * them through ErrorHandling and returns false, null or an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Die SpamManagerListElement-Class...
    /// </summary>
    public class SpamManagerListElement
    {
        public string __eMail { get; set; }
        public string __name { get; set; }
        public string __description { get; set; }
    }

    /// <summary>
    /// Eingangs-/Ausgangsregel des SpamRuleManager (als JSON gespeichert)
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Together with the "RuleAction_" prefix, the name decides the rule's file name, so two
        /// rules with the same name share one file and the later save replaces the earlier one.
        /// </summary>
        public string __name { get; set; }
        /// <summary>
        /// The value _executeRule hands back when this rule matches. _saveRuleAction refuses rules
        /// where it is empty.
        /// </summary>
        public string __action { get; set; }
        /// <summary>
        /// Matched as a case-insensitive substring of the sender address, not as an exact address.
        /// </summary>
        public string __eMail { get; set; }
        /// <summary>
        /// Matched as a case-insensitive substring of the mail subject.
        /// </summary>
        public string __subject { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes enums as their numbers by default, so reordering or inserting
        /// RuleActionType members changes the meaning of rules already saved.
        /// </summary>
        public SpamRuleManager.RuleActionType __ruleActionType { get; set; }
        public bool __active { get; set; }
        /// <summary>
        /// Accounts the rule is limited to. A rule whose list is null never matches in
        /// _executeRule.
        /// </summary>
        public List<string> __eMailAccountAddresses { get; set; }
    }



    /// <summary>
    /// Die SpamRuleManager-Class...
    /// </summary>
    public class SpamRuleManager
    {
        /// <summary>
        /// The text of WhiteList and BlackList, Base64-encoded, forms the list file names and the
        /// settings file name, so renaming these members makes the stored files unreachable. Rules
        /// is only a selector for _init. In _add, _remove, _exist and _saveList, any value other
        /// than BlackList selects the white list.
        /// </summary>
        public enum ListName
        {
            WhiteList,
            BlackList,
            Rules
        }

        /// <summary>
        /// Replaced by a fresh list on every _init(ListName.WhiteList), so references held from
        /// before a reload no longer see the loaded entries.
        /// </summary>
        public List<SpamManagerListElement> __whiteList = new List<SpamManagerListElement>();
        
        /// <summary>
        /// Replaced by a fresh list on every _init(ListName.BlackList), the same way as the white
        /// list.
        /// </summary>
        public List<SpamManagerListElement> __blackList = new List<SpamManagerListElement>();

        /// <summary>
        /// Empfangsregeln
        /// </summary>
        public enum RuleActionType
        {
            /// <summary>
            /// Incoming To Local Folder
            /// </summary>
            IncomingToLocalFolder,
            /// <summary>
            /// Incoming To Account Folder
            /// </summary>
            IncomingToAccountFolder,
            /// <summary>
            /// Incoming To Trash
            /// </summary>
            IncomingToTrash,
            /// <summary>
            /// Change Incoming Color
            /// </summary>
            IncomingColored,
            /// <summary>
            /// Change Incoming Read Receipt state
            /// </summary>
            IncomingCommit,
            /// <summary>
            /// Incoming Redirect
            /// </summary>
            IncomingRedirect,

            /// <summary>
            /// Outgoing To Local Folder
            /// </summary>
            OutgoingToLocalFolder,
            /// <summary>
            /// Outgoing To Account Folder
            /// </summary>
            OutgoingToAccountFolder,
            /// <summary>
            /// Outgoing To Trash
            /// </summary>
            OutgoingToTrash,
            // Outgoing Redirect -> not realy possible
        }

        /// <summary>
        /// The switches below are filled from the blacklist .cfg file by _loadBlackListSettings and
        /// written back by _saveBlackListSettings. Each key matches its property name without the
        /// leading underscores.
        /// </summary>
        public bool __moveToSpam { get; set; }
        public bool __moveToTrash { get; set; }
        public bool __deleteFromServer { get; set; }
        public bool __enableForUnknow { get; set; }
        public bool __enableHyperlink { get; set; }
        public bool __showImages { get; set; }
        public bool __showGifs { get; set; }
        public bool __playSound { get; set; }
        public bool __playVideo { get; set; }
        public bool __loadAttachments { get; set; }
        public bool __setColor { get; set; }
        public Color __color { get; set; }


        /// <summary>
        /// Filled from every *.rul file by _init(ListName.Rules). _executeRule reads only this
        /// list, so rules saved or deleted on disk take effect only after reloading it.
        /// </summary>
        public List<Rule> __rules = new List<Rule>();

        /// <summary>
        /// The load order does not matter between the steps, because each one catches and logs its
        /// own failure. A missing or unreadable file leaves an empty list or the default settings.
        /// </summary>
        public SpamRuleManager()
        {
            _init(ListName.WhiteList);
            _init(ListName.BlackList);
            _init(ListName.Rules);

            _loadBlackListSettings();
        }
        /// <summary>
        /// Mit der Funktion "_init" werden die Liste geladen
        /// </summary>
        public bool _init(ListName listName)
        {
            // Becomes true only when a list file was found and parsed. The Rules branch never sets
            // it, so _init(ListName.Rules) returns false even when rules were loaded.
            bool _init = false;
            try
            {
                if (listName == ListName.Rules)
                {
                    __rules = _loadAllRuleActions();
                }

                if (listName == ListName.WhiteList || listName == ListName.BlackList)
                {
                    // The list is reset before the file is checked, so a missing file leaves an
                    // empty list rather than the previous contents.
                    if (listName == ListName.WhiteList) { __whiteList = new List<SpamManagerListElement>(); }
                    else { __blackList = new List<SpamManagerListElement>(); }

                    if (IO._existFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(listName.ToString())) + ".dat")))
                    {
                        string strFileStream = IO._getFileStream(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(listName.ToString())) + ".dat"));
                        // Files of ten characters or less, and files without a line break after
                        // the first character, are ignored as a whole.
                        if (strFileStream != null && strFileStream.Length > 10)
                        {
                            if (strFileStream != null && strFileStream.IndexOf(Environment.NewLine) > 0)
                            {
                                // Splitting on each character of the line break turns "\r\n" into
                                // an extra empty piece between lines, which the IsNullOrEmpty
                                // check below drops.
                                foreach (string line in strFileStream.Split(Environment.NewLine.ToCharArray()))
                                {
                                    // A line is only taken when it has an '@' after the first
                                    // character, so "*@domain" qualifies but a line starting with
                                    // '@' does not.
                                    if (!string.IsNullOrEmpty(line) && line.IndexOf("@") > 0)
                                    {
                                        SpamManagerListElement spamManagerListElement = new SpamManagerListElement();
                                        if (line.IndexOf("|") < 0)
                                        {
                                            spamManagerListElement.__eMail = line.Trim();
                                        }
                                        else
                                        {
                                            // Example: "a@b|N|D" gives eMail "a@b", name "N",
                                            // description "D". "a@b|N" leaves description null,
                                            // and any fields after the third are ignored.
                                            spamManagerListElement.__eMail = line.Split('|')[0].Trim();
                                            spamManagerListElement.__name = line.Split('|')[1].Trim();
                                            if (line.Split('|').Length > 2) { spamManagerListElement.__description = line.Split('|')[2].Trim(); }
                                        }

                                        if (listName == ListName.WhiteList)
                                        {
                                            __whiteList.Add(spamManagerListElement);
                                        }
                                        else
                                        {
                                            __blackList.Add(spamManagerListElement);
                                        }
                                    }
                                }
                                // Set as soon as the file has a line break, even when no line
                                // turned into an entry.
                                _init = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_init", ex);
            }
            return _init;
        }

        /// <summary>
        /// Mit der Funktion "_add" wird eine Mail-Adresse in die Liste übernommen
        /// </summary>
        public bool _add(ListName listName, string eMail, string name, string description = null, bool saveList = false)
        {
            // Stays false for an empty address or one that Validation._isValidEmail rejects.
            bool _add = false;
            try
            {
                if (!string.IsNullOrEmpty(eMail) && Validation._isValidEmail(eMail))
                {
                    // Picks the white list for every value except BlackList.
                    List<SpamManagerListElement> localList = __whiteList;
                    if (listName == ListName.BlackList) { localList = __blackList; }
                    if (localList == null) { localList = new List<SpamManagerListElement>(); }

                    // _exist also matches "*@domain" entries, so an address covered by such an
                    // entry is not added, and the method reports success.
                    if (!_exist(listName, eMail))
                    {
                        SpamManagerListElement spamManagerListElement = new SpamManagerListElement
                        {
                            __eMail = eMail,
                            __description = description,
                            __name = name,
                        };
                        localList.Add(spamManagerListElement);
                        _add = true;

                        if (_add == true)
                        {
                            // Adding to one list removes the address from the other, so an address
                            // is never kept in both. With saveList set, the other list is written
                            // to disk as well.
                            if (listName == ListName.WhiteList)
                            {
                                _remove(ListName.BlackList, eMail, saveList);
                            }
                            else
                            {
                                _remove(ListName.WhiteList, eMail, saveList);
                            }
                        }

                        // When saving, the result reflects the write of this list and not the
                        // earlier in-memory add.
                        if (saveList) { _add = _saveList(listName); }
                    }
                    else
                    {
                        // An address that is already present counts as success without any change.
                        _add = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_add", ex);
            }
            return _add;
        }

        /// <summary>
        /// Mit der Funktion "_remove" wird eine Mail-Adresse aus der Liste gelösch
        /// </summary>
        public bool _remove(ListName listName, string eMail, bool saveList = false)
        {
            // True when the address was not in the list or was removed and no longer matches.
            // False for an invalid address or when a match remains.
            bool _remove = false;
            try
            {
                if (!string.IsNullOrEmpty(eMail) && Validation._isValidEmail(eMail))
                {
                    List<SpamManagerListElement> localList = __whiteList;
                    if (listName == ListName.BlackList) { localList = __blackList; }
                    if (localList == null) { localList = new List<SpamManagerListElement>(); }
                    SpamManagerListElement spamManagerListElement = null;
                    // Compares trimmed, lower-cased addresses and removes only the first exact
                    // match. "*@domain" entries are only removed when given literally.
                    foreach (SpamManagerListElement localListElement in localList)
                    {
                        if (localListElement.__eMail != null && localListElement.__eMail.Trim().ToLower() == eMail.Trim().ToLower())
                        {
                            spamManagerListElement = localListElement;
                            break;
                        }
                    }

                    if (spamManagerListElement != null)
                    {
                        localList.Remove(spamManagerListElement);
                        // Checked again after removal because a duplicate entry or a "*@domain"
                        // entry may still match. In that case the method returns false and skips
                        // saving.
                        if (!_exist(listName, eMail))
                        {
                            _remove = true;
                            if (saveList)
                            {
                                _remove = _saveList(listName);
                            }
                        }
                    }
                    else
                    {
                        // Nothing to remove counts as success.
                        _remove = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_add", ex);
            }
            return _remove;
        }


        /// <summary>
        /// Mit der Funktion "_exist" wird geprüft, ob in der Liste diese Mail-Adresse vorhanden ist
        /// </summary>
        public bool _exist(ListName listName, string eMail)
        {
            bool _exist = false;
            try
            {
                // Needs an '@' after the first character. Without it the method returns false
                // before looking at either list.
                if (!string.IsNullOrEmpty(eMail) && eMail.IndexOf("@") > 0)
                {
                    List<SpamManagerListElement> localList = __whiteList;
                    if (listName == ListName.BlackList) { localList = __blackList; }

                    if (localList != null)
                    {
                        foreach (SpamManagerListElement spamManagerListElement in localList)
                        {
                            if (!string.IsNullOrEmpty(spamManagerListElement.__eMail))
                            {
                                if (spamManagerListElement.__eMail.Trim().StartsWith("*@") == true)
                                {
                                    if (spamManagerListElement.__eMail.Trim().Split('@')[1].Trim().ToLower() == eMail.Trim().Split('@')[1].Trim().ToLower())
                                    {
                                        _exist = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Ordinary entry: the whole trimmed address must match,
                                    // ignoring case.
                                    if (spamManagerListElement.__eMail.Trim().ToLower() == eMail.Trim().ToLower())
                                    {
                                        _exist = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_exist", ex);
            }
            return _exist;
        }

        /// <summary>
        /// Mit der Funktion "_saveList" wird die aktuelle Maileadressliste gespeichert
        /// </summary>
        public bool _saveList(ListName listName)
        {
            // Stays false when the selected list is null or writing fails.
            bool _saveList = false;
            try
            {
                List<SpamManagerListElement> localList = __whiteList;
                if (listName == ListName.BlackList) { localList = __blackList; }
                if (localList != null)
                {
                    string listString = "";
                    foreach (SpamManagerListElement spamManagerListElement in localList)
                    {
                        // Entries that fail Validation._isValidEmail are left out of the file, so
                        // they disappear on the next _init.
                        if (spamManagerListElement.__eMail != null && !string.IsNullOrEmpty(spamManagerListElement.__eMail) && Validation._isValidEmail(spamManagerListElement.__eMail))
                        {
                            // Always writes all three fields, giving "eMail|name|description" per
                            // line in the layout _init reads back.
                            listString += spamManagerListElement.__eMail + "|";
                            listString += Format._replaceIsNullOrEmpty(spamManagerListElement.__name, "") + "|";
                            listString += Format._replaceIsNullOrEmpty(spamManagerListElement.__description, "");
                            listString += Environment.NewLine;
                        }
                    }
                    // First removes any file named by Crypt._enCryptString for the list name. The
                    // list itself is then written in plain text under the Base64 name that _init
                    // reads.
                    IO._deleteFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Crypt._enCryptString(listName.ToString(), "JalsaVelMAIL") + ".dat"));
                    _saveList = IO._createTextFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(listName.ToString())) + ".dat"), listString);
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_saveList", ex);
            }
            return _saveList;
        }

        /// <summary>
        /// Mit der Funktion "_loadBlackListSettings" werden die Optionlistlreinstellungen geladen
        /// color=16777215
        /// enableForUnknow=0
        /// enableHyperlink=0
        /// loadAttachments=0
        /// moveToSpam=1
        /// moveToTrash=0
        /// playSound=0
        /// playVideo=0
        /// setColor=0
        /// showGifs=0
        /// showImages=0
        /// </summary>
        public bool _loadBlackListSettings()
        {
            // True once at least one "key=value" line was read, even if its key is unknown. It
            // stays false when the file is missing or could not be decrypted.
            bool _loadBlackListSettings = false;
            try
            {
                // default
                __color = Color.Transparent;
                // Defaults that apply when the file is missing, unreadable or lacks a key. Only
                // moveToSpam starts as true.
                __enableForUnknow = false;
                __loadAttachments = false;
                __moveToSpam = true;
                __moveToTrash = false;
                __deleteFromServer = false;
                __playSound = false;
                __playVideo = false;
                __setColor = false;
                __showGifs = false;
                __showImages = false;
                __enableHyperlink = false;


                if (IO._existFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ListName.BlackList.ToString())) + ".cfg")))
                {
                    string strCrypt = IO._getFileStream(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ListName.BlackList.ToString())) + ".cfg"));
                    if (strCrypt != null && strCrypt.Length > 10)
                    {
                        // The file is stored encrypted by _saveBlackListSettings and is decrypted
                        // before parsing. It is only parsed when the decrypted text has a line
                        // break after the first character.
                        strCrypt = Crypt._deCryptJalsaVelMAILData(strCrypt);
                        if (strCrypt != null && strCrypt.IndexOf(Environment.NewLine) > 0)
                        {
                            var lines = strCrypt.Split(Environment.NewLine.ToCharArray());
                            if (lines != null && lines.Length > 0)
                            {
                                foreach (string line in lines)
                                {
                                    if (!string.IsNullOrEmpty(line) && line.IndexOf("=") > 0)
                                    {
                                        // The key is the text before the first '=' and the value
                                        // the text between the first and second '='. Unknown keys
                                        // are skipped.
                                        switch (line.Split('=')[0].Trim())
                                        {
                                            case "color":
                                                try
                                                {
                                                    if (Validation._isNumeric(line.Split('=')[1].Trim()))
                                                    {
                                                        // The number is a packed ARGB value. Example:
                                                        // 16777215 is 0x00FFFFFF, which gives white with
                                                        // alpha 0. A value too large for an int throws, is
                                                        // caught, and the colour falls back to Transparent.
                                                        __color = Color.FromArgb(Convert.ToInt32(line.Split('=')[1].Trim()));
                                                    }
                                                }
                                                catch
                                                {
                                                    __color = Color.Transparent;
                                                }
                                                break;
                                            case "enableForUnknow":
                                                __enableForUnknow = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "enableHyperlink":
                                                __enableHyperlink = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "loadAttachments":
                                                __loadAttachments = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "moveToSpam":
                                                __moveToSpam = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "moveToTrash":
                                                __moveToTrash = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "deleteFromServer":
                                                __deleteFromServer = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "playSound":
                                                __playSound = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "playVideo":
                                                __playVideo = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "setColor":
                                                __setColor = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "showGifs":
                                                __showGifs = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                            case "showImages":
                                                __showImages = Format._convertToBool(line.Split('=')[1].Trim());
                                                break;
                                        }
                                        _loadBlackListSettings = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_loadBlackListSettings", ex);
            }
            return _loadBlackListSettings;
        }

        /// <summary>
        /// Mit der Funktion "_saveBlackListSettings" wird die aktuelle Blacklist gespeichert
        /// </summary>
        public bool _saveBlackListSettings()
        {
            // Writes every switch, including deleteFromServer, as "key=1" or "key=0", with the
            // colour as its ToArgb number. This is the format _loadBlackListSettings parses.
            bool _saveBlackListSettings = false;
            try
            {
                // color=16777215
                // enableForUnknow=0
                // enableHyperlink=0
                // loadAttachments=0
                // moveToSpam=1
                // moveToTrash=0
                // playSound=0
                // playVideo=0
                // setColor=0
                // showGifs=0
                // showImages=0
                string iniLines = "color=" + __color.ToArgb().ToString() + Environment.NewLine;
                iniLines += "enableForUnknow=" + Format._convertBoolToYesNo(__enableForUnknow, "1", "0") + Environment.NewLine;
                iniLines += "enableHyperlink=" + Format._convertBoolToYesNo(__enableHyperlink, "1", "0") + Environment.NewLine;
                iniLines += "loadAttachments=" + Format._convertBoolToYesNo(__loadAttachments, "1", "0") + Environment.NewLine;
                iniLines += "moveToSpam=" + Format._convertBoolToYesNo(__moveToSpam, "1", "0") + Environment.NewLine;
                iniLines += "moveToTrash=" + Format._convertBoolToYesNo(__moveToTrash, "1", "0") + Environment.NewLine;
                iniLines += "deleteFromServer=" + Format._convertBoolToYesNo(__deleteFromServer, "1", "0") + Environment.NewLine;
                iniLines += "playSound=" + Format._convertBoolToYesNo(__playSound, "1", "0") + Environment.NewLine;
                iniLines += "playVideo=" + Format._convertBoolToYesNo(__playVideo, "1", "0") + Environment.NewLine;
                iniLines += "setColor=" + Format._convertBoolToYesNo(__setColor, "1", "0") + Environment.NewLine;
                iniLines += "showGifs=" + Format._convertBoolToYesNo(__showGifs, "1", "0") + Environment.NewLine;
                iniLines += "showImages=" + Format._convertBoolToYesNo(__showImages, "1", "0") + Environment.NewLine;

                if (!string.IsNullOrEmpty(iniLines))
                {
                    // Encrypted with Crypt._enCryptJalsaVelMailData, the counterpart of the
                    // decryption in _loadBlackListSettings.
                    _saveBlackListSettings = IO._createTextFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ListName.BlackList.ToString())) + ".cfg"), Crypt._enCryptJalsaVelMailData(iniLines));
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_saveBlackListSettings", ex);
            }
            return _saveBlackListSettings;
        }



        /// <summary>
        /// Mit der Funktion "_saveRuleAction" wird die Eingangsregel gespeichert
        /// </summary>
        public bool _saveRuleAction(Rule rule)
        {
            bool _saveRuleAction = false;
            try
            {
                // A null rule, or one without a name or action, is not saved and the method
                // returns false.
                if (rule != null && !string.IsNullOrEmpty(rule.__name) && !string.IsNullOrEmpty(rule.__action))
                {
                    // The whole rule, including the account list and the numeric action type, goes
                    // to JSON before encryption.
                    string ruleString = Newtonsoft.Json.JsonConvert.SerializeObject(rule);
                    string fileName = "RuleAction_" + rule.__name;
                    // First removes a file named by Crypt._enCryptString, then writes under the
                    // Base64 name that _loadRuleAction and _deleteRuleAction rebuild.
                    IO._deleteFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Crypt._enCryptString(fileName, "JalsaVelMAIL") + ".rul"));
                    // Replacing '/' with '_' keeps the Base64 text from being read as a directory
                    // separator. Loading and deleting must apply the same replacement to find the
                    // file.
                    _saveRuleAction = IO._createTextFile(System.IO.Path.Combine(RunTime.__applicationEMailPath + "\\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(fileName)).Replace('/', '_') + ".rul"), Crypt._enCryptJalsaVelMailData(ruleString));
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_saveRuleAction", ex);
            }
            return _saveRuleAction;
        }

        /// <summary>
        /// Mit der Funktion "_loadRuleAction" wird die Eingangsregel geladen anhand des Namen
        /// </summary>
        public Rule _loadRuleAction(string name)
        {
            // Returns null when the name is empty, the file cannot be read or decrypted, or the
            // JSON does not deserialize.
            Rule rule = null;
            try
            {
                if (!string.IsNullOrEmpty(name))
                {
                    // Rebuilds exactly the file name _saveRuleAction writes, so a rule is found
                    // only under the name it was saved with, including case.
                    string fileName = Convert.ToBase64String(Encoding.UTF8.GetBytes("RuleAction_" + name)).Replace('/', '_') + ".rul";
                    string strFileStream = IO._getFileStream(System.IO.Path.Combine(RunTime.__applicationEMailPath, fileName));
                    strFileStream = Crypt._deCryptJalsaVelMAILData(strFileStream);
                    if (strFileStream != null)
                    {
                        rule = Newtonsoft.Json.JsonConvert.DeserializeObject<Rule>(strFileStream);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_loadRuleAction", ex);
            }
            return rule;
        }

        /// <summary>
        /// Mit der Funktion "_deleteRuleAction" wird die Eingangsregel gelöscht
        /// </summary>
        public bool _deleteRuleAction(string name)
        {
            // True only when the file existed and IO._deleteFile reported success. __rules is not
            // touched, so the rule stays active until _init(ListName.Rules) reloads it.
            bool _deleteRuleAction = false;
            try
            {
                if (!string.IsNullOrEmpty(name))
                {
                    string fileName = Convert.ToBase64String(Encoding.UTF8.GetBytes("RuleAction_" + name)).Replace('/', '_') + ".rul";
                    if (IO._existFile(System.IO.Path.Combine(RunTime.__applicationEMailPath, fileName)))
                    {
                        _deleteRuleAction = IO._deleteFile(System.IO.Path.Combine(RunTime.__applicationEMailPath, fileName));
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_deleteRuleAction", ex);
            }
            return _deleteRuleAction;
        }


        /// <summary>
        /// Mit der Funktion "_loadAllRuleActions" werden alle Regeln geladen
        /// </summary>
        public List<Rule> _loadAllRuleActions()
        {
            List<Rule> rules = new List<Rule>();
            try
            {
                // Every *.rul file in the top folder counts as a rule, whatever name it has.
                // _executeRule takes the first match, so the order of this file list decides which
                // rule wins.
                var fileNameArray = IO._getStringArrayFileNames(RunTime.__applicationEMailPath, System.IO.SearchOption.TopDirectoryOnly, "*.rul");
                if (fileNameArray != null && fileNameArray.Length > 0)
                {
                    foreach (var fileName in fileNameArray)
                    {
                        string strFileStream = IO._getFileStream(fileName);
                        if (!string.IsNullOrEmpty(strFileStream))
                        {
                            strFileStream = Crypt._deCryptJalsaVelMAILData(strFileStream);
                            if (strFileStream != null && !string.IsNullOrEmpty(strFileStream))
                            {
                                // The inner catch logs a file that does not deserialize and moves
                                // on, so one damaged rule does not drop the others.
                                try
                                {
                                    Rule rule = Newtonsoft.Json.JsonConvert.DeserializeObject<Rule>(strFileStream);
                                    if (rule != null)
                                    {
                                        rules.Add(rule);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    ErrorHandling._writeToLogFile("SpamManager", "_loadAllRuleActions.DeserializeObject", ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_loadAllRuleActions", ex);
            }
            return rules;
        }

        /// <summary>
        /// Mit der Funktion "_executeRule" wird die entsprechende Aktion der Regeln ausgeführt
        /// </summary>
        public object _executeRule(RuleActionType ruleActionType, string eMailAccountAddress, string eMailAddress, string eMailSubject)
        {
            // Holds the matching rule's __action as an object, or null when no rule applies or
            // something fails.
            object _returnObject = null;
            try
            {
                // Fast exit when no active rule of the requested type exists at all, or the
                // account address is null.
                if (eMailAccountAddress != null && __rules != null && __rules.Any(x => x.__ruleActionType == ruleActionType && x.__active == true))
                {
                    // Keeps active rules of the requested type whose account list contains the
                    // account address, ignoring case. The query is lazy and runs again for Count
                    // and foreach.
                    IEnumerable<Rule> rules = __rules.Where(x =>
                    {
                        if (x.__eMailAccountAddresses != null)
                        {
                            if (x.__eMailAccountAddresses.Any(y => y.Equals(eMailAccountAddress, System.StringComparison.InvariantCultureIgnoreCase) == true))
                            {
                                return x.__ruleActionType == ruleActionType && x.__active == true;
                            }
                        }
                        return false;
                    });

                    // prüfe ob eine Regel existiert ohne eMail / Betreff -> kennt immer eine Antwort
                    // prüfe ob eine Regel existiert mit eMail und Betreff -> beide Kriterien müssen treffen
                    // wenn eine Regel nicht eingerichtet ist -> eMail oder Betreff -> wird nur eines der Kriterien geprüft
                    if (rules != null && rules.Count() > 0)
                    {
                        foreach (Rule rule in rules)
                        {
                            // A rule with neither sender nor subject set matches every mail of its
                            // account and type.
                            if (string.IsNullOrEmpty(rule.__eMail) && string.IsNullOrEmpty(rule.__subject))
                            {
                                _returnObject = rule.__action;
                                break;
                            }

                            if (!string.IsNullOrEmpty(rule.__eMail) && !string.IsNullOrEmpty(rule.__subject))
                            {
                                if (!string.IsNullOrEmpty(eMailAddress) && !string.IsNullOrEmpty(rule.__eMail) && eMailAddress.IndexOf(rule.__eMail, System.StringComparison.InvariantCultureIgnoreCase) > -1 &&
                                    (!string.IsNullOrEmpty(eMailSubject) && !string.IsNullOrEmpty(rule.__subject) && eMailSubject.IndexOf(rule.__subject, System.StringComparison.InvariantCultureIgnoreCase) > -1))
                                {
                                    _returnObject = rule.__action;
                                    break;
                                }
                            }
                            else
                            {
                                // With only one criterion set, only that one is tested, because
                                // the empty side can never be true here.
                                if ((!string.IsNullOrEmpty(eMailAddress) && !string.IsNullOrEmpty(rule.__eMail) && eMailAddress.IndexOf(rule.__eMail, System.StringComparison.InvariantCultureIgnoreCase) > -1) ||
                                    (!string.IsNullOrEmpty(eMailSubject) && !string.IsNullOrEmpty(rule.__subject) && eMailSubject.IndexOf(rule.__subject, System.StringComparison.InvariantCultureIgnoreCase) > -1))
                                {
                                    _returnObject = rule.__action;
                                    break;
                                }
                            }


                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpamManager", "_executeRule", ex);
            }
            return _returnObject;
        }
    }
}
