/*
 * Exercises the shape classes' geometry: transforms, bounding boxes, splitting into parts,
 * cloning, planes and distance queries. Each expected value is worked out by hand from the inputs,
 * so each assertion checks one rule of a shape, such as sizes scaling with the transform or a
 * cached box keeping step with it. Points are compared with an absolute tolerance of 1e-9.
 */
using System;
using System.Linq;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
using Xunit;

namespace SelviZa.Tests
{
    public class GeometryTests
    {
        private static readonly Quaternion QuarterTurnZ = new Quaternion(Vector3D.ZAxis, Math.PI / 2);

        /// <summary>
        /// Worked example: (1, 0, 0) turns to (0, 1, 0), scales to (0, 2, 0) and moves to (10, 2,
        /// 0), the box origin expected below.
        /// </summary>
        private static CmTransform MoveTurnScale()
        {
            // Applied right to left: turn 90° about Z, scale 2, then move by (10, 0, 0).
            return new CmTransform(new Vector3D(10, 0, 0)) * new CmTransform(2.0) * new CmTransform(QuarterTurnZ);
        }

        private static void Near(Point3D expected, Point3D actual)
        {
            // The message prints both points, so a failure shows how far apart they are.
            Assert.True(expected.EqualsWithinAbsoluteTolerance(actual, 1e-9), expected + " != " + actual);
        }

        [Fact]
        public void BoxIsTransformedAndBounded()
        {
            CmRectangularBox box = new CmRectangularBox(new Point3D(1, 0, 0), new Quaternion(), new Vector3D(2, 4, 6));
            box.TransformBy(MoveTurnScale());

            Near(new Point3D(10, 2, 0), box.Origin);
            // Sizes double with the scale, while the quarter turn carries the box's X axis onto Y.
            Assert.True(box.Size.EqualsWithinAbsoluteTolerance(new Vector3D(4, 8, 12), 1e-9));
            Assert.True(box.XAxis.EqualsWithinAbsoluteTolerance(Vector3D.YAxis, 1e-9));

            // The origin is the box centre: local X (size 4) now runs along Y, giving 2 ± 2; local
            // Y (size 8) runs along -X, giving 10 ± 4; Z gives 0 ± 6. The bounds are therefore (6,
            // 0, -6) to (14, 4, 6).
            Assert.True(box.GetBoundingBox(out CmBbox3d bounds));
            Near(new Point3D(6, 0, -6), bounds.MinCorner);
            Near(new Point3D(14, 4, 6), bounds.MaxCorner);
        }

        [Fact]
        public void PipeShapesScaleTheirSizes()
        {
            CmTorus torus = new CmTorus(Point3D.Origin, new Quaternion(), 1, 5, 0);
            CmReducer reducer = new CmReducer(Point3D.Origin, new Point3D(0, 0, 4), Vector3D.ZAxis, 2, 1);
            CmReducingElbow elbow = new CmReducingElbow(Point3D.Origin, new Quaternion(), 1, 0.5, 4, Math.PI / 2, 0);
            foreach (CmGeometricObj shape in new CmGeometricObj[] { torus, reducer, elbow })
                shape.TransformBy(MoveTurnScale());

            // Radii scale by 2: torus 1 → 2 and 5 → 10; the reducer top (0, 0, 4) is unchanged by
            // the turn, scales to (0, 0, 8) and moves to (10, 0, 8).
            Assert.Equal(2.0, torus.MinorRadius, 9);
            Assert.Equal(10.0, torus.MajorRadius, 9);
            Near(new Point3D(10, 0, 8), reducer.Top);
            Assert.Equal(8.0, reducer.Height, 9);
            // The reducing elbow's second radius 0.5 and bend radius 4 both double.
            Assert.Equal(1.0, elbow.MinorRadius2, 9);
            Assert.Equal(8.0, elbow.MajorRadius, 9);
        }

