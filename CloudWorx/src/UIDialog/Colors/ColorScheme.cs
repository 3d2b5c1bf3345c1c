/*
 * Immutable set of colors and a combo box flat style used to restyle forms; because the
 * constructor is private, DarkColorScheme is the only way to get one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CloudWorx.UIDialog.Colors;

internal class ColorScheme
{
    private const int darkColorValue = 60;

    private ColorScheme(Color backgroundColor, 
        Color foregroundColor, 
        Color foregroundButtonColor, 
        Color gridColor,
        FlatStyle comboBoxFlatStyle) 
    {
        BackgroundColor = backgroundColor;
        ForegroundColor = foregroundColor;
        ForegroundButtonColor = foregroundButtonColor;
        GridColor = gridColor;
        FlatStyle = comboBoxFlatStyle;
    }

    internal Color BackgroundColor { get; }
    internal Color ForegroundColor { get; }
    internal Color ForegroundButtonColor { get; }
    internal Color GridColor { get; }
    internal FlatStyle FlatStyle { get; }

    /// <summary>
    /// The background is the gray RGB(60, 60, 60) with white text, button text and grid lines are
    /// black, and combo boxes become flat.
    /// </summary>
    internal static ColorScheme DarkColorScheme()
    {
        return new ColorScheme(
            Color.FromArgb(darkColorValue, darkColorValue, darkColorValue), 
            Color.White, 
            Color.Black, 
            Color.Black, 
            FlatStyle.Flat);
    }
}
