/*
 * Tests that build Cm geometry objects, tessellate them through CmTesselationSet.Create, and
 * compare vertices, bounding boxes and face counts with values worked out from each shape's
 * dimensions. Two helpers gather the triangle-tessellation vertices and measure distance to a ring
 * around the Z axis. Later tests cover meshes, pick cones hitting line tessellations, and a
 * camera's world-to-screen mapping. Each test builds its own objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.GeomFacet;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
using Xunit;

namespace SelviZa.Tests
{
    public class TessellationTests
    {
        /// <summary>
        /// Vertices of every surface tesselation, all levels of detail.
        /// </summary>
        private static IEnumerable<Point3D> Vertices(ICmTesselationSet set)
        {
            // Non-triangle tessellations, such as the line tessellation used by the pick tests,
            // add nothing. The query is lazy, so each enumeration runs again over the set.
            return set.Tesselations.OfType<CmTriTesselation>().SelectMany(t => Enumerable.Range(0, t.VertexCount).Select(t.GetVertex));
        }

        /// <summary>
        /// Distance from p to the circle of the given radius around the Z axis at the origin.
        /// </summary>
        private static double DistanceToRing(Point3D p, double radius)
        {
            // r is the distance from the Z axis; the result is the distance to the circle of that
            // radius in the z = 0 plane. For (6,0,0) and radius 5, r = 6, giving 1; for (5,0,1),
            // it gives 1 as well.
            double r = Math.Sqrt(p.X * p.X + p.Y * p.Y);
            return Math.Sqrt((r - radius) * (r - radius) + p.Z * p.Z);
        }

        [Fact]
        public void SphereTessellatesOntoItsSurface()
        {
            CmSphere sphere = new CmSphere(new Point3D(1, 2, 3), 2);
            var set = CmTesselationSet.Create(sphere);
            Assert.NotEmpty(Vertices(set));
            Assert.All(Vertices(set), p => Assert.Equal(2.0, (p - sphere.Origin).Length, 9));
            // The lowest corner is the centre (1,2,3) minus the radius 2 on each axis.
            Assert.True(set.BBox.MinCorner.EqualsWithinAbsoluteTolerance(new Point3D(-1, 0, 1), 1e-9));
        }

        [Fact]
        public void SmoothElbowTessellatesOntoTheTorus()
        {
            // The assertions treat 1 as the tube radius around a ring of radius 5, swept a quarter
            // turn; the mitered test passes 3 in the last place instead of 0.
            CmElbow elbow = new CmElbow(Point3D.Origin, new Quaternion(), 1, 5, Math.PI / 2, 0);
            // Vertices on the ring circle itself are the centre line and are dropped.
            var rings = Vertices(CmTesselationSet.Create(elbow)).Where(p => Math.Abs(DistanceToRing(p, 5)) > 1e-6).ToList();
            // Ring vertices lie on the tube; the centre line (on the ring circle) is skipped.
            Assert.NotEmpty(rings);
            Assert.All(rings, p => Assert.Equal(1.0, DistanceToRing(p, 5), 9));
            // A quarter turn from the X axis keeps every tube vertex in the X ≥ 0, Y ≥ 0 quadrant,
            // with 1e-9 of slack.
            Assert.All(rings, p => Assert.True(p.X > -1e-9 && p.Y > -1e-9));
        }

        [Fact]
        public void ReducingElbowNarrowsAlongItsSweep()
        {
            CmReducingElbow elbow = new CmReducingElbow(Point3D.Origin, new Quaternion(), 1, 0.5, 5, Math.PI / 2, 0);
            var points = Vertices(CmTesselationSet.Create(elbow)).ToList();
            // The start ring lies in the XZ plane, the end ring in the YZ plane.
            var start = points.Where(p => Math.Abs(p.Y) < 1e-9 && p.X > 0).ToList();
            // The start ring is the positive-X half of the XZ plane; the end ring is the
            // positive-Y half of the YZ plane.
            var end = points.Where(p => Math.Abs(p.X) < 1e-9 && p.Y > 0).ToList();
            // Only one vertex per ring must match, so a start vertex at (6,0,0) already passes
            // with tube radius 1.
            Assert.Contains(start, p => Math.Abs(DistanceToRing(p, 5) - 1.0) < 1e-9);
            Assert.Contains(end, p => Math.Abs(DistanceToRing(p, 5) - 0.5) < 1e-9);
        }

        [Fact]
        public void MiteredElbowSegmentsAreStraightCylinders()
        {
            CmElbow elbow = new CmElbow(Point3D.Origin, new Quaternion(), 1, 5, Math.PI / 2, 3);
            var set = CmTesselationSet.Create(elbow);
            // Four points on the radius-5 ring at 0, π/6, π/3 and π/2 split the quarter turn into
            // three equal chords.
            var centers = Enumerable.Range(0, 4).Select(k => new Point3D(5 * Math.Cos(k * Math.PI / 6), 5 * Math.Sin(k * Math.PI / 6), 0)).ToArray();
            foreach (Point3D p in Vertices(set).Where(p => DistanceToRing(p, 5) > 1e-6))
            {
                // Each vertex is on the cylinder of one segment (radius 1 around its chord).
                double best = Enumerable.Range(0, 3).Min(i =>
                {
                    Vector3D axis = (centers[i + 1] - centers[i]).UnitVector();
                    Vector3D v = p - centers[i];
                    // This is the distance to the infinite line through chord i, not clamped to
                    // the chord; the minimum over the three chords must be 1.
                    return Math.Abs((v - v.Dot(axis) * axis).Length - 1.0);
                });
                Assert.True(best < 1e-9);
            }
        }

        [Fact]
        public void CylinderCapsCloseItsEnds()
        {
            CmCylinder cylinder = new CmCylinder(Point3D.Origin, new Point3D(0, 0, 4), 1);
            cylinder.Cap0 = CmCappableSurface.CapType.Disc;
            cylinder.Cap1 = CmCappableSurface.CapType.Hemispheric;
            var points = Vertices(CmTesselationSet.Create(cylinder)).ToList();
            // The hemispheric top cap peaks at z = 4 + radius 1 = 5.
            Assert.Contains(points, p => p.EqualsWithinAbsoluteTolerance(new Point3D(0, 0, 5), 1e-9));
            Assert.All(points.Where(p => p.Z > 4 + 1e-9), p => Assert.Equal(1.0, (p - new Point3D(0, 0, 4)).Length, 9));
            // The disc cap at z = 0 is flat, so nothing lies below it.
            Assert.DoesNotContain(points, p => p.Z < -1e-9);
        }

        [Fact]
        public void SemiEllipticCapRisesHalfItsRadius()
        {
            CmCone cone = new CmCone(Point3D.Origin, new Point3D(0, 0, 3), 2, 1);
            cone.Cap0 = CmCappableSurface.CapType.SemiElliptic;
            var points = Vertices(CmTesselationSet.Create(cone)).ToList();
            // The semi-elliptic cap on the z = 0 end reaches down to -1, half of 2.
            Assert.Equal(-1.0, points.Min(p => p.Z), 9);
        }

        /// <summary>
        /// Hands out a cylinder's cap surface (a CmDisk or a CmEllipticCap).
        /// </summary>
        private class CappedCylinder : CmCylinder
        {
            /// <summary>
            /// The tests read this as radius 1 and height 2 along Z, since the open box tops out at
            /// z = 2.
            /// </summary>
            public CappedCylinder(CapType cap) : base(1, 2, Point3D.Origin, Vector3D.ZAxis, cap) { }
            public CmSurface Cap(int index) { return GetCapAt(index); }
        }

        [Fact]
        public void CapSurfacesTessellateAsTheirBox()
        {
            // Cap 1 sits at z = 2 and its semi-elliptic dome rises 0.5, half the radius, to 2.5.
            var box = CmTesselationSet.Create(new CappedCylinder(CmCappableSurface.CapType.SemiElliptic).Cap(1)).BBox;
            Assert.True(box.MinCorner.EqualsWithinAbsoluteTolerance(new Point3D(-1, -1, 2), 1e-9));
            Assert.True(box.MaxCorner.EqualsWithinAbsoluteTolerance(new Point3D(1, 1, 2.5), 1e-9));
            var disc = CmTesselationSet.Create(new CappedCylinder(CmCappableSurface.CapType.Disc).Cap(1)).BBox;
            // A disc cap has zero thickness along Z.
            Assert.Equal(new Vector3D(2, 2, 0), disc.Size);
            Assert.True(disc.MinCorner.EqualsWithinAbsoluteTolerance(new Point3D(-1, -1, 2), 1e-9));
        }

        [Fact]
        public void CapBoxesFollowCapChangesAndMoves()
        {
            var cylinder = new CappedCylinder(CmCappableSurface.CapType.None);
            Assert.True(cylinder.GetBoundingBox(out CmBbox3d open));
            Assert.Equal(2.0, open.MaxCorner.Z, 9);
            cylinder.Cap1 = CmCappableSurface.CapType.SemiElliptic;
            Assert.True(cylinder.GetBoundingBox(out CmBbox3d capped));
            // Setting Cap1 after construction is enough for the next box query to include the
            // dome.
            Assert.Equal(2.5, capped.MaxCorner.Z, 9);

            CmSurface cap = cylinder.Cap(1);
            cap.TransformBy(new CmTransform(new Vector3D(5, 0, 0)));
            Assert.True(cap.GetBoundingBox(out CmBbox3d moved));
            // Translating the cap by 5 in X moves its lowest corner from (-1,-1,2) to (4,-1,2).
            Assert.True(moved.MinCorner.EqualsWithinAbsoluteTolerance(new Point3D(4, -1, 2), 1e-9), moved.MinCorner.ToString());
        }

        [Fact]
        public void SteelSectionsExtrudeToTheirSize()
        {
            foreach (string name in new[] { "SteelWideFlange", "SteelTee", "SteelChannel", "SteelRectangularTube", "SteelAngle", "SteelBar" })
            {
                CmStdShapeExtrusion beam = new CmStdShapeExtrusion(new Point3D(0, 0, 1), new Quaternion(), name, 10, 4, 3, 0.5, 0.25);
                // Substring(5) strips "Steel", so each SectionType name must equal the rest of the
                // string.
                Assert.Equal(name.Substring(5), beam.SectionType.ToString());
                var box = CmTesselationSet.Create(beam).BBox;
                // Every section fills the same box: 3 wide in X, 4 deep in Y, and extruded 10 from
                // z = 1 to 11.
                Assert.True(box.MinCorner.EqualsWithinAbsoluteTolerance(new Point3D(-1.5, -2, 1), 1e-9), name);
                Assert.True(box.MaxCorner.EqualsWithinAbsoluteTolerance(new Point3D(1.5, 2, 11), 1e-9), name);
            }
            Assert.Equal(CmStdShapeExtrusion.SteelShape.Rectangular, CmStdShapeExtrusion.SteelShapeFromName("Plate"));
            // The lower-case "angle" still resolves, and "Plate" maps to Rectangular.
            Assert.Equal(CmStdShapeExtrusion.SteelShape.Angle, CmStdShapeExtrusion.SteelShapeFromName("angle"));
        }

        [Fact]
        public void SteelSectionsCloseEverySide()
        {
            foreach (string name in new[] { "SteelWideFlange", "SteelTee", "SteelChannel", "SteelRectangularTube", "SteelAngle", "SteelBar" })
            {
                CmStdShapeExtrusion beam = new CmStdShapeExtrusion(Point3D.Origin, new Quaternion(), name, 10, 4, 3, 0.5, 0.25);
                var surface = CmTesselationSet.Create(beam).Tesselations.OfType<CmTriTesselation>().Single();
                // A side strip is a two-face quad whose first three vertices do not share one Z;
                // cap strips lie at a single Z and are left out.
                int sides = surface.TriStrips.Where(s => s.FaceCount == 2)
                    .Count(s => Math.Abs(surface[s[0]].Z - surface[s[1]].Z) + Math.Abs(surface[s[0]].Z - surface[s[2]].Z) > 1e-9);
                // The section needs one side quad per beam vertex for the sides to close.
                Assert.True(beam.VertexCount == sides, name + ": " + sides + " of " + beam.VertexCount + " sides");
            }
        }

        [Fact]
        public void SteelSectionOutlineIsClosedAndCounterClockwise()
        {
            CmPlanarPolyline outline = new CmPlanarPolyline(Point3D.Origin, new Quaternion(), "SteelWideFlange", 4, 3, 0.5, 0.25);
            // The expected 13 vertices go with IsClosed below.
            Assert.Equal(13, outline.VertexCount);
            Assert.True(outline.IsClosed);
            double area = 0;
            // The shoelace sum pairs each vertex with the next and adds no term from the last back
            // to the first; a positive result means counterclockwise.
            for (int i = 0; i + 1 < outline.VertexCount; i++)
                area += (outline[i].X * outline[i + 1].Y - outline[i + 1].X * outline[i].Y) / 2;
            // The flanges give 2 × 3 × 0.5 = 3 and the web (4 - 2 × 0.5) × 0.25 = 0.75, for 3.75.
            Assert.Equal(2 * 3 * 0.5 + 3 * 0.25, area, 9);
        }

        [Fact]
        public void MeshFacesComeFromStripsOrTriples()
        {
            Point3DFloat[] vertices = { new Point3DFloat(0, 0, 0), new Point3DFloat(1, 0, 0), new Point3DFloat(0, 1, 0), new Point3DFloat(1, 1, 0) };
            CmTriangularMesh strip = new CmTriangularMesh(new Point3D(5, 0, 0), vertices, null, null, new[] { 0, 1, 2, 3 }, new[] { 4 });
            Assert.Equal(2, strip.FaceCount);
            var faces = strip.TriFaces.ToList();
            // The strip's second triangle is stored as 2,1,3 rather than 1,2,3, swapping the order
            // on alternate triangles.
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, faces.SelectMany(f => new[] { f.v1, f.v2, f.v3 }));
            // Vertices are offsets from the mesh origin: (5,0,0) + (1,1,0) = (6,1,0).
            Assert.Equal(new Point3D(6, 1, 0), strip.Vertex(3));

            CmTriangularMesh triples = new CmTriangularMesh(Point3D.Origin, new List<Point3DFloat>(vertices), new List<int> { 0, 1, 2, 1, 3, 2 }, null);
            Assert.Equal(2, triples.FaceCount);
            // Tessellating the indexed mesh keeps its two faces.
            Assert.Equal(2, CmTesselationSet.Create(triples).Tesselations.OfType<CmTriTesselation>().Single().FaceCount);
        }

        [Fact]
        public void MeshTurnsItsVerticesWhenTransformed()
        {
            CmTriangularMesh mesh = new CmTriangularMesh(new Point3D(1, 0, 0), new[] { new Point3DFloat(1, 0, 0) }, null,
                new[] { new Vector3DFloat(1, 0, 0) }, new int[0], null);
            mesh.TransformBy(new CmTransform(new Quaternion(Vector3D.ZAxis, Math.PI / 2)));
            // The vertex is at (1,0,0) + (1,0,0) = (2,0,0) in world space; a quarter turn about Z
            // carries it to (0,2,0).
            Assert.True(mesh.Vertex(0).EqualsWithinAbsoluteTolerance(new Point3D(0, 2, 0), 1e-6));
            // The normal turns with the vertex, from X to Y.
            Assert.True(((Vector3D)mesh.Normals[0]).EqualsWithinAbsoluteTolerance(Vector3D.YAxis, 1e-6));
        }

        [Fact]
        public void PickConeHitsALineItCrosses()
        {
            var set = CmTesselationSet.Create(new CmLine3d(new Point3D(-1, 0, 0), new Point3D(1, 0, 0)));
            // The line tessellation is the first one that is not a triangle tessellation.
            var line = set.Tesselations.First(t => !(t is CmTriTesselation));
            CmPickCone cone = new CmPickCone(new Point3D(0.2, 0, 10), -Vector3D.ZAxis, 0.01);
            Assert.True(line.HitTest(cone, out Point3D hit));
            Assert.Equal(0.0, hit.Y, 9);
            // The cone with apex above x = 0.2 pointing down -Z crosses the line on y = 0; the
            // test accepts any X from 0 to 0.4.
            Assert.InRange(hit.X, 0.0, 0.4);

            CmPickCone away = new CmPickCone(new Point3D(0.2, 5, 10), -Vector3D.ZAxis, 0.01);
            Assert.False(line.HitTest(away, out hit));
            // A cylinder pick with radius 0.5 holds a point 0.4 off its axis even 13 units below
            // its start.
            Assert.True(CmPickCone.Cylinder(new Point3D(0, 0, 10), -Vector3D.ZAxis, 0.5).Contains(new Point3D(0.4, 0, -3)));
            // A point above the apex lies behind the cone and is not contained.
            Assert.False(cone.Contains(new Point3D(0.2, 0, 11)));
        }

        [Fact]
        public void PickConeIgnoresALineBehindIt()
        {
            var set = CmTesselationSet.Create(new CmLine3d(new Point3D(-1, 0, 20), new Point3D(1, 0, 20)));
            var line = set.Tesselations.First(t => !(t is CmTriTesselation));
            CmPickCone cone = new CmPickCone(new Point3D(0, 0, 10), -Vector3D.ZAxis, 0.01);
            // The line at z = 20 is above the apex at z = 10, behind a cone looking down -Z.
            Assert.False(line.HitTest(cone, out Point3D hit));
        }

        [Fact]
        public void CameraMapsWorldToScreen()
        {
            CmCamera camera = new CmCamera(new CmTransform(new Vector3D(100, 50, 0)) * new CmTransform(2.0));
            // The scale applies first: (1,3,7) becomes (2,6,14), then (102,56,14), and the screen
            // point keeps X and Y; translating first would give (202,106).
            Assert.Equal(new Point2D(102, 56), camera.WorldToScreen(new Point3D(1, 3, 7)));
        }
    }
}
