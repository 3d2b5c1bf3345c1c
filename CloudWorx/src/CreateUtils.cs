/*
 * Colors Revit elements in the active view through RevitVerUtil color overrides. When the override
 * call throws, they fall back to changing the category line color instead. Each method does
 * nothing when SafeTransaction.GetShareModelViolation returns true for the document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;

namespace CloudWorx
{
    internal static class CreateUtils
    {
        /// <summary>
        /// Preset colors for the setters below: magenta (255, 0, 255), yellow, and mid grey (127 in
        /// each channel).
        /// </summary>
        public static readonly Color HilitColor = new Color(0xff, 0x00, 0xff);
        public static readonly Color DraftColor = new Color(0xff, 0xff, 0x00);
        public static readonly Color GreyColor = new Color(0x7f, 0x7f, 0x7f);

        public static void SetColor(this Document document, Element element, Color color)
        {
            if (!SafeTransaction.GetShareModelViolation(document))
            {
                try
                {
                    // Transparency 0 makes the override opaque, and this element's id is the only
                    // one passed.
                    RevitVerUtil.SetColorOverride(document.ActiveView, new ElementId[] { element.Id }, color, 0);
                }
                catch (Exception)
                {
                    // Category.LineColor belongs to the whole category, so this fallback recolors
                    // every element of that category, not just this one.
                    element.Category.LineColor = color;                    
                }
            }
        }

        public static void SetColorFrom(Document document, Element element, Element sample)
        {
            if (!SafeTransaction.GetShareModelViolation(document))
            {
                try
                {
                    Color argbColor = RevitVerUtil.GetColorOverride(document.ActiveView, new ElementId[] { sample.Id });
                    // A null override means the sample has no per-view color, so the sample's
                    // category line color is copied instead.
                    if(argbColor == null)
                    {
                        //element is visible directly on white paper
                        argbColor = sample.Category.LineColor;
                    }

                    RevitVerUtil.SetColorOverride(document.ActiveView, new ElementId[] { element.Id }, argbColor, 0);
                }
                catch (Exception)
                {
                    element.Category.LineColor = sample.Category.LineColor;
                    
                }
            }
        }

        public static void SetColor(Document document, IList<Element> elements, Color color, int transparency)
        {
            if (!SafeTransaction.GetShareModelViolation(document))
            {
                try
                {
                    // All ids are collected first so the list goes through one SetColorOverride
                    // call. The fallback path recolors each element's category and drops the
                    // transparency.
                    IList<ElementId> elemIds = new List<ElementId>();
                    foreach (Element e in elements)
                    {
                        elemIds.Add(e.Id);
                    }

                    RevitVerUtil.SetColorOverride(document.ActiveView, elemIds, color, transparency);
                }
                catch (Exception)
                {
                    foreach (Element e in elements)
                    {
                        e.Category.LineColor = color;
                    }
                }
            }
        }
    }
}
