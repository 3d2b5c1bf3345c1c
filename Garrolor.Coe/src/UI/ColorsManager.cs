/*
 * Recolors a form and all of its nested controls with the dark scheme, but only while Revit's
 * current UI theme is dark. ChangeTheme(Form) starts the walk, and ApplyThemeToControl and the
 * private ChangeTheme call each other, so every level of the control tree is visited. Children are
 * colored before their parent receives its own colors. Data grids also get their cells, row
 * headers and column headers colored.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace Garrolor.Coe.UI;

[ExcludeFromCodeCoverage]
internal static class ColorsManager
{
    internal static void ChangeTheme(Form form)
    {
        // Under any other theme the form keeps its designer colors; nothing is reset.
        if (UIThemeManager.CurrentTheme != UITheme.Dark)
        {
            return;
        }

        ColorScheme dark = ColorScheme.DarkColorScheme();
        ApplyThemeToControl(dark, form);
    }

    private static void ChangeTheme(ColorScheme scheme, Control.ControlCollection controls)
    {
        foreach (Control control in controls)
        {
            switch (control)
            {
                // Buttons get only the button foreground color. The continue skips
                // ApplyThemeToControl, so their background and child controls are left unchanged.
                case Button button:
                    button.ForeColor = scheme.ForegroundButtonColor;
                    continue;
                case ComboBox comboBox:
                    comboBox.FlatStyle = FlatStyle.Flat;
                    break;
                case DataGridView dataGridView:
                    ChangeDataViewColors(scheme, dataGridView);
                    break;
            }

            // Every other control, including combo boxes and grids after their special handling,
            // gets the general colors and has its children themed.
            ApplyThemeToControl(scheme, control);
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
        // Only rows that exist at call time are colored; rows added later rely on the
        // DefaultCellStyle set by the caller.
        foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
        {
            dataGridViewRow.HeaderCell.Style.BackColor = scheme.BackgroundColor;
            dataGridViewRow.HeaderCell.Style.ForeColor = scheme.ForegroundColor;
            foreach (DataGridViewCell cell in dataGridViewRow.Cells)
            {
                cell.Style.BackColor = scheme.BackgroundColor;
                cell.Style.ForeColor = scheme.ForegroundColor;
            }
        }
    }

    private static void ChangeDataViewColumnsColors(ColorScheme scheme, DataGridView dataGridView)
    {
        // Header visual styles must be off for the column header colors below to show.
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
