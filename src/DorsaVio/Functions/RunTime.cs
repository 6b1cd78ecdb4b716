/*
 * Holds application-wide state as static members of one class, so any code can reach the shared
 * managers, UI element references, flags and folder paths without passing instances around. The
 * manager objects are built by static field initializers in declaration order when the type
 * initializes. The UI element fields start as null. The path properties are recomputed from the
 * config manager on every read, so every reader sees the same current values.
 */
using DorsaVio.Elements;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace DorsaVio.Functions
{
    /// <summary>
    /// The class itself is not static, but every member shown is, so an instance gives access to
    /// nothing beyond what the type name already reaches.
    /// </summary>
    public class RunTime
    {
        /// <summary>
        /// Enum member order fixes the underlying integer values, so inserting a member shifts the
        /// numbers of every member after it.
        /// </summary>
        public enum MessageBoxType { Information, Error, Warning, Question, SystemError }
        public enum NewInformationType { OnlineNews, TaskInfoMessage }
        public enum EMailMaxMode { Min, Max }
        public enum EMailMaxType { ThreeColumns, TwoColumns, Classic }

        // Managers
        public static SkinManager _skinManager = new SkinManager();
        /// <summary>
        /// Static initializers run in declaration order, so an initializer here that read a RunTime
        /// field declared further down would still see null.
        /// </summary>
        public static ConfigManager _configManager = new ConfigManager();
        public static AssistentManager _assistentManager = new AssistentManager();
        /// <summary>
        /// Starts with the de entry of __languages; enum values are constants, so its later
        /// declaration in the class does not matter here.
        /// </summary>
        public static LanguageManager _languageManager = new LanguageManager(__languages.de);
        public static LicenseManager _licenseManager = new LicenseManager();
        public static WebServiceManager _webServiceManager = new WebServiceManager();
        public static FormsManager _formsManager = new FormsManager();
        public static SpeakManager _speakManager = new SpeakManager();
        public static SpamRuleManager _spamRuleManager = new SpamRuleManager();
        public static SoundManager _soundManager = new SoundManager();

        // Elements
        public static WebView2 __webBrowserNew = null;
        /// <summary>
        /// All element references start as null, so code reading them must cope with null until a
        /// control has been assigned.
        /// </summary>
        public static TaskbarItemInfo __taskbarItemInfo = null;
        public static DataGrid __dataGrid = null;
        public static Slider __sliderEMails = null;
        public static Label __labelEMailReceive = null;
        public static Label __labelEMailSender = null;
        public static Label __labelInfoPanel = null;
        public static Label __labelEMailFilterAll = null;
        public static Label __labelEMailFilterUnRead = null;
        public static System.Windows.Controls.Image __imageInformation = null;
        public static TreeView __treeViewEMail = null;
        public static TreeView __treeViewLocal = null;
        public static TreeView __treeViewConnect = null;
        public static TextBox __textBoxEMailFilterText = null;
        public static StackPanel __stackPanelFavoriteContacts = null;
        public static StackPanel __stackPanelFilterByContact = null;
        public static Grid __rootElement = null;
        public static Grid __gridSliderEMails = null;
        public static System.Windows.Controls.Calendar __calendarAppointments = null;
        public static Window __window = null;

        // EMail Properties
        public static List<EMailGridObject> __eMailGridObjectsCache = new List<EMailGridObject>();


        // Global Variables
        public static Action _emptyDelegate = delegate { };
        public static List<DialogBlendOut> __dialogBlendOuts = new List<DialogBlendOut>();
        public static bool __showFolderEMails = false;
        /// <summary>
        /// Starts false, so any check of it treats the licence as invalid until some code sets it.
        /// </summary>
        public static bool __isLicenceValidOrTestPeriodValid = false;
        public static bool __disabledDataGridSelectionChanged = false;
        public static bool __disableBackgroundTaskDispatcher = false;
        public static bool __showInfoPanelDateTime = true;
        public static int __webBrowserStartSiteFirstOpenCounter = 0;
        public static NewsInformation __newsInformation = new NewsInformation();
        /// <summary>
        /// DateTime.Now is read once during static initialization, so this holds the local time of
        /// that moment and does not advance by itself.
        /// </summary>
        public static DateTime __latestTreeViewSubItemSelected = DateTime.Now;
        /// <summary>
        /// DateTime.MinValue is earlier than any real time, so a check that the current time is
        /// before this value is false until it is set later.
        /// </summary>
        public static DateTime __disableSyncEMailFolderUntil = DateTime.MinValue;
        public static List<YouTubeID> __youTubeIDs = new List<YouTubeID>();
        public static bool __isGoogleOAuthEnabled = false;
        

        // Line Positions
        public static double __mousePositionX = 0;
        public static double __mousePositionY = 0;
        public static int __windowMouseMoveTimeout = 0;


        // Getter & Setter
        public static string __version { get { return System.Windows.Forms.Application.ProductVersion; } }
        public static string __registrationItemNumber { get { return "0000001"; } }
        /// <summary>
        /// Private cache behind __registrationID, filled only by its getter.
        /// </summary>
        private static string ___registrationID { get; set; }
        public static string __registrationID
        {
            get
            {
                // The ID is created on the first read and reused afterwards; if
                // _createRegistrationID returns null or an empty string, this check passes again
                // and the ID is recreated on every read.
                if (string.IsNullOrEmpty(___registrationID))
                {
                    ___registrationID = _licenseManager._createRegistrationID();
                }

                return ___registrationID;
            }
        }

        /// <summary>
        /// Recomputed on each read from the configured installation path and the startup folder via
        /// Format._replaceIsNullOrEmpty, so a changed config moves every derived folder below at
        /// once.
        /// </summary>
        public static string __applicationPath { get { return Format._replaceIsNullOrEmpty(_configManager.__zenlatecInstallationPath, System.Windows.Forms.Application.StartupPath); } }
        public static string __applicationExecutablePath { get { return System.Windows.Forms.Application.ExecutablePath; } }
        /// <summary>
        /// Each folder path is Path.Combine of __applicationPath and a fixed relative name; nothing
        /// here creates the folder, so callers cannot assume it exists.
        /// </summary>
        public static string __applicationPathImages { get { return System.IO.Path.Combine(__applicationPath, "Images"); } }
        public static string __applicationLanguagePath { get { return System.IO.Path.Combine(__applicationPath, "Languages"); } }
        public static string __applicationConfigPath { get { return System.IO.Path.Combine(__applicationPath, "Config"); } }
        public static string __applicationToolsPath { get { return System.IO.Path.Combine(__applicationPath, "Tools"); } }
        /// <summary>
        /// The backslash in the relative name is a Windows separator, so this gives two nested
        /// folders, Themes and then Skin, below the application folder.
        /// </summary>
        public static string __applicationThemeSkinPath { get { return System.IO.Path.Combine(__applicationPath, "Themes\\Skin"); } }
        public static string __applicationAssistentPath { get { return System.IO.Path.Combine(__applicationPath, "Themes\\Assistent"); } }
        public static string __applicationOnlineShopPath { get { return System.IO.Path.Combine(__applicationPath, "Shop"); } }
        public static string __applicationThemeEditorPath { get { return System.IO.Path.Combine(__applicationPath, "Themes\\Editor"); } }
        public static string __applicationLogFilePath { get { return System.IO.Path.Combine(__applicationPath, "Logfiles"); } }
        public static string __applicationTempPath { get { return System.IO.Path.Combine(__applicationPath, "Temp"); } }
        public static string __applicationOfflineUpdatePath { get { return System.IO.Path.Combine(__applicationPath, "Updates"); } }
        /// <summary>
        /// The EMails folder is based on the configured account path, while the backup, favorites
        /// and local folder paths below use the configured local path; each passes the user profile
        /// folder to Format._replaceIsNullOrEmpty alongside it.
        /// </summary>
        public static string __applicationEMailPath { get { return System.IO.Path.Combine(Format._replaceIsNullOrEmpty(_configManager.__defaultEMailAccountPath, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), "FenraTra\\KuNoMAIL22\\EMails"); } }
        public static string __applicationEMailBackupPath { get { return System.IO.Path.Combine(Format._replaceIsNullOrEmpty(_configManager.__defaultEMailLocalPath, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), "FenraTra\\KuNoMAIL22\\EMailBackups"); } }
        public static string __applicationFavoritesPath { get { return System.IO.Path.Combine(Format._replaceIsNullOrEmpty(_configManager.__defaultEMailLocalPath, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), "FenraTra\\KuNoMAIL22\\Favorites"); } }
        public static string __applicationOfflineFolderPath { get { return System.IO.Path.Combine(Format._replaceIsNullOrEmpty(_configManager.__defaultEMailLocalPath, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), "FenraTra\\KuNoMAIL22\\LocalFolder"); } }
        /// <summary>
        /// Values start at 0 in declaration order, so de is 0 and en is 1.
        /// </summary>
        public enum __languages { de, en, engb, enus, bg, da, et, fi, fr, el, it, lv, lt, nl, pl, ptbr, ptpt, ro, ru, sv, sk, sl, es, cs, hu, nb, tr, uk };
    }
}
