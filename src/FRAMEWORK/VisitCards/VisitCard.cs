using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DorsaVio.Functions;
using MixERP.Net.VCards;


namespace DorsaVio.Functions
{

    /// <summary>
    /// Holds a contact's connection status plus its last online and offline times;
    /// _saveVCardConnectState serializes it to JSON and _loadVCardConnectState reads it back. A
    /// fresh instance starts as notRegistered, with both times set to the moment of construction.
    /// </summary>
    public class VisitCardConnectionState
    {
        public VisitCardConnectionState()
        {
            _reset();
        }

        public void _reset()
        {
            __connectState = ConnectState.notRegistered;
            __onlineDateTime = DateTime.Now;
            __offlineDateTime = DateTime.Now;
        }

        /// <summary>
        /// The converter makes Json.NET write the member name, e.g. "offline", instead of its
        /// number, so stored files keep their meaning if members are reordered.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum ConnectState
        {
            online,
            offline,
            registered,
            notRegistered,
        }

        /// <summary>
        /// The same converter on the property makes the state appear by name in the JSON written by
        /// _saveVCardConnectState.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ConnectState __connectState { get; set; }
        /// <summary>
        /// _reset sets this to the current time; when _loadVCardConnectState rebuilds a state, it
        /// sets this to one hour before the offline time.
        /// </summary>
        public DateTime __onlineDateTime { get; set; }
        public DateTime __offlineDateTime { get; set; }
    }
}

namespace DorsaVio.Functions
{

    /// <summary>
    /// A contact record with name, e-mail, phones, postal address, note, alias and image name; the
    /// e-mail address also serves as the file name of the stored .vcd file. The two path properties
    /// work out where the record and its image live from __vCardType and __business.
    /// </summary>
    public class VisitCard
    {
        public VisitCard()
        {
            _reset();
        }

        /// <summary>
        /// Clears all contact text fields to null, turns connecting on and marks the birthday as
        /// unset with DateTime.MinValue. __creationDateTime, __lastChangeDateTime, __vCardType,
        /// __imageImportStream and __alias keep their values.
        /// </summary>
        public void _reset()
        {
            __eMailAddress = null;
            __firstName = null;
            __lastName = null;

            __phonePrivate = null;
            __phoneWork = null;

            __streetHouseNumber = null;
            __city = null;
            __zipCode = null;
            __country = null;
            __business = false;

            __note = null;
            __imageName = null;

            __enableConnect = true;
            // DateTime.MinValue stands for no birthday, yet _saveVCard still writes it out as a
            // date.
            __birthday = DateTime.MinValue;
        }

        public DateTime __birthday { get; set; }
        /// <summary>
        /// Filled from the .vcd file's creation and last write times by _loadVCard, and from the
        /// import time by _loadVisitCardsFromVCF.
        /// </summary>
        public DateTime __creationDateTime { get; set; }
        public DateTime __lastChangeDateTime { get; set; }
        public bool __business { get; set; }
        public bool __enableConnect { get; set; }
        /// <summary>
        /// Chooses the storage subfolder in the path properties. The loaders set it to the type
        /// they were asked for, or to Private for files read by path or from a VCF file.
        /// </summary>
        public MailManager.VCardType __vCardType { get; set; }
        public string __firstName { get; set; }
        public string __lastName { get; set; }
        public string __eMailAddress { get; set; }

        public string __phonePrivate { get; set; }
        public string __phoneWork { get; set; }

        public string __streetHouseNumber { get; set; }
        public string __city { get; set; }
        public string __zipCode { get; set; }
        public string __country { get; set; }

        /// <summary>
        /// May hold line breaks; _saveVCard stores them as "#br#" so the note stays on one line of
        /// the file.
        /// </summary>
        public string __note { get; set; }
        /// <summary>
        /// A bare file name inside the card's folder, not a path; __imageFilePath joins it to that
        /// folder.
        /// </summary>
        public string __imageName { get; set; }
        /// <summary>
        /// Base64 photo text taken from an imported VCF card, possibly still holding the line
        /// breaks of folded lines; nothing in this class decodes it.
        /// </summary>
        public string __imageImportStream { get; set; }
        public string __alias { get; set; }

