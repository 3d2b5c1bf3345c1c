/*
 * Applies the dark color scheme to a form and all its nested controls when the host UI theme is
 * dark, and leaves the controls untouched otherwise. ApplyThemeToControl and ChangeTheme call each
 * other recursively, so a control's children are styled first and the control itself last. Buttons
 * only get a text color and are not descended into, while combo boxes and grids get extra styling
 * before the common colors.
 */
using System.Windows.Forms;

using Autodesk.Revit.UI;
using SelviZa.CloudWorx;

namespace CloudWorx.UIDialog.Colors;
internal static class ColorsManager
{
    internal static void ChangeTheme(Form form) 
    {
        if (UIThemeManager.CurrentTheme == UITheme.Dark) 
        {
            var darkColorsScheme = ColorScheme.DarkColorScheme();
            ApplyThemeToControl(darkColorsScheme, form);
        }
    }

    internal static void SetCloudWorxWindowsColorTheme() 
    {
        // Tells CwApi whether the dark theme is active; no form is touched.
        CwApi.SetUsingAdobeColors(UIThemeManager.CurrentTheme == UITheme.Dark);
    }

    private static void ChangeTheme(ColorScheme scheme, Control.ControlCollection controls) 
    {
        foreach (Control control in controls)
        {
            // A button keeps its background and its children are skipped, so only its text color
            // changes.
            if (control is Button button)
            {
                button.ForeColor = scheme.ForegroundButtonColor;
            }
            else
            {
                if (control is ComboBox comboBox)
                {
                    comboBox.FlatStyle = scheme.FlatStyle;
                }
                else if (control is DataGridView dataGridView) 
                {
                    ChangeDataViewColors(scheme, dataGridView);
                }
                // Every non-button control, including combo boxes and grids, still recurses into
                // its children and gets the common background and text colors.
                ApplyThemeToControl(scheme, control);
            }
        }
    }

    private static void ApplyThemeToControl(ColorScheme scheme, Control component)
    {
        ChangeTheme(scheme, component.Controls);
        ApplyColor(scheme, component);
    }

    private static void ChangeDataViewColors(ColorScheme scheme, DataGridView dataGridView) 
    {
        dataGridView.BackgroundColor = scheme.BackgroundColor;
        dataGridView.GridColor = scheme.GridColor;
        dataGridView.DefaultCellStyle.BackColor = scheme.BackgroundColor;
        dataGridView.DefaultCellStyle.ForeColor = scheme.ForegroundColor;
        ChangeDataViewRowsColors(scheme, dataGridView);
        ChangeDataViewColumnsColors(scheme, dataGridView);
    }

    private static void ChangeDataViewRowsColors(ColorScheme scheme, DataGridView dataGridView) 
    {
        // Only rows that exist at this moment get explicit styles; rows added later take the
        // DefaultCellStyle set above.
        foreach (DataGridViewRow row in dataGridView.Rows)
        {
            row.HeaderCell.Style.BackColor = scheme.BackgroundColor;
            row.HeaderCell.Style.ForeColor = scheme.ForegroundColor;
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = scheme.BackgroundColor;
                cell.Style.ForeColor = scheme.ForegroundColor;
            }
        }
    }

    private static void ChangeDataViewColumnsColors(ColorScheme scheme, DataGridView dataGridView) 
    {
        // Header colors set in styles only take effect when visual styles for headers are turned
        // off.
        dataGridView.EnableHeadersVisualStyles = false;
        dataGridView.ColumnHeadersDefaultCellStyle.BackColor = scheme.BackgroundColor;
        dataGridView.ColumnHeadersDefaultCellStyle.ForeColor = scheme.ForegroundColor;
        foreach (DataGridViewColumn column in dataGridView.Columns) 
        {
            column.HeaderCell.Style.BackColor = scheme.BackgroundColor;
            column.HeaderCell.Style.ForeColor = scheme.ForegroundColor;
        }
    }

    private static void ApplyColor(ColorScheme scheme, Control control) 
    {
        control.ForeColor = scheme.ForegroundColor;
        control.BackColor = scheme.BackgroundColor;
    }
}
