/*
 * Converts skin color strings into WPF and GDI+ colors, writes WPF colors back in the same form,
 * and derives inverted brushes, fonts and window sizes for skinned windows. Both color overloads
 * share one parser and return the caller's default when it rejects the text.
 */
using System;
using System.Windows;

namespace DorsaVio.Functions
{
    // Farben im Skin: "R;G;B" oder "R;G;B;A" (Alpha nur bei genau vier Teilen mit nicht leerem viertem Teil, sonst 255)
    public static class SkinControlsHelper
    {
        private static bool _getRGBA(string value, out byte[] rgba)
        {
            string[] parts = (value ?? "").Split(';');
            // Channels start as opaque black, but a failed parse returns false, so callers use
            // their default instead. Example: '10;20;30;x' fails, and '300;0;0' fails because 300
            // exceeds a byte. With five parts the fourth part is not read, so alpha stays 255.
            rgba = new byte[] { 0, 0, 0, 255 };
            return parts.Length >= 3 && byte.TryParse(parts[0].Trim(), out rgba[0]) && byte.TryParse(parts[1].Trim(), out rgba[1]) && byte.TryParse(parts[2].Trim(), out rgba[2])
                && (parts.Length != 4 || parts[3].Trim() == "" || byte.TryParse(parts[3].Trim(), out rgba[3]));
        }

        public static System.Windows.Media.Color _getColor(string value, System.Windows.Media.Color defaultColor)
        {
            byte[] rgba;
            return _getRGBA(value, out rgba) ? System.Windows.Media.Color.FromArgb(rgba[3], rgba[0], rgba[1], rgba[2]) : defaultColor;
        }

        public static System.Drawing.Color _getColor(string value, System.Drawing.Color defaultColor)
        {
            byte[] rgba;
            return _getRGBA(value, out rgba) ? System.Drawing.Color.FromArgb(rgba[3], rgba[0], rgba[1], rgba[2]) : defaultColor;
        }

        public static string _getRGBAColor(System.Windows.Media.Color color)
        {
            // Alpha is always written, so the result parses back to the same color.
            return color.R + ";" + color.G + ";" + color.B + ";" + color.A;
        }

        public static System.Windows.Media.SolidColorBrush _invertColor(System.Windows.Media.Color color)
        {
            // Example: (255, 200, 0) becomes (0, 55, 255); alpha is kept.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B)));
        }

        public static System.Drawing.Font _getFont(string fontFamily, System.Drawing.Font font, float size, bool bold = false)
        {
            System.Drawing.Font result = font;
            try
            {
                // A null family keeps the base font's family. Bold is added or removed while the
                // other style flags stay. If construction fails, the given font object itself is
                // returned.
                result = new System.Drawing.Font(fontFamily ?? font.FontFamily.Name, size, bold ? font.Style | System.Drawing.FontStyle.Bold : font.Style & ~System.Drawing.FontStyle.Bold);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("SkinControlsHelper", "_getFont", ex);
            }
            return result;
        }

        // Fenster auf factor der Arbeitsfläche, höchstens maxWidth x maxHeight
        public static void _setWindowSize(Window window, double factor, int maxWidth, int maxHeight)
        {
            // Example: a 1920 x 1040 work area with factor 0.8 and limits 1200 x 900 gives 1200 x
            // 832.
            window.Width = Math.Min(SystemParameters.WorkArea.Width * factor, maxWidth);
            window.Height = Math.Min(SystemParameters.WorkArea.Height * factor, maxHeight);
        }
    }
}
