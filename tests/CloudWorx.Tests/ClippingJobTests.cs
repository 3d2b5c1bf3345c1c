using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using SelviZa.CloudWorx;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Clipping buttons run as the host runs them, on a room: floor z=0, walls x=0 and y=8, 8 ft, half-foot grid.
    public class ClippingJobTests : JobTest
    {
        public ClippingJobTests() : base("Room", Room(backWall: true)) { }

        // The box of the points that pass the engine's clipping (the points it serves), in model coordinates.
        private static CYBBOX Shown()
        {
            var box = new CYBBOX();
            Assert.Equal(0, CwApi.GetVariable(7, ref box));
            return box;
        }

        private static IEnumerable<double> Corners(CYBBOX box) => new[] { box.minCorner.x, box.minCorner.y, box.minCorner.z,
            box.maxCorner.x, box.maxCorner.y, box.maxCorner.z }.Select(v => Math.Round(v, 6));

        [Fact]
        public void SliceZAxisInTheNewThreeDViewKeepsTheSlabBetweenTheTwoHeights()
        {
            Assert.Equal(Result.Succeeded, Run(new DefineSliceZ(), new XYZ(0, 4, 1), new XYZ(0, 4, 3), new XYZ(0, 4, 3)));

            CYBBOX shown = Shown();
            Assert.Equal(1, shown.minCorner.z, 6);
            Assert.Equal(3, shown.maxCorner.z, 6);
        }

        [Fact]
        public void LimitBox3PointsClipsToTheBoxAndLeavesNoPreviewLines()
        {
            Assert.Equal(Result.Succeeded, Run(new LimitBox3PClipping(),
                new XYZ(1, 1, 0), new XYZ(7, 7, 0), new XYZ(7, 7, 0), new XYZ(0, 7, 6), new XYZ(0, 7, 6)));

            Assert.Equal(new[] { 1.0, 1, 0, 7, 7, 0 }, Corners(Shown()));
            Assert.Empty(new FilteredElementCollector(_document).OfClass(typeof(CurveElement)).ToElementIds());
        }

        [Fact]
        public void QuickSliceFloorWallShowsOnlyTheFloorSlabUntilResetClipping()
        {
            Assert.Equal(Result.Succeeded, Run(new QuickSliceFloorWall(), new XYZ(4, 4, 0), new XYZ(0, 4, 4)));
            Assert.Equal(0, Shown().maxCorner.z, 6);

            Assert.Equal(Result.Succeeded, Run(new ResetClipping()));
            Assert.Equal(8, Shown().maxCorner.z, 6);
        }

        [Fact]
        public void FitSectionAfterQuickSliceWallWallFitsTheRoughLineToTheWallTrace()
        {
            // The quick slice is the active slice: horizontal at z=4, the walls' traces x=0 and y=8.
            Assert.Equal(Result.Succeeded, Run(new QuickSliceWallWall(), new XYZ(0, 4, 4), new XYZ(4, 8, 4)));
            ModelCurve rough;
            using (var t = new Transaction(_document, "rough line"))
            {
                t.Start();
                rough = _document.Create.NewModelCurve(Line.CreateBound(new XYZ(0.1, 1, 4), new XYZ(0.1, 7, 4)),
                    SketchPlane.Create(_document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 4))));
                t.Commit();
            }

            // The line is picked, then picked again to end the selection.
            Assert.Equal(Result.Succeeded, Run(new FittingSection(), rough.Id, rough.Id));

            Curve fitted = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(CurveElement)).Cast<CurveElement>()).GeometryCurve;
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { fitted.GetEndPoint(0).X, fitted.GetEndPoint(1).X }.Select(x => Math.Round(x, 6)));
        }

        [Fact]
        public void BoxFenceKeepsThePointsInsideThePickedBox()
        {
            // The view looks from the south-east: the box dragged from (3, 0.75) to (3, 5.25) on the floor
            // covers the floor square turned 45 degrees with corners (3, 0.75), (5.25, 3), (3, 5.25),
            // (0.75, 3); no wall point is seen inside it.
            Assert.Equal(Result.Succeeded, Run(new FenceBoxClipping(), new XYZ(3, 0.75, 0), new XYZ(3, 5.25, 0)));

            Assert.Equal(new[] { 1.0, 1, 0, 5, 5, 0 }, Corners(Shown()));
        }

        [Fact]
        public void SectionPlusXKeepsThePointsOnThePositiveSideOfThePick()
        {
            // The floor point is picked, then picked again to confirm.
            Assert.Equal(Result.Succeeded, Run(new DefineSectionXP(), new XYZ(3, 4, 0), new XYZ(3, 4, 0)));

            Assert.Equal(new[] { 3.0, 0, 0, 8, 8, 8 }, Corners(Shown()));
            Assert.Empty(new FilteredElementCollector(_document).OfClass(typeof(CurveElement)).ToElementIds());
        }
    }
}
