/*
 * Projects curves onto a horizontal plane at a level's elevation and creates model curves for them
 * on a sketch plane built once in the constructor. GetProjectionCurves picks a builder by curve
 * type: lines are projected by their endpoints, arcs are rebuilt through three projected
 * tessellation points, and ellipses are rebuilt from a projected center and axis end points. Any
 * other curve type is skipped. Closed arcs and full ellipses are split into two halves, because a
 * three-point arc needs distinct ends.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx.Utils
{
    internal class ModelCurveCreator
    {
        private readonly Document _document;
        private readonly IEnumerable<Curve> _curves;
        private readonly Plane _planeToProjectOn;
        private readonly SketchPlane _sketch;

        public ModelCurveCreator(Document document, IEnumerable<Curve> curves, Level projectionLevel)
        {
            _document = document;
            _curves = curves;
            // The elevation is read from the level fetched again by its Id, and the plane passes
            // through (0, 0, elevation) with normal Z.
            var elevation = Util.GetLevel(_document, projectionLevel.Id).Elevation;
            _planeToProjectOn = RevitVerUtil.CreatePlane(_document, XYZ.BasisZ,
                new XYZ(0, 0, elevation));
            // Creating the sketch plane adds an element, so the constructor must run inside an
            // open transaction, as must later calls that create model curves.
            _sketch = SketchPlane.Create(_document, _planeToProjectOn);
        }

        public IEnumerable<ModelCurve> GetProjectionCurves()
        {
            var curves = new List<ModelCurve>();
            foreach (var curve in _curves)
            {
                // Arc and Ellipse are tested before Line, and a curve of any other type adds
                // nothing to the result.
                if (curve is Arc arc)
                {
                    curves.AddRange(CreateArcModelCurves(arc));
                }
                else if (curve is Ellipse ellipse)
                {
                    curves.AddRange(CreateEllipseModelCurves(ellipse));
                }
                else if (curve is Line line)
                {
                    curves.Add(CreateLineModelCurve(line));
                }
            }

            return curves;
        }

        private ModelCurve CreateLineModelCurve(Line line)
        {
            // A line along Z projects to a single point, which Line.CreateBound rejects with an
            // exception.
            var resultLine =
                Line.CreateBound(RevitUtil.ProjectOnto(_planeToProjectOn, line.GetEndPoint(0)),
                RevitUtil.ProjectOnto(_planeToProjectOn, line.GetEndPoint(1)));
            return _document.Create.NewModelCurve(resultLine, _sketch);
        }

        private IEnumerable<ModelCurve> CreateArcModelCurves(Arc arc)
        {
            var curves = new List<ModelCurve>();
            var tessellation = arc.Tessellate();
            // Matching first and last tessellation points mean a full circle; with 9 points mid is
            // 4, giving one half from index 0 to 4 through index 2 and the other from 4 back to 0
            // through index 6.
            if (tessellation[0].IsAlmostEqualTo(tessellation[tessellation.Count - 1]))
            {
                var mid = tessellation.Count / 2;
                curves.Add(CreateArcModelCurve(tessellation[0], tessellation[mid], tessellation[mid - (mid / 2)]));
                curves.Add(CreateArcModelCurve(tessellation[mid], tessellation[0], tessellation[mid + (mid / 2)]));
            }
            else
            {
                // An open arc keeps its ends and passes through the middle tessellation point,
                // index 2 of 5.
                curves.Add(CreateArcModelCurve(tessellation[0], tessellation[tessellation.Count - 1], tessellation[tessellation.Count / 2]));
            }

            return curves;
        }

        private IEnumerable<ModelCurve> CreateEllipseModelCurves(Ellipse ellipse)
        {
            var curves = new List<ModelCurve>();
            // Radii are later recomputed from these projected points, so a tilted ellipse is
            // flattened to its footprint on the plane.
            var centerPoint = RevitUtil.ProjectOnto(_planeToProjectOn, ellipse.Center);
            var xPoint = RevitUtil.ProjectOnto(_planeToProjectOn, ellipse.Center + ellipse.XDirection * ellipse.RadiusX);
            var yPoint = RevitUtil.ProjectOnto(_planeToProjectOn, ellipse.Center + ellipse.YDirection * ellipse.RadiusY);

            // A bound ellipse keeps its own parameter range and an unbound one runs from 0 to 2PI.
            // A closed range is split into two halves at its middle parameter.
            var startParameter = ellipse.IsBound ? ellipse.GetEndParameter(0) : 0;
            var endParameter = ellipse.IsBound ? ellipse.GetEndParameter(1) : 2 * System.Math.PI;
            // The 1e-9 margin lets a range numerically equal to 2PI count as full; an unbound
            // ellipse runs 0 to 2PI and splits at PI.
            if (endParameter - startParameter >= 2 * System.Math.PI - 1e-9)
            {
                var midParameter = (startParameter + endParameter) / 2;
                curves.Add(CreateEllipseModelCurve(centerPoint, xPoint, yPoint, startParameter, midParameter));
                curves.Add(CreateEllipseModelCurve(centerPoint, xPoint, yPoint, midParameter, endParameter));
            }
            else
            {
                curves.Add(CreateEllipseModelCurve(centerPoint, xPoint, yPoint, startParameter, endParameter));
            }

            return curves;
        }

        private ModelCurve CreateEllipseModelCurve(XYZ centerPoint, XYZ xPoint, XYZ yPoint, double startAngle, double endAngle)
        {
            // The original parameter range is reused with the projected radii and normalized
            // projected axis directions.
            var ellipse = Autodesk.Revit.DB.Ellipse.CreateCurve(
                centerPoint,
                centerPoint.DistanceTo(xPoint),
                centerPoint.DistanceTo(yPoint),
                (xPoint - centerPoint).Normalize(),
                (yPoint - centerPoint).Normalize(),
                startAngle, endAngle);
            return _document.Create.NewModelCurve(ellipse, _sketch);
        }

        private ModelCurve CreateArcModelCurve(XYZ firstEndPoint, XYZ secondEndPoint, XYZ pointOnArc)
        {
            // All three points are projected here, since the arc builders pass unprojected
            // tessellation points.
            var arc = Arc.Create(RevitUtil.ProjectOnto(_planeToProjectOn, firstEndPoint),
                RevitUtil.ProjectOnto(_planeToProjectOn, secondEndPoint), RevitUtil.ProjectOnto(_planeToProjectOn, pointOnArc));
            return _document.Create.NewModelCurve(arc, _sketch);
        }
    }
}