        [Fact]
        public void CurvedShapesAreBounded()
        {
            Assert.True(new CmTorus(new Point3D(1, 1, 1), new Quaternion(), 1, 5, 0).GetBoundingBox(out CmBbox3d torus));
            // A torus centred at (1, 1, 1) with ring radius 5 and tube radius 1 reaches 1 ± 6 in X
            // and Y and 1 ± 1 in Z.
            Near(new Point3D(-5, -5, 0), torus.MinCorner);
            Near(new Point3D(7, 7, 2), torus.MaxCorner);

            Assert.True(new CmSphere(new Point3D(1, 2, 3), 2).GetBoundingBox(out CmBbox3d sphere));
            // A sphere of radius 2 at (1, 2, 3) reaches 2 below each coordinate.
            Near(new Point3D(-1, 0, 1), sphere.MinCorner);

            Assert.True(new CmReducer(Point3D.Origin, new Point3D(0, 0, 4), Vector3D.ZAxis, 2, 1).GetBoundingBox(out CmBbox3d reducer));
            // The reducer's box uses its larger radius, 2, over the full height from 0 to 4.
            Near(new Point3D(-2, -2, 0), reducer.MinCorner);
            Near(new Point3D(2, 2, 4), reducer.MaxCorner);
        }

        [Fact]
        public void TeeExplodesIntoRunAndBranch()
        {
            CmTee tee = new CmTee(Point3D.Origin, new Quaternion(), 1, 0.5, 6, 3);
            var parts = tee.Explode().Cast<CmCylinder>().ToList();
            Assert.Equal(2, parts.Count);
            // The run is centred on the tee origin, 6 long along Z from z = -3 to 3, and the
            // branch of length 3 leaves along X.
            Near(new Point3D(0, 0, -3), parts[0].Origin);
            Assert.Equal(6.0, parts[0].Height, 9);
            Assert.Equal(3.0, parts[1].Height, 9);
            Assert.True(parts[1].ZAxis.EqualsWithinAbsoluteTolerance(Vector3D.XAxis, 1e-9));

            Assert.True(tee.GetBoundingBox(out CmBbox3d bounds));
            // The run's radius 1 gives ±1 in X and Y; the branch reaches x = 3, and its radius 0.5
            // stays within the run's ±1.
            Near(new Point3D(-1, -1, -3), bounds.MinCorner);
            Near(new Point3D(3, 1, 3), bounds.MaxCorner);
        }

        [Fact]
        public void CloneCopiesEveryNewShape()
        {
            CmGeometricObj[] shapes =
            {
                new CmRectangularBox(Point3D.Origin, new Quaternion(), new Vector3D(1)),
                new CmSphere(Point3D.Origin, 1), new CmTorus(Point3D.Origin, new Quaternion(), 1, 2, 0),
                new CmTee(Point3D.Origin, new Quaternion(), 1, 1, 4, 2),
                new CmReducer(Point3D.Origin, new Point3D(0, 0, 1), Vector3D.ZAxis, 1, 2),
                new CmReducingElbow(Point3D.Origin, new Quaternion(), 1, 2, 5, 1, 0),
                new CmPolyline3d(new[] { Point3D.Origin, new Point3D(1) }),
                new CmPlanarPolyline(Point3D.Origin, new Quaternion(), "SteelAngle", 4, 3, 1, 1),
                new CmStdShapeExtrusion(Point3D.Origin, new Quaternion(), "SteelTee", 5, 4, 3, 1, 1),
                new CmTriangularMesh(Point3D.Origin, new Point3DFloat[3], null, null, new[] { 0, 1, 2 }, null)
            };
            foreach (CmGeometricObj shape in shapes)
                Assert.IsType(shape.GetType(), shape.Clone());
        }

        [Fact]
        public void RangeBoxOfADiagonalPolylineFollowsIt()
        {
            CmPolyline3d line = new CmPolyline3d(new[] { Point3D.Origin, new Point3D(1, 1, 0), new Point3D(3, 3, 0) });
            Assert.True(line.GetRangeBox(out CmRectangularBox range));
            // The three points lie on one line from (0, 0, 0) to (3, 3, 0), so the box is centred
            // at (1.5, 1.5, 0), is √18 = 3√2 long along (1, 1, 0) and has no width.
            Near(new Point3D(1.5, 1.5, 0), range.Origin);
            Assert.Equal(Math.Sqrt(18), range.Size.X, 9);
            Assert.Equal(0.0, range.Size.Y, 9);
            Assert.True(range.XAxis.IsParallel(new Vector3D(1, 1, 0)));
        }

