/*
 * Describes one mail folder: its display and folder names, its type, the account it belongs to and
 * a flag for local-only mails; the constructor sets every property to its default through _reset.
 */
namespace DorsaVio.Functions
{
    public class EMailFolder
    {
        #region properties

        public string __temp { get; set; }

        public string __name { get; set; }

        public string __folderName { get; set; }

        public MailManager.EMailFolderType __eMailFolderType { get; set; }

        public EMailAccount __eMailAccount { get; set; }

        public bool __onlyLocalFolderEMails { get; set; }

        #endregion

        #region constructors

        public EMailFolder()
        {
            _reset();
        }

        #endregion

        #region methods

        /// <summary>
        /// Can be called again to reuse an instance; the folder type goes back to InBox.
        /// </summary>
        public void _reset()
        {
            __temp = null;
            __name = null;
            __eMailFolderType = MailManager.EMailFolderType.InBox;
            __eMailAccount = null;
            __folderName = null;
            __onlyLocalFolderEMails = false;
        }

        #endregion
    }
}
