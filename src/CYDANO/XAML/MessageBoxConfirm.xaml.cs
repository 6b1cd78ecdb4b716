/*
 * Shows a themed modal dialog with a title, message and an editable text box that is pre-filled
 * from __confirmText and focused on load. Window_Loaded follows the same two paths as the plain
 * message box: a full themed setup with language texts and help videos, or, when the config
 * manager cannot initialise, only texts and font sizes. OK trims the box's text back into
 * __confirmText, sets DialogResult true and closes through a one-shot 250 ms timer. Cancel and
 * Escape set DialogResult false and close at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DorsaVio.Functions;
using FRAMEWORK.Xaml;
using System.Collections.Generic;

namespace CYDANO.XAML
{
    public partial class MessageBoxConfirm : Window
    {
        /// <summary>
        /// Set before showing; after OK, __confirmText holds the trimmed user input for the caller
        /// to read.
        /// </summary>
        public string __title, __message, __buttonOkText, __buttonCancelText, __confirmText;

        public bool __showOK = true, __showCancel = true;

        /// <summary>
        /// A non-empty list widens the window to 820 and fills a 250-wide side column; otherwise
        /// the width is 580.
        /// </summary>
        public List<YouTubeControlElement> __youTubeIDs;

        public MessageBoxConfirm()
        {
            InitializeComponent();
            MediaElementMainBackground.Opacity = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (RunTime._configManager._init())
            {
                RunTime._configManager._loadUserConfig();
                string themeName = RunTime._configManager.__themeName;
                if (themeName.IndexOf("\\") > -1) themeName = themeName.Split('\\')[themeName.Split('\\').Length - 1];
                if (!IO._existFile(System.IO.Path.Combine(RunTime.__applicationThemeSkinPath + "\\" + RunTime._configManager.__themeName, themeName.Replace("\u0081", "") + ".cfg"))) RunTime._configManager.__themeName = "~JalsaVelMAIL\\Klassisch";
                if (RunTime._skinManager._init(RunTime._configManager.__themeName)) RunTime._skinManager._setTheme(this, "MainWindow", null, RunTime._configManager.__themeName);

                TextBlockTitle.Foreground = new SolidColorBrush(RunTime._skinManager.__defaultLabelColor);
                TextBlockMessage.Foreground = TextBlockTitle.Foreground;

                Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                TextBlockYouTube.Text = RunTime._languageManager._getText("HilfeVideosYoutTube", true);

                // Gives the input box keyboard focus so typing and Return work straight away.
                TextBoxConfirm.BringIntoView();
                TextBoxConfirm.Focus();

                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBoxMaxFontSize(TextBoxConfirm, 40, 18);

                if (__showCancel) ButtonCancel.Visibility = Visibility.Visible; else ButtonCancel.Visibility = Visibility.Collapsed;
                if (!String.IsNullOrEmpty(__buttonCancelText)) ButtonCancel.Content = RunTime._languageManager._getText(__buttonCancelText, true);
                // Pre-fills the input only when a value was given; otherwise the text box keeps
                // its existing content.
                if (!String.IsNullOrEmpty(__confirmText)) TextBoxConfirm.Text = __confirmText;
                if (__showOK) ButtonOK.Visibility = Visibility.Visible; else ButtonOK.Visibility = Visibility.Collapsed;
                if (!String.IsNullOrEmpty(__buttonOkText)) ButtonOK.Content = RunTime._languageManager._getText(__buttonOkText, true);

                //YouTube IDs einfügen
                try
                {
                    //YouTubeControlElement
                    if (__youTubeIDs != null && __youTubeIDs.Count > 0)
                    {
                        this.Width = 820;
                        ColumnDefinitionYouTube.Width = new GridLength(250);
                        foreach (YouTubeControlElement youTubeElement in __youTubeIDs)
                        {
                            StackPanelYouTubeControl.Children.Add(new YouTubeControl(youTubeElement.ID, youTubeElement.Title, TextBlockMessage.Foreground, true));
                        }
                    }
                    else
                    {
                        this.Width = 580;
                        ColumnDefinitionYouTube.Width = new GridLength(0);
                    }
                }
                catch
                {
                    // Any exception while adding video controls falls back to the narrow layout
                    // with no side column.
                    this.Width = 580;
                    ColumnDefinitionYouTube.Width = new GridLength(0);
                }
                RunTime._skinManager._setUserSkinSettings(this, true);
                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                // Speech runs only when dialog speech is enabled and the message is not empty.
                if (RunTime._configManager.__enableTextToSpeakDialogs && !String.IsNullOrEmpty(TextBlockMessage.Text)) RunTime._speakManager._speakAsync(TextBlockMessage.Text, RunTime._configManager.__soundVolume, SpeakManager.SpeakState.speak);
            }
            else
            {
                Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                if (!String.IsNullOrEmpty(__confirmText)) TextBoxConfirm.Text = __confirmText;
                // On this path the button texts are used as literal labels, not as language keys.
                if (!String.IsNullOrEmpty(__buttonCancelText)) ButtonCancel.Content = __buttonCancelText;
                if (!String.IsNullOrEmpty(__buttonOkText)) ButtonOK.Content = __buttonOkText;

                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBoxMaxFontSize(TextBoxConfirm, 40, 18);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Written before DialogResult is set, so the caller finds the trimmed input once
            // ShowDialog returns true.
            __confirmText = TextBoxConfirm.Text.Trim();
            DialogResult = true;
            // The timer runs on the UI dispatcher, stops itself on its first tick after 250 ms and
            // then calls Close, so it fires only once.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            timer.Tick += (s2, e2) =>
            {
                var sender2 = (DispatcherTimer)s2;
                sender2.Stop();
                Close();
            };
            timer.Start();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Return goes through the OK handler, so it also copies the input text; Escape
            // cancels.
            switch (e.Key)
            {
                case Key.Return: ButtonOK_Click(null, null); break;
                case Key.Escape: ButtonCancel_Click(null, null); break;
                default: break;
            }
        }
    }
}
