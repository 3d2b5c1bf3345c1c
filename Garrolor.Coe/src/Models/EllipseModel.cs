/*
 * Converts between Revit model curves with elliptical geometry and an origin, pose, two radii and
 * start and end angles. SetEntity accepts only model curves whose geometry is an ellipse and
 * passes it to SetCurve, which derives the angle range and the pose. Import rebuilds the curve on
 * a new sketch plane, with the pose's rotation setting the ellipse's axes.
 */
using Garrolor.Coe.API;
using Autodesk.Revit.DB;
using System;
using Autodesk.Revit.DB.Architecture;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;

namespace Garrolor.Coe.Models
{
  public class EllipseModel : GeometryModel
  {
    public ModelCurve Curve { get; set; }
    public SelviZa.LinearAlgebra.Point3D CoeOrigin { get; set; }
    public SelviZa.LinearAlgebra.Quaternion CoePose { get; set; }
    public double CoeRadiusX { get; set; }
    public double CoeRadiusY { get; set; }
    public double CoeStartAngle { get; set; }
    public double CoeEndAngle { get; set; }

    private XYZ Origin { get; set; }
    private XYZ Axis { get; set; }
    private double Angle { get; set; }
    private double RadiusX { get; set; }
    private double RadiusY { get; set; }
    private Plane Plane { get; set; }
    private SketchPlane SketchPlane { get; set; }

    public EllipseModel()
    {
    }

    public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
    {
      Curve = entity as ModelCurve;
      if (Curve != null)
      {
        Entity = entity;
        if (Curve.GeometryCurve is Autodesk.Revit.DB.Ellipse)
          return SetCurve(Curve.GeometryCurve as Autodesk.Revit.DB.Ellipse);
      }
      return false;
    }

    /// <summary>
    /// The end points are read from the Curve property rather than from arc, so Curve must already
    /// hold this ellipse, as SetEntity ensures.
    /// </summary>
    public bool SetCurve(Autodesk.Revit.DB.Ellipse arc)
    {
      Origin = arc.Center;
      Autodesk.Revit.DB.Ellipse ell = Curve.GeometryCurve as Autodesk.Revit.DB.Ellipse;
      XYZ vecStart = ell.GetStartPoint() - ell.Center;
      XYZ normal = ell.Normal;
      XYZ vecEnd = ell.GetLastPoint() - ell.Center;

      double startAngle = 0;

      double endAngle = 2 * Math.PI;
      // Matching start and end vectors mean a closed ellipse, which is exported as the full range
      // 0 to 2π.
      if (!vecStart.IsAlmostEqualTo(vecEnd))
      {
        startAngle = ell.GetEndParameter(0);
        endAngle = ell.GetEndParameter(1);
      }
      else
        vecEnd = ell.YDirection;

      XYZ dirZ = XYZ.BasisZ;
      XYZ vectorFrom = normal;
      // For a tilted plane, the end vectors are rotated into the XY plane, and the angles stay
      // the ellipse's own parameters.
      if (!vectorFrom.IsAlmostEqualTo(dirZ) && !vectorFrom.IsAlmostEqualTo(-dirZ))
      {
        XYZ axis = vectorFrom.CrossProduct(dirZ).Normalize();
        double angle = vectorFrom.AngleOnPlaneTo(dirZ, axis);
        CoePose = new Quaternion(axis.ToVector3D(), angle);
        Transform t = CoePose.ToTransform();
        vecStart = t.OfVector(vecStart);
        vecEnd = t.OfVector(vecEnd);
        // The pose set below uses the ellipse's own frame, so its parameters are kept.
        double newStart = startAngle;
        double newEnd = endAngle;
        startAngle = newStart;
        endAngle = newEnd;
      }
      else if(normal.Z < 0)
      {
        double tmp = (2 * Math.PI) - startAngle;
        startAngle = (2 * Math.PI) - endAngle;
        endAngle = tmp;
      }
      CoeStartAngle = startAngle;
      CoeEndAngle = endAngle;

      CoePose = Generic.CalculatePose(arc.XDirection.ToVector3D(), arc.YDirection.ToVector3D(), arc.Normal.ToVector3D());
      CoeOrigin = Origin.ToPoint3D();
      CoeRadiusX = arc.RadiusX.ApiToM();
      CoeRadiusY = arc.RadiusY.ApiToM();
      return true;
    }

    /// <summary>
    /// Parameters are read as origin, pose, X radius, Y radius, start angle and sweep; radii are
    /// converted from meters.
    /// </summary>
    public override void Import(Document doc, Garrolor.Coe.API.GeometricObj entity)
    {
      try
      {
        CoeOrigin = entity._Parameters[0].ToPoint3D();
        CoePose = entity._Parameters[1].ToQuaternion();
        CoeRadiusX = entity._Parameters[2].ToDouble();
        CoeRadiusY = entity._Parameters[3].ToDouble();
        CoeStartAngle = entity._Parameters[4].ToDouble();
        CoeEndAngle = CoeStartAngle + entity._Parameters[5].ToDouble(); // the reader gives the sweep
        Origin = CoeOrigin.ToXYZ();
        Axis = CoePose.Axis.ToXYZ().Normalize();
        Angle = CoePose.Angle;
        // Rotating world X and Y by the pose gives the ellipse's in-plane axes, which also span
        // the sketch plane.
        Transform trans = Transform.CreateRotation(Axis, Angle);
        XYZ xDir = trans.OfVector(XYZ.BasisX);
        xDir = xDir.Normalize(); ;
        XYZ yDir = trans.OfVector(XYZ.BasisY);
        yDir = yDir.Normalize(); ;
        RadiusX = CoeRadiusX.MToApi();
        RadiusY = CoeRadiusY.MToApi();
        Plane = Generic.CreatePlane(xDir, yDir, Origin);
        SketchPlane = Extensions.CreateNewSketchPlane(doc, Plane);
        // A negative sweep is wrapped forward by one turn so the end exceeds the start; for
        // example, start 1.0 with sweep -0.5 gives end 0.5, raised to about 6.78.
        if (CoeEndAngle < CoeStartAngle)
          CoeEndAngle += 2 * Math.PI;
        Curve geomCurve = Autodesk.Revit.DB.Ellipse.CreateCurve(Origin, RadiusX, RadiusY, xDir, yDir, CoeStartAngle, CoeEndAngle);
        Curve = doc.CreateModelCurve(geomCurve, SketchPlane);
        Entity = Curve;
      }
      catch (System.Exception ex)
      {
        Error = string.Format("Ellipse: {0}".Translate(), ex.Message);
      }
    }

    public override string GetModelName()
    {
      return "Ellipse";
    }
  }
}
