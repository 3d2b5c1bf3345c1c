using System;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using LA = SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Models
{
    /// <summary>
    /// A circular arc: a model arc of the document, or a COE CircularArc3d (pose, radius, and end
    /// angle from the pose's X axis, the start angle being 0).
    /// </summary>
    public class Arc3dModel : GeometryModel
    {
        public ModelCurve Curve { get; set; }
        public LA.Point3D CoeOrigin { get; set; }
        public LA.Quaternion CoePose { get; set; }
        public double CoeRadius { get; set; }
        public double CoeEndAngle { get; set; }

        public Arc3dModel()
        {
        }

        public void SetEntity(Element elem)
        {
            Curve = elem as ModelCurve;
            if (Curve?.GeometryCurve is Arc arc)
            {
                Entity = elem;
                // The pose's X axis points at the arc's start, so the arc runs from 0 to its sweep.
                XYZ xDir = (arc.GetEndPoint(0) - arc.Center).Normalize();
                XYZ yDir = arc.Normal.CrossProduct(xDir).Normalize();
                CoeOrigin = arc.Center.ToPoint3D();
                CoePose = Generic.CalculatePose(xDir.ToVector3D(), yDir.ToVector3D(), arc.Normal.ToVector3D());
                CoeRadius = arc.Radius.ApiToM();
                CoeEndAngle = arc.Length / arc.Radius;
            }
        }

        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                CoeOrigin = entity._Parameters[0].ToPoint3D();
                CoePose = entity._Parameters[1].ToQuaternion();
                CoeRadius = entity._Parameters[2].ToDouble();
                CoeEndAngle = entity._Parameters[3].ToDouble();

                XYZ origin = CoeOrigin.ToXYZ();
                Autodesk.Revit.DB.Transform rotation = Autodesk.Revit.DB.Transform.CreateRotation(CoePose.Axis.ToXYZ().Normalize(), CoePose.Angle);
                XYZ xDir = rotation.OfVector(XYZ.BasisX).Normalize();
                XYZ yDir = rotation.OfVector(XYZ.BasisY).Normalize();
                Arc arc = doc.CreateNewArc(origin, CoeRadius.MToApi(), 0, CoeEndAngle, xDir, yDir);
                SketchPlane sketchPlane = doc.CreateNewSketchPlane(Generic.CreatePlane(xDir, yDir, origin));
                Curve = doc.CreateModelCurve(arc, sketchPlane);
                Entity = Curve;
            }
            catch (Exception ex)
            {
                Error = string.Format("Arc: {0}".Translate(), ex.Message);
            }
        }

        public override string GetModelName()
        {
            return "Arc";
        }
    }
}
