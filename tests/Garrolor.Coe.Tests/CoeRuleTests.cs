/*
 * Checks the import rules for units, user coordinate systems (UCS) and family lookup, reusing
 * CoeJobTests' host and temp-file helpers. Each line test writes one line to a .coe file and reads
 * it back through CoeImport, so a single point can be followed through the UCS and the
 * metre-to-foot conversion. Tests in this assembly run one at a time, as set here, because they
 * change shared settings: the foot choice, the family base assembly and Console.Out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using SelviZa.CycloneModel.Geometry;
using SelviZa.CycloneModel.Geometry.Exchange;
using SelviZa.LinearAlgebra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garrolor.Coe.Tests
{
    public class CoeRuleTests
    {
        /// <summary>
        /// Writes a single line, reads it back under the given UCS and returns the only entity
        /// read.
        /// </summary>
        private static GeometricObj ReadLine(Point3D start, Point3D end, Transformation ucs)
        {
            string file = CoeJobTests.TempFile(".coe");
            using (var writer = new CmExportCoe(file))
            {
                writer.AddEntity(new CmLine3d(start, end));
            }
            using var import = new CoeImport(file);
            import.SetUcsTransform(ucs);
            return import.Entities.Single();
        }

        [Theory]
        [InlineData(false, 0.3048)]
        [InlineData(true, 1200 / 3937.0)]
        public void ImportScalesMetresToFeetOfTheChosenFoot(bool surveyFeet, double metresPerFoot)
        {
            // Only the side effects are needed here: a new active document set to the
            // international foot.
            CoeJobTests.NewHost();
            Extensions.SetUSSurveyFeet(surveyFeet);
            try
            {
                // 2 m is 2 / 0.3048 ≈ 6.5616798 international feet but 2 × 3937 / 1200 ≈ 6.5616667
                // survey feet; they differ by about 1.3e-5, so comparing to 9 places tells them
                // apart.
                GeometricObj line = ReadLine(Point3D.Origin, new Point3D(2, 0, 0), new Transformation());
                Assert.Equal(2 / metresPerFoot, ((Point3D)line._Parameters[1]).X, 9);
            }
            finally
            {
                // Restored in finally, so later tests keep the international foot even if the
                // assertion fails.
                Extensions.SetUSSurveyFeet(false);
            }
        }

        [Fact]
        public void ImportAppliesTheUcsBeforeTheUnits()
        {
            CoeJobTests.NewHost();
            var ucs = new Transformation(new Point3D(1, 2, 3), new Quaternion(Vector3D.ZAxis, Math.PI / 2));
            GeometricObj line = ReadLine(Point3D.Origin, new Point3D(1, 0, 0), ucs);
            // The UCS maps (0, 0, 0) to (1, 2, 3) and turns (1, 0, 0) into (0, 1, 0), giving (1,
            // 3, 3), all in metres; only then is each value divided by 0.3048, which is why the
            // offset is scaled together with the points.
            Assert.True(((Point3D)line._Parameters[0]).ToXYZ().IsAlmostEqualTo(new XYZ(1, 2, 3) / 0.3048));
            Assert.True(((Point3D)line._Parameters[1]).ToXYZ().IsAlmostEqualTo(new XYZ(1, 3, 3) / 0.3048));
        }

        [Fact]
        public void ImportWorksInTheChosenCoordinateSystem()
        {
            CoeJobTests.NewHost();
            string file = CoeJobTests.TempFile(".coe");
            using (var writer = new CmExportCoe(file))
            {
                // The Site UCS sits at (10, 0, 0), turned a quarter turn about Z, and the line
                // starts exactly at its origin.
                writer.AddUcs("Site", new Vector3D(10, 0, 0), new Quaternion(Vector3D.ZAxis, Math.PI / 2));
                writer.AddEntity(new CmLine3d(new Point3D(10, 0, 0), new Point3D(10, 1, 0)));
            }
            using var import = new CoeImport(file);
            int result;
            // Answers the list dialog shown by GetImportCoordSystem with Site.
            using (CoeJobTests.ListDialogAnswer("Site"))
            {
                result = import.GetImportCoordSystem();
            }
            Assert.Equal(1, result);
            GeometricObj line = import.Entities.Single();
            // Entities come out relative to the chosen UCS: (10, 0, 0) becomes the origin, and
            // (10, 1, 0) minus the origin is (0, 1, 0), which undoing the quarter turn makes (1,
            // 0, 0), that is 1 / 0.3048 ft.
            Assert.True(((Point3D)line._Parameters[0]).ToXYZ().IsAlmostEqualTo(XYZ.Zero));
            Assert.True(((Point3D)line._Parameters[1]).ToXYZ().IsAlmostEqualTo(new XYZ(1, 0, 0) / 0.3048));
        }

        [Fact]
        public void FamilyLookupLoadsOnceAndNamesTheMissingFile()
        {
            var (_, doc) = CoeJobTests.NewHost();
            var families = new List<Element>();
            string fileName = null;
            // The transaction is never committed, so disposing it at the end of the method rolls
            // back the loaded family.
            using var t = new Transaction(doc, "Families");
            t.Start();

            FamilySymbol first = doc.GetSymbol("Elbow", ref families, ref fileName);
            // The extension form and the static form are called with the same list; after the
            // first call the list holds the family, and the second call reuses it.
            FamilySymbol again = Selection.GetSymbol(doc, "Elbow", ref families, ref fileName);
            Assert.Equal("COE_Elbow", first.Family.Name);
            Assert.Same(first.Family, again.Family);
            Assert.Single(families);

            Assert.Null(doc.GetSymbol("Missing", ref families, ref fileName));
            // A failed lookup returns null and leaves the searched file name in fileName, built as
            // COE_ plus the name plus .rfa.
            Assert.Equal("COE_Missing.rfa", fileName);
        }

        [Fact]
        public void FittingWhoseFamilyFileIsMissingReportsTheFile()
        {
            var (_, doc) = CoeJobTests.NewHost();
            var families = new List<Element>();
            var elbow = new ElbowModel();
            // The families are looked up beside the base assembly: here a folder without them.
            Garrolor.Coe.API.File.BaseAssembly = typeof(object).Assembly;
            try
            {
                using var t = new Transaction(doc, "Elbow");
                t.Start();
                elbow.Import(doc, new GeometricObj("Elbow", Point3D.Origin, new Quaternion(), 0.1, 0.5, Math.PI / 2, 0),
                    new List<Autodesk.Revit.DB.Plumbing.PipeType>(), ref families);
            }
            finally
            {
                // Cleared in finally, so the core-library location set above does not carry over
                // into later tests.
                Garrolor.Coe.API.File.BaseAssembly = null;
            }
            // The model reports the missing family file in Error instead of throwing, and creates
            // no elbow.
            Assert.Equal("Elbow not created because COE_Elbow.rfa family was not found.", elbow.Error);
            Assert.Null(elbow.Elbow);
        }
    }
}
