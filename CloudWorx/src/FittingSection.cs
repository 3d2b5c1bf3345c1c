/*
 * Checks that the active view has a work plane and an active slice whose normal nearly matches it.
 * It then collects model lines and arcs, either from the current selection or from repeated picks,
 * and turns each into a CwDouble3D-based curve for FittingTool.FittingPolyline, together with a
 * work plane grid element. The lists cwCurve3Ds and linePlineItems are filled together, so entry i
 * of each comes from the same source element. When the fit returns curves and
 * FittingResultInRevit.CurveInRevit accepts them, the source lines and arcs are deleted in one
 * transaction. A failed check shows a message and returns Failed; cancelling the settings dialog
 * returns Cancelled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using CloudWorx.UIDialog;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.UI;

namespace CloudWorx;

/// <summary>
/// REVIT plug-in - Drawing - Modeling - Fitting Section
/// </summary>
[Transaction(TransactionMode.Manual)]
public class FittingSection : CwExternalCommandModeling
{
    /// <summary>
    /// This is the main entry point for the plugin execution. This is the
    /// main function that REVIT calls to run the plugin.
    /// </summary>
    /// <param name="commandData"></param>
    /// <returns></returns>
    public override Result Execute(ExternalCommandData commandData)
    {
        UIDocument uidoc = commandData.Application.ActiveUIDocument;
        Document doc = uidoc.Document;
        // ************************************************************
        // Check for active work plane.
        SketchPlane sketchPlane = uidoc.ActiveView.SketchPlane;
        // Without a sketch plane there is no normal to match against the slice, so the command
        // stops before any selection is read.
        if (sketchPlane is null)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                ResManager.GetString(Properties.Resources.NoWorkPlaneActive));
            return Result.Failed;
        }

        // ************************************************************
        // Check for active slice.
        Plane plane = sketchPlane.GetPlane();
        // The work plane normal is converted with ConvertToDocumentBasis before it is passed to
        // GetSlicePlane and used in the dot products below.
        CwDouble3D cwPlaneNormal =
            ConvertToDocumentBasis.FromXYZVector(uidoc.Document, plane.Normal);
        PNT3D pNT3DZs = CrCvt.ToPNT3D(cwPlaneNormal);
        PNT3D sliceA, sliceNormal;
        double dist;
        // A nonzero status from GetSlicePlane is treated as no active slice; the outputs sliceA
        // and dist are not used afterwards.
        int stat = SelviZa.CloudWorx.CwClipping
            .GetSlicePlane(pNT3DZs, out sliceA, out sliceNormal, out dist);
        if (stat != 0)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                ResManager.GetString(Properties.Resources.ExpectActiveSlice));
            return Result.Failed;
        }

        CwDouble3D cwDouble3DSliceNormal =
            new CwDouble3D(sliceNormal.x, sliceNormal.y, sliceNormal.z);

        // The absolute value makes opposite-facing normals count as matching: for unit normals,
        // (0,0,1) against (0,0,-1) gives 1 and passes, while a dot of 0.9 fails the 0.9659 test.
        double dotWp = Math.Abs(cwPlaneNormal.Dot(cwDouble3DSliceNormal));

        if (dotWp < 0.9659)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                ResManager.GetString(Properties.Resources.ExpectMatchingSlice));
            return Result.Failed;
        }

        CwDouble3D viewDir = ConvertToDocumentBasis.FromXYZVector(uidoc.Document,
            uidoc.ActiveView.ViewDirection);
        double dotSlicePlane = Math.Abs(viewDir.Dot(cwDouble3DSliceNormal));

        // Unlike the work plane check, a view direction that does not face the slice only raises a
        // warning, and the command carries on.
        if (dotSlicePlane < 0.9659)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Warning),
                ResManager.GetString(Properties.Resources.ShouldFaceSlice));
        }

        // ************************************************************
        // Choice line/arc or nothing.
        Element wpElement = null;
        List<Element> elements = new List<Element>();
        // elementIdDict only guards against picking the same element twice in the interactive
        // loop; the stored value is never read.
        Dictionary<ElementId, int> elementIdDict = new Dictionary<ElementId, int>();

        // Check selection, see whether current select allow.
        ICollection<ElementId> elementIds = uidoc.Selection.GetElementIds();
        // A preselection is used as it is: elements that are not lines or arcs are ignored without
        // a message, and no interactive picking follows even if nothing usable was selected.
        if (elementIds.Count > 0)
        {
            foreach (ElementId elementId in elementIds)
            {
                Element element = uidoc.Document.GetElement(elementId);
                if (element is ModelLine || element is ModelArc)
                {
                    elements.Add(element);
                }

                // A selected work plane grid becomes the fitting reference; with several in the
                // selection, the last one enumerated wins.
                if (element?.Category != null &&
                    element.Category.Name == "Work Plane Grid")
                {
                    wpElement = element;
                }
            }
        }
        else
        {
            Selection sel = uidoc.Selection;

            // The loop ends only when the user picks the most recently added line or arc again;
            // the prompt shows how many have been collected so far.
            while (true)
            {
                Element picked = null;
                try
                {
                    string prompt = elements.Count == 0
                        ? ResManager.GetString(Properties.Resources.Select1stLarc)
                        : string.Format(ResManager.GetString(Properties.Resources.SelectNextLarcRepeatFmt),
                            elements.Count);
                    picked = doc.GetElement(sel.PickObject(ObjectType.Element, prompt));
                    if (picked is null)
                    {
                        return Result.Cancelled;
                    }

                    // Picking a work plane grid replaces any earlier grid choice and does not
                    // count as a curve.
                    if (picked.Category != null &&
                        picked.Category.Name == "Work Plane Grid")
                    {
                        wpElement = picked;
                        continue;
                    }

                    // Point cloud picks are skipped without an error box, so a click that lands on
                    // the cloud just prompts again; other non-curve picks report an error.
                    if (!(picked is ModelLine) && !(picked is ModelArc))
                    {
                        if (!(picked is PointCloudInstance))
                        {
                            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                                ResManager.GetString(Properties.Resources.ExpectLineArc));
                        }

                        continue;
                    }

                    // Picking the last line/arc again ends the selection.
                    if (elements.Count >= 1 && picked.Id == elements[elements.Count - 1].Id)
                    {
                        break;
                    }

                    // This test comes after the end-of-selection test, so picking the most recent
                    // element again finishes the selection instead of being reported as a
                    // duplicate.
                    if (elementIdDict.ContainsKey(picked.Id))
                    {
                        CrLog.MessageBox(ResManager.GetString(Properties.Resources.Operation),
                            ResManager.GetString(Properties.Resources.LineArcAlreadySelected));
                        continue;
                    }

                    elementIdDict[picked.Id] = 1;
                    elements.Add(picked);
                }
                catch (Exception)
                {
                    // Any exception raised while picking ends the command with Failed and discards
                    // the collected picks.
                    return Result.Failed;
                }
            }
        }

        // With no grid selected or picked, the first element of the OST_IOSSketchGrid category in
        // the document is used; this is still null if none exists.
        if (wpElement is null)
        {
            wpElement = new FilteredElementCollector(uidoc.Document)
                .OfCategory(BuiltInCategory.OST_IOSSketchGrid).FirstElement();
        }

        List<ICwCurve3d> cwCurve3Ds = new List<ICwCurve3d>();
        List<Element> linePlineItems = new List<Element>();
        if (elements.Count > 0)
        {
            foreach (Element item in elements)
            {
                ModelLine modelLine = item as ModelLine;
                if (modelLine != null)
                {
                    // A line becomes a CwLine3d built from its two end points in document basis.
                    Curve curve = modelLine.GeometryCurve;
                    CwDouble3D pntSt = ConvertToDocumentBasis
                        .FromXYZPoint(uidoc.Document, curve.GetEndPoint(0));
                    CwDouble3D pntEnd = ConvertToDocumentBasis
                        .FromXYZPoint(uidoc.Document, curve.GetEndPoint(1));
                    ICwLine3d Iline = FactoryCreator.ShapeFactory
                        .CreateLine(pntSt, pntEnd);
                    cwCurve3Ds.Add(Iline);
                    linePlineItems.Add(item);
                }

                ModelArc modelArc = item as ModelArc;
                if (modelArc != null)
                {
                    Curve curve = modelArc.GeometryCurve;
                    // For a bound arc, normalized parameter 0.5 is the point halfway along the
                    // arc, so start, middle and end define the same arc for CreateArc3P.
                    if (curve.IsBound)
                    {
                        CwDouble3D pntSt = ConvertToDocumentBasis
                            .FromXYZPoint(uidoc.Document, curve.GetEndPoint(0));
                        CwDouble3D pntEnd = ConvertToDocumentBasis
                            .FromXYZPoint(uidoc.Document, curve.GetEndPoint(1));
                        CwDouble3D pntMid = ConvertToDocumentBasis
                            .FromXYZPoint(uidoc.Document, curve.Evaluate(0.5,
                                true));
                        ICwArc3d Iline = FactoryCreator.ShapeFactory
                            .CreateArc3P(pntSt, pntMid, pntEnd);
                        cwCurve3Ds.Add(Iline);
                        linePlineItems.Add(item);
                    }
                    else
                    {
                        // An unbound arc is a full circle with no end points, so three points on
                        // it are built from the center, the radius and two in-plane unit axes.
                        Arc arc = curve as Arc;
                        if (arc != null)
                        {
                            CwDouble3D center = ConvertToDocumentBasis
                                .FromXYZPoint(uidoc.Document, arc.Center);
                            CwDouble3D normal = ConvertToDocumentBasis
                                .FromXYZVector(uidoc.Document, arc.Normal);

                            Vector3D tempVec = new Vector3D(normal.X, normal.Y,
                                normal.Z);
                            Vector3D perVec = tempVec.PerpendicularVector();
                            CwDouble3D unitAbs = new CwDouble3D(perVec.X,
                                perVec.Y,
                                perVec.Z).UnitVector();
                            // unitOrd is perpendicular to both the normal and unitAbs, so the two
                            // axes span the circle's plane; with center (0,0,0), normal (0,0,1),
                            // radius 2 and unitAbs (1,0,0), unitOrd is (0,1,0) and the points are
                            // (2,0,0), (0,2,0) and (-2,0,0).
                            CwDouble3D unitOrd = normal.Cross(unitAbs)
                                .UnitVector();
                            double radiu = arc.Radius;
                            CwDouble3D pnt1 = center + radiu * unitAbs;
                            CwDouble3D pnt2 = center + radiu * unitOrd;
                            CwDouble3D pnt3 = center - radiu * unitAbs;
                            ICwArc3d Icircle = FactoryCreator.ShapeFactory
                                .CreateCircle3P(pnt1, pnt2, pnt3);
                            cwCurve3Ds.Add(Icircle);
                            linePlineItems.Add(item);
                        }
                    }
                }
            }
        }

        // linePlineItems is empty when no selected or picked element could be converted, so the
        // fit is never attempted without input.
        if (linePlineItems.Count == 0)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                ResManager.GetString(Properties.Resources.ExpectLineArc));
            return Result.Failed;
        }

        // ************************************************************
        using (PlineSettingsForm pLineSettingsForm = new PlineSettingsForm(doc))
        {
            // Cancelling the settings dialog ends the command with Cancelled before any fitting,
            // leaving the document unchanged.
            if (pLineSettingsForm.ShowDialog(UITool.GetRevitWindowHandle(uidoc)) != DialogResult.OK)
            {
                return Result.Cancelled;
            }
        }

        // Do best fit. CRE:1851039
        List<ICwCurve3d> returnPlines = new FittingTool(uidoc)
            .FittingPolyline(cwCurve3Ds, wpElement);
        // A null result from FittingPolyline is reported as a failed fit; a non-null result is
        // passed to FittingResultInRevit together with the source elements.
        if (returnPlines is not null)
        {
            FittingResultInRevit resultInRevitM = new FittingResultInRevit(uidoc);
            // The source lines and arcs are deleted only when CurveInRevit returns non-null;
            // otherwise they stay, and the command still returns Succeeded.
            if (resultInRevitM.CurveInRevit(returnPlines, linePlineItems) != null)
            {
                CrLog.WriteLine("Best fitting section lines successful.");
                using (SafeTransaction st = new SafeTransaction(doc,
                           "delete line"))
                {
                    st.Start();
                    foreach (Element item in linePlineItems)
                    {
                        // Each deletion is tried on its own and its failure is ignored, so one
                        // element that cannot be deleted does not stop the others.
                        try
                        {
                            uidoc.Document.Delete(item.Id);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    st.Commit();
                }
            }
        }
        else
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info),
                ResManager.GetString(Properties.Resources.FailFitSectionLines));
            return Result.Failed;
        }

        return Result.Succeeded;
    }
}
