/*
 * Wraps Revit API calls whose form differs between API versions: view and plane creation, graphic
 * overrides, hiding elements, section boxes, unit formatting and parsing, and pipe creation.
 * CreatePipe builds the pipe and then hands it to SetPipeDiameter. SetPipeDiameter either picks an
 * existing segment size whose outer diameter is within 5% of the request, or adds a new size to
 * the segment. When the new nominal value clashes, it uses ExistSame and GetUniqueNominalDiameter
 * to find a free one. FormatLength falls back to a direct feet conversion when Revit's formatted
 * text reads as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace CloudWorx
{
    /// <summary>
    /// Provides utility methods that depend on version number of Revit API.
    /// This class must be changed when a new Revit version is supported.
    /// </summary>
    public static class RevitVerUtil
    {
        /// <summary>
        /// Returns the piping system type named "Other" if one exists, otherwise the first type
        /// enumerated, and null when the document has none.
        /// </summary>
        public static ElementId GetDefaultPipeSystemTypeId(Document document)
        {
            ElementId id = null;
            foreach (PipingSystemType elm in Util.GetElements<PipingSystemType>(document))
            {
                if (elm.Name == "Other")
                    return elm.Id;
                else if (id == null)
                    id = elm.Id;
            }
            return id;
        }



        /// <summary>
        /// Returns the accuracy set in the given format options unchanged.
        /// </summary>
        public static double GetRounding(FormatOptions lengthOptions)
        {
            return lengthOptions.Accuracy;
        }


        /// <summary>
        /// Every id receives the same settings object. Projection and cut line colours are always
        /// set. A negative transparent skips surface transparency, while the default 0 sets it to
        /// 0. Each setter returns the settings, so the result is reassigned at every step.
        /// </summary>
        public static void SetColorOverride(View view, ICollection<ElementId> ids, Color color, int transparent = 0)
        {
            OverrideGraphicSettings settings = new OverrideGraphicSettings();
            settings = settings.SetProjectionLineColor(color);
            settings = settings.SetCutLineColor(color);
            if (transparent >= 0)
            {
                settings = settings.SetSurfaceTransparency(transparent);
            }

            foreach (ElementId id in ids)
                view.SetElementOverrides(id, settings);
        }
        /// <summary>
        /// Only the first id is read; an empty collection yields Color.InvalidColorValue.
        /// </summary>
        public static Color GetColorOverride(View view, ICollection<ElementId> ids)
        {
            ElementId id = ids.FirstOrDefault();
            if (id != null)
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(id);
                return settings.ProjectionLineColor;
            }

            return Color.InvalidColorValue;
        }

        /// <summary>
        /// endOrDirection is the end point when bound is true and the direction when it is false.
        /// </summary>
        public static Line NewLine(XYZ point, XYZ endOrDirection, bool bound)
        {
            if (bound)
                return Line.CreateBound(point, endOrDirection);
            return Line.CreateUnbound(point, endOrDirection);
        }


        public static ViewPlan NewViewPlan(Document document, ViewPlanType planType, Level level)
        {
            // Ceiling plans use the CeilingPlan family and every other plan type uses FloorPlan.
            ViewFamily family = planType == ViewPlanType.CeilingPlan ? ViewFamily.CeilingPlan : ViewFamily.FloorPlan;

            FilteredElementCollector collector = new FilteredElementCollector(document);
            IList<Element> elements = collector.OfClass(typeof(ViewFamilyType)).ToElements();

            // If no view family type matches, the id stays at -1 when it is passed to
            // ViewPlan.Create.
            ElementId id = new ElementId(-1);
            foreach (Element elm in elements)
            {
                if (elm as ViewFamilyType is { } viewType && viewType.ViewFamily == family)
                {
                    id = elm.Id;
                    break;
                }
            }

            // The first matching view family type is used, and the new view takes the level's
            // name.
            ViewPlan viewPlan = ViewPlan.Create(document, id, level.Id);
            viewPlan.Name = level.Name;

            return viewPlan;
        }

        public static View3D NewView3D(Document document, XYZ origin)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            IList<Element> elements = collector.OfClass(typeof(ViewFamilyType)).ToElements();

            // Same lookup as NewViewPlan, using the first three-dimensional view family type, and
            // -1 when none exists.
            ElementId id = new ElementId(-1);
            foreach (Element elm in elements)
            {
                if (elm as ViewFamilyType is { } viewType && viewType.ViewFamily == ViewFamily.ThreeDimensional)
                {
                    id = elm.Id;
                    break;
                }
            }

            return View3D.CreateIsometric(document, id);
        }

        public static DirectShape DSCreateElement(Document document, ElementId elmId, string appGuid, string appDataGuid)
        {
            DirectShape ds = DirectShape.CreateElement(document, elmId);
            ds.ApplicationId = appGuid;
            ds.ApplicationDataId = appDataGuid;
            return ds;
        }



        public static Plane CreatePlane(Document document, XYZ normal, XYZ origin)
        {
            // The normal is normalized here, so callers may pass any non-zero length.
            return Plane.CreateByNormalAndOrigin(normal.Normalize(), origin);
        }


        public static Plane CreatePlane(Document document, XYZ basisX, XYZ basisY, XYZ origin)
        {
            return Plane.CreateByOriginAndBasis(origin, basisX, basisY);
        }



        public static Pipe CreatePlaceholder(Document document, ElementId pipeSystemId, ElementId pipeTypeId, ElementId pipeSegmentId,
            ElementId levelId, XYZ firstPoint, XYZ secondPoint, double diameter)
        {
            // A null system id falls back to GetDefaultPipeSystemTypeId, which may still return
            // null.
            if (pipeSystemId == null)
                pipeSystemId = GetDefaultPipeSystemTypeId(document);
            Pipe pipe = Pipe.CreatePlaceholder(document, pipeSystemId, pipeTypeId, levelId, firstPoint, secondPoint);
            // The placeholder gets the requested segment, but no diameter is applied to it.
            pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM).Set(pipeSegmentId);
            return pipe;
        }

        public static Pipe CreatePipe(Document document, ElementId pipeSystemId, ElementId pipeTypeId, ElementId pipeSegmentId,
            ElementId levelId, XYZ firstPoint, XYZ secondPoint, double diameter, out bool newSize)
        {
            if (pipeSystemId == null)
                pipeSystemId = GetDefaultPipeSystemTypeId(document);
            Pipe pipe = Pipe.Create(document, pipeSystemId, pipeTypeId, levelId, firstPoint, secondPoint);
            // A null return means SetPipeDiameter found no diameter or segment parameter; the pipe
            // created above stays in the document.
            if (!SetPipeDiameter(document, pipe, diameter, out newSize, pipeSegmentId))
                return null;
            return pipe;
        }


        private static bool SetPipeDiameter(Document document, Pipe pipe, double diameter, out bool newSize, ElementId pipeSegmentId = null)
        {
            newSize = false;
            // When GetShareModelViolation reports true, no parameters are changed: the method
            // returns true and newSize stays false.
            if (SafeTransaction.GetShareModelViolation(document))
                return true;

            Parameter sizeparam = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            if (sizeparam != null)
            {
                Parameter paramSegment = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM);
                if (paramSegment != null)
                {
                    // The requested segment is set before it is read back. If the parameter then
                    // names no Segment, the first Segment in the document is used.
                    paramSegment.Set(pipeSegmentId);
                    string pipeType = ParseParameter(paramSegment, document, false, false);

                    Segment segment = document.GetElement(paramSegment.AsElementId()) as Segment;
                    if (segment == null)
                        segment = new FilteredElementCollector(document).OfClass(typeof(Segment)).FirstElement() as Segment;

                    ICollection<MEPSize> sizes = segment.GetSizes();
                    foreach (MEPSize size in sizes)
                    {
                        // The match uses relative error against the requested diameter, and the
                        // first size in enumeration order within 5% wins. Requesting 0.1 against
                        // an outer diameter of 0.104 gives 0.04, which matches.
                        double diff = Math.Abs(size.OuterDiameter - diameter) / diameter;
                        if (diff < 0.05)
                        {
                            sizeparam.Set(size.NominalDiameter);
                            CrLog.WriteLine("Found matching size in pipe segment [{0}]: norminal={1:g6}, outer={2:g6}, actual={3:g6}, err={4:g2}%%",
                                segment.Name, size.NominalDiameter, size.OuterDiameter, diameter, diff * 100);
                            return true;
                        }
                    }
                    // If no size matches, a new size is built by rounding to a grid. Metric units
                    // use 30.48 and 60.96, and other units 48 and 192. In the non-metric case, 0.1
                    // gives outer round(19.2)/192 = 19/192, inner round(4.464)/48 = 4/48, and
                    // nominal floor(4.8)/48 = 4/48.
                    bool isMetric = (document.DisplayUnitSystem == DisplayUnit.METRIC);
                    double fact = isMetric ? 30.48 : 48;
                    double fact2 = isMetric ? 60.96 : 192;

                    double outerDiameter = Math.Round(diameter * fact2) / fact2;
                    double innerDiameter = Math.Round(diameter * 0.93 * fact) / fact;
                    double nominalDiameter = Math.Floor(diameter * fact) / fact;
                    // A nominal value already in the segment is replaced by one from
                    // GetUniqueNominalDiameter. The size is then added and assigned, and newSize
                    // reports that the segment gained a size.
                    if (ExistSame(nominalDiameter, sizes))
                    {
                        nominalDiameter = GetUniqueNominalDiameter(sizes, outerDiameter);
                        segment.AddSize(new MEPSize(nominalDiameter, innerDiameter, outerDiameter, true, true));
                    }
                    else
                    {
                        segment.AddSize(new MEPSize(nominalDiameter, innerDiameter, outerDiameter, true, true));
                    }
                    sizeparam.Set(nominalDiameter);
                    CrLog.WriteLine("Non-standard size added to pipe segment [{0}]: norminal={1:g6}",
                        segment.Name, nominalDiameter);
                    newSize = true;
                    return true;
                }
                else
                {
                    CrLog.WriteLine(" **Problem in SetPipeDiameter: no PIPE_SEGMENT_PARAM found.");
                }
            }
            else
            {
                CrLog.WriteLine(" **Problem in SetPipeDiameter: no PIPE_DIAMETER_PARAM found.");
            }

            return false;
        }

        //Returns a value indicating whether a size with the same nominal diameter exists in the specified collection.
        public static bool ExistSame(double nominalDiameter, ICollection<MEPSize> sizes)
        {
            // Two nominal diameters count as the same when they differ by less than
            // 0.0026041666666666665.
            return sizes.Any(size => Math.Abs(size.NominalDiameter - nominalDiameter) < 0.0026041666666666665);
        }

        //Gets the unique nominal diameter, within the resolution of the specified collection's nominal diameters.
        public static double GetUniqueNominalDiameter(ICollection<MEPSize> sizes, double outerDiameter)
        {
            // lower is the last size below the target outer diameter and upper is the first above
            // it, both in the collection's enumeration order. A size whose outer diameter equals
            // the target falls into neither.
            MEPSize lower = sizes.LastOrDefault(v => v.OuterDiameter < outerDiameter)!;
            MEPSize upper = sizes.FirstOrDefault(v => v.OuterDiameter > outerDiameter)!;

            double nominalDiameter;
            if (lower == null)
            {
                // Below every size, the value steps half the gap between upper and the size from
                // Util.NextTo down from upper. If that goes negative, it falls back to half of
                // upper's nominal.
                nominalDiameter = upper.NominalDiameter - (Util.NextTo(sizes, upper).NominalDiameter - upper.NominalDiameter) / 2.0;
                if (nominalDiameter < 0.0)
                    nominalDiameter = upper.NominalDiameter / 2.0;
            }
            else if (upper == null)
            {
                // Above every size, the value steps half the gap between lower and the size from
                // Util.PreviousTo up from lower.
                nominalDiameter = lower.NominalDiameter + (lower.NominalDiameter - Util.PreviousTo(sizes, lower).NominalDiameter) / 2.0;
            }
            else
            {
                // Between two sizes the midpoint is used; nominals 0.5 and 0.75 give 0.625.
                nominalDiameter = (lower.NominalDiameter + upper.NominalDiameter) / 2.0;
            }

            // Any remaining clash is resolved by adding 1.0 until no existing nominal lies within
            // the ExistSame tolerance.
            while (ExistSame(nominalDiameter, sizes))
                nominalDiameter += 1.0;

            return nominalDiameter;
        }

#region Parameters
        static string StripUnits(string input)
        {
            // Removes ASCII letters and the listed unit and currency symbols, then trims; "12.5
            // mm" becomes "12.5".
            return Regex.Replace(input, @"[A-Za-z/¹²³'""°()·\[\]%$€£¥₩₪฿₫]", "").Trim();
        }

        /// <summary>
        /// Returns an empty string for a null parameter or a null result. Doubles are shown in
        /// project units via AsValueString when projectUnits is set, and as the raw internal value
        /// otherwise.
        /// </summary>
        static string ParseParameter(Parameter param, Document doc, bool projectUnits, bool stripUnits)
        {
            string result = null;
            if (param == null)
                return string.Empty;

            StorageType type = param.StorageType;
            switch (type)
            {
                case StorageType.Integer:
                    result = param.AsInteger().ToString();
                    if (stripUnits)
                        result = StripUnits(result);
                    break;
                case StorageType.String:
                    result = param.AsString();
                    break;
                case StorageType.Double:
                    //Changed because StorageType.Double is used for both doubles and imeprial lengths
                    if (projectUnits)
                    {
                        result = param.AsValueString();
                        if (stripUnits)
                            result = StripUnits(result);
                    }
                    else
                    {
                        result = param.AsDouble().ToString();
                        if (stripUnits)
                            result = StripUnits(result);
                    }
                    break;
                case StorageType.ElementId:

                    // A non-null id whose element exists gives that element's name, read through
                    // the specific type for materials, levels, rooms, spaces and phases. A missing
                    // element gives an empty string.
                    ElementId id = param.AsElementId();
                    if (id != null)
                    {
                        Element elm = doc.GetElement(id);
                        if (elm != null)
                        {
                            result = elm.Name;
                            if (elm as Material is { } material)
                                result = material.Name;

                            if (elm as Level is { } level)
                                result = level.Name;

                            if (elm as Autodesk.Revit.DB.Architecture.Room is { } room)
                                result = room.Name;

                            if (elm as Autodesk.Revit.DB.Mechanical.Space is { } space)
                                result = space.Name;

                            if (elm as Phase is { } phase)
                                result = phase.Name;

                            if (result == null)
                                result = elm.Name;
                        }
                        // Returns directly; a missing element yields an empty string.
                        return result ?? string.Empty;
                    }
                    else
                    {
                        result = param.AsElementId().ToString();
                    }

                    break;
                default:
                    result = param.AsString();
                    break;
            }
            if (result == null)
                return string.Empty;
            else
                return result;
        }

#endregion


        public static void HideElements(View view, IList<Element> elements)
        {
            // Null or empty input returns before any view call; otherwise the elements' ids are
            // hidden in one call.
            if (elements == null || elements.Count == 0)
                return;

            List<ElementId> ids = new List<ElementId>(elements.Count);
            foreach (Element elm in elements)
            {
                ids.Add(elm.Id);
            }
            view.HideElements(ids);
        }

        public static void UnhideElements(View view, IList<Element> elements)
        {
            // Same early return as HideElements, followed by one unhide call for all the ids.
            if (elements == null || elements.Count == 0)
                return;

            List<ElementId> ids = new List<ElementId>(elements.Count);
            foreach (Element elm in elements)
            {
                ids.Add(elm.Id);
            }
            view.UnhideElements(ids);
        }

        public static IEnumerable<GeometryObject> GetGeometryEnumerable(GeometryElement geomElement)
        {
            // Enumeration is lazy, and a null geometry element yields an empty sequence.
            if (geomElement != null)
            {
                IEnumerator<GeometryObject> geomEnumerator = geomElement.GetEnumerator();
                while (geomEnumerator.MoveNext())
                {
                    yield return geomEnumerator.Current;
                }
            }
        }

        public static void SetSectionBox(View3D view, BoundingBoxXYZ sectionBox)
        {
            // A present, enabled box activates sectioning and applies the box. A null or disabled
            // box only turns sectioning off and leaves the view's stored box unchanged.
            if (sectionBox != null && sectionBox.Enabled)
            {
                view.IsSectionBoxActive = true;
                view.SetSectionBox(sectionBox);
            }
            else
            {
                view.IsSectionBoxActive = false;
            }
        }

        private const double feetToMeters = 0.30480061;

        public static string FormatLength(this Units units, double footLength, FormatValueOptions formatValueOptions = null)
        {
            string result = FormatUnits(units, SpecTypeId.Length, footLength, formatValueOptions);
            // The fallback applies only when Revit's formatted text parses as exactly zero, such
            // as a tiny length rounded away. It converts feet directly and keeps up to six
            // decimals: 0.001 ft shown in meters gives 0.00030480061 and prints "0.000305".
            if (double.TryParse(result, out double value) && value == 0)
            {
                double convertedLength = ConvertLength(Util.GetLengthDisplayUnit(units), footLength);
                return string.Format("{0:0.######}", convertedLength);
            }
            return result;
        }

        private static double ConvertLength(ForgeTypeId displayUnitType, double feetValue)
        {
            // Only meters, centimeters, decimeters and millimeters are converted; every other
            // display unit returns the value in feet unchanged.
            if (displayUnitType == UnitTypeId.Meters)
                return feetValue * feetToMeters;
            else if (displayUnitType == UnitTypeId.Centimeters)
                return feetValue * feetToMeters * 100.0;
            else if (displayUnitType == UnitTypeId.Decimeters)
                return feetValue * feetToMeters * 10.0;
            else if (displayUnitType == UnitTypeId.Millimeters)
                return feetValue * feetToMeters * 1000.0;
            else // Internal Unit: feet
                return feetValue;
        }

        public static string FormatAngle(Units units, double angle, FormatValueOptions formatValueOptions = null)
        {
            return FormatUnits(units, SpecTypeId.Angle, angle, formatValueOptions);
        }

        public static bool TryParseLength(this Units units, string text, out double value)
        {
            return UnitFormatUtils.TryParse(units, SpecTypeId.Length, text, out value);
        }

        public static bool TryParseAngle(Units units, string text, out double value)
        {
            return UnitFormatUtils.TryParse(units, SpecTypeId.Angle, text, out value);
        }

        public static string FormatUnits(Units units, ForgeTypeId specTypeId, double value, FormatValueOptions formatValueOptions = null)
        {
            // Options are passed only when given; both calls request maximum accuracy.
            if (formatValueOptions is object)
            {
                return UnitFormatUtils.Format(units, specTypeId, value, maxAccuracy: true, formatValueOptions);
            }
            return UnitFormatUtils.Format(units, specTypeId, value, maxAccuracy: true);
        }
        /// <summary>
        /// Extension that exposes the face's FaceNormal under the name Normal.
        /// </summary>
        public static XYZ Normal(this PlanarFace planarFace)
        {
            return planarFace.FaceNormal;
        }
    }
}
