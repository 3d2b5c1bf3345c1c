/*
 * Holds the dialog's input: an optional caption, the profile kind, whether rows carry names, and
 * units read from the document.
 */
using Autodesk.Revit.DB;

namespace CloudWorx.UIDialog
{
    public class TubeCatalogFormInput: ChooseTypeFormContainer
    {
        public string Title { get; set; }
        public Autodesk.Revit.DB.Units Units => Document.GetUnits();
        public FitProfileType FitProfileType { get; set; }
        public bool RowsHaveName { get; set; }
    }
}
