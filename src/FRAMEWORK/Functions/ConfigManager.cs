/*
 * Keeps the application's settings in one flat set of public properties and moves them between
 * memory and three encrypted text files in RunTime.__applicationConfigPath: zenlatec.cfg,
 * usersettings.cfg and windowState.cfg. Each file holds key=value lines joined with
 * Environment.NewLine. The whole text goes through Crypt._enCryptZenlaTecData before it is written
 * and through Crypt._deCryptZenlaTecData after it is read. _reset fills in defaults. _init applies
 * zenlatec.cfg, creating it first when needed. _loadUserConfig runs _init, sets some start values,
 * applies usersettings.cfg and then reads the window-state lines. _saveUserConfig writes the
 * properties back, _saveWindowState stores lines the caller supplies, and _addDefaultDraft
 * reloads, edits the draft list and saves.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Every load path begins with _reset, so a key missing from a file leaves the _reset default,
    /// not the previous in-memory value. A property changed in memory therefore lasts only until
    /// the next _init or _loadUserConfig, unless _saveUserConfig runs first. Every method except
    /// _reset catches all exceptions and logs them through ErrorHandling._writeToLogFile. The
    /// bool-returning methods then return whatever their result variable held when the exception
    /// was thrown, so callers must check the returned bool rather than wait for an exception.
    /// </summary>
    public class ConfigManager
    {
        #region ***** NEW *****

        /// <summary>
        /// Stored in usersettings.cfg by member name, through ToString on save, and read back with
        /// Enum.Parse ignoring case. Renaming or removing a member therefore makes an older file
        /// throw on load. _loadUserConfig catches that throw, which ends parsing of the lines that
        /// follow. _reset and _loadUserConfig both select HTML.
        /// </summary>
        public enum EditorMode { HTML, RTF };

        /// <summary>
        /// Saved under the key zenlatecmode and read back the same way as EditorMode. A name that
        /// no longer exists throws during the load, and the rest of the file is skipped. _reset
        /// selects MainWindow. Unlike the editor mode, _loadUserConfig does not set it again before
        /// reading the user file.
        /// </summary>
        public enum ZENLATECMode { ClassicWindow, MainWindow, BigSizeWindow, ModernWindow, BusinessWindow };

        /// <summary>
        /// Set to HTML by _reset and then again by _loadUserConfig just before usersettings.cfg is
        /// read. At load time only an editormode line can change it.
        /// </summary>
        public ConfigManager.EditorMode __editorMode { get; set; }

        /// <summary>
        /// Has no start value of its own in _loadUserConfig. After a load it is either the
        /// MainWindow default from _reset or the name parsed from a zenlatecmode line.
        /// </summary>
        public ConfigManager.ZENLATECMode __zenlaTecMode { get; set; }

        /// <summary>
        /// These path settings come only from usersettings.cfg, and _reset sets each of them to
        /// null. The loader keeps only the text between the first and second '=' of a line. A
        /// stored path containing '=' therefore comes back cut at that character. The trimmed text
        /// is stored as it is, with no check that the folder exists.
        /// </summary>
        public string __defaultEMailAttachmentPath { get; set; }

        public string __defaultEMailLocalPath { get; set; }

        public string __defaultEMailAccountPath { get; set; }
        public string __zenlatecInstallationPath { get; set; }

        /// <summary>
        /// _reset turns the calendar on. It is saved as showcalendar with 1 or 0, and loaded
        /// without a Validation._isBool check.
        /// </summary>
        public bool __showCalendar { get; set; }

        /// <summary>
        /// The ten __MenueIconVisible flags all start true in _reset. Each is saved under its name
        /// in lower case, for example menueiconvisibleonlineshop. Their loader cases assign the
        /// converted value directly, without a Validation._isBool check.
        /// </summary>
        public bool __MenueIconVisibleOnlineShop { get; set; }
        public bool __MenueIconVisibleSkinManager { get; set; }
        public bool __MenueIconVisibleAssistent { get; set; }
        public bool __MenueIconVisibleEMailSpamKI { get; set; }
        public bool __MenueIconVisibleEMailContacts { get; set; }
        public bool __MenueIconVisibleEMailDelete { get; set; }
        public bool __MenueIconVisibleEMailRedirect { get; set; }
        public bool __MenueIconVisibleEMailAnswer { get; set; }
        public bool __MenueIconVisibleNewEMail { get; set; }
        public bool __MenueIconVisibleCallEMailAccounts { get; set; }

        /// <summary>
        /// Kept as semicolon-separated text and never split apart in this class. _reset gives it
        /// four parts, while the two e-mail colour defaults have three. Whatever format the
        /// consumers expect must survive a plain trimmed text round trip through usersettings.cfg.
        /// </summary>
        public string __spamManagerKIEnabledColor { get; set; }

        /// <summary>
        /// Backing list for __windowState. _reset and the start of _loadUserConfig both set it to
        /// null. Only the _loadWindowState call at the very end of a _loadUserConfig that got that
        /// far without throwing fills it again.
        /// </summary>
        List<string> ___windowState;
        /// <summary>
        /// Has only a getter, but callers receive the field's list object itself. Changing its
        /// items changes what this instance holds, without writing anything to disk. Persisting new
        /// lines takes a separate _saveWindowState call. The property is null before the first
        /// completed _loadUserConfig.
        /// </summary>
        public List<string> __windowState
        {
            get { return ___windowState; }
        }

        /// <summary>
        /// _reset turns the watcher on. Saved as enableaccountstatewatcher with 1 or 0, and read
        /// back without a Validation._isBool check.
        /// </summary>
        public bool __enableAccountStateWatcher { get; set; }

        #endregion

        /// <summary>
        /// Read and written under the key fontsize, not a key named after the property. _reset sets
        /// 11. The loader converts with Format._convertToInt without a Validation._isNumeric check
        /// first.
        /// </summary>
        public int __scaleFactor { get; set; }

        /// <summary>
        /// _reset sets Mode1. The text is stored and restored as it is, and this class does not
        /// check it against any list of allowed views.
        /// </summary>
        public string __contactsView { get; set; }

        /// <summary>
        /// _reset sets three-part semicolon text for this colour and for __answerEMailsColor.
        /// _saveUserConfig calls ToString on both of them directly. A null value here at save time
        /// would throw, and the catch would then write no file at all.
        /// </summary>
        public string __unreadEMailsColor { get; set; }

        public string __answerEMailsColor { get; set; }

        /// <summary>
        /// Image resize dialog, background service visibility, column setup, AM/PM, folder
        /// collapsing and the endless assistant are all read through a Validation._isBool check.
        /// Text that fails that check leaves the earlier value in place. __backgroundServiceVisible
        /// is not touched by _reset, so for it the earlier value is the one from before the load.
        /// </summary>
        public bool __enableImageResizeDialog { get; set; }

        public bool __backgroundServiceVisible { get; set; }

        public bool __setupEMailAccountColumns { get; set; }

        public bool __useAmPm { get; set; }

        public bool __collapseEMailFolder { get; set; }

        public bool __assistentStayEndless { get; set; }

        /// <summary>
        /// All seven question-dialog flags start true in _reset. Each is loaded through a
        /// Validation._isBool check, so an unreadable value keeps the confirmation dialog switched
        /// on.
        /// </summary>
        public bool __questionDialogsEnableItemSaveDraft { get; set; }
        public bool __questionDialogsEnableItemDeleteFiles { get; set; }
        public bool __questionDialogsEnableItemDeleteEMails { get; set; }
        public bool __questionDialogsEnableItemClose { get; set; }
        public bool __questionDialogsEnableChangeTemplate { get; set; }
        public bool __questionDialogsEnableShowSPAMEMail { get; set; }
        public bool __questionDialogsMailDeleteCopyPopUpDialog { get; set; }

        /// <summary>
        /// _reset sets null. It is saved with an empty fallback and restored as the trimmed text
        /// after the first '='.
        /// </summary>
        public string __eMailTemplate { get; set; }

        /// <summary>
        /// _reset sets an empty string. It is stored as plain text, so a line break inside it would
        /// split the stored line.
        /// </summary>
        public string __liveViewText { get; set; }

        /// <summary>
        /// _reset sets classic. _saveUserConfig also passes classic as the fallback for a null or
        /// empty value, so every saved file carries an emailaccountstartview line with some text.
        /// </summary>
        public string __eMailAccountStartview { get; set; }

        /// <summary>
        /// _reset sets null. It is saved with an empty fallback under emailaccountstandard.
        /// </summary>
        public string __eMailAccountStandard { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check from startwithwindows. _reset sets false.
        /// </summary>
        public bool __startWithWindows { get; set; }

        /// <summary>
        /// Its file key is startwithwindowsminimize, which the reader and the writer both use.
        /// Loaded through a Validation._isBool check.
        /// </summary>
        public bool __startMinimize { get; set; }

        /// <summary>
        /// Holds draft file paths, each followed by '|', as _addDefaultDraft builds them. A value
        /// without any '|' is treated there as a single older-style path. _reset sets null.
        /// </summary>
        public string __defaultDraft { get; set; }

        /// <summary>
        /// The value depends on the entry point. _reset gives klassisch, and _init replaces that
        /// with default before reading a theme line from zenlatec.cfg. _loadUserConfig sets
        /// klassisch again before reading the theme line from usersettings.cfg. When saving, a null
        /// or empty name falls back to klassisch.
        /// </summary>
        public string __themeName { get; set; }

        /// <summary>
        /// _reset sets null for the icon set. It is stored as plain text with an empty fallback.
        /// </summary>
        public string __themeIconSet { get; set; }

        /// <summary>
        /// _reset sets null for the background. It is stored as plain text with an empty fallback.
        /// </summary>
        public string __themeBackground { get; set; }

        /// <summary>
        /// Parsed from both zenlatec.cfg and usersettings.cfg with Enum.Parse, ignoring case. The
        /// user file is read later, so its value wins. A name that is not a member of
        /// RunTime.__languages throws and stops parsing of the rest of that file. _reset sets de.
        /// </summary>
        public RunTime.__languages __language { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check. _reset sets false.
        /// </summary>
        public bool __toolsExecuteAdminDisable { get; set; }

        /// <summary>
        /// Saved and read under the key autocollapsinactiveemailaccounts, through a
        /// Validation._isBool check. _reset sets false.
        /// </summary>
        public bool __autoCollapseInactiveEMailAccounts { get; set; }

        /// <summary>
        /// Has only a getter and returns the constant true. The updatecheckonstart line that
        /// _saveUserConfig writes therefore always carries the true text, and no file can change
        /// this property.
        /// </summary>
        public bool __upDateCheckOnStart { get { return true; } }

        /// <summary>
        /// Not set by _reset. Loaded from expandfavoritesfolder without a validation check.
        /// </summary>
        public bool __expandFavoritesFolder { get; set; }

        /// <summary>
        /// Not set by _reset. Loaded from expandlocalefolder without a validation check.
        /// </summary>
        public bool __expandLocaleFolder { get; set; }

        /// <summary>
        /// Not set by _reset. Loaded from openemaileditmode without a validation check.
        /// </summary>
        public bool __openEMailEditMode { get; set; }

        /// <summary>
        /// _reset sets false. Loaded from showinbrowser without a validation check.
        /// </summary>
        public bool __showInBrowser { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check. _reset sets false.
        /// </summary>
        public bool __eMailsManuallyReadingCommit { get; set; }

        /// <summary>
        /// Restoring control state, the tray icon and hiding the taskbar item are each loaded
        /// through a Validation._isBool check. _reset sets all three to false.
        /// </summary>
        public bool __restoreControlState { get; set; }

        public bool __enableSystray { get; set; }

        public bool __disableTaskbarItem { get; set; }

        /// <summary>
        /// Comes only from zenlatec.cfg, through _init. _reset clears it to an empty string, and
        /// usersettings.cfg has no key for it. A zenlatec.cfg without a webserviceurl line
        /// therefore leaves it empty.
        /// </summary>
        public string __webServiceURL { get; set; }

        /// <summary>
        /// Same source as the web service address: only the mailhilfeurl line of zenlatec.cfg, with
        /// an empty string from _reset otherwise.
        /// </summary>
        public string __mailHilfeURL { get; set; }

        /// <summary>
        /// First set by _init from zenlatec.cfg, where the default file has two assistentname lines
        /// and the later one wins. _loadUserConfig then sets Kuno before reading usersettings.cfg.
        /// The zenlatec.cfg value therefore survives only when _init is called on its own. When
        /// saving, the fallback is Kuno.
        /// </summary>
        public string __assistentName { get; set; }

        /// <summary>
        /// _reset sets null, yet _saveUserConfig passes Kuno as its fallback. After a save and
        /// reload it therefore holds Kuno instead of null.
        /// </summary>
        public string __assistentSoundCustomize { get; set; }

        /// <summary>
        /// Reading out the receiver, disabling the assistant, disabling its sound and random choice
        /// are each loaded through a Validation._isBool check. _reset sets all of them to false.
        /// </summary>
        public bool __assistentReadoutReceiver { get; set; }

        public bool __disableAssistentSound { get; set; }

        public bool __disableAssistent { get; set; }

        public bool __randomAssistent { get; set; }

        /// <summary>
        /// _reset does not touch it. _loadUserConfig sets 100 and then accepts a windowstartupsize
        /// line only when Validation._isNumeric passes. After _init alone it keeps its earlier
        /// value.
        /// </summary>
        public int __windowStartupSize { get; set; }

        /// <summary>
        /// _reset sets 100. A line is accepted only when Validation._isNumeric passes.
        /// </summary>
        public int __eMailZoomLevel { get; set; }

        /// <summary>
        /// Set to 10 both by _reset and by _loadUserConfig. A line is accepted only when
        /// Validation._isNumeric passes, so unreadable text keeps 10.
        /// </summary>
        public int __autoEMailInterval { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check, whereas the dialog variant below is converted
        /// without one. _reset sets both to false.
        /// </summary>
        public bool __enableTextToSpeak { get; set; }

        public bool __enableTextToSpeakDialogs { get; set; }

        /// <summary>
        /// _reset sets null. It is stored as plain text under texttospeakname.
        /// </summary>
        public string __textToSpeakName { get; set; }

        /// <summary>
        /// Set to false by _reset and again by _loadUserConfig, then loaded through a
        /// Validation._isBool check.
        /// </summary>
        public bool __enableTypeWriter { get; set; }

        /// <summary>
        /// Saved and loaded under the key enableinfostateanimation, through a Validation._isBool
        /// check. _reset sets true.
        /// </summary>
        public bool __disableInfoStateAnimation { get; set; }

        /// <summary>
        /// _reset sets 10. A line is accepted only when Validation._isNumeric passes.
        /// </summary>
        public int __eMailStateProgressbar { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check. _reset sets false.
        /// </summary>
        public bool __callEMailAccountsAllEMailsComplete { get; set; }

        /// <summary>
        /// Its file key is signatureemilnew, spelled that way in both the reader and the writer.
        /// Renaming the key in only one of them would drop the signature on reload.
        /// </summary>
        public string __signatureEMailNew { get; set; }

        public string __signatureEMailAnswer { get; set; }

        /// <summary>
        /// _reset sets false. Converted without a validation check.
        /// </summary>
        public bool __includeAutoCompleteEMailSendingReceiver { get; set; }

        /// <summary>
        /// _reset sets 3. Converted with Format._convertToInt without a Validation._isNumeric
        /// check, and this class enforces no range.
        /// </summary>
        public int __hideEMailsOlderThanMonths { get; set; }

        /// <summary>
        /// _reset sets 300. Converted directly with Format._convertToInt.
        /// </summary>
        public int __maxEMailGridViewPaging { get; set; }

        /// <summary>
        /// Loaded through a Validation._isBool check. _reset sets false.
        /// </summary>
        public bool __onlineShopExternalBrowser { get; set; }

        public bool __showOnlyErrorDialogs { get; set; }

        public bool __disableMediaCenterAutoSync { get; set; }

        /// <summary>
        /// _reset sets 5. Converted directly, with no range check in this class.
        /// </summary>
        public int __soundVolume { get; set; }

        /// <summary>
        /// _reset sets an empty string. It is stored as plain text with an empty fallback.
        /// </summary>
        public string __startSequenceText { get; set; }

        /// <summary>
        /// The extended-settings group is saved and read under each property name in lower case.
        /// Among its boolean flags only BackgroundColorEnabled and StretchFill start true in
        /// _reset. Its colour strings use the same semicolon text as the other colours.
        /// </summary>
        public bool __extendSettingsEnabled { get; set; }

        public bool __extendSettingsForegroundColorEnabled { get; set; }

        public bool __extendSettingsBackgroundColorEnabled { get; set; }

        /// <summary>
        /// _reset sets four-part semicolon text. It is stored as plain text.
        /// </summary>
        public string __extendSettingsBackgroundColor { get; set; }

        /// <summary>
        /// Not set by _reset. It keeps its earlier value unless an extendsettingsforegroundcolor
        /// line is read.
        /// </summary>
        public string __extendSettingsForegroundColor { get; set; }

        public bool __extendSettingsColorGradientEnabled { get; set; }

        public string __extendSettingsColorGradientLeft { get; set; }

        public string __extendSettingsColorGradientRight { get; set; }

        public bool __extendSettingsBackgroundImageEnabled { get; set; }

        public string __extendSettingsBackgroundImage { get; set; }

        public bool __extendSettingsBackgroundImagesEnabled { get; set; }

        public string __extendSettingsBackgroundImages { get; set; }

        /// <summary>
        /// _reset sets 10. Converted directly with Format._convertToInt.
        /// </summary>
        public int __extendSettingsBackgroundImagesInterval { get; set; }

        public bool __extendSettingsInfoPanelImageEnabled { get; set; }

        public string __extendSettingsInfoPanelImage { get; set; }

        public bool __extendSettingsStretchFill { get; set; }

        public bool __extendSettingsDisableShadows { get; set; }

        /// <summary>
        /// _reset sets 30. Converted directly with Format._convertToInt.
        /// </summary>
        public int __extendSettingsBackgroundBlendOutInterval { get; set; }

        public bool __extendSettingsEnableFontFamily { get; set; }

        public string __extendSettingsFontFamily { get; set; }

        /// <summary>
        /// _reset sets 0. Converted directly with Format._convertToInt.
        /// </summary>
        public int __extendSettingsFontSize { get; set; }

        public string __extendSettingsFontColorLabel { get; set; }

        public string __extendSettingsFontColorTree { get; set; }

        public string __extendSettingsFontColorGrid { get; set; }

        /// <summary>
        /// _reset sets true. Converted without a validation check.
        /// </summary>
        public bool __extendEMailOptions { get; set; }

        /// <summary>
        /// _reset sets false. Saved as deleteemaildirectly with 1 or 0.
        /// </summary>
        public bool __deleteEMailDirectly { get; set; }

        /// <summary>
        /// _reset sets false. Saved through Format._replaceIsNullOrEmpty rather than with 1 or 0.
        /// </summary>
        public bool __enableEMailPreview { get; set; }

        /// <summary>
        /// _reset sets the settings text to empty. It sets the columns to nine column names
        /// separated by '|', and the sort order to a column name followed by DESC. _saveUserConfig
        /// calls ToString on all three, so none of them may be null at save time.
        /// </summary>
        public string __eMailAccountColumnSettings { get; set; }
        public string __eMailAccountColumns { get; set; }
        public string __eMailAccountColumnSortOrder { get; set; }

        /// <summary>
        /// Also filled by _saveWindowState, which takes a SelectedNodeFilePath= entry out of the
        /// window-state lines and stores it in the instance at RunTime._configManager. It reaches
        /// disk only through the selectednodefilepath line of _saveUserConfig.
        /// </summary>
        public string __selectedNodeFilePath { get; set; }

        public bool __openHyperlinkExternBrowser { get; set; }

        public bool __webBrowserStartSiteFirstOpen { get; set; }

        /// <summary>
        /// On save every '=' is stored as '#', because the loader keeps only the text between the
        /// first and second '='. _loadUserConfig turns '#' back into '='. _saveUserConfig calls
        /// Replace on it directly, so it must not be null. _reset gives it a non-null address.
        /// </summary>
        public string __webBrowserStartSite { get; set; }

        public bool __assistentShowEMailSenderContact { get; set; }

        public bool __showEMailInformation { get; set; }

        public bool __showEMailVisuals { get; set; }

        /// <summary>
        /// _reset assigns it twice, and the later 100% wins. It is stored as plain text.
        /// </summary>
        public string __showEMailVisualSize { get; set; }

        /// <summary>
        /// _reset sets 0. Converted directly with Format._convertToInt.
        /// </summary>
        public int __showEMailSizeWarning { get; set; }

        /// <summary>
        /// _reset sets 20, with the split flag below false. Both are stored under their lower-case
        /// names.
        /// </summary>
        public int __splitEMailSize { get; set; }

        public bool __splitEMailSizeEnabled { get; set; }

        public bool __showEMailAnswerInformation { get; set; }

        public bool __eMailAnswerBlanco { get; set; }

        public bool __eMailRepresentationSafe { get; set; }

        public bool __sendReadReceipt { get; set; }

        public bool __commitReadReceipt { get; set; }

        /// <summary>
        /// _reset sets 2. It is written as plain decimal text and converted back with
        /// Format._convertToInt without a check.
        /// </summary>
        public int __cleanupOnWindowClosed { get; set; }

        public bool __cleanupOnWindowClosedAllWaste { get; set; }

        public bool __enableUnreadEMailTitleCounter { get; set; }

        public bool __unreadEMailTitleCounterDigitsIcon { get; set; }

        public bool __unreadEMailTitleCounterRedIcon { get; set; }

        public bool __enabledFilterByContact { get; set; }

        /// <summary>
        /// _reset sets null. It is stored as plain text under selectedwindowsfonts.
        /// </summary>
        public string __selectedWindowsFonts { get; set; }

        /// <summary>
        /// _reset sets the text ALL. It is stored as plain text.
        /// </summary>
        public string __favoriteContacts { get; set; }

        public bool __autoDetectEMailGridViewPaging { get; set; }

        public bool __outgoingEMailsWarning { get; set; }

        /// <summary>
        /// The four spam-manager flags and __markEMailUnseen are written through
        /// Format._replaceIsNullOrEmpty, not with the 1/0 form most flags use. The loader converts
        /// them back with Format._convertToBool. _reset enables only the dialog flag and
        /// __markEMailUnseen.
        /// </summary>
        public bool __spamManagerKIEnabled { get; set; }

        public bool __spamManagerKIEnabledAutoMoveToSPAMFolder { get; set; }

        public bool __spamManagerKIEnabledAutoMoveToTrashFolder { get; set; }

        public bool __spamManagerKIEnabledDialog { get; set; }

        public bool __markEMailUnseen { get; set; }

        public bool __loadEMailsWhenAvailable { get; set; }

        /// <summary>
        /// _reset sets true. Saved as enableddontdisturb with 1 or 0.
        /// </summary>
        public bool __enabledDontDisturb { get; set; }

        /// <summary>
        /// Does no setup. Every property keeps its CLR default (false, 0, null, or the zero member
        /// of each enum) until _reset, _init or _loadUserConfig runs, so callers load before
        /// reading.
        /// </summary>
        public ConfigManager()
        {

        }

        /// <summary>
        /// Writes a default zenlatec.cfg unless a usable one exists. An existing file counts as
        /// usable only when its raw text is longer than 10 characters and decrypts to non-null
        /// text. That text must also have a line break after its first character and contain
        /// webserviceurl after its first character. A missing file or any other state leads to the
        /// defaults being written with IO._createTextFile. Exceptions are logged with ConfigManager
        /// as the method label.
        /// </summary>
        private void _createConfigFile()
        {
            try
            {
                //jetzt schreiben wir mal vorsichtshalber neu
                bool _recreate = true;
                // Creates the config folder first, so the write at the end has a directory to go
                // into even on a first run.
                IO._createFolder(RunTime.__applicationConfigPath, true);

                // The path is rebuilt with Path.Combine at each use, so the folder and file name
                // stay in step with RunTime.__applicationConfigPath.
                if (IO._existFile(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.cfg")))
                {
                    // A null result from IO._getFileStream skips every check below and leaves
                    // _recreate true.
                    string _content = IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.cfg"));
                    if (_content != null)
                    {
                        // Text of 10 characters or fewer is not decrypted and also leaves
                        // _recreate true.
                        if (_content.Length > 10)
                        {
                            _content = Crypt._deCryptZenlaTecData(_content);

                            // IndexOf greater than zero demands a line break after the first
                            // character, so a single-line decrypted text counts as unusable.
                            if (_content != null)
                                if (_content.IndexOf(Environment.NewLine) > 0)
                                {
                                    // The existing file is kept only when this IndexOf finds the
                                    // text after the first character. It is a plain case-sensitive
                                    // search over the decrypted content.
                                    _recreate = _content.IndexOf("webserviceurl") > 0;
                                }

                        }
                    }
                }

                if (_recreate)
                {
                    // The default content is built as one string, so the file is written and
                    // encrypted in a single step.
                    string _configContent = "";

                    // When _init parses this line it replaces the default name that _init sets
                    // just before parsing. After _init alone on a newly written file, __themeName
                    // is therefore klassisch.
                    _configContent += "theme=klassisch" + Environment.NewLine;
                    // Two assistentname lines are written. When _init reads the file, the later
                    // assistentName=Hansi line overwrites this one, because keys are lowercased
                    // before matching and lines are applied in order.
                    _configContent += "assistentname=~zenlatec/hansi" + Environment.NewLine;
                    _configContent += "language=de" + Environment.NewLine;
                    // The updatecheckonstart and enablestartassistent lines have no case in
                    // _init's switch, so _init passes over them.
                    _configContent += "updatecheckonstart=0" + Environment.NewLine;
                    _configContent += "enablestartassistent=1" + Environment.NewLine;
                    // The mixed-case keys webserviceURL and mailhilfeURL still match their _init
                    // cases, because the key is lowercased with ToLower before the switch compares
                    // it.
                    _configContent += "webserviceURL=https://service.example/aspx/windowsclientHandler.aspx" + Environment.NewLine;
                    _configContent += "mailhilfeURL=https://help.example/mail" + Environment.NewLine;
                    _configContent += "assistentName=Hansi" + Environment.NewLine;

                    // The whole block is encrypted once and written in one call. The third
                    // argument false is passed to IO._createTextFile as it is.
                    IO._createTextFile(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.cfg"), Crypt._enCryptZenlaTecData(_configContent), false);
                }


            }
            catch (Exception ex)
            {
                // Any failure, including one in IO._createFolder, is only logged. _init then goes
                // on and tries to read whatever file is there.
                ErrorHandling._writeToLogFile("ConfigManager", "ConfigManager", ex);
            }
        }

        /// <summary>
        /// Resets every property and makes sure zenlatec.cfg exists. It then applies the theme,
        /// language, assistentname, webserviceurl and mailhilfeurl lines from that file. Returns
        /// true once at least one line with a key before '=' has been seen, even if no case matched
        /// it. Returns false when the file is missing, 10 characters or shorter, decrypts to null,
        /// or has no line break after its first character.
        /// </summary>
        public bool _init()
        {
            bool _erg = false;

            try
            {
                // _reset runs first, so settings not named in zenlatec.cfg go back to defaults
                // instead of keeping earlier values.
                _reset();

                // Creating the file before reading it means a first run parses the built-in
                // defaults instead of returning false.
                _createConfigFile();

                // Replaces the klassisch value from _reset. A theme line in zenlatec.cfg, if
                // present, replaces it again.
                __themeName = "default";

                if (IO._existFile(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.cfg")))
                {
                    string _content = IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.cfg"));
                    if (_content != null)
                    {
                        // Same 10-character limit as in _createConfigFile. Shorter raw text is
                        // treated as no data and leaves _erg false.
                        if (_content.Length > 10)
                        {
                            _content = Crypt._deCryptZenlaTecData(_content);

                        if (_content != null)
                            if (_content.IndexOf(Environment.NewLine) > 0)
                            {
                                // Splitting on the characters of Environment.NewLine splits at
                                // each character on its own. Where NewLine is \r\n, the text
                                // A=1\r\nB=2 gives A=1, an empty entry, then B=2. The empty
                                // entries are dropped by the IsNullOrEmpty check below.
                                string[] _configLines = _content.Split(Environment.NewLine.ToCharArray());

                                if (_configLines != null)
                                    if (_configLines.Length > 0)
                                        foreach (string _configLine in _configLines)
                                            if (!string.IsNullOrEmpty(_configLine))
                                                if (_configLine.IndexOf("=") > 0)
                                                {
                                                    // The key is trimmed and lowercased before matching,
                                                    // so Theme = x and theme=x select the same case. The
                                                    // value is Split('=')[1]: the text between the first
                                                    // and second '=', trimmed. A line k=a=b therefore
                                                    // yields a.
                                                    switch (_configLine.Split('=')[0].Trim().ToLower())
                                                    {
                                                        case "assistentname":
                                                            __assistentName = _configLine.Split('=')[1].Trim();
                                                            break;
                                                        case "webserviceurl":
                                                            __webServiceURL = _configLine.Split('=')[1].Trim();
                                                            break;
                                                        case "mailhilfeurl":
                                                            __mailHilfeURL = _configLine.Split('=')[1].Trim();
                                                            break;
                                                        case "theme":
                                                            __themeName = _configLine.Split('=')[1].Trim();
                                                            break;
                                                        case "language":
                                                            // Passing true as the last argument accepts DE as
                                                            // well as de. An unknown name throws
                                                            // ArgumentException, which the catch below logs.
                                                            // Lines after it are not applied, but _erg keeps any
                                                            // true already set.
                                                            __language = (RunTime.__languages)Enum.Parse(typeof(RunTime.__languages), _configLine.Split('=')[1].Trim(), true);
                                                            break;
                                                    }

                                                    // Set for every key=value line, whether or not a
                                                    // case matched it.
                                                    _erg = true;
                                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged under the label _init. The method still returns the current _erg.
                ErrorHandling._writeToLogFile("ConfigManager", "_init", ex);
            }

            return _erg;
        }

        /// <summary>
        /// Builds the full user configuration. It runs _init (reset plus zenlatec.cfg), sets fixed
        /// start values, applies usersettings.cfg and then reads the window-state lines. Returns
        /// true only when usersettings.cfg gave at least one key=value line, whatever _init
        /// returned. A missing or too short file yields false, but the defaults are still in place.
        /// Because _init resets everything, this call discards any change not yet saved.
        /// </summary>
        public bool _loadUserConfig()
        {
            bool _erg = false;

            try
            {
                // _init's return value is ignored here. Only the user file decides the result.
                _init();

                // These assignments come after _init, so they replace values zenlatec.cfg may have
                // set. For example, an assistant name from zenlatec.cfg becomes Kuno here. Each
                // holds unless usersettings.cfg sets the same key.
                __themeName = "klassisch";

                // _reset does not touch __windowStartupSize, so this is the only start value it
                // gets.
                __windowStartupSize = 100;

                __assistentName = "Kuno";

                //Alle 10 Minuten E-Mails laden
                __autoEMailInterval = 10;

                __enableTypeWriter = false;

                __editorMode = EditorMode.HTML;

                // Cleared before reading, so a load that throws before its last step leaves
                // __windowState null instead of holding a list from an earlier load.
                ___windowState = null;

                if (IO._existFile(Path.Combine(RunTime.__applicationConfigPath, "usersettings.cfg")))
                {

                    // Read the same way as zenlatec.cfg, through IO._getFileStream and then
                    // decryption. The 10-character limit below applies to the raw, still encrypted
                    // text.
                    string _content = IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "usersettings.cfg"));
                    if (_content != null)
                    {
                        if (_content.Length > 10)
                        {
                            _content = Crypt._deCryptZenlaTecData(_content);

                        if (_content != null)
                            if (_content.IndexOf(Environment.NewLine) > 0)
                            {
                                // Split at each NewLine character separately, as in _init. The
                                // empty entries between \r and \n are skipped by the IsNullOrEmpty
                                // check below.
                                string[] _configLines = _content.Split(Environment.NewLine.ToCharArray());

                                if (_configLines != null)
                                    if (_configLines.Length > 0)
                                        foreach (string _configLine in _configLines)
                                            if (!string.IsNullOrEmpty(_configLine))
                                                if (_configLine.IndexOf("=") > 0)
                                                {
                                                    // Keys are matched after Trim and ToLower. An
                                                    // unknown key falls through the switch with no
                                                    // effect but still sets _erg. When a key appears
                                                    // twice, the later line wins.
                                                    switch (_configLine.Split('=')[0].Trim().ToLower())
                                                    {
                                                        case "showcalendar":
                                                            {
                                                                // Boolean cases without a Validation._isBool check
                                                                // assign whatever Format._convertToBool returns for
                                                                // the text. The checked cases further down instead
                                                                // keep the earlier value when the check fails.
                                                                __showCalendar = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "enableddontdisturb":
                                                            {
                                                                __enabledDontDisturb = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }
                                                        case "menueiconvisibleassistent":
                                                            {
                                                                __MenueIconVisibleAssistent = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisiblecallemailaccounts":
                                                            {
                                                                __MenueIconVisibleCallEMailAccounts = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleemailanswer":
                                                            {
                                                                __MenueIconVisibleEMailAnswer = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleemailcontacts":
                                                            {
                                                                __MenueIconVisibleEMailContacts = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleemaildelete":
                                                            {
                                                                __MenueIconVisibleEMailDelete = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleemailredirect":
                                                            {
                                                                __MenueIconVisibleEMailRedirect = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleemailspamki":
                                                            {
                                                                __MenueIconVisibleEMailSpamKI = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisiblenewemail":
                                                            {
                                                                __MenueIconVisibleNewEMail = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleonlineshop":
                                                            {
                                                                __MenueIconVisibleOnlineShop = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "menueiconvisibleskinmanager":
                                                            {
                                                                __MenueIconVisibleSkinManager = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "selectedwindowsfonts":
                                                            {
                                                                // String cases keep the trimmed text between the
                                                                // first and second '='. Surrounding spaces are lost,
                                                                // and anything after a second '=' is dropped.
                                                                __selectedWindowsFonts = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "spammanagerkienabledcolor":
                                                            {
                                                                // The colour text is stored without any check of its
                                                                // parts. A malformed value fails only where the
                                                                // colour is used.
                                                                __spamManagerKIEnabledColor = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "favoritecontacts":
                                                            {
                                                                __favoriteContacts = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "defaultemailattachmentpath":
                                                            {
                                                                __defaultEMailAttachmentPath = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "defaultemaillocalpath":
                                                            {
                                                                __defaultEMailLocalPath = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "zenlatecinstallationpath":
                                                            {
                                                                __zenlatecInstallationPath = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "defaultemailaccountpath":
                                                            {
                                                                __defaultEMailAccountPath = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "deleteemaildirectly":
                                                            {
                                                                __deleteEMailDirectly = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "spammanagerkienabled":
                                                            {
                                                                __spamManagerKIEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "spammanagerkienabledautomovetospamfolder":
                                                            {
                                                                __spamManagerKIEnabledAutoMoveToSPAMFolder = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "spammanagerkienabledautomovetotrashfolder":
                                                            {
                                                                __spamManagerKIEnabledAutoMoveToTrashFolder = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "spammanagerkienableddialog":
                                                            {
                                                                __spamManagerKIEnabledDialog = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "markemailunseen":
                                                            {
                                                                __markEMailUnseen = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "enableaccountstatewatcher":
                                                            {
                                                                __enableAccountStateWatcher = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "enabledfilterbycontact":
                                                            {
                                                                __enabledFilterByContact = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "autodetectemailgridviewpaging":
                                                            {
                                                                __autoDetectEMailGridViewPaging = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "outgoingemailswarning":
                                                            {
                                                                __outgoingEMailsWarning = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "sendreadreceipt":
                                                            {
                                                                __sendReadReceipt = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "enableunreademailtitlecounter":
                                                            {
                                                                __enableUnreadEMailTitleCounter = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "unreademailtitlecounterredicon":
                                                            {
                                                                __unreadEMailTitleCounterRedIcon = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "unreademailtitlecounterdigitsicon":
                                                            {
                                                                __unreadEMailTitleCounterDigitsIcon = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "commitreadreceipt":
                                                            {
                                                                __commitReadReceipt = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "emailrepresentationsafe":
                                                            {
                                                                __eMailRepresentationSafe = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showemailinformation":
                                                            {
                                                                __showEMailInformation = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showemailvisuals":
                                                            {
                                                                __showEMailVisuals = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showemailvisualsize":
                                                            {
                                                                __showEMailVisualSize = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "showemailsizewarning":
                                                            {
                                                                // Integer cases call Format._convertToInt directly.
                                                                // Only windowstartupsize, autoemailinterval,
                                                                // emailzoomlevel and emailstateprogressbar require
                                                                // Validation._isNumeric first.
                                                                __showEMailSizeWarning = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "splitemailsize":
                                                            {
                                                                __splitEMailSize = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "splitemailsizeenabled":
                                                            {
                                                                __splitEMailSizeEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showemailanswerinformation":
                                                            {
                                                                __showEMailAnswerInformation = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "emailanswerblanco":
                                                            {
                                                                __eMailAnswerBlanco = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "assistentshowemailsendercontact":
                                                            {
                                                                __assistentShowEMailSenderContact = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "webbrowserstartsite":
                                                            {
                                                                // Reverses the '=' to '#' substitution done on save.
                                                                // A stored value page?id#5 becomes page?id=5 again.
                                                                __webBrowserStartSite = _configLine.Split('=')[1].Trim().Replace("#", "=");
                                                                break;
                                                            }

                                                        case "enableemailpreview":
                                                            {
                                                                __enableEMailPreview = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendemailoptions":
                                                            {
                                                                __extendEMailOptions = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "openhyperlinkexternbrowser":
                                                            {
                                                                __openHyperlinkExternBrowser = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "webbrowserstartsitefirstopen":
                                                            {
                                                                __webBrowserStartSiteFirstOpen = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "selectednodefilepath":
                                                            {
                                                                // The window-state save can also set this property
                                                                // on the RunTime._configManager instance. A later
                                                                // load replaces that value with whatever
                                                                // usersettings.cfg holds.
                                                                __selectedNodeFilePath = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailaccountcolumnsortorder":
                                                            {
                                                                __eMailAccountColumnSortOrder = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "contactsview":
                                                            {
                                                                __contactsView = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailaccountcolumns":
                                                            {
                                                                // The column list is kept as one string. Its
                                                                // '|'-separated names are not split or checked in
                                                                // this class.
                                                                __eMailAccountColumns = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailaccountcolumnsettings":
                                                            {
                                                                __eMailAccountColumnSettings = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsfontfamily":
                                                            {
                                                                __extendSettingsFontFamily = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsfontsize":
                                                            {
                                                                __extendSettingsFontSize = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "cleanuponwindowclosed":
                                                            {
                                                                // The number is taken as it is, with no check
                                                                // against any set of allowed values.
                                                                __cleanupOnWindowClosed = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "cleanuponwindowclosedallwaste":
                                                            {
                                                                __cleanupOnWindowClosedAllWaste = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsfontcolorgrid":
                                                            {
                                                                __extendSettingsFontColorGrid = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsfontcolorlabel":
                                                            {
                                                                __extendSettingsFontColorLabel = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsfontcolortree":
                                                            {
                                                                __extendSettingsFontColorTree = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsenablefontfamily":
                                                            {
                                                                __extendSettingsEnableFontFamily = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsstretchfill":
                                                            {
                                                                __extendSettingsStretchFill = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsdisableshadows":
                                                            {
                                                                __extendSettingsDisableShadows = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsenabled":
                                                            {
                                                                __extendSettingsEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsforegroundcolorenabled":
                                                            {
                                                                __extendSettingsForegroundColorEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundcolorenabled":
                                                            {
                                                                __extendSettingsBackgroundColorEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundcolor":
                                                            {
                                                                __extendSettingsBackgroundColor = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsforegroundcolor":
                                                            {
                                                                __extendSettingsForegroundColor = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingscolorgradientenabled":
                                                            {
                                                                __extendSettingsColorGradientEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingscolorgradientleft":
                                                            {
                                                                __extendSettingsColorGradientLeft = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingscolorgradientright":
                                                            {
                                                                __extendSettingsColorGradientRight = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundimageenabled":
                                                            {
                                                                __extendSettingsBackgroundImageEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundimage":
                                                            {
                                                                __extendSettingsBackgroundImage = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundimagesenabled":
                                                            {
                                                                __extendSettingsBackgroundImagesEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundimages":
                                                            {
                                                                __extendSettingsBackgroundImages = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsinfopanelimageenabled":
                                                            {
                                                                __extendSettingsInfoPanelImageEnabled = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsinfopanelimage":
                                                            {
                                                                __extendSettingsInfoPanelImage = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundimagesinterval":
                                                            {
                                                                __extendSettingsBackgroundImagesInterval = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "extendsettingsbackgroundblendoutinterval":
                                                            {
                                                                __extendSettingsBackgroundBlendOutInterval = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "editormode":
                                                            {
                                                                // Enum.Parse ignores case, so html and HTML both
                                                                // select the same member. An unknown name throws and
                                                                // ends the parse. The same applies to zenlatecmode
                                                                // below.
                                                                __editorMode = (EditorMode)Enum.Parse(typeof(EditorMode), _configLine.Split('=')[1].Trim(), true);
                                                                break;
                                                            }

                                                        case "zenlatecmode":
                                                            {
                                                                __zenlaTecMode = (ZENLATECMode)Enum.Parse(typeof(ZENLATECMode), _configLine.Split('=')[1].Trim(), true);
                                                                break;
                                                            }

                                                        case "soundvolume":
                                                            {
                                                                __soundVolume = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "hideemailsolderthanmonths":
                                                            {
                                                                __hideEMailsOlderThanMonths = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "maxemailgridviewpaging":
                                                            {
                                                                __maxEMailGridViewPaging = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "fontsize":
                                                            {
                                                                // The fontsize key fills __scaleFactor, matching the
                                                                // key under which _saveUserConfig writes that
                                                                // property.
                                                                __scaleFactor = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "openemaileditmode":
                                                            {
                                                                __openEMailEditMode = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showinbrowser":
                                                            {
                                                                __showInBrowser = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "expandlocalefolder":
                                                            {
                                                                __expandLocaleFolder = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "expandfavoritesfolder":
                                                            {
                                                                __expandFavoritesFolder = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "includeautocompleteemailsendingreceiver":
                                                            {
                                                                __includeAutoCompleteEMailSendingReceiver = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "disablemediacenterautosync":
                                                            {
                                                                __disableMediaCenterAutoSync = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "showonlyerrordialogs":
                                                            {
                                                                __showOnlyErrorDialogs = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "startsequencetext":
                                                            {
                                                                __startSequenceText = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailtemplate":
                                                            {
                                                                __eMailTemplate = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "liveviewtext":
                                                            {
                                                                __liveViewText = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "unreademailscolor":
                                                            {
                                                                __unreadEMailsColor = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "answeremailscolor":
                                                            {
                                                                __answerEMailsColor = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailaccountstartview":
                                                            {
                                                                __eMailAccountStartview = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailaccountstandard":
                                                            {
                                                                __eMailAccountStandard = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "defaultdraft":
                                                            {
                                                                __defaultDraft = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        // Matches the signatureemilnew key that
                                                        // _saveUserConfig writes for the new-mail signature.
                                                        case "signatureemilnew":
                                                            {
                                                                __signatureEMailNew = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "signatureemailanswer":
                                                            {
                                                                __signatureEMailAnswer = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        // A user-file value replaces the Kuno start value
                                                        // set before this loop, and with it anything that
                                                        // came from zenlatec.cfg.
                                                        case "assistentname":
                                                            {
                                                                __assistentName = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "assistentsoundcustomize":
                                                            {
                                                                __assistentSoundCustomize = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "assistentreadoutreceiver":
                                                            {
                                                                // Checked case: only text that Validation._isBool
                                                                // accepts is converted. Any other text leaves the
                                                                // value from _reset untouched.
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __assistentReadoutReceiver = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "disableassistent":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __disableAssistent = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "disableassistentsound":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __disableAssistentSound = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "randomassistent":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __randomAssistent = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "onlineshopexternalbrowser":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __onlineShopExternalBrowser = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "theme": //design = theme
                                                            {
                                                                // Last step for __themeName: a theme line here beats
                                                                // both the start value klassisch and anything from
                                                                // zenlatec.cfg.
                                                                __themeName = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "themeiconset":
                                                            {
                                                                __themeIconSet = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "themebackground":
                                                            {
                                                                __themeBackground = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "windowstartupsize":
                                                            {
                                                                // Checked case: non-numeric text leaves the 100 set
                                                                // before the loop.
                                                                if (Validation._isNumeric(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __windowStartupSize = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "autoemailinterval":
                                                            {
                                                                if (Validation._isNumeric(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __autoEMailInterval = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "emailzoomlevel":
                                                            {
                                                                if (Validation._isNumeric(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __eMailZoomLevel = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "language":
                                                            {
                                                                // Same parse as in _init. Because this file is read
                                                                // after zenlatec.cfg, a language line here decides
                                                                // the final language.
                                                                __language = (RunTime.__languages)Enum.Parse(typeof(RunTime.__languages), _configLine.Split('=')[1].Trim(), true);
                                                                break;
                                                            }

                                                        case "updatecheckonstart":
                                                        case "autocollapsinactiveemailaccounts":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __autoCollapseInactiveEMailAccounts = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "toolsexecuteadmindisable":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __toolsExecuteAdminDisable = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "startwithwindows":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __startWithWindows = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        // The file key startwithwindowsminimize fills
                                                        // __startMinimize.
                                                        case "startwithwindowsminimize":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __startMinimize = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenableitemclose":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableItemClose = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenableitemdeleteemails":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableItemDeleteEMails = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "useampm":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __useAmPm = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enableimageresizedialog":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __enableImageResizeDialog = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "backgroundservicevisible":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __backgroundServiceVisible = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "setupemailaccountcolumns":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __setupEMailAccountColumns = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "collapseemailfolder":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __collapseEMailFolder = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "assistentstayendless":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __assistentStayEndless = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenableitemsavedraft":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableItemSaveDraft = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenablechangetemplate":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableChangeTemplate = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenableshowspamemail":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableShowSPAMEMail = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsmaildeletecopypopupdialog":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsMailDeleteCopyPopUpDialog = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "questiondialogsenableitemdeletefiles":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __questionDialogsEnableItemDeleteFiles = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enabletypewriter":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __enableTypeWriter = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "restorecontrolstate":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __restoreControlState = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enablesystray":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __enableSystray = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "disabletaskbaritem":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __disableTaskbarItem = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enabletexttospeak":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __enableTextToSpeak = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enableinfostateanimation":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    // The key enableinfostateanimation is read into
                                                                    // __disableInfoStateAnimation. _saveUserConfig
                                                                    // writes the same property under the same key, so
                                                                    // the stored text comes back unchanged.
                                                                    __disableInfoStateAnimation = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "enabletexttospeakdialogs":
                                                            {
                                                                // Unlike most assistant and speech flags, this one
                                                                // is converted without a Validation._isBool check.
                                                                __enableTextToSpeakDialogs = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                break;
                                                            }

                                                        case "texttospeakname":
                                                            {
                                                                __textToSpeakName = _configLine.Split('=')[1].Trim();
                                                                break;
                                                            }

                                                        case "emailstateprogressbar":
                                                            {
                                                                if (Validation._isNumeric(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    // Checked case: non-numeric text leaves the value 10
                                                                    // from _reset.
                                                                    __eMailStateProgressbar = Format._convertToInt(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }

                                                        case "emailsmanuallyreadingcommit":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __eMailsManuallyReadingCommit = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }
                                                        case "callemailaccountsallemailscomplete":
                                                            {
                                                                if (Validation._isBool(_configLine.Split('=')[1].Trim()))
                                                                {
                                                                    __callEMailAccountsAllEMailsComplete = Format._convertToBool(_configLine.Split('=')[1].Trim());
                                                                }
                                                                break;
                                                            }
                                                    }

                                                    _erg = true;
                                                }
                            }
                        }
                    }
                }

                // Runs only if nothing above threw, including when usersettings.cfg was missing.
                // _loadWindowState never returns null, so after a completed load __windowState is
                // a list, possibly empty.
                ___windowState = _loadWindowState();

            }
            catch (Exception ex)
            {
                // An exception from Enum.Parse or elsewhere ends here. In that case the
                // window-state list stays null.
                ErrorHandling._writeToLogFile("ConfigManager", "_loadUserConfig", ex);
            }

            return _erg;
        }

        /// <summary>
        /// Writes the user settings as key=value lines, encrypts the whole text once and writes
        /// usersettings.cfg. Returns the result of IO._createTextFile. The web service addresses
        /// from zenlatec.cfg and the window-state lines are not part of this file. Any exception,
        /// for example from ToString or Replace on a null string property, is logged and returns
        /// false with no file written.
        /// </summary>
        public bool _saveUserConfig()
        {
            bool _erg = false;

            try
            {
                // Built by joining strings one after another. The loader matches keys one line at
                // a time, so the order of lines does not matter when reading back.
                string _fileContent = "";

                //calendar
                _fileContent += "showcalendar=" + Format._convertBoolToYesNo(__showCalendar, "1", "0") + Environment.NewLine;

                _fileContent += "enableddontdisturb=" + Format._convertBoolToYesNo(__enabledDontDisturb, "1", "0") + Environment.NewLine;

                _fileContent += "loademailswhenavailable=" + Format._convertBoolToYesNo(__loadEMailsWhenAvailable, "1", "0") + Environment.NewLine;

                //visible-icons
                _fileContent += "menueiconvisibleassistent=" + Format._convertBoolToYesNo(__MenueIconVisibleAssistent, "1", "0") + Environment.NewLine;
                // Every menu icon key written here has a case of the same name in _loadUserConfig,
                // so each flag comes back on the next load.
                _fileContent += "menueiconvisiblecallemailaccounts=" + Format._convertBoolToYesNo(__MenueIconVisibleCallEMailAccounts, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleemailanswer=" + Format._convertBoolToYesNo(__MenueIconVisibleEMailAnswer, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleemailcontacts=" + Format._convertBoolToYesNo(__MenueIconVisibleEMailContacts, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleemaildelete=" + Format._convertBoolToYesNo(__MenueIconVisibleEMailDelete, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleemailredirect=" + Format._convertBoolToYesNo(__MenueIconVisibleEMailRedirect, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleemailspamki=" + Format._convertBoolToYesNo(__MenueIconVisibleEMailSpamKI, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisiblenewemail=" + Format._convertBoolToYesNo(__MenueIconVisibleNewEMail, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleonlineshop=" + Format._convertBoolToYesNo(__MenueIconVisibleOnlineShop, "1", "0") + Environment.NewLine;
                _fileContent += "menueiconvisibleskinmanager=" + Format._convertBoolToYesNo(__MenueIconVisibleSkinManager, "1", "0") + Environment.NewLine;

                //favoritecontacts
                _fileContent += "favoritecontacts=" + Format._replaceIsNullOrEmpty(__favoriteContacts, "") + Environment.NewLine;

                //spammanagerkienabledcolor
                _fileContent += "spammanagerkienabledcolor=" + Format._replaceIsNullOrEmpty(__spamManagerKIEnabledColor, "") + Environment.NewLine;

                // These flags are passed to Format._replaceIsNullOrEmpty as bools rather than to
                // the 1/0 converter. Their stored text is whatever that helper produces, which
                // Format._convertToBool reads back on load.
                _fileContent += "spammanagerkienabled=" + Format._replaceIsNullOrEmpty(__spamManagerKIEnabled, "") + Environment.NewLine;
                _fileContent += "spammanagerkienabledautomovetospamfolder=" + Format._replaceIsNullOrEmpty(__spamManagerKIEnabledAutoMoveToSPAMFolder, "") + Environment.NewLine;
                _fileContent += "spammanagerkienabledautomovetotrashfolder=" + Format._replaceIsNullOrEmpty(__spamManagerKIEnabledAutoMoveToTrashFolder, "") + Environment.NewLine;
                _fileContent += "spammanagerkienableddialog=" + Format._replaceIsNullOrEmpty(__spamManagerKIEnabledDialog, "") + Environment.NewLine;
                _fileContent += "markemailunseen=" + Format._replaceIsNullOrEmpty(__markEMailUnseen, "") + Environment.NewLine;
                _fileContent += "enableemailpreview=" + Format._replaceIsNullOrEmpty(__enableEMailPreview, "") + Environment.NewLine;

                //selectedwindowsfonts
                _fileContent += "selectedwindowsfonts=" + Format._replaceIsNullOrEmpty(__selectedWindowsFonts, "") + Environment.NewLine;

                //defaultemailattachmentpath
                _fileContent += "defaultemailattachmentpath=" + Format._replaceIsNullOrEmpty(__defaultEMailAttachmentPath, "") + Environment.NewLine;

                //defaultemaillocalpath
                _fileContent += "defaultemaillocalpath=" + Format._replaceIsNullOrEmpty(__defaultEMailLocalPath, "") + Environment.NewLine;

                //zenlatecinstallationpath
                _fileContent += "zenlatecinstallationpath=" + Format._replaceIsNullOrEmpty(__zenlatecInstallationPath, "") + Environment.NewLine;

                //defaultemailaccountpath
                _fileContent += "defaultemailaccountpath=" + Format._replaceIsNullOrEmpty(__defaultEMailAccountPath, "") + Environment.NewLine;

                // From here the remaining flags return to the 1/0 form.
                _fileContent += "enableaccountstatewatcher=" + Format._convertBoolToYesNo(__enableAccountStateWatcher, "1", "0") + Environment.NewLine;

                _fileContent += "deleteemaildirectly=" + Format._convertBoolToYesNo(__deleteEMailDirectly, "1", "0") + Environment.NewLine;

                _fileContent += "enabledfilterbycontact=" + Format._convertBoolToYesNo(__enabledFilterByContact, "1", "0") + Environment.NewLine;

                _fileContent += "autodetectemailgridviewpaging=" + Format._convertBoolToYesNo(__autoDetectEMailGridViewPaging, "1", "0") + Environment.NewLine;

                _fileContent += "outgoingemailswarning=" + Format._convertBoolToYesNo(__outgoingEMailsWarning, "1", "0") + Environment.NewLine;

                _fileContent += "emailrepresentationsafe=" + Format._convertBoolToYesNo(__eMailRepresentationSafe, "1", "0") + Environment.NewLine;

                _fileContent += "enableunreademailtitlecounter=" + Format._convertBoolToYesNo(__enableUnreadEMailTitleCounter, "1", "0") + Environment.NewLine;

                _fileContent += "unreademailtitlecounterredicon=" + Format._convertBoolToYesNo(__unreadEMailTitleCounterRedIcon, "1", "0") + Environment.NewLine;

                _fileContent += "unreademailtitlecounterdigitsicon=" + Format._convertBoolToYesNo(__unreadEMailTitleCounterDigitsIcon, "1", "0") + Environment.NewLine;

                _fileContent += "sendreadreceipt=" + Format._convertBoolToYesNo(__sendReadReceipt, "1", "0") + Environment.NewLine;

                _fileContent += "commitreadreceipt=" + Format._convertBoolToYesNo(__commitReadReceipt, "1", "0") + Environment.NewLine;

                _fileContent += "emailanswerblanco=" + Format._convertBoolToYesNo(__eMailAnswerBlanco, "1", "0") + Environment.NewLine;

                _fileContent += "showemailinformation=" + Format._convertBoolToYesNo(__showEMailInformation, "1", "0") + Environment.NewLine;

                _fileContent += "showemailvisuals=" + Format._convertBoolToYesNo(__showEMailVisuals, "1", "0") + Environment.NewLine;

                _fileContent += "showemailvisualsize=" + Format._replaceIsNullOrEmpty(__showEMailVisualSize, "") + Environment.NewLine;

                // Integers are written with ToString, so the loader's Format._convertToInt
                // receives plain decimal text.
                _fileContent += "showemailsizewarning=" + __showEMailSizeWarning.ToString() + Environment.NewLine;

                _fileContent += "splitemailsize=" + __splitEMailSize.ToString() + Environment.NewLine;

                _fileContent += "splitemailsizeenabled=" + Format._convertBoolToYesNo(__splitEMailSizeEnabled, "1", "0") + Environment.NewLine;

                _fileContent += "showemailanswerinformation=" + Format._convertBoolToYesNo(__showEMailAnswerInformation, "1", "0") + Environment.NewLine;

                _fileContent += "assistentshowemailsendercontact=" + Format._convertBoolToYesNo(__assistentShowEMailSenderContact, "1", "0") + Environment.NewLine;

                _fileContent += "extendemailoptions=" + Format._convertBoolToYesNo(__extendEMailOptions, "1", "0") + Environment.NewLine;

                _fileContent += "openhyperlinkexternbrowser=" + Format._convertBoolToYesNo(__openHyperlinkExternBrowser, "1", "0") + Environment.NewLine;

                _fileContent += "webbrowserstartsitefirstopen=" + Format._convertBoolToYesNo(__webBrowserStartSiteFirstOpen, "1", "0") + Environment.NewLine;

                _fileContent += "contactsview=" + Format._replaceIsNullOrEmpty(__contactsView, "") + Environment.NewLine;

                // Each '=' in the address becomes '#'; for example page?id=5 is written as
                // page?id#5, and the loader turns it back. Replace is called before the null
                // fallback, so the property must not be null here.
                _fileContent += "webbrowserstartsite=" + Format._replaceIsNullOrEmpty(__webBrowserStartSite.Replace("=", "#"), "") + Environment.NewLine;

                _fileContent += "selectednodefilepath=" + Format._replaceIsNullOrEmpty(__selectedNodeFilePath, "") + Environment.NewLine;

                // ToString is called on the column strings, the colours and both enums before the
                // fallback is applied. For the string properties a null value throws here.
                _fileContent += "emailaccountcolumnsettings=" + Format._replaceIsNullOrEmpty(__eMailAccountColumnSettings.ToString(), "") + Environment.NewLine;

                _fileContent += "emailaccountcolumns=" + Format._replaceIsNullOrEmpty(__eMailAccountColumns.ToString(), "") + Environment.NewLine;

                _fileContent += "emailaccountcolumnsortorder=" + Format._replaceIsNullOrEmpty(__eMailAccountColumnSortOrder.ToString(), "") + Environment.NewLine;

                // Enums are written by member name, which is exactly what Enum.Parse needs on the
                // way back.
                _fileContent += "editormode=" + Format._replaceIsNullOrEmpty(__editorMode.ToString(), "") + Environment.NewLine;

                _fileContent += "unreademailscolor=" + Format._replaceIsNullOrEmpty(__unreadEMailsColor.ToString(), "") + Environment.NewLine;

                _fileContent += "answeremailscolor=" + Format._replaceIsNullOrEmpty(__answerEMailsColor.ToString(), "") + Environment.NewLine;

                _fileContent += "zenlatecmode=" + Format._replaceIsNullOrEmpty(__zenlaTecMode.ToString(), "") + Environment.NewLine;

                _fileContent += "liveviewtext=" + Format._replaceIsNullOrEmpty(__liveViewText, "") + Environment.NewLine;

                _fileContent += "emailtemplate=" + Format._replaceIsNullOrEmpty(__eMailTemplate, "") + Environment.NewLine;

                // The fallback classic keeps a start view in the file even when the property is
                // empty.
                _fileContent += "emailaccountstartview=" + Format._replaceIsNullOrEmpty(__eMailAccountStartview, "classic") + Environment.NewLine;

                _fileContent += "emailaccountstandard=" + Format._replaceIsNullOrEmpty(__eMailAccountStandard, "") + Environment.NewLine;

                // The fallback Kuno matches the start value _loadUserConfig uses for the assistant
                // name.
                _fileContent += "assistentname=" + Format._replaceIsNullOrEmpty(__assistentName, "Kuno") + Environment.NewLine;

                // The sound setting falls back to Kuno as well, so a null from _reset is saved as
                // that text.
                _fileContent += "assistentsoundcustomize=" + Format._replaceIsNullOrEmpty(__assistentSoundCustomize, "Kuno") + Environment.NewLine;

                _fileContent += "disableassistent=" + Format._convertBoolToYesNo(__disableAssistent, "1", "0") + Environment.NewLine;

                _fileContent += "disableassistentsound=" + Format._convertBoolToYesNo(__disableAssistentSound, "1", "0") + Environment.NewLine;

                _fileContent += "assistentreadoutreceiver=" + Format._convertBoolToYesNo(__assistentReadoutReceiver, "1", "0") + Environment.NewLine;

                _fileContent += "randomassistent=" + Format._convertBoolToYesNo(__randomAssistent, "1", "0") + Environment.NewLine;

                _fileContent += "expandfavoritesfolder=" + Format._convertBoolToYesNo(__expandFavoritesFolder, "1", "0") + Environment.NewLine;

                _fileContent += "expandlocalefolder=" + Format._convertBoolToYesNo(__expandLocaleFolder, "1", "0") + Environment.NewLine;

                _fileContent += "openemaileditmode=" + Format._convertBoolToYesNo(__openEMailEditMode, "1", "0") + Environment.NewLine;

                _fileContent += "showinbrowser=" + Format._convertBoolToYesNo(__showInBrowser, "1", "0") + Environment.NewLine;

                _fileContent += "disablemediacenterautosync=" + Format._convertBoolToYesNo(__disableMediaCenterAutoSync, "1", "0") + Environment.NewLine;

                _fileContent += "setupemailaccountcolumns=" + Format._convertBoolToYesNo(__setupEMailAccountColumns, "1", "0") + Environment.NewLine;

                _fileContent += "cleanuponwindowclosed=" + __cleanupOnWindowClosed.ToString() + Environment.NewLine;

                _fileContent += "cleanuponwindowclosedallwaste=" + Format._convertBoolToYesNo(__cleanupOnWindowClosedAllWaste, "1", "0") + Environment.NewLine;

                // The fallback klassisch matches the default theme of _reset and _loadUserConfig.
                _fileContent += "theme=" + Format._replaceIsNullOrEmpty(__themeName, "klassisch") + Environment.NewLine;

                _fileContent += "themeiconset=" + Format._replaceIsNullOrEmpty(__themeIconSet, "") + Environment.NewLine;

                _fileContent += "themebackground=" + Format._replaceIsNullOrEmpty(__themeBackground, "") + Environment.NewLine;

                _fileContent += "startsequencetext=" + Format._replaceIsNullOrEmpty(__startSequenceText, "") + Environment.NewLine;

                // Written under signatureemilnew, the key the loader's switch expects.
                _fileContent += "signatureemilnew=" + Format._replaceIsNullOrEmpty(__signatureEMailNew, "") + Environment.NewLine;

                _fileContent += "signatureemailanswer=" + Format._replaceIsNullOrEmpty(__signatureEMailAnswer, "") + Environment.NewLine;

                // The language enum is passed straight to Format._replaceIsNullOrEmpty. The loader
                // parses whatever text that produces with Enum.Parse.
                _fileContent += "language=" + Format._replaceIsNullOrEmpty(__language, "") + Environment.NewLine;

                // __upDateCheckOnStart is constant, so this line always carries the true text.
                _fileContent += "updatecheckonstart=" + Format._convertBoolToYesNo(__upDateCheckOnStart, "1", "0") + Environment.NewLine;

                // Written under autocollapsinactiveemailaccounts, the key the loader reads.
                _fileContent += "autocollapsinactiveemailaccounts=" + Format._convertBoolToYesNo(__autoCollapseInactiveEMailAccounts, "1", "0") + Environment.NewLine;

                _fileContent += "toolsexecuteadmindisable=" + Format._convertBoolToYesNo(__toolsExecuteAdminDisable, "1", "0") + Environment.NewLine;

                _fileContent += "startwithwindows=" + Format._convertBoolToYesNo(__startWithWindows, "1", "0") + Environment.NewLine;

                // __startMinimize is written under startwithwindowsminimize, the key the loader
                // maps back to it.
                _fileContent += "startwithwindowsminimize=" + Format._convertBoolToYesNo(__startMinimize, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenableitemclose=" + Format._convertBoolToYesNo(__questionDialogsEnableItemClose, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenableitemdeleteemails=" + Format._convertBoolToYesNo(__questionDialogsEnableItemDeleteEMails, "1", "0") + Environment.NewLine;

                _fileContent += "useampm=" + Format._convertBoolToYesNo(__useAmPm, "1", "0") + Environment.NewLine;

                _fileContent += "enableimageresizedialog=" + Format._convertBoolToYesNo(__enableImageResizeDialog, "1", "0") + Environment.NewLine;

                _fileContent += "backgroundservicevisible=" + Format._convertBoolToYesNo(__backgroundServiceVisible, "1", "0") + Environment.NewLine;

                _fileContent += "collapseemailfolder=" + Format._convertBoolToYesNo(__collapseEMailFolder, "1", "0") + Environment.NewLine;

                _fileContent += "assistentstayendless=" + Format._convertBoolToYesNo(__assistentStayEndless, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenableitemsavedraft=" + Format._convertBoolToYesNo(__questionDialogsEnableItemSaveDraft, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenableitemdeletefiles=" + Format._convertBoolToYesNo(__questionDialogsEnableItemDeleteFiles, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenablechangetemplate=" + Format._convertBoolToYesNo(__questionDialogsEnableChangeTemplate, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsenableshowspamemail=" + Format._convertBoolToYesNo(__questionDialogsEnableShowSPAMEMail, "1", "0") + Environment.NewLine;

                _fileContent += "questiondialogsmaildeletecopypopupdialog=" + Format._convertBoolToYesNo(__questionDialogsMailDeleteCopyPopUpDialog, "1", "0") + Environment.NewLine;

                _fileContent += "restorecontrolstate=" + Format._convertBoolToYesNo(__restoreControlState, "1", "0") + Environment.NewLine;

                _fileContent += "enablesystray=" + Format._convertBoolToYesNo(__enableSystray, "1", "0") + Environment.NewLine;

                _fileContent += "disabletaskbaritem=" + Format._convertBoolToYesNo(__disableTaskbarItem, "1", "0") + Environment.NewLine;

                // The flag is written under enableinfostateanimation, the same key the loader
                // reads for it.
                _fileContent += "enableinfostateanimation=" + Format._convertBoolToYesNo(__disableInfoStateAnimation, "1", "0") + Environment.NewLine;

                _fileContent += "emailsmanuallyreadingcommit=" + Format._convertBoolToYesNo(__eMailsManuallyReadingCommit, "1", "0") + Environment.NewLine;

                // Written as plain decimal text. On load it is accepted only if
                // Validation._isNumeric passes, otherwise 100 stays.
                _fileContent += "windowstartupsize=" + __windowStartupSize.ToString() + Environment.NewLine;

                _fileContent += "autoemailinterval=" + __autoEMailInterval.ToString() + Environment.NewLine;

                _fileContent += "emailzoomlevel=" + __eMailZoomLevel.ToString() + Environment.NewLine;

                _fileContent += "enabletexttospeak=" + Format._convertBoolToYesNo(__enableTextToSpeak, "1", "0") + Environment.NewLine;

                _fileContent += "enabletexttospeakdialogs=" + Format._convertBoolToYesNo(__enableTextToSpeakDialogs, "1", "0") + Environment.NewLine;

                _fileContent += "enabletypewriter=" + Format._convertBoolToYesNo(__enableTypeWriter, "1", "0") + Environment.NewLine;

                _fileContent += "texttospeakname=" + Format._replaceIsNullOrEmpty(__textToSpeakName, "") + Environment.NewLine;

                _fileContent += "defaultdraft=" + Format._replaceIsNullOrEmpty(__defaultDraft, "") + Environment.NewLine;

                _fileContent += "soundvolume=" + __soundVolume.ToString() + Environment.NewLine;

                // __scaleFactor is written under fontsize.
                _fileContent += "fontsize=" + __scaleFactor.ToString() + Environment.NewLine;

                _fileContent += "hideemailsolderthanmonths=" + __hideEMailsOlderThanMonths.ToString() + Environment.NewLine;

                _fileContent += "maxemailgridviewpaging=" + __maxEMailGridViewPaging.ToString() + Environment.NewLine;

                _fileContent += "emailstateprogressbar=" + __eMailStateProgressbar.ToString() + Environment.NewLine;

                _fileContent += "callemailaccountsallemailscomplete=" + Format._convertBoolToYesNo(__callEMailAccountsAllEMailsComplete, "1", "0") + Environment.NewLine;

                _fileContent += "includeautocompleteemailsendingreceiver=" + Format._convertBoolToYesNo(__includeAutoCompleteEMailSendingReceiver, "1", "0") + Environment.NewLine;

                _fileContent += "onlineshopexternalbrowser=" + Format._convertBoolToYesNo(__onlineShopExternalBrowser, "1", "0") + Environment.NewLine;

                _fileContent += "showonlyerrordialogs=" + Format._convertBoolToYesNo(__showOnlyErrorDialogs, "1", "0") + Environment.NewLine;

                _fileContent += "extendsettingsbackgroundcolorenabled=" + Format._convertBoolToYesNo(__extendSettingsBackgroundColorEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsbackgroundcolor=" + Format._replaceIsNullOrEmpty(__extendSettingsBackgroundColor, "") + Environment.NewLine;
                _fileContent += "extendsettingsforegroundcolor=" + Format._replaceIsNullOrEmpty(__extendSettingsForegroundColor, "") + Environment.NewLine;

                _fileContent += "extendsettingscolorgradientenabled=" + Format._convertBoolToYesNo(__extendSettingsColorGradientEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingscolorgradientleft=" + Format._replaceIsNullOrEmpty(__extendSettingsColorGradientLeft, "") + Environment.NewLine;
                _fileContent += "extendsettingscolorgradientright=" + Format._replaceIsNullOrEmpty(__extendSettingsColorGradientRight, "") + Environment.NewLine;

                _fileContent += "extendsettingsbackgroundimageenabled=" + Format._convertBoolToYesNo(__extendSettingsBackgroundImageEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsbackgroundimage=" + Format._replaceIsNullOrEmpty(__extendSettingsBackgroundImage, "") + Environment.NewLine;

                _fileContent += "extendsettingsbackgroundimagesenabled=" + Format._convertBoolToYesNo(__extendSettingsBackgroundImagesEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsbackgroundimages=" + Format._replaceIsNullOrEmpty(__extendSettingsBackgroundImages, "") + Environment.NewLine;

                _fileContent += "extendsettingsinfopanelimageenabled=" + Format._convertBoolToYesNo(__extendSettingsInfoPanelImageEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsinfopanelimage=" + Format._replaceIsNullOrEmpty(__extendSettingsInfoPanelImage, "") + Environment.NewLine;

                _fileContent += "extendsettingsbackgroundimagesinterval=" + __extendSettingsBackgroundImagesInterval.ToString() + Environment.NewLine;

                _fileContent += "extendsettingsbackgroundblendoutinterval=" + __extendSettingsBackgroundBlendOutInterval.ToString() + Environment.NewLine;

                _fileContent += "extendsettingsenabled=" + Format._convertBoolToYesNo(__extendSettingsEnabled, "1", "0") + Environment.NewLine;

                _fileContent += "extendsettingsforegroundcolorenabled=" + Format._convertBoolToYesNo(__extendSettingsForegroundColorEnabled, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsdisableshadows=" + Format._convertBoolToYesNo(__extendSettingsDisableShadows, "1", "0") + Environment.NewLine;
                _fileContent += "extendsettingsstretchfill=" + Format._convertBoolToYesNo(__extendSettingsStretchFill, "1", "0") + Environment.NewLine;

                _fileContent += "extendsettingsenablefontfamily=" + Format._convertBoolToYesNo(__extendSettingsEnableFontFamily, "1", "0") + Environment.NewLine;

                _fileContent += "extendsettingsfontfamily=" + Format._replaceIsNullOrEmpty(__extendSettingsFontFamily, "") + Environment.NewLine;

                _fileContent += "extendsettingsfontsize=" + __extendSettingsFontSize.ToString() + Environment.NewLine;

                _fileContent += "extendsettingsfontcolorgrid=" + Format._replaceIsNullOrEmpty(__extendSettingsFontColorGrid, "") + Environment.NewLine;
                _fileContent += "extendsettingsfontcolorlabel=" + Format._replaceIsNullOrEmpty(__extendSettingsFontColorLabel, "") + Environment.NewLine;
                _fileContent += "extendsettingsfontcolortree=" + Format._replaceIsNullOrEmpty(__extendSettingsFontColorTree, "") + Environment.NewLine;

                // The full text is encrypted in one call and written to usersettings.cfg. _erg
                // takes the result of IO._createTextFile.
                if (!string.IsNullOrEmpty(_fileContent))
                    _erg = IO._createTextFile(Path.Combine(RunTime.__applicationConfigPath, "usersettings.cfg"), Crypt._enCryptZenlaTecData(_fileContent), false);

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ConfigManager", "_saveUserConfig", ex);
            }

            return _erg;
        }

        /// <summary>
        /// Writes the window-state lines the caller supplies to windowState.cfg, one per line,
        /// encrypted as a whole. An entry containing SelectedNodeFilePath= is not written. Its text
        /// between the first and second '=' goes into RunTime._configManager.__selectedNodeFilePath
        /// instead. For example, [Left=10, SelectedNodeFilePath=C:\m\in] writes only Left=10 and
        /// sets the path to C:\m\in. This instance's __windowState is not updated.
        /// </summary>
        public bool _saveWindowState(List<string> settings)
        {

            bool _erg = false;

            try
            {

                string _fileContent = "";

                // A null or empty list writes nothing and returns false, and any earlier
                // windowState.cfg stays on disk as it was.
                if (settings != null)
                    if (settings.Count > 0)
                        foreach (string _s in settings)
                        {
                            // The match is case-sensitive and may occur anywhere in the entry. A
                            // null entry would throw here and end the whole save through the
                            // catch.
                            if (_s.IndexOf("SelectedNodeFilePath=") < 0)
                            {
                                _fileContent += _s + Environment.NewLine;
                            }
                            else
                            {
                                // Goes through the static RunTime._configManager rather than this
                                // instance. The value reaches usersettings.cfg only when
                                // _saveUserConfig later runs on that instance.
                                RunTime._configManager.__selectedNodeFilePath = _s.Split('=')[1].Trim();
                            }
                        }

                // A list holding only the node path entry leaves _fileContent empty, so no file is
                // written and the method returns false.
                if (!string.IsNullOrEmpty(_fileContent))
                    _erg = IO._createTextFile(Path.Combine(RunTime.__applicationConfigPath, "windowState.cfg"), Crypt._enCryptZenlaTecData(_fileContent), false);

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ConfigManager", "_saveWindowState", ex);
            }

            return _erg;
        }

        /// <summary>
        /// Reads windowState.cfg and returns its decrypted lines as a new list, and never returns
        /// null. Unlike the other readers it has no minimum-length check and keeps empty entries.
        /// Where NewLine is \r\n, the text A=1\r\nB=2\r\n comes back as A=1, empty, B=2, empty,
        /// empty. Text with no line break after its first character gives an empty list, as does
        /// any exception, which is logged.
        /// </summary>
        private List<string> _loadWindowState()
        {
            List<string> _settings = new List<string>();

            try
            {
                // A null result skips decryption and returns the empty list created above.
                string _content = IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "windowState.cfg"));
                if (_content != null)
                {
                    // The raw text is decrypted with no length check, unlike the 10-character
                    // limit used for the two other files.
                    _content = Crypt._deCryptZenlaTecData(_content);

                    if (_content != null)
                        if (_content.IndexOf(Environment.NewLine) > 0)
                        {
                            // Every piece of the split is added, so callers must expect and skip
                            // the empty strings between \r and \n.
                            string[] _configLines = _content.Split(Environment.NewLine.ToCharArray());
                            foreach (string _configLine in _configLines)
                            {
                                _settings.Add(_configLine);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ConfigManager", "_loadWindowState", ex);
            }

            return _settings;
        }

        /// <summary>
        /// Records filePath as a default draft and replaces the first stored draft that sits in the
        /// same folder. It reloads all settings first and continues only if _loadUserConfig
        /// returned true and filePath is not empty. The return value is the save result, or false
        /// when it did not continue. Because of the reload, changes to other properties not yet
        /// saved are replaced by the stored values, then written back unchanged.
        /// </summary>
        public bool _addDefaultDraft(string filePath)
        {
            bool _erg = false;

            try
            {

                // _loadUserConfig returns false when usersettings.cfg is missing or has no
                // key=value line. In that case nothing is recorded.
                if (_loadUserConfig() && !string.IsNullOrEmpty(filePath))
                {
                    //Alle alten Einträge mit dem Ordner löschen
                    //Wenn ein Eintrag noch im Ordner existiert, diesen löschen...
                    if (!string.IsNullOrEmpty(__defaultDraft))
                    {
                        //Wenn die aktuelle Version einzeiligVersion liegt, einen Separator hinzufügen
                        if (__defaultDraft.IndexOf("|") < 0)
                        {
                            // A single older-style path without '|' is kept as a one-item list
                            // only if its file still exists. Otherwise it is dropped.
                            if (IO._existFile(__defaultDraft))
                                __defaultDraft += "|";
                            else
                                __defaultDraft = "";

                        }

                        // Splitting a list that ends in '|' leaves an empty last item, which the
                        // IsNullOrEmpty check below skips.
                        string[] _drafts = __defaultDraft.Split('|');

                        if (_drafts != null)
                            if (_drafts.Length > 0)
                            {
                                //Den alten Eintrag löschen
                                string _filePathOld = String.Empty;
                                foreach (string _draft in _drafts)
                                {
                                    if (!string.IsNullOrEmpty(_draft))
                                        if (Path.GetDirectoryName(_draft) == Path.GetDirectoryName(filePath))
                                        {
                                            _filePathOld = _draft;
                                            // Only the first entry from the same folder is chosen.
                                            // Further entries from that folder stay in the list.
                                            break;
                                        }
                                }

                                if (!String.IsNullOrEmpty(_filePathOld))
                                    __defaultDraft = __defaultDraft.Replace(_filePathOld + "|", "");
                            }
                    }

                    // Example: with a stored list C:\d\a.html|E:\x\b.html| and filePath
                    // C:\d\c.html, a.html shares the folder and is removed, giving
                    // E:\x\b.html|C:\d\c.html|. The new path always goes last, with its own '|'.
                    __defaultDraft += filePath + "|";

                    // _saveUserConfig writes every property, not only the draft list.
                    _erg = _saveUserConfig();
                }

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ConfigManager", "_addDefaultDraft", ex);
            }

            return _erg;
        }

        /// <summary>
        /// Sets the built-in default for most properties and clears the window-state list. It reads
        /// and writes no files and catches no exceptions. Some properties are left as they are, for
        /// example __windowStartupSize, __assistentName and __backgroundServiceVisible, so their
        /// values survive a reset.
        /// </summary>
        public void _reset()
        {
            __enabledDontDisturb = true;

            __showCalendar = true;

            __showEMailVisualSize = string.Empty;

            //nicht wieder deaktivieren
            __loadEMailsWhenAvailable = true;

            __MenueIconVisibleAssistent = true;
            __MenueIconVisibleCallEMailAccounts = true;
            __MenueIconVisibleEMailAnswer = true;
            __MenueIconVisibleEMailContacts = true;
            __MenueIconVisibleEMailDelete = true;
            __MenueIconVisibleEMailRedirect = true;
            __MenueIconVisibleEMailSpamKI = true;
            __MenueIconVisibleNewEMail = true;
            __MenueIconVisibleOnlineShop = true;
            __MenueIconVisibleSkinManager = true;

            __markEMailUnseen = true;

            __spamManagerKIEnabled = false;

            __spamManagerKIEnabledAutoMoveToSPAMFolder = false;
            __spamManagerKIEnabledAutoMoveToTrashFolder = false;
            __spamManagerKIEnabledDialog = true;

            __enableAccountStateWatcher = true;

            // The text ALL is stored as it is and compared by callers outside this class.
            __favoriteContacts = "ALL";

            __defaultEMailAttachmentPath = null;

            __defaultEMailLocalPath = null;

            __defaultEMailAccountPath = null;

            __zenlatecInstallationPath = null;

            __deleteEMailDirectly = false;

            __enabledFilterByContact = true;

            __outgoingEMailsWarning = false;

            __autoDetectEMailGridViewPaging = false;

            __showInBrowser = false;

            __themeIconSet = null;

            __themeBackground = null;

            __selectedWindowsFonts = null;

            __enableUnreadEMailTitleCounter = true;

            __unreadEMailTitleCounterRedIcon = false;

            __unreadEMailTitleCounterDigitsIcon = true;

            __commitReadReceipt = false;

            __sendReadReceipt = false;

            __cleanupOnWindowClosed = 2;

            __cleanupOnWindowClosedAllWaste = false;

            __eMailRepresentationSafe = false;

            __eMailAnswerBlanco = false;

            __showEMailInformation = false;

            __showEMailVisuals = false;

            // This later assignment is the one that counts for the visual size after a reset.
            __showEMailVisualSize = "100%";

            __showEMailSizeWarning = 0;

            __splitEMailSize = 20;

            __splitEMailSizeEnabled = false;

            __showEMailAnswerInformation = true;

            __extendEMailOptions = true;

            __enableEMailPreview = false;

            // A non-null address here lets _saveUserConfig call Replace on it safely after a
            // reset.
            __webBrowserStartSite = "https://shop.example";

            __contactsView = "Mode1";

            __eMailAccountColumnSettings = "";

            // The sort order is a column name followed by a direction, as one string with a space
            // between them.
            __eMailAccountColumnSortOrder = "ColumnReceivedDate DESC";

            // Nine column names separated by '|', in the order in which they are stored.
            __eMailAccountColumns = "ColumnSender|ColumnSenderName|ColumnSubject|ColumnReceiver|ColumnReceiverName|ColumnSendDate|ColumnReceivedDate|ColumnSize|ColumnAttachments";

            __zenlaTecMode = ZENLATECMode.MainWindow;

            __editorMode = EditorMode.HTML;

            // Clears the list in the same way _loadUserConfig does before reading. Only a
            // completed _loadUserConfig fills it again.
            ___windowState = null;

            __setupEMailAccountColumns = false;

            __enableImageResizeDialog = true;

            // Saved and read under the key fontsize.
            __scaleFactor = 11;

            __useAmPm = false;
            __collapseEMailFolder = false;

            __assistentStayEndless = false;
            __questionDialogsEnableItemDeleteFiles = true;

            __questionDialogsEnableItemDeleteEMails = true;
            __questionDialogsEnableItemSaveDraft = true;

            __questionDialogsEnableItemClose = true;
            __questionDialogsEnableChangeTemplate = true;
            __questionDialogsEnableShowSPAMEMail = true;
            __questionDialogsMailDeleteCopyPopUpDialog = true;
            __eMailZoomLevel = 100;
            __startWithWindows = false;
            __startMinimize = false;
            __eMailAccountStartview = "classic";
            __eMailAccountStandard = null;
            __liveViewText = "";

            __eMailTemplate = null;

            __defaultDraft = null;
            __toolsExecuteAdminDisable = false;

            __hideEMailsOlderThanMonths = 3;

            __maxEMailGridViewPaging = 300;

            __disableAssistent = false;
            __assistentReadoutReceiver = false;

            __disableAssistentSound = false;

            __assistentSoundCustomize = null;

            __randomAssistent = false;

            __disableInfoStateAnimation = true;

            // _init replaces this with default and then with any theme line from zenlatec.cfg.
            __themeName = "klassisch";
            // The language from _reset stays only if neither config file has a language line.
            __language = RunTime.__languages.de;
            // Both service addresses start empty and are filled only by _init from zenlatec.cfg.
            __mailHilfeURL = "";
            __autoCollapseInactiveEMailAccounts = false;
            __webServiceURL = "";

            __eMailStateProgressbar = 10;

            __eMailsManuallyReadingCommit = false;

            // The same value that _loadUserConfig sets again before reading the user file.
            __autoEMailInterval = 10;

            __restoreControlState = false;
            __enableSystray = false;

            __disableTaskbarItem = false;

            __enableTextToSpeak = false;

            __enableTextToSpeakDialogs = false;

            __textToSpeakName = null;

            __enableTypeWriter = false;

            __callEMailAccountsAllEMailsComplete = false;

            __includeAutoCompleteEMailSendingReceiver = false;

            __signatureEMailAnswer = null;

            __soundVolume = 5;

            __signatureEMailNew = null;

            __onlineShopExternalBrowser = false;

            __showOnlyErrorDialogs = false;

            __disableMediaCenterAutoSync = false;

            __startSequenceText = "";

            // Three-part semicolon text for both e-mail colours. _saveUserConfig calls ToString on
            // them, so they must stay non-null.
            __unreadEMailsColor = "0;0;0";

            __answerEMailsColor = "0;0;0";

            // Four-part semicolon text, stored and read back without being split in this class.
            __spamManagerKIEnabledColor = "255;255;115;5";

            __extendSettingsEnabled = false;

            __extendSettingsForegroundColorEnabled = false;
            __extendSettingsDisableShadows = false;

            __extendSettingsBackgroundColorEnabled = true;
            // Four-part semicolon text, paired with the background-colour flag above, which _reset
            // enables.
            __extendSettingsBackgroundColor = "255;255;255;255";
            __extendSettingsColorGradientEnabled = false;
            __extendSettingsColorGradientLeft = null;
            __extendSettingsColorGradientRight = null;

            __extendSettingsBackgroundImageEnabled = false;
            __extendSettingsBackgroundImage = null;

            __extendSettingsBackgroundImagesEnabled = false;
            __extendSettingsBackgroundImages = null;
            __extendSettingsBackgroundImagesInterval = 10;

            __extendSettingsInfoPanelImageEnabled = false;
            __extendSettingsInfoPanelImage = null;

            // Stretch fill and the background colour flag are the only extended-settings flags
            // that start true.
            __extendSettingsStretchFill = true;


            __extendSettingsBackgroundBlendOutInterval = 30;

            __extendSettingsEnableFontFamily = false;
            __extendSettingsFontFamily = null;
            // A font size of 0 is written and read back as it is. This class gives 0 no special
            // handling.
            __extendSettingsFontSize = 0;
            __extendSettingsFontColorGrid = null;
            __extendSettingsFontColorLabel = null;
            __extendSettingsFontColorTree = null;
        }
    }
}
