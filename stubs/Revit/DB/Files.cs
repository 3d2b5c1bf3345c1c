// Stand-in of the host's API (Autodesk.Revit.DB): file options, and the stand-in's text form of family and project
// files. A family loaded from a file is named after the file (without extension). The file may be blank (one type
// named like the family, Generic Models) or hold lines of this form:
//   category=OST_PipeFitting              the family's category (a BuiltInCategory name)
//   familyparameter=NAME:VALUE            a family parameter (built-in names like FAMILY_CONTENT_PART_TYPE too)
//   instanceparameter=NAME:VALUE          an instance parameter: every instance placed carries it, set to VALUE
//   type=NAME                             a type (symbol); following parameter= lines belong to it
//   parameter=NAME:VALUE                  a type parameter: number (feet, radians), text, or an integer under an
//                                         integer built-in parameter (FAMILY_CONTENT_PART_TYPE...)
//   extrusion=x,y,z;x,y,z;...|dx,dy,dz    geometry: a polygon extruded by the vector (family coordinates)
//   family=PATH                           (project files) a family file to load, relative to the project file
//   pointcloud=ENGINE:TYPE                (project files) a point-cloud instance of the type named TYPE (its
//                                         identifier) served by the engine ENGINE; placed without a transform
// A family file opens as a family document of its category (the rest of the file stays out of the document).
// Saving a project writes its point-cloud instances; saving a family document, its category and forms.
// Other lines (and binary content) are ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public SaveAsOptions() { }
        public bool OverwriteExistingFile { get; set; }
    }

    public enum ImportPlacement
    {
        Origin = 0,
        Centered = 1,
        Shared = 2,
    }

    public enum ImportUnit
    {
        Default = 0,
        Foot = 1,
        Inch = 2,
        Meter = 3,
        Centimeter = 4,
        Millimeter = 5,
    }

    public class BaseImportOptions : IDisposable
    {
        internal BaseImportOptions() { }
        public ImportPlacement Placement { get; set; }
        public ImportUnit Unit { get; set; }
        public void Dispose() { }
    }

    public class DWGImportOptions : BaseImportOptions
    {
        public DWGImportOptions() { }
    }

    internal static class FamilyFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Built-in parameters that hold integers (part types, flags, enumerations).
        private static readonly HashSet<string> IntegerParameters = new HashSet<string>
        {
            nameof(BuiltInParameter.FAMILY_CONTENT_PART_TYPE), nameof(BuiltInParameter.FABRICATION_PART_TYPE_TO_FABRICATE),
            nameof(BuiltInParameter.STRUCTURAL_ANALYTICAL_MODEL), nameof(BuiltInParameter.WALL_KEY_REF_PARAM),
            nameof(BuiltInParameter.WALL_CROSS_SECTION),
        };

        /// <summary>Loads (or finds) the family of the file into the document.</summary>
        public static Family Load(Document doc, string path, IFamilyLoadOptions options, out bool loaded)
        {
            loaded = false;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            string name = Path.GetFileNameWithoutExtension(path);
            Family existing = doc.ElementsOf<Family>().FirstOrDefault(f => f.Name == name);
            if (existing != null)
            {
                // Already loaded: reloaded only when the options say so (the content is the same file, so nothing changes).
                if (options != null && options.OnFamilyFound(true, out bool overwrite))
                    loaded = true;
                return existing;
            }
            Family family = Read(doc, name, File.ReadAllLines(path, Encoding.UTF8));
            loaded = true;
            return family;
        }

        private static Family Read(Document doc, string name, string[] lines)
        {
            long category = (long)BuiltInCategory.OST_GenericModel;
            var familyParams = new List<KeyValuePair<string, ParamValue>>();
            var instanceParams = new Dictionary<string, ParamValue>();
            var types = new List<KeyValuePair<string, List<KeyValuePair<string, ParamValue>>>>();
            var geometry = new List<GeometryObject>();
            foreach (string raw in lines)
            {
                int eq = raw.IndexOf('=');
                if (eq <= 0)
                    continue;
                string key = raw.Substring(0, eq).Trim().ToLowerInvariant();
                string value = raw.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "category":
                        ParseCategory(value, ref category);
                        break;
                    case "familyparameter":
                        if (ParseParam(value, out var fp))
                            familyParams.Add(fp);
                        break;
                    case "instanceparameter":
                        if (ParseParam(value, out var ip))
                            instanceParams[ip.Key] = ip.Value;
                        break;
                    case "type":
                        types.Add(new KeyValuePair<string, List<KeyValuePair<string, ParamValue>>>(value, new List<KeyValuePair<string, ParamValue>>()));
                        break;
                    case "parameter":
                        if (ParseParam(value, out var tp))
                        {
                            if (types.Count == 0)
                                types.Add(new KeyValuePair<string, List<KeyValuePair<string, ParamValue>>>(name, new List<KeyValuePair<string, ParamValue>>()));
                            types[types.Count - 1].Value.Add(tp);
                        }
                        break;
                    case "extrusion":
                        Solid s = ParseExtrusion(value);
                        if (s != null)
                            geometry.Add(s);
                        break;
                }
            }
            if (types.Count == 0)
                types.Add(new KeyValuePair<string, List<KeyValuePair<string, ParamValue>>>(name, new List<KeyValuePair<string, ParamValue>>()));
            var family = new Family(name, category) { m_geometry = geometry, m_instanceParams = instanceParams };
            foreach (var p in familyParams)
                family.m_params[p.Key] = p.Value;
            doc.AddElement(family);
            foreach (var t in types)
            {
                var symbol = new FamilySymbol(t.Key, family);
                foreach (var p in t.Value)
                    symbol.m_params[p.Key] = p.Value;
                doc.AddElement(symbol);
            }
            return family;
        }

        private static void ParseCategory(string value, ref long category)
        {
            if (Enum.TryParse(value, out BuiltInCategory bic))
                category = (long)bic;
            else if (long.TryParse(value, NumberStyles.Integer, Inv, out long num))
                category = num;
        }

        /// <summary>The category of the family a family file holds (Generic Models when it names none).</summary>
        public static long ReadCategory(string path)
        {
            long category = (long)BuiltInCategory.OST_GenericModel;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                int eq = raw.IndexOf('=');
                if (eq > 0 && raw.Substring(0, eq).Trim().ToLowerInvariant() == "category")
                    ParseCategory(raw.Substring(eq + 1).Trim(), ref category);
            }
            return category;
        }

        private static bool ParseParam(string text, out KeyValuePair<string, ParamValue> result)
        {
            result = default;
            int colon = text.LastIndexOf(':');
            if (colon <= 0)
                return false;
            string name = text.Substring(0, colon).Trim();
            string v = text.Substring(colon + 1).Trim();
            ParamValue pv;
            // Integers are integer parameters only under built-in names (part types, flags); other numbers are lengths.
            if (IntegerParameters.Contains(name) && int.TryParse(v, NumberStyles.Integer, Inv, out int i))
                pv = ParamValue.Of(i);
            else if (double.TryParse(v, NumberStyles.Float, Inv, out double d))
                pv = ParamValue.Of(d);
            else
                pv = ParamValue.Of(v);
            result = new KeyValuePair<string, ParamValue>(name, pv);
            return true;
        }

        private static Solid ParseExtrusion(string text)
        {
            string[] parts = text.Split('|');
            if (parts.Length != 2)
                return null;
            List<XYZ> pts = parts[0].Split(';').Select(ParseXYZ).Where(p => p != null).ToList();
            XYZ dir = ParseXYZ(parts[1]);
            if (pts.Count < 3 || dir == null || dir.IsZeroLength())
                return null;
            var loop = new CurveLoop();
            for (int k = 0; k < pts.Count; k++)
                loop.Append(Line.CreateBound(pts[k], pts[(k + 1) % pts.Count]));
            return GeometryOps.Extrude(new List<CurveLoop> { loop }, dir, dir.GetLength());
        }

        private static XYZ ParseXYZ(string s)
        {
            string[] c = s.Split(',');
            if (c.Length != 3)
                return null;
            if (double.TryParse(c[0], NumberStyles.Float, Inv, out double x) && double.TryParse(c[1], NumberStyles.Float, Inv, out double y)
                && double.TryParse(c[2], NumberStyles.Float, Inv, out double z))
                return new XYZ(x, y, z);
            return null;
        }

        private static string Fmt(XYZ p) => string.Format(Inv, "{0:R},{1:R},{2:R}", p.X, p.Y, p.Z);

        /// <summary>Writes a family document as a family file (its forms become extrusions), or a project's families.</summary>
        public static void Save(Document doc, string path)
        {
            var sb = new StringBuilder();
            if (doc.IsFamilyDocument)
            {
                sb.AppendLine("category=" + (doc.m_familyCategoryId == HostCategories.Mass ? HostCategories.Mass.ToString(Inv) : ((BuiltInCategory)(int)doc.m_familyCategoryId).ToString()));
                foreach (GenericForm form in doc.ElementsOf<GenericForm>())
                    if (form.m_extrusion != null)
                        sb.AppendLine("extrusion=" + string.Join(";", form.m_extrusion.Item1.Select(Fmt)) + "|" + Fmt(form.m_extrusion.Item2));
            }
            else
            {
                foreach (Family f in doc.ElementsOf<Family>())
                    sb.AppendLine("# family " + f.Name);
                foreach (PointCloudInstance pc in doc.ElementsOf<PointCloudInstance>())
                    if (doc.GetElement(pc.GetTypeId()) is PointCloudType type)
                        sb.AppendLine("pointcloud=" + type.EngineIdentifier + ":" + type.TypeIdentifier);
            }
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>Loads the family files a project file names and places the point clouds it holds.</summary>
        public static void ReadProject(Document doc, string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                int eq = raw.IndexOf('=');
                if (eq <= 0)
                    continue;
                string key = raw.Substring(0, eq).Trim().ToLowerInvariant();
                string value = raw.Substring(eq + 1).Trim();
                if (key == "family")
                {
                    Load(doc, Path.Combine(dir, value.Replace('\\', Path.DirectorySeparatorChar)), null, out _);
                }
                else if (key == "pointcloud" && value.IndexOf(':') > 0)
                {
                    // The type is kept whether or not its engine is registered now, as the host keeps an unloaded cloud.
                    string engine = value.Substring(0, value.IndexOf(':'));
                    string identifier = value.Substring(engine.Length + 1);
                    PointCloudType type = doc.ElementsOf<PointCloudType>().FirstOrDefault(t => t.EngineIdentifier == engine && t.TypeIdentifier == identifier)
                        ?? PointCloudType.Add(doc, engine, identifier);
                    PointCloudInstance.Create(doc, type.Id, Transform.Identity);
                }
            }
        }
    }
}
