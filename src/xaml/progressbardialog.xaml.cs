/*
 * Shows a modal progress dialog with a title, a message, a state line, a progress bar and an
 * optional column of help video controls. Callers set the public fields before showing the dialog.
 * They then drive it through _setProgressBarValue or the __stateValue property, which update the
 * texts and the bar and force a render pass through the dispatcher, so the window redraws while
 * the caller keeps the UI thread busy. When __isIndeterminate is set before loading, a
 * DispatcherTimer steps the bar up to 100 and wraps around until Window_Closing stops it. If the
 * config cannot be initialised, Window_Loaded leaves the dialog as the XAML defines it.
 */
using DorsaVio;
using DorsaVio.Functions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace CYDANO.XAML
{
    /// <summary>
    /// Interaktionslogik für ProgressBarDialog.xaml
    /// </summary>
    public partial class ProgressBarDialog : Window
    {
        public string __title;
        public string __message;
        public string __stateText;
        public string __buttonOkText;
        public string __buttonCancelText;
        public bool __showOK = true;
        public bool __showCancel = true;
        /// <summary>
        /// This is the position of the timer-driven sweep, which lies between 1 and the bar's
        /// Maximum after the first tick.
        /// </summary>
        int __indeterminateValue = 0;
        /// <summary>
        /// This backs __stateValue and keeps whatever was assigned, including values the bar
        /// rejects as out of range.
        /// </summary>
        int ___stateValue = 0;
        public int __stateValue
        {
            // Out-of-range values are stored but not shown. With a range of 0 to 100, for example,
            // assigning 150 leaves the bar where it was while the getter returns 150.
            set
            {
                ___stateValue = value;
                if (value>=ProgressBarState.Minimum && value <= ProgressBarState.Maximum)
                {
                    ProgressBarState.Value = value;
                    ProgressBarState.UpdateLayout();
                    // insert a sequence point for the UI to update
                    Dispatcher.Invoke(DorsaVio.Functions.RunTime._emptyDelegate, System.Windows.Threading.DispatcherPriority.Render);
                }
            }
            get
            {
                return ___stateValue;
            }
        }

        /// <summary>
        /// This flag is read only in Window_Loaded, so it must be set before the window loads;
        /// changing it later starts or stops nothing.
        /// </summary>
        public bool __isIndeterminate = false;
        /// <summary>
        /// Each element adds one video control built from its ID and title. A null or empty list
        /// keeps the video column hidden.
        /// </summary>
        public List< DorsaVio.Functions.YouTubeControlElement> __youTubeIDs;

        
        

        /// <summary>
        /// The timer exists only in indeterminate mode; Window_Closing stops it and clears the
        /// reference.
        /// </summary>
        private DispatcherTimer __dispatcherTimer = null;

        
        
        public ProgressBarDialog()
        {
            InitializeComponent();
            MediaElementMainBackground.Opacity = 0;
            // This runs before a caller can set __isIndeterminate, so it applies the field's
            // initial false value. In indeterminate mode the moving bar comes from the timer
            // instead.
            ProgressBarState.IsIndeterminate = this.__isIndeterminate;
            


        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (RunTime._configManager._init())
            {
                RunTime._configManager._loadUserConfig();
                string themeName = RunTime._configManager.__themeName;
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

                TextBlockTitle.Foreground = new SolidColorBrush(RunTime._skinManager.__defaultLabelColor);
                TextBlockMessage.Foreground = TextBlockTitle.Foreground;
                TextBlockState.Foreground = TextBlockTitle.Foreground;
                // An empty title or message keeps the XAML text. The state text is different: it
                // is always cleared and then either replaced or collapsed.
                if (!string.IsNullOrEmpty(this.__title))
                {
                    this.Title = __title;
                    TextBlockTitle.Text = __title;
                } 
                if (!string.IsNullOrEmpty(this.__message)) TextBlockMessage.Text = __message;
                TextBlockState.Text = "";
                TextBlockYouTube.Text = DorsaVio.Functions.RunTime._languageManager._getText("HilfeVideosYoutTube");
                if (!string.IsNullOrEmpty(__stateText))
                {
                    TextBlockState.Text = __stateText;
                    TextBlockState.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    TextBlockState.Visibility = System.Windows.Visibility.Collapsed;
                }
                // This pushes a value assigned to __stateValue before loading onto the bar. The
                // null message and state leave the texts just set untouched.
                _setProgressBarValue(null, null, this.__stateValue);



                ControlsHelper._setTextBlockMaxFontSize(TextBlockTitle, 40, 20);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockMessage, 40, 16);
                ControlsHelper._setTextBlockMaxFontSize(TextBlockState, 40, 16);

                



                try
                {

                    // With videos, the window widens to 820 and the video column takes 250 of that
                    // width. Without videos, the window is 580 wide and the column takes no space.
                    if (this.__youTubeIDs != null && this.__youTubeIDs.Count > 0)
                    {
                        this.Width = 820;
                        this.ColumnDefinitionYouTube.Width = new GridLength(250);
                        foreach (var element in this.__youTubeIDs)
                        {
                            this.StackPanelYouTubeControl.Children.Add(new FRAMEWORK.Xaml.YouTubeControl(element.ID, element.Title, this.TextBlockMessage.Foreground, true));
                        }

                    }
                    else
                    {
                        this.Width = 580;
                        this.ColumnDefinitionYouTube.Width = new GridLength(0);
                    }
                }
                catch
                {
                    // Any exception while the controls are built falls back to the narrow layout.
                    // Controls already added stay in the panel, but their column has no width.
                    this.Width = 580;
                    this.ColumnDefinitionYouTube.Width = new GridLength(0);
                }

                RunTime._skinManager._setUserSkinSettings(this);

                ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);

                if (RunTime._configManager.__enableTextToSpeakDialogs && !string.IsNullOrEmpty(TextBlockMessage.Text))
                {
                    RunTime._speakManager._speakAsync(
                        TextBlockMessage.Text,
                        RunTime._configManager.__soundVolume,
                        SpeakManager.SpeakState.speak);
                }

                // The range is fixed at 0 to 100 so that the timer's wrap at Maximum gives a sweep
                // of 100 steps. At one step per 100 ms that is about ten seconds per sweep.
                if (this.__isIndeterminate)
                {
                    ProgressBarState.Minimum = 0;
                    ProgressBarState.Maximum = 100;
                    // Set up the timer
                    __dispatcherTimer = new DispatcherTimer();
                    __dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
                    __dispatcherTimer.Tick += new EventHandler(__dispatcherTimer_Tick);
                    // Start the timer
                    __dispatcherTimer.Start();

                }
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stopping the timer keeps Tick from touching the bar and the background after the
            // window has closed.
            if (__dispatcherTimer != null)
            {
                __dispatcherTimer.Stop();
                __dispatcherTimer = null;
            }
        }

        void __dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The value counts up by one per tick. After 100 the next tick wraps to 1, not 0, so
            // the bar never drops back to empty during the sweep.
            __indeterminateValue++;
            // when the animation completes, restart it
            if (__indeterminateValue > ProgressBarState.Maximum) __indeterminateValue = 1;
            ProgressBarState.Value = __indeterminateValue;
            // update the window
            ProgressBarState.UpdateLayout();
            // insert a sequence point for the UI to update
            ProgressBarState.Dispatcher.Invoke(DorsaVio.Functions.RunTime._emptyDelegate, System.Windows.Threading.DispatcherPriority.Render);

            // Each tick also refreshes the background media, so this runs ten times a second while
            // the timer is active.
            ControlsHelper._refreshWindowWithBackgroundMedia(this, MediaElementMainBackground);
        }

        
        /// <summary>
        /// Updates any combination of message, state and value; null or empty texts are left
        /// unchanged. Every exception inside is caught and dropped, so a call never throws back to
        /// the caller.
        /// </summary>
        public void _setProgressBarValue(string message, string state, int value)
        {
            try
            {
                if (this.ProgressBarState != null)
                {

                    if (!string.IsNullOrEmpty(message))
                    {
                        // A leading "!!" marks literal text, so "!!Copying files" shows "Copying
                        // files". Any other text is looked up as a language key.
                        if (!message.StartsWith("!!"))
                        {
                            message = DorsaVio.Functions.RunTime._languageManager._getText(message);
                        }
                        else
                        {
                            message = message.Substring(2);
                        }
                        // The text is reassigned only when it changes, which avoids a layout pass
                        // for repeated calls with the same message.
                        if (this.TextBlockMessage.Text != message)
                        {
                            this.TextBlockMessage.Text = message;
                            this.TextBlockMessage.UpdateLayout();
                        }
                    }
                    if (!string.IsNullOrEmpty(state))
                    {
                        // The state text follows the same "!!" rule as the message: literal after
                        // the prefix, a language key otherwise.
                        if (!state.StartsWith("!!"))
                        {
                            state = DorsaVio.Functions.RunTime._languageManager._getText(state);
                        }
                        else
                        {
                            state = state.Substring(2);
                        }

                        if (state != this.TextBlockState.Text)
                        {
                            this.TextBlockState.Text = state;
                            this.TextBlockState.UpdateLayout();
                        }
                    }
                    // Out-of-range values and values equal to the current one are ignored, leaving
                    // the bar where it is.
                    if (value >= ProgressBarState.Minimum && value <= ProgressBarState.Maximum && value != this.ProgressBarState.Value)
                    {
                        ProgressBarState.Value = value;
                    }
                    // A render pass is forced only on even values, so with steps of one every
                    // second update is drawn: 4 forces a redraw and 5 does not. The check uses the
                    // bar's current value, so an ignored value can still trigger a redraw when the
                    // bar sits on an even number.
                    if (this.ProgressBarState.Value % 2 == 0)
                    {
                        ProgressBarState.UpdateLayout();
                        // insert a sequence point for the UI to update
                        Dispatcher.Invoke(DorsaVio.Functions.RunTime._emptyDelegate, System.Windows.Threading.DispatcherPriority.Render);
                    }
                }
            }
            catch
            {
            }
        }
        private void ProgressBarState_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This runs for every Value change, including those from the timer and the property
            // setter. An even value set through _setProgressBarValue is therefore flushed here and
            // again in that method.
            if (this.ProgressBarState.Value % 2 == 0)
            {
                ProgressBarState.UpdateLayout();
                // insert a sequence point for the UI to update
                Dispatcher.Invoke(DorsaVio.Functions.RunTime._emptyDelegate, System.Windows.Threading.DispatcherPriority.Render);
            }

        }
    }
}
