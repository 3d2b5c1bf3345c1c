using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using CloudWorx.UIDialog;
using Xunit;

namespace CloudWorx.Tests
{
    // Flange, duct and cable tray buttons on three scans along x, 10 ft apart: a 6" pipe (outside
    // radius 0.276 ft, x 0..6) at y=0, z=5 with a flange 0.55 ft in radius on it (x 3..3.1); a
    // round duct 1 ft across (x 0..5) at y=10, z=5; a cable tray 1 ft wide and 4" high (x 0..6),
    // its floor at z=5 across y 19.5..20.5.
    public class MepFitJobTests : JobTest
    {
        public MepFitJobTests() : base("MEP fits", Points()) { }

        private static List<string> Points()
        {
            var lines = new List<string>();
            void Add(double x, double y, double z) => lines.Add(FormattableString.Invariant($"{x} {y} {z}"));
            for (int i = 0; i <= 60; i++)
                for (int k = 0; k < 24; k++)
                {
                    double a = Math.PI * k / 12, c = Math.Cos(a), s = Math.Sin(a), x = i / 10.0;
                    Add(x, 0.276 * c, 5 + 0.276 * s);
                    if (i <= 50)
                        Add(x, 10 + 0.5 * c, 5 + 0.5 * s);
                    // the flange: its rim, and its two faces from the pipe out to the rim
                    if (i <= 2)
                        Add(3 + i * 0.05, 0.55 * c, 5 + 0.55 * s);
                    if (i <= 4)
                        foreach (double f in new[] { 3, 3.1 })
                            Add(f, (0.35 + i * 0.05) * c, 5 + (0.35 + i * 0.05) * s);
                    // the tray: its floor and its two sides
                    if (k <= 20)
                        Add(x, 19.5 + k * 0.05, 5);
                    if (k <= 8)
                        foreach (double y in new[] { 19.5, 20.5 })
                            Add(x, y, 5 + k / 24.0);
                }
            return lines;
        }

        [Fact]
        public void FitFlangeDrawsTheFlangeCircleOfTheScannedRadiusWhereItIsSlidTo()
        {
            // Neighbouring pipe: the pipe, the hub beside the flange, then the flange's face twice to
            // slide the circle onto it and accept it there.
            Assert.Equal(Result.Succeeded, Run(new FitFlange(), new XYZ(1, 0, 5.276), new XYZ(2.8, 0, 5.276),
                new XYZ(3, 0, 5.5), new XYZ(3, 0, 5.5)));

            Arc circle = new FilteredElementCollector(_document).OfClass(typeof(CurveElement)).Cast<CurveElement>()
                .Select(c => c.GeometryCurve).OfType<Arc>().Single();
            Assert.Equal(0.55, circle.Radius, 2);
            Assert.True(new XYZ(3, 0, 5).IsAlmostEqualTo(circle.Center, 0.02), circle.Center.ToString());
            Assert.True(Math.Abs(circle.Normal.X) > 0.999, circle.Normal.ToString());
        }

        [Fact]
        public void FitDuctMakesARoundDuctOfTheScannedDiameterAlongItsAxis()
        {
            Assert.Equal(Result.Succeeded, Run(new FitDuct(), new XYZ(2, 10, 5.5)));

            Duct duct = new FilteredElementCollector(_document).OfClass(typeof(Duct)).Cast<Duct>().Single();
            Assert.Equal(1.0, duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble(), 3);
            Curve axis = ((LocationCurve)duct.Location).Curve;
            Assert.True(new XYZ(0, 10, 5).IsAlmostEqualTo(axis.GetEndPoint(0), 0.02), axis.GetEndPoint(0).ToString());
            Assert.True(new XYZ(5, 10, 5).IsAlmostEqualTo(axis.GetEndPoint(1), 0.02), axis.GetEndPoint(1).ToString());
        }

        [Fact]
        public void FitDuctWithNoCatalogueRowSelectedMakesNoDuctAndShowsNoError()
        {
            _onDialog = form =>
            {
                if (form is DuctCatalogForm)
                    foreach (DataGridViewRow row in Find<DataGridView>(form, "TypesDataGridView").Rows)
                        row.Selected = false;
            };
            string printed = RunPrinting(new FitDuct(), new XYZ(2, 10, 5.5));

            Assert.DoesNotContain("Exception", printed);
            Assert.Empty(new FilteredElementCollector(_document).OfClass(typeof(Duct)));
        }

        [Fact]
        public void FitCableHolderMakesACableTrayOfTheScannedSizeAlongItsAxis()
        {
            _onDialog = form =>
            {
                if (form is FitCableHolderForm)
                    Find<ComboBox>(form, "FamilyComboBox").SelectedItem = "Cable Tray with Fittings";
            };
            Assert.Equal(Result.Succeeded, Run(new FitCableHolder(), new XYZ(1, 20, 5), new XYZ(5, 20, 5)));

            CableTray tray = new FilteredElementCollector(_document).OfClass(typeof(CableTray)).Cast<CableTray>().Single();
            Assert.Equal(1.0, tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble(), 3);
            Assert.Equal(4 / 12.0, tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble(), 3);
            // On the section's centre line, not on its corner (y 19.5, z 5); the turn that sets the
            // tray's width across may leave it running either way.
            Curve axis = ((LocationCurve)tray.Location).Curve;
            XYZ[] ends = new[] { axis.GetEndPoint(0), axis.GetEndPoint(1) }.OrderBy(p => p.X).ToArray();
            Assert.True(new XYZ(0, 20, 5 + 2 / 12.0).IsAlmostEqualTo(ends[0], 0.02), ends[0].ToString());
            Assert.True(new XYZ(6, 20, 5 + 2 / 12.0).IsAlmostEqualTo(ends[1], 0.02), ends[1].ToString());
        }
    }
}
