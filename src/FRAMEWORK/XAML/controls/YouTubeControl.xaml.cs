/*
 * Shows a clickable YouTube video preview made of a title, a localized link text and a thumbnail.
 * The constructor only stores the video id, title, text brush and shadow flag. Nothing is rendered
 * until the Loaded handler reads those values, applies branding colors and shadows from the
 * runtime configuration, and loads the thumbnail into the application's image folder. The mouse-up
 * handler uses the same stored id to open the watch page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DorsaVio.Functions;

namespace FRAMEWORK.Xaml
{
    /// <summary>
    /// Interaktionslogik für YouTubeControl.xaml
    /// </summary>
    public partial class YouTubeControl : UserControl
    {
        private Brush __textColor;
        private string __id;
        private string __title;
        /// <summary>
        /// When false, branding removes shadow effects from both text blocks instead of recoloring
        /// them.
        /// </summary>
        private bool __useShadowWhenAvailable = true;

        public YouTubeControl(string id, string title, Brush textColor, bool useShadowWhenAvailable = true)
        {
            InitializeComponent();
            __id = id;
            __title = title;
            __textColor = textColor;
            __useShadowWhenAvailable = useShadowWhenAvailable;
        }

        /// <summary>
        /// apply the skin to this YouTube preview
        /// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Exceptions are caught and ignored, so a failure at any step just leaves the later
            // steps undone.
            try
            {
                // Both id and title must be non-empty, or the control keeps its XAML defaults and
                // no image is loaded.
                if (!string.IsNullOrEmpty(__id) && !string.IsNullOrEmpty(__title))
                {
                    TextBlockTitle.Text = __title;
                    TextBlockLink.Text = RunTime._languageManager._getText("WeiterZuYouTube", true);

                    if (__textColor != null)
                    {
                        TextBlockLink.Foreground = __textColor;
                        TextBlockTitle.Foreground = __textColor;
                    }

                    // HINT: BRANDING
                    if (RunTime._configManager.__extendSettingsEnabled || RunTime._configManager.__extendSettingsEnableFontFamily)
                    {
                        // The branding color replaces the constructor's text brush on both text
                        // blocks, with Colors.Black passed as the fallback.
                        var staticNormalColor = new SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsForegroundColor, Colors.Black));

                        // When the font-family setting is on, the label font color takes
                        // precedence over the general foreground color.
                        if (RunTime._configManager.__extendSettingsEnableFontFamily)
                        {
                            staticNormalColor = new SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsFontColorLabel, Colors.Black));
                        }

                        // HINT: apply color also to the title to ensure there are not different text colors anymore
                        TextBlockTitle.Foreground = staticNormalColor;
                        if (RunTime._configManager.__extendSettingsDisableShadows || !__useShadowWhenAvailable)
                        {
                            TextBlockTitle.Effect = null;
                        }
                        // The shadow is set to the inverse of the text color for contrast. The
                        // cast is valid because Foreground was just set to a SolidColorBrush.
                        if (!RunTime._configManager.__extendSettingsDisableShadows && __useShadowWhenAvailable && TextBlockTitle.Effect != null && TextBlockTitle.Effect.GetType() == typeof(DropShadowEffect))
                        {
                            ((DropShadowEffect)TextBlockTitle.Effect).Color = SkinControlsHelper._invertColor(((SolidColorBrush)TextBlockTitle.Foreground).Color).Color;
                        }

                        TextBlockLink.Foreground = staticNormalColor;
                        if (RunTime._configManager.__extendSettingsDisableShadows || !__useShadowWhenAvailable)
                        {
                            TextBlockLink.Effect = null;
                        }
                        if (!RunTime._configManager.__extendSettingsDisableShadows && __useShadowWhenAvailable && TextBlockLink.Effect != null && TextBlockLink.Effect.GetType() == typeof(DropShadowEffect))
                        {
                            ((DropShadowEffect)TextBlockLink.Effect).Color = SkinControlsHelper._invertColor(((SolidColorBrush)TextBlockLink.Foreground).Color).Color;
                        }
                    }

                    // The image folder is created first so the thumbnail has a place to be stored.
                    IO._createFolder(RunTime.__applicationPathImages, true);

                    string imageUrl = "https://img.youtube.com/vi/" + Uri.EscapeDataString(__id) + "/0.jpg";
                    // The raw id becomes the file name, so the next check confirms the resolved
                    // path stays inside the image folder.
                    string imageFile = System.IO.Path.Combine(RunTime.__applicationPathImages, __id + ".png");
                    if (_isInsideFolder(RunTime.__applicationPathImages, imageFile))
                    {
                        ImageYouTube.ImageSource = ImageFunctions._bitmapImageFromUrl(imageUrl, imageFile);
                    }
                }
            }
            catch
            {

            }
		}

		/// <summary>
		/// mouse up actions on YouTube preview
		/// </summary>
		private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(__id))
            {
                // Escaping keeps the id a single query value.
                SystemFunctionsHelper._execute("https://www.youtube.com/watch?v=" + Uri.EscapeDataString(__id));
            }
        }

        private static bool _isInsideFolder(string folder, string file)
        {
            // An empty folder resolves to the current directory.
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops sibling folders from matching by prefix: with a root of
            // C:\app\images\, C:\app\images2\x.png is rejected. The comparison ignores case.
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(file).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
