/*
 * Converts cone-shaped geometry in both directions between Revit elements and a start point, end
 * point and two radii. Import builds a lofted solid from those values and wraps it in a
 * DirectShape. SetEntity does the reverse: it recognises a cone from the circular edges of an
 * element's geometry and derives a pose from its axis. The subclasses below override the two
 * virtual flags to relax those checks for cylinders and round columns.
 */
using Garrolor.Coe.API;
using Autodesk.Revit.DB;
using System;

namespace Garrolor.Coe.Models
{
  public class ConeModel: GeometryModel
  {
    public DirectShape DsObj { get; set; }
    public SelviZa.LinearAlgebra.Point3D CoeStartPoint { get; set; }
    public SelviZa.LinearAlgebra.Point3D CoeEndPoint { get; set; }
    public double CoeRadiusStart { get; set; }
    public double CoeRadiusEnd { get; set; }
    public SelviZa.LinearAlgebra.Quaternion CoePose { get; set; }

    private XYZ StartPoint { get; set; }
    private XYZ EndPoint { get; set; }
    private double Radius1 { get; set; }
    private double Radius2 { get; set; }

    public ConeModel()
    {
    }

    /// <summary>
    /// Parameters are expected in the order start point, end point, start radius, end radius; radii
    /// arrive in meters and are converted to API units before lofting. Any exception, including one
    /// from a short parameter list, is caught and stored in Error, and Entity is then not assigned.
    /// </summary>
    public override void Import(Document doc, Garrolor.Coe.API.GeometricObj entity)
    {
      try
      {
        CoeStartPoint = entity._Parameters[0].ToPoint3D();
        CoeEndPoint = entity._Parameters[1].ToPoint3D();
        CoeRadiusStart = entity._Parameters[2].ToDouble();
        CoeRadiusEnd = entity._Parameters[3].ToDouble();
        StartPoint = CoeStartPoint.ToXYZ();
        EndPoint = CoeEndPoint.ToXYZ();
        Radius1 = CoeRadiusStart.MToApi();
        Radius2 = CoeRadiusEnd.MToApi();
        System.Collections.Generic.List<Solid> solids = new System.Collections.Generic.List<Solid>();
        solids.Add(Generic.CreateLoft(doc, StartPoint, EndPoint, Radius1, Radius2));
        DsObj = Generic.CreateDirectShape(doc, solids, BuiltInCategory.OST_GenericModel, "GARROLOR COE", "COEImporter");
        Entity = DsObj;
      }
      catch (System.Exception ex)
      {
        Error = string.Format("Cone: {0}".Translate(), ex.Message);
      }
    }

    public override string GetModelName()
    {
      return "Cone";
    }

    /// <summary>
    /// Arcs 0 and 1 must form the start circle, and arcs 2 and 3 (2 and 4 for a column) the end
    /// circle. A non-column must have exactly one solid and exactly six arcs; a column needs at
    /// least five arcs.
    /// </summary>
    public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
    {
      Entity = entity;
      Options options = Utilities.GetGeometryExportOptions(detailLevel);
      GeometryElement elemGeomElem = entity.get_Geometry(options);
      System.Collections.Generic.IList<CurveLoop> loops = new System.Collections.Generic.List<CurveLoop>();
      GeometryVisitor.Travel(elemGeomElem, loops, 6);
      int solidCount;
      Generic.FindSolidObject(elemGeomElem, out solidCount);

      const int MAX_ARCS = 6;
      XYZ[] centers = new XYZ[MAX_ARCS];
      XYZ[] normals = new XYZ[MAX_ARCS];
      double[] radii = new double[MAX_ARCS];

      if (!IsColumn() && solidCount != 1)
        return false;
      bool areAllCurvesArcs = true;
      int arcCount = 0;
      // Scanning stops after the first loop that contains a non-arc curve. Only the first six arcs
      // are stored, but every arc is counted, so extra arcs make a non-column fail the count test
      // below.
      for (int i1 = 0; i1 < loops.Count; ++i1)
      {
        if (!areAllCurvesArcs)
          break;
        foreach (Curve loopCurve in loops[i1])
        {
          if (!(loopCurve is Arc))
          {
            areAllCurvesArcs = false;
            continue;
          }
          Arc arc = loopCurve as Arc;
          if (arcCount < MAX_ARCS)
          {
            centers[arcCount] = arc.Center;
            normals[arcCount] = arc.Normal;
            radii[arcCount] = arc.Radius;
          }
          ++arcCount;
        }
      }
      if (IsColumn() && arcCount < 5 || !IsColumn() && arcCount != MAX_ARCS)
        return false;
      CoeStartPoint = centers[0].ToPoint3D();
      if (Math.Abs(radii[0] - radii[1]) > 1e-05)
        return false;
      if (Math.Abs(radii[2] - radii[3]) > 1e-05)
        return false;
      // A plain cone is rejected when both ends share a radius (within 1e-05 internal units),
      // since that shape belongs to the cylinder subclasses.
      if (!IsCylinder() && Math.Abs(radii[0] - radii[2]) < 1e-05)
        return false;
      if (!centers[0].IsAlmostEqualTo(centers[1]))
        return false;

      if (IsColumn())
      {
        if (!centers[2].IsAlmostEqualTo(centers[4]))
          return false;
      }
      else
      {
        if (!centers[2].IsAlmostEqualTo(centers[3]))
          return false;
      }

      CoeEndPoint = centers[3].ToPoint3D();
      CoeRadiusStart = radii[0].ApiToM();
      CoeRadiusEnd = radii[2].ApiToM();
      StartPoint = CoeStartPoint.ToXYZ();
      EndPoint = CoeEndPoint.ToXYZ();
      // The axis runs from the start center to the end center. The helper avoids a zero cross
      // product when the axis lies along X, and the two cross products give X and Y axes
      // perpendicular to it.
      XYZ basisZ = (centers[IsColumn() ? 3 : 2] - centers[0]).Normalize();
      XYZ helper = basisZ.IsAlmostEqualTo(XYZ.BasisX) || basisZ.Negate().IsAlmostEqualTo(XYZ.BasisX) ? XYZ.BasisY : XYZ.BasisX;
      XYZ basisY = basisZ.CrossProduct(helper);
      XYZ basisX = basisY.CrossProduct(basisZ);
      CoePose = Generic.CalculatePose(basisX.ToVector3D(), basisY.ToVector3D(), basisZ.ToVector3D());
      IsNative = true;
      return true;
    }

    public virtual bool IsCylinder() { return false; }
    public virtual bool IsColumn() { return false; }
  }

  public class CylinderModel : ConeModel
  {
    public override bool IsCylinder()
    {
      return true;
    }
    public override string GetModelName()
    {
      return "Cylinder";
    }
  }

  public class RoundColumnModel : ConeModel
  {
    public override bool IsCylinder()
    {
      return true;
    }
    public override bool IsColumn()
    {
      return true;
    }
    public override string GetModelName()
    {
      return "Round Column";
    }
  }
}
