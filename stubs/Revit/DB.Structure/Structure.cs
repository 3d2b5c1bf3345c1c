// Stand-in of the host's API (Autodesk.Revit.DB.Structure): structural types of family instances
// and steel connections. A connection keeps the ids it joins and its type; a connection type keeps
// its name, GUID and family name.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Column = 3
    }

    public class StructuralConnectionHandlerType : FamilySymbol
    {
        internal Guid m_guid;

        internal StructuralConnectionHandlerType(string name, Family family, Guid guid)
            : base(name, family)
        {
            m_guid = guid;
        }

        /// <summary>A connection type in a family of the given name (made when the document has none).</summary>
        public static StructuralConnectionHandlerType Create(Document document, string name, Guid guid, string familyName)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The name is empty.", nameof(name));
            Family family = null;
            foreach (Family f in document.ElementsOf<Family>())
            {
                if (f.Name == familyName)
                    family = f;
            }
            if (family == null)
                family = document.AddElement(new Family(familyName, (long)BuiltInCategory.INVALID));
            return document.AddElement(new StructuralConnectionHandlerType(name, family, guid));
        }
    }

    public class StructuralConnectionHandler : Element
    {
        internal List<ElementId> m_connectedIds = new List<ElementId>();

        internal StructuralConnectionHandler()
        {
        }

        /// <summary>A connection of the given elements (at least two) with a connection type.</summary>
        public static StructuralConnectionHandler Create(Document document, IList<ElementId> idsToConnect, ElementId typeId)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (idsToConnect == null || idsToConnect.Count < 2)
                throw new ArgumentException("A connection joins at least two elements.", nameof(idsToConnect));
            foreach (ElementId id in idsToConnect)
            {
                if (document.GetElement(id) == null)
                    throw new ArgumentException("Element " + id + " is not in the document.", nameof(idsToConnect));
            }
            if (!(document.GetElement(typeId) is StructuralConnectionHandlerType type))
                throw new ArgumentException("Element " + typeId + " is not a connection type.", nameof(typeId));
            var handler = new StructuralConnectionHandler
            {
                m_connectedIds = new List<ElementId>(idsToConnect),
                m_typeId = typeId,
                m_name = type.Name
            };
            return document.AddElement(handler);
        }

        public IList<ElementId> GetConnectedElementIds() => new List<ElementId>(m_connectedIds);

        internal override bool DependsOn(ElementId id) => m_typeId == id || m_connectedIds.Contains(id);
    }
}
