using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Starts the add-in in the stand-in host on a point file, opens a project document and the point
    // project, and runs buttons as the host runs them; shared by the job tests.
    public abstract class JobTest : IDisposable
    {
        protected readonly Application _app = new Application();
        protected readonly UIApplication _uiApp;
        protected readonly UIControlledApplication _host;
        protected readonly CloudWorxApplication _addin = new CloudWorxApplication();
        protected readonly string _file = Path.GetTempFileName();
        protected readonly Document _document;
        protected Action<Form> _onDialog; // sets a dialog up before it is answered with OK

        protected JobTest(string title, IEnumerable<string> points)
        {
            File.WriteAllLines(_file, points);
            Environment.SetEnvironmentVariable("CW_PROJECT_FILE", _file);
            _uiApp = new UIApplication(_app);
            _host = new UIControlledApplication(_uiApp);
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
            _document = _app.NewProjectDocument(title);
            _uiApp.Activate(_document);
            Assert.Equal(Result.Succeeded, Run(new OpenProject()));
        }

        // A room on a half-foot grid: the floor z=0 and the wall x=0, 8 ft, and with backWall the wall y=8.
        protected static List<string> Room(bool backWall = false)
        {
            var lines = new List<string>();
            for (int a = 0; a <= 16; a++)
                for (int b = 0; b <= 16; b++)
                {
                    lines.Add(FormattableString.Invariant($"{a / 2.0} {b / 2.0} 0"));
                    if (b > 0)
                        lines.Add(FormattableString.Invariant($"0 {a / 2.0} {b / 2.0}"));
                    if (backWall && b > 0 && a > 0)
                        lines.Add(FormattableString.Invariant($"{a / 2.0} 8 {b / 2.0}"));
                }
            return lines;
        }

        public void Dispose()
        {
            Run(new CloseProject());
            _addin.OnShutdown(_host);
            Environment.SetEnvironmentVariable("CW_PROJECT_FILE", null);
            File.Delete(_file);
        }

        // Runs a button that succeeds and gives what the host's message dialogs printed.
        protected string RunPrinting(IExternalCommand command, params object[] input)
        {
            var printed = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(printed);
            try { Assert.Equal(Result.Succeeded, Run(command, input)); }
            finally { Console.SetOut(console); }
            return printed.ToString();
        }

        // Elements the test draws itself, in one transaction.
        protected T Draw<T>(Func<T> create)
        {
            using (var t = new Transaction(_document, "test"))
            {
                t.Start();
                T element = create();
                t.Commit();
                return element;
            }
        }

        // The control of that name on a dialog, as a test sets it up or presses it.
        protected static T Find<T>(Form dialog, string name) where T : Control => (T)dialog.Controls.Find(name, true).Single();

        // Types a file name into a file dialog's name box (the last plain ComboBox of Mono's dialog), as the user would.
        protected static void TypeFileName(Form dialog, string path)
        {
            dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
        }

        // Runs a button with the user's picks; every dialog it opens is answered with OK.
        protected Result Run(IExternalCommand command, params object[] input)
        {
            HostInput.Clear();
            foreach (object item in input)
                HostInput.Enqueue(item);
            using (var timer = new Timer { Interval = 100 })
            {
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    {
                        _onDialog?.Invoke(form);
                        // A dialog that OK leaves open for 10 s is closed, so the test fails rather than hangs.
                        if (++ticks > 100)
                            form.Close();
                        else
                            (form.AcceptButton as Button)?.PerformClick();
                    }
                };
                timer.Start();
                string message = "";
                Result result = command.Execute(new ExternalCommandData(_uiApp), ref message, new ElementSet());
                _uiApp.Idle();
                return result;
            }
        }
    }
}
