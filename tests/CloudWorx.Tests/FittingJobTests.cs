using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CloudWorx;
using CloudWorx.Tools.ConnectSteels;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Fitting and line tool buttons run as the host runs them, on a floor z=0 (10x10 ft), a wall x=0
    // (8 ft), a 2x2 ft table top at z=4 (x 20..22, y 0..2) and a wide flange beam 0.5 ft wide and
    // 1 ft deep centred on y=5, z=7 (x 30..36), a second one along y beside its end (x=36.5,
    // y 5.5..11.5), a round column 1.5 ft across on x=45, y=5 (8 ft) and an 8x8 ft slab at x 50..58,
    // y 20..28 rising 3 degrees along x from z=20. Every dialog a button opens is answered with OK.
    public class FittingJobTests : JobTest
    {
        public FittingJobTests() : base("Fitting", Points()) { }

        private static List<string> Points()
        {
            var lines = new List<string>();
            for (int a = 0; a <= 20; a++)
                for (int b = 0; b <= 20; b++)
                {
                    lines.Add(FormattableString.Invariant($"{a / 2.0} {b / 2.0} 0"));
                    if (b > 0 && b <= 16)
                        lines.Add(FormattableString.Invariant($"0 {a / 2.0} {b / 2.0}"));
                    lines.Add(FormattableString.Invariant($"{20 + a / 10.0} {b / 10.0} 4"));
                    // beam: the faces of the flanges (0.05 ft thick) and of the web, 0.05 ft apart
                    // across, 0.3 ft along
                    if (a <= 10)
                        foreach (double z in new[] { 6.5, 6.55, 7.45, 7.5 })
                            lines.Add(FormattableString.Invariant($"{30 + b * 0.3} {4.75 + a * 0.05} {z}"));
                    if (a > 1 && a < 19)
                        foreach (double y in new[] { 4.98, 5.02 })
                            lines.Add(FormattableString.Invariant($"{30 + b * 0.3} {y} {6.5 + a * 0.05}"));
                    if (a <= 10)
                        foreach (double z in new[] { 6.5, 6.55, 7.45, 7.5 })
                            lines.Add(FormattableString.Invariant($"{36.25 + a * 0.05} {5.5 + b * 0.3} {z}"));
                    if (a > 1 && a < 19)
                        foreach (double x in new[] { 36.48, 36.52 })
                            lines.Add(FormattableString.Invariant($"{x} {5.5 + b * 0.3} {6.5 + a * 0.05}"));
                }
            for (int a = 0; a <= 16; a++)
                for (int b = 0; b <= 16; b++)
                    lines.Add(FormattableString.Invariant($"{50 + a / 2.0} {20 + b / 2.0} {20 + a / 2.0 * Math.Tan(Math.PI / 60)}"));
            for (int a = 0; a < 36; a++)
                for (int b = 0; b <= 40; b++)
                    lines.Add(FormattableString.Invariant($"{45 + 0.75 * Math.Cos(a * Math.PI / 18)} {5 + 0.75 * Math.Sin(a * Math.PI / 18)} {b / 5.0}"));
            return lines;
        }

        [Fact]
        public void QaQcLineAfterUcsFloorWallRunsBetweenThePointsPickedOnTheTable()
        {
            // The UCS turns the view to look down with its eye on the floor, under the table: the
            // picks must still land on the table points under them.
            Assert.Equal(Result.Succeeded, Run(new WorkPlaneFloorWallCommand(), new XYZ(5, 5, 0), new XYZ(0, 5, 4)));
            Assert.Equal(Result.Succeeded, Run(new QCPickPoints(), new XYZ(20.5, 0.5, 4), new XYZ(21.5, 1.5, 4)));

            Line line = (Line)new FilteredElementCollector(_document).OfClass(typeof(CurveElement))
                .Cast<CurveElement>().Single().GeometryCurve;
            Assert.True(new XYZ(20.5, 0.5, 4).IsAlmostEqualTo(line.GetEndPoint(0)), line.GetEndPoint(0).ToString());
            Assert.True(new XYZ(21.5, 1.5, 4).IsAlmostEqualTo(line.GetEndPoint(1)), line.GetEndPoint(1).ToString());
        }

        [Fact]
        public void FitOverlapRoofLeavesNoModelLinesBehind()
        {
            _onDialog = form => Find<ComboBox>(form, "OverlapTypeComboBox").SelectedValue = OverlapType.Roof;
            Run(new FitOverlapCommand(), new XYZ(5, 5, 0));

            Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FootPrintRoof)));
            // The footprint curves are the roof's sketch, not model lines.
            Assert.Empty(new FilteredElementCollector(_document).OfClass(typeof(CurveElement)));
        }

        [Fact]
        public void FitOverlapRoofWithAutoOffsetOnAnUpperLevelLiesOnTheScannedTableTop()
        {
            _onDialog = form =>
            {
                Find<ComboBox>(form, "OverlapTypeComboBox").SelectedValue = OverlapType.Roof;
                ComboBox levels = Find<ComboBox>(form, "LevelComboBox");
                levels.SelectedItem = levels.Items.Cast<Level>().Single(l => l.Elevation > 0);
                Find<CheckBox>(form, "AutoOffsetCheckBox").Checked = true;
            };
            Run(new FitOverlapCommand(), new XYZ(21, 1, 4));

            BoundingBoxXYZ box = new FilteredElementCollector(_document).OfClass(typeof(FootPrintRoof)).Single().get_BoundingBox(null);
            // One face of the roof on the table top at z=4, not 10 ft higher by the level's elevation.
            Assert.True(Math.Abs(box.Min.Z - 4) < 1e-6 || Math.Abs(box.Max.Z - 4) < 1e-6, box.Min + " " + box.Max);
        }

        [Fact]
        public void FitOverlapFloorOnASlightlyTiltedSlabCoversTheSlab()
        {
            Run(new FitOverlapCommand(), new XYZ(54, 24, 20 + 4 * Math.Tan(Math.PI / 60)));

            // The slab is laid flat about its own lowest edge, not about an axis through the model origin.
            BoundingBoxXYZ box = new FilteredElementCollector(_document).OfClass(typeof(Floor)).Single().get_BoundingBox(null);
            Assert.True(new XYZ(50, 20, 0).IsAlmostEqualTo(new XYZ(box.Min.X, box.Min.Y, 0), 0.05)
                && new XYZ(58, 28, 0).IsAlmostEqualTo(new XYZ(box.Max.X, box.Max.Y, 0), 0.05), box.Min + " " + box.Max);
        }

        [Fact]
        public void FitSteelPutsTheWideFlangeBeamOnTheAxisOfTheScannedBeam()
        {
            Assert.Equal(Result.Succeeded, Run(new FitSteelSection(), new XYZ(31, 5, 7.5), new XYZ(35, 5, 7.5)));

            Curve axis = ((LocationCurve)new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>().Single().Location).Curve;
            // On the section's centre, not on its corner (y 4.75, z 6.5); the sparse scan tilts the axis a little.
            foreach (XYZ end in new[] { axis.GetEndPoint(0), axis.GetEndPoint(1) })
                Assert.True(Math.Abs(end.Y - 5) < 0.05 && Math.Abs(end.Z - 7) < 0.05, end.ToString());
        }

        [Fact]
        public void ConnectSteelsJoinsTheTwoFittedBeamsWithTheDefaultConnectionType()
        {
            // The host installs its connection catalogue in the common application data folder.
            string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Revit/ProgramData"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + file.Substring(source.Length);
                if (!File.Exists(copy))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
            }
            Assert.Equal(Result.Succeeded, Run(new FitSteelSection(), new XYZ(31, 5, 7.5), new XYZ(35, 5, 7.5)));
            Assert.Equal(Result.Succeeded, Run(new FitSteelSection(), new XYZ(36.5, 6.5, 7.5), new XYZ(36.5, 10.5, 7.5)));
            ElementId[] beams = new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).ToElementIds().ToArray();

            // The window has no default button: OK is clicked, with the type it offers first.
            _onDialog = form => Find<Button>(form, "ButtonOk").PerformClick();
            Assert.Equal(Result.Succeeded, Run(new ConnectSteelsTool(), beams[0], beams[1]));

            var connection = (StructuralConnectionHandler)new FilteredElementCollector(_document)
                .OfClass(typeof(StructuralConnectionHandler)).Single();
            // The catalogue's types in the window are sorted by name.
            Assert.Equal("Beam splice", _document.GetElement(connection.GetTypeId()).Name);
            Assert.Equal(beams, connection.GetConnectedElementIds());
        }

        [Fact]
        public void FitColumnStandsANewRoundTypeOfTheScannedDiameterOnTheColumnAxis()
        {
            // The new project has no column family: the button loads the shipped ones, and the round one is chosen.
            _onDialog = form =>
            {
                if (form.Controls.Find("FamilyTypeComboBox", true).FirstOrDefault() is ComboBox families)
                    families.SelectedItem = families.Items.Cast<Family>().Single(f => FitColumn.GetColumnType(_document, f) == ColumnType.Round);
                if (form.Controls.Find("CreateNewTypeCheckBox", true).FirstOrDefault() is CheckBox box)
                    box.Checked = true;
            };
            Assert.Equal(Result.Succeeded, Run(new FitColumn(), new XYZ(45.75, 5, 4)));

            FamilyInstance column = new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Curve axis = ((LocationCurve)column.Location).Curve;
            foreach (XYZ end in new[] { axis.GetEndPoint(0), axis.GetEndPoint(1) })
                Assert.True(Math.Abs(end.X - 45) < 0.01 && Math.Abs(end.Y - 5) < 0.01, end.ToString());
            Assert.NotEqual("18\"", column.Symbol.Name); // a new type, not the shipped one of the same size
            Assert.Equal(1.5, column.Symbol.LookupParameter("Diameter").AsDouble(), 2);
        }
    }
}
