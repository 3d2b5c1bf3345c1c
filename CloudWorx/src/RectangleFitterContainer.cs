/*
 * Carries the document, its units, its levels and the usable families into the settings dialog;
 * SetFittingSettings fills it once before picking starts.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx
{
    public class RectangleFitterContainer
    {
        public Units Units
        {
            get;
            set;
        }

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

        public List<Family> Families
        {
            get;
            set;
        }
    }
}
