/*
 * Exports the three scanned points from the project to a DXF file, then opens a family document,
 * makes it active and imports that DXF, expecting one instance named after the file.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // Buttons of the Family panel, in a project and in a family document the host opens: three scanned points.
    public class DocumentJobTests : JobTest
    {
        public DocumentJobTests() : base("Scan", new[] { "1 2 3", "4 5 6", "7 8 9" }) { }

        [Fact]
        public void ImportPointsInAFamilyDocumentAddsThePointsExportedFromTheProject()
        {
            string dxf = Path.ChangeExtension(_file, ".dxf");
            string rfa = Path.ChangeExtension(_file, ".rfa");
            File.WriteAllText(rfa, "category=OST_GenericModel");
            // The export's file dialog gets the DXF path typed in: the scan file's path with only
            // the extension changed.
            _onDialog = form => TypeFileName(form, dxf);
            Assert.Equal(Result.Succeeded, Run(new PublishPointsAsDxf()));
            Assert.Equal(3, File.ReadAllLines(dxf).Count(line => line == "POINT"));

            Document family = _app.OpenDocumentFile(rfa);
            // The import button then runs on the family, now the active document.
            _uiApp.Activate(family);
            Assert.Equal(Result.Succeeded, Run(new ImportDXFToFamily()));

            Assert.Equal(Path.GetFileName(dxf), Assert.Single(new FilteredElementCollector(family).OfClass(typeof(Instance))).Name);
            File.Delete(dxf);
            File.Delete(rfa);
        }
    }
}
