/*
 * Maps a pipe elbow family instance to an origin, pose, minor and major radius and sweep angle,
 * and back. SetEntity reads a native elbow by temporarily rotating the instance into a reference
 * orientation inside a sub-transaction that is rolled back. It collects those rotations in a
 * quaternion whose inverse becomes the pose. Import places the Elbow symbol at the world origin,
 * writes its named parameters through UpdateParameters, then moves and rotates it into place.
 */
using Garrolor.Coe.API;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Plumbing;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Models
{
  public class ElbowModel: GeometryModel
  {
    public FamilyInstance Elbow { get; set; }
    public SelviZa.LinearAlgebra.Point3D CoeOrigin { get; set; }
    public SelviZa.LinearAlgebra.Quaternion CoePose { get; set; }
    public double CoeRadiusMinor { get; set; }
    public double CoeRadiusMajor { get; set; }
    public double CoeSweepAngle { get; set; }
    public int CoeMiterCount { get; set; }

    private XYZ Origin { get; set; }
    private XYZ Axis { get; set; }
    private double Angle { get; set; }
    private double SweepAngle { get; set; }
    private double MinorRadius { get; set; }
    private double MajorRadius { get; set; }
    private double Radius { get; set; }
    private double Offset { get; set; }
    private double CenterRadius { get; set; }

    private string _fileName = string.Empty;

    public ElbowModel()
    {
    }

    /// <summary>
    /// An instance is native only when exportNative is set and its family is named COE_Elbow.
    /// Otherwise faces are extracted, and if that yields no patches the instance is read natively
    /// anyway.
    /// </summary>
    public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
    {
      Elbow = fi;
      Entity = Elbow as Element;
      Family family = Extensions.GetFamily(Elbow);
      IsNative = exportNative && family != null && family.Name.IsEqualTo(string.Format("COE_{0}", "Elbow"));
      if (!IsNative)
        SetFaces(detailLevel);
      if(IsNative || Patches.Count == 0)
      {
        IsNative = true;
        LocationPoint lp = Elbow.Location as LocationPoint;
        Origin = lp.Point;
        ReadParameters();
        // RollBack undoes every move and rotation below, so only CoePose and the two orientation
        // vectors survive. The instance is first moved so its location point sits at the world
        // origin, through which every rotation axis passes.
        var trans = new SubTransaction(Entity.Document);
        XYZ facingOrientation;
        XYZ handOrientation;
        double angle;
        Quaternion s2 = null;
        Quaternion s3 = null;
        try
        {
          trans.Start();
          Entity.MoveElement(Entity.Document, -Origin);
          facingOrientation = fi.FacingOrientation.Normalize();
          handOrientation = fi.HandOrientation.Normalize();
          XYZ axis = XYZ.BasisZ;
          XYZ vector1 = handOrientation;
          angle = 0.0;
          // Turns the hand orientation onto world Z; this is skipped when the two are already
          // parallel or antiparallel, where the cross product would be zero. Facing is then
          // re-read and turned onto world Y the same way.
          if (!vector1.IsAlmostEqualTo(axis) && !vector1.IsAlmostEqualTo(-axis))
          {
            XYZ normal = vector1.CrossProduct(axis).Normalize();
            angle = vector1.AngleOnPlaneTo(axis, normal);
            CoePose = new Quaternion(normal.ToVector3D(), angle);
            fi.RotateElement(Entity.Document, XYZ.Zero, normal, angle);
          }
          XYZ facingOrientation1 = fi.FacingOrientation.Normalize();
          axis = XYZ.BasisY;
          XYZ vector2 = facingOrientation1;
          if (!axis.IsAlmostEqualTo(vector2) && !axis.IsAlmostEqualTo(-vector2))
          {
            XYZ normal = vector2.CrossProduct(axis).Normalize();
            angle = vector2.AngleOnPlaneTo(axis, normal);
            s2 = new Quaternion(normal.ToVector3D(), angle);
            if (CoePose == null)
              CoePose = s2;
            else
              CoePose = s2 * CoePose;
            fi.RotateElement(Entity.Document, XYZ.Zero, normal, angle);
          }
          // Two fixed quarter turns, about Y then Z, complete the mapping; each rotation is
          // multiplied on the left so CoePose composes them in the order they are applied.
          axis = XYZ.BasisY;
          angle = Math.PI / 2;
          s3 = new Quaternion(axis.ToVector3D(), angle);
          if (CoePose == null)
            CoePose = s3;
          else
            CoePose = s3 * CoePose;
          fi.RotateElement(Entity.Document, XYZ.Zero, axis, angle);
          axis = XYZ.BasisZ;
          angle = Math.PI / 2;
          Quaternion quaternion = new Quaternion(axis.ToVector3D(), angle);
          CoePose = quaternion * CoePose;
          fi.RotateElement(Entity.Document, XYZ.Zero, axis, angle);
          // The product maps the instance to the reference frame; its inverse, which is stored,
          // maps the reference frame back to the instance.
          CoePose = CoePose.Inverse;
          trans.RollBack();
        }
        finally
        {
          if (trans != null)
            trans.Dispose();
        }
        MajorRadius = CenterRadius;
        MinorRadius = Radius;
        Offset = MajorRadius - MinorRadius;
        double a;
        // a is the tangent length CenterRadius times tan(sweep/2); for example, 90 degrees with
        // center radius 2 gives a = 2. At 180 degrees the tangent is unbounded, so 2 * Offset is
        // used instead.
        if (SweepAngle.EQ(Math.PI)) //use 2 * Offset for 180 degree elbow
          a = 2 * Offset;
        else a = CenterRadius * Math.Tan(SweepAngle / 2);

        // The orientations captured before the rotations are reused here to shift the location
        // point by a along facing minus hand.
        CoeOrigin = (Origin + (facingOrientation - handOrientation) * a).ToPoint3D();
        CoeRadiusMinor = Radius.ApiToM();
        CoeRadiusMajor = CenterRadius.ApiToM();
        CoeSweepAngle = SweepAngle;
      }
    }

    /// <summary>
    /// Parameters are read as origin, pose, minor radius, major radius, sweep angle and miter
    /// count; radii are converted from meters and the sweep stays in radians. Offset here is the
    /// major radius, unlike in SetEntity.
    /// </summary>
    public void Import(Document doc, Garrolor.Coe.API.GeometricObj entity, List<PipeType> pipeTypes, ref List<Element> _families)
    {
      try
      {
        CoeOrigin = entity._Parameters[0].ToPoint3D();
        CoePose = entity._Parameters[1].ToQuaternion();
        CoeRadiusMinor = entity._Parameters[2].ToDouble();
        CoeRadiusMajor = entity._Parameters[3].ToDouble();
        CoeSweepAngle = entity._Parameters[4].ToDouble();
        CoeMiterCount = entity._Parameters[5].ToInt();
        Origin = CoeOrigin.ToXYZ();
        Axis = CoePose.Axis.ToXYZ();
        MinorRadius = CoeRadiusMinor.MToApi();
        MajorRadius = CoeRadiusMajor.MToApi();
        Radius = MinorRadius;
        Offset = MajorRadius;
        Angle = CoePose.Angle;
        SweepAngle = CoeSweepAngle;
        CenterRadius = MajorRadius;
        // _families and _fileName are passed by reference so the lookup can update them; _fileName
        // is reported when no symbol is found.
        FamilySymbol symbol = Selection.GetSymbol(doc, "Elbow", ref _families, ref _fileName);
        if (symbol != null)
        {
          symbol.ActivateSymbol();
          Elbow = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
          Entity = Elbow;
          UpdateParameters();
          // Order matters, because each rotation is about a line through the world origin. The
          // instance is turned a quarter turn about Z, shifted by Offset along X and by a along Y,
          // rotated by the pose about its axis, and only then moved to Origin.
          Line line = Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisZ);
          ElementTransformUtils.RotateElement(doc, Elbow.Id, line, Math.PI / 2);
          ElementTransformUtils.MoveElement(doc, Elbow.Id, XYZ.BasisX * Offset);
          double a;
          if (SweepAngle.EQ(Math.PI)) //use 2 * Offset for 180 degree elbow
            a = 2 * Offset;
          else a = CenterRadius * Math.Tan(SweepAngle / 2);
          ElementTransformUtils.MoveElement(doc, Elbow.Id, XYZ.BasisY * a);
          line = Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis);
          ElementTransformUtils.RotateElement(doc, Elbow.Id, line, Angle);
          ElementTransformUtils.MoveElement(doc, Elbow.Id, Origin);
        }
        else
        {
          Error = string.Format("Elbow not created because {0} family was not found.".Translate(), _fileName);
          return;
        }
      }
      catch (System.Exception ex)
      {
        Error = string.Format("Elbow: {0}".Translate(), ex.Message);
      }
    }

    /// <summary>
    /// Each parameter is written, in API units, only if the instance has it, and graphics are
    /// refreshed after each write.
    /// </summary>
    public void UpdateParameters()
    {
      if (Entity != null)
      {
        Document doc = Entity.Document;
        Parameter param = Entity.GetParameterByName("Center Radius");
        if (param != null)
        {
          param.Set(CenterRadius);
          Entity.UpdateGraphics(doc);
        }
        param = Entity.GetParameterByName("Nominal Radius");
        if (param != null)
        {
          param.Set(Radius);
          Entity.UpdateGraphics(doc);
        }
        param = Entity.GetParameterByName("Angle");
        if (param != null)
        {
          param.Set(SweepAngle);
          Entity.UpdateGraphics(doc);
        }
      }
    }

    /// <summary>
    /// Parameters the instance lacks leave the earlier property values unchanged.
    /// </summary>
    private void ReadParameters()
    {
      Parameter param = Entity.GetParameterByName("Center Radius");
      if (param != null)
        CenterRadius = param.AsDouble();
      param = Entity.GetParameterByName("Nominal Radius");
      if (param != null)
        Radius = param.AsDouble();
      param = Entity.GetParameterByName("Angle");
      if (param != null)
        SweepAngle = param.AsDouble();
    }
  }
}
