// Stand-in of the host's API: what creating a pipe, duct, cable tray or conduit shares. The new
// curve keeps the type, level, system type and end points it was given; a curve with a system
// type belongs to the document's system of that type (made on first use).
using System;

namespace Autodesk.Revit.DB.Plumbing
{
    internal static class MepCurveCreation
    {
        internal static T Place<T, TType>(Document document, T curve, ElementId typeId, ElementId levelId,
            XYZ startPoint, XYZ endPoint) where T : MEPCurve where TType : MEPCurveType
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (!(document.GetElement(typeId) is TType))
                throw new ArgumentException("Element " + typeId + " is not a " + typeof(TType).Name + ".", nameof(typeId));
            if (!(document.GetElement(levelId) is Level))
                throw new ArgumentException("Element " + levelId + " is not a level.", nameof(levelId));
            if (startPoint == null || endPoint == null)
                throw new ArgumentNullException(startPoint == null ? nameof(startPoint) : nameof(endPoint));
            curve.m_curve = Line.CreateBound(startPoint, endPoint);
            curve.m_typeId = typeId;
            curve.m_levelId = levelId;
            return document.AddElement(curve);
        }

        /// <summary>Puts the curve into the document's system of the given system type.</summary>
        internal static void JoinSystem<TSystemType>(MEPCurve curve, ElementId systemTypeId) where TSystemType : MEPSystemType
        {
            Document document = curve.Document;
            if (!(document.GetElement(systemTypeId) is TSystemType systemType))
                throw new ArgumentException("Element " + systemTypeId + " is not a " + typeof(TSystemType).Name + ".", nameof(systemTypeId));
            MEPSystem system = null;
            foreach (MEPSystem s in document.ElementsOf<MEPSystem>())
            {
                if (s.GetTypeId() == systemTypeId)
                {
                    system = s;
                    break;
                }
            }
            if (system == null)
            {
                system = document.AddElement(new MEPSystem());
                system.m_name = systemType.Name + " 1";
                system.m_typeId = systemTypeId;
            }
            curve.m_systemTypeId = systemTypeId;
            curve.m_systemId = system.Id;
        }
    }
}
