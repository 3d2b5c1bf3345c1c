/*
 * Carries the chooser dialog's inputs: document, original size, category, candidate types and
 * whether new types are allowed; BestFit picks the smallest absolute Error.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;

namespace CloudWorx.UIDialog;

public class ChooseTypeFormContainer
{
  public RectObjectData BestFit => Util.GetMin(RectObjectDatas, v => System.Math.Abs(v.Error));

  public Document Document { get; set; }
  public PNT2D OriginalSize { get; set; }
  public virtual BuiltInCategory Category { get; set; }
  public List<RectObjectData> RectObjectDatas { get; set; }
  public bool Usable { get; set; }
}
