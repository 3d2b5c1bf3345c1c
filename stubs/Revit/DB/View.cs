// Stand-in of the host's API (Autodesk.Revit.DB): views and their stored state (orientation, work plane,
// hidden and isolated elements, graphic overrides, background, section box). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        Elevation = 3,
        ThreeD = 4,
        Section = 117,
        DrawingSheet = 6,
    }

    public enum ViewPlanType
    {
        FloorPlan = 1,
        CeilingPlan = 2,
    }

    public enum ViewFamily
    {
        ThreeDimensional = 102,
        FloorPlan = 109,
        CeilingPlan = 110,
    }

    public enum ViewDiscipline
    {
        Architectural = 1,
        Structural = 2,
        Mechanical = 4,
        Electrical = 8,
        Plumbing = 16,
        Coordination = 4095,
    }

    public enum TemporaryViewMode
    {
        TemporaryHideIsolate = 1,
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamily m_viewFamily;

        internal ViewFamilyType(string name, ViewFamily family)
        {
            m_name = name; m_viewFamily = family; m_familyName = family.ToString();
        }

        public ViewFamily ViewFamily => m_viewFamily;
    }

    public partial class View : Element
    {
        internal ViewType m_viewType;
        internal XYZ m_viewDirection = XYZ.BasisZ;
        internal XYZ m_up = XYZ.BasisY;
        internal XYZ m_origin = XYZ.Zero;
        internal ElementId m_sketchPlaneId = ElementId.InvalidElementId;
        internal ElementId m_genLevelId = ElementId.InvalidElementId;
        internal ViewDiscipline m_discipline = ViewDiscipline.Coordination;
        internal HashSet<long> m_hidden = new HashSet<long>();
        internal HashSet<long> m_isolated;
        internal Dictionary<long, OverrideGraphicSettings> m_overrides = new Dictionary<long, OverrideGraphicSettings>();
        internal bool m_workPlaneVisible;
        internal ViewDisplayBackground m_background;
        internal int m_transparency;
        internal bool m_silhouettes;

        internal View() { m_categoryId = (long)BuiltInCategory.OST_Views; }

        public ViewType ViewType => m_viewType;

        /// <summary>Points from the view towards the viewer.</summary>
        public XYZ ViewDirection => m_viewDirection;
        public XYZ UpDirection => m_up;
        public XYZ RightDirection => m_up.CrossProduct(m_viewDirection).Normalize();
        public XYZ Origin => m_origin;

        /// <summary>
        /// Always false in this stub, unlike Revit, where the property is true for views that are
        /// view templates.
        /// </summary>
        public bool IsTemplate => false;

        public ViewDiscipline Discipline
        {
            get => m_discipline;
            set { m_discipline = value; Touch(); }
        }

        public Level GenLevel => m_document?.GetElement(m_genLevelId) as Level;

        public SketchPlane SketchPlane
        {
            get => m_document?.GetElement(m_sketchPlaneId) as SketchPlane;
            set { m_sketchPlaneId = value?.Id ?? ElementId.InvalidElementId; Touch(); }
        }

        internal bool IsElementHidden(ElementId id) =>
            m_hidden.Contains(id.Value) || (m_isolated != null && !m_isolated.Contains(id.Value));

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            foreach (ElementId id in elementIdSet)
            {
                Element e = m_document.GetElement(id) ?? throw new ArgumentException($"Element {id} is not in the document.");
                if (!e.CanBeHidden(this))
                    throw new ArgumentException($"Element {id} can't be hidden in the view.");
            }
            m_hidden = new HashSet<long>(m_hidden.Concat(elementIdSet.Select(i => i.Value)));
            Touch();
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            m_hidden = new HashSet<long>(m_hidden.Except(elementIdSet.Select(i => i.Value)));
            Touch();
        }

        /// <summary>Shows only these elements until the temporary mode is disabled (not a model change).</summary>
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) =>
            m_isolated = new HashSet<long>(elementIds.Select(i => i.Value));

        /// <summary>
        /// The mode argument is ignored here, so any call drops the whole isolation set; Revit
        /// disables only the temporary mode that is passed.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode) => m_isolated = null;

        /// <summary>
        /// The mode argument is ignored here, and the answer only tells whether an isolation set is
        /// held; Revit answers for the mode that is passed.
        /// </summary>
        public bool IsInTemporaryViewMode(TemporaryViewMode mode) => m_isolated != null;

        public void HideActiveWorkPlane() => m_workPlaneVisible = false;
        public void ShowActiveWorkPlane() => m_workPlaneVisible = true;
        internal bool IsWorkPlaneVisible => m_workPlaneVisible;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            m_overrides.TryGetValue(elementId.Value, out OverrideGraphicSettings o) ? (OverrideGraphicSettings)o.CopyState() : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            var copy = new Dictionary<long, OverrideGraphicSettings>(m_overrides);
            copy[elementId.Value] = (OverrideGraphicSettings)overrideGraphicSettings.CopyState();
            m_overrides = copy;
            Touch();
        }

        /// <summary>A copy of the view's display settings (changing it changes nothing until set back).</summary>
        public ViewDisplayModel GetViewDisplayModel() => new ViewDisplayModel { Transparency = m_transparency, EnableSilhouettes = m_silhouettes };

        public void SetViewDisplayModel(ViewDisplayModel model)
        {
            m_transparency = model.Transparency; m_silhouettes = model.EnableSilhouettes;
            Touch();
        }

        public ViewDisplayBackground GetBackground() => m_background;

        public void SetBackground(ViewDisplayBackground background)
        {
            m_background = background;
            Touch();
        }

        internal override bool DependsOn(ElementId id) => m_typeId == id || m_genLevelId == id;
    }

    public class View3D : View
    {
        internal bool m_isPerspective;
        internal BoundingBoxXYZ m_sectionBox;
        internal bool m_sectionBoxActive;

        internal View3D(string name, ElementId typeId)
        {
            m_name = name; m_typeId = typeId; m_viewType = ViewType.ThreeD;
            // Default isometric: looking down from the south-east.
            XYZ forward = new XYZ(-1, 1, -1).Normalize();
            XYZ up = new XYZ(-1, 1, 2).Normalize();
            SetOrientationFields(new XYZ(30, -30, 30), up, forward);
        }

        private void SetOrientationFields(XYZ eye, XYZ up, XYZ forward)
        {
            m_origin = eye; m_up = up.Normalize(); m_viewDirection = -forward.Normalize();
        }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || t.ViewFamily != ViewFamily.ThreeDimensional)
                throw new ArgumentException("The id is not a 3D view family type.", nameof(viewFamilyTypeId));
            int n = document.ElementsOf<View3D>().Count();
            return document.AddElement(new View3D("3D View " + n, viewFamilyTypeId));
        }

        public bool IsPerspective => m_isPerspective;

        public bool CanToggleBetweenPerspectiveAndIsometric() => true;

        public void ToggleToIsometric()
        {
            m_isPerspective = false;
            Touch();
        }

        public void ToggleToPerspective()
        {
            m_isPerspective = true;
            Touch();
        }

        public ViewOrientation3D GetOrientation() => new ViewOrientation3D(m_origin, m_up, -m_viewDirection);

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            if (Math.Abs(newViewOrientation3D.UpDirection.Normalize().DotProduct(newViewOrientation3D.ForwardDirection.Normalize())) > 1e-6)
                throw new ArgumentException("The up and forward directions must be perpendicular.");
            SetOrientationFields(newViewOrientation3D.EyePosition, newViewOrientation3D.UpDirection, newViewOrientation3D.ForwardDirection);
            Touch();
        }

        public bool IsSectionBoxActive
        {
            get => m_sectionBoxActive;
            set { m_sectionBoxActive = value; Touch(); }
        }

        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ)
        {
            m_sectionBox = Copy(boundingBoxXYZ);
            m_sectionBoxActive = boundingBoxXYZ != null;
            Touch();
        }

        public BoundingBoxXYZ GetSectionBox() => Copy(m_sectionBox);

        private static BoundingBoxXYZ Copy(BoundingBoxXYZ b) =>
            b == null ? null : new BoundingBoxXYZ { Min = b.Min, Max = b.Max, Transform = new Transform(b.Transform), Enabled = b.Enabled };
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition; UpDirection = upDirection; ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public partial class ViewPlan : View
    {
        internal ViewPlan(string name, ElementId typeId, ElementId levelId, ViewType viewType)
        {
            m_name = name; m_typeId = typeId; m_genLevelId = levelId; m_levelId = levelId; m_viewType = viewType;
            m_viewDirection = viewType == ViewType.CeilingPlan ? -XYZ.BasisZ : XYZ.BasisZ;
            m_up = XYZ.BasisY;
        }

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || (t.ViewFamily != ViewFamily.FloorPlan && t.ViewFamily != ViewFamily.CeilingPlan))
                throw new ArgumentException("The id is not a plan view family type.", nameof(viewFamilyTypeId));
            if (!(document.GetElement(levelId) is Level level))
                throw new ArgumentException("The id is not a level.", nameof(levelId));
            ViewType vt = t.ViewFamily == ViewFamily.CeilingPlan ? ViewType.CeilingPlan : ViewType.FloorPlan;
            string name = level.Name;
            int n = 1;
            while (document.ElementsOf<ViewPlan>().Any(v => v.Name == name && v.m_viewType == vt))
                name = $"{level.Name} ({n++})";
            var plan = new ViewPlan(name, viewFamilyTypeId, levelId, vt);
            plan.m_origin = new XYZ(0, 0, level.Elevation);
            return document.AddElement(plan);
        }
    }

    public class ViewSection : View
    {
        internal ViewSection() { m_viewType = ViewType.Section; }
    }

    public class ViewSheet : View
    {
        internal ViewSheet() { m_viewType = ViewType.DrawingSheet; }
    }

    public class ViewDisplayBackground : IDisposable
    {
        private ViewDisplayBackground(Color sky, Color horizon, Color ground)
        {
            SkyColor = sky; HorizonColor = horizon; GroundColor = ground;
        }

        public static ViewDisplayBackground CreateGradient(Color skyColor, Color horizonColor, Color groundColor) =>
            new ViewDisplayBackground(skyColor, horizonColor, groundColor);

        public Color SkyColor { get; }
        public Color HorizonColor { get; }
        public Color GroundColor { get; }

        /// <summary>
        /// Dispose does nothing in this stub, as it also does in ViewDisplayModel and
        /// OverrideGraphicSettings; in Revit it releases the native object behind the managed
        /// wrapper.
        /// </summary>
        public void Dispose() { }
    }

    public class ViewDisplayModel : IDisposable
    {
        public int Transparency { get; set; }
        public bool EnableSilhouettes { get; set; }
        public void Dispose() { }
    }

    public class OverrideGraphicSettings : IDisposable, IStateCopy
    {
        public OverrideGraphicSettings() { }

        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public Color CutLineColor { get; private set; } = Color.InvalidColorValue;
        public int Transparency { get; private set; }

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetCutLineColor(Color color) { CutLineColor = color; return this; }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            if (transparency < 0 || transparency > 100)
                throw new ArgumentOutOfRangeException(nameof(transparency));
            Transparency = transparency;
            return this;
        }

        public object CopyState() =>
            new OverrideGraphicSettings { ProjectionLineColor = ProjectionLineColor, CutLineColor = CutLineColor, Transparency = Transparency };

        public void Dispose() { }
    }

    public class Color
    {
        private readonly bool m_valid;

        public Color(byte red, byte green, byte blue)
        {
            Red = red; Green = green; Blue = blue; m_valid = true;
        }

        private Color() { }

        public static Color InvalidColorValue => new Color();

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid => m_valid;

        public override bool Equals(object obj) => obj is Color c && c.m_valid == m_valid && c.Red == Red && c.Green == Green && c.Blue == Blue;
        public override int GetHashCode() => (Red << 16) | (Green << 8) | Blue;
    }
}
