/*
 * Carries the document, levels, floor types and roof types that the fit-overlap form offers.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx
{
  public class FitOverlapFormInput
  {
    public Document Document { get; set; }

    public List<Level> Levels { get; set; }

    public List<FloorType> FloorTypes { get; set; }

    public List<RoofType> RoofTypes { get; set; }
  }
}
