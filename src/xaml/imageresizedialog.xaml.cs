/*
 * Collects an image size choice in a modal dialog. Window_Loaded loads the user config, language,
 * theme and skin, and closes the window at once when the config cannot be initialised. The OK and
 * Cancel handlers, which Return and Escape also reach, write the choice into the public
 * __imageSize field and then close the window. Callers read __imageSize after ShowDialog returns;
 * a cancelled dialog always leaves it at original.
 */
using DorsaVio;
using DorsaVio.Functions;
using System;
using System.IO;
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
    /// Interaktionslogik für ImageResizeDialog.xaml
    /// </summary>
    public partial class ImageResizeDialog : Window
    {
        /// <summary>
        /// Size choices with explicit integer values from 0 to 3, so callers can cast the chosen
        /// value to an int.
        /// </summary>
        public enum ImageSize : int
        {
            small = 0,
            middle = 1,
            large = 2,
            original = 3
        }
        public ImageSize __imageSize = ImageSize.original;
        public ImageResizeDialog()
        {
            InitializeComponent();
            MediaElementMainBackground.Opacity = 0;

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlockTitle.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            TextBlockMessage.Foreground = TextBlockTitle.Foreground;
            // Without an initialised config nothing is themed, and the window closes without
            // DialogResult being set.
            if (RunTime._configManager._init())
            {
                RunTime._configManager._loadUserConfig();

                RunTime._languageManager._setLanguage(this, "ImageResizeDialog");

                string themeName = RunTime._configManager.__themeName;
                // Only the last backslash-separated segment is kept. For a theme name "Group\Dark"
                // the name becomes "Dark", and the check looks for Dark.cfg inside the Group\Dark
                // folder under the skin path.
                if (themeName.IndexOf("\\") > -1)
                {
                    themeName = themeName.Split(new string[] { "\\" }, StringSplitOptions.None)[themeName.Split(new string[] { "\\" }, StringSplitOptions.None).Length - 1];
                }
                // When that settings file is missing, the config falls back to a fixed theme name,
                // and the skin manager then loads that theme.
                if (!DorsaVio.Functions.IO._existFile(Path.Combine(RunTime.__applicationThemeSkinPath + "\\" + RunTime._configManager.__themeName, themeName.Replace("\u0081", "") + ".cfg")))
                {
                    RunTime._configManager.__themeName = "~ZenlaTec\\Klassisch";
                }
                //Theme
                if (RunTime._skinManager._init(RunTime._configManager.__themeName))
                {
                    RunTime._skinManager._setTheme(this, "MainWindow", null, RunTime._configManager.__themeName);
                }
                RunTime._skinManager._setUserSkinSettings(this);

                //!!!! Dieser Code muss einmal vor und einmal nach dem ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);"
                //Sonst ist das Background im Netzwerk Control und im Treeview nicht durchsichtig

                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                if (RunTime._configManager.__enableTextToSpeakDialogs && !string.IsNullOrEmpty(TextBlockMessage.Text))
                {
                    RunTime._speakManager._speakAsync(
                        TextBlockMessage.Text,
                        RunTime._configManager.__soundVolume,
                        SpeakManager.SpeakState.speak);
                }


                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);
            }
            else
            {
                Close();
            }
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The choice is reset so that a caller reading __imageSize after a cancelled dialog
            // gets original.
            __imageSize = ImageSize.original;
            this.DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // The choice starts from original, so having no button checked means the image keeps
            // its size. The checks run in order, so if more than one were checked the later one
            // would win.
            __imageSize = ImageSize.original;
            if (RadioButtonImageSizeSmall.IsChecked == true) __imageSize = ImageSize.small;
            if (RadioButtonImageSizeMiddle.IsChecked == true) __imageSize = ImageSize.middle;
            if (RadioButtonImageSizeLarge.IsChecked == true) __imageSize = ImageSize.large;
            // WPF accepts DialogResult only on a window opened with ShowDialog, and setting it
            // closes that window.
            this.DialogResult = true;
            Close();

        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // The click handlers ignore their sender and arguments, so passing null is
                    // enough to reuse them for the keyboard.
                    ButtonOK_Click(null, null);
                    break;

                case Key.Escape:
                    ButtonCancel_Click(null, null);
                    break;

            }
        }
    }
}
