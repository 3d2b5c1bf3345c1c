/*
 * Groups the WinForms colors and combo box flat style used for themed dialogs. The private
 * constructor leaves DarkColorScheme as the only way to create one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace Garrolor.Coe.UI;

[ExcludeFromCodeCoverage]
internal class ColorScheme
{
    /// <summary>
    /// Used for all three channels, which gives a gray background of RGB 60, 60, 60.
    /// </summary>
    private const int darkColorValue = 60;

    private ColorScheme(Color backgroundColor, Color foregroundColor, Color foregroundButtonColor, Color gridColor, FlatStyle comboBoxFlatStyle)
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

    /// <summary>
    /// ColorsManager sets combo boxes to FlatStyle.Flat directly rather than reading this value.
    /// </summary>
    internal FlatStyle FlatStyle { get; }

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
