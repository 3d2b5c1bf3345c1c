using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Creates the host's native MEP and structural elements for the import.
    /// </summary>
    public static class Create
    {
        /// <summary>
        /// A pipe between the two points, or null when the host refuses it (the caller then builds
        /// a generic shape instead).
        /// </summary>
        public static Pipe CreatePipe(Document doc, PipingSystemType systemType, PipeType pipeType, Level level, XYZ start, XYZ end)
        {
            try
            {
                return Pipe.Create(doc, systemType.Id, pipeType.Id, level?.Id ?? ElementId.InvalidElementId, start, end);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A beam of the given type along start-end, hosted on the level closest below its lower end
        /// (or the lowest level when none is below).
        /// </summary>
        public static FamilyInstance CreateBeam(Document doc, FamilySymbol fs, XYZ start, XYZ end)
        {
            var z = Math.Min(start.Z, end.Z);
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            var level = levels.LastOrDefault(l => l.Elevation <= z + 1e-9) ?? levels.FirstOrDefault();
            return doc.Create.NewFamilyInstance(Line.CreateBound(start, end), fs, level, StructuralType.Beam);
        }
    }
}
