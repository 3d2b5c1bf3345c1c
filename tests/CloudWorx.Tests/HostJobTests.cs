using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // The add-in in the host stand-in with a new project document.
    public class HostJobTests : IDisposable
    {
        private readonly Application _app = new Application();
        private readonly UIApplication _uiApp;
        private readonly UIControlledApplication _host;
        private readonly CloudWorxApplication _addin = new CloudWorxApplication();
        private readonly Document _document;

        public HostJobTests()
        {
            _uiApp = new UIApplication(_app);
            _host = new UIControlledApplication(_uiApp);
            Assert.Equal(Result.Succeeded, _addin.OnStartup(_host));
            _document = _app.NewProjectDocument("Project1");
            CloudWorxProj.InitUIDocument(_uiApp.Activate(_document));
        }

        public void Dispose()
        {
            _addin.OnShutdown(_host);
        }

        // Fit Column's start: the shipped LoadSystemFamilies gives the round column the predicate asks for.
        [Fact]
        public void FitColumnLoadsTheRoundColumnFromTheShippedFamilies()
        {
            Util.LoadDefaultFamily(_document, BuiltInCategory.OST_Columns, (doc, family) => FitColumn.GetColumnType(doc, family) == ColumnType.Round);

            Family column = Assert.Single(Util.GetCategoryFamilies(_document, BuiltInCategory.OST_Columns));
            Assert.Equal(ColumnType.Round, FitColumn.GetColumnType(_document, column));
            Assert.Equal(1.5, Assert.Single(Util.GetFamilySymbols(_document, column)).LookupParameter("Diameter").AsDouble());
        }
    }
}
