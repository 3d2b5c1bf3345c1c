/*
 * Checks the project, display and info commands on four points whose columns are x y z intensity r
 * g b. HostPoints reads what the host sees after each command, so every test compares formatted,
 * sorted strings of position and colour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // Project, display and info buttons, on four points with intensity (of 255) and rgb.
    public class ProjectJobTests : JobTest
    {
        private static readonly string[] Points =
        {
            "0 0 0 51 255 0 0",
            "4 0 0 102 0 255 0",
            "0 4 0 153 0 0 255",
            "4 4 2 255 255 255 0",
        };

        public ProjectJobTests() : base("Room", Points) { }

        // The points the host gets from the cloud, in model coordinates, with their colours (0xBBGGRR).
        private IEnumerable<string> HostPoints()
        {
            // With no planes the filter keeps every point. Each point is moved to model
            // coordinates and its colour printed as six hex digits, so red is 0000FF.
            var cloud = new FilteredElementCollector(_document).OfClass(typeof(PointCloudInstance)).Cast<PointCloudInstance>().Single();
            Transform transform = cloud.GetTransform();
            return cloud.GetPoints(PointCloudFilterFactory.CreateMultiPlaneFilter(new List<Plane>()), 0.01, 1000)
                .Select(p => (transform.OfPoint(p), p.Color))
                .Select(p => FormattableString.Invariant($"{p.Item1.X:0.##} {p.Item1.Y:0.##} {p.Item1.Z:0.##} {p.Color:X6}"))
                .OrderBy(s => s).ToList();
        }

        [Fact]
        public void SaveProjectAsWritesTheLoadedPointsAndCloseProjectTakesTheCloudAway()
        {
            Assert.Equal(4, HostPoints().Count());
            string saved = Path.GetTempFileName();
            // The save path goes through an environment variable, which is cleared straight after
            // so later runs don't see it.
            Environment.SetEnvironmentVariable("CW_PROJECT_SAVE_FILE", saved);
            Assert.Equal(Result.Succeeded, Run(new SaveProjectAs()));
            Environment.SetEnvironmentVariable("CW_PROJECT_SAVE_FILE", null);
            // The saved file must repeat the four input lines exactly.
            Assert.Equal(Points, File.ReadAllLines(saved));
            File.Delete(saved);

            Assert.Equal(Result.Succeeded, Run(new CloseProject()));
            Assert.Empty(new FilteredElementCollector(_document).OfClass(typeof(PointCloudInstance)).ToElementIds());
        }

        [Fact]
        public void ImportPointCloudGivesTheHostTheImportedPoints()
        {
            // The engine's import dialog answers with CW_PROJECT_FILE, the file opened first: it now holds other points.
            File.WriteAllLines(_file, new[] { "10 20 3 0 0 255", "12 20 3 0 0 255" });

            Assert.Equal(Result.Succeeded, Run(new ImportModelSpaceView()));

            Assert.Equal(new[] { "10 20 3 FF0000", "12 20 3 FF0000" }, HostPoints());
        }

        [Fact]
        public void GrayScaleAndScannerColoursRecolourThePointsAndVisibilityOffLeavesTheMarkers()
        {
            Assert.Equal(Result.Succeeded, Run(new IntensityGrayScale()));
            // Gray scale repeats the intensity in all three channels: 51, 102, 153 and 255 give
            // 33, 66, 99 and FF.
            Assert.Equal(new[] { "0 0 0 333333", "0 4 0 999999", "4 0 0 666666", "4 4 2 FFFFFF" }, HostPoints());

            Assert.Equal(Result.Succeeded, Run(new ColorFromScanner()));
            // Scanner colours turn back into rgb, written as 0xBBGGRR: yellow 255, 255, 0 becomes
            // 00FFFF.
            Assert.Equal(new[] { "0 0 0 0000FF", "0 4 0 FF0000", "4 0 0 00FF00", "4 4 2 00FFFF" }, HostPoints());

            Assert.Equal(Result.Succeeded, Run(new PointCloudVisibility()));
            // With the points hidden, the host gets nine green markers: the eight corners of the
            // box x 0..4, y 0..4, z 0..2 and its centre (2, 2, 1). A second press brings the four
            // points back.
            var markers = from x in new[] { 0, 4 } from y in new[] { 0, 4 } from z in new[] { 0, 2 } select FormattableString.Invariant($"{x} {y} {z} 00FF00");
            Assert.Equal(markers.Append("2 2 1 00FF00").OrderBy(s => s), HostPoints());
            Assert.Equal(Result.Succeeded, Run(new PointCloudVisibility()));
            Assert.Equal(4, HostPoints().Count());
        }

        [Fact]
        public void PointCloudInfoShowsThePickedPointsPositionAndIntensity()
        {
            // (0, 4, 0) is the third point, with intensity 153; its position is shown in feet and
            // inches.
            string shown = RunPrinting(new PointCloudinfo(), new XYZ(0, 4, 0));

            Assert.Contains("Location in cloud: 0' - 0\", 4' - 0\", 0' - 0\"", shown);
            Assert.Contains("Intensity at pick: 153", shown);
        }

        [Fact]
        public void ChangeBackgroundColorTakesTheChosenColourAndTheNextPressRestoresIt()
        {
            View view = _document.ActiveView;
            ViewDisplayBackground before = view.GetBackground();

            // The colour passed to Run goes to sky, horizon and ground alike.
            Assert.Equal(Result.Succeeded, Run(new ChangeBackgroundColorToggler(), new Color(10, 20, 30)));
            ViewDisplayBackground custom = view.GetBackground();
            Assert.All(new[] { custom.SkyColor, custom.HorizonColor, custom.GroundColor },
                c => Assert.Equal(new[] { 10, 20, 30 }, new int[] { c.Red, c.Green, c.Blue }));

            Assert.Equal(Result.Succeeded, Run(new ChangeBackgroundColorToggler()));
            // Assert.Same demands the very object read before, not just equal colours.
            Assert.Same(before, view.GetBackground());
        }
    }
}
