// Stand-in of the host's API (Autodesk.Revit.DB): element ids and the built-in category and parameter enums.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>Element id with value semantics; hashes to its value. Built-in categories use the host's negative numbers.</summary>
    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(long id) { Value = id; }
        public ElementId(int id) { Value = id; }
        public ElementId(BuiltInCategory id) { Value = (long)id; }
        internal ElementId(BuiltInParameter id) { Value = (long)id; }

        public long Value { get; }

        public static ElementId InvalidElementId => new ElementId(-1L);

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => (int)Value;
        public int CompareTo(ElementId other) => other is null ? 1 : Value.CompareTo(other.Value);

        public static bool operator ==(ElementId l, ElementId r) => l is null ? r is null : l.Equals(r);
        public static bool operator !=(ElementId l, ElementId r) => !(l == r);

        public override string ToString() => Value.ToString();
    }

    /// <summary>Built-in categories, with the host's numbers.</summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Columns = -2000100,
        OST_ConduitFitting = -2008128,
        OST_Doors = -2000023,
        OST_DuctFitting = -2008010,
        OST_GenericModel = -2000151,
        OST_IOSSketchGrid = -2000510,
        OST_Levels = -2000240,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_StructConnectionAnchors = -2009049,
        OST_StructConnectionBolts = -2009048,
        OST_StructConnectionHoles = -2009050,
        OST_StructConnectionPlateEdges = -2009060,
        OST_StructConnectionPlates = -2009045,
        OST_StructConnectionProfiles = -2009047,
        OST_StructConnectionShearStuds = -2009051,
        OST_StructConnectionWelds = -2009052,
        OST_StructuralColumns = -2001330,
        OST_StructuralFraming = -2001320,
        OST_Views = -2000279,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
    }

    /// <summary>Built-in parameters the add-in reads or writes.</summary>
    public enum BuiltInParameter
    {
        CURVE_ELEM_DIAMETER = 0,
        CURVE_ELEM_LENGTH = 1,
        FABRICATION_PART_TYPE_TO_FABRICATE = 2,
        FAMILY_BASE_LEVEL_OFFSET_PARAM = 3,
        FAMILY_CONTENT_PART_TYPE = 4,
        FAMILY_TOP_LEVEL_OFFSET_PARAM = 5,
        FAMILY_TOP_LEVEL_PARAM = 6,
        FLOOR_HEIGHTABOVELEVEL_PARAM = 7,
        INSTANCE_REFERENCE_LEVEL_PARAM = 8,
        INSTANCE_SILL_HEIGHT_PARAM = 9,
        RBS_CABLETRAY_HEIGHT_PARAM = 10,
        RBS_CABLETRAY_WIDTH_PARAM = 11,
        RBS_CONDUIT_DIAMETER_PARAM = 12,
        RBS_CONDUIT_STANDARD_TYPE_PARAM = 13,
        RBS_CURVE_DIAMETER_PARAM = 14,
        RBS_CURVE_HEIGHT_PARAM = 15,
        RBS_CURVE_WIDTH_PARAM = 16,
        RBS_PIPE_DIAMETER_PARAM = 17,
        RBS_PIPE_SEGMENT_PARAM = 18,
        ROOF_LEVEL_OFFSET_PARAM = 19,
        ROOF_SLOPE = 20,
        STRUCTURAL_ANALYTICAL_MODEL = 21,
        STRUCTURAL_BEAM_CROSS_SECTION_ROTATION = 22,
        STRUCTURAL_BEAM_END0_ORIENTATION = 23,
        STRUCTURAL_BEAM_END0_ROTATION_ANGLE = 24,
        STRUCTURAL_FLOOR_CORE_THICKNESS = 25,
        WALL_ATTR_WIDTH_PARAM = 26,
        WALL_CROSS_SECTION = 27,
        WALL_HEIGHT_TYPE = 28,
        WALL_KEY_REF_PARAM = 29,
        WALL_SINGLE_SLANT_ANGLE_FROM_VERTICAL = 30,
        WALL_TOP_OFFSET = 31,
        WALL_USER_HEIGHT_PARAM = 32,
        WINDOW_HEIGHT = 33,
        WINDOW_WIDTH = 34,
    }
}