        [Fact]
        public void PlanesMapBetweenTwoAndThreeDimensions()
        {
            CmPlaneWBasis plane = new CmPlaneWBasis(new Point3D(0, 0, 2), Vector3D.ZAxis, new Vector3D(1, 1, 5));
            Point3D p = new Point3D(3, 1, 7);
            // The in-plane X direction is (1, 1, 5) flattened onto the plane, (1, 1, 0)/√2; p
            // minus the origin is (3, 1, 5), so local X = (3 + 1)/√2 = √8.
            Point2D local = plane.Project(p);
            Assert.Equal(Math.Sqrt(8), local.X, 9);
            // Mapping the local point back lands on the plane, dropping the 5 units by which p
            // sits above it; it is the same point ClosestPointTo returns.
            Near(new Point3D(3, 1, 2), plane.Point3d(local));
            Near(new Point3D(3, 1, 2), plane.ClosestPointTo(p));
            Assert.False(plane.IsOn(p));
            Assert.True(plane.IsOn(plane.ClosestPointTo(p)));

            CmPlanarPatch patch = new CmPlanarPatch(new[] { new Point3D(0, 0, 1), new Point3D(2, 0, 1), new Point3D(0, 2, 1) });
            // Three points at z = 1 give a normal along Z.
            Assert.True(patch.ZAxis.IsParallel(Vector3D.ZAxis));
        }

        [Fact]
        public void BoxesGrowFromEmpty()
        {
            CmBbox3d box = CmBbox3d.CreateEmptyBox();
            Assert.Equal(Vector3D.ZeroVector, box.Size);
            // An empty box contains no point, not even the origin.
            Assert.False(box.Contains(Point3D.Origin));
            // Adding a default box leaves this box unchanged: had it added the origin, the Z size
            // below would be 5, not 2.
            box.Add(new CmBbox3d());
            box.Add(new Point3D(1, 2, 3));
            box.Add(new Point3D(-1, 0, 5));
            // The points (1, 2, 3) and (-1, 0, 5) span (-1, 0, 3) to (1, 2, 5).
            Assert.Equal(new Vector3D(2, 2, 2), box.Size);
            Assert.Equal(box.MinCorner, box.Corners[0]);
            Assert.Equal(box.MaxCorner, box.Corners[6]);
            box.Inflate(new Vector3D(1));
            // Inflate grows each side by 1, to (-2, -1, 2)–(2, 3, 6); z = 6 lies on a face and
            // counts as inside, while z = 6.5 is outside.
            Assert.True(box.Contains(new Point3D(1.5, -0.5, 6)));
            Assert.False(box.Contains(new Point3D(0, 0, 6.5)));
        }

        [Fact]
        public void CachedBoxesFollowTheShape()
        {
            CmGeometricObj[] shapes =
            {
                new CmLine3d(Point3D.Origin, new Point3D(4, 0, 0)),
                new CmArc3d(Point3D.Origin, new Quaternion(), 2, Math.PI / 2),
                new CmEllipticArc3d(Point3D.Origin, new Quaternion(), 2, 1, 0, Math.PI / 2),
                new CmVertex(new Point3D(1, 2, 3)),
                new CmCylinder(1, 4, Point3D.Origin, Vector3D.ZAxis, CmCappableSurface.CapType.Disc),
                new CmElbow(Point3D.Origin, new Quaternion(), 1, 5, Math.PI / 2, 0),
                new CmPlanarPatch(new[] { new Point3D(0, 0, 1), new Point3D(2, 0, 1), new Point3D(0, 2, 1) })
            };
            foreach (CmGeometricObj shape in shapes)
            {
                // The interference test inflates the box it gets; a clone has no cached box.
                shape.IsInterfering(1, Point3D.Origin, out double distance);
                // The shape's box must still equal its clone's after the interference call, so the
                // inflation did not alter the shape's own box.
                Assert.True(shape.GetBoundingBox(out CmBbox3d box));
                Assert.True(shape.Clone().GetBoundingBox(out CmBbox3d fresh));
                Near(fresh.MinCorner, box.MinCorner);
                Near(fresh.MaxCorner, box.MaxCorner);

                // Moving by 10 along X must move the box by the same amount, so a box cached
                // before the move must not be returned.
                shape.TransformBy(new CmTransform(new Vector3D(10, 0, 0)));
                Assert.True(shape.GetBoundingBox(out CmBbox3d moved));
                Near(fresh.MinCorner + new Vector3D(10, 0, 0), moved.MinCorner);
                Near(fresh.MaxCorner + new Vector3D(10, 0, 0), moved.MaxCorner);
            }
        }

