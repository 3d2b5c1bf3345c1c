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
    ///   RevitHost [--project points.txt] [--open FILE] Button [input...] [Button [input...] | --open FILE | --save-as FILE]...
    /// The inputs after a button are the user's answers to it, in order: x,y,z (a picked point),
    /// x,y,z/x,y,z (a picked box), #id (a picked element), #id@x,y,z (a pick on an element at a point),
    /// rgb:r,g,b (a picked colour), yes, no, close (a dialog's answer).
    /// --project names the point file the engine opens when asked for a project.
    /// --open opens a document file as the host's Open does and makes it the active document; before the
    /// first button it takes the place of the new document. --save-as saves the active document to a file
    /// as the host's Save As does.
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
                if ((args[i] == "--open" || args[i] == "--save-as") && i + 1 < args.Length)
                {
                    steps.Add(new KeyValuePair<string, List<object>>(args[i], new List<object> { Path.GetFullPath(args[++i]) }));
                    continue;
                }
                object input = ParseInput(args[i]);
                if (input == null)
                {
                    steps.Add(new KeyValuePair<string, List<object>>(args[i], new List<object>()));
                }
                else if (steps.Count > 0 && !steps[steps.Count - 1].Key.StartsWith("--"))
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

            Document document = null;
            if (steps.Count == 0 || steps[0].Key != "--open")
            {
                document = application.NewProjectDocument("Project1");
                uiApplication.Activate(document);
            }

            int exitCode = 0;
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
                if (step.Key == "--open" || step.Key == "--save-as")
                {
                    string file = (string)step.Value[0];
                    added.Clear();
                    modified.Clear();
                    deleted.Clear();
                    try
                    {
                        if (step.Key == "--save-as")
                        {
                            document.SaveAs(file, new SaveAsOptions { OverwriteExistingFile = true });
                        }
                        else
                        {
                            // The add-in's DocumentOpened handler runs here.
                            document = application.OpenDocumentFile(file);
                            uiApplication.Activate(document);
                        }
                    }
                    catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
                    {
                        Console.WriteLine(step.Key + " " + file + ": " + e.Message);
                        exitCode = 1;
                        break;
                    }
                    Console.WriteLine("{0} {1}: {2} document \"{3}\"", step.Key, file, document.IsFamilyDocument ? "family" : "project", document.Title);
                    PrintChanges(document, added, modified, deleted);
                    continue;
                }
                PushButton button = host.FindPushButton(step.Key);
                if (button == null)
                {
                    Console.WriteLine(step.Key + ": no such button");
                    continue;
                }
                HostInput.Clear();
                step.Value.ForEach(input => HostInput.Enqueue(input is Tuple<ElementId, XYZ> pick ? PickOn(document, pick) : input));
                added.Clear();
                modified.Clear();
                deleted.Clear();

                var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true));
                string message = "";
                // As the host does, the command's changes are undone unless it succeeds.
                var undo = new TransactionGroup(document, step.Key);
                undo.Start();
                Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                if (result == Result.Succeeded)
                {
                    undo.Assimilate();
                }
                else
                {
                    undo.RollBack();
                    added.Clear();
                    modified.Clear();
                    deleted.Clear();
                }
                // The host is idle after a command: raised external events run then.
                uiApplication.Idle();

                Console.WriteLine(step.Key + ": " + result + (message.Length > 0 ? " (" + message + ")" : ""));
                PrintChanges(document, added, modified, deleted);
            }

            Console.WriteLine("OnShutdown: " + addin.OnShutdown(host));
            return exitCode;
        }

        private static void PrintChanges(Document document, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            Print(document, "added", added);
            Print(document, "changed", modified.Except(added).ToList());
            // Elements added and deleted again within the command, or restored by a rollback, are left out.
            deleted.Except(added).Distinct().Where(id => document.GetElement(id) == null).ToList().ForEach(id => Console.WriteLine("  deleted " + id));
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

        // A pick on the element at the point (the host resolves it to the face there); the bare id
        // when the element is not in the document.
        private static object PickOn(Document document, Tuple<ElementId, XYZ> pick)
        {
            Element element = document.GetElement(pick.Item1);
            return element == null ? (object)pick.Item1 : new Reference(element, pick.Item2);
        }

        private static object ParseInput(string arg)
        {
            if (arg.StartsWith("#") && long.TryParse(arg.Substring(1), out long id))
            {
                return new ElementId(id);
            }
            string[] at = arg.Split('@');
            if (at.Length == 2 && at[0].StartsWith("#") && long.TryParse(at[0].Substring(1), out id) && ParsePoint(at[1]) != null)
            {
                return Tuple.Create(new ElementId(id), ParsePoint(at[1]));
            }
            byte[] rgb = new byte[3];
            if (arg.StartsWith("rgb:") && arg.Substring(4).Split(',') is string[] c && c.Length == 3
                && Enumerable.Range(0, 3).All(i => byte.TryParse(c[i], out rgb[i])))
            {
                return new Color(rgb[0], rgb[1], rgb[2]);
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
