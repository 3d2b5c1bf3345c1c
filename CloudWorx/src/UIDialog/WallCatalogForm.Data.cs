/*
 * Holds the inputs the wall-type dialog reads: the Revit document, candidate wall types, an
 * optional detected wall thickness and a remembered type id. Units queries the document on every
 * read.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace CloudWorx.UIDialog
{
    public partial class WallCatalogForm
    {
        public class DataContainer
        {
            public Document Document { get; set; }

            public List<WallType> WallTypes { get; set; }

            public bool HasWallThickness { get; set; }

            public double WallThickness { get; set; }

            public ElementId RememberedWallTypeId { get; internal set; }

            public Units Units => Document.GetUnits();
        }
    }
}
