/*
 * Displays one list entry as a text label, and while the mouse is over it, a thumbnail image
 * loaded from a URL. The image column is widened and the image loaded only on mouse enter. It is
 * collapsed and the image cleared on mouse leave, so each hover reloads the image. Image.Tag marks
 * whether the image is currently shown. Setting __isHighlighted repaints the border background
 * straight away.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CYDANO.XAML.Controls
{
    public partial class ImageItemControl : UserControl
    {
        private string ___text = string.Empty;
        private string ___imageUrl = string.Empty;
        private bool ___isHighlighted = false;

        public DorsaVio.Functions.ControlsHelper.ComboBoxItem __comboBoxItem { get; set; }

        public string __text
        {
            set
            {
                ___text = value;
                // The text block can be null if this is set before InitializeComponent; the value
                // is still stored in ___text.
                if(TextBlockText != null)
                {
                    TextBlockText.Text = value;
                }
                
            }
            get
            {
                return ___text;
            }
        }

        /// <summary>
        /// Only stored here; the image is fetched from this URL later, by _refreshImage.
        /// </summary>
        public string __imageUrl
        {
            set
            {
                ___imageUrl = value;
            }
            get
            {
                return ___imageUrl;
            }
        }
        public bool __isHighlighted
        {
            set
            {
                ___isHighlighted = value;
                this._highlightContact();
            }
            get
            {
                return ___isHighlighted;
            }
        }
        public ImageItemControl()
        {
            InitializeComponent();
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A null Tag means the image is hidden, so repeated enter events without a leave do
            // not reload it.
            if (Image.Tag == null)
            {
                ColumnDefinitionImage.Width = new GridLength(40);
                Image.Tag = 1;
                _refreshImage();
            }
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ColumnDefinitionImage.Width = new GridLength(0);
            Image.Tag = null;
            Image.Source = null;
        }

        /// <summary>
        /// Any loading error is swallowed, which leaves the current Source unchanged; an empty URL
        /// also skips loading.
        /// </summary>
        public void _refreshImage()
        {
            try
            {
                if (!string.IsNullOrEmpty(__imageUrl))
                {
                    Image.Source = DorsaVio.Functions.ImageFunctions._bitmapImageFromUrl(__imageUrl, null);
                }

            }
            catch
            {

            }
        }

        private void _highlightContact()
        {
            if (__isHighlighted)
            {
                // An alpha of 100 out of 255 gives a semi-transparent highlight.
                Border.Background = new SolidColorBrush(Color.FromArgb(100, 0, 135, 135));
            }
            else
            {
                Border.Background = new SolidColorBrush(Colors.Transparent);
            }
            Border.UpdateLayout();
        }
    }
}
