using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Line, grid and level buttons run as the host runs them, on a floor z=0 (10x10 ft, half-foot
    // grid), walls x=0 and y=10 (8 ft, points a quarter foot along and half a foot up) and a round
    // column of radius 0.5 ft centred on x=6, y=6 (8 ft, rings of 36 points half a foot apart). The
    // view looks from the south-east, at the walls' inner faces.
    public class LineJobTests : JobTest
    {
        public LineJobTests() : base("Lines", Points()) { }

        private static List<string> Points()
        {
            var lines = new List<string>();
            for (int a = 0; a <= 40; a++)
                for (int b = 0; b <= 20; b++)
                {
                    if (a % 2 == 0)
                        lines.Add(FormattableString.Invariant($"{a / 4.0} {b / 2.0} 0"));
                    if (b > 0 && b <= 16)
                    {
                        lines.Add(FormattableString.Invariant($"0 {a / 4.0} {b / 2.0}"));
                        if (a > 0)
                            lines.Add(FormattableString.Invariant($"{a / 4.0} 10 {b / 2.0}"));
                    }
                    if (a < 36 && b <= 16)
                        lines.Add(FormattableString.Invariant($"{6 + 0.5 * Math.Cos(Math.PI * a / 18)} {6 + 0.5 * Math.Sin(Math.PI * a / 18)} {b / 2.0}"));
                }
            return lines;
        }

        private List<T> All<T>() where T : Element => new FilteredElementCollector(_document).OfClass(typeof(T)).Cast<T>().ToList();

        [Fact]
        public void Line1PointAndArc1PointAfterQuickSliceFollowTheWallTraceAndTheColumn()
        {
            // The quick slice is horizontal at z=4.
            Assert.Equal(Result.Succeeded, Run(new QuickSliceWallWall(), new XYZ(0, 4, 4), new XYZ(4, 10, 4)));

            Assert.Equal(Result.Succeeded, Run(new BestGrowLine(), new XYZ(0, 4, 4)));
            Assert.Equal(Result.Succeeded, Run(new BestGrowArc(), new XYZ(6.5, 6, 4)));

            List<CurveElement> curves = All<CurveElement>();
            Assert.Equal(2, curves.Count);
            Line line = (Line)curves[0].GeometryCurve;
            Assert.Equal(new[] { 0.0, 4, 0, 4 }, new[] { line.GetEndPoint(0).X, line.GetEndPoint(0).Z, line.GetEndPoint(1).X, line.GetEndPoint(1).Z }.Select(v => Math.Round(v, 6)));
            Assert.Equal(10, line.Length, 6);
            Arc arc = (Arc)curves[1].GeometryCurve;
            Assert.True(new XYZ(6, 6, 4).IsAlmostEqualTo(arc.Center), arc.Center.ToString());
            Assert.Equal(0.5, arc.Radius, 6);
        }

        [Fact]
        public void LinesToWallsPutsAWallOnTheRightOfEachPickedLine()
        {
            var lines = new[] { OnGround(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 10, 0))), OnGround(Line.CreateBound(new XYZ(0, 10, 0), new XYZ(10, 10, 0))) };

            // Both lines are picked, then Esc (the empty queue) ends the selection.
            Assert.Equal(Result.Succeeded, Run(new LinesToWallsTool(), lines[0].Id, lines[1].Id));

            // The dialog's default location "Right": each wall's face is on its line, its body right of it.
            List<Wall> walls = All<Wall>();
            Assert.Equal(2, walls.Count);
            double w = Math.Round(walls[0].WallType.Width, 6);
            Assert.Equal(new[] { 0, 0, w, 10 }, Plan(walls[0].get_BoundingBox(null)));
            Assert.Equal(new[] { 0, 10 - w, 10, 10 }, Plan(walls[1].get_BoundingBox(null)));
        }

        [Fact]
        public void LinesToWallsOnTheLeftKeepsTheWallsLocationLineOnThePickedLine()
        {
            ModelCurve line = OnGround(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 10, 0)));

            // Location "Left": the body is left of the line and its face on the line is the location line.
            _onDialog = form => { if (form is UIDialog.PolylineToWallForm) Find<ComboBox>(form, "_WallLocationCombo").SelectedIndex = 1; };
            Assert.Equal(Result.Succeeded, Run(new LinesToWallsTool(), line.Id));

            Wall wall = All<Wall>().Single();
            double w = Math.Round(wall.WallType.Width, 6);
            Assert.Equal(new[] { -w, 0, 0, 10 }, Plan(wall.get_BoundingBox(null)));
            Curve location = ((LocationCurve)wall.Location).Curve;
            Assert.Equal(new[] { 0.0, 0, 0, 10 }, new[] { location.GetEndPoint(0), location.GetEndPoint(1) }.SelectMany(p => new[] { p.X, p.Y }).Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void LinesToWallsOnAnEllipticalArcFollowsThePickedQuarter()
        {
            ModelCurve arc = OnGround(Ellipse.CreateCurve(new XYZ(5, 5, 0), 4, 2, XYZ.BasisX, XYZ.BasisY, Math.PI / 2, Math.PI));

            // Location "Centerline": the wall runs along the quarter from (5, 7) to (1, 5).
            _onDialog = form => { if (form is UIDialog.PolylineToWallForm) Find<ComboBox>(form, "_WallLocationCombo").SelectedIndex = 0; };
            Assert.Equal(Result.Succeeded, Run(new LinesToWallsTool(), arc.Id));

            Curve location = ((LocationCurve)All<Wall>().Single().Location).Curve;
            Assert.Equal(new[] { 5.0, 7, 1, 5 }, new[] { location.GetEndPoint(0), location.GetEndPoint(1) }.SelectMany(p => new[] { p.X, p.Y }).Select(v => Math.Round(v, 6)));
        }

        // A model curve drawn on the ground plane z=0.
        private ModelCurve OnGround(Curve curve) =>
            Draw(() => _document.Create.NewModelCurve(curve, SketchPlane.Create(_document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero))));

        private static IEnumerable<double> Plan(BoundingBoxXYZ box) => new[] { box.Min.X, box.Min.Y, box.Max.X, box.Max.Y }.Select(v => Math.Round(v, 6));

        [Fact]
        public void GridLineToolPutsAGridAlongTheBaseOfThePickedWall()
        {
            // The dialog's default: the plan view of Level 1 (z=0).
            Assert.Equal(Result.Succeeded, Run(new GridLineToolCommand(), new XYZ(0, 4, 4)));

            Line line = All<Grid>().Single().get_Geometry(new Options()).OfType<Line>().Single();
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { line.GetEndPoint(0).X, line.GetEndPoint(0).Z, line.GetEndPoint(1).X, line.GetEndPoint(1).Z }.Select(v => Math.Round(v, 6)));
            Assert.Equal(10, line.Length, 6);
        }

        [Fact]
        public void SetLevelAtPointMakesALevelAtThePickedHeight()
        {
            // The wall point at height 5 is picked; the dialog is confirmed with the height it shows.
            Assert.Equal(Result.Succeeded, Run(new SetLevelAtPoint(), new XYZ(0, 3, 5)));

            // Level 1 and Level 2 come with the project.
            Assert.Equal(new[] { 0.0, 10, 5 }, All<Level>().Select(l => Math.Round(l.Elevation, 6)));
        }

        [Fact]
        public void PurgeReferenceGeometryDeletesTheQaQcLine()
        {
            Assert.Equal(Result.Succeeded, Run(new QCPickPoints(), new XYZ(2, 2, 0), new XYZ(4, 4, 0)));
            Assert.Single(All<CurveElement>());

            Assert.Equal(Result.Succeeded, Run(new PurgeRefGeom()));
            Assert.Empty(All<CurveElement>());
        }
    }
}
