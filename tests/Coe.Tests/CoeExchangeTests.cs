/*
 * Round-trips geometry through the COE exchange classes: WriteSample exports five entities and a
 * coordinate system with CmExportCoe, and the tests read them back with CmImportCoe or dump the
 * file with CoePrint. Every temp path comes from TempFile, which only records it so that Dispose
 * can delete it. File.Delete does nothing for a path that was never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelviZa.Coexchange;
using SelviZa.CycloneModel.Geometry;
using SelviZa.CycloneModel.Geometry.Exchange;
using SelviZa.LinearAlgebra;
using Xunit;

namespace Coe.Tests
{
    public class CoeExchangeTests : IDisposable
    {
        private readonly List<string> _Files = new List<string>();

        public void Dispose()
        {
            _Files.ForEach(File.Delete);
        }

        private string TempFile(string extension)
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own name.
            string file = Path.Combine(Path.GetTempPath(), "coe-" + Guid.NewGuid().ToString("N") + extension);
            _Files.Add(file);
            return file;
        }

        private string WriteSample(string extension)
        {
            string file = TempFile(extension);
            // The cylinder has radius 0.5 and runs from z = 3 to z = 8; its colour 10, 20, 30 is
            // checked after the round trip and in the printed dump.
            var cylinder = new CmCylinder(new Point3D(1, 2, 3), new Point3D(1, 2, 8), 0.5);
            cylinder.Appearance.DiffusionColor = new RGBA(10, 20, 30);
            var mesh = new CmTriangularMesh(Point3D.Origin,
                new[] { new Point3DFloat(0, 0, 0), new Point3DFloat(1, 0, 0), new Point3DFloat(0, 1, 0), new Point3DFloat(1, 1, 0) },
                null, null, new[] { 0, 1, 2, 3 }, new[] { 4 });
            using (var export = new CmExportCoe(file))
            {
                // AddEntity returns the entity's zero-based position: 0 for the first entity, 4
                // for the fifth.
                Assert.Equal(0, export.AddEntity(cylinder));
                export.AddEntity(new CmRectangularBox(new Point3D(4, 0, 1), new Quaternion(), new Vector3D(2, 3, 4)));
                export.AddEntity(new CmPolyline3d(new[] { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0) }));
                export.AddEntity(new CmPlanarPatch(new[] { new Point2D(0, 0), new Point2D(2, 0), new Point2D(0, 2) }, new Point3D(0, 0, 5), new Quaternion()));
                Assert.Equal(4, export.AddEntity(mesh));
                // A quarter turn about Z, which maps the X axis to (0, 1, 0).
                export.AddUcs("Site", new Vector3D(10, 20, 0), new Quaternion(Vector3D.ZAxis, Math.PI / 2));
            }
            return file;
        }

        private static void Near(Point3D expected, Point3D actual)
        {
            // Assert.Fail prints both points when they differ by more than the default absolute
            // tolerance.
            if (!expected.EqualsWithinAbsoluteTolerance(actual))
                Assert.Fail($"expected {expected}, got {actual}");
        }

        [Fact]
        public void ExportedEntitiesAndCoordinateSystemsReadBack()
        {
            string file = WriteSample(".coe");
            using (var import = new CmImportCoe(file))
            {
                var entities = import.Entities.ToList();
                // The entities come back in the order they were added.
                Assert.Equal(new[] { typeof(CmCylinder), typeof(CmRectangularBox), typeof(CmPolyline3d), typeof(CmPlanarPatch), typeof(CmTriangularMesh) },
                    entities.Select(e => e.GetType()));

                var cylinder = (CmCylinder)entities[0];
                Assert.Equal(0.5, cylinder.Radius, 9);
                Near(new Point3D(1, 2, 3), cylinder.Bottom);
                Near(new Point3D(1, 2, 8), cylinder.Top);
                Assert.Equal(new RGBA(10, 20, 30), cylinder.Appearance.DiffusionColor);

                var box = (CmRectangularBox)entities[1];
                Near(new Point3D(4, 0, 1), box.Origin);
                // Size is a vector; the cast lets Near compare it.
                Near(new Point3D(2, 3, 4), (Point3D)box.Size);

                Assert.Equal(3, ((CmPolyline3d)entities[2]).VertexCount);
                Near(new Point3D(1, 1, 0), ((CmPolyline3d)entities[2]).VertexList.Last());
                // Patch vertex 1 is (2, 0) in a plane placed at (0, 0, 5). The expected (2, 0, 5)
                // shows that new Quaternion() leaves it unrotated.
                Near(new Point3D(2, 0, 5), ((CmPlanarPatch)entities[3]).Vertex(1));
                Assert.Equal(4, ((CmTriangularMesh)entities[4]).VertexCount);

                var ucs = import.CoordinateSystems.ToList();
                // The import lists a "_NONE_" system first, marked current, ahead of the one that
                // was added.
                Assert.Equal(new[] { "_NONE_", "Site" }, ucs.Select(u => u.Name));
                Assert.True(ucs[0].IsCurrent);
                Near(new Point3D(10, 20, 0), (Point3D)ucs[1].Translation);
                Near(new Point3D(0, 1, 0), (Point3D)(ucs[1].Rotation * Vector3D.XAxis));
            }
        }

        [Fact]
        public void OtherExtensionWritesHeaderWithObjectListOnly()
        {
            // Under a .dat name the cylinder, of height 2, reads back but the "Site" system does
            // not, and the dump has no ModelSpace.
            string file = TempFile(".dat");
            using (var export = new CmExportCoe(file))
            {
                export.AddEntity(new CmCylinder(Point3D.Origin, new Point3D(0, 0, 2), 1.0));
                export.AddUcs("Site", new Vector3D(1, 0, 0), new Quaternion());
            }
            using (var import = new CmImportCoe(file))
            {
                Assert.Equal(2.0, ((CmCylinder)import.Entities.Single()).Height, 9);
                Assert.Equal("_NONE_", import.CoordinateSystems.Single().Name);
            }
            Assert.DoesNotContain("ModelSpace", CoePrint.PrintCoeFile(null, file, false));
        }

        [Fact]
        public void CoePrintListsTheObjectsOfTheFile()
        {
            string file = WriteSample(".coe");
            string all = CoePrint.PrintCoeFile(null, file, false);
            Assert.Contains("Cylinder\n", all);
            // Colour channels print in hex: 10, 20 and 30 become A, 14 and 1E.
            Assert.Contains("diffuseColor : uchar[3] = A 14 1E", all);
            Assert.Contains("coordSysList : CoordSysList\n", all);
            Assert.Contains("application : string = [CoeSDK]", all);

            // Passing true drops the Header, ModelSpace and LayerMgr sections and keeps the
            // objects.
            string body = CoePrint.PrintCoeFile(null, file, true);
            Assert.Contains("TriMesh\n", body);
            Assert.DoesNotContain("Header", body);
            Assert.DoesNotContain("ModelSpace", body);
            Assert.DoesNotContain("LayerMgr", body);
        }

        [Fact]
        public void MissingFileTakesTheFailurePath()
        {
            // TempFile never creates the file, so this path does not exist.
            string missing = TempFile(".coe");
            using (var import = new CmImportCoe(missing))
            {
                Assert.Empty(import.Entities);
                Assert.Empty(import.CoordinateSystems);
            }
            // The whole dump is just the failure message with its trailing newline.
            Assert.Equal($"Fail to open COE file {missing}\n", CoePrint.PrintCoeFile(null, missing, false));

            // A path inside the missing file's name can't be written, and AddEntity then returns
            // -1.
            using (var export = new CmExportCoe(Path.Combine(missing, "out.coe")))
                Assert.Equal(-1, export.AddEntity(new CmCylinder(Point3D.Origin, new Point3D(0, 0, 1), 1.0)));
        }
    }
}
