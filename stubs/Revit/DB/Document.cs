// Stand-in of the host's API (Autodesk.Revit.DB.Document): an in-memory model that stores elements by id.
//
// Internal contract for the other parts of this stand-in (same assembly):
//  - T AddElement<T>(T e) where T : Element   assigns the next id, sets e.m_document, stores it, records it as
//    added in the open transaction. Works outside transactions too (seeding, tests). Returns e.
//  - void RemoveElement(ElementId id)           removes one element (no dependants; Delete does those), marks it invalid,
//    records it as deleted.
//  - void MarkModified(Element e)               records e as modified (Element.Touch() calls it; call it after changing
//    an element's fields from outside its setters).
//  - Undo is snapshot based: at Start of a Transaction, SubTransaction or TransactionGroup the element table and every
//    element's instance fields are copied; RollBack writes them back (same objects keep their identity) and drops
//    elements added since. So keep ALL element state in instance fields of the element. Field values are copied
//    as: value types, strings, XYZ, ElementId, Curve, Element, Document references as they are; Transform cloned;
//    List<>, Dictionary<,>, HashSet<> copied one level deep (their items must be immutable or other elements);
//    objects implementing IStateCopy copied by CopyState(). Don't keep state in objects handed out to callers
//    (Location, Parameter, Connector... are views onto the element's fields).
//  - Parameters: Element.SetParam(BuiltInParameter|string key, ...) stores; Element.ParameterKey maps synonyms;
//    Element.ComputedParameter gives read-only computed values.
//  - Categories: GetCategory(long id) (BuiltInCategory numbers; HostCategories for the few the add-in doesn't name).
//  - ElementsOf<T>() enumerates stored elements of a class (subclasses included), ascending id.
//  - Events: the Application raises DocumentChanged on commit with AddedIds/ModifiedIds/DeletedIds of the transaction
//    (see Application.RaiseDocumentChanged).
//  - partial void SeedSubNamespaceDefaults(): a new project document's default content beyond DB root (MEP types,
//    systems...) may be added by another part in its own file: `public partial class Document { partial void
//    SeedSubNamespaceDefaults() { ... } }`.
//  - ActiveView has an internal setter (UIDocument.ActiveView sets it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        private readonly Application m_application;
        private SortedDictionary<long, Element> m_elements = new SortedDictionary<long, Element>();
        private long m_nextId = 1000;
        private readonly Dictionary<long, Category> m_categories = new Dictionary<long, Category>();
        private readonly Units m_units;
        private ProjectLocation m_projectLocation;
        private bool m_closed;
        // Category of a family document's family.
        internal long m_familyCategoryId = (long)BuiltInCategory.OST_GenericModel;

        // Change tracking of the open transaction.
        internal HashSet<long> m_added = new HashSet<long>();
        internal HashSet<long> m_modified = new HashSet<long>();
        internal HashSet<long> m_deleted = new HashSet<long>();
        internal Transaction m_openTransaction;
        internal SubTransaction m_openSubTransaction;
        internal int m_openGroups;
        internal readonly List<FailureMessageAccessor> m_pendingFailures = new List<FailureMessageAccessor>();

        internal Document(Application application, string title, bool isFamily, DisplayUnit unitSystem)
        {
            m_application = application;
            Title = title;
            IsFamilyDocument = isFamily;
            m_units = new Units(unitSystem);
            Settings = new Settings(this);
            Create = new Creation.Document(this);
            FamilyCreate = new Creation.FamilyItemFactory(this);
            SeedDefaults();
        }

        public Application Application => m_application;
        public string Title { get; internal set; }
        public string PathName { get; internal set; } = "";
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public Settings Settings { get; }
        public bool IsFamilyDocument { get; }
        public bool IsReadOnly => false;
        public bool IsValidObject => !m_closed;

        /// <summary>Null in a family document.</summary>
        public ProjectLocation ActiveProjectLocation
        {
            get => m_projectLocation != null && m_projectLocation.IsValidObject ? m_projectLocation : null;
            set => m_projectLocation = value;
        }

        public View ActiveView { get; internal set; }

        public DisplayUnit DisplayUnitSystem => m_units.UnitSystem;

        public Units GetUnits() => m_units;

        // ---- element store (internal contract) ----

        internal T AddElement<T>(T e) where T : Element
        {
            long id = m_nextId++;
            e.m_id = new ElementId(id);
            e.m_document = this;
            e.m_valid = true;
            m_elements[id] = e;
            m_added.Add(id);
            return e;
        }

        internal void RemoveElement(ElementId id)
        {
            if (id == null || !m_elements.TryGetValue(id.Value, out Element e))
                return;
            m_elements.Remove(id.Value);
            e.m_valid = false;
            if (!m_added.Remove(id.Value))
                m_deleted.Add(id.Value);
            m_modified.Remove(id.Value);
        }

        internal void MarkModified(Element e)
        {
            if (e == null || !m_elements.ContainsKey(e.m_id.Value))
                return;
            if (!m_added.Contains(e.m_id.Value))
                m_modified.Add(e.m_id.Value);
        }

        internal IEnumerable<Element> AllElements() => m_elements.Values.ToList();

        internal IEnumerable<T> ElementsOf<T>() where T : Element => m_elements.Values.OfType<T>().ToList();

        internal Category GetCategory(long id)
        {
            if (id == (long)BuiltInCategory.INVALID)
                return null;
            if (!m_categories.TryGetValue(id, out Category c))
                m_categories[id] = c = new Category(id, HostCategories.NameOf(id));
            return c;
        }

        internal IEnumerable<Category> AllCategories()
        {
            foreach (BuiltInCategory b in Enum.GetValues(typeof(BuiltInCategory)))
                if (b != BuiltInCategory.INVALID)
                    GetCategory((long)b);
            return m_categories.Values.ToList();
        }

        /// <summary>Copies an element's state into a new element of the same class (type duplication, copies).</summary>
        internal T CopyElement<T>(T source) where T : Element
        {
            var copy = (T)FormatterCopy(source);
            AddElement(copy);
            return copy;
        }

        private static Element FormatterCopy(Element source)
        {
            var copy = (Element)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(source.GetType());
            object[] state = StateCopier.Capture(source);
            StateCopier.Restore(copy, state);
            return copy;
        }

        /// <summary>Copies an element into this document (from this or another document).</summary>
        internal Element ImportElement(Element source)
        {
            Element copy = FormatterCopy(source);
            AddElement(copy);
            return copy;
        }

        // ---- public element access ----

        public Element GetElement(ElementId id)
        {
            if (id == null)
                return null;
            return m_elements.TryGetValue(id.Value, out Element e) ? e : null;
        }

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        /// <summary>Deletes the element and every element that depends on it; returns all deleted ids.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (elementId == null || !m_elements.ContainsKey(elementId.Value))
                throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            var doomed = new List<ElementId> { elementId };
            for (int i = 0; i < doomed.Count; i++)
            {
                ElementId current = doomed[i];
                foreach (Element e in m_elements.Values)
                    if (e.DependsOn(current) && !doomed.Contains(e.m_id))
                        doomed.Add(e.m_id);
            }
            foreach (ElementId id in doomed)
                RemoveElement(id);
            return doomed;
        }

        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId)
        {
            if (m_defaultTypes.TryGetValue(defaultTypeId, out ElementId id) && GetElement(id) != null)
                return id;
            // Without an explicit default, the first type of the group.
            if (defaultTypeId == ElementTypeGroup.PipeInsulationType)
                return ElementsOf<Plumbing.PipeInsulationType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            return ElementId.InvalidElementId;
        }

        private readonly Dictionary<ElementTypeGroup, ElementId> m_defaultTypes = new Dictionary<ElementTypeGroup, ElementId>();

        /// <summary>Sets the default type of a group (seeding).</summary>
        internal void SetDefaultElementTypeId(ElementTypeGroup group, ElementId id) => m_defaultTypes[group] = id;

        public void Regenerate() { }

        // ---- families ----

        public bool LoadFamily(string filename)
        {
            Family family = FamilyFile.Load(this, filename, null, out bool loaded);
            return loaded;
        }

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            family = FamilyFile.Load(this, filename, familyLoadOptions, out bool loaded);
            return loaded;
        }

        // ---- files ----

        /// <summary>Writes the stand-in's text form of the document (see Files.cs); the document then has the file's name.</summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && (options == null || !options.OverwriteExistingFile))
                throw new InvalidOperationException($"The file {filepath} already exists.");
            FamilyFile.Save(this, filepath);
            PathName = Path.GetFullPath(filepath);
            Title = Path.GetFileNameWithoutExtension(filepath);
        }

        public bool Close()
        {
            m_closed = true;
            m_application?.DocumentClosed(this);
            return true;
        }

        public void Dispose()
        {
            if (!m_closed)
                Close();
        }

        /// <summary>Imports a drawing as one import instance element placed in the view.</summary>
        public bool Import(string file, DWGImportOptions options, View pDBView, out ElementId elementId)
        {
            elementId = ElementId.InvalidElementId;
            if (!File.Exists(file))
                return false;
            var import = new ImportInstance(file, options);
            AddElement(import);
            elementId = import.Id;
            return true;
        }

        // ---- default content ----

        private void SeedDefaults()
        {
            // Seeded content is part of the base state: it is not reported as added by the first transaction.
            if (!IsFamilyDocument)
            {
                m_projectLocation = AddElement(new ProjectLocation("Internal"));
                Level level = AddElement(new Level("Level 1", 0.0));
                AddElement(new Level("Level 2", 10.0));
                var view3dType = AddElement(new ViewFamilyType("3D View", ViewFamily.ThreeDimensional));
                var planType = AddElement(new ViewFamilyType("Floor Plan", ViewFamily.FloorPlan));
                AddElement(new ViewFamilyType("Ceiling Plan", ViewFamily.CeilingPlan));
                var plan = AddElement(new ViewPlan("Level 1", planType.Id, level.Id, ViewType.FloorPlan));
                var view3d = AddElement(new View3D("{3D}", view3dType.Id));
                // The new {3D} view has the first level as its work plane.
                view3d.SketchPlane = SketchPlane.Create(this, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, level.Elevation)));
                ActiveView = view3d;

                double t = m_units.UnitSystem == DisplayUnit.METRIC ? 200.0 / 304.8 : 8.0 / 12.0;
                var wallType = AddElement(new WallType("Generic - " + (m_units.UnitSystem == DisplayUnit.METRIC ? "200mm" : "8\""), "Basic Wall", t));
                var floorType = AddElement(new FloorType("Generic - 12\"", "Floor", 1.0));
                var roofType = AddElement(new RoofType("Generic - 9\"", "Basic Roof", 0.75));
                AddElement(new GraphicsStyle("Lines", GraphicsStyleType.Projection));
                AddElement(new Material("Default"));
                AddElement(new Phase("New Construction"));
            }
            else
            {
                AddElement(new View3D("{3D}", ElementId.InvalidElementId));
                ActiveView = ElementsOf<View3D>().First();
            }
            SeedSubNamespaceDefaults();
            m_added.Clear();
            m_modified.Clear();
            m_deleted.Clear();
        }

        partial void SeedSubNamespaceDefaults();

        // ---- undo snapshots ----

        internal DocSnapshot TakeSnapshot() => new DocSnapshot(this);

        internal sealed class DocSnapshot
        {
            private readonly SortedDictionary<long, Element> m_table;
            private readonly Dictionary<Element, object[]> m_state = new Dictionary<Element, object[]>();
            private readonly HashSet<long> m_added, m_modified, m_deleted;
            private readonly ProjectLocation m_location;

            public DocSnapshot(Document doc)
            {
                m_table = new SortedDictionary<long, Element>(doc.m_elements);
                foreach (Element e in m_table.Values)
                    m_state[e] = StateCopier.Capture(e);
                m_added = new HashSet<long>(doc.m_added);
                m_modified = new HashSet<long>(doc.m_modified);
                m_deleted = new HashSet<long>(doc.m_deleted);
                m_location = doc.m_projectLocation;
            }

            public void Restore(Document doc)
            {
                foreach (Element e in doc.m_elements.Values)
                    if (!m_table.ContainsKey(e.m_id.Value))
                        e.m_valid = false;
                doc.m_elements = new SortedDictionary<long, Element>(m_table);
                foreach (KeyValuePair<Element, object[]> kv in m_state)
                    StateCopier.Restore(kv.Key, kv.Value);
                doc.m_added = new HashSet<long>(m_added);
                doc.m_modified = new HashSet<long>(m_modified);
                doc.m_deleted = new HashSet<long>(m_deleted);
                doc.m_projectLocation = m_location;
            }
        }

        internal void ClearChanges()
        {
            m_added.Clear();
            m_modified.Clear();
            m_deleted.Clear();
        }
    }

    /// <summary>Objects held in element fields that copy themselves for undo snapshots.</summary>
    internal interface IStateCopy
    {
        object CopyState();
    }

    /// <summary>Captures and restores all instance fields of an element (see Document.cs).</summary>
    internal static class StateCopier
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_fields)
            {
                if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    s_fields[type] = fields = list.ToArray();
                }
                return fields;
            }
        }

        public static object[] Capture(Element e)
        {
            FieldInfo[] fields = FieldsOf(e.GetType());
            var values = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
                values[i] = Copy(fields[i].GetValue(e));
            return values;
        }

        public static void Restore(Element e, object[] values)
        {
            FieldInfo[] fields = FieldsOf(e.GetType());
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(e, Copy(values[i]));
        }

        public static object Copy(object v)
        {
            if (v == null || v is string || v is XYZ || v is ElementId || v is Element || v is Document || v is Curve
                || v is Category || v is Delegate || v is ForgeTypeId || v.GetType().IsValueType)
                return v;
            if (v is IStateCopy sc)
                return sc.CopyState();
            if (v is Transform t)
                return new Transform(t);
            Type type = v.GetType();
            if (type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(Dictionary<,>) || def == typeof(HashSet<>) || def == typeof(SortedDictionary<,>))
                    return Activator.CreateInstance(type, v);
            }
            if (v is Array a)
                return a.Clone();
            return v;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal const double ShortCurve = ApplicationServices.Application.ShortCurveToleranceValue;
    }
}
