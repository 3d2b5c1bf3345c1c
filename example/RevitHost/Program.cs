using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;

namespace RevitHost
{
    /// <summary>
    /// Does the host's part: starts the add-in, opens a new document, presses the ribbon buttons
    /// named on the command line and shuts the add-in down.
    ///   RevitHost [--project points.txt] Button [input...] [Button [input...]]...
    /// The inputs after a button are the user's answers to it, in order: x,y,z (a picked point),
    /// x,y,z/x,y,z (a picked box), #id (a picked element), yes, no, close (a dialog's answer).
    /// --project names the point file the engine opens when asked for a project.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var steps = new List<KeyValuePair<string, List<object>>>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--project" && i + 1 < args.Length)
                {
                    Environment.SetEnvironmentVariable("CW_PROJECT_FILE", Path.GetFullPath(args[++i]));
                    continue;
                }
                object input = ParseInput(args[i]);
                if (input == null)
                {
                    steps.Add(new KeyValuePair<string, List<object>>(args[i], new List<object>()));
                }
                else if (steps.Count > 0)
                {
                    steps[steps.Count - 1].Value.Add(input);
                }
                else
                {
                    Console.Error.WriteLine("Input before any button: " + args[i]);
                    return 2;
                }
            }

            var application = new Application();
            var uiApplication = new UIApplication(application);
            var host = new UIControlledApplication(uiApplication);
            var addin = new CloudWorxApplication();
            Result started = addin.OnStartup(host);
            Console.WriteLine("OnStartup: " + started);
            if (started != Result.Succeeded)
            {
                return 1;
            }

            Document document = application.NewProjectDocument("Project1");
            uiApplication.Activate(document);

            var added = new List<ElementId>();
            var modified = new List<ElementId>();
            var deleted = new List<ElementId>();
            application.DocumentChanged += (sender, e) =>
            {
                added.AddRange(e.GetAddedElementIds());
                modified.AddRange(e.GetModifiedElementIds());
                deleted.AddRange(e.GetDeletedElementIds());
            };

            foreach (var step in steps)
            {
                PushButton button = host.FindPushButton(step.Key);
                if (button == null)
                {
                    Console.WriteLine(step.Key + ": no such button");
                    continue;
                }
                HostInput.Clear();
                step.Value.ForEach(HostInput.Enqueue);
                added.Clear();
                modified.Clear();
                deleted.Clear();

                var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true));
                string message = "";
                Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                // The host is idle after a command: raised external events run then.
                uiApplication.Idle();

                Console.WriteLine(step.Key + ": " + result + (message.Length > 0 ? " (" + message + ")" : ""));
                Print(document, "added", added);
                Print(document, "changed", modified.Except(added).ToList());
                // Elements added and deleted again within the command are left out.
                deleted.Except(added).Distinct().ToList().ForEach(id => Console.WriteLine("  deleted " + id));
            }

            Console.WriteLine("OnShutdown: " + addin.OnShutdown(host));
            return 0;
        }

        private static void Print(Document document, string what, IList<ElementId> ids)
        {
            foreach (ElementId id in ids.Distinct())
            {
                Element e = document.GetElement(id);
                if (e != null)
                {
                    Console.WriteLine("  {0} {1} {2} {3} \"{4}\"", what, id, e.GetType().Name, e.Category?.Name, e.Name);
                }
            }
        }

        private static object ParseInput(string arg)
        {
            if (arg.StartsWith("#") && long.TryParse(arg.Substring(1), out long id))
            {
                return new ElementId(id);
            }
            foreach (TaskDialogResult answer in new[] { TaskDialogResult.Yes, TaskDialogResult.No, TaskDialogResult.Close })
            {
                if (string.Equals(arg, answer.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return answer;
                }
            }
            string[] corners = arg.Split('/');
            XYZ[] points = corners.Select(ParsePoint).ToArray();
            if (points.All(p => p != null))
            {
                return points.Length == 1 ? (object)points[0] : points;
            }
            return null;
        }

        private static XYZ ParsePoint(string text)
        {
            string[] parts = text.Split(',');
            double[] v = new double[3];
            if (parts.Length != 3)
            {
                return null;
            }
            for (int i = 0; i < 3; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
                {
                    return null;
                }
            }
            return new XYZ(v[0], v[1], v[2]);
        }
    }
}
