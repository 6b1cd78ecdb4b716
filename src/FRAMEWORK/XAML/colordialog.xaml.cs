/*
 * Lets the user pick a colour, either from a picker control or from preset swatches, and hands it
 * back through public fields after the dialog closes. The constructor parses an optional start
 * colour into __selectedRGBAColor and __selectedMediaColor. Window_Loaded applies the configured
 * theme and seeds the picker from __selectedRGBAColor. OK, a swatch click or the Return key writes
 * the chosen colour back into both fields before closing. The web, hex-style and System.Drawing
 * variants are computed from __selectedMediaColor on each read, so they reflect whatever that
 * field last held.
 */
using ag.WPF.ColorPicker;
using DorsaVio.Functions;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CYDANO.XAML
{
    public partial class ColorDialog : Window
    {
        /// <summary>
        /// Colour string passed in or produced by the RGBA helper; it stays "#FFFFFFFF" when no
        /// start colour is given and the dialog is cancelled.
        /// </summary>
        public string __selectedRGBAColor = "#FFFFFFFF";
        public string __selectedWebRGBAColor
        {
            get
            {
                // A/255 is formatted with at most one decimal, and a comma is turned into a dot
                // for cultures that use comma separators; for example, A=128 gives 0.50196, which
                // becomes "0.5", and A=255 gives "1".
                string alphafloat = string.Format("{0:0.#}", 100m * Convert.ToDecimal(__selectedMediaColor.A) / 255m / 100m).Replace(",", ".");
                return "rgba(" + __selectedMediaColor.R.ToString() + "," + __selectedMediaColor.G.ToString() + "," + __selectedMediaColor.B.ToString() + ", " + alphafloat + ")";
            }
        }
        public string __selectedWebRGBColor
        {
            get
            {
                return "rgb(" + __selectedMediaColor.R.ToString() + "," + __selectedMediaColor.G.ToString() + "," + __selectedMediaColor.B.ToString() + ")";
            }
        }
        public System.Windows.Media.Color __selectedMediaColor = System.Windows.Media.Colors.White;
        public System.Drawing.Color __selectedDrawingColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(Convert.ToInt32(__selectedMediaColor.A), Convert.ToInt32(__selectedMediaColor.R), Convert.ToInt32(__selectedMediaColor.G), Convert.ToInt32(__selectedMediaColor.B));
            }
        }
        public string __selectedHexColor = "#FFFFFFFF";

        /// <summary>
        /// A null or empty selectedColor keeps the white defaults; otherwise the helper parses the
        /// string and falls back to white.
        /// </summary>
        public ColorDialog(string selectedColor = null)
        {
            if (!string.IsNullOrEmpty(selectedColor))
            {
                __selectedRGBAColor = selectedColor;
                __selectedMediaColor = DorsaVio.Functions.SkinControlsHelper._getColor(selectedColor, System.Windows.Media.Colors.White);
            }
            this.InitializeComponent();
            this.MediaElementMainBackground.Opacity = 0;
        }
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Theming, picker seeding and label translation all happen only when the configuration
            // manager initialises successfully.
            if (RunTime._configManager._init())
            {
                RunTime._configManager._loadUserConfig();

                string themeName = RunTime._configManager.__themeName;
                // Keeps only the last backslash-separated segment, so a value like "a\\b" yields
                // "b" as the .cfg file name.
                if (themeName.IndexOf("\\") > -1)
                {
                    themeName = themeName.Split(new char[] { '\\' })[themeName.Split(new char[] { '\\' }).Length - 1];
                }

                // If the theme folder has no matching .cfg file, the saved theme name is replaced
                // by a built-in default before the skin manager is initialised.
                if (IO._existFile(System.IO.Path.Combine(RunTime.__applicationThemeSkinPath + "\\" + RunTime._configManager.__themeName, themeName.Replace("\u0081", "") + ".cfg")) == false)
                {
                    RunTime._configManager.__themeName = "~ZenlaTec\\Klassisch";
                }

                if (RunTime._skinManager._init(RunTime._configManager.__themeName))
                {
                    RunTime._skinManager._setTheme(this, "MainWindow", null, RunTime._configManager.__themeName);
                }
                RunTime._skinManager._setUserSkinSettings(this, true);
                DorsaVio.Functions.ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                // The picker is seeded before the handler is attached, so this initial assignment
                // does not reach ColorPicker_SelectedColorChanged.
                ColorPicker.SelectedColor = DorsaVio.Functions.SkinControlsHelper._getColor(__selectedRGBAColor, System.Windows.Media.Colors.White);

                ColorPicker.SelectedColorChanged += ColorPicker_SelectedColorChanged;

                // For any language other than German, the labels are switched to English, and OK
                // is labelled "Next".
                if (RunTime._languageManager.__activeLanguage != RunTime.__languages.de)
                {
                    TextBlockTitle.Text = "ColorPicker";
                    ButtonCancel.Content = "Cancel";
                    ButtonOK.Content = "Next";
                }
            }
        }
        private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ColorPicker.SelectedColor = ColorPicker.SelectedColor;
        }
        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog; outside ShowDialog, WPF
        /// throws InvalidOperationException.
        /// </summary>
        private void ButtonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            __selectedMediaColor = this.ColorPicker.SelectedColor;
            __selectedRGBAColor = DorsaVio.Functions.SkinControlsHelper._getRGBAColor(__selectedMediaColor);
            this.DialogResult = true;
            this.Close();
        }

        private void ButtonSelectFixColor_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Expects the click to originate on a Border whose Background is a SolidColorBrush;
            // the swatch colour is accepted at once, without going through the picker.
            System.Windows.Media.SolidColorBrush fixcolor = (System.Windows.Media.SolidColorBrush)((System.Windows.Controls.Border)e.OriginalSource).Background;
            __selectedRGBAColor = DorsaVio.Functions.SkinControlsHelper._getRGBAColor(fixcolor.Color);
            __selectedMediaColor = fixcolor.Color;
            this.DialogResult = true;
            this.Close();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The handlers ignore their arguments, so they are called with nulls; all other keys
            // do nothing.
            switch (e.Key)
            {
                case Key.Return:
                    {
                        this.ButtonOK_Click(null, null);
                        break;
                    }
                case Key.Escape:
                    {
                        this.ButtonCancel_Click(null, null);
                        break;
                    }
            }
        }
    }
}
