/*
 * Shows a themed modal message with title, message, optional error text and OK/Cancel buttons,
 * driven by public fields that the caller sets before the window loads. Window_Loaded reads those
 * fields and either applies the user's theme, language texts, blend-out controls and help videos,
 * or, if the config manager fails to initialise, fills only the texts and font sizes. OK, Cancel,
 * Return and Escape set DialogResult and close. Window_Closing then, when blend-out is enabled and
 * ticked, passes the result, the message text and an expiry time to
 * MessageBoxHelper._setDialogBlendout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DorsaVio.Functions;
using FRAMEWORK.Xaml;

namespace CYDANO.XAML
{
    public partial class MessageBox : Window
    {
        /// <summary>
        /// Inputs read only in Window_Loaded, so they must be assigned before the window is shown;
        /// on the full load path the button texts are language keys resolved through _getText, not
        /// literal labels.
        /// </summary>
        public string __title, __message, __errorText, __buttonOkText, __buttonCancelText;

        public bool __showOK = true, __showCancel = true;

        /// <summary>
        /// When true, Window_Loaded makes the window 60 taller and opens the 40-high row with the
        /// checkbox and duration combo, and Window_Closing records the choice; when false, both
        /// steps are skipped.
        /// </summary>
        public bool __dialogBlendout;

        /// <summary>
        /// A non-empty list widens the window and fills the 250-wide side column with one
        /// YouTubeControl per entry.
        /// </summary>
        public List<YouTubeControlElement> __youTubeIDs;

        public MessageBox()
        {
            InitializeComponent();
            // The background media stays fully transparent here; on the full load path
            // _refreshWindowWithBackgroundMedia is called last, after the skin is applied.
            MediaElementMainBackground.Opacity = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If _init fails, the else branch skips theme, language lookups, blend-out row,
            // YouTube column and speech.
            if (RunTime._configManager._init())
            {
                RunTime._configManager._loadUserConfig();
                string themeName = RunTime._configManager.__themeName;
                // Keeps only the last path segment as the file name, e.g. "A\\B" gives "B", so the
                // check looks for B.cfg inside the folder built from the full "A\\B".
                if (themeName.IndexOf("\\") > -1) themeName = themeName.Split('\\')[themeName.Split('\\').Length - 1];
                // If that .cfg file does not exist, a fixed fallback theme is written back into
                // the config manager before the skin manager is initialised with it.
                if (!IO._existFile(System.IO.Path.Combine(RunTime.__applicationThemeSkinPath + "\\" + RunTime._configManager.__themeName, themeName.Replace("\u0081", "") + ".cfg"))) RunTime._configManager.__themeName = "~JalsaVelMAIL\\Klassisch";
                if (RunTime._skinManager._init(RunTime._configManager.__themeName)) RunTime._skinManager._setTheme(this, "MainWindow", null, RunTime._configManager.__themeName);

                if (__dialogBlendout)
                {
                    Height += 60;
                    RowDefinitionDialogBlendout.Height = new GridLength(40);
                }
                else RowDefinitionDialogBlendout.Height = new GridLength(0);

                TextBlockTitle.Foreground = new SolidColorBrush(RunTime._skinManager.__defaultLabelColor);
                TextBlockMessage.Foreground = TextBlockTitle.Foreground;
                TextBlockError.Foreground = TextBlockTitle.Foreground;

                Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                // Cleared first so that no earlier error text remains when __errorText is empty.
                TextBlockError.Text = "";
                TextBlockYouTube.Text = RunTime._languageManager._getText("HilfeVideosYoutTube", true);
                // The translate button is shown only together with error text, because its handler
                // translates TextBlockError.Text.
                if (!String.IsNullOrEmpty(__errorText))
                {
                    TextBlockError.Text = __errorText;
                    TextBlockError.Visibility = Visibility.Visible;
                    ButtonTranslate.Visibility = Visibility.Visible;
                    ButtonTranslate.Content = RunTime._languageManager._getText("Übersetzen", true);
                }
                else
                {
                    TextBlockError.Visibility = Visibility.Collapsed;
                    ButtonTranslate.Visibility = Visibility.Collapsed;
                }

                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockError, 40, 16);
                // Runs after font sizing; when the error block is not visible its row is also set
                // to zero height, so it takes no space.
                if (!TextBlockError.IsVisible) RowDefinitionError.Height = new GridLength(0);

                if (__showCancel) ButtonCancel.Visibility = Visibility.Visible; else ButtonCancel.Visibility = Visibility.Collapsed;
                if (!String.IsNullOrEmpty(__buttonCancelText)) ButtonCancel.Content = RunTime._languageManager._getText(__buttonCancelText, true);
                if (__showOK) ButtonOK.Visibility = Visibility.Visible; else ButtonOK.Visibility = Visibility.Collapsed;
                if (!String.IsNullOrEmpty(__buttonOkText)) ButtonOK.Content = RunTime._languageManager._getText(__buttonOkText, true);

                CheckBoxDialogBlendout.Content = RunTime._languageManager._getText("CheckBoxDialogBlendout", true);
                ComboBoxDialogBlendout.Items.Clear();
                // Builds six entries with values "1" to "6", which are the cases Window_Closing
                // maps to durations; selecting index 0 makes "1" (10 minutes) the default.
                for (int i = 1; i <= 6; i++)
                {
                    ControlsHelper.ComboBoxItem cbI = new ControlsHelper.ComboBoxItem
                    {
                        Text = RunTime._languageManager._getText("DialogBlendoutTime" + i.ToString(), true),
                        Value = i.ToString()
                    };
                    ComboBoxDialogBlendout.Items.Add(cbI);
                }
                ComboBoxDialogBlendout.SelectedIndex = 0;

                //YouTube IDs einfügen
                try
                {
                    //YouTubeControlElement
                    if (__youTubeIDs != null && __youTubeIDs.Count > 0)
                    {
                        // With videos the window is 850 wide and the side column 250; without them
                        // it is 610 and the column 0.
                        this.Width = 850;
                        ColumnDefinitionYouTube.Width = new GridLength(250);
                        foreach (YouTubeControlElement youTubeElement in __youTubeIDs)
                        {
                            StackPanelYouTubeControl.Children.Add(new YouTubeControl(youTubeElement.ID, youTubeElement.Title, TextBlockMessage.Foreground, true));
                        }
                    }
                    else
                    {
                        this.Width = 610;
                        ColumnDefinitionYouTube.Width = new GridLength(0);
                    }
                }
                catch
                {
                    // Any exception while adding controls falls back to the narrow layout;
                    // controls added before the failure stay in the panel.
                    this.Width = 610;
                    ColumnDefinitionYouTube.Width = new GridLength(0);
                }
                RunTime._skinManager._setUserSkinSettings(this, true);
                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                // Speaks the message asynchronously at the configured volume, and only when dialog
                // speech is enabled and the message is not empty.
                if (RunTime._configManager.__enableTextToSpeakDialogs && !String.IsNullOrEmpty(TextBlockMessage.Text)) RunTime._speakManager._speakAsync(TextBlockMessage.Text, RunTime._configManager.__soundVolume, SpeakManager.SpeakState.speak);
            }
            else
            {
                // Reduced path: the fields are shown as given, without theme or language lookups.
                Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                TextBlockError.Text = "";

                if (!String.IsNullOrEmpty(__errorText))
                {
                    TextBlockError.Text = __errorText;
                    TextBlockError.Visibility = Visibility.Visible;
                }
                else
                {
                    TextBlockError.Visibility = Visibility.Collapsed;
                    ButtonTranslate.Visibility = Visibility.Collapsed;
                }

                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockError, 40, 16);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only allowed on a window opened with ShowDialog; WPF throws
            // otherwise.
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonTranslate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trims the error text, removes the characters listed for _removeInvalidChars,
                // appends the rest to an English-to-German translation URL and opens it with
                // SystemFunctionsHelper._execute; any exception shows an error box instead.
                if (!String.IsNullOrEmpty(TextBlockError.Text))
                {
                    string errorText = TextBlockError.Text.Trim();
                    errorText = Format._removeInvalidChars(errorText, "?&+-.'\"/");
                    SystemFunctionsHelper._execute("https://translate.google.de/?sl=en&tl=de&text=" + errorText + "&op=translate", null, ProcessWindowStyle.Normal, false);
                }
            }
            catch { MessageBoxHelper._showMessageBox(RunTime.MessageBoxType.Error, "Achtung!", "ÜbersetzungNichtVerfügbar", true, false, null, null, null, false); }
        }

        private void CheckBoxDialogBlendout_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors the checkbox state onto the combo, with a null IsChecked treated as false.
            ComboBoxDialogBlendout.IsEnabled = CheckBoxDialogBlendout.IsChecked.GetValueOrDefault();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Return triggers the OK handler and Escape the Cancel handler, even when those
            // buttons are collapsed.
            switch (e.Key)
            {
                case Key.Return: ButtonOK_Click(null, null); break;
                case Key.Escape: ButtonCancel_Click(null, null); break;
                default: break;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (__dialogBlendout)
                {
                    // Stores nothing unless the box is ticked and the selected item is a
                    // ControlsHelper.ComboBoxItem.
                    if (CheckBoxDialogBlendout.IsChecked.GetValueOrDefault() && ComboBoxDialogBlendout.SelectedIndex > -1 && ComboBoxDialogBlendout.SelectedItem.GetType() == typeof(ControlsHelper.ComboBoxItem))
                    {
                        // DialogResult is null when the window is closed without OK or Cancel, so
                        // that case is recorded as false.
                        bool dialogResult = DialogResult.GetValueOrDefault();
                        // Ten minutes is both the starting value and the result for "1" or any
                        // unexpected value.
                        DateTime blendOut = DateTime.Now.AddMinutes(10);
                        ControlsHelper.ComboBoxItem comboBoxItem = ComboBoxDialogBlendout.SelectedItem as ControlsHelper.ComboBoxItem;
                        if (comboBoxItem != null && comboBoxItem.Value != null && comboBoxItem.Value.GetType() == typeof(string))
                            switch (comboBoxItem.Value.ToString().Trim())
                            {
                                case "1": blendOut = DateTime.Now.AddMinutes(10); break;
                                case "2": blendOut = DateTime.Now.AddHours(1); break;
                                case "3": blendOut = DateTime.Now.AddHours(4); break;
                                // For example, value "4" gives an expiry of the current time plus
                                // one day.
                                case "4": blendOut = DateTime.Now.AddDays(1); break;
                                case "5": blendOut = DateTime.Now.AddYears(1); break;
                                case "6": blendOut = DateTime.MaxValue; break; // bis zum Beenden des Programms (nur im Speicher)
                                default: blendOut = DateTime.Now.AddMinutes(10); break;
                            }
                        // The record is keyed only by content: the expiry time, the dialog result
                        // and the message text.
                        MessageBoxHelper._setDialogBlendout(new DialogBlendOut
                        {
                            __blendOutDateTime = blendOut,
                            __dialogResult = dialogResult,
                            __messageText = __message
                        });
                    }
                }
            }
            catch (Exception ex) { ErrorHandling._writeToLogFile("MessageBox", "Window_Closing", ex); }
        }
    }
}
