/*
 * Runs the COE import and export controllers from start to finish against a new Revit project for
 * each test, then checks the elements or file entities they produce. NewHost builds the active
 * document. Import writes shapes to a temporary .coe file and runs the import controller inside a
 * transaction. Export runs the export controller while a Windows Forms timer answers its save
 * dialog, then reads the written file back with CoeImport. File-side lengths are in metres and
 * Revit-side lengths in feet, so expected values are divided by Feet, and every helper asserts
 * that its controller logged nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using Garrolor.Coe.Tools;
using Garrolor.Coe.Tools.Models;
using SelviZa.CycloneModel.Geometry;
using SelviZa.CycloneModel.Geometry.Exchange;
using SelviZa.LinearAlgebra;
using Xunit;
using HostApplication = Autodesk.Revit.ApplicationServices.Application;

namespace Garrolor.Coe.Tests
{
    public class CoeJobTests
    {
        /// <summary>
        /// Metres per international foot: dividing a metre value by it gives Revit's internal feet,
        /// e.g. 3 m / 0.3048 ≈ 9.8425 ft.
        /// </summary>
        private const double Feet = 0.3048;

        /// <summary>
        /// Each test calls this first, so every test works on its own new project document instead
        /// of one left over from an earlier test.
        /// </summary>
        internal static (UIApplication, Document) NewHost()
        {
            var uiapp = new UIApplication(new HostApplication());
            Document doc = uiapp.Application.NewProjectDocument("Coe");
            // The document is activated because Import and Export reach it through
            // uiapp.ActiveUIDocument.Document.
            uiapp.Activate(doc);
            // Resets the foot choice to the international foot, since CoeRuleTests switches it to
            // survey feet and restores it only in its own finally block.
            Extensions.SetUSSurveyFeet(false);
            Extensions.SetProjectTransform(doc);
            return (uiapp, doc);
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each call yields a new name in
        /// the temp folder; these files are not deleted afterwards.
        /// </summary>
        internal static string TempFile(string extension) =>
            Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);

        [Fact]
        public void ImportCreatesPipesFittingsBoxAndMesh()
        {
            var (uiapp, doc) = NewHost();
            var vertices = new List<Point3DFloat> { new Point3DFloat(0, 0, 0), new Point3DFloat(1, 0, 0), new Point3DFloat(0, 1, 0), new Point3DFloat(1, 1, 0) };
            // Mixes shapes that become native pipe elements (cylinder, elbow, tee) with shapes
            // that do not (box, mesh), so each can be checked in its own controller list.
            ImportCoeController controller = Import(uiapp,
                new CmCylinder(new Point3D(0, 0, 1), new Point3D(3, 0, 1), 0.05),
                new CmElbow(new Point3D(4, 0, 1), new Quaternion(), 0.05, 0.3, Math.PI / 2, 0),
                new CmTee(new Point3D(0, 3, 1), new Quaternion(), 0.05, 0.04, 0.4, 0.2),
                new CmRectangularBox(new Point3D(5, 5, 1), new Quaternion(), new Vector3D(1, 2, 3)),
                new CmTriangularMesh(new Point3D(6, 0, 0), vertices, new List<int> { 0, 1, 2, 3 }, new List<int> { 4 }));

            // Assert.Single also fails the test if the cylinder produced anything other than
            // exactly one pipe.
            Curve axis = ((LocationCurve)Assert.Single(controller.Pipes).Pipe.Location).Curve;
            // The cylinder starts at z = 1 m, which must arrive as 1 / 0.3048 ≈ 3.281 ft.
            Assert.True(axis.GetEndPoint(0).IsAlmostEqualTo(new XYZ(0, 0, 1 / Feet)));
            Assert.Equal(3 / Feet, axis.Length, 6);
            Assert.Equal("COE_Elbow", Assert.Single(controller.Elbows).Elbow.Symbol.Family.Name);
            Assert.Equal("COE_Tee", Assert.Single(controller.Tees).Tee.Symbol.Family.Name);
            // The box and the mesh have no native counterpart, so both are expected as
            // DirectShapes.
            Assert.Equal(2, controller.OtherGeometries.Count);
            Assert.All(controller.OtherGeometries, g => Assert.IsType<DirectShape>(g.Entity));
            Mesh mesh = controller.OtherGeometries.SelectMany(g => g.Entity.get_Geometry(new Options())).OfType<Mesh>().Single();
            Assert.Equal(2, mesh.NumTriangles);
            // The first vertex of the first triangle is expected at the mesh origin (6, 0, 0) m,
            // converted to feet.
            Assert.True(mesh.get_Triangle(0).get_Vertex(0).DistanceTo(new XYZ(6 / Feet, 0, 0)) < 1e-5); // vertices are floats
        }

        [Fact]
        public void ExportWritesPipesWallsAndFloorsThatReadBack()
        {
            var (uiapp, doc) = NewHost();
            // The pipe, wall and floor go on the level at elevation 0; First throws if the new
            // project has no such level.
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First(l => l.Elevation == 0);
            using (var t = new Transaction(doc, "Model"))
            {
                t.Start();
                var systemType = new FilteredElementCollector(doc).OfClass(typeof(PipingSystemType)).First();
                var pipeType = new FilteredElementCollector(doc).OfClass(typeof(PipeType)).First();
                // These coordinates are already in feet, the unit the Revit API takes.
                Pipe.Create(doc, systemType.Id, pipeType.Id, level.Id, new XYZ(0, 0, 5), new XYZ(10, 0, 5));
                Wall.Create(doc, Line.CreateBound(new XYZ(0, 10, 0), new XYZ(20, 10, 0)), level.Id, false);
                var floorType = new FilteredElementCollector(doc).OfClass(typeof(FloorType)).First();
                var outline = new CurveLoop();
                XYZ[] corners = { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 10, 0), new XYZ(0, 10, 0) };
                for (int i = 0; i < 4; i++)
                {
                    // The modulo closes the loop: for i = 3 the edge runs from corner 3 back to
                    // corner 0.
                    outline.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
                }
                Floor.Create(doc, new List<CurveLoop> { outline }, floorType.Id, level.Id);
                t.Commit();
            }

            // Turning on ExportNativeArchitectural makes the wall and floor appear as the two
            // extrusions, beside the single Cylinder for the pipe.
            List<GeometricObj> entities = Export(uiapp, m => m.ExportNativeArchitectural = true);
            // Type names are sorted, so the check does not depend on the order in which entities
            // are written.
            Assert.Equal(new[] { "Cylinder", "PlanarPolylineExtrusion", "PlanarPolylineExtrusion" }, entities.Select(e => e._Type).OrderBy(n => n));
            GeometricObj cylinder = entities.Single(e => e._Type == "Cylinder");
            // The pipe ends are compared with the feet values they were built with, because
            // reading the file back converts its metres to feet again.
            Assert.True(((Point3D)cylinder._Parameters[0]).ToXYZ().IsAlmostEqualTo(new XYZ(0, 0, 5)));
            Assert.True(((Point3D)cylinder._Parameters[1]).ToXYZ().IsAlmostEqualTo(new XYZ(10, 0, 5)));
        }

        [Fact]
        public void ImportedElbowKeepsItsSizesOnExport()
        {
            var (uiapp, _) = NewHost();
            Import(uiapp, new CmElbow(new Point3D(4, 0, 1), new Quaternion(), 0.05, 0.3, Math.PI / 3, 0));

            // Sizes come back in feet (0.05 m ≈ 0.164 ft), while the bend angle has no unit and
            // comes back unchanged as π/3.
            GeometricObj elbow = Assert.Single(Export(uiapp, m => m.ExportNativePiping = true));
            Assert.Equal("Elbow", elbow._Type);
            Assert.Equal(0.05 / Feet, elbow._Parameters[2].ToDouble(), 6);
            Assert.Equal(0.3 / Feet, elbow._Parameters[3].ToDouble(), 6);
            Assert.Equal(Math.PI / 3, elbow._Parameters[4].ToDouble(), 6);
        }

        [Fact]
        public void ImportedFlangeAlongMinusYKeepsItsDirectionOnExport()
        {
            var (uiapp, _) = NewHost();
            // The flange runs from (4, 0, 1) to (4, -1, 1), so its axis points along -Y.
            Import(uiapp, new CmFlange(new Point3D(4, 0, 1), new Point3D(4, -1, 1), 0.05, 0.1, 0.02));

            GeometricObj flange = Assert.Single(Export(uiapp, m => m.ExportNativePiping = true));
            Assert.Equal("Flange", flange._Type);
            // Rotating +Z by the exported orientation gives the flange axis, which must still
            // point along -Y after the round trip.
            Vector3D axis = (Quaternion)flange._Parameters[1] * Vector3D.ZAxis;
            Assert.True(axis.ToXYZ().IsAlmostEqualTo(-XYZ.BasisY));
        }

        /// <summary>
        /// The second case points the reducer along -Z, opposite the reference axis, where the
        /// orientation has to turn +Z by half a turn.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(0, 0, -1)]
        public void ImportedReducerKeepsItsDirectionOnExport(double x, double y, double z)
        {
            var (uiapp, _) = NewHost();
            // The end point is the start plus the direction, so the reducer is 1 m long along (x,
            // y, z).
            Import(uiapp, new CmReducer(new Point3D(4, 0, 1), new Point3D(4 + x, y, 1 + z), new Vector3D(x, y, z), 0.1, 0.05));

            GeometricObj reducer = Assert.Single(Export(uiapp, m => m.ExportNativePiping = true));
            Assert.Equal("Reducer", reducer._Type);
            Vector3D axis = (Quaternion)reducer._Parameters[1] * Vector3D.ZAxis;
            Assert.True(axis.ToXYZ().IsAlmostEqualTo(new XYZ(x, y, z)));
        }

        [Fact]
        public void ImportedTiltedEllipticArcKeepsItsAnglesOnExport()
        {
            var (uiapp, _) = NewHost();
            // Tilted 45° about X, so the arc is out of the XY plane; the last two arguments, 0.5
            // and 1.2, are expected back unchanged as parameters 4 and 5.
            Import(uiapp, new CmEllipticArc3d(new Point3D(1, 2, 3), new Quaternion(Vector3D.XAxis, Math.PI / 4), 2, 1, 0.5, 1.2));

            // The options delegate changes nothing, so the default export settings must still
            // write the arc.
            GeometricObj arc = Assert.Single(Export(uiapp, m => { }));
            Assert.Equal("EllipticArc3d", arc._Type);
            Assert.Equal(0.5, arc._Parameters[4].ToDouble(), 6);
            Assert.Equal(1.2, arc._Parameters[5].ToDouble(), 6);
        }

        [Fact]
        public void ExportWritesAStructuralColumnAsABox()
        {
            var (uiapp, doc) = NewHost();
            string family = TempFile(".rfa");
            // The family file is a text description: a structural column category and an extrusion
            // of a 1 × 2 rectangle through (0, 0, 10), which the box sizes below must reproduce.
            System.IO.File.WriteAllLines(family, new[] { "category=OST_StructuralColumns", "extrusion=0,0,0;1,0,0;1,2,0;0,2,0|0,0,10" });
            using (var t = new Transaction(doc, "Column"))
            {
                t.Start();
                doc.LoadFamily(family, null, out Family loaded);
                var symbol = (FamilySymbol)doc.GetElement(loaded.GetFamilySymbolIds().Single());
                // A family symbol must be activated before instances of it can be placed.
                symbol.Activate();
                doc.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.Column);
                t.Commit();
            }

            // Console output is captured because the exporter prints its per-category statistics
            // there.
            var statistics = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(statistics);
            GeometricObj box;
            try
            {
                box = Assert.Single(Export(uiapp, m => { }));
            }
            finally
            {
                // Restored in finally, so a failing export does not leave later tests writing into
                // the StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("Column: Exported 1", statistics.ToString());
            Assert.Equal("RectangularBox", box._Type);
            var size = (Vector3D)box._Parameters[2];
            // Extents are rounded to 6 places and sorted, so the check holds whichever box axis
            // each extent is assigned to.
            Assert.Equal(new[] { 1.0, 2.0, 10.0 }, new[] { size.X, size.Y, size.Z }.Select(d => Math.Round(d, 6)).OrderBy(d => d));
        }

        [Fact]
        public void ExportWritesAnExtrudedCylinderAlongMinusXAsACylinder()
        {
            var (uiapp, doc) = NewHost();
            using (var t = new Transaction(doc, "Cylinder"))
            {
                t.Start();
                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero);
                // A circle of radius 1 ft in the plane normal to X, built from two half arcs that
                // meet at angles 0 and π.
                var circle = CurveLoop.Create(new List<Curve> { Arc.Create(plane, 1, 0, Math.PI), Arc.Create(plane, 1, Math.PI, 2 * Math.PI) });
                // Extruding 10 ft along -X gives a solid from x = 0 to x = -10, whose end points
                // the exported Cylinder must carry.
                Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { circle }, -XYZ.BasisX, 10);
                DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel)).SetShape(new List<GeometryObject> { solid });
                t.Commit();
            }

            GeometricObj cylinder = Assert.Single(Export(uiapp, m => { }));
            Assert.Equal("Cylinder", cylinder._Type);
            Assert.True(((Point3D)cylinder._Parameters[0]).ToXYZ().IsAlmostEqualTo(XYZ.Zero));
            Assert.True(((Point3D)cylinder._Parameters[1]).ToXYZ().IsAlmostEqualTo(new XYZ(-10, 0, 0)));
        }

        private static ImportCoeController Import(UIApplication uiapp, params CmGeometricObj[] objects)
        {
            string file = TempFile(".coe");
            // The writer's using block ends before the controller opens the file, so the import
            // reads the file only after the writer has been disposed.
            using (var writer = new CmExportCoe(file))
            {
                foreach (CmGeometricObj obj in objects)
                {
                    writer.AddEntity(obj);
                }
            }
            // With coordinate prompting off, Execute needs no dialog answered here.
            var controller = new ImportCoeController(uiapp) { SelectedFile = file, ShouldPromptCoordSys = false };
            // Execute creates elements, which Revit allows only inside an open transaction.
            using (var t = new Transaction(uiapp.ActiveUIDocument.Document, "Execute"))
            {
                t.Start();
                controller.Execute();
                t.Commit();
            }
            // Failing on any log entry turns a shape the importer skipped into a test failure,
            // even when the later assertions would pass.
            Assert.Empty(controller.Logs);
            return controller;
        }

        /// <summary>
        /// Runs the export with the given options, answering its save dialog, and reads the file back.
        /// </summary>
        private static List<GeometricObj> Export(UIApplication uiapp, Action<UiExportCoeModel> options)
        {
            var controller = new ExportCoeController(uiapp, "COE files (*.coe)|*.coe");
            // Options are applied to the UI model before Execute reads them.
            options(controller.UiModel);
            string file = TempFile(".coe");
            using (var t = new Transaction(uiapp.ActiveUIDocument.Document, "Export COE"))
            {
                t.Start();
                // The answering timer is live only around Execute; disposing it afterwards stops
                // the timer even if it never found a dialog.
                using (SaveDialogAnswer(file))
                {
                    controller.Execute();
                }
                t.Commit();
            }
            Assert.Empty(controller.Logs);
            // Reading back converts the file's metres to feet, so callers compare entities with
            // Revit-side values.
            using var import = new CoeImport(file);
            import.InitIdentityUcs();
            // ToList reads every entity before the using declaration disposes the import at the
            // end of the method.
            return import.Entities.ToList();
        }

        /// <summary>
        /// Answers the next save dialog with the given file, as the user would.
        /// </summary>
        internal static IDisposable SaveDialogAnswer(string fileName) => Answer(form =>
        {
            // The file name box is taken to be the first editable (DropDown style) combo box in
            // the form.
            var name = Descendants(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            // The ampersand is dropped, so a mnemonic caption such as "&Save" still matches.
            var save = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
            if (name == null || save == null)
            {
                // Returning false lets the timer go on checking other forms and later ticks until
                // the save dialog opens.
                return false;
            }
            name.Text = fileName;
            save.PerformClick();
            return true;
        });

        /// <summary>
        /// Picks an item of the next list dialog and presses its OK button.
        /// </summary>
        internal static IDisposable ListDialogAnswer(string item) => Answer(form =>
        {
            var list = Descendants(form).OfType<ListBox>().FirstOrDefault();
            var ok = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
            if (list == null || ok == null)
            {
                return false;
            }
            // The item is selected by value, so the string must equal an entry in the list.
            list.SelectedItem = item;
            ok.PerformClick();
            return true;
        });

        private static IDisposable Answer(Func<Form, bool> answer)
        {
            // A Windows Forms timer raises Tick on the thread that pumps messages, so it also
            // fires while a modal dialog's message loop runs and can act on that dialog's
            // controls.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The open forms are copied with ToList because clicking a button can close a form
                // and change Application.OpenForms during the loop.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    if (answer(form))
                    {
                        // Stopping after the first answered form keeps the timer from answering a
                        // later dialog as well.
                        timer.Stop();
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Walks the control tree depth first, each parent before its children, because a dialog's
        /// boxes and buttons may sit inside nested panels instead of directly on the form.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control c in Descendants(child))
                {
                    yield return c;
                }
            }
        }
    }
}
