/*
 * Main window that publishes itself and its e-mail grid through RunTime. When it loads, it first
 * applies the theme, the language and the user skin settings, then gathers the inbox folders of
 * all stored accounts and binds the mails found there to the grid.
 */
using DorsaVio.Functions;
using System.Collections.Generic;
using System.Windows;

namespace DorsaVio
{
    /// <summary>
    /// Hauptfenster: die lokalen EMails der Posteingänge aller Konten
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            RunTime.__window = this;
            // Registered in the constructor, so Window_Loaded and any other code can reach the
            // window and grid through RunTime.
            RunTime.__dataGrid = DataGridEMails;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RunTime._skinManager._setTheme(this, "MainWindow", RunTime.__dataGrid, RunTime._configManager.__themeName);
            RunTime._languageManager._setLanguage(this, "MainWindow", RunTime.__dataGrid);
            RunTime._skinManager._setUserSkinSettings(this);

            List<EMailGridObject> eMails = new List<EMailGridObject>();
            List<string> inBoxFolders = EMailFolderHelper._getAllEMailFolderByFolderType(new EMailAccountManager()._loadAllEMailAccounts(), MailManager.EMailFolderType.InBox);
            // A null folder list still binds an empty list, so the grid never keeps a stale
            // source.
            if (inBoxFolders != null)
            {
                foreach (string inBoxFolder in inBoxFolders)
                {
                    // Each folder is loaded with the configured month limit. The results are
                    // appended in folder order and are not sorted.
                    eMails.AddRange(EMailOperationHelper._loadLocalEMails(inBoxFolder, null, RunTime._configManager.__hideEMailsOlderThanMonths, false));
                }
            }
            RunTime.__dataGrid.ItemsSource = eMails;
        }
    }
}
