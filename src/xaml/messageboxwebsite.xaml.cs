/*
 * Shows a modal message dialog with a title, a message, optional error text and an embedded web
 * page. Callers set the public fields before showing it. Window_Loaded first loads the config and
 * theme, then reads those fields once to fill the text blocks, show or hide the OK and Cancel
 * buttons, translate their captions and point the browser at __webSiteURL. When the config cannot
 * be initialised, only the texts and font sizes are applied, with no theme, button settings or web
 * page. OK, Cancel, Return and Escape each set DialogResult and close the window.
 */
using FRAMEWORK.Xaml;
using DorsaVio;
using DorsaVio.Functions;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CYDANO.XAML
{
    /// <summary>
    /// Interaktionslogik für MessageBoxWebSite.xaml
    /// </summary>
    public partial class MessageBoxWebSite : Window
    {
        /// <summary>
        /// This must be an absolute URI, because Window_Loaded passes it to the Uri constructor.
        /// The default opens an empty page.
        /// </summary>
        public string __webSiteURL = "about:blank";
        public string __title;
        public string __message;
        public string __errorText;
        /// <summary>
        /// The two caption fields hold language keys, not final text. Window_Loaded translates
        /// them, and an empty value keeps the caption defined in the XAML.
        /// </summary>
        public string __buttonOkText;
        public string __buttonCancelText;
        /// <summary>
        /// Each flag collapses its button when false. Return and Escape still reach the handlers
        /// when the buttons are collapsed.
        /// </summary>
        public bool __showOK = true;
        public bool __showCancel = true;


        public MessageBoxWebSite()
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
                // Only the last backslash-separated segment is kept. For "Group\Dark" the check
                // looks for Dark.cfg in the Group\Dark folder under the skin path, and a missing
                // file switches to a fixed fallback theme.
                if (themeName.IndexOf("\\") > -1)
                {
                    themeName = themeName.Split(new string[] { "\\" }, StringSplitOptions.None)[themeName.Split(new string[] { "\\" }, StringSplitOptions.None).Length - 1];
                }
                if (!DorsaVio.Functions.IO._existFile(Path.Combine(RunTime.__applicationThemeSkinPath + "\\" + RunTime._configManager.__themeName, themeName.Replace("\u0081", "") + ".cfg")))
                {
                    RunTime._configManager.__themeName = "~ZenlaTec\\Klassisch";
                }
                //Theme
                if (RunTime._skinManager._init(RunTime._configManager.__themeName))
                    
                {
                    RunTime._skinManager._setTheme(this, "MainWindow", null, RunTime._configManager.__themeName);
                }

                DorsaVio.Functions.SkinControlsHelper._setWindowSize(this, 0.9, 1800, 1600);

                // The text colour comes from the skin manager's default label colour, so this step
                // must follow the theme setup above.
                TextBlockTitle.Foreground = new SolidColorBrush(RunTime._skinManager.__defaultLabelColor);
                TextBlockMessage.Foreground = TextBlockTitle.Foreground;
                TextBlockError.Foreground = TextBlockTitle.Foreground;
                this.Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                TextBlockError.Text = "";
                // A null or empty error text collapses the error block. The row check further down
                // then collapses its grid row as well, so no blank space remains.
                if (!string.IsNullOrEmpty(__errorText))
                {
                    TextBlockError.Text = __errorText;
                    TextBlockError.Visibility = System.Windows.Visibility.Visible;
                }                
                else
                {
                    TextBlockError.Visibility = System.Windows.Visibility.Collapsed;
                }



                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockError, 40, 16);

                // A zero-height row removes the space the hidden error block would otherwise keep
                // between the message and the rest of the layout.
                if (TextBlockError.IsVisible == false) RowDefinitionError.Height = new GridLength(0);

                if (this.__showCancel)
                {
                    ButtonCancel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ButtonCancel.Visibility = System.Windows.Visibility.Collapsed;
                }
                // The Cancel caption is replaced only when a key was supplied. The key goes
                // through the language manager, so the caption follows the user's language.
                if (!string.IsNullOrEmpty(this.__buttonCancelText)) ButtonCancel.Content = RunTime._languageManager._getText(this.__buttonCancelText);

                if (this.__showOK)
                {
                    ButtonOK.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ButtonOK.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (!string.IsNullOrEmpty(this.__buttonOkText)) ButtonOK.Content = RunTime._languageManager._getText(this.__buttonOkText);
                


                // The Uri constructor throws for a null, relative or malformed URL. That exception
                // ends this handler before the skin settings, background refresh and speech below
                // are applied.
                WebBrowserWebSite.Source = new Uri(__webSiteURL);

                RunTime._skinManager._setUserSkinSettings(this);

                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                // Speech starts asynchronously, and only when dialog speech is enabled and there
                // is message text to read.
                if (RunTime._configManager.__enableTextToSpeakDialogs && !string.IsNullOrEmpty(TextBlockMessage.Text))
                {
                    RunTime._speakManager._speakAsync(
                        TextBlockMessage.Text,
                        RunTime._configManager.__soundVolume,
                        SpeakManager.SpeakState.speak);
                }
            }
            else
            {
                // In this branch the texts are still shown, but the buttons keep the visibility
                // and captions from the XAML, and the browser is never pointed at __webSiteURL.
                this.Title = __title;
                TextBlockTitle.Text = __title;
                TextBlockMessage.Text = __message;
                TextBlockError.Text = "";
                if (!string.IsNullOrEmpty(__errorText))
                {
                    TextBlockError.Text = __errorText;
                    TextBlockError.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    TextBlockError.Visibility = System.Windows.Visibility.Collapsed;
                }
                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockError, 40, 16);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult false tells the code that called ShowDialog that the message was
            // declined.
            this.DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();

        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // The click handlers ignore their arguments, so null is enough to reuse them
                    // for the keyboard.
                    ButtonOK_Click(null, null);
                    break;

                case Key.Escape:
                    ButtonCancel_Click(null, null);
                    break;

            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
    }
}