        //Extpanded Properties
        public string __imageFilePath
        {
            // Builds VCards\<imageName>, adding Business when the type is Business or __business
            // is set, and then Connect when the type is Connect; when both apply the result is
            // VCards\Business\Connect\<imageName>. Returns null when there is no image name or
            // when building the path throws.
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(__imageName))
                    {
                        string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                        if (
                            __vCardType == MailManager.VCardType.Business
                            || __business
                           )
                        {
                            photoFolder = Path.Combine(photoFolder, "Business");
                        }
                        if (__vCardType == MailManager.VCardType.Connect
                           )
                        {
                            photoFolder = Path.Combine(photoFolder, "Connect");
                        }
                        // Turns forward slashes into backslashes and collapses doubled backslashes
                        // in one pass each, e.g. "D:/Mail//VCards" becomes "D:\Mail\VCards".
                        photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                        return Path.Combine(photoFolder, __imageName);
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
        //Extpanded Properties
        public string __vCardFilePath
        {
            // Uses the same folder rules as __imageFilePath, with the file named <e-mail>.vcd, the
            // name _saveVCard writes. Null when the e-mail address is empty.
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(__eMailAddress))
                    {
                        string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                        if (
                            __vCardType == MailManager.VCardType.Business
                            || __business
                           )
                        {
                            photoFolder = Path.Combine(photoFolder, "Business");
                        }
                        if (__vCardType == MailManager.VCardType.Connect
                           )
                        {
                            photoFolder = Path.Combine(photoFolder, "Connect");
                        }
                        photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                        return Path.Combine(photoFolder, __eMailAddress + ".vcd");
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}

namespace DorsaVio.Functions
{

    /// <summary>
    /// Keeps no state of its own. Each method rebuilds its folders from
    /// RunTime.__applicationEMailPath on every call and creates them when missing, so read calls
    /// such as _loadVCard and _loadAllVCardGroups also leave empty folders behind.
    /// </summary>
    public class VisitCardManager
    {
        public VisitCardManager()
        {
        }

        /// <summary>
        /// Resolves both paths to absolute form and accepts path only if it lies strictly below
        /// baseFolder. Appending a separator to the base keeps a sibling such as "Groups2" from
        /// passing as inside "Groups", and makes the base itself fail. For example,
        /// Groups\..\Business resolves to VCards\Business and is rejected. The comparison ignores
        /// case.
        /// </summary>
        private static bool _isInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes the folder VCards\Groups\&lt;groupName&gt; through IO._deleteFolder; this method
        /// leaves the stored card files in VCards alone. Returns that call's result, or false for
        /// an empty name, a name resolving outside Groups, or an exception.
        /// </summary>
        public bool _deleteVCardGroup(string groupName)
        {
            bool rBoo = false;
            try
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards").Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);

                    //Groups Verzeichnis
                    string groupsFolder = Path.Combine(photoFolder, "Groups");
                    IO._createFolder(photoFolder, true);


                    string groupFolder = Path.Combine(groupsFolder, groupName);
                    // Names such as "..", "." or "..\Business" resolve outside Groups or onto
                    // Groups itself, so they are refused and nothing is deleted.
                    if (_isInsideFolder(groupsFolder, groupFolder))
                    {
                        rBoo = IO._deleteFolder(groupFolder);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_deleteVCardGroup", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Removes images named &lt;e-mail&gt;.png and &lt;e-mail&gt;.jpg and the card
        /// &lt;e-mail&gt;.vcd from the type's folder. Only if the card file was deleted does it
        /// also remove every &lt;e-mail&gt;.vcd copy in any group folder. Here only vCardType picks
        /// the folder, not a card's __business flag, and the address must first pass
        /// Validation._isValidEmail.
        /// </summary>
        public bool _deleteVCard(string eMailAddress, MailManager.VCardType vCardType)
        {
            bool rBoo = false;
            try
            {
                if (!string.IsNullOrEmpty(eMailAddress) && Validation._isValidEmail(eMailAddress))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                    string groupsFolder = Path.Combine(photoFolder, "Groups");

                    if (vCardType == MailManager.VCardType.Business)
                    {
                        photoFolder = Path.Combine(photoFolder, "Business");
                    }
                    if (vCardType == MailManager.VCardType.Connect)
                    {
                        photoFolder = Path.Combine(photoFolder, "Connect");
                    }

                    photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);
                    // The image deletes run before the card delete and do not affect the returned
                    // result.
                    IO._deleteFile(Path.Combine(photoFolder, eMailAddress + ".png"));
                    IO._deleteFile(Path.Combine(photoFolder, eMailAddress + ".jpg"));

                    if (!eMailAddress.EndsWith(".vcd"))
                    {
                        photoFolder = Path.Combine(photoFolder, eMailAddress + ".vcd");
                    }
                    else
                    {
                        photoFolder = Path.Combine(photoFolder, eMailAddress);
                    }
                    rBoo = IO._deleteFile(photoFolder);

                    //Delete also all phisical Files in Group
                    if (rBoo == true)
                    {
                        var filesAll = Directory.GetFiles(groupsFolder, eMailAddress + ".vcd", SearchOption.AllDirectories);
                        if (filesAll != null && filesAll.Length > 0)
                        {
                            foreach (var fi in filesAll)
                            {
                                IO._deleteFile(fi);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_deleteVCard", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Creates VCards\Groups\&lt;groupName&gt;, creating VCards and Groups first. The result
        /// comes from IO._existFolder after the create call, not from the create call itself, so it
        /// tells whether the folder is there afterwards. Names that resolve outside Groups return
        /// false.
        /// </summary>
        public bool _createVCardGroup(string groupName)
        {
            bool rBoo = false;
            try
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards").Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);

                    //Groups Verzeichnis
                    string groupsFolder = Path.Combine(photoFolder, "Groups");
                    IO._createFolder(groupsFolder, true);

                    //Create Gruops
                    string groupFolder = Path.Combine(groupsFolder, groupName);
                    if (_isInsideFolder(groupsFolder, groupFolder))
                    {
                        IO._createFolder(groupFolder, true);
                        rBoo = IO._existFolder(groupFolder);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_createVCardGroup", err);
            }
            return rBoo;
        }

        public bool _addVCardToGroup(string vCardFileName, string groupName, bool business)
        {
            bool rBoo = false;
            try
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                    photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);

                    //Groups Verzeichnis
                    string groupsFolder = Path.Combine(photoFolder, "Groups");
                    IO._createFolder(groupsFolder, true);

                    // Keeps the Groups root because groupsFolder is reassigned to the group folder
                    // on the next line, and both paths are needed for the containment checks.
                    string groupsRoot = groupsFolder;
                    groupsFolder = Path.Combine(groupsFolder, groupName);
                    IO._createFolder(photoFolder, true);
                    // The VCards root, kept as the containment base for the source file before
                    // photoFolder is turned into the source file path.
                    string vCardsFolder = photoFolder;

                    if (business)
                    {
                        photoFolder = Path.Combine(photoFolder, "business", vCardFileName);
                    }
                    else
                    {
                        photoFolder = Path.Combine(photoFolder, vCardFileName);
                    }

                    string targetFile = Path.Combine(groupsFolder, vCardFileName);
                    if (_isInsideFolder(groupsRoot, groupsFolder) && _isInsideFolder(groupsFolder, targetFile) && _isInsideFolder(vCardsFolder, photoFolder) && IO._existFile(photoFolder)) rBoo = IO._copyFile(photoFolder, targetFile, true);
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_addVCardToGroup", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Deletes one card copy from a group folder. Success means the file is absent afterwards,
        /// so a file that was never in the group also gives true. A group or file name that
        /// resolves outside its parent gives false and deletes nothing.
        /// </summary>
        public bool _deleteVCardFromGroup(string vCardFileName, string groupName)
        {
            bool rBoo = false;
            try
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards").Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);

                    //Groups Verzeichnis
                    string groupsFolder = Path.Combine(photoFolder, "Groups");
                    IO._createFolder(photoFolder, true);

                    groupsFolder = Path.Combine(groupsFolder, groupName);
                    IO._createFolder(photoFolder, true);

                    // groupFolder keeps the group path, while groupsFolder is reused below to hold
                    // the full file path inside it.
                    string groupFolder = groupsFolder;
                    groupsFolder = Path.Combine(groupsFolder, vCardFileName);

                    if (_isInsideFolder(Path.Combine(photoFolder, "Groups"), groupFolder) && _isInsideFolder(groupFolder, groupsFolder))
                    {
                        IO._deleteFile(groupsFolder);
                        if (!IO._existFile(groupsFolder)) rBoo = true;
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_deleteVCardFromGroup", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Writes a card as one "Key=Value" line per field to &lt;e-mail&gt;.vcd in the folder
        /// chosen by vCardType; _loadVCard matches keys by name, so the line order is not
        /// significant. Returns the result of IO._createTextFile, or false for a null card, a path
        /// resolving outside the folder, or an exception.
        /// </summary>
        public bool _saveVCard(VisitCard visitCard, MailManager.VCardType vCardType)
        {
            bool rBoo = false;
            try
            {
                if (visitCard != null)
                {
                    // Each value follows its key on a single line; a field written with no text
                    // reads back in _loadVCard as an empty string, not null.
                    string dataStream = "FirstName=" + Format._replaceIsNull(visitCard.__firstName, "") + Environment.NewLine;
                    dataStream += "LastName=" + Format._replaceIsNull(visitCard.__lastName, "") + Environment.NewLine;
                    dataStream += "EMailAddress=" + Format._replaceIsNull(visitCard.__eMailAddress, "") + Environment.NewLine;

                    dataStream += "PhonePrivate=" + Format._replaceIsNull(visitCard.__phonePrivate, "") + Environment.NewLine;
                    dataStream += "PhoneWork=" + Format._replaceIsNull(visitCard.__phoneWork, "") + Environment.NewLine;

                    dataStream += "StreetHouseNumber=" + Format._replaceIsNull(visitCard.__streetHouseNumber, "") + Environment.NewLine;
                    dataStream += "ZipCode=" + Format._replaceIsNull(visitCard.__zipCode, "") + Environment.NewLine;
                    dataStream += "City=" + Format._replaceIsNull(visitCard.__city, "") + Environment.NewLine;
                    dataStream += "Country=" + Format._replaceIsNull(visitCard.__country, "") + Environment.NewLine;

                    // Line breaks in the note are stored as the token "#br#" because a real line
                    // break would end the value; _loadVCard turns the token back, so a note that
                    // itself contains "#br#" comes back with a line break there.
                    dataStream += "Note=" + Format._replaceIsNull(visitCard.__note, "").Replace(Environment.NewLine, "#br#") + Environment.NewLine;

                    dataStream += "Alias=" + Format._replaceIsNull(visitCard.__alias, "") + Environment.NewLine;
                    dataStream += "Connect=" + Format._convertBoolToYesNo(visitCard.__enableConnect, "true", "false") + Environment.NewLine;
                    // ToShortDateString follows the current culture, so the stored text depends on
                    // the machine's settings; an unset birthday is written as the short form of
                    // DateTime.MinValue.
                    dataStream += "Birthday=" + visitCard.__birthday.ToShortDateString() + Environment.NewLine;

                    // An empty Image line is always written first. If the copy below succeeds, a
                    // second Image line follows, and since _loadVCard lets later lines overwrite
                    // earlier ones, the copied name wins.
                    dataStream += "Image=" + Environment.NewLine;

                    //Create Path
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                    if (vCardType == MailManager.VCardType.Business)
                    {
                        photoFolder = Path.Combine(photoFolder, "Business");
                    }
                    if (vCardType == MailManager.VCardType.Connect)
                    {
                        photoFolder = Path.Combine(photoFolder, "Connect");
                    }



                    photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);

                    //Save Image
                    if (
                        !string.IsNullOrEmpty(visitCard.__imageName)
                        && File.Exists(visitCard.__imageFilePath)
                       )
                    {
                        // The image is read from the card's own __imageFilePath, which uses its
                        // own type and __business flag. It is copied into the target folder under
                        // a fresh 32-hex-digit name that keeps the original extension, e.g.
                        // "me.png" becomes "<32 hex digits>.png"; each save adds a new copy and
                        // leaves earlier ones in place.
                        string newFileName = Guid.NewGuid().ToString().Replace("-", "") + Path.GetExtension(visitCard.__imageName);
                        IO._copyFile(visitCard.__imageFilePath, Path.Combine(photoFolder, newFileName), true);
                        // The Image line is added only when the copy is found on disk, so a failed
                        // copy leaves the card without an image name.
                        if (File.Exists(Path.Combine(photoFolder, newFileName)))
                        {
                            dataStream += "Image=" + newFileName + Environment.NewLine;
                        }
                    }

                    // The e-mail address is the file name, and a null address gives ".vcd". The
                    // containment check stops an address carrying path parts such as "..\" from
                    // writing outside the folder.
                    string vCardFile = Path.Combine(photoFolder, visitCard.__eMailAddress + ".vcd");
                    if (_isInsideFolder(photoFolder, vCardFile))
                    {
                        rBoo = IO._createTextFile(vCardFile, dataStream, false);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_saveVCard", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Reads &lt;e-mail&gt;.vcd from the type's folder and parses it into a new card, taking
        /// the creation and last write times from the file. Returns null for an invalid address, a
        /// missing file, content failing the line-break test below, or any exception.
        /// </summary>
        public VisitCard _loadVCard(string eMailAddress, MailManager.VCardType vCardType)
        {
            VisitCard rVisitCard = null;
            try
            {
                if (!string.IsNullOrEmpty(eMailAddress) && Validation._isValidEmail(eMailAddress))
                {
                    //Get File Path
                    string _folder = Path.Combine(RunTime.__applicationEMailPath, "VCards");

                    if (vCardType == MailManager.VCardType.Business)
                    {
                        _folder = Path.Combine(_folder, "Business");
                    }
                    if (vCardType == MailManager.VCardType.Connect)
                    {
                        _folder = Path.Combine(_folder, "Connect");
                    }

                    _folder = _folder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(_folder, true);

                    _folder = Path.Combine(_folder, eMailAddress + ".vcd");


                    if (IO._existFile(_folder))
                    {
                        //GetStreamContent
                        string vCardStream = IO._getFileStream(_folder, null);
                        // The content must contain a line break after its first character, so an
                        // empty or single-line file yields null.
                        if (vCardStream != null && vCardStream.IndexOf(Environment.NewLine) > 0)
                        {
                            FileInfo fi = new FileInfo(_folder);

                            rVisitCard = new VisitCard();
                            if (fi != null)
                            {
                                rVisitCard.__creationDateTime = fi.CreationTime;
                                rVisitCard.__lastChangeDateTime = fi.LastWriteTime;
                            }
                            // The business flag comes only from the requested type, never from a
                            // line in the file.
                            rVisitCard.__business = vCardType == MailManager.VCardType.Business;
                            rVisitCard.__vCardType = vCardType;

                            // Splitting on both '\r' and '\n' leaves an empty entry between the
                            // two characters of each Windows line break; the IsNullOrEmpty check
                            // below skips those entries.
                            string[] cDataLine = vCardStream.Split(Environment.NewLine.ToCharArray());
                            foreach (string cLine in cDataLine)
                            {
                                // Lines that start with "=" or have no "=" are ignored. Keys are
                                // trimmed and lower-cased, so "FirstName" and " firstname " reach
                                // the same case, and when a key appears twice the later line wins.
                                if (!string.IsNullOrEmpty(cLine) && cLine.IndexOf("=") > 0)
                                {
                                    switch (cLine.Split('=')[0].Trim().ToLower())
                                    {
                                        case "note":
                                            // Note and alias take all text after the first "=", so
                                            // their values may themselves contain "="; the fields
                                            // handled with Split take only the text between the
                                            // first and second "=", e.g. "City=A=B" gives "A".
                                            rVisitCard.__note = cLine.Substring(cLine.IndexOf("=") + 1).Trim().Replace("#br#", Environment.NewLine);
                                            break;
                                        case "alias":
                                            rVisitCard.__alias = cLine.Substring(cLine.IndexOf("=") + 1).Trim();
                                            break;
                                        case "city":
                                            rVisitCard.__city = cLine.Split('=')[1].Trim();
                                            break;
                                        case "country":
                                            rVisitCard.__country = cLine.Split('=')[1].Trim();
                                            break;
                                        case "emailaddress":
                                            rVisitCard.__eMailAddress = cLine.Split('=')[1].Trim();
                                            break;
                                        case "firstname":
                                            rVisitCard.__firstName = cLine.Split('=')[1].Trim();
                                            break;
                                        case "lastname":
                                            rVisitCard.__lastName = cLine.Split('=')[1].Trim();
                                            break;
                                        case "phoneprivate":
                                            rVisitCard.__phonePrivate = cLine.Split('=')[1].Trim();
                                            break;
                                        case "phonework":
                                            rVisitCard.__phoneWork = cLine.Split('=')[1].Trim();
                                            break;
                                        case "streethousenumber":
                                            rVisitCard.__streetHouseNumber = cLine.Split('=')[1].Trim();
                                            break;
                                        case "zipcode":
                                            rVisitCard.__zipCode = cLine.Split('=')[1].Trim();
                                            break;
                                        case "image":
                                            rVisitCard.__imageName = cLine.Split('=')[1].Trim();
                                            break;
                                        case "connect":
                                            // Connect and Birthday replace the defaults
                                            // (connecting on, DateTime.MinValue) only when their
                                            // text passes validation; otherwise the default stays.
                                            if (Validation._isBool(cLine.Split('=')[1].Trim()))
                                            {
                                                rVisitCard.__enableConnect = Format._convertToBool(cLine.Split('=')[1].Trim());
                                            }
                                            break;
                                        case "birthday":
                                            if (Validation._isDateTime(cLine.Split('=')[1].Trim()))
                                            {
                                                rVisitCard.__birthday = DateTimes._getFormatDate(cLine.Split('=')[1].Trim());
                                            }
                                            break;
                                        // Unknown keys are ignored, so files with extra lines
                                        // still load.
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any partly filled card is thrown away, so callers get null on every failure.
                rVisitCard = null;
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadVCard", err);
            }
            return rVisitCard;
        }

        /// <summary>
        /// Parses a .vcd file at the given path with the same line rules as the e-mail overload,
        /// but always marks the result as a Private, non-business card, whatever folder the file
        /// lies in. No e-mail validation runs on this path.
        /// </summary>
        public VisitCard _loadVCard(string vCardFilePath)
        {
            VisitCard rVisitCard = null;
            try
            {
                if (!string.IsNullOrEmpty(vCardFilePath) && IO._existFile(vCardFilePath))
                {
                    //GetStreamContent
                    string vCardStream = IO._getFileStream(vCardFilePath, null);
                    if (vCardStream != null && vCardStream.IndexOf(Environment.NewLine) > 0)
                    {
                        FileInfo fi = new FileInfo(vCardFilePath);

                        rVisitCard = new VisitCard();
                        if (fi != null)
                        {
                            rVisitCard.__creationDateTime = fi.CreationTime;
                            rVisitCard.__lastChangeDateTime = fi.LastWriteTime;
                        }
                        rVisitCard.__business = false;
                        rVisitCard.__vCardType = MailManager.VCardType.Private;

                        string[] cDataLine = vCardStream.Split(Environment.NewLine.ToCharArray());
                        foreach (string cLine in cDataLine)
                        {
                            if (!string.IsNullOrEmpty(cLine) && cLine.IndexOf("=") > 0)
                            {
                                switch (cLine.Split('=')[0].Trim().ToLower())
                                {
                                    case "note":
                                        rVisitCard.__note = cLine.Substring(cLine.IndexOf("=") + 1).Trim().Replace("#br#", Environment.NewLine);
                                        break;
                                    case "alias":
                                        rVisitCard.__alias = cLine.Substring(cLine.IndexOf("=") + 1).Trim();
                                        break;
                                    case "city":
                                        rVisitCard.__city = cLine.Split('=')[1].Trim();
                                        break;
                                    case "country":
                                        rVisitCard.__country = cLine.Split('=')[1].Trim();
                                        break;
                                    case "emailaddress":
                                        rVisitCard.__eMailAddress = cLine.Split('=')[1].Trim();
                                        break;
                                    case "firstname":
                                        rVisitCard.__firstName = cLine.Split('=')[1].Trim();
                                        break;
                                    case "lastname":
                                        rVisitCard.__lastName = cLine.Split('=')[1].Trim();
                                        break;
                                    case "phoneprivate":
                                        rVisitCard.__phonePrivate = cLine.Split('=')[1].Trim();
                                        break;
                                    case "phonework":
                                        rVisitCard.__phoneWork = cLine.Split('=')[1].Trim();
                                        break;
                                    case "streethousenumber":
                                        rVisitCard.__streetHouseNumber = cLine.Split('=')[1].Trim();
                                        break;
                                    case "zipcode":
                                        rVisitCard.__zipCode = cLine.Split('=')[1].Trim();
                                        break;
                                    case "image":
                                        rVisitCard.__imageName = cLine.Split('=')[1].Trim();
                                        break;
                                    case "connect":
                                        if (Validation._isBool(cLine.Split('=')[1].Trim()))
                                        {
                                            rVisitCard.__enableConnect = Format._convertToBool(cLine.Split('=')[1].Trim());
                                        }
                                        break;
                                    case "birthday":
                                        if (Validation._isDateTime(cLine.Split('=')[1].Trim()))
                                        {
                                            rVisitCard.__birthday = DateTimes._getFormatDate(cLine.Split('=')[1].Trim());
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                rVisitCard = null;
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadVCard", err);
            }
            return rVisitCard;
        }

        /// <summary>
        /// Imports every card from a standard VCF file through the MixERP Deserializer, keeping
        /// only the first address, the first telephone (stored as the private phone) and the first
        /// e-mail. Absent values become empty strings instead of the nulls set by VisitCard._reset,
        /// connecting is switched off, and the photo is kept as text in __imageImportStream;
        /// nothing is written to disk. Returns null for a file with no cards or on any exception.
        /// </summary>
        public List<VisitCard> _loadVisitCardsFromVCF(string filePath)
        {
            List<VisitCard> rVisitCards = null;

            try
            {
                    IEnumerable<VCard> vCards = Deserializer.Deserialize(filePath);
                    if (vCards != null && vCards.Count() > 0)
                    {
                        rVisitCards = new List<VisitCard>();
                        foreach (var vCard in vCards)
                        {
                            VisitCard oneVisitCard = new VisitCard();
                            oneVisitCard.__alias = vCard.NickName ?? "";
                            oneVisitCard.__business = false;
                            oneVisitCard.__city = vCard.Addresses?.FirstOrDefault()?.Locality ?? "";
                            oneVisitCard.__country = vCard.Addresses?.FirstOrDefault()?.Country ?? "";
                            oneVisitCard.__creationDateTime = DateTime.Now;
                            oneVisitCard.__enableConnect = false;
                            oneVisitCard.__firstName = vCard.FirstName ?? "";
                            oneVisitCard.__imageName = "";
                            oneVisitCard.__lastChangeDateTime = DateTime.Now;
                            oneVisitCard.__lastName = vCard.LastName ?? "";
                            oneVisitCard.__note = vCard.Note ?? "";
                            oneVisitCard.__phonePrivate = vCard.Telephones?.FirstOrDefault()?.Number ?? "";
                            oneVisitCard.__phoneWork = "";
                            oneVisitCard.__streetHouseNumber = vCard.Addresses?.FirstOrDefault()?.Street ?? "";
                            oneVisitCard.__vCardType = MailManager.VCardType.Private;
                            oneVisitCard.__zipCode = vCard.Addresses?.FirstOrDefault()?.PostalCode ?? "";
                            oneVisitCard.__eMailAddress = vCard.Emails?.FirstOrDefault()?.EmailAddress ?? "";
                            oneVisitCard.__birthday = vCard.BirthDay ?? DateTime.MinValue;
                            // rVisitCards.Count is read before the Add below, so it equals this
                            // card's zero-based position among the imported cards;
                            // _getVCFPhotoStream uses it to find a card in the raw text.
                            oneVisitCard.__imageImportStream = _getVCFPhotoStream(vCard.Photo?.Contents, filePath, rVisitCards.Count);

                            rVisitCards.Add(oneVisitCard);
                        }
                    }
            }
            catch (Exception err)
            {
                rVisitCards = null;
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadVisitCardsFromVCF", err);
            }
            return rVisitCards;
        }

        /// <summary>
        /// Returns the library's photo text when it has any. Otherwise it splits the raw file at
        /// each "BEGIN:VCARD" (in any case) and searches the piece for the given index; piece 0 is
        /// the text before the first card, hence index + 1. A missing piece becomes "" and the
        /// result stays the null or empty input.
        /// </summary>
        private string _getVCFPhotoStream(string imageStream, string filePath, int index)
        {
            string r = imageStream;
            if (string.IsNullOrEmpty(imageStream))
            {
                string vcfContent = Regex.Split(IO._getFileStream(filePath), "BEGIN:VCARD", RegexOptions.IgnoreCase).ElementAtOrDefault(index + 1) ?? "";

                // Captures everything after the exact, case-sensitive header
                // "PHOTO;TYPE=JPEG;ENCODING=BASE64:" up to the first spot where optional
                // whitespace, a line break and an upper-case letter follow, which is the start of
                // the next property. Folded lines begin with a space, so they stay in the capture:
                // "...BASE64:AAAA\n BBBB\nEND:VCARD" yields "AAAA\n BBBB". Other photo types and
                // header orders are not matched.
                string photoPattern = @"PHOTO;TYPE=JPEG;ENCODING=BASE64:\s*([\s\S]*?)(?=\s*\n[A-Z])";
                Match match = Regex.Match(vcfContent, photoPattern, RegexOptions.Singleline);

                if (match.Success && match.Groups != null && match.Groups.Count > 1 && match.Groups[1].Value != null)
                {
                    r = match.Groups[1].Value;
                }
            }
            return r;
        }

        /// <summary>
        /// Lists the .vcd copies directly inside a group folder and loads each one by its file name
        /// as an e-mail address, first from the private folder and then from Business, so the data
        /// comes from the stored cards, not from the group copies. Returns an empty list for an
        /// empty or escaping group name, and the cards loaded so far if an exception occurs.
        /// </summary>
        public List<VisitCard> _loadGroupVCards(string groupName)
        {
            List<VisitCard> rVisitCards = null;
            try
            {
                rVisitCards = new List<VisitCard>();
                if (!string.IsNullOrEmpty(groupName))
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards").Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);


                    //Groups Verzeichnis
                    string groupsFolder = Path.Combine(photoFolder, "Groups");
                    IO._createFolder(groupsFolder, true);

                    //Create Gruops
                    string groupFolder = Path.Combine(groupsFolder, groupName);
                    if (!_isInsideFolder(groupsFolder, groupFolder))
                    {
                        return rVisitCards;
                    }
                    groupsFolder = groupFolder;
                    // Creates the group folder when it is missing, so asking for an unknown group
                    // leaves an empty folder behind.
                    IO._createFolder(groupsFolder, true);


                    var filepathContent = IO._getStringArrayFileNames(groupsFolder, SearchOption.TopDirectoryOnly, "*.vcd");

                    if (filepathContent != null && filepathContent.Length > 0)
                    {
                        foreach (var visitCardFile in filepathContent)
                        {
                            var oneVisitCard = _loadVCard(Path.GetFileNameWithoutExtension(visitCardFile), MailManager.VCardType.Private);
                            if (oneVisitCard == null) oneVisitCard = _loadVCard(Path.GetFileNameWithoutExtension(visitCardFile), MailManager.VCardType.Business);
                            if (oneVisitCard != null)
                            {
                                rVisitCards.Add(oneVisitCard);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadGroupVCards", err);
            }

            return rVisitCards;
        }

        /// <summary>
        /// Collects private cards for Private, business cards for Business and both for All,
        /// private ones first; any other type, such as Connect, gets an empty list. Each file name
        /// without its extension is passed to _loadVCard as the e-mail address, so files failing
        /// its checks are skipped silently, and on an exception the cards loaded so far are
        /// returned.
        /// </summary>
        public List<VisitCard> _loadAllVCards(MailManager.VCardType vCardType)
        {
            List<VisitCard> rVisitCards = null;
            try
            {
                rVisitCards = new List<VisitCard>();
                if (vCardType == MailManager.VCardType.All || vCardType == MailManager.VCardType.Private)
                {
                    string folder = Path.Combine(RunTime.__applicationEMailPath, "VCards");
                    folder = folder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(folder, true);

                    var filepathContent = IO._getStringArrayFileNames(folder, SearchOption.TopDirectoryOnly, "*.vcd");

                    if (filepathContent != null && filepathContent.Length > 0)
                    {
                        foreach (var visitCardFile in filepathContent)
                        {
                            var oneVisitCard = _loadVCard(Path.GetFileNameWithoutExtension(visitCardFile), MailManager.VCardType.Private);
                            if (oneVisitCard != null)
                            {
                                rVisitCards.Add(oneVisitCard);
                            }
                        }
                    }
                }
                if (vCardType == MailManager.VCardType.All || vCardType == MailManager.VCardType.Business)
                {
                    string folder = Path.Combine(Path.Combine(RunTime.__applicationEMailPath, "VCards"), "Business");
                    folder = folder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(folder, true);

                    var filepathContent = IO._getStringArrayFileNames(folder, SearchOption.TopDirectoryOnly, "*.vcd");

                    if (filepathContent != null && filepathContent.Length > 0)
                    {
                        foreach (var visitCardFile in filepathContent)
                        {
                            var oneVisitCard = _loadVCard(Path.GetFileNameWithoutExtension(visitCardFile), MailManager.VCardType.Business);
                            if (oneVisitCard != null)
                            {
                                oneVisitCard.__business = true;
                                rVisitCards.Add(oneVisitCard);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadAllVCards", err);
            }

            return rVisitCards;
        }

        /// <summary>
        /// Returns what IO._getStringArrayFolderNames gives for the top-level folders of
        /// VCards\Groups, creating both folders first; null on an exception.
        /// </summary>
        public string[] _loadAllVCardGroups()
        {
            string[] rGroups = null;
            try
            {
                //Photo Verzeichnis
                string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards").Replace("/", @"\").Replace(@"\\", @"\");
                IO._createFolder(photoFolder, true);


                //Groups Verzeichnis
                string groupsFolder = Path.Combine(photoFolder, "Groups");
                IO._createFolder(groupsFolder, true);

                rGroups = IO._getStringArrayFolderNames(groupsFolder, SearchOption.TopDirectoryOnly, "*.*");
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadAllVCardGroups", err);
            }
            return rGroups;
        }

        /// <summary>
        /// Writes the state as JSON to &lt;e-mail&gt;_connectState.vcd, next to the card file in
        /// the folder chosen by vCardType. Returns the result of IO._createTextFile, or false for a
        /// null card, a path resolving outside that folder, or an exception. The ".vcd" ending
        /// means this file also matches the "*.vcd" listings used by _loadAllVCards and
        /// _loadGroupVCards.
        /// </summary>
        public bool _saveVCardConnectState(VisitCard visitCard, MailManager.VCardType vCardType, VisitCardConnectionState visitCardConnectionState)
        {
            bool rBoo = false;
            try
            {
                if (visitCard != null)
                {
                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");

                    if (vCardType == MailManager.VCardType.Business)
                    {
                        photoFolder = Path.Combine(photoFolder, "Business");
                    }
                    if (vCardType == MailManager.VCardType.Connect)
                    {
                        photoFolder = Path.Combine(photoFolder, "Connect");
                    }

                    photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);
                    string stateFile = Path.Combine(photoFolder, visitCard.__eMailAddress + "_connectState.vcd");

                    if (_isInsideFolder(photoFolder, stateFile))
                    {
                        // The converters on VisitCardConnectionState make the state appear by
                        // name, e.g. "__connectState":"online".
                        string json = JsonConvert.SerializeObject(visitCardConnectionState);
                        rBoo = IO._createTextFile(stateFile, json, false);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_saveVCardConnectState", err);
            }
            return rBoo;
        }

        /// <summary>
        /// Starts from a default notRegistered state and replaces it with the JSON stored by
        /// _saveVCardConnectState when that file exists and is not empty. If the JSON deserializes
        /// to null, as the text "null" does, a new offline state is built, with its online time one
        /// hour before its offline time, and saved over the file. Malformed JSON throws inside
        /// Json.NET and is logged, and the default state is returned; a null card also gets the
        /// default.
        /// </summary>
        public VisitCardConnectionState _loadVCardConnectState(VisitCard visitCard, MailManager.VCardType vCardType)
        {
            VisitCardConnectionState rVisitCardConnectionState = new VisitCardConnectionState();
            try
            {
                if (visitCard != null)
                {
                    rVisitCardConnectionState.__connectState = VisitCardConnectionState.ConnectState.notRegistered;


                    //Photo Verzeichnis
                    string photoFolder = Path.Combine(RunTime.__applicationEMailPath, "VCards");

                    if (vCardType == MailManager.VCardType.Business)
                    {
                        photoFolder = Path.Combine(photoFolder, "Business");
                    }
                    if (vCardType == MailManager.VCardType.Connect)
                    {
                        photoFolder = Path.Combine(photoFolder, "Connect");
                    }

                    photoFolder = photoFolder.Replace("/", @"\").Replace(@"\\", @"\");
                    IO._createFolder(photoFolder, true);
                    string stateFile = Path.Combine(photoFolder, visitCard.__eMailAddress + "_connectState.vcd");
                    // photoFolder is reused to hold the state file path, or null when that path
                    // resolves outside the folder, which skips the read.
                    photoFolder = _isInsideFolder(photoFolder, stateFile) ? stateFile : null;


                    if (photoFolder != null && IO._existFile(photoFolder))
                    {
                        var json = IO._getFileStream(photoFolder);
                        if (!string.IsNullOrEmpty(json))
                        {
                            rVisitCardConnectionState = (VisitCardConnectionState)JsonConvert.DeserializeObject(json, typeof(VisitCardConnectionState));
                            if (rVisitCardConnectionState == null)
                            {
                                rVisitCardConnectionState = new VisitCardConnectionState();

                                rVisitCardConnectionState.__connectState = VisitCardConnectionState.ConnectState.offline;
                                rVisitCardConnectionState.__offlineDateTime = DateTime.Now;
                                rVisitCardConnectionState.__onlineDateTime = DateTime.Now.AddHours(-1);

                                _saveVCardConnectState(visitCard, vCardType, rVisitCardConnectionState);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ErrorHandling._writeToLogFile("VisitCardManager", "_loadVCardConnectState", err);
            }
            return rVisitCardConnectionState;
        }
    }
}
