// Stand-in of the host's API (Autodesk.Revit.DB.Mechanical): ducts, their types, duct insulation
// and spaces. A round duct has a diameter (RBS_CURVE_DIAMETER_PARAM); a rectangular or oval one
// a width and a height (RBS_CURVE_WIDTH_PARAM, RBS_CURVE_HEIGHT_PARAM), as its type's shape says.
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        internal Duct()
        {
        }

        /// <summary>A duct of its type's shape and default size.</summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Duct duct = MepCurveCreation.Place<Duct, DuctType>(document, new Duct(), ductTypeId, levelId, startPoint, endPoint);
            MepCurveCreation.JoinSystem<MEPSystemType>(duct, systemTypeId);
            DuctType type = duct.DuctType;
            if (type.m_shape == ConnectorProfileType.Round)
            {
                duct.SetParam(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, type.m_defaultDiameter);
            }
            else
            {
                duct.SetParam(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, type.m_defaultWidth);
                duct.SetParam(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, type.m_defaultHeight);
            }
            return duct;
        }

        public DuctType DuctType
        {
            get => m_document?.GetElement(m_typeId) as DuctType;
            set => ChangeTypeId(value.Id);
        }
    }

    public class DuctType : MEPCurveType
    {
        internal ConnectorProfileType m_shape;
        internal double m_defaultDiameter;
        internal double m_defaultWidth;
        internal double m_defaultHeight;

        internal DuctType(string name, string familyName, ConnectorProfileType shape)
        {
            m_name = name;
            m_familyName = familyName;
            m_shape = shape;
        }

        public ConnectorProfileType Shape => m_shape;
    }

    public class DuctInsulation : InsulationLiningBase
    {
        internal DuctInsulation()
        {
        }
    }

    public class Space : Element
    {
        internal Space()
        {
        }
    }
}
