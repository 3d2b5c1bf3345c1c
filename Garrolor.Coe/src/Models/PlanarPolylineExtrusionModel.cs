/*
 * Exports a planar face as a local 2D outline with holes, an origin, a pose and a height, and
 * imports such data as an extruded solid. Export walks the face's edge loops in the same way as
 * the planar patch export and converts the given height to metres. Import reads the profile,
 * origin and pose from a nested geometric object and the height and direction from the outer one.
 * It extrudes only the outline along the negated direction, wraps the solid in a Generic Model
 * DirectShape, then rotates and moves it into place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;

namespace Garrolor.Coe.Models;
public class PlanarPolylineExtrusionModel : GeometryModel
{
    public DirectShape Extrusion { get; set; }

    public GeometricObj? CoeGeometricObject { get; set; }

    public Point2D[]? CoePoints { get; set; }

    public Point3D CoeOrigin { get; set; }

    public Quaternion? CoePose { get; set; }

    public double CoeHeight { get; set; }

    public Vector3D CoeDirection { get; set; }
    public int VertexCount => CoePoints?.Count() ?? 0;
    /// <summary>
    ///     List of outer hole points
    /// </summary>
    public List<Point2D>? CoeHolePoints { get; set; }
    /// <summary>
    ///     List of indices to mark the end of the inner hole points (the ones that remain after Revit
    ///     collapsed the inner points of the hole)
    /// </summary>
    public List<int>? CoeHolePointEndIndices { get; set; }
    public int HoleVertexCount => CoeHolePoints?.Count ?? 0;
    private List<XYZ>? Points { get; set; }

    private XYZ? Origin { get; set; }

    private XYZ? Axis { get; set; }

    private double Angle { get; set; }

    private double Height { get; set; }

    private XYZ? Direction { get; set; }

    public PlanarPolylineExtrusionModel()
    { }

    #region Export
    /// <summary>
    /// Builds the outline from the first loop handled while CoePoints is null and appends later
    /// loops to the flat hole list; CoeDirection is not set here.
    /// </summary>
    public bool SetEntity(Document doc, Face face, double height)
    {
        Points = [];
        CoeHolePoints = [];
        CoeHolePointEndIndices = [];
        XYZ normal = face.ComputeNormal(UV.Zero).Normalize();
        Transform? tLocal = null, tLCS = null, tGlobal = null, tZero = null;
        double angle = 0;
        XYZ? a = null, o = null;
        foreach (CurveLoop cLoop in face.GetEdgesAsCurveLoops())
        {
            int i = 0;
            if (tLocal is not null)
            {
                Origin = o;
                Axis = a;
                Angle = angle;
            }
            Points = [];
            foreach (Curve c in cLoop)
            {
                List<XYZ> tessellation = [];
                tessellation.AddRange(c.Tessellate());        //new API 2014
                // Every point except each curve's last is added, and the last curve adds its final
                // point, so the loop ends on a repeat of its start.
                for (int j = 0; j < tessellation.Count - 1; j++)
                {
                    XYZ start = c.GetStartPoint();
                    XYZ end = c.GetLastPoint();
                    Utilities.GetTransform(normal, ref tLocal, ref tLCS, ref tGlobal, ref tZero, ref angle, ref a, ref o, start, end);
                    Points.Add(Utilities.TransformPoint(tLCS, tZero, tessellation[j]));

                }
                if (i == cLoop.Count() - 1)
                {
                    Points.Add(Utilities.TransformPoint(tLCS, tZero, tessellation.Last()));
                }
                i++;
            }
            Origin = o;
            Axis = a;
            Angle = angle;
            // Pose and origin are rewritten after every loop, so the values left by the last loop
            // are the ones kept.
            CoePose = new Quaternion(Axis.ToVector3D(), Angle);
            CoeOrigin = Origin.ToPoint3D();

            if (!cLoop.IsCounterclockwise(normal))
            {
                Points.Reverse();
            }
            if (CoePoints == null) //if it is an outer loop
            {
                CoePoints = new Point2D[Points.Count];
                for (int j = 0; j < Points.Count; j++)
                {
                    CoePoints[j] = new Point2D(Points[j].X.ApiToM(), Points[j].Y.ApiToM());
                }
            }
            else //if it is a hole
            {
                // Holes on a face whose normal Z compares equal to -1 are reversed a second time,
                // after the counter-clockwise step.
                if (normal.Z.EQ(-1)) //reverse orientation if it is a downward face
                {
                    Points.Reverse();
                }
                for (int j = 0; j < Points.Count; j++)
                {
                    CoeHolePoints.Add(new Point2D(Points[j].X.ApiToM(), Points[j].Y.ApiToM()));
                }
                // A running count marks each hole's end; holes of 6 and 4 points give [6, 10].
                CoeHolePointEndIndices.Add(CoeHolePoints.Count.ToInt()); //mark the last index
            }
        }
        // The height arrives in API units and is stored in metres.
        CoeHeight = height.ApiToM();
        return CoePoints.Any();
    }



    #endregion

    #region Import
    /// <summary>
    /// Expects parameter 0 to be a geometric object whose parameters 0 to 2 are the outline, origin
    /// and pose; parameter 1 is the height in metres and parameter 2 is the direction. Exceptions
    /// are stored in Error.
    /// </summary>
    public override void Import(Document doc, GeometricObj entity)
    {
        try
        {
            CoeGeometricObject = entity._Parameters[0].ToGeometricObject();
            CoePoints = CoeGeometricObject._Parameters[0].ToPoint2DArray();
            CoeOrigin = CoeGeometricObject._Parameters[1].ToPoint3D();
            CoePose = CoeGeometricObject._Parameters[2].ToQuaternion();
            CoeHeight = entity._Parameters[1].ToDouble();
            CoeDirection = entity._Parameters[2].ToVector3D();
            Points = CoePoints.Get2DProfile();
            Origin = CoeOrigin.ToXYZ();
            Axis = CoePose.Axis.ToXYZ();
            Angle = CoePose.Angle;
            Height = CoeHeight.MToApi();
            // The extrusion runs opposite to the stored direction because the direction is negated
            // here.
            Direction = CoeDirection.ToXYZ().Negate();


            List<Solid> newSolids = [];
            newSolids.Add(Generic.CreateExtrustion(doc, Points, Direction, Height));
            Extrusion = Generic.CreateDirectShape(doc, newSolids, BuiltInCategory.OST_GenericModel, "GARROLOR COE", "COEImporter");
            Entity = Extrusion;

            //Create the rotation axis and rotate+move the patch
            Line axisLine = Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis);
            ElementTransformUtils.RotateElement(doc, Extrusion.Id, axisLine, Angle);
            ElementTransformUtils.MoveElement(doc, Extrusion.Id, Origin);
            return;
        }
        catch (Exception e)
        {
            Error = string.Format("PlanarPolylineExtrusion: {0}".Translate(), e.Message);
            return;
        }
    }
    #endregion
}
