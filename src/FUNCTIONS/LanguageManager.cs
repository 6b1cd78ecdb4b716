/*
 * Loads translated strings for a language and applies them to WPF windows, WinForms grid columns
 * and plain lookups. The constructor calls _init, which fills __elements with raw "key=value"
 * lines read from two encrypted files in __applicationLanguagePath: the main "<language>.cfg"
 * first, then "<language>_archived.cfg". Every other method reads only that list, so _init must
 * run again before a language switch takes effect. Window keys have the form
 * "WindowName.ControlName.Property", while free-text keys used by _getText carry a "::" prefix, so
 * the two kinds of lookup never match each other's lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using static DorsaVio.Functions.RunTime;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;

namespace DorsaVio.Functions
{
    public class LanguageManager
    {
        /// <summary>
        /// Raw lines as read from the files, each with '=' after its first character; lookups scan
        /// it in order and take the first match. It is set to null when _init fails, and every
        /// reader treats that as "no translations".
        /// </summary>
        private List<string> __elements = new List<string>();
        /// <summary>
        /// Set at the start of _init, before either file is read, so it names the requested
        /// language even when loading fails.
        /// </summary>
        public __languages __activeLanguage;

        /// <summary>
        /// Defaults to __languages.de; the result of _init is discarded, so a failed load shows
        /// only through the empty or null __elements.
        /// </summary>
        public LanguageManager(__languages language = __languages.de)
        {
            _init(language);
        }

        /// <summary>
        /// Rebuilds __elements from scratch and returns true when at least one of the two files
        /// produced entries; a missing or unreadable file leaves it false without throwing.
        /// </summary>
        public bool _init(__languages language)
        {
            var back = false;
            try
            {
                // Replaced rather than cleared, so entries from a previously loaded language never
                // mix with the new one.
                __elements = new List<string>();
                __activeLanguage = language;

                // Mainfile.
                if (IO._existFile(System.IO.Path.Combine(__applicationLanguagePath, language + ".cfg")))
                {
                    var data = IO._getFileStream(
                        System.IO.Path.Combine(__applicationLanguagePath, language + ".cfg"), System.Text.Encoding.UTF8);
                    // Content of 10 characters or fewer is treated as empty and skipped without
                    // decrypting.
                    if (data != null && data.Length > 10)
                    {
                        data = Crypt._deCryptZenlaTecData(data);
                        // Requires a newline after the first character; a decrypted single-line
                        // file is ignored entirely.
                        if (data != null && data.IndexOf(System.Environment.NewLine) > 0)
                        {
                            // Splitting on each character of the newline sequence turns
                            // "a=1\r\nb=2" into "a=1", "", "b=2" on Windows; the empty pieces are
                            // dropped by the IsNullOrEmpty test below.
                            var dataArray = data.Split(System.Environment.NewLine.ToCharArray());
                            // Only lines whose '=' sits after index 0 are kept, and a line equal
                            // to an existing one after trimming is skipped. The same key with a
                            // different value is still added, but lookups stop at the first match,
                            // so the earlier line wins.
                            foreach (var entry in dataArray)
                                if (!string.IsNullOrEmpty(entry) && entry.IndexOf("=") > 0
                                    && !__elements.Any(x => x.Trim() == entry.Trim()))
                                    __elements.Add(entry);
                            back = true;
                        }
                    }
                }

                // Archived file.
                if (IO._existFile(System.IO.Path.Combine(__applicationLanguagePath, language + "_archived.cfg")))
                {
                    // Read after the main file, so its lines land behind the main entries and only
                    // supply keys that the main file lacks.
                    var data = IO._getFileStream(System.IO.Path.Combine(__applicationLanguagePath,
                        language + "_archived.cfg"), System.Text.Encoding.UTF8);
                    if (data != null && data.Length > 10)
                    {
                        data = Crypt._deCryptZenlaTecData(data);
                        if (data != null && data.IndexOf(System.Environment.NewLine) > 0)
                        {
                            var dataArray = data.Split(System.Environment.NewLine.ToCharArray());
                            foreach (var entry in dataArray)
                                if (!string.IsNullOrEmpty(entry) && entry.IndexOf("=") > 0
                                    && !__elements.Any(x => x.Trim() == entry.Trim()))
                                    __elements.Add(entry);
                            back = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null list makes _setLanguage return false and _getText return its input
                // unchanged until _init succeeds again.
                __elements = null;
                ErrorHandling._writeToLogFile("LanguageManager", "_init", ex);
            }
            return back;
        }

        /// <summary>
        /// Translates one window in a fixed order: title, images, text blocks, text-box style
        /// resources, labels, buttons, check boxes, radio buttons, tab items, the optional grid's
        /// columns and context menu, and finally menu items. Each named control is looked up as
        /// windowName + "." + Name + ".Property", and a value is assigned only when a non-empty
        /// translation exists, so untranslated controls keep their XAML text. Returns true only
        /// when the whole pass finishes; an exception stops the remaining steps and returns false.
        /// </summary>
        public bool _setLanguage(System.Windows.Window window, string windowName, DataGrid dataGrid = null)
        {
            var back = false;
            string text = null;
            IEnumerable<TextBlock> textBlock = null;
            IEnumerable<System.Windows.Controls.TextBox> textBox = null;
            IEnumerable<Label> label = null;
            IEnumerable<Button> button = null;
            IEnumerable<CheckBox> checkBox = null;
            IEnumerable<System.Windows.Controls.RadioButton> radioButton = null;
            IEnumerable<MenuItem> menuItem = null;
            IEnumerable<System.Windows.Controls.Image> image = null;
            IEnumerable<TabItem> tabItem = null;

            try
            {
                // With no window or no loaded entries nothing is changed and false is returned.
                if (window != null && __elements != null && __elements.Count > 0)
                {
                    // Wind.
                    text = _getControlText(windowName + ".Title");
                    if (!string.IsNullOrEmpty(text))
                        window.Title = text;

                    // Image.
                    image = ControlsHelper._findVisualChildren<System.Windows.Controls.Image>(window);
                    if (image != null)
                        foreach (var control in image)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                // Images receive only a tooltip; unnamed controls of every type
                                // are skipped because they cannot form a key.
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                // Besides emptiness, the text must differ from the key string
                                // before a tooltip is set, so a line that only repeats its key
                                // does not become visible text.
                                if (!string.IsNullOrEmpty(text) && text != windowName + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                        
                        // TextBlock.
                        textBlock = ControlsHelper._findVisualChildren<System.Windows.Controls.TextBlock>(window);
                    if (textBlock != null)
                        foreach (var control in textBlock)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                // Example: window "MainWindow" with a TextBlock "lblInfo" looks up
                                // "MainWindow.lblInfo.Text=..." and then
                                // "MainWindow.lblInfo.ToolTip=...".
                                text = _getControlText(windowName + "." + control.Name + ".Text");
                                if (!string.IsNullOrEmpty(text))
                                    control.Text = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }
                        // TextBox.
                        textBox = ControlsHelper._findVisualChildren<System.Windows.Controls.TextBox>(window);
                    // TextBoxes are not translated themselves; only text boxes whose style has
                    // resources are examined.
                    if (textBox != null)
                        foreach (var control in textBox)
                            if (!string.IsNullOrEmpty(control.Name) && control.Style != null
                                && control.Style.Resources != null && control.Style.Resources.Values!= null
                                && control.Style.Resources.Values.Count>0)
                            {
                                // Each resource is expected to be a VisualBrush whose Visual is a
                                // ContentControl; that control's Content and ToolTip are
                                // translated under its own name, within the same window prefix.
                                var values = control.Style.Resources.Values;
                                if (values != null && values.Count > 0)
                                foreach(var value in values)
                                {
                                    System.Windows.Controls.ContentControl contentControl = (System.Windows.Controls.ContentControl)((VisualBrush)value).Visual;
                                        if (contentControl != null && !string.IsNullOrEmpty(contentControl.Name))
                                    {
                                        text = _getControlText(windowName + "." + contentControl.Name + ".Content");
                                        if (!string.IsNullOrEmpty(text))
                                            contentControl.Content = text;
                                                text = _getControlText(windowName + "." + contentControl.Name + ".ToolTip");
                                        if (!string.IsNullOrEmpty(text) && text != windowName + "." + contentControl.Name + ".ToolTip")
                                            contentControl.ToolTip = text;
                                    }
                                }
                            }
                    
                        // Label.
                        label = ControlsHelper._findVisualChildren<Label>(window);
                    if (label != null)
                        foreach (var control in label)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                text = _getControlText(windowName + "." + control.Name + ".Content");
                                if (!string.IsNullOrEmpty(text))
                                    control.Content = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                    // Buttons.
                    button = ControlsHelper._findVisualChildren<Button>(window);
                    if (button != null)
                        foreach (var control in button)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                text = _getControlText(windowName + "." + control.Name + ".Content");
                                if (!string.IsNullOrEmpty(text))
                                    control.Content = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                    // UICheckBox.
                    checkBox = ControlsHelper._findVisualChildren<CheckBox>(window);
                    if (checkBox != null)
                        foreach (var control in checkBox)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                text = _getControlText(windowName + "." + control.Name + ".Content");
                                if (!string.IsNullOrEmpty(text))
                                    control.Content = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                    // UIRadioButton.
                    radioButton = ControlsHelper._findVisualChildren<System.Windows.Controls.RadioButton>(window);
                    if (radioButton != null)
                        foreach (var control in radioButton)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                text = _getControlText(windowName + "." + control.Name + ".Content");
                                if (!string.IsNullOrEmpty(text))
                                    control.Content = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                    // TabItem.
                    tabItem = ControlsHelper._findVisualChildren<TabItem>(window);
                    if (button != null)
                        foreach (var control in tabItem)
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                text = _getControlText(windowName + "." + control.Name + ".Header");
                                if (!string.IsNullOrEmpty(text))
                                    control.Header = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }

                    
                    // Datagrid Colums.
                    if (dataGrid != null && dataGrid.Columns != null)
                        foreach (var item in dataGrid.Columns)
                            if (item.Header != null && item.Header.ToString() != "")
                            {
                                // Grid columns use the current header text as the key, without a
                                // property suffix, e.g. header "Date" reads "MainWindow.Date=...".
                                // Once replaced, the header holds the translated text, so a
                                // repeated call looks up that text instead.
                                text = _getControlText(windowName + "." + item.Header.ToString());
                                if (!string.IsNullOrEmpty(text))
                                    item.Header = text;
                            }
                    // DateGrid Contextmenu.
                    if (dataGrid != null && dataGrid.ContextMenu != null && dataGrid.ContextMenu.HasItems
                        && dataGrid.ContextMenu.Items != null && dataGrid.ContextMenu.Items.Count > 0)
                        _menueItemsRecursion(dataGrid.ContextMenu.Items, windowName);

                    // Menuitems.
                    menuItem = ControlsHelper._findVisualChildren<MenuItem>(window);
                    if (menuItem != null)
                        foreach (var control in menuItem)
                        {
                            if (!string.IsNullOrEmpty(control.Name))
                            {
                                // Menu items found in the visual tree are translated first, then
                                // their Items collection is walked, so nested entries are reached
                                // without relying on the visual search.
                                text = _getControlText(windowName + "." + control.Name + ".Header");
                                if (!string.IsNullOrEmpty(text))
                                    control.Header = text;
                                text = _getControlText(windowName + "." + control.Name + ".ToolTip");
                                if (!string.IsNullOrEmpty(text) && text != windowName + "." + control.Name + ".ToolTip")
                                    control.ToolTip = text;
                            }
                            if (control.HasItems && control.Items != null && control.Items.Count > 0)
                                _menueItemsRecursion(control.Items, windowName);
                        }
                    back = true;
                }
            }
            catch (Exception ex)
            {
                back = false;
                ErrorHandling._writeToLogFile("LanguageManager", "_setLanguage", ex);
            }
            return back;
        }

        /// <summary>
        /// Translates the headers of a WinForms DataGridView by column Name through _getText, i.e.
        /// against "::Name=" lines. Returns false for a grid without columns, or when any exception
        /// occurs, including a null grid.
        /// </summary>
        public bool _setDataGridViewColumns(DataGridView dataGridView)
        {
            var back = false;
            try
            {
                if (dataGridView.ColumnCount > 0)
                {
                    foreach (DataGridViewColumn item in dataGridView.Columns)
                        if (!string.IsNullOrEmpty(item.Name) && item.Name != "ColumnAttachments")
                        {
                            var text = _getText(item.Name);
                            // _getText returns the name itself when nothing matches, so the
                            // comparison avoids writing the internal column name into the header.
                            if (!string.IsNullOrEmpty(text) && text != item.Name)
                                item.HeaderText = text;
                        }
                    back = true;
                }
            }
            catch
            {
                back = false;
            }
            return back;
        }

        /// <summary>
        /// Looks up free text stored as "::text=value" and returns the trimmed value, or the input
        /// itself when there is no match or nothing is loaded. Null or empty input, and any
        /// exception, yield "".
        /// </summary>
        public string _getText(string text, bool caseSensitive = true)
        {
            var back = "";
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // Remove "shy" char.
                    text = text.Replace("\u00AD", "");
                    back = text;
                    if (__elements != null && __elements.Count > 0)
                    {
                        if (caseSensitive)
                            back = __elements.Find(e => e.StartsWith("::" + text + "="));
                        else
                            back = __elements.Find(e => e.Trim().ToLower().StartsWith("::" + text.Trim().ToLower() + "="));
                        if (back != null)
                            back = back.Split(new[] { '=' }, 2)[1].Trim();
                        else
                            back = text;
                    }
                    else
                    {
                        back = text;
                    }
                }
            }
            catch
            {
                back = "";
            }
            return back;
        }

        /// <summary>
        /// Returns the raw content of "Templates/&lt;templateName&gt;.htm" below the language path,
        /// read with a null encoding passed to IO._getFileStream; a missing file, an empty name or
        /// any error gives "".
        /// </summary>
        public string _getTemplate(string templateName)
        {
            var back = "";
            try
            {
                if (!string.IsNullOrEmpty(templateName))
                {
                    var path = System.IO.Path.Combine(__applicationLanguagePath, "Templates",
                        templateName + ".htm");
                    if (IO._existFile(path))
                        back = IO._getFileStream(path, null);
                }
            }
            catch
            {
                back = "";
            }
            return back;
        }

        /// <summary>
        /// Exact-prefix lookup for window keys such as "MainWindow.btnOk.Content". Returns the
        /// trimmed value after the first '=', "" for an empty key or no loaded entries, and null
        /// when no line matches; callers test with IsNullOrEmpty, so both mean "keep the current
        /// text".
        /// </summary>
        public string _getControlText(string fullControlName)
        {
            var back = "";
            try
            {
                if (!string.IsNullOrEmpty(fullControlName) && __elements != null && __elements.Count > 0)
                {
                    // The '=' appended to the key prevents a shorter key from matching a longer
                    // one, e.g. "Main.btn" does not match a "Main.btnOk=" line.
                    back = __elements.Find(e => e.StartsWith(fullControlName + "="));
                    if (back != null)
                        back = back.Split(new[] { '=' }, 2)[1].Trim();
                }
            }
            catch
            {
                back = "";
            }
            return back;
        }

        /// <summary>
        /// Recursively translates menu entries of any depth. Every level uses the same window-level
        /// prefix, so nested items are keyed as "Window.ItemName.Header", not by their parent menu.
        /// </summary>
        private void _menueItemsRecursion(ItemCollection menuItems, string parentControlName)
        {
            string text = null;

            try
            {
                if (menuItems != null && menuItems.Count > 0 && !string.IsNullOrEmpty(parentControlName))
                foreach (var item in menuItems)
                {
                    // The exact type test skips separators, plain objects and classes derived from
                    // MenuItem; skipped entries are not descended into.
                    if (item != null && item.GetType() == typeof(MenuItem))
                    {
                        var menuItem = (MenuItem)item;
                        if (!string.IsNullOrEmpty(menuItem.Name))
                        {
                            text = _getControlText(parentControlName + "." + menuItem.Name + ".Header");
                            if (!string.IsNullOrEmpty(text))
                                menuItem.Header = text;
                            text = _getControlText(parentControlName + "." + menuItem.Name + ".ToolTip");
                            if (!string.IsNullOrEmpty(text) && text != parentControlName + "." + menuItem.Name + ".ToolTip")
                                menuItem.ToolTip = text;
                        }
                        if (menuItem.HasItems && menuItem.Items != null && menuItem.Items.Count > 0)
                            _menueItemsRecursion(menuItem.Items, parentControlName);
                    }
                }
            }
            catch { }
        }
    }
}
