/*
 * Holds the input for a steel fitting form: a Revit document, its levels, and family symbols, each
 * paired with an integer.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx.UIDialog
{
    public class FitSteelFormInput
    {
        public Document Document
        {
            get;
            set;
        }
        public List<Level> Levels
        {
            get;
            set;
        }
        public List<(FamilySymbol, int)> Families
        {
            get;
            set;
        }
    };
}
