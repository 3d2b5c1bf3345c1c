/*
 * Holds the grid line tool's mode, target view and switch-view choice.
 */
using Autodesk.Revit.DB;

namespace CloudWorx
{
  public class GridLineToolSettings
  {
    public GridLineToolMode? Mode { get; set; }
    public View View { get; set; }
    public bool SwitchToViewAfterFitting { get; set; }
    /// <summary>
    /// MemberwiseClone copies the fields, so the copy points to the same View object.
    /// </summary>
    public GridLineToolSettings GetShallowCopy()
    {
      return (GridLineToolSettings)MemberwiseClone();
    }
  }
}
