// Stand-in of the host's API (Autodesk.Revit.DB.Plumbing): pipes, their types, segments, piping
// systems and pipe insulation. A pipe's diameter is its RBS_PIPE_DIAMETER_PARAM (the curve
// diameter of MEPCurve) and its segment its RBS_PIPE_SEGMENT_PARAM.
using System;
using System.Linq;

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        internal bool m_placeholder;

        internal Pipe()
        {
            m_categoryId = (long)BuiltInCategory.OST_PipeCurves;
        }

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return Make(document, systemTypeId, pipeTypeId, levelId, startPoint, endPoint, false);
        }

        /// <summary>A placeholder pipe: a pipe drawn as a single line, without fittings.</summary>
        public static Pipe CreatePlaceholder(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return Make(document, systemTypeId, pipeTypeId, levelId, startPoint, endPoint, true);
        }

        public bool IsPlaceholder => m_placeholder;

        public PipeType PipeType
        {
            get => m_document?.GetElement(m_typeId) as PipeType;
            set => ChangeTypeId(value.Id);
        }

        public PipeSegment PipeSegment
        {
            get => m_document?.GetElement(GetParamId(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM)) as PipeSegment;
            set => SetParam(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM, value.Id);
        }

        internal override string ParameterKey(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.RBS_PIPE_DIAMETER_PARAM
                ? BuiltInParameter.RBS_CURVE_DIAMETER_PARAM.ToString()
                : base.ParameterKey(parameterId);

        // The new pipe takes the first segment of its type's routing preferences (or the
        // document's first pipe segment) and that segment's smallest size.
        private static Pipe Make(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId,
            XYZ startPoint, XYZ endPoint, bool placeholder)
        {
            Pipe pipe = MepCurveCreation.Place<Pipe, PipeType>(document, new Pipe(), pipeTypeId, levelId, startPoint, endPoint);
            pipe.m_placeholder = placeholder;
            MepCurveCreation.JoinSystem<PipingSystemType>(pipe, systemTypeId);

            PipeSegment segment = null;
            RoutingPreferenceManager rules = pipe.PipeType.RoutingPreferenceManager;
            for (int i = 0; i < rules.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments) && segment == null; i++)
                segment = document.GetElement(rules.GetRule(RoutingPreferenceRuleGroupType.Segments, i).MEPPartId) as PipeSegment;
            if (segment == null)
                segment = document.ElementsOf<PipeSegment>().FirstOrDefault();
            MEPSize size = segment?.GetSizes().FirstOrDefault();

            pipe.SetParam(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM, segment?.Id ?? ElementId.InvalidElementId);
            pipe.SetParam(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, size?.NominalDiameter ?? 0.0);
            return pipe;
        }
    }

    public class PipeType : MEPCurveType
    {
        internal PipeType(string name)
        {
            m_name = name;
            m_familyName = "Pipe Types";
        }
    }

    public class PipeSegment : Segment
    {
        internal PipeSegment(string name)
        {
            m_name = name;
        }
    }

    public class PipingSystemType : MEPSystemType
    {
        internal PipingSystemType(string name)
        {
            m_name = name;
            m_familyName = "Piping System";
        }
    }

    public class PipeInsulationType : ElementType
    {
        internal PipeInsulationType(string name)
        {
            m_name = name;
            m_familyName = "Pipe Insulations";
        }
    }

    public class PipeInsulation : InsulationLiningBase
    {
        internal PipeInsulation()
        {
        }

        /// <summary>
        /// Insulates a pipe or a pipe fitting. An invalid type id takes the document's first pipe
        /// insulation type.
        /// </summary>
        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            Element host = document.GetElement(pipeOrContentElementId);
            // Any family instance passes this check, while the host takes only a pipe or a pipe
            // fitting or accessory.
            if (!(host is Pipe) && !(host is FamilyInstance))
                throw new ArgumentException("Element " + pipeOrContentElementId + " is not a pipe or a pipe fitting.", nameof(pipeOrContentElementId));
            PipeInsulationType type = pipeInsulationTypeId == ElementId.InvalidElementId
                ? document.ElementsOf<PipeInsulationType>().FirstOrDefault()
                : document.GetElement(pipeInsulationTypeId) as PipeInsulationType;
            if (type == null)
                throw new ArgumentException("Element " + pipeInsulationTypeId + " is not a pipe insulation type.", nameof(pipeInsulationTypeId));
            if (!(thickness > 0))
                throw new ArgumentException("The thickness must be positive.", nameof(thickness));

            var insulation = new PipeInsulation
            {
                m_hostElementId = host.Id,
                m_thickness = thickness,
                m_typeId = type.Id,
                m_levelId = host.LevelId,
                m_name = type.Name
            };
            return document.AddElement(insulation);
        }
    }
}
