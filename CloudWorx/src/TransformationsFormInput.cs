/*
 * Bundles inputs for a transformations form: the transform from TransformUtils, the UI document,
 * its document and units, all read once in the constructor and exposed read-only.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using Garrolor.Base;
using System.Windows.Media.Media3D;

namespace CloudWorx
{
    public class TransformationsFormInput
    {
        public TransformationsFormInput(UIDocument document)
        {
            Transform = TransformUtils.GetTransformation();
            UiDocument = document;
            Document = document.Document;
            Units = Document.GetUnits();
        }

        public SCyRgdBdyTxf Transform { get; }

        public UIDocument UiDocument { get; }

        public Document Document { get; }

        public Units Units { get; }
    }
}
