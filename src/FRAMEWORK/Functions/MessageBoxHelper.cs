/*
 * Shows the application's WPF dialog windows and turns each dialog's nullable bool result into a
 * WinForms DialogResult: OK only for true, Cancel otherwise. Titles, messages and button captions
 * pass through RunTime._languageManager._getText, and the German default captions are translated
 * the same way. The MessageBoxType overloads suppress SystemError dialogs when
 * __showOnlyErrorDialogs is set, and afterwards pump pending WinForms messages. A static
 * __dialogBlendOuts list stores an answer per message text until an expiry time, so a dialog shown
 * with dialogBlendout is skipped while its entry lasts. Expired entries are purged on each
 * blend-out call, and exceptions are logged through ErrorHandling while the default result is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using static DorsaVio.Functions.RunTime;

namespace DorsaVio.Functions
{
    public static class MessageBoxHelper
    {
        #region MessageBox

        /// <summary>
        /// Core dialog that the other message overloads delegate to. An empty message shows nothing
        /// and returns Cancel.
        /// </summary>
        public static DialogResult _showMessageBox(string title, string message, bool showOK = true, bool showCancel = false,
            string buttonOkText = null, string buttonCancelText = null, bool topMost = false, Exception ex = null, List<YouTubeControlElement> youTubeIDs = null, bool dialogBlendout = false)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            CYDANO.XAML.MessageBox messageBox = null;
            try
            {
                if (YouTubeHelper.__enableLatestYoutubeIDs)
                {
                    // With the latest-video option on, a missing or empty list is replaced by the
                    // latest list, so the dialog always has videos to offer.
                    if (youTubeIDs == null || (youTubeIDs != null && youTubeIDs.Count == 0)) youTubeIDs = _getLatestYoutubeIDs();
                }

                if (!string.IsNullOrEmpty(message))
                {
                    if (string.IsNullOrEmpty(buttonCancelText)) buttonCancelText = "Abbrechen";
                    if (string.IsNullOrEmpty(buttonOkText)) buttonOkText = "Weiter";

                    messageBox = new CYDANO.XAML.MessageBox
                    {
                        __title = RunTime._languageManager._getText(title, true),
                        __message = RunTime._languageManager._getText(message, true),
                        __showCancel = showCancel,
                        __buttonCancelText = RunTime._languageManager._getText(buttonCancelText, true),
                        __buttonOkText = RunTime._languageManager._getText(buttonOkText, true),
                        __showOK = showOK,
                        __youTubeIDs = youTubeIDs,
                        __dialogBlendout = dialogBlendout
                    };

                    // Only the exception's Message is shown as error text; its stack trace is not
                    // passed to the dialog.
                    if (ex != null && !string.IsNullOrEmpty(ex.Message)) messageBox.__errorText = ex.Message;

                    messageBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    messageBox.Icon = null;
                    messageBox.ShowInTaskbar = true;
                    messageBox.Topmost = topMost;
                    messageBox.Focusable = true;

                    messageBox.Focus();

                    // The lookup uses the translated message, so a stored entry matches only if
                    // its __messageText equals the text after translation. A stored true gives OK.
                    // A false entry, or one that expired between the two calls, gives Cancel, and
                    // the window is never shown.
                    if (dialogBlendout && _isDialogBlendout(messageBox.__message))
                    {
                        var dialogBlendOut = _getDialogBlendout(messageBox.__message);
                        if (dialogBlendOut != null)
                        {
                            if (dialogBlendOut.__dialogResult) dialogResult = DialogResult.OK;
                        }
                    }
                    else
                    {
                        var ret = messageBox.ShowDialog();
                        // ShowDialog blocks until the window closes. A null or false result leaves
                        // Cancel.
                        if (ret != null && ret.Value) dialogResult = DialogResult.OK;
                    }
                }
            }
            catch (Exception ex1)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "MessageBoxHelper._showMessageBox", ex1);
            }

            return dialogResult;
        }

        /// <summary>
        /// Confirmation dialog that is always topmost. On OK, __resultObjects holds one element,
        /// the dialog's __confirmText as read after it closed; on Cancel it stays null. It does not
        /// fill in the latest videos or use the blend-out list.
        /// </summary>
        public static DialogResultExtend _showMessageBoxConfirm(string title, string message, string confirmText, bool showOK = true, bool showCancel = false,
            string buttonOkText = null, string buttonCancelText = null, List<YouTubeControlElement> youTubeIDs = null)
        {
            DialogResultExtend dialogResult = new DialogResultExtend { __dialogResult = DialogResult.Cancel, __resultObjects = null }; ;
            CYDANO.XAML.MessageBoxConfirm messageBoxConfirm = null;
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (string.IsNullOrEmpty(buttonCancelText)) buttonCancelText = "Abbrechen";
                    if (string.IsNullOrEmpty(buttonOkText)) buttonOkText = "Weiter";

                    messageBoxConfirm = new CYDANO.XAML.MessageBoxConfirm
                    {
                        __title = RunTime._languageManager._getText(title, true),
                        __message = RunTime._languageManager._getText(message, true),
                        __showCancel = showCancel,
                        __buttonCancelText = RunTime._languageManager._getText(buttonCancelText, true),
                        __buttonOkText = RunTime._languageManager._getText(buttonOkText, true),
                        __showOK = showOK,
                        __youTubeIDs = youTubeIDs,
                        __confirmText = confirmText,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        Icon = null,
                        ShowInTaskbar = true,
                        Topmost = true,
                        Focusable = true
                    };

                    messageBoxConfirm.Focus();

                    var ret = messageBoxConfirm.ShowDialog();
                    if (ret != null && ret.Value)
                    {
                        dialogResult.__resultObjects = new List<object> { messageBoxConfirm.__confirmText };
                        dialogResult.__dialogResult = DialogResult.OK;
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "MessageBoxHelper._showMessageBoxConfirm", ex);
            }

            return dialogResult;
        }

        /// <summary>
        /// Opens a non-modal progress window and returns it to the caller, who updates and closes
        /// it. The result is null if creation fails.
        /// </summary>
        public static CYDANO.XAML.ProgressBarDialog _showProgressBarDialog(string title, string message, string stateText, int stateValue,
                bool isIndeterminate = false, List<YouTubeControlElement> youTubeIDs = null)
        {
            CYDANO.XAML.ProgressBarDialog progressBarDialog = null;
            try
            {
                progressBarDialog = new CYDANO.XAML.ProgressBarDialog
                {
                    Name = "ProgressBarDialog",
                    __title = RunTime._languageManager._getText(title, true),
                    __message = RunTime._languageManager._getText(message, true),
                    __stateText = RunTime._languageManager._getText(stateText, true),
                    __stateValue = stateValue,
                    __isIndeterminate = isIndeterminate,
                    __youTubeIDs = youTubeIDs,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    Topmost = true,
                    ShowInTaskbar = true
                };
                progressBarDialog.Show();
                progressBarDialog.BringIntoView();
                progressBarDialog.UpdateLayout();
                // Invoking an empty delegate at Render priority lets the queued layout and render
                // work run first, so the window paints before the caller goes on with blocking
                // work on the UI thread.
                progressBarDialog.Dispatcher.Invoke(_emptyDelegate, DispatcherPriority.Render);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_showProgressBarDialog", ex);
            }

            return progressBarDialog;
        }

        /// <summary>
        /// Shortcut with an OK button only, always topmost and with no blend-out.
        /// </summary>
        public static DialogResult _showMessageBox(MessageBoxType messageBoxType, string title, string message, List<YouTubeControlElement> youTubeIDs)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            try
            {
                // In effect, shown unless the type is SystemError and __showOnlyErrorDialogs is
                // true. In that case the result stays Cancel without any dialog.
                if ((messageBoxType == MessageBoxType.SystemError && !RunTime._configManager.__showOnlyErrorDialogs) || messageBoxType != MessageBoxType.SystemError)
                {
                    dialogResult = _showMessageBox(title, message, true, false, null, null, true, null, youTubeIDs);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "MessageBoxHelper._showMessageBox", ex);
            }
            finally
            {
                // Processes pending WinForms messages after the dialog, whether or not one was
                // shown.
                Application.DoEvents();
            }

            return dialogResult;
        }

        public static DialogResult _showMessageBox(MessageBoxType messageBoxType, string title, string message,
            bool showOK = true, bool showCancel = false, string buttonOkText = null, string buttonCancelText = null, List<YouTubeControlElement> youTubeIDs = null, bool dialogBlendout = false)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            try
            {
                if ((messageBoxType == MessageBoxType.SystemError && !RunTime._configManager.__showOnlyErrorDialogs) || messageBoxType != MessageBoxType.SystemError)
                {
                    // System errors are not topmost; every other type is.
                    dialogResult = _showMessageBox(title, message, showOK, showCancel, buttonOkText, buttonCancelText, messageBoxType != MessageBoxType.SystemError, null, youTubeIDs, dialogBlendout);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "MessageBoxHelper._showMessageBox", ex);
            }
            finally
            {
                Application.DoEvents();
            }

            return dialogResult;
        }

        /// <summary>
        /// Same flow as the core dialog, but the window also shows the page at webSiteURL, which
        /// defaults to "about:blank". There is no blend-out and no video list.
        /// </summary>
        public static DialogResult _showMessageBoxWebSite(MessageBoxType messageBoxType, string title, string message,
            bool showOK = true, bool showCancel = false, string buttonOkText = null, string buttonCancelText = null, string webSiteURL = "about:blank")
        {
            DialogResult dialogResult = DialogResult.Cancel;
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (string.IsNullOrEmpty(buttonCancelText)) buttonCancelText = "Abbrechen";
                    if (string.IsNullOrEmpty(buttonOkText)) buttonOkText = "Weiter";

                    CYDANO.XAML.MessageBoxWebSite messageBox = new CYDANO.XAML.MessageBoxWebSite
                    {
                        __title = RunTime._languageManager._getText(title, true),
                        __message = RunTime._languageManager._getText(message, true),
                        __showCancel = showCancel,
                        __buttonCancelText = RunTime._languageManager._getText(buttonCancelText, true),
                        __buttonOkText = RunTime._languageManager._getText(buttonOkText, true),
                        __showOK = showOK,
                        __webSiteURL = webSiteURL,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        Icon = null,
                        ShowInTaskbar = true,
                        Topmost = messageBoxType != MessageBoxType.SystemError,
                        Focusable = true
                    };

                    messageBox.Focus();

                    var ret = messageBox.ShowDialog();
                    if (ret != null && ret.Value) dialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "MessageBoxHelper._showMessageBoxWebSite", ex);
            }

            return dialogResult;
        }

        /// <summary>
        /// Error dialog that is not topmost; the exception's message appears as error text.
        /// </summary>
        public static DialogResult _showExceptionMessageBox(string title, string message, Exception ex, List<YouTubeControlElement> youTubeIDs = null)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            try
            {
                dialogResult = _showMessageBox(title, message, true, false, null, null, false, ex, youTubeIDs);
            }
            catch (Exception ex1)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_showExceptionMessageBox", ex1);
            }
            finally
            {
                Application.DoEvents();
            }

            return dialogResult;
        }

        /// <summary>
        /// Uses the helper's Latest list when it is non-empty. Otherwise it builds a fixed list of
        /// ten entries with German titles when the active language is de, and English titles
        /// otherwise. The IDs are the same in both languages.
        /// </summary>
        private static List<YouTubeControlElement> _getLatestYoutubeIDs()
        {
            List<YouTubeControlElement> youTubeIDs = YouTubeHelper._getYouTubeControlElements(YouTubeID.YouTubeType.Latest);
            if (youTubeIDs != null && youTubeIDs.Count > 0) return youTubeIDs;

            youTubeIDs = new List<YouTubeControlElement>();

            if (RunTime._languageManager.__activeLanguage == RunTime.__languages.de)
            {
                youTubeIDs.Add(new YouTubeControlElement("P_eVb_-UMQE", "Funktionen im Überblick"));
                youTubeIDs.Add(new YouTubeControlElement("SB1G80dWijM", "Standard E-Mail Vorlagen"));
                youTubeIDs.Add(new YouTubeControlElement("akg8O9KrLR4", "E-Mail Spalten anpassen"));
                youTubeIDs.Add(new YouTubeControlElement("HWviEvgAGvU", "5 Fakten zur Lizenz"));
                youTubeIDs.Add(new YouTubeControlElement("aBtheEqqf6k", "E-Mail Ordner verwalten"));
                youTubeIDs.Add(new YouTubeControlElement("n8JmEn5po9E", "Oberfläche gestalten Teil 2"));
                youTubeIDs.Add(new YouTubeControlElement("fEf77kVqkkU", "Oberfläche gestalten Teil 1"));
                youTubeIDs.Add(new YouTubeControlElement("I57tV0Hrq0E", "Google Mail / Gmail Konto"));
                youTubeIDs.Add(new YouTubeControlElement("e0XRqOjNlUM", "E-Mail Konto einbinden"));
                youTubeIDs.Add(new YouTubeControlElement("-uuHt8P9Op0", "Erst.- Neuinstallation"));
            }
            else
            {
                youTubeIDs.Add(new YouTubeControlElement("P_eVb_-UMQE", "Functions at a glance"));
                youTubeIDs.Add(new YouTubeControlElement("SB1G80dWijM", "Standard email templates"));
                youTubeIDs.Add(new YouTubeControlElement("akg8O9KrLR4", "Customize email columns"));
                youTubeIDs.Add(new YouTubeControlElement("HWviEvgAGvU", "5 facts about the license"));
                youTubeIDs.Add(new YouTubeControlElement("aBtheEqqf6k", "Manage email folders"));
                youTubeIDs.Add(new YouTubeControlElement("n8JmEn5po9E", "MDesign surface part 2"));
                youTubeIDs.Add(new YouTubeControlElement("fEf77kVqkkU", "MDesign surface part 1"));
                youTubeIDs.Add(new YouTubeControlElement("I57tV0Hrq0E", "Google Mail / Gmail Konto"));
                youTubeIDs.Add(new YouTubeControlElement("e0XRqOjNlUM", "Integrate email account"));
                youTubeIDs.Add(new YouTubeControlElement("-uuHt8P9Op0", "First.- Reinstallation"));
            }

            return youTubeIDs;
        }

        /// <summary>
        /// Stores an answer only when the text is non-empty and the expiry is still in the future.
        /// Expired entries are purged first, and an entry already contained in the list is not
        /// added again.
        /// </summary>
        public static void _setDialogBlendout(DialogBlendOut dialogBlendOut)
        {
            try
            {
                if (dialogBlendOut != null && !string.IsNullOrEmpty(dialogBlendOut.__messageText) && dialogBlendOut.__blendOutDateTime > DateTime.Now)
                {
                    if (__dialogBlendOuts == null) __dialogBlendOuts = new List<DialogBlendOut>();

                    _clearExpiredDialogBlendout();

                    if (!__dialogBlendOuts.Contains(dialogBlendOut)) __dialogBlendOuts.Add(dialogBlendOut);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_setDialogBlendout", ex);
            }
        }

        /// <summary>
        /// True when a non-expired entry has exactly this text, compared with case.
        /// </summary>
        public static bool _isDialogBlendout(string messageText)
        {
            bool ret = false;
            try
            {
                if (!string.IsNullOrEmpty(messageText))
                {
                    if (__dialogBlendOuts == null) __dialogBlendOuts = new List<DialogBlendOut>();

                    _clearExpiredDialogBlendout();

                    ret = __dialogBlendOuts.Any(x => x.__messageText == messageText && x.__blendOutDateTime > DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_isDialogBlendout", ex);
            }

            return ret;
        }

        /// <summary>
        /// After purging, returns the first entry with this text, or null when there is none. An
        /// empty text returns the fresh default instance created here.
        /// </summary>
        public static DialogBlendOut _getDialogBlendout(string messageText)
        {
            DialogBlendOut ret = new DialogBlendOut();
            try
            {
                if (!string.IsNullOrEmpty(messageText))
                {
                    if (__dialogBlendOuts == null) __dialogBlendOuts = new List<DialogBlendOut>();

                    _clearExpiredDialogBlendout();

                    ret = __dialogBlendOuts.Where(x => x.__messageText == messageText).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_getDialogBlendout", ex);
            }

            return ret;
        }

        /// <summary>
        /// Expiry exactly at the current time is not purged, but _isDialogBlendout already treats
        /// such an entry as expired.
        /// </summary>
        public static void _clearExpiredDialogBlendout()
        {
            try
            {
                if (__dialogBlendOuts == null) __dialogBlendOuts = new List<DialogBlendOut>();

                // Expired entries are first copied to a separate list, because removing from
                // __dialogBlendOuts while enumerating it would throw.
                List<DialogBlendOut> dialogBlendOuts = __dialogBlendOuts.Where(x => x.__blendOutDateTime < DateTime.Now).ToList();
                if (dialogBlendOuts != null && dialogBlendOuts.Count > 0)
                {
                    foreach (var dialogBlendOut in dialogBlendOuts)
                    {
                        __dialogBlendOuts.Remove(dialogBlendOut);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("MessageBoxHelper", "_clearExpiredDialogBlendout", ex);
            }
        }

        #endregion MessageBox
    }
}
