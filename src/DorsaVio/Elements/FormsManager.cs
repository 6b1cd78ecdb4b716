/*
 * Searches a control tree depth-first for a ToolStrip item by name. Each ToolStrip is searched
 * with its nested menus through Items.Find, then the child controls are searched. Exceptions are
 * logged and give null.
 */
using DorsaVio.Functions;
using System;
using System.Linq;
using System.Windows.Forms;

namespace DorsaVio.Elements
{
    public class FormsManager
    {
        // Sucht in allen ToolStrips/MenuStrips unter control (samt Untermenüs) das Element mit dem Namen name
        public ToolStripItem _findToolStripItem(Control control, string name)
        {
            ToolStripItem result = null;
            try
            {
                if (control is ToolStrip)
                {
                    result = ((ToolStrip)control).Items.Find(name, true).FirstOrDefault();
                }
                foreach (Control childControl in control.Controls)
                {
                    // After a match the loop still runs but stops recursing, so the first match in
                    // control order wins.
                    if (result == null) result = _findToolStripItem(childControl, name);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("FormsManager", "_findToolStripItem", ex);
            }
            return result;
        }
    }
}
