/*
 * Holds the user's choices from the fit-overlap form, which FitOverlapCommand reads for each fit.
 */
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using CloudWorx.Tools.FitOverlap;

namespace CloudWorx
{
  public class FitOverlapSettings
  {
    public OverlapType OverlapType { get; set; }
    public Level Level { get; set; }
    public FloorType SelectedFloorType { get; set; }
    public RoofType SelectedRoofType { get; set; }
    public string PickType { get; set; }
    public bool AutoOffset { get; set; }
    public double HeightOffset { get; set; }
    public OverlapOrientation Orientation { get; set; }

    /// <summary>
    /// Write-only setter: a floor type fills SelectedFloorType and a roof type fills
    /// SelectedRoofType, and any other type is ignored.
    /// </summary>
    public HostObjAttributes SelectedType
    {
      set
      {
        if (value is FloorType ft)
        {
          SelectedFloorType = ft;
        }

        if (value is RoofType rt)
        {
          SelectedRoofType = rt;
        }
      }
    }
  }
}
