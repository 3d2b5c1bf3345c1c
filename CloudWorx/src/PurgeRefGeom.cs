/*
 * Deletes reference geometry identified by entity name. Model arcs whose name contains
 * CwPipeCircle and model lines whose name contains CwCenterline are always targeted, while
 * placeholder pipes whose name contains CwCenterline are targeted only if the user answers Yes to
 * a warning. Candidates are gathered first from PointCloudInstanceMaintain.EnumerableOfType, then
 * every deletion runs in one transaction where a failing element is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using CloudWorx.UI;
using SelviZa.CloudWorx;

namespace CloudWorx;

/// <summary>
/// REVIT plug-in - Drawing - Naming - Purge Reference Geometry
/// </summary>
[Transaction(TransactionMode.Manual)]
public class PurgeRefGeom : CwExternalCommandProjectless
{
    /// <summary>
    /// This is the main entry point for the plugin execution. This is the
    /// main function that REVIT calls to run the plugin.
    /// </summary>
    /// <param name="commandData"></param>
    /// <returns></returns>
    public override Result Execute(ExternalCommandData commandData)
    {
        Document doc = commandData.Application.ActiveUIDocument.Document;

        // ************************************************************
        // Get elements.
        List<Element> geometryItems = new List<Element>();
        List<Element> placeholderItems = new List<Element>();
        // The enumeration is copied into a list before the loop; each curve element is tested
        // separately as a ModelArc and as a ModelLine, with a different name marker for each.
        foreach (Element item in PointCloudInstanceMaintain
                     .EnumerableOfType(doc, typeof(CurveElement))
                     .ToList())
        {
            ModelArc modelArc = item as ModelArc;
            if (modelArc != null)
            {
                if (StringEntityData
                    .GetEntityName(item)
                    .Contains("CwPipeCircle"))
                {
                    geometryItems.Add(item);
                }
            }

            ModelLine modelLine = item as ModelLine;
            if (modelLine != null)
            {
                if (StringEntityData
                    .GetEntityName(item)
                    .Contains("CwCenterline"))
                {
                    geometryItems.Add(item);
                }
            }
        }

        foreach (Element item in (PointCloudInstanceMaintain
                     .EnumerableOfType(doc, typeof(MEPCurve))
                     .ToList()))
        {
            Pipe pipe = item as Pipe;
            if (pipe != null)
            {
                // Only placeholder pipes are considered, so real pipes with the same entity name
                // are left alone.
                if (pipe.IsPlaceholder)
                {
                    if (StringEntityData
                        .GetEntityName(item)
                        .Contains("CwCenterline"))
                    {
                        placeholderItems.Add(item);
                    }
                }
            }
        }

        // ************************************************************
        // Check placeholder pipe.
        bool delPh = false;
        // The question is asked only when placeholders were found; otherwise delPh stays false and
        // only curves are purged.
        if (placeholderItems.Count > 0)
        {
            // The dialog's default button is No, so accepting the default keeps the placeholder
            // pipes.
            TaskDialogResult tdr =
                TaskDialog.Show(ResManager.GetString(Properties.Resources.Warning),
                    ResManager.GetString(Properties.Resources
                        .WarnPurgeRefGeometry),
                    TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                    TaskDialogResult.No);
            if (tdr == TaskDialogResult.Yes)
            {
                delPh = true;
            }
        }

        // ************************************************************
        // Purge curves.
        using (SafeTransaction st = new SafeTransaction(doc,
                   "Delete reference geometry"))
        {
            // The transaction is started and committed even when both lists are empty.
            st.Start();
            foreach (Element item in geometryItems)
            {
                // Errors are swallowed per element, so one failing deletion neither stops the rest
                // nor aborts the transaction.
                try
                {
                    if (item.Id != null)
                    {
                        doc.Delete(item.Id);
                    }
                }
                catch (Exception)
                {
                }
            }

            if (delPh)
            {
                foreach (Element item in placeholderItems)
                {
                    try
                    {
                        if (item.Id != null)
                        {
                            doc.Delete(item.Id);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            st.Commit();
        }

        // Succeeded is returned regardless of how much was found or deleted, including when the
        // user declines placeholder removal.
        return Result.Succeeded;
    }
}