        [Fact]
        public void ConeAndElbowBoxesFitTheirShape()
        {
            // Axis (0.8, 0, 0.6): radius 2 at the origin, radius 1 at (4, 0, 3).
            Assert.True(new CmCone(Point3D.Origin, new Point3D(4, 0, 3), 2, 1).GetBoundingBox(out CmBbox3d cone));
            // Each end disc of radius r, tilted by the axis a, spans r·√(1 − a_i²) in coordinate
            // i. The factors are 0.6 in X, 1 in Y and 0.8 in Z, so the origin end gives ±1.2, ±2
            // and ±1.6, and the far end gives 4 ± 0.6, ±1 and 3 ± 0.8.
            Near(new Point3D(-1.2, -2, -1.6), cone.MinCorner);
            Near(new Point3D(4.6, 2, 3.8), cone.MaxCorner);

            // Swept from 45° to 135°: the arc passes the +Y extreme only.
            double c = Math.Cos(Math.PI / 4);
            CmElbow elbow = new CmElbow(Point3D.Origin, new Quaternion(Vector3D.ZAxis, Math.PI / 4), 1, 5, Math.PI / 2, 0);
            Assert.True(elbow.GetBoundingBox(out CmBbox3d bounds));
            // With centreline radius 5 and tube radius 1, the ends at 45° and 135° give x = ±6c at
            // the outer edge and y = 4c at the inner edge, the 90° point gives y = 6, and the tube
            // spans z = ±1.
            Near(new Point3D(-6 * c, 4 * c, -1), bounds.MinCorner);
            Near(new Point3D(6 * c, 6, 1), bounds.MaxCorner);
        }

        [Fact]
        public void OnlyShapesThatMeasureADistanceInterfere()
        {
            CmRectangularBox box = new CmRectangularBox(Point3D.Origin, new Quaternion(), new Vector3D(2, 2, 2));
            // The box reports no interference even though the point lies inside it.
            Assert.False(box.IsInterfering(0, new Point3D(0.9, 0.9, 0.9), out double distance));
            CmCylinder solid = new CmCylinder(2, 4, Point3D.Origin, Vector3D.ZAxis, CmCappableSurface.CapType.Disc);
            // Radius 2 and height 4 along Z: the point on the axis at mid-height is 2 from the
            // side and from both caps, and inside, so the distance is -2.
            Assert.True(solid.IsInterfering(0, new Point3D(0, 0, 2), out distance));
            Assert.Equal(-2.0, distance, 9);
        }

        [Fact]
        public void ArcThroughAHalfCircleSweepsHalfATurn()
        {
            CmArc3d arc = new CmArc3d(new Point3D(0.3, 0, 0), new Point3D(0.4, 0.1, 0), new Point3D(0.5, 0, 0));
            // The three points lie on a circle centred at (0.4, 0, 0) with radius 0.1, with the
            // middle point on top, so the arc sweeps π and ends at the third point.
            Assert.Equal(Math.PI, arc.SweepAngle, 9);
            Near(new Point3D(0.5, 0, 0), arc.GetEndPoint());
        }

        [Fact]
        public void PatchOfNearlyCoplanarPointsLiesOnItsBestFitPlane()
        {
            CmPlanarPatch patch = new CmPlanarPatch(new[] { Point3D.Origin, new Point3D(4, 0, 0.3), new Point3D(4, 3, 0), new Point3D(0, 3, 0.3) });
            Assert.True(patch.ZAxis.IsParallel(Vector3D.ZAxis));
            // Two corners are raised by 0.3, so the best-fit plane is z = 0.15, and vertex 1 at
            // (4, 0, 0.3) is moved down onto it.
            Near(new Point3D(4, 0, 0.15), patch.Vertex(1));
        }
    }
}
