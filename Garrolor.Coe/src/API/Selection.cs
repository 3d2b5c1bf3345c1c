using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Element and family lookups shared by the import and export.
    /// </summary>
    public static class Selection
    {
        /// <summary>
        /// The placed elements of the active view whose category is one of the model categories.
        /// </summary>
        public static List<Element> FilterModelElements(Document doc)
        {
            var categories = new HashSet<int>(CategoryModel.GetModelCategories());
            var elements = new List<Element>();
            foreach (Element e in new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType())
            {
                if (e.Category != null && categories.Contains(e.Category.Id.GetHashCode()))
                {
                    elements.Add(e);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns the first type of family COE_{familyBase}. A family already in the list is used as
        /// it is; otherwise COE_{familyBase}.rfa is looked up in the Piping folder beside the
        /// assembly, loaded and added to the list. Null when neither gives a family; fileName then
        /// names the file that was looked for.
        /// </summary>
        public static FamilySymbol GetSymbol(this Document doc, string familyBase, ref List<Element> families, ref string fileName)
        {
            var familyName = string.Format(Const.FAMILY_TEMPLATE, familyBase);
            fileName = string.Format(Const.COE_FAMILY_FILE_NAMING, familyBase);
            var family = families.FirstOrDefault(f => f != null && f.Name.IsEqualTo(familyName)) as Family;
            if (family == null)
            {
                var dir = Path.Combine(File.GetApplicationPath(), Const.Piping_FAMILY);
                var fi = Directory.Exists(dir) ? File.FindInSubfolders(dir, fileName) : null;
                if (fi != null && doc.LoadFamily(fi.FullName, new OverwriteParameterLoadOptions(true, true), out family) && family != null)
                {
                    families.Add(family);
                }
            }
            return family?.GetFamilySymbol(0);
        }
    }
}
