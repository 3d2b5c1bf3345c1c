using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // Buttons that put model elements into the scan or the scan onto the model, on a floor z=0
    // (10x10 ft) and a wall x=0 (8 ft high, quarter-foot grid) with a door opening y 2..5, z 0..7
    // and a window opening y 6.5..8.5, z 3..6.
    public class ModelJobTests : JobTest
    {
        public ModelJobTests() : base("Model", Points()) { }

        private static List<string> Points()
        {
            var lines = new List<string>();
            for (int a = 0; a <= 40; a++)
                for (int b = 0; b <= 40; b++)
                {
                    double y = a / 4.0, z = b / 4.0;
                    lines.Add(FormattableString.Invariant($"{b / 4.0} {y} 0"));
                    if (z <= 8 && !(y > 2 && y < 5 && z < 7) && !(y > 6.5 && y < 8.5 && z > 3 && z < 6))
                        lines.Add(FormattableString.Invariant($"0 {y} {z}"));
                }
            return lines;
        }

        private Wall NewWall(XYZ start, XYZ end)
        {
            using (var t = new Transaction(_document, "wall"))
            {
                t.Start();
                Wall wall = Wall.Create(_document, Line.CreateBound(start, end), new FilteredElementCollector(_document).OfClass(typeof(Level)).FirstElementId(), false);
                t.Commit();
                return wall;
            }
        }

        [Fact]
        public void FitDoorAndWindowAfterZoomToFaceFillTheOpeningsOfTheFittedWall()
        {
            Assert.Equal(Result.Succeeded, Run(new FitWall(), new XYZ(0, 1, 4)));
            Wall wall = new FilteredElementCollector(_document).OfClass(typeof(Wall)).Cast<Wall>().Single();
            Assert.Equal(Result.Succeeded, Run(new ZoomToFace(), new Reference(wall, new XYZ(0, 1, 4))));

            // Fence around each opening; the type chooser makes a type of the fitted size.
            _onDialog = form => { if (form.Controls.Find("CreateNewTypeCheckBox", true).FirstOrDefault() is CheckBox box) box.Checked = true; };
            Assert.Equal(Result.Succeeded, Run(new DoorFitter(), wall.Id, new[] { new XYZ(0, 1.5, -0.5), new XYZ(0, 5.5, 7.5) }));
            Assert.Equal(Result.Succeeded, Run(new WindowFitter(), wall.Id, new[] { new XYZ(0, 6, 2.5), new XYZ(0, 9, 6.5) }));

            double x = ((LocationCurve)wall.Location).Curve.GetEndPoint(0).X;
            foreach (var (category, point, width, height) in new[] { (BuiltInCategory.OST_Doors, new XYZ(x, 3.5, 0), 3.0, 7.0), (BuiltInCategory.OST_Windows, new XYZ(x, 7.5, 3), 2.0, 3.0) })
            {
                var instance = (FamilyInstance)new FilteredElementCollector(_document).OfCategory(category).OfClass(typeof(FamilyInstance)).Single();
                Assert.Equal(wall.Id, instance.Host.Id);
                Assert.True(point.IsAlmostEqualTo(((LocationPoint)instance.Location).Point, 0.01), ((LocationPoint)instance.Location).Point.ToString());
                Assert.Equal(width, instance.Symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble(), 2);
                Assert.Equal(height, instance.Symbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble(), 2);
            }
        }

        [Fact]
        public void AlignToModelAutoMoveShiftsTheCloudFromThePickedPointOntoTheModelPoint()
        {
            Wall wall = NewWall(new XYZ(4, 0, 0), new XYZ(4, 8, 0));
            XYZ modelPoint = new XYZ(4 - wall.WallType.Width / 2, 2, 1);
            // The dialog comes back after each mode; its OK button ends the command.
            var buttons = new Queue<string>(new[] { "ButtonMovePointCloud", "ButtonOk" });
            _onDialog = form => Find<Button>(form, buttons.Dequeue()).PerformClick();
            Assert.Equal(Result.Succeeded, Run(new AutoTransformationsCommand(), new XYZ(0, 1, 1), new Reference(wall, modelPoint)));

            SelviZa.CloudWorx.SCyRgdBdyTxf txf = TransformUtils.GetTransformation();
            XYZ shift = modelPoint - new XYZ(0, 1, 1);
            Assert.True(shift.IsAlmostEqualTo(new XYZ(txf.mDx, txf.mDy, txf.mDz)), $"{txf.mDx} {txf.mDy} {txf.mDz}");
        }

        [Fact]
        public void AlignToModelManualSetsAndRotatesTheCloudAndCancelPutsItBack()
        {
            var steps = new Queue<Action<Form>>(new Action<Form>[]
            {
                // Position 3', 2', 1' with Set, then 90° about Top Z on the Relative rotation page; OK follows.
                form =>
                {
                    Find<TextBox>(form, "PositionXTextBox").Text = "3'";
                    Find<TextBox>(form, "PositionYTextBox").Text = "2'";
                    Find<TextBox>(form, "PositionZTextBox").Text = "1'";
                    Find<Button>(form, "ButtonSetTransformation").PerformClick();
                    Find<TabControl>(form, "TransformationsTabControl").SelectedIndex = 2;
                    Find<TextBox>(form, "RotateZTextBox").Text = "90°";
                    Find<Button>(form, "RotateButton").PerformClick();
                },
                // Another position with Set, then Cancel instead of OK, pressed after this tick so that a later
                // tick answers its modal confirmation with the default, Yes.
                form =>
                {
                    Find<TextBox>(form, "PositionXTextBox").Text = "5'";
                    Find<Button>(form, "ButtonSetTransformation").PerformClick();
                    form.AcceptButton = null;
                    form.BeginInvoke((Action)(() => Find<Button>(form, "ButtonCancel").PerformClick()));
                },
            });
            _onDialog = form => { if (form is ManualTransformationForm && steps.Count > 0) steps.Dequeue()(form); };

            // Where the engine's transformation p' = R(q) p + d puts the scanned wall point (0, 2, 2).
            XYZ Placed()
            {
                SelviZa.CloudWorx.SCyRgdBdyTxf t = TransformUtils.GetTransformation();
                XYZ q = new XYZ(t.mU, t.mV, t.mW), p = new XYZ(0, 2, 2);
                return p + 2 * t.mS * q.CrossProduct(p) + 2 * q.CrossProduct(q.CrossProduct(p)) + new XYZ(t.mDx, t.mDy, t.mDz);
            }
            // The first run places the cloud; the second, cancelled, puts it back there.
            for (int run = 0; run < 2; run++)
            {
                Assert.Equal(Result.Succeeded, Run(new ManualTransformationsCommand()));
                Assert.True(new XYZ(1, 2, 3).IsAlmostEqualTo(Placed()), Placed().ToString());
            }
        }

        [Fact]
        public void MoveObjectAndAlignObjectPutTheWallOntoThePickedCloudPoints()
        {
            Wall wall = NewWall(new XYZ(4, 1, 0), new XYZ(6, 7, 0));
            double width = wall.WallType.Width;
            XYZ face = wall.Orientation * width / 2; // from the location line to the exterior face
            Assert.Equal(Result.Succeeded, Run(new MoveObjectCommand(), new Reference(wall, new XYZ(4, 1, 4) + face), new XYZ(0, 1, 4)));

            Curve line = ((LocationCurve)wall.Location).Curve;
            Assert.True((new XYZ(0, 1, 0) - face).IsAlmostEqualTo(line.GetEndPoint(0)), line.GetEndPoint(0).ToString());
            Assert.True((new XYZ(2, 7, 0) - face).IsAlmostEqualTo(line.GetEndPoint(1)), line.GetEndPoint(1).ToString());

            // The exterior face turns about the picked point onto the scanned face x=0, facing the
            // eye (+X); the body stands behind it.
            Assert.Equal(Result.Succeeded, Run(new AlignObjectCommand(), new Reference(wall, new XYZ(1, 4, 4)), new XYZ(0, 9, 4)));

            line = ((LocationCurve)wall.Location).Curve;
            Assert.Equal(new[] { Math.Round(-width / 2, 6), Math.Round(-width / 2, 6) }, new[] { line.GetEndPoint(0).X, line.GetEndPoint(1).X }.Select(x => Math.Round(x, 6)));
            Assert.Equal(9, line.Evaluate(0.5, true).Y, 6);
        }
    }
}
