/*
 * Converts planar Revit geometry to and from a plane-local 2D form. Export reads either one mesh
 * triangle or the edge loops of a face and fills the outline points, the hole points and their end
 * indices (all in metres), an origin and a rotation quaternion. Import reverses this: it builds a
 * planar patch DirectShape in the XY plane, rotates it about an axis through the world origin,
 * then moves it by the stored origin. The private API-unit properties hold the working points and
 * transform parts between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;

namespace Garrolor.Coe.Models;
public class PlanarPatchModel : GeometryModel
{
    public DirectShape DsObj { get; set; }

    public Point2D[]? CoePoints { get; set; }

    public Point3D CoeOrigin { get; set; }

    public Quaternion? CoePose { get; set; }
    /// <summary>
    /// Counts outline points, including the repeated closing point, and gives 0 while CoePoints is
    /// null.
    /// </summary>
    public int VertexCount => CoePoints?.Count() ?? 0;

    /// <summary>
    ///     List of outer hole points
    /// </summary>
    public List<Point2D>? CoeHolePoints { get; set; }
    public int HoleVertexCount => CoeHolePoints?.Count ?? 0;

    /// <summary>
    ///     List of indices to mark the end of the inner hole points (the ones that remain after Revit
    ///     collapsed the inner points of the hole)
    /// </summary>
    public List<int>? CoeHolePointEndIndices { get; set; }

    /// <summary>
    /// Working point list in API units on the local plane, rebuilt by each export and import call.
    /// </summary>
    private List<XYZ>? Pts { get; set; }

    private XYZ? Origin { get; set; }

    private XYZ? Axis { get; set; }

    private double Angle { get; set; }

    private List<List<XYZ>>? HolePoints { get; set; }

    private Transform? Rotation { get; set; }

    public PlanarPatchModel()
    { }

    #region Export

    /// <summary>
    /// Maps one triangle into its own plane and always yields four outline points (p0, p1, p2, p0),
    /// so the result is false only when the normal has zero length.
    /// </summary>
    internal bool SetEntity(MeshTriangle triangle)
    {
        Pts = [];

        Transform? tLocal = null, tLCS = null, tGlobal = null, tZero = null;
        double angle = 0;
        XYZ? axis = null, o = null;

        XYZ p0 = triangle.get_Vertex(0);
        XYZ p1 = triangle.get_Vertex(1);
        XYZ p2 = triangle.get_Vertex(2);
        XYZ normal = (p1 - p0).CrossProduct(p2 - p0).Normalize();
        if (normal.IsZeroLength())
        {
            return false;
        }
        // GetTransform fills the transforms and the angle, axis and origin from the normal and the
        // edge p0 to p1; tLCS and tZero then map each vertex into the local plane.
        Utilities.GetTransform(normal, ref tLocal, ref tLCS, ref tGlobal, ref tZero, ref angle, ref axis, ref o, p0, p1);
        Pts.Add(Utilities.TransformPoint(tLCS, tZero, p0));
        Pts.Add(Utilities.TransformPoint(tLCS, tZero, p1));
        Pts.Add(Utilities.TransformPoint(tLCS, tZero, p2));
        Pts.Add(Utilities.TransformPoint(tLCS, tZero, p0)); //adding p0 again so we can set up a closed loop
        Origin = o;
        Axis = axis;
        Angle = angle;
        CoePose = new Quaternion(Axis.ToVector3D(), Angle);
        CoeOrigin = Origin.ToPoint3D();
        CoePoints = new Point2D[Pts.Count];
        for (int i = 0; i < Pts.Count; i++)
        {
            // Only X and Y are kept, converted to metres, because the transformed vertices lie in
            // the local plane.
            CoePoints[i] = new Point2D(Pts[i].X.ApiToM(), Pts[i].Y.ApiToM());
        }
        CoeHolePoints = [];
        CoeHolePointEndIndices = [];
        return CoePoints.Any();
    }

    /// <summary>
    /// Each edge loop is tessellated into local-plane points. The first loop handled while
    /// CoePoints is still null becomes the outline, and every later loop is appended to the flat
    /// hole list.
    /// </summary>
    public bool SetEntity(Face f, Document document)
    {
        Pts = [];
        CoeHolePoints = [];
        CoeHolePointEndIndices = [];
        XYZ normal = f.ComputeNormal(UV.Zero).Normalize();
        Transform? tLocal = null, tLCS = null, tGlobal = null, tZero = null;
        double angle = 0;
        XYZ? a = null, o = null;

        foreach (CurveLoop cLoop in f.GetEdgesAsCurveLoops())
        {
            // Counts curves in the loop so that only the last curve adds its end point.
            int i = 0;
            if (tLocal is not null)
            {
                Origin = o;
                Axis = a;
                Angle = angle;
            }
            Pts = [];
            foreach (Curve c in cLoop)
            {
                List<XYZ> tessellation = [];
                tessellation.AddRange(c.Tessellate());		//new API 2014
                // Each curve adds every tessellation point except its last, which is the next
                // curve's start. The last curve also adds its final point, closing the loop; four
                // straight edges give 4 + 1 = 5 points, with the last repeating the first.
                for (int j = 0; j < tessellation.Count - 1; j++)
                {
                    XYZ start = c.GetStartPoint();
                    XYZ end = c.GetLastPoint();
                    // Called for every point with the current curve's end points; whatever the ref
                    // variables hold after the final call becomes Origin, Axis and Angle.
                    Utilities.GetTransform(normal, ref tLocal, ref tLCS, ref tGlobal, ref tZero, ref angle, ref a, ref o, start, end);
                    Pts.Add(Utilities.TransformPoint(tLCS, tZero, tessellation[j]));

                }
                if (i == cLoop.Count() - 1)
                {
                    Pts.Add(Utilities.TransformPoint(tLCS, tZero, tessellation.Last()));
                }
                i++;
            }
            Origin = o;
            Axis = a;
            Angle = angle;
            // Brings every loop to a counter-clockwise order about the face normal before it is
            // stored.
            if (!cLoop.IsCounterclockwise(normal))
            {
                Pts.Reverse();
            }
            if (CoePoints == null) //if it is an outer loop
            {
                CoePoints = new Point2D[Pts.Count];
                for (int j = 0; j < Pts.Count; j++)
                {
                    CoePoints[j] = new Point2D(Pts[j].X.ApiToM(), Pts[j].Y.ApiToM());
                }
            }
            else //if it is a hole
            {
                // Holes on a face whose normal Z compares equal to -1 are reversed a second time.
                if (normal.Z.EQ(-1)) //reverse orientation if it is a downward face
                {
                    Pts.Reverse();
                }
                for (int j = 0; j < Pts.Count; j++)
                {
                    CoeHolePoints.Add(new Point2D(Pts[j].X.ApiToM(), Pts[j].Y.ApiToM()));
                }
                // The running count is stored, so holes of 5 and 4 points give end indices [5, 9].
                CoeHolePointEndIndices.Add(CoeHolePoints.Count.ToInt()); //mark the last index
            }
        }
        CoePose = new Quaternion(Axis.ToVector3D(), Angle);
        CoeOrigin = Origin.ToPoint3D();
        return CoePoints.Any();
    }



    #endregion
    #region Import
    /// <summary>
    /// Reads five parameters in a fixed order: outline, origin, pose, hole points, hole end
    /// indices. Exceptions are caught and their message is stored in Error.
    /// </summary>
    public override void Import(Document doc, GeometricObj entity)
    {
        try
        {

            CoePoints = entity._Parameters[0].ToPoints2D();
            CoeOrigin = entity._Parameters[1].ToPoint3D();
            CoePose = entity._Parameters[2].ToQuaternion();
            CoeHolePoints = entity._Parameters[3].ToPoints2D().ToList();
            CoeHolePointEndIndices = entity._Parameters[4].ToIntArray().ToList();
            int index = 1;
            Pts = [];
            foreach (Point2D point in CoePoints)
            {
                double x = point.X.MToApi(), y = point.Y.MToApi();
                XYZ newPoint = new(x, y, 0);
                // A point is kept only if no nearly equal point is already present, or if it is
                // the last one. For [A, B, C, A] this keeps A, B and C, then the final A (index 4
                // equals the count 4), which keeps the loop closed.
                if (Pts.FirstOrDefault(p => p.IsAlmostEqualTo(newPoint)) is null || index == CoePoints.Count())
                {
                    AddIfLongEnough(doc.Application.ShortCurveTolerance, newPoint, Pts.LastOrDefault());
                }
                index++;
            }
            Origin = CoeOrigin.ToXYZ();
            Axis = CoePose.Axis.ToXYZ();
            Angle = CoePose.Angle;
            Rotation = Transform.CreateRotation(Axis, Angle);
            ElementId? cat = new(BuiltInCategory.OST_GenericModel);
            DsObj = Generic.DSCreateElement(doc, cat, "GARROLOR COE", "COEImporter");
            // Without holes the Error-reporting overload is used, and a non-empty Error returns
            // before Entity is set or the patch is placed.
            if (CoeHolePoints.Count == 0)
            {
                DsObj.SetShape(Generic.CreatePlanarPatch(doc, Pts, ref Error));
                if (!Error.IsEmpty())
                {
                    return;
                }
            }
            else
            {
                HolePoints = [];
                List<XYZ> subHole = [];
                for (int i = 0; i < CoeHolePoints.Count; i++)
                {
                    double x = CoeHolePoints[i].X.MToApi(), y = CoeHolePoints[i].Y.MToApi();
                    XYZ? newPoint = new(x, y, 0);
                    subHole.Add(newPoint);
                    // End indices are 1-based counts, so with [5, 9] points 0 to 4 form the first
                    // hole and 5 to 8 the second; points after the last end index are not added to
                    // any hole.
                    if (!CoeHolePointEndIndices.Contains(i + 1))
                    {
                        continue;
                    }
                    HolePoints.Add(subHole);
                    subHole = [];
                }
                DsObj.SetShape(Generic.CreatePlanarPatch(doc, Pts, HolePoints));
            }
            Entity = DsObj;
            //Create the rotation axis and rotate+move the patch
            Line axisLine = Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis);
            ElementTransformUtils.RotateElement(doc, DsObj.Id, axisLine, Angle);
            ElementTransformUtils.MoveElement(doc, DsObj.Id, Origin);
        }
        catch (Exception e)
        {
            Error = string.Format("PlanarPatch: {0}".Translate(), e.Message);
            return;
        }
    }

    /// <summary>
    /// The first point is always added; each later point only when its distance to the previous
    /// kept point is at least the tolerance.
    /// </summary>
    private void AddIfLongEnough(double tolerance, XYZ newPoint, XYZ? prevPoint)
    {
        if (prevPoint is null)
        {
            Pts.Add(newPoint);
            return;
        }
        if (!newPoint.DistanceTo(prevPoint).GT_EQ(tolerance))
        {
            return;
        }
        Pts.Add(newPoint);
    }
    #endregion
    internal void DoNotAddToModelSpace() => Level = -1;

    /// <summary>
    /// Accepts the element only when its geometry holds exactly one Mesh; zero or several meshes
    /// return false before SetFaces runs.
    /// </summary>
    public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
    {
        Entity = entity;
        Options geometryExportOptions = Utilities.GetGeometryExportOptions(detailLevel);
        GeometryElement? geomElement = entity.get_Geometry(geometryExportOptions);
        int meshCount = 0;
        foreach (GeometryObject? geomObject in geomElement.GetGeometryEnumerable())
        {
            if (geomObject is not Mesh)
            {
                continue;
            }
            meshCount++;
        }
        if (meshCount != 1)
        {
            return false;
        }
        SetFaces(detailLevel);
        return true;
    }

    public override string GetModelName() => nameof(PlanarPatchModel);
}
