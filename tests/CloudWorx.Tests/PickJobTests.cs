/*
 * Runs the pick-driven commands against a synthetic scan: the base room from Room() plus a
 * separate wall of points leaning toward the eye. Each test may set _onDialog to fill in the
 * command's form, calls Run with a command and a point or reference, and then reads the resulting
 * walls or view orientation back from _document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Buttons that pick on elements or patches, on a room: floor z=0 and wall x=0, 8 ft, half-foot grid,
    // and apart from it a wall leaning 15 degrees toward the eye, x = 20 + z tan 15°.
    public class PickJobTests : JobTest
    {
        /// <summary>
        /// The leaning wall is 17 by 17 points, with y and z running from 0 to 8 ft in half-foot
        /// steps and x = 20 + z·tan 15°; at z = 8 that is about 22.14. FormattableString.Invariant
        /// keeps the decimal point a dot in every culture.
        /// </summary>
        public PickJobTests() : base("Room", Room().Concat(from y in Enumerable.Range(0, 17) from z in Enumerable.Range(0, 17)
            select FormattableString.Invariant($"{20 + z / 2.0 * Math.Tan(Math.PI / 12)} {y / 2.0} {z / 2.0}"))) { }

        [Fact]
        public void FitWallOnTheScannedWallStandsOnTheBaseLevel()
        {
            Assert.Equal(Result.Succeeded, Run(new FitWall(), new XYZ(0, 4, 4)));

            Wall wall = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(Wall)).Cast<Wall>());
            Curve line = ((LocationCurve)wall.Location).Curve;
            // Both ends of the location line sit on the base level; rounding to six places absorbs
            // floating-point noise.
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { line.GetEndPoint(0).Z, line.GetEndPoint(1).Z }.Select(z => Math.Round(z, 6)));
            Assert.True(Math.Abs(line.GetEndPoint(0).X) < 0.5 && Math.Abs(line.GetEndPoint(1).X) < 0.5);
            // The body stands behind the scanned face x=0, whatever location line the wall gets.
            BoundingBoxXYZ box = wall.get_BoundingBox(null);
            Assert.Equal(new[] { Math.Round(-wall.WallType.Width, 6), 0.0 }, new[] { box.Min.X, box.Max.X }.Select(x => Math.Round(x, 6)));
        }

        [Fact]
        public void FitWallOnTheLeaningWallWithSlantedWallsAllowedMakesASlantedWallOfTheChosenType()
        {
            // The scan's normal points down, toward the eye; a new type is chosen.
            string typeName = null;
            _onDialog = form =>
            {
                // The pattern match skips a check box the form does not have. The new type's name
                // is read after ticking, so the test compares against whatever name the dialog
                // offers.
                if (form.Controls.Find("AllowSlantedWallCheckBox", true).FirstOrDefault() is CheckBox slanted)
                    slanted.Checked = true;
                if (form.Controls.Find("CreateNewTypeCheckBox", true).FirstOrDefault() is CheckBox box)
                {
                    box.Checked = true;
                    typeName = Find<TextBox>(form, "NewTypeNameTextBox").Text;
                }
            };
            // At z = 4 the leaning wall is at x = 20 + 4·tan 15°, about 21.07.
            Assert.Equal(Result.Succeeded, Run(new FitWall(), new XYZ(20 + 4 * Math.Tan(Math.PI / 12), 4, 4)));

            Wall wall = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(Wall)).Cast<Wall>());
            Assert.Equal((int)WallCrossSection.SingleSlanted, wall.get_Parameter(BuiltInParameter.WALL_CROSS_SECTION).AsInteger());
            // Only the size of the slant is checked, to two decimals: π/12 is about 0.2618.
            Assert.Equal(Math.PI / 12, Math.Abs(wall.get_Parameter(BuiltInParameter.WALL_SINGLE_SLANT_ANGLE_FROM_VERTICAL).AsDouble()), 2);
            Assert.Equal(typeName, wall.WallType.Name);
        }

        [Fact]
        public void ZoomToFaceOnAWallFaceLooksStraightAtIt()
        {
            Wall wall;
            // The wall is made and committed in its own transaction before the command runs.
            using (var t = new Transaction(_document, "wall"))
            {
                t.Start();
                wall = Wall.Create(_document, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 8, 0)), new FilteredElementCollector(_document).OfClass(typeof(Level)).FirstElementId(), false);
                t.Commit();
            }
            // The exterior face (x = -width/2, facing -X) under the cursor.
            Assert.Equal(Result.Succeeded, Run(new ZoomToFace(), new Reference(wall, new XYZ(-wall.WallType.Width / 2, 4, 4))));

            // A face whose normal is -X is seen straight on when the view looks along +X.
            XYZ forward = ((View3D)_document.ActiveView).GetOrientation().ForwardDirection;
            Assert.True(forward.IsAlmostEqualTo(XYZ.BasisX, 1e-6), forward.ToString());
        }
    }
}
