/*
 * Applies skin settings to Windows Forms and WPF windows. _init decrypts a theme's key=value
 * configuration into a list of lines. Every later lookup, through _getControlValue or the prefix
 * filter in the Forms _setTheme, reads that shared list, so _init has to succeed before either
 * overload can apply skin values. The WPF _setTheme walks a window's visual tree and sets colours,
 * image and media sources and menu icons from keys shaped window.control.Property, and
 * _menueItemsRecursion repeats the menu step for nested items. _setUserSkinSettings then lays
 * settings from the runtime configuration over a WPF window, and control tags opt single controls
 * out through _nonUserStyle and _nonUserStyleExplicit.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Holds one loaded theme at a time: the theme name and its parsed lines stay in instance
    /// fields until the next _init call replaces them, and the public methods read from them. The
    /// WPF and Forms entry points share the stored lines but match them differently: WPF keys are
    /// built as window.control.Property and looked up exactly, while Forms lines are selected by
    /// the control's name as a prefix.
    /// </summary>
    public class SkinManager
    {
        /// <summary>
        /// Theme name exactly as passed to _init, including any backslash-separated prefix. The
        /// Forms _setTheme uses it to build the images folder path and does nothing with skin lines
        /// while it is null or empty. It is assigned before the file is read, so it changes even
        /// when loading then fails.
        /// </summary>
        private string __themeName = null;
        /// <summary>
        /// Raw configuration lines in file order, each holding '=' after at least one character.
        /// The list starts empty and is replaced only when a decrypted file contains line breaks;
        /// it becomes null when _init throws, so callers test for null and for zero entries before
        /// any lookup. Duplicate keys are all kept, but _getControlValue returns only the first.
        /// </summary>
        private List<string> __elements = new List<string>();
        /// <summary>
        /// Colour read from the LabelCallEMailAccounts ForeColor entry during the WPF _setTheme; it
        /// stays black until a themed window contains a label with that name.
        /// </summary>
        public System.Windows.Media.Color __defaultLabelColor = Colors.Black;

        /// <summary>
        /// Takes no arguments; the instance has no skin lines until _init loads a theme.
        /// </summary>
        public SkinManager() { }

        /// <summary>
        /// Loads the configuration file for themeName. It returns true only when the file exists,
        /// is longer than 10 characters, decrypts to text with a line break after position 0, and
        /// the list has been rebuilt. Example: themeName "Blue\Night" reads &lt;skin
        /// path&gt;\Blue\Night\Night.cfg, because the folder uses the full name and the file name
        /// uses only the last backslash segment. When a check fails without an exception the
        /// previous __elements stay in place, so the earlier theme keeps answering lookups.
        /// </summary>
        public bool _init(string themeName)
        {
            bool functionReturnValue = false;
            string skinFileContents = null;
            string tempThemeName = null;

            try
            {
                // A null or empty name returns false at once and leaves both fields untouched.
                if (string.IsNullOrEmpty(themeName) == false) {
                    __themeName = themeName;

                    // path is not supported
                    tempThemeName = themeName.Replace("\x0081", "");
                    // After that one control character is stripped, only the text after the last
                    // backslash is kept, so "A\B\C" becomes "C". The folder part of the path below
                    // still uses the unmodified __themeName.
                    if (tempThemeName.IndexOf(@"\") > -1) {
                        tempThemeName = tempThemeName.Split('\\')[tempThemeName.Split('\\').Length - 1];
                    }

                    // The same path is built twice, once for the existence check and once for the
                    // read.
                    if (IO._existFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName, tempThemeName + ".cfg")) == true) {
                        skinFileContents = IO._getFileStream(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName, tempThemeName + ".cfg"));
                        // Content of 10 characters or fewer is skipped without decrypting, and the
                        // old list stays.
                        if (skinFileContents != null && skinFileContents.Length > 10) {
                            // Decryption runs on the whole file text; a null result also leaves
                            // the previous list in place.
                            skinFileContents = Crypt._deCryptZenlaTecData(skinFileContents);
                            // IndexOf(...) > 0 requires a line break that is not the first
                            // character, so single-line text or text that starts with a line break
                            // leaves the old list in place.
                            if (skinFileContents != null && skinFileContents.IndexOf(Environment.NewLine) > 0) {
                                // A fresh list is created rather than the old one cleared, so a
                                // null list left by an earlier exception is replaced as well.
                                __elements = new List<string>();
                                // Splitting on the separate characters of Environment.NewLine
                                // turns each CR-LF pair into one line plus an empty entry. The
                                // check below drops the empty entries and every line that lacks
                                // '=' or starts with it. Kept lines retain their spaces, which
                                // matters because _getControlValue matches "key=" with nothing
                                // between key and '='.
                                foreach (string element in skinFileContents.Split(Environment.NewLine.ToCharArray())) {
                                    if (string.IsNullOrEmpty(element) == false && element.IndexOf("=") > 0) {
                                        __elements.Add(element);
                                    }
                                }
                                // True is returned even when no line qualified and the list is
                                // empty; the WPF _setTheme then returns false, and lookups return
                                // their keys.
                                functionReturnValue = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // if error skip file laoding and delete list
                __elements = null;
                // With a null list the WPF _setTheme returns false and _getControlValue returns
                // each key unchanged, until a later _init succeeds.
                ErrorHandling._writeToLogFile("SkinManager", "_init", ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Walks the Forms control tree depth-first and handles a control's children before the
        /// control itself. Each current Font is passed with fontSize to
        /// SkinControlsHelper._getFont. A control named panelInfoState is skipped together with its
        /// whole subtree. An exception is logged and ends the walk where it happened, and controls
        /// already changed keep their new fonts.
        /// </summary>
        public void _setAllControlsFont(System.Windows.Forms.Control.ControlCollection controls, int fontSize)
        {
            try
            {
                if (controls != null && controls.Count > 0) {
                    foreach (System.Windows.Forms.Control control in controls) {
                        if (control.Controls != null && control.Name != "panelInfoState") {
                            _setAllControlsFont(control.Controls, fontSize);
                        }
                        // Controls whose type's grandparent type is Form are left alone. For a
                        // class derived from another class derived from Form, BaseType.BaseType is
                        // Form. A class derived straight from Form has ContainerControl there and
                        // still gets the font.
                        if (control.Name != "panelInfoState" && control.GetType().BaseType.BaseType != typeof(Form)) {
                            control.Font = SkinControlsHelper._getFont(null, control.Font, fontSize);
                        }
                    }
                }
            }
            catch (Exception ex) {
                ErrorHandling._writeToLogFile("LanguageManager", "_setAllControlsFont", ex);
            }
        }

        /// <summary>
        /// Attaches GotFocus and LostFocus handlers to every Button and CheckBox in the tree. Types
        /// are matched exactly, so subclasses are skipped, and the panelInfoState and
        /// Form-grandparent exclusions of the font walk apply here too. The handlers rebuild the
        /// sender's font at its current size, passing true on focus and false on leaving. Each call
        /// adds another pair of handlers, so two calls on the same controls run both pairs on every
        /// focus change.
        /// </summary>
        public void _setAllControlsFocusHighlighting(System.Windows.Forms.Control.ControlCollection controls)
        {
            try
            {
                if (controls != null && controls.Count > 0) {
                    foreach (System.Windows.Forms.Control control in controls) {
                        if (control.Controls != null && control.Name != "panelInfoState") {
                            _setAllControlsFocusHighlighting(control.Controls);
                        }
                        if (control.Name != "panelInfoState" && control.GetType().BaseType.BaseType != typeof(Form)) {
                            if (control.GetType() == typeof(Button) || control.GetType() == typeof(CheckBox)) {
                                // The handler reads the sender rather than the loop variable, so
                                // it sees the control's font at event time, including size changes
                                // made after the handler was attached.
                                control.GotFocus += delegate (object s, EventArgs e) {
                                    ((System.Windows.Forms.Control)s).Font = SkinControlsHelper._getFont(null, ((System.Windows.Forms.Control)s).Font, ((System.Windows.Forms.Control)s).Font.Size, true);
                                };

                                control.LostFocus += delegate (object s, EventArgs e) {
                                    ((System.Windows.Forms.Control)s).Font = SkinControlsHelper._getFont(null, ((System.Windows.Forms.Control)s).Font, ((System.Windows.Forms.Control)s).Font.Size, false);
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                ErrorHandling._writeToLogFile("LanguageManager", "_setAllControlsFocusHighlighting", ex);
            }
        }

        /// <summary>
        /// Applies the loaded skin to a WPF window by looking up keys built from windowName and
        /// each named control. The steps run in this order: window background, Image sources,
        /// MediaElement sources, label colours, the data grid's context menu, then visual MenuItems
        /// with their submenus. The background and media steps are skipped while extended user
        /// settings are enabled, which leaves those to _setUserSkinSettings. Returns true when
        /// every step ran, and false when window is null, no lines are loaded or an exception
        /// escapes a step.
        /// </summary>
        public bool _setTheme(System.Windows.Window window, string windowName, System.Windows.Controls.DataGrid dataGrid, string activeTheme)
        {
            bool functionReturnValue = false;
            string controlValue = null;
            string controlValue2 = null;
            System.Collections.Generic.IEnumerable<System.Windows.Controls.Label> labelControls = null;
            System.Collections.Generic.IEnumerable<System.Windows.Controls.MenuItem> menuItemControls = null;
            System.Collections.Generic.IEnumerable<System.Windows.Controls.MediaElement> mediaElementControls = null;
            System.Collections.Generic.IEnumerable<System.Windows.Controls.Image> imageControls = null;

            try
            {
                if (window != null && __elements != null && __elements.Count > 0) {

                    if (RunTime._configManager.__extendSettingsEnabled == false) {
                        // MainWindow.BackColor
                        controlValue = _getControlValue(windowName + ".BackColor");
                        // A value such as "a;b;c" (three parts) gives a solid brush, and six or
                        // more parts give a gradient; four or five parts still give a solid brush.
                        // A key missing from the skin comes back as the key itself, which normally
                        // has no ';', so the window keeps its current background.
                        if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                            if (controlValue.Split(';').Length > 5) {
                                // For "a;b;c;d;e;f" the end colour string is "d;e;f;". The start
                                // colour receives the whole value, and parts after the sixth play
                                // no part in the end colour.
                                controlValue2 = controlValue.Split(';')[3] + ";" + controlValue.Split(';')[4] + ";" + controlValue.Split(';')[5] + ";";

                                // White is the fallback for either colour. With the brush's
                                // default relative mapping the gradient runs from the top-left
                                // corner toward the point 70 % across and 85 % down.
                                window.Background = new LinearGradientBrush(SkinControlsHelper._getColor(controlValue, Colors.White), SkinControlsHelper._getColor(controlValue2, Colors.White), new System.Windows.Point(0.0, 0.0), new System.Windows.Point(0.7, 0.85));
                            }
                            else {
                                window.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, Colors.White));
                            }
                        }
                    }

                    // Each named Image takes a file name from the skin. The configured icon set
                    // folder is tried first; otherwise the theme's images folder under activeTheme
                    // is used, and a file missing there is first extracted from the packed archive
                    // in that folder. Unnamed images are not touched, and a failure for one image
                    // is swallowed so the remaining images still load.
                    imageControls = ControlsHelper._findVisualChildren<System.Windows.Controls.Image>(window);
                    if (imageControls != null) {
                        foreach (System.Windows.Controls.Image image in imageControls) {
                            if (string.IsNullOrEmpty(image.Name) == false) {

                                // ..\themes\..\<windowName>.<controlName>.Source
                                controlValue = _getControlValue(windowName + "." + image.Name + ".Source");
                                // The second test rejects the fallback in which the lookup
                                // returned its own key, meaning the skin has no Source entry for
                                // this image.
                                if (string.IsNullOrEmpty(controlValue) == false && controlValue != (windowName + "." + image.Name + ".Source")) {
                                    try
                                    {
                                        bool imageFromIconset = false;
                                        if (string.IsNullOrEmpty(RunTime._configManager.__themeIconSet) == false) {
                                            string pathIconSetImage = Path.Combine(RunTime._configManager.__themeIconSet, controlValue);
                                            // Only a file that both has an image type and exists
                                            // is used; otherwise imageFromIconset stays false and
                                            // the theme folder is tried.
                                            if (IO._isFileType(pathIconSetImage, IO.FileType.image) == true && IO._existFile(pathIconSetImage) == true) {
                                                imageFromIconset = true;
                                                image.Source = new BitmapImage(new Uri(pathIconSetImage, UriKind.Absolute));
                                            }
                                        }

                                        if (imageFromIconset == false) {
                                            string filePath = Path.Combine(RunTime.__applicationThemeSkinPath, activeTheme, "images", controlValue);
                                            // File names without an image type are ignored here,
                                            // so no extraction is attempted for them.
                                            if (IO._isFileType(filePath, IO.FileType.image) == true) {
                                                // theme asset missing -> load from cab
                                                if (IO._existFile(filePath) == false) {
                                                    // Extraction writes to filePath, so existence is
                                                    // tested again afterwards instead of assuming the
                                                    // extraction worked.
                                                    IO._unpackCabFile(Path.Combine(RunTime.__applicationThemeSkinPath, activeTheme, "images", "images.kim"), controlValue, filePath);
                                                }
                                                if (IO._existFile(filePath) == true) {
                                                    image.Source = new BitmapImage(new Uri(filePath, UriKind.Absolute));
                                                }
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                }
                            }
                        }
                    }

                    if (RunTime._configManager.__extendSettingsEnabled == false) {

                        // MediaElements take their source from window.control.Source in the
                        // theme's images folder. For the main background and the info panel, a
                        // configured theme background that exists replaces the skin value. When
                        // that setting is a rooted path, Path.Combine below returns it unchanged
                        // and the file is used where it lies. A missing file leaves the element as
                        // it is.
                        mediaElementControls = ControlsHelper._findVisualChildren<System.Windows.Controls.MediaElement>(window);
                        if (mediaElementControls != null) {
                            foreach (System.Windows.Controls.MediaElement mediaElement in mediaElementControls) {
                                if (string.IsNullOrEmpty(mediaElement.Name) == false) {

                                    // ..\themes\..\<windowName>.<controlName>.Source
                                    controlValue = _getControlValue(windowName + "." + mediaElement.Name + ".Source");

                                    // background or infopanel 
                                    if (mediaElement.Name == "MediaElementMainBackground" || mediaElement.Name == "MediaElementInfoPanel") {
                                        // IO._existFile gates the override, so a configured
                                        // background that cannot be found falls back to the skin's
                                        // Source entry.
                                        if (string.IsNullOrEmpty(RunTime._configManager.__themeBackground) == false && IO._existFile(RunTime._configManager.__themeBackground) == true) {
                                            controlValue = RunTime._configManager.__themeBackground;
                                        }
                                    }

                                    if (string.IsNullOrEmpty(controlValue) == false) {
                                        try
                                        {
                                            if (RunTime._configManager.__extendSettingsEnabled == false || (RunTime._configManager.__extendSettingsEnabled == true && mediaElement.Name != "MediaElementMainBackground")) {
                                                string filePath = Path.Combine(RunTime.__applicationThemeSkinPath, activeTheme, "images", controlValue);

                                                if (IO._existFile(filePath) == true) {
                                                    mediaElement.Source = new Uri(filePath, UriKind.Absolute);

                                                    // GIF files and video types play at half speed; they
                                                    // start when the element loads and are not stopped
                                                    // on unload. Other files, such as still images, are
                                                    // only assigned as the source.
                                                    if (_getPlayMedia(filePath) == true) {
                                                        mediaElement.SpeedRatio = 0.5;
                                                        mediaElement.LoadedBehavior = System.Windows.Controls.MediaState.Play;
                                                        mediaElement.UnloadedBehavior = System.Windows.Controls.MediaState.Manual;

                                                        // With info state animation disabled the media plays
                                                        // once and stops at its end.
                                                        if (RunTime._configManager.__disableInfoStateAnimation == false) {
                                                            // Looping is done by rewinding to zero and playing
                                                            // again on every MediaEnded. Each call of this
                                                            // method on the same window adds one more such
                                                            // handler.
                                                            mediaElement.MediaEnded += delegate (object sender, System.Windows.RoutedEventArgs e) {
                                                                try
                                                                {
                                                                    ((System.Windows.Controls.MediaElement)sender).Position = new System.TimeSpan(0, 0, 0);
                                                                    ((System.Windows.Controls.MediaElement)sender).Play();
                                                                }
                                                                catch {
                                                                }
                                                            };
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch {
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Named labels that their tag does not opt out get ForeColor and, while
                    // extended settings are off, BackColor. The existing brush colour is read as
                    // the fallback by casting to SolidColorBrush. For a label painted with another
                    // brush type the cast throws, and the catch leaves the rest of that label
                    // unchanged.
                    labelControls = ControlsHelper._findVisualChildren<System.Windows.Controls.Label>(window);

                    if (labelControls != null) {
                        foreach (System.Windows.Controls.Label label in labelControls) {
                            // Unnamed labels and opted-out labels keep their colours, and they are
                            // also not used to set __defaultLabelColor.
                            if (string.IsNullOrEmpty(label.Name) == false && _nonUserStyle(label.Tag) == false) {
                                try
                                {
                                    // <windowName>.<controlName>.ForeColor
                                    controlValue = _getControlValue(windowName + "." + label.Name + ".ForeColor");
                                    if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                        label.Foreground = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)label.Foreground).Color));
                                    }

                                    if (RunTime._configManager.__extendSettingsEnabled == false) {
                                        // <windowName>.<controlName>.BackColor
                                        controlValue = _getControlValue(windowName + "." + label.Name + ".BackColor");
                                        if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                            label.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)label.Background).Color));
                                        }
                                    }

                                    // The name comparison ignores case. The stored colour falls
                                    // back to the label's current foreground when the entry does
                                    // not parse.
                                    if (label.Name.Equals("LabelCallEMailAccounts", StringComparison.InvariantCultureIgnoreCase) == true) {
                                        __defaultLabelColor = SkinControlsHelper._getColor(_getControlValue(windowName + "." + label.Name + ".ForeColor"), ((System.Windows.Media.SolidColorBrush)label.Foreground).Color);
                                    }
                                }
                                catch {
                                }
                            }
                        }
                        // end foreach
                    }

                    // The grid's context menu is walked from the grid itself, because a WPF
                    // context menu is not part of the window's visual tree. windowName is passed
                    // as the parent, so the keys read window.item.Property.
                    if (dataGrid != null && dataGrid.ContextMenu != null && dataGrid.ContextMenu.HasItems == true && dataGrid.ContextMenu.Items != null && dataGrid.ContextMenu.Items.Count > 0) {
                        _menueItemsRecursion(dataGrid.ContextMenu.Items, windowName);
                    }

                    // Visual MenuItems get colours the way labels do, but with no tag opt-out.
                    // They also get an icon when a PNG named after the item exists in the
                    // application images folder.
                    menuItemControls = ControlsHelper._findVisualChildren<System.Windows.Controls.MenuItem>(window);
                    if (menuItemControls != null) {
                        foreach (System.Windows.Controls.MenuItem mitem in menuItemControls) {

                            // Unnamed menu items are not styled, but their submenus below are
                            // still walked.
                            if (string.IsNullOrEmpty(mitem.Name) == false) {
                                try
                                {
                                    // <windowName>.<controlName>.ForeColor
                                    controlValue = _getControlValue(windowName + "." + mitem.Name + ".ForeColor");
                                    if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                        mitem.Foreground = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)mitem.Foreground).Color));
                                    }


                                    // <windowName>.<controlName>.BackColor
                                    controlValue = _getControlValue(windowName + "." + mitem.Name + ".BackColor");
                                    if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                        mitem.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)mitem.Background).Color));
                                    }

                                    //main window menue icons / ribbon
                                    if (IO._existFile(Path.Combine(RunTime.__applicationPathImages, mitem.Name + ".png")) == true) { 
                                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                                        img.Source = new BitmapImage(new Uri(Path.Combine(RunTime.__applicationPathImages, mitem.Name + ".png"), UriKind.Absolute));
                                        mitem.Icon = img;
                                    }

                                }
                                catch {
                                }
                            }

                            // end of this context menu items/submenues
                            if (mitem.HasItems == true && mitem.Items != null && mitem.Items.Count > 0) {
                                // Submenus are walked even when styling this item threw, because
                                // the call sits outside the item's try. The same window name is
                                // passed down, so deeper items still use window.item.Property
                                // keys.
                                _menueItemsRecursion(mitem.Items, windowName);
                            }
                        }
                    }
                    // Reached only after every step; the per-control catches do not reset it.
                    functionReturnValue = true;
                }
            }
            catch (Exception ex) {
                functionReturnValue = false;
                ErrorHandling._writeToLogFile("LanguageManager", "_setTheme", ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Applies skin lines to a Windows Forms control, usually a form. It selects lines that
        /// start with the control's name or with '::', sets the named property on the control or on
        /// a descendant, and repeats the change for a ToolStripItem of the same name. Afterwards,
        /// even without skin data, it applies fontSize to the control and all descendants and
        /// attaches focus highlighting. Returns true once a property switch on a found control has
        /// completed; global '::' lines and tool strip items alone leave it false.
        /// </summary>
        public bool _setTheme(System.Windows.Forms.Control control, int fontSize, bool enableBackgroundImage)
        {
            bool functionReturnValue = false;
            List<string> elements = null;

            string dotControlName = null;
            string controlValue = null;
            string propertyName = null;
            System.Windows.Forms.Control targetControl = null;
            System.Windows.Forms.ToolStripItem toolStripItem = null;

            try
            {
                if (__elements != null && control != null && string.IsNullOrEmpty(control.Name) == false && string.IsNullOrEmpty(__themeName) == false) {

                    // The match is by prefix, so for a control named "Form1", lines for "Form10"
                    // are selected too. The loop repeats the test, so later code can rely on each
                    // line having '=' after its first character.
                    elements = __elements.FindAll(e => e.StartsWith(control.Name) || e.StartsWith("::"));
                    if (elements != null && elements.Count > 0) {

                        foreach (string element in elements) {
                            if (string.IsNullOrEmpty(element) == false && (element.StartsWith(control.Name) || element.StartsWith("::")) && element.IndexOf("=") > 0) {

                                // '::' lines are global switches. Only '::EnableVisualStyles' with
                                // a value that validates and converts to true has an effect; every
                                // other '::' line is read and ignored.
                                if (element.StartsWith("::")) {
                                    // Only the text between the first and second '=' is kept as
                                    // the value, trimmed.
                                    controlValue = element.Split('=')[1].Trim();
                                    propertyName = element.Split('=')[0].Trim();

                                    // Global Skin Settings
                                    if ((propertyName == "::EnableVisualStyles") && (Validation._isBool(controlValue) == true && Format._convertToBool(controlValue) == true)) {
                                        Application.EnableVisualStyles();
                                    }
                                }
                                else if (element.IndexOf(".") > 0) {

                                    // overgive control from deep level
                                    dotControlName = element.Split('=')[0].Trim();
                                    if (dotControlName.IndexOf(".") > 0) {

                                        // Three or more dot parts, as in
                                        // "FormMain.panelTop.BackColor=10;20;30", target the
                                        // descendant panelTop with property BackColor; any fourth
                                        // part is ignored. Two parts, as in
                                        // "FormMain.BackColor=...", target the control itself.
                                        // When no descendant has that name, targetControl stays
                                        // null and only the tool strip lookup below can use the
                                        // line.
                                        if (dotControlName.Split('.').Length > 2) {
                                            controlValue = element.Split('=')[1].Trim();
                                            propertyName = dotControlName.Split('.')[2].Trim();
                                            dotControlName = dotControlName.Split('.')[1].Trim();
                                            targetControl = null;
                                            // Find searches all descendants, and when several
                                            // controls share the name the first one returned is
                                            // used.
                                            if (control.Controls.Find(dotControlName, true).Length > 0) {
                                                targetControl = control.Controls.Find(dotControlName, true)[0];
                                            }
                                        }
                                        else {
                                            controlValue = element.Split('=')[1].Trim();
                                            propertyName = dotControlName.Split('.')[1].Trim();
                                            dotControlName = dotControlName.Split('.')[0].Trim();
                                            targetControl = control;
                                        }


                                        // dispose
                                        try
                                        {
                                            // A BackgroundImage line, or an Image line on a
                                            // PictureBox, clears the current image first. An entry
                                            // with an empty value therefore removes the image
                                            // without setting a new one.
                                            if (targetControl != null && string.IsNullOrEmpty(propertyName) == false) {
                                                if (propertyName == "BackgroundImage") {
                                                    targetControl.BackgroundImage = null;
                                                }
                                                if (propertyName == "Image" && targetControl.GetType() == typeof(PictureBox)) {
                                                    ((PictureBox)targetControl).Image = null;
                                                }
                                            }
                                        }
                                        catch {
                                        }

                                        // An empty value or property name stops here, after the
                                        // clearing step, so neither the control nor a tool strip
                                        // item changes.
                                        if (string.IsNullOrEmpty(controlValue) == false && string.IsNullOrEmpty(propertyName) == false) {

                                            //Skin settings for a Control
                                            if (targetControl != null) {
                                                try
                                                {
                                                    // Image files come from the theme's images folder.
                                                    // Colour fallbacks differ by case: Transparent for
                                                    // plain colours and the header style, Black or White
                                                    // for grid colours. Property names not listed are
                                                    // ignored but still count toward the true result.
                                                    switch (propertyName) {
                                                        case "Icon":
                                                            // A target whose type lives in a namespace ending in
                                                            // ".forms" gets its Icon from the file's associated
                                                            // icon.
                                                            if (targetControl.GetType().Namespace.Trim().ToLower().EndsWith(".forms")) //Windows-Forms-Controls
                                                            {
                                                                ((Form)targetControl).Icon = System.Drawing.Icon.ExtractAssociatedIcon(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue));
                                                            }
                                                            break;
                                                        case "Image":
                                                            if (targetControl.GetType() == typeof(PictureBox)) {
                                                                ((PictureBox)targetControl).Image = ImageFunctions._imageFromFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue), true);
                                                            }
                                                            else {
                                                                ((PictureBox)targetControl).Image = null;
                                                            }

                                                            break;
                                                        // With enableBackgroundImage false, a background
                                                        // image is still applied to any control whose exact
                                                        // type is neither Form nor Panel.
                                                        case "BackgroundImage":
                                                            if (enableBackgroundImage == true) {
                                                                targetControl.BackgroundImage = ImageFunctions._imageFromFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue), true);
                                                            }
                                                            else if (targetControl.GetType() != typeof(Form) && targetControl.GetType() != typeof(Panel)) {
                                                                targetControl.BackgroundImage = ImageFunctions._imageFromFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue), true);
                                                            }
                                                            break;
                                                        case "BackColor":
                                                            targetControl.BackColor = SkinControlsHelper._getColor(controlValue, Color.Transparent);
                                                            break;
                                                        case "ForeColor":
                                                            targetControl.ForeColor = SkinControlsHelper._getColor(controlValue, Color.Transparent);
                                                            break;
                                                        case "GridColor":
                                                            // These tests compare the runtime type name ignoring
                                                            // case, so only classes named exactly DataGridView
                                                            // qualify.
                                                            if (targetControl.GetType().Name.Trim().ToLower() == "datagridview") {
                                                                ((DataGridView)targetControl).GridColor = SkinControlsHelper._getColor(controlValue, Color.Black);
                                                            }
                                                            break;
                                                        case "BackgroundColor":
                                                            if (targetControl.GetType().Name.Trim().ToLower() == "datagridview") {
                                                                ((DataGridView)targetControl).BackgroundColor = SkinControlsHelper._getColor(controlValue, Color.White);
                                                            }

                                                            break;
                                                        // Cell style values have four '|' parts in the order
                                                        // fore, back, selection fore, selection back, for
                                                        // example "a;b;c|d;e;f|g;h;i|j;k;l". With fewer than
                                                        // four parts the colours are skipped, but the font
                                                        // is still rebuilt from the control's current font
                                                        // and fontSize.
                                                        case "AlternatingRowsDefaultCellStyle":
                                                            if (targetControl.GetType().Name.Trim().ToLower() == "datagridview") {
                                                                if (controlValue.IndexOf("|") > 0 && controlValue.Split('|').Length > 3) {

                                                                    ((DataGridView)targetControl).AlternatingRowsDefaultCellStyle.ForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[0], Color.White);
                                                                    ((DataGridView)targetControl).AlternatingRowsDefaultCellStyle.BackColor = SkinControlsHelper._getColor(controlValue.Split('|')[1], Color.Blue);
                                                                    ((DataGridView)targetControl).AlternatingRowsDefaultCellStyle.SelectionForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[2], Color.White);
                                                                    ((DataGridView)targetControl).AlternatingRowsDefaultCellStyle.SelectionBackColor = SkinControlsHelper._getColor(controlValue.Split('|')[3], Color.DarkBlue);
                                                                }

                                                                ((DataGridView)targetControl).AlternatingRowsDefaultCellStyle.Font = SkinControlsHelper._getFont(null, targetControl.Font, fontSize);
                                                            }
                                                            break;
                                                        // The four colours are also written into
                                                        // RowsDefaultCellStyle, only with different
                                                        // fallbacks when a part does not parse.
                                                        case "DefaultCellStyle":
                                                            if (targetControl.GetType().Name.Trim().ToLower() == "datagridview") {
                                                                if (controlValue.IndexOf("|") > 0 && controlValue.Split('|').Length > 3) {

                                                                    ((DataGridView)targetControl).DefaultCellStyle.ForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[0], Color.Black);
                                                                    ((DataGridView)targetControl).DefaultCellStyle.BackColor = SkinControlsHelper._getColor(controlValue.Split('|')[1], Color.White);
                                                                    ((DataGridView)targetControl).DefaultCellStyle.SelectionForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[2], Color.White);
                                                                    ((DataGridView)targetControl).DefaultCellStyle.SelectionBackColor = SkinControlsHelper._getColor(controlValue.Split('|')[3], Color.DarkBlue);

                                                                    ((DataGridView)targetControl).RowsDefaultCellStyle.ForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[0], Color.White);
                                                                    ((DataGridView)targetControl).RowsDefaultCellStyle.BackColor = SkinControlsHelper._getColor(controlValue.Split('|')[1], Color.Blue);
                                                                    ((DataGridView)targetControl).RowsDefaultCellStyle.SelectionForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[2], Color.White);
                                                                    ((DataGridView)targetControl).RowsDefaultCellStyle.SelectionBackColor = SkinControlsHelper._getColor(controlValue.Split('|')[3], Color.DarkBlue);

                                                                }

                                                                ((DataGridView)targetControl).DefaultCellStyle.Font = SkinControlsHelper._getFont(null, targetControl.Font, fontSize);

                                                                ((DataGridView)targetControl).RowsDefaultCellStyle.Font = SkinControlsHelper._getFont(null, targetControl.Font, fontSize);

                                                            }

                                                            break;
                                                        case "ColumnHeadersDefaultCellStyle":
                                                            if (targetControl.GetType().Name.Trim().ToLower() == "datagridview") {
                                                                if (controlValue.IndexOf("|") > 0 && controlValue.Split('|').Length > 3) {

                                                                    ((DataGridView)targetControl).ColumnHeadersDefaultCellStyle.ForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[0], Color.Transparent);
                                                                    ((DataGridView)targetControl).ColumnHeadersDefaultCellStyle.BackColor = SkinControlsHelper._getColor(controlValue.Split('|')[1], Color.Transparent);
                                                                    ((DataGridView)targetControl).ColumnHeadersDefaultCellStyle.SelectionForeColor = SkinControlsHelper._getColor(controlValue.Split('|')[2], Color.Transparent);
                                                                    ((DataGridView)targetControl).ColumnHeadersDefaultCellStyle.SelectionBackColor = SkinControlsHelper._getColor(controlValue.Split('|')[3], Color.Transparent);

                                                                }
                                                                ((DataGridView)targetControl).ColumnHeadersDefaultCellStyle.Font = SkinControlsHelper._getFont(null, targetControl.Font, fontSize);

                                                            }


                                                            break;
                                                    }

                                                    functionReturnValue = true;
                                                }
                                                catch {
                                                }
                                            }



                                            // The tool strip lookup uses dotControlName, which is
                                            // the middle part for three-part keys but the first
                                            // part, normally the form's own name, for two-part
                                            // keys. A found item gets the fontSize font whatever
                                            // the property. Only BackColor, ForeColor, Image and
                                            // BackgroundImage change it further, and images here
                                            // are loaded with false as the second argument, unlike
                                            // the control cases.
                                            toolStripItem = RunTime._formsManager._findToolStripItem(control, dotControlName);
                                            if (toolStripItem != null) {

                                                toolStripItem.Font = SkinControlsHelper._getFont(null, toolStripItem.Font, fontSize);

                                                switch (propertyName) {
                                                    case "BackColor":
                                                        toolStripItem.BackColor = SkinControlsHelper._getColor(controlValue, Color.Transparent);
                                                        break;
                                                    case "ForeColor":
                                                        toolStripItem.ForeColor = SkinControlsHelper._getColor(controlValue, Color.Transparent);
                                                        break;
                                                    case "Image":
                                                        toolStripItem.Image = ImageFunctions._imageFromFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue), false);
                                                        break;
                                                    case "BackgroundImage":
                                                        toolStripItem.BackgroundImage = ImageFunctions._imageFromFile(Path.Combine(RunTime.__applicationThemeSkinPath + @"\" + __themeName + @"\images", controlValue), false);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This step lies outside the skin check, so fonts and focus handlers are applied
                // even when no theme is loaded. The root's own font is skipped for a control named
                // MessageBoxDialog and for Form-grandparent types, while its descendants still go
                // through _setAllControlsFont.
                if (control != null && control.Controls != null) {
                    if (control.Name != "MessageBoxDialog" && control.GetType().BaseType.BaseType != typeof(Form)) {
                        control.Font = SkinControlsHelper._getFont(null, control.Font, fontSize);
                    }
                    _setAllControlsFont(control.Controls, fontSize);
                    _setAllControlsFocusHighlighting(control.Controls);
                }
            }
            catch (Exception ex) {
                functionReturnValue = false;
                ErrorHandling._writeToLogFile("SkinManager", "_setTheme", ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Styles WPF menu items and their submenus depth-first with window-level keys: every level
        /// builds "parentControlName.itemName.Property", so a nested item is looked up exactly like
        /// a top-level one. Only objects whose exact type is MenuItem are handled, so separators
        /// and other objects are skipped along with anything under them. With setHeader true, a
        /// non-empty text from the language manager under ".Header" replaces the item's header.
        /// Errors for one item are swallowed, and an error while iterating ends the walk silently.
        /// </summary>
        public void _menueItemsRecursion(System.Windows.Controls.ItemCollection menuItems, string parentControlName, bool setHeader = false)
        {
            try
            {
                // A null or empty parentControlName skips the whole walk, since every key is built
                // from it.
                if (menuItems != null && menuItems.Count > 0 && string.IsNullOrEmpty(parentControlName) == false) {
                    foreach (object o in menuItems) {
                        if (o != null && o.GetType() == typeof(System.Windows.Controls.MenuItem)) {
                            System.Windows.Controls.MenuItem itm = (System.Windows.Controls.MenuItem)o;

                            if (string.IsNullOrEmpty(itm.Name) == false) {
                                try
                                {
                                    // <windowName>.<controlName>.ForeColor
                                    string controlValue = _getControlValue(parentControlName + "." + itm.Name + ".ForeColor");
                                    if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                        itm.Foreground = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)itm.Foreground).Color));
                                    }

                                    // <windowName>.<controlName>.BackColor
                                    controlValue = _getControlValue(parentControlName + "." + itm.Name + ".BackColor");
                                    if (string.IsNullOrEmpty(controlValue) == false && controlValue.IndexOf(";") > 0 && controlValue.Split(';').Length > 2) {
                                        itm.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(controlValue, ((System.Windows.Media.SolidColorBrush)itm.Background).Color));
                                    }

                                    //main window menue icons / ribbon
                                    if (IO._existFile(Path.Combine(RunTime.__applicationPathImages, itm.Name + ".png")) == true) {
                                        // A new Image control is created for each item, so no two
                                        // items share an icon element; the file name is the item
                                        // name plus ".png".
                                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                                        img.Source = new BitmapImage(new Uri(Path.Combine(RunTime.__applicationPathImages, itm.Name + ".png"), UriKind.Absolute));
                                        itm.Icon = img;
                                    }

                                    if (setHeader == true) {
                                        string controlText = RunTime._languageManager._getControlText(parentControlName + "." + itm.Name + ".Header");
                                        if (string.IsNullOrEmpty(controlText) == false) {
                                            itm.Header = controlText;
                                        }
                                    }
                                }
                                catch {
                                }
                            }

                            // ---------------------- 
                            // Untermenues auch durabrbeiten falls weitere Unterpunkte vorliegen
                            if (itm.HasItems == true && itm.Items != null && itm.Items.Count > 0) {

                                // setHeader is passed down, so header text is replaced at every
                                // depth.
                                _menueItemsRecursion(itm.Items, parentControlName, setHeader);
                            }
                        }
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Returns the trimmed value of the first line that starts with fullControlName directly
        /// followed by '='. Example: with the line "MainWindow.BackColor=1;2;3", the key
        /// "MainWindow.BackColor" returns "1;2;3". When no line matches, or nothing is loaded, the
        /// key itself comes back, and callers tell this case apart by comparing with the key or by
        /// looking for ';'. A null key returns null.
        /// </summary>
        public string _getControlValue(string fullControlName)
        {
            string controlValue = fullControlName;

            try
            {
                if (string.IsNullOrEmpty(fullControlName) == false && __elements != null && __elements.Count > 0) {

                    // element string startet mit! 
                    controlValue = __elements.Find(e => e.StartsWith(fullControlName + "="));
                    // The match is case-sensitive and exact up to '=', so a line written
                    // "MainWindow.BackColor = ..." with a space before '=' is not found.
                    if (controlValue != null) {
                        // Any text after a second '=' is dropped.
                        controlValue = controlValue.Split('=')[1].Trim();
                    }
                    else {
                        controlValue = fullControlName;
                    }
                }
            }
            catch {
                // An exception yields an empty string rather than the key, which the callers'
                // IsNullOrEmpty tests treat as no entry.
                controlValue = "";
            }
            return controlValue;
        }

        /// <summary>
        /// Lays the user's own appearance settings from the runtime configuration over a WPF window
        /// that already has its theme. Backgrounds and media are set only while extended settings
        /// are enabled. Colours, shadows, fonts and font sizes are set when extended settings or
        /// the font family option is on. Without a valid licence or test period it instead resets
        /// the configured theme name and re-applies the WPF _setTheme. disableFontSize keeps every
        /// control's current font size.
        /// </summary>
        public void _setUserSkinSettings(System.Windows.Window window, bool disableFontSize = false)
        {
            try
            {
                if (RunTime.__isLicenceValidOrTestPeriodValid == true) {
                    if (RunTime._configManager.__extendSettingsEnabled == true) {

                        // Backround
                        if (RunTime._configManager.__extendSettingsBackgroundColorEnabled == true && string.IsNullOrEmpty(RunTime._configManager.__extendSettingsBackgroundColor) == false && RunTime._configManager.__extendSettingsBackgroundColor.IndexOf(";") > 0 && RunTime._configManager.__extendSettingsBackgroundColor.Split(';').Length > 2) {
                            // A solid colour needs at least three ';' parts. When the gradient
                            // below is also enabled and valid, it is assigned afterwards and wins.
                            window.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsBackgroundColor, Colors.White));
                        }

                        if (RunTime._configManager.__extendSettingsColorGradientEnabled == true && string.IsNullOrEmpty(RunTime._configManager.__extendSettingsColorGradientLeft) == false && string.IsNullOrEmpty(RunTime._configManager.__extendSettingsColorGradientRight) == false && RunTime._configManager.__extendSettingsColorGradientLeft.IndexOf(";") > 0 && RunTime._configManager.__extendSettingsColorGradientLeft.Split(';').Length > 2 && RunTime._configManager.__extendSettingsColorGradientRight.IndexOf(";") > 0 && RunTime._configManager.__extendSettingsColorGradientRight.Split(';').Length > 2) {
                            // Same geometry as the skin gradient: the left colour at the top-left
                            // and the right colour toward 70 % across and 85 % down, with white as
                            // the fallback for each.
                            window.Background = new LinearGradientBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsColorGradientLeft, Colors.White), SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsColorGradientRight, Colors.White), new System.Windows.Point(0.0, 0.0), new System.Windows.Point(0.7, 0.85));
                        }

                        // Only the main background and the info panel elements change, and only
                        // when their enabled flag is set and the file exists. An info panel
                        // setting that contains ';' holds a colour, not a file; it is used for the
                        // LabelInfoPanel background further down.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.MediaElement> mediaElementControls = ControlsHelper._findVisualChildren<System.Windows.Controls.MediaElement>(window);
                        if (mediaElementControls != null) {
                            foreach (System.Windows.Controls.MediaElement mediaElement in mediaElementControls) {
                                if (string.IsNullOrEmpty(mediaElement.Name) == false) {

                                    try
                                    {
                                        // background or infopanel
                                        if ((mediaElement.Name == "MediaElementMainBackground" && RunTime._configManager.__extendSettingsBackgroundImageEnabled == true && IO._existFile(RunTime._configManager.__extendSettingsBackgroundImage) == true) || (mediaElement.Name == "MediaElementInfoPanel" && RunTime._configManager.__extendSettingsInfoPanelImageEnabled == true && IO._existFile(RunTime._configManager.__extendSettingsInfoPanelImage) == true)) {

                                            bool playMediaBool = false;

                                            if (mediaElement.Name == "MediaElementInfoPanel" && RunTime._configManager.__extendSettingsInfoPanelImageEnabled == true && string.IsNullOrEmpty(RunTime._configManager.__extendSettingsInfoPanelImage) == false && RunTime._configManager.__extendSettingsInfoPanelImage.Contains(";") == false && IO._existFile(RunTime._configManager.__extendSettingsInfoPanelImage) == true) {
                                                playMediaBool = _getPlayMedia(RunTime._configManager.__extendSettingsInfoPanelImage);

                                                mediaElement.Source = new Uri(RunTime._configManager.__extendSettingsInfoPanelImage, UriKind.Absolute);
                                            }
                                            else {
                                                // This branch serves the main background element,
                                                // using the background image setting.
                                                playMediaBool = _getPlayMedia(RunTime._configManager.__extendSettingsBackgroundImage);

                                                mediaElement.Source = new Uri(RunTime._configManager.__extendSettingsBackgroundImage, UriKind.Absolute);
                                            }

                                            // Same playback rule as in _setTheme: GIF or video
                                            // plays at half speed and loops unless info state
                                            // animation is disabled, and still images are only
                                            // shown. Each call adds another rewind handler.
                                            if (playMediaBool == true) {
                                                mediaElement.SpeedRatio = 0.5;
                                                mediaElement.LoadedBehavior = System.Windows.Controls.MediaState.Play;
                                                mediaElement.UnloadedBehavior = System.Windows.Controls.MediaState.Manual;

                                                if (RunTime._configManager.__disableInfoStateAnimation == false) {
                                                    mediaElement.MediaEnded += delegate (object sender, System.Windows.RoutedEventArgs e) {
                                                        try
                                                        {
                                                            ((System.Windows.Controls.MediaElement)sender).Position = new System.TimeSpan(0, 0, 0);
                                                            ((System.Windows.Controls.MediaElement)sender).Play();
                                                        }
                                                        catch {
                                                        }
                                                    };
                                                }
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                }
                            }
                        }
                    }

                    // colorValue starts black. The foreground colour setting replaces it when
                    // enabled, and the label font colour setting replaces both when font family is
                    // enabled, because it is assigned last. The same brush instance is shared by
                    // every control styled below.
                    if (RunTime._configManager.__extendSettingsEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                        var colorValue = new System.Windows.Media.SolidColorBrush(Colors.Black);
                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true) {
                            colorValue = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsForegroundColor, Colors.Black));
                        }
                        if (RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                            colorValue = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsFontColorLabel, Colors.Black));
                        }

                        // Fonts and font colors

                        System.Collections.Generic.IEnumerable<System.Windows.Controls.Label> labelControls = ControlsHelper._findVisualChildren<System.Windows.Controls.Label>(window);

                        if (labelControls != null) {
                            foreach (System.Windows.Controls.Label label in labelControls) {
                                if (label != null) {

                                    // The info panel label takes its background from the info
                                    // panel setting only when that setting holds a colour,
                                    // recognised by a ';'. This runs whatever the label's tag.
                                    if (label.Name == "LabelInfoPanel" && RunTime._configManager.__extendSettingsInfoPanelImageEnabled == true && string.IsNullOrEmpty(RunTime._configManager.__extendSettingsInfoPanelImage) == false && RunTime._configManager.__extendSettingsInfoPanelImage.Contains(";")) {
                                        label.Background = new System.Windows.Media.SolidColorBrush(SkinControlsHelper._getColor(RunTime._configManager.__extendSettingsInfoPanelImage, Colors.White));
                                    }


                                    // Colour and shadow changes skip controls tagged
                                    // "nonUserStyle", "nonUserStyle!", "WindowsFont" or
                                    // "GoogleFont", or carrying a ColumnSettings tag. Font changes
                                    // skip only "nonUserStyle!" and ColumnSettings. A
                                    // "WindowsFont" label therefore keeps its colours but still
                                    // gets the user's font family.
                                    if (_nonUserStyle(label.Tag) == false) {
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            label.Foreground = colorValue;
                                        }
                                        // An existing drop shadow is recoloured to the inverse of
                                        // the foreground. When the foreground was not replaced and
                                        // is not a SolidColorBrush, the cast throws, and with no
                                        // per-control catch the outer handler logs it and ends the
                                        // method. Disabling shadows removes any effect, not only a
                                        // drop shadow.
                                        if (RunTime._configManager.__extendSettingsDisableShadows == false) {
                                            if (label.Effect != null && label.Effect.GetType() == typeof(System.Windows.Media.Effects.DropShadowEffect)) {
                                                ((System.Windows.Media.Effects.DropShadowEffect)label.Effect).Color = SkinControlsHelper._invertColor(((System.Windows.Media.SolidColorBrush)label.Foreground).Color).Color;
                                            }
                                        }
                                        else {
                                            label.Effect = null;
                                        }
                                    }

                                    // LabelInfoPanel
                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit (label.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            label.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }

                                        // A font size setting of 0 leaves sizes alone, and any
                                        // other value is multiplied by 1.3333333333333333, so 12
                                        // becomes 16 and 9 becomes 12. The info panel label keeps
                                        // its size; the name check ignores case.
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            if (label.Name == null || (label.Name != null && label.Name.Equals("LabelInfoPanel", StringComparison.InvariantCultureIgnoreCase) == false)) {
                                                label.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // TextBlocks follow the label rules, but only named ones are touched, so
                        // unnamed TextBlocks keep their style. TextBlockHeader, TextBlockTitle and
                        // LabelInfoPanel keep their font size.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.TextBlock> textBlockControls = ControlsHelper._findVisualChildren<System.Windows.Controls.TextBlock>(window);
                        if (textBlockControls != null) {
                            foreach (System.Windows.Controls.TextBlock textBlock in textBlockControls) {
                                if (textBlock != null && string.IsNullOrEmpty(textBlock.Name) == false) {

                                    if (_nonUserStyle(textBlock.Tag) == false) {
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            textBlock.Foreground = colorValue;
                                        }
                                        if (RunTime._configManager.__extendSettingsDisableShadows == false) {
                                            if (textBlock.Effect != null && textBlock.Effect.GetType() == typeof(System.Windows.Media.Effects.DropShadowEffect)) {
                                                ((System.Windows.Media.Effects.DropShadowEffect)textBlock.Effect).Color = SkinControlsHelper._invertColor(((System.Windows.Media.SolidColorBrush)textBlock.Foreground).Color).Color;
                                            }
                                        }
                                        else {
                                            textBlock.Effect = null;
                                        }
                                    }

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit (textBlock.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            textBlock.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {

                                            if (string.IsNullOrEmpty(textBlock.Name) == false && textBlock.Name.Equals("TextBlockHeader", StringComparison.InvariantCultureIgnoreCase) == false && textBlock.Name.Equals("TextBlockTitle", StringComparison.InvariantCultureIgnoreCase) == false && textBlock.Name.Equals("LabelInfoPanel", StringComparison.InvariantCultureIgnoreCase) == false) {
                                                textBlock.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                            }

                                        }
                                    }

                                }
                            }
                        }


                        // Check boxes get colour and shadow changes under the broad tag rule,
                        // while their font family and size are applied whatever their tag.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.CheckBox> checkBoxControls = ControlsHelper._findVisualChildren<System.Windows.Controls.CheckBox>(window);

                        if (checkBoxControls != null) {
                            foreach (System.Windows.Controls.CheckBox checkBox in checkBoxControls) {
                                if (checkBox != null) {

                                    if (_nonUserStyle(checkBox.Tag) == false) {
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            checkBox.Foreground = colorValue;
                                        }
                                        if (RunTime._configManager.__extendSettingsDisableShadows == false && _nonUserStyleExplicit (checkBox.Tag) == false) {
                                            if (checkBox.Effect != null && checkBox.Effect.GetType() == typeof(System.Windows.Media.Effects.DropShadowEffect)) {
                                                ((System.Windows.Media.Effects.DropShadowEffect)checkBox.Effect).Color = SkinControlsHelper._invertColor(((System.Windows.Media.SolidColorBrush)checkBox.Foreground).Color).Color;
                                            }
                                        }
                                        else {
                                            checkBox.Effect = null;
                                        }
                                    }

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            checkBox.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            // The check box font size is applied without the name
                                            // exclusions used for labels and TextBlocks.
                                            checkBox.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }

                                }
                            }
                        }

                        // Radio buttons follow the label rules without any name exclusions.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.RadioButton> radioButtonControls = ControlsHelper._findVisualChildren<System.Windows.Controls.RadioButton>(window);
                        if (radioButtonControls != null) {
                            foreach (System.Windows.Controls.RadioButton radioButton in radioButtonControls) {
                                if (radioButton != null) {

                                    if (_nonUserStyle(radioButton.Tag) == false) {
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            radioButton.Foreground = colorValue;
                                        }
                                        if (RunTime._configManager.__extendSettingsDisableShadows == false) {
                                            if (radioButton.Effect != null && radioButton.Effect.GetType() == typeof(System.Windows.Media.Effects.DropShadowEffect)) {
                                                ((System.Windows.Media.Effects.DropShadowEffect)radioButton.Effect).Color = SkinControlsHelper._invertColor(((System.Windows.Media.SolidColorBrush)radioButton.Foreground).Color).Color;
                                            }
                                        }
                                        else {
                                            radioButton.Effect = null;
                                        }
                                    }

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit (radioButton.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            radioButton.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            radioButton.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }

                                }
                            }
                        }

                        System.Collections.Generic.IEnumerable<System.Windows.Controls.Button> buttonControls = ControlsHelper._findVisualChildren<System.Windows.Controls.Button>(window);
                        if (buttonControls != null) {
                            foreach (System.Windows.Controls.Button button in buttonControls) {
                                if (button != null) {
                                    // no foreground color becauser use the image buttons
                                    // no backcolor also

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit (button.Tag) == false) {
                                        // Buttons get only the font family and size, and only when
                                        // their tag is neither "nonUserStyle!" nor ColumnSettings.
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            button.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            button.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }

                                }
                            }
                        }

                        // Tab items, combo box items and list box items receive only the font
                        // family and size, under the narrow opt-out rule.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.TabItem> tabItemControls = ControlsHelper._findVisualChildren<System.Windows.Controls.TabItem>(window);
                        if (tabItemControls != null) {
                            foreach (System.Windows.Controls.TabItem tabItem in tabItemControls) {
                                if (tabItem != null) {

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit(tabItem.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            tabItem.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }

                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            tabItem.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }


                                }
                            }
                        }

                        System.Collections.Generic.IEnumerable<System.Windows.Controls.ComboBoxItem> comboBoxItemControls = ControlsHelper._findVisualChildren<System.Windows.Controls.ComboBoxItem>(window);
                        if (comboBoxItemControls != null) {
                            foreach (System.Windows.Controls.ComboBoxItem comboBoxItem in comboBoxItemControls) {
                                if (comboBoxItem != null) {

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit(comboBoxItem.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            comboBoxItem.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }

                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            comboBoxItem.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }


                                }
                            }
                        }

                        System.Collections.Generic.IEnumerable<System.Windows.Controls.ListBoxItem> listBoxItemControls = ControlsHelper._findVisualChildren<System.Windows.Controls.ListBoxItem>(window);
                        if (listBoxItemControls != null) {
                            foreach (System.Windows.Controls.ListBoxItem listBoxItem in listBoxItemControls) {
                                if (listBoxItem != null) {

                                    if (RunTime._configManager.__extendSettingsEnableFontFamily == true && _nonUserStyleExplicit(listBoxItem.Tag) == false) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            listBoxItem.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }

                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            listBoxItem.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                    }


                                }
                            }
                        }

                        // Menu items use only the broad opt-out, so a tag such as "WindowsFont"
                        // skips their colour and font alike, unlike labels.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.MenuItem> menuItemControls = ControlsHelper._findVisualChildren<System.Windows.Controls.MenuItem>(window);
                        if (menuItemControls != null) {
                            foreach (System.Windows.Controls.MenuItem menuItem in menuItemControls) {
                                if (menuItem != null) {
                                    if (_nonUserStyle(menuItem.Tag) == false) {
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            menuItem.Foreground = colorValue;
                                        }

                                        if (RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                                menuItem.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                            }
                                            if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                                menuItem.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Tree views and data grids are styled only when the font family option is
                        // on and the broad opt-out does not apply. Their foreground is then
                        // replaced by colorValue in every case.
                        System.Collections.Generic.IEnumerable<System.Windows.Controls.TreeView> treeViewControls = ControlsHelper._findVisualChildren<System.Windows.Controls.TreeView>(window);
                        if (treeViewControls != null) {
                            foreach (System.Windows.Controls.TreeView treeView in treeViewControls) {
                                if (treeView != null) {
                                    if (_nonUserStyle(treeView.Tag) == false && RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            treeView.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            treeView.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }

                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            treeView.Foreground = colorValue;
                                        }
                                    }
                                }
                            }
                        }



                        System.Collections.Generic.IEnumerable<System.Windows.Controls.DataGrid> dataGridControls = ControlsHelper._findVisualChildren<System.Windows.Controls.DataGrid>(window);
                        if (dataGridControls != null) {
                            foreach (System.Windows.Controls.DataGrid dataGrid in dataGridControls) {
                                // Data grids without a context menu are left unchanged.
                                if (dataGrid != null && dataGrid.ContextMenu != null) {

                                    if (_nonUserStyle(dataGrid.Tag) == false && RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                        if (string.IsNullOrEmpty(RunTime._configManager.__extendSettingsFontFamily) == false) {
                                            dataGrid.FontFamily = new System.Windows.Media.FontFamily(RunTime._configManager.__extendSettingsFontFamily);
                                        }
                                        if (disableFontSize == false && RunTime._configManager.__extendSettingsFontSize != 0) {
                                            dataGrid.FontSize = (RunTime._configManager.__extendSettingsFontSize * 1.3333333333333333);
                                        }
                                        if (RunTime._configManager.__extendSettingsForegroundColorEnabled == true || RunTime._configManager.__extendSettingsEnableFontFamily == true) {
                                            dataGrid.Foreground = colorValue;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else {
                    // License expired - reset follow ups!
                    RunTime._configManager.__themeName = @"~ZenlaTec\Klassisch";
                    // The theme is re-applied to the main window and data grid kept by RunTime,
                    // not to the window argument. The stored theme name is overwritten, but
                    // __elements still hold whatever _init last loaded.
                    RunTime._skinManager._setTheme(RunTime.__window, "MainWindow", RunTime.__dataGrid, RunTime._configManager.__themeName);
                }

            }
            catch (Exception ex) {
                ErrorHandling._writeToLogFile("StartupManager", "_setUserSkinSettings", ex);
            }
        }

        /// <summary>
        /// Tells the media code whether a file should be played: true for names ending in ".gif" in
        /// any case or for files IO classifies as video, false for a null or empty path and for
        /// everything else.
        /// </summary>
        private bool _getPlayMedia(string mediaFilePath)
        {
            bool playMediaBool = false;

            if (string.IsNullOrEmpty(mediaFilePath) == false) {
                if (mediaFilePath.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase) || IO._isFileType(mediaFilePath, IO.FileType.video) == true) {
                    playMediaBool = true;
                }
            }

            return playMediaBool;
        }

        /// <summary>
        /// Broad opt-out test used for colours and shadows. It is true for a tag whose exact type
        /// is ColumnSettings, or for a string equal, ignoring case, to "nonUserStyle",
        /// "nonUserStyle!", "WindowsFont" or "GoogleFont". Null and any other tag give false, and
        /// subclasses of ColumnSettings do not match.
        /// </summary>
        private bool _nonUserStyle(object controlTag)
        {
            bool functionReturnValue = false;
            if (controlTag != null) {
                if (controlTag.GetType() == typeof(ColumnSettings)) {
                    functionReturnValue = true;
                }
                if (controlTag.GetType() == typeof(string)) {
                    if (controlTag.ToString().Equals("nonUserStyle", StringComparison.InvariantCultureIgnoreCase) == true || controlTag.ToString().Equals("nonUserStyle!", StringComparison.InvariantCultureIgnoreCase) == true || controlTag.ToString().Equals("WindowsFont", StringComparison.InvariantCultureIgnoreCase) == true || controlTag.ToString().Equals("GoogleFont", StringComparison.InvariantCultureIgnoreCase) == true) {
                        functionReturnValue = true;
                    }
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Narrow opt-out test used for fonts: true only for a ColumnSettings tag or the string
        /// "nonUserStyle!" in any case. Every tag that passes this test also passes _nonUserStyle,
        /// so "nonUserStyle!" keeps a control out of both colour and font changes.
        /// </summary>
        private bool _nonUserStyleExplicit(object controlTag)
        {
            bool functionReturnValue = false;
            if (controlTag != null) {
                if (controlTag.GetType() == typeof(ColumnSettings)) {
                    functionReturnValue = true;
                }
                if (controlTag.GetType() == typeof(string)) {
                    if (controlTag.ToString().Equals("nonUserStyle!", StringComparison.InvariantCultureIgnoreCase) == true) {
                        functionReturnValue = true;
                    }
                }
            }

            return functionReturnValue;
        }
    }
}
