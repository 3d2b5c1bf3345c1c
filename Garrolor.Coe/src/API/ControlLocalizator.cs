/*
 * Replaces WinForms display text with translations, using each control's or item's Tag string as
 * the key given to Translate; anything without a non-empty Tag keeps its text.
 */
using System.Windows.Forms;
using static Garrolor.Coe.API.Extensions;

namespace Garrolor.Coe.API
{
    public static class ControlLocalizator
    {
        public static void LocalizeTooltip(ToolStripButton button)
        {
            if (button.Tag != null && button.Tag.ToString().Length > 0)
                button.ToolTipText = button.Tag.ToString().Translate();
        }

        /// <summary>
        /// Recurses through the whole child tree, so one call on a form reaches every nested
        /// control.
        /// </summary>
        public static void Localize(Control ct)
        {
            if (ct.Tag != null && ct.Tag.ToString() != "")
                ct.Text = ct.Tag.ToString().Translate();
            foreach (Control obj in ct.Controls)
                Localize(obj);
        }

        /// <summary>
        /// Visits top-level items only; dropdown sub-items keep their text.
        /// </summary>
        public static void Localize(ContextMenuStrip cm)
        {
            foreach (ToolStripItem tsi in cm.Items)
                if (tsi.Tag != null && tsi.Tag.ToString() != "")
                    tsi.Text = tsi.Tag.ToString().Translate();
        }
    }
}
