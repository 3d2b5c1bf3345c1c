/*
 * Tests the add-in's start and shutdown with a fresh host per test: the ribbon it builds, the
 * engine document created for a new Revit document, and what shutdown leaves behind. OnStartup is
 * called inside each test, so Dispose's OnShutdown follows a start, and the shutdown test can
 * start once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using SelviZa.CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // The add-in keeps static state (factories, engine), so the tests of the start run one by one.
    public class StartTests : IDisposable
    {
        private const string Tab = "CloudWorx";
        private readonly Application _app = new Application();
        private readonly UIControlledApplication _host;
        private readonly CloudWorxApplication _addin = new CloudWorxApplication();

        public StartTests()
        {
            _host = new UIControlledApplication(new UIApplication(_app));
        }

        public void Dispose()
        {
            _addin.OnShutdown(_host);
        }

        /// <summary>
        /// Flattens one level of pulldowns; ribbon items that are neither pulldowns nor push
        /// buttons are skipped.
        /// </summary>
        private static IEnumerable<PushButton> Buttons(RibbonPanel panel)
        {
            foreach (RibbonItem item in panel.GetItems())
            {
                if (item is PulldownButton pulldown)
                {
                    foreach (PushButton inner in pulldown.GetItems())
                        yield return inner;
                }
                else if (item is PushButton push)
                {
                    yield return push;
                }
            }
        }

        // An engine document exists for the host document when the engine knows its id.
        private static bool ReachedCloudWorxProj(Document document)
        {
            int id = document.GetHashCode();
            // True only when the engine returns the same id it was asked for.
            return CwApi.GetDocument(id) == id;
        }

        [Fact]
        public void StartupBuildsTheRibbonOfCommands()
        {
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));

            List<RibbonPanel> panels = _host.GetRibbonPanels(Tab);
            // The tab must hold exactly eleven panels, and none of them may be empty.
            Assert.Equal(11, panels.Count);
            var reached = new HashSet<string>();
            foreach (RibbonPanel panel in panels)
            {
                List<PushButton> buttons = Buttons(panel).ToList();
                Assert.NotEmpty(buttons);
                foreach (PushButton button in buttons)
                {
                    // ClassName is resolved in the add-in's assembly and must name a concrete
                    // IExternalCommand; its full name is then recorded.
                    Type command = typeof(CloudWorxApplication).Assembly.GetType(button.ClassName);
                    Assert.True(command != null, button.Name + ": no class " + button.ClassName);
                    Assert.True(typeof(IExternalCommand).IsAssignableFrom(command) && !command.IsAbstract, button.ClassName);
                    reached.Add(button.ClassName);
                }
            }

            // Every command class of the add-in is reached by a button. Types that mention WPF
            // don't load under Mono; no command class is among them.
            Type[] types;
            try { types = typeof(CloudWorxApplication).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // Because the comparison uses FullName, a command counts as reached only if a button's
            // ClassName is its full name.
            List<string> unreached = types
                .Where(t => typeof(IExternalCommand).IsAssignableFrom(t) && !t.IsAbstract && !reached.Contains(t.FullName))
                .Select(t => t.FullName).ToList();
            Assert.Empty(unreached);
        }

        [Fact]
        public void OpeningADocumentReachesCloudWorxProj()
        {
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
            Document document = _app.NewProjectDocument("Project1");
            Assert.True(ReachedCloudWorxProj(document));
        }

        [Fact]
        public void ShutdownUndoesTheStart()
        {
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
            Assert.Equal(Result.Succeeded, _addin.OnShutdown(_host));

            // After shutdown no view factory is left, and a new document gets no engine document.
            Assert.Null(FactoryCreator.ViewFactory);
            Assert.False(ReachedCloudWorxProj(_app.NewProjectDocument("Project2")));
            // The engine's registration is gone too: the add-in starts again (with a new ribbon).
            Assert.Equal(Result.Succeeded, _addin.OnStartup(new UIControlledApplication(new UIApplication(_app))));
        }
    }
}
