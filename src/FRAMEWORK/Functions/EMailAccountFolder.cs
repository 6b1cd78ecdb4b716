/*
 * Finds and classifies mail folders, both local folders on disk and IMAP folders on a server. On
 * disk, a directory counts as a folder when it holds a "folderState.ifo" file, which FolderState
 * loads to give the folder's type and hidden flag. The path lookup and the existence check search
 * an account directory in three passes: visible top-level folders, then visible folders at any
 * depth, then folders at any depth including hidden ones. The account-wide lookup runs the path
 * lookup once per active account. The two type lookups work from a local path or from an IMAP
 * FolderInfo, and the folder lookup maps a type back to an IMAP folder through CommonFolders.
 * Every method catches exceptions and returns a fallback value.
 */
using Limilabs.Client.IMAP;
using static DorsaVio.Functions.MailManager;
using System.Collections.Generic;
using System.IO;

namespace DorsaVio.Functions
{
    public static class EMailFolderHelper
    {
        #region EMailAccountFolder

        /// <summary>
        /// Returns the directory of the first folder of the requested type found under the account
        /// directory, or the account path itself when nothing matches or an error occurs. Example
        /// for Sent: a top-level "Gesendet" marked Sent but hidden is skipped in pass one; a nested
        /// visible Sent folder is returned in pass two; if no nested one exists, pass three returns
        /// "Gesendet".
        /// </summary>
        public static string _getEMailFolderTypeFilePath(string eMailAccountFilePath, EMailFolderType eMailFolderType)
        {
            // Starting from the input means every miss returns the account path unchanged,
            // including a null or empty input.
            string ret = eMailAccountFilePath;
            // Set only by passes one and two; it decides whether the next, looser pass runs.
            bool bRetFileState = false;
            try
            {
                if (!string.IsNullOrEmpty(eMailAccountFilePath))
                {
                    // The application-wide offline and favorites roots are returned as they are,
                    // without scanning, when the type matches. The comparison ignores case.
                    if (eMailFolderType == EMailFolderType.LocalOffline && eMailAccountFilePath.Equals(RunTime.__applicationOfflineFolderPath, System.StringComparison.InvariantCultureIgnoreCase)) return ret;
                    else if (eMailFolderType == EMailFolderType.LocalFavorites && eMailAccountFilePath.Equals(RunTime.__applicationFavoritesPath, System.StringComparison.InvariantCultureIgnoreCase)) return ret;

                    // A state file directly in the given path means the caller already passed a
                    // folder, so it is returned whatever type it has.
                    string accountFolderState = Path.Combine(eMailAccountFilePath, "folderState.ifo");
                    if (IO._existFile(accountFolderState)) return eMailAccountFilePath;

                    var rootDirs = Directory.GetDirectories(eMailAccountFilePath, "*.*", SearchOption.TopDirectoryOnly);
                    if (rootDirs != null && rootDirs.Length > 0)
                    {
                        // One FolderState is reused for every load; its fields are read only after
                        // _load has returned true.
                        FolderState folderState = new FolderState();
                        foreach (string rootDir in rootDirs)
                        {
                            string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                            if (folderState._load(folderStateFile))
                            {
                                if (folderState.__eMailFolderType == eMailFolderType && !folderState.__hidden)
                                {
                                    bRetFileState = true;
                                    // The directory name of the state file is the candidate
                                    // directory itself.
                                    ret = Path.GetDirectoryName(folderStateFile);
                                    break;
                                }
                            }
                        }

                        if (!bRetFileState)
                        {
                            // AllDirectories also lists the top-level directories again, so pass
                            // two checks them together with every nested one, in the order
                            // GetDirectories returns them.
                            rootDirs = Directory.GetDirectories(eMailAccountFilePath, "*.*", SearchOption.AllDirectories);
                            if (rootDirs != null && rootDirs.Length > 0)
                            {
                                foreach (string rootDir in rootDirs)
                                {
                                    string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                                    if (folderState._load(folderStateFile))
                                    {
                                        if (folderState.__eMailFolderType == eMailFolderType && !folderState.__hidden)
                                        {
                                            bRetFileState = true;
                                            ret = Path.GetDirectoryName(folderStateFile);
                                            break;
                                        }
                                    }
                                }
                                // Last resort: hidden folders are accepted too, and the first
                                // folder of the type wins.
                                if (!bRetFileState)
                                {
                                    foreach (string rootDir in rootDirs)
                                    {
                                        string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                                        if (folderState._load(folderStateFile))
                                        {
                                            if (folderState.__eMailFolderType == eMailFolderType)
                                            {
                                                ret = Path.GetDirectoryName(folderStateFile);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Errors such as a missing or unreadable directory fall back to the account path.
                ret = eMailAccountFilePath;
            }

            return ret;
        }

        /// <summary>
        /// Builds one path per non-null, active account from RunTime.__applicationEMailPath
        /// combined with the account's address. Because the lookup falls back to the account
        /// directory, an entry can be an account root rather than a typed folder. The result is
        /// null for a null or empty list or on error, and empty when every account is inactive.
        /// </summary>
        public static List<string> _getAllEMailFolderByFolderType(List<EMailAccount> eMailAccounts, EMailFolderType eMailFolderType)
        {
            List<string> ret = null;
            try
            {
                if (eMailAccounts != null && eMailAccounts.Count > 0)
                {
                    ret = new List<string>();
                    foreach (EMailAccount eMailAccount in eMailAccounts)
                    {
                        if (eMailAccount != null && !eMailAccount.__inActive)
                        {
                            string eMailFolderPath = _getEMailFolderTypeFilePath(Path.Combine(RunTime.__applicationEMailPath, eMailAccount.__eMailAddress), eMailFolderType);
                            if (!string.IsNullOrEmpty(eMailFolderPath)) ret.Add(eMailFolderPath);
                        }
                    }
                }
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Classifies a local folder, or the folder that contains a given file. Its state file is
        /// read first, and the directory name is guessed from only when that gives Unknow or no
        /// state file loads.
        /// </summary>
        public static EMailFolderType _getEMailFolderType(string folderPath)
        {
            EMailFolderType eMailFolderType = EMailFolderType.Unknow;
            try
            {
                if (!string.IsNullOrEmpty(folderPath))
                {
                    // A message file path is turned into its containing directory, so that
                    // folder's state file is read.
                    if (IO._existFile(folderPath)) folderPath = Path.GetDirectoryName(folderPath);

                    string folderStateFile = Path.Combine(folderPath, "folderState.ifo");

                    FolderState folderState = new FolderState();
                    if (folderState._load(folderStateFile)) eMailFolderType = folderState.__eMailFolderType;

                    if (eMailFolderType == EMailFolderType.Unknow)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                        if (!string.IsNullOrEmpty(directoryInfo.Name))
                        {
                            // Names are trimmed and lowercased. German names and "sent" and "spam"
                            // match as prefixes, while English "outbox", "draft", "inbox" and
                            // "trash" must match exactly. So "Entwürfe 2" becomes Draft, but
                            // "Drafts" stays Unknow.
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("gesend") || directoryInfo.Name.Trim().ToLower().StartsWith("sent")) eMailFolderType = EMailFolderType.Sent;
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("postausgang") || directoryInfo.Name.Trim().ToLower() == "outbox") eMailFolderType = EMailFolderType.OutBox;
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("entwürfe") || directoryInfo.Name.Trim().ToLower() == "draft") eMailFolderType = EMailFolderType.Draft;
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("posteingang") || directoryInfo.Name.Trim().ToLower() == "inbox") eMailFolderType = EMailFolderType.InBox;
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("papierkorb") || directoryInfo.Name.Trim().ToLower() == "trash") eMailFolderType = EMailFolderType.Trash;
                            if (directoryInfo.Name.Trim().ToLower().StartsWith("spam")) eMailFolderType = EMailFolderType.Spam;
                        }
                    }
                }
            }
            catch
            {
                eMailFolderType = EMailFolderType.Unknow;
            }

            return eMailFolderType;
        }

        /// <summary>
        /// Maps a type to the server folder that CommonFolders picks from the account's IMAP folder
        /// list. OutBox shares the Sent folder and Unknow falls back to Inbox. Types without a
        /// case, such as the local offline and favorites types, give null, as do a null list and
        /// errors.
        /// </summary>
        public static FolderInfo _getEMailFolder(List<FolderInfo> imapFolderInfos, EMailFolderType eMailFolderType)
        {
            FolderInfo folderInfo = null;
            try
            {
                if (imapFolderInfos != null)
                {
                    CommonFolders commonFolders = new CommonFolders(imapFolderInfos);
                    if (commonFolders != null)
                    {
                        switch (eMailFolderType)
                        {
                            case MailManager.EMailFolderType.Archive:
                                folderInfo = commonFolders.Archive;
                                break;

                            case MailManager.EMailFolderType.Draft:
                                folderInfo = commonFolders.Drafts;
                                break;

                            case MailManager.EMailFolderType.InBox:
                                folderInfo = commonFolders.Inbox;
                                break;

                            case MailManager.EMailFolderType.OutBox:
                                folderInfo = commonFolders.Sent;
                                break;

                            case MailManager.EMailFolderType.Sent:
                                folderInfo = commonFolders.Sent;
                                break;

                            case MailManager.EMailFolderType.Spam:
                                folderInfo = commonFolders.Spam;
                                break;

                            case MailManager.EMailFolderType.Trash:
                                folderInfo = commonFolders.Trash;
                                break;

                            case MailManager.EMailFolderType.Unknow:
                                folderInfo = commonFolders.Inbox;
                                break;
                        }
                    }
                }
            }
            catch
            {
                folderInfo = null;
            }

            return folderInfo;
        }

        /// <summary>
        /// Classifies an IMAP folder by comparing it with the folders CommonFolders picks from the
        /// full list. The checks run in order, so a later match overrides an earlier one.
        /// </summary>
        public static EMailFolderType _getEMailFolderType(FolderInfo folderInfo, List<FolderInfo> imapFolderInfos, bool useTopParent = false)
        {
            EMailFolderType eMailFolderType = EMailFolderType.Unknow;
            try
            {
                if (folderInfo != null && imapFolderInfos != null)
                {
                    CommonFolders commonFolders = new CommonFolders(imapFolderInfos);
                    // With useTopParent, the local variable climbs the Parent chain to the root,
                    // so "INBOX/Projects" is classified as InBox.
                    if (useTopParent && folderInfo.Parent != null) for (; folderInfo.Parent != null; folderInfo = folderInfo.Parent) { }

                    // AllMail is treated as InBox.
                    if (commonFolders.Inbox == folderInfo || commonFolders.AllMail == folderInfo) eMailFolderType = EMailFolderType.InBox;
                    if (commonFolders.Archive == folderInfo) eMailFolderType = EMailFolderType.Archive;
                    if (commonFolders.Drafts == folderInfo) eMailFolderType = EMailFolderType.Draft;
                    if (commonFolders.Sent == folderInfo) eMailFolderType = EMailFolderType.Sent;
                    if (commonFolders.Spam == folderInfo) eMailFolderType = EMailFolderType.Spam;
                    if (commonFolders.Trash == folderInfo) eMailFolderType = EMailFolderType.Trash;
                    // Checked last, so a folder named "outbox" or "postausgang" is OutBox even if
                    // CommonFolders picked it as another special folder.
                    if (folderInfo.Name.Trim().ToLower() == "outbox" || folderInfo.Name.Trim().ToLower() == "postausgang") eMailFolderType = EMailFolderType.OutBox;
                }

                // Name fallback for German sent folders that CommonFolders did not recognise, such
                // as "Gesendete Objekte".
                if(eMailFolderType == EMailFolderType.Unknow && !string.IsNullOrEmpty(folderInfo.Name))
                {
                    if (folderInfo.Name.Trim().ToLower().StartsWith("gesend")) eMailFolderType = EMailFolderType.Sent;
                }
            }
            catch
            {
                eMailFolderType = EMailFolderType.Unknow;
            }

            return eMailFolderType;
        }

        /// <summary>
        /// Runs the same three-pass search as the path lookup, but returns only whether a match
        /// exists. Unlike that lookup, it does not short-circuit on the offline and favorites roots
        /// or on a state file in the given path. Pass three accepts hidden folders, so true can
        /// mean that only a hidden folder of the type exists.
        /// </summary>
        public static bool _existEMailFolderType(string eMailAccountFilePath, EMailFolderType eMailFolderType)
        {
            bool ret = false;
            try
            {
                if (!string.IsNullOrEmpty(eMailAccountFilePath))
                {
                    var rootDirs = Directory.GetDirectories(eMailAccountFilePath, "*.*", SearchOption.TopDirectoryOnly);
                    if (rootDirs != null && rootDirs.Length > 0)
                    {
                        FolderState folderState = new FolderState();
                        foreach (string rootDir in rootDirs)
                        {
                            string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                            if (folderState._load(folderStateFile))
                            {
                                if (folderState.__eMailFolderType == eMailFolderType && !folderState.__hidden)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }

                        if (!ret)
                        {
                            rootDirs = Directory.GetDirectories(eMailAccountFilePath, "*.*", SearchOption.AllDirectories);
                            if (rootDirs != null && rootDirs.Length > 0)
                            {
                                foreach (string rootDir in rootDirs)
                                {
                                    string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                                    if (folderState._load(folderStateFile))
                                    {
                                        if (folderState.__eMailFolderType == eMailFolderType && !folderState.__hidden)
                                        {
                                            ret = true;
                                            break;
                                        }
                                    }
                                }
                                if (!ret)
                                {
                                    foreach (string rootDir in rootDirs)
                                    {
                                        string folderStateFile = Path.Combine(rootDir, "folderState.ifo");
                                        if (folderState._load(folderStateFile))
                                        {
                                            if (folderState.__eMailFolderType == eMailFolderType)
                                            {
                                                ret = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                }
                        }
                    }
                }
            }
            catch
            {
                // A missing or unreadable directory reports false.
                ret = false;
            }

            return ret;
        }

        #endregion EMailAccountFolder
    }
}
