/*
 * Carries the document and plan views that the grid line form shows.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx
{
  public class GridLineFormInput
  {
    public Document Document { get; set; }
    public List<ViewPlan> Views { get; set; }
  }
}
