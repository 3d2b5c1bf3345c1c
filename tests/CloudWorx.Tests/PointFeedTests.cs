/*
 * Starts the add-in on its own, without the JobTest base, with CW_PROJECT_FILE pointing at a
 * generated point file. It then opens that project into a new document and reads it back through
 * PointCloudInstance.GetPoints with a box filter. Dispose undoes the setup in reverse: it closes
 * the project, shuts the add-in down, clears the variable and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // The host reads the opened project's points through the add-in's point-cloud access.
    public class PointFeedTests : IDisposable
    {
        private readonly Application _app = new Application();
        private readonly UIApplication _uiApp;
        private readonly UIControlledApplication _host;
        private readonly CloudWorxApplication _addin = new CloudWorxApplication();
        private readonly string _file = Path.GetTempFileName();

        public PointFeedTests()
        {
            // A floor z=0 on a half-foot grid, 8 by 8 ft, and a wall x=0.
            var lines = new List<string>();
            // Each line carries two points joined by \n, so 289 lines hold 578 points. The wall
            // points start at z = 0.25, off the floor row at x = 0.
            for (int a = 0; a <= 16; a++)
                for (int b = 0; b <= 16; b++)
                    lines.Add(FormattableString.Invariant($"{a / 2.0} {b / 2.0} 0\n0 {a / 2.0} {b / 2.0 + 0.25}"));
            File.WriteAllLines(_file, lines);
            Environment.SetEnvironmentVariable("CW_PROJECT_FILE", _file);
            _uiApp = new UIApplication(_app);
            _host = new UIControlledApplication(_uiApp);
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
        }

        public void Dispose()
        {
            string message = "";
            new CloseProject().Execute(new ExternalCommandData(_uiApp), ref message, new ElementSet());
            _addin.OnShutdown(_host);
            Environment.SetEnvironmentVariable("CW_PROJECT_FILE", null);
            File.Delete(_file);
        }

        [Fact]
        public void GetPointsWithAFilterGivesTheProjectsPointsInsideIt()
        {
            Document document = _app.NewProjectDocument("Room");
            _uiApp.Activate(document);
            string message = "";
            Assert.Equal(Result.Succeeded, new OpenProject().Execute(new ExternalCommandData(_uiApp), ref message, new ElementSet()));
            _uiApp.Idle();
            // Single fails unless opening the project left exactly one point cloud instance in the
            // document.
            var cloud = new FilteredElementCollector(document).OfClass(typeof(PointCloudInstance)).Cast<PointCloudInstance>().Single();

            // 0.9 <= x <= 3.1, 0.9 <= y <= 2.1, -0.1 <= z <= 0.1 in model coordinates: 5 x 3 floor points.
            var planes = new List<Plane>();
            // Each axis gets one plane with normal n through the low corner and one with -n
            // through the high corner. The filter keeps points on the positive side of all six,
            // which is the box.
            foreach (XYZ n in new[] { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ })
            {
                planes.Add(Plane.CreateByNormalAndOrigin(n, new XYZ(0.9, 0.9, -0.1)));
                planes.Add(Plane.CreateByNormalAndOrigin(-n, new XYZ(3.1, 2.1, 0.1)));
            }
            // Up to 1000 points are asked for, more than the 578 in the file.
            PointCollection points = cloud.GetPoints(PointCloudFilterFactory.CreateMultiPlaneFilter(planes), 0.01, 1000);

            Transform transform = cloud.GetTransform();
            // Points come in cloud coordinates and are moved to model coordinates; "0.##" prints
            // 1.0 as "1", matching the expected strings.
            var got = points.Select(p => transform.OfPoint(p)).Select(p => FormattableString.Invariant($"{p.X:0.##} {p.Y:0.##} {p.Z:0.##}"));
            var expected = from x in new[] { 1, 1.5, 2, 2.5, 3 } from y in new[] { 1, 1.5, 2 } select FormattableString.Invariant($"{x} {y} 0");
            Assert.Equal(expected.OrderBy(s => s), got.OrderBy(s => s));
        }
    }
}
