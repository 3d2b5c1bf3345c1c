// Stand-in of the host's API (Autodesk.Revit.DB): the crop box of a view (in the view's frame, 100 ft
// square around its origin and 10 ft deep behind it; not active) and the view range of a plan
// view, stored with the view. A new plan's range lies on its level:
// floor plans cut at 4 ft and see from 7.5 ft down to the level; ceiling plans cut at 7.5 ft and
// see up to 10 ft.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum PlanViewPlane
    {
        TopClipPlane = 0,
        CutPlane = 1,
        BottomClipPlane = 2,
        ViewDepthPlane = 3,
    }

    /// <summary>Each plane of a plan's view range: a level and an offset above it.</summary>
    public class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, KeyValuePair<ElementId, double>> m_planes;

        internal PlanViewRange(Dictionary<PlanViewPlane, KeyValuePair<ElementId, double>> planes)
        {
            m_planes = new Dictionary<PlanViewPlane, KeyValuePair<ElementId, double>>(planes);
        }

        public ElementId GetLevelId(PlanViewPlane planViewPlane) => m_planes[planViewPlane].Key;

        public double GetOffset(PlanViewPlane planViewPlane) => m_planes[planViewPlane].Value;
    }

    public partial class View
    {
        internal bool m_cropBoxActive;

        public bool CropBoxActive => m_cropBoxActive;

        /// <summary>The crop box in the view's frame (right, up, towards the viewer).</summary>
        public BoundingBoxXYZ CropBox => new BoundingBoxXYZ
        {
            Min = new XYZ(-50, -50, -10),
            Max = new XYZ(50, 50, 0),
            Transform = new Transform(m_origin, RightDirection, m_up, m_viewDirection),
            Enabled = m_cropBoxActive,
        };
    }

    public partial class ViewPlan
    {
        internal Dictionary<PlanViewPlane, KeyValuePair<ElementId, double>> m_viewRange;

        public PlanViewRange GetViewRange()
        {
            if (m_viewRange == null)
            {
                bool ceiling = m_viewType == ViewType.CeilingPlan;
                m_viewRange = new Dictionary<PlanViewPlane, KeyValuePair<ElementId, double>>
                {
                    { PlanViewPlane.TopClipPlane, new KeyValuePair<ElementId, double>(m_genLevelId, ceiling ? 10.0 : 7.5) },
                    { PlanViewPlane.CutPlane, new KeyValuePair<ElementId, double>(m_genLevelId, ceiling ? 7.5 : 4.0) },
                    { PlanViewPlane.BottomClipPlane, new KeyValuePair<ElementId, double>(m_genLevelId, 0.0) },
                    { PlanViewPlane.ViewDepthPlane, new KeyValuePair<ElementId, double>(m_genLevelId, ceiling ? 10.0 : 0.0) },
                };
            }
            return new PlanViewRange(m_viewRange);
        }
    }
}
