using Autodesk.Revit.DB;

namespace CloudWorx.UIDialog.WindowsData.FitSteelWindow;

/// <summary>
/// Vertical steel settings 
/// </summary>
internal class VerticalSteelSettings
{
    /// <summary>
    /// Constructor for vertical steel settings
    /// </summary>
    /// <param name="modifyVerticalSteel">Indicates if vertical steel will be modified</param>
    /// <param name="topElevation">Vertical Fit top elevation</param>
    /// <param name="bottomElevation">Vertical Fit bottom elevation</param>
    public VerticalSteelSettings(bool modifyVerticalSteel, double topElevation, double bottomElevation)
    {
        // Values are stored as given; nothing checks that the top elevation lies above the bottom
        // elevation.
        ModifyVerticalSteel = modifyVerticalSteel;
        // Elevations are in the same internal units the Revit API reports for a level, not in the
        // document's display units.
        TopElevation = topElevation;
        // Both constructors keep only numbers, so later changes to the levels are not seen here.
        BottomElevation = bottomElevation;
    }

    /// <summary>
    /// Constructor for vertical steel settings
    /// </summary>
    /// <param name="modifyVerticalSteel">Indicates if vertical steel will be modified</param>
    /// <param name="topLevel">Vertical Fit top level</param>
    /// <param name="bottomLevel">Vertical Fit bottom level</param>
    public VerticalSteelSettings(bool modifyVerticalSteel, Level topLevel, Level bottomLevel) : this(modifyVerticalSteel, topLevel.Elevation, bottomLevel.Elevation)
    {
    }

    /// <summary>
    /// Indicates if vertical steel will be modified
    /// </summary>
    public bool ModifyVerticalSteel { get; }
    /// <summary>
    /// Vertical Fit top elevation
    /// </summary>
    public double TopElevation { get; }
    /// <summary>
    /// Vertical Fit bottom elevation
    /// </summary>
    public double BottomElevation { get; }
}
