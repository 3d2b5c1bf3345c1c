/*
 * Starts and stops the add-in around each test, without a project file. It checks two engine
 * queries against real documents: the clipping a floor plan gets, and the point cloud a saved
 * document carries when it is reopened.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using SelviZa.CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // The add-in's state is static, so test classes don't run side by side (xunit.runner.json).
    public class ProjectTests : System.IDisposable
    {
        private readonly Application _app = new Application();
        private readonly UIApplication _uiApp;
        private readonly UIControlledApplication _host;
        private readonly CloudWorxApplication _addin = new CloudWorxApplication();

        public ProjectTests()
        {
            _uiApp = new UIApplication(_app);
            _host = new UIControlledApplication(_uiApp);
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
        }

        public void Dispose()
        {
            _addin.OnShutdown(_host);
        }

        [Fact]
        public void AFloorPlanShowsThePointsFromBelowItsLevelUpToItsCutPlane()
        {
            Document document = _app.NewProjectDocument("Plan");
            UIDocument uidoc = _uiApp.Activate(document);
            // The UI document is handed to CloudWorxProj before its camera parameters are asked
            // for; the view id they return selects the plan's clipping.
            CloudWorxProj.InitUIDocument(uidoc);
            ViewPlan plan = new FilteredElementCollector(document).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().First();

            PlanViewClipping clipping = CloudWorxProj.GetPlanViewClipping(CloudWorxProj.GetCameraParameters(uidoc, plan.Id)._ViewId);

            Assert.Equal(ViewType.FloorPlan, clipping._ViewType);
            Assert.Equal(2, clipping._NumLevelPlane);
            // z >= -1 (a foot under the level) and -z >= -4 (the cut plane 4 ft above it).
            double[] expected = { 0, 0, 1, -1, 0, 0, -1, -4 };
            // Two planes of four numbers each are compared to nine decimal places.
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], clipping._LevelPlanes[i], 9);
        }

        [Fact]
        public void ASavedDocumentWithAnotherSessionsPointCloudOpensWithTheOpenProject()
        {
            string file = Path.GetTempFileName();
            string saved = Path.ChangeExtension(file, ".rvt");
            // The three points span x 100..104, y 200..206 and z 10..14; the centre of that box,
            // (102, 203, 12), is what the reopened instance's origin must be.
            File.WriteAllLines(file, new[] { "100 200 10", "102 204 12", "104 206 14" });
            Assert.Equal(0, CwApi.LoadProjectEx(false, file));
            Document earlier = _app.NewProjectDocument("Saved");
            using (var trans = new Transaction(earlier, "earlier session"))
            {
                trans.Start();
                // The saved instance has an identity transform, so the origin checked below comes
                // from the reopening, not from the saved file.
                PointCloudType type = PointCloudType.Create(earlier, "CloudWorx", "CloudWorxPointCloud_1_someone");
                PointCloudInstance.Create(earlier, type.Id, Transform.Identity);
                trans.Commit();
            }
            earlier.SaveAs(saved, new SaveAsOptions());

            // The add-in's DocumentOpened handler runs.
            Document document = _app.OpenDocumentFile(saved);
            File.Delete(file);
            File.Delete(saved);

            PointCloudInstance instance = PointCloudInstanceMaintain.GetCurrentPointCloudInstance(document);
            Assert.NotNull(instance);
            // The project was opened again: its points reach the host relative to their centre.
            Assert.True(new XYZ(102, 203, 12).IsAlmostEqualTo(instance.GetTransform().Origin), instance.GetTransform().Origin.ToString());
        }
    }
}
